using System;

// How one side relates to another: fear < 0 flees, respect > 0 takes its part. Unset relations read as zero.
[Serializable]
public struct CharacterRelation
{
    public float fear;
    public float respect;
}
