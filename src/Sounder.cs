using UnityEngine;

/// <summary>
/// Plays the game's sounds by name: each is the AudioSource whose clip has that name.
/// </summary>
public class Sounder : MonoBehaviour
{
    public static Sounder Instance;
    public AudioSource[] sources;

    private void Awake()
    {
        Instance = this;
    }

    AudioSource Find(string s)
    {
        return System.Array.Find(sources, source => source.clip.name == s);
    }

    public void Play(string s)
    {
        Find(s).Play();
    }

    public void Play(string s, float volume)
    {
        Find(s).volume = volume;
        Play(s);
    }

    public bool IsPlaying(string s)
    {
        return Find(s).isPlaying;
    }
}
