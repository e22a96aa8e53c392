// Stand-in for Unity's AudioClip and AudioSource (host engine, not rebuilt): no sound, only the state the game reads.
namespace UnityEngine
{
    public partial class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    public partial class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop, mute, playOnAwake = true;
        float startTime = -1f;

        // Playing from Play() until Stop() or, unless looping, until the clip's length has passed.
        public bool isPlaying => startTime >= 0f && (loop || clip == null || Time.time - startTime < clip.length);

        public void Play() => startTime = Time.time;
        public void Stop() => startTime = -1f;
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
    }
}
