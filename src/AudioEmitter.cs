using UnityEngine;

/// <summary>
/// Plays the sound of its AudioSource, at start unless told not to.
/// </summary>
[RequireComponent( typeof( AudioSource ) )]
public class AudioEmitter : MonoBehaviour
{
	public bool m_PlayAtStart = true;

	private AudioSource m_AudioSource;

	public void Awake()
	{
		m_AudioSource = gameObject.GetComponent<AudioSource>();
	}

	public void Start()
	{
		if( m_PlayAtStart )
		{
			Play();
		}
	}

	public void Play()
	{
		m_AudioSource.Play();
	}

	// Stops the sound, or only a looping one when OnlyLoops is set.
	public void Stop( bool OnlyLoops )
	{
		if( !OnlyLoops || m_AudioSource.loop )
		{
			m_AudioSource.Stop();
		}
	}

	public bool GetIsPlaying()
	{
		return m_AudioSource.isPlaying;
	}
}
