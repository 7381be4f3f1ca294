using UnityEngine;

/// <summary>
/// One named sound, edited in the Inspector. AudioManager creates its source in Awake.
/// </summary>
[System.Serializable]
public class Sound
{
    public string name;
    public AudioClip clip;
    public float volume = 1f;
    public float pitch = 1f;
    public float volumeVariance;
    public float pitchVariance;
    public bool loop;
    public AudioSource source;
}
