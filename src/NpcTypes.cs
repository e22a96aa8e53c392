/// <summary>
/// An enum of NPC kinds, nested in a static holder class.
/// </summary>
public static class NpcTypes
{
    public enum NpcType { footPassangers, criminals, cops }
}
