using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays the looped soundtrack on a source of its own, and each sound effect on a source that is
/// free, adding one only when all are busy, so sounds overlap without sources piling up.
/// </summary>
public class AudioManagerClass : MonoBehaviour
{
	private AudioSource _soundtrackSource;
	private List<AudioSource> _sfxSources = new List<AudioSource>();

	public void PlaySoundtrack( AudioClip clip, float volume, float pitch )
	{
		if( _soundtrackSource == null )
		{
			_soundtrackSource = gameObject.AddComponent<AudioSource>();
		}

		Play( _soundtrackSource, clip, true, volume, pitch );
	}

	public void PlaySFX( AudioClip clip, bool loop, float volume, float pitch = 1f )
	{
		AudioSource source = _sfxSources.Find( s => !s.isPlaying );

		if( source == null )
		{
			source = gameObject.AddComponent<AudioSource>();
			_sfxSources.Add( source );
		}

		Play( source, clip, loop, volume, pitch );
	}

	private void Play( AudioSource source, AudioClip clip, bool loop, float volume, float pitch )
	{
		source.clip = clip;
		source.loop = loop;
		source.volume = volume;
		source.pitch = pitch;
		source.Play();
	}
}
