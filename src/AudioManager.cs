/*
 * Plays named sounds through one persistent AudioManager. Awake keeps the first instance across
 * scene loads and gives each Sound its own AudioSource routed to the mixer group. Play and
 * PlayOneShot look a Sound up by name, randomize its volume and pitch, and play it unless muted is
 * set, which the muteAudio event toggles.
 */
using UnityEngine.Audio;
using System;
using UnityEngine;

public class AudioManager : MonoBehaviour
{

	public static AudioManager instance;
    
    public AudioMixerGroup mixerGroup;

	public Sound[] sounds;

	public bool muted;

	private void OnEnable()
	{
		Events.muteAudio += MuteAudio;
	}

	private void OnDisable()
	{
		Events.muteAudio -= MuteAudio;
	}

	void Awake () {
		// A later manager destroys its own object, so instance keeps pointing at the first one.
		if(instance != null){
			Destroy(gameObject);
		} else{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}

		foreach(Sound s in sounds)
		{
			s.source = gameObject.AddComponent<AudioSource>();
			s.source.clip = s.clip;
            s.source.loop = s.loop;
			s.source.outputAudioMixerGroup = mixerGroup;
		}
	}

	public void PlayOneShot (string sound) {
        if(muted)
        {
            return;
        }
		Sound s = GetSound(sound);

		if(s == null)
		{
			return;
		}

		s.source.PlayOneShot(s.clip);
	}

    public void Play(string sound)
    {
        if (muted)
        {
            return;
        }

		Sound s = GetSound(sound);
		if(s == null)
		{
			return;
		}

		s.source.Play();
	}


	private Sound GetSound (string sound) {

		Sound s = Array.Find(sounds, item => item.name == sound);

		if(s == null)
		{
			Debug.LogWarning("Sound: " + sound + " not found!");
			return null;
		}

		// Each lookup rescales around the base value: volume 1 with volumeVariance 0.2 gives 0.9
		// to 1.1.
		s.source.volume = s.volume * (1f + UnityEngine.Random.Range(-s.volumeVariance / 2f, s.volumeVariance / 2f));
		s.source.pitch = s.pitch * (1f + UnityEngine.Random.Range(-s.pitchVariance / 2f, s.pitchVariance / 2f));

		return s;

	}
    
	private void MuteAudio(bool mute)
	{
		muted = mute;
	}
}
