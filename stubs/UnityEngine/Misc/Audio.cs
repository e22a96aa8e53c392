// Stand-in for Unity's AudioClip and AudioSource (host engine, not rebuilt): no sound, only the state the game reads.
namespace UnityEngine
{
    public partial class AudioClip : Object { }

    public partial class AudioSource : Behaviour
    {
        public AudioClip clip;

        public void Play() { }
    }
}
