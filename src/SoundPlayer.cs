/*
 * Keeps one shared player, which is made on a new object if none has woken yet. Play puts the clip
 * on the object's AudioSource, adding one on first use, and restarts it; a null clip does nothing.
 */
using UnityEngine;

// Plays the game's UI sounds through an AudioSource on its object.
public class SoundPlayer : MonoBehaviour
{
    static SoundPlayer instance;


    public static SoundPlayer Instance
    {
        get
        {
            if (!instance)
                instance = new GameObject("SoundPlayer").AddComponent<SoundPlayer>();
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    public void Play(AudioClip clip)
    {
        if (!clip)
            return;
        AudioSource source = GetComponent<AudioSource>();
        if (!source)
            source = gameObject.AddComponent<AudioSource>();
        source.clip = clip;
        source.Play();
    }
}
