/*
 * Keeps a single persistent music player. SetUpAudioMixerGameObject creates the "AudioMixer"
 * object once, with Persistent and AudioMixer on it, and GetAudioMixerGameObject creates it on
 * demand. Awake adds a looping AudioSource and listens on that object: "ActivateAudioMix" asks
 * GlobalSettings whether music is muted, then plays the mix's clip, while "SetIsMusicMuted" only
 * changes mute.
 */
using UnityEngine;

/// <summary>
/// Plays the music of the active audio mix, muted while the global settings mute the music.
/// </summary>
public class AudioMixer : MonoBehaviour
{
	private const string s_GameObjectName = "AudioMixer";

	private static GameObject s_AudioMixerGameObject = null;

	private AudioSource m_MusicAudioSource;

	public static void SetUpAudioMixerGameObject()
	{
		// Unity's == treats a destroyed object as null, so a destroyed mixer is simply made again.
		if (null == s_AudioMixerGameObject)
		{
			s_AudioMixerGameObject = new GameObject(s_GameObjectName);
			s_AudioMixerGameObject.AddComponent<Persistent>();
			s_AudioMixerGameObject.AddComponent<AudioMixer>();
		}
	}

	public static GameObject GetAudioMixerGameObject()
	{
		if (null == s_AudioMixerGameObject)
		{
			SetUpAudioMixerGameObject();
		}

		return s_AudioMixerGameObject;
	}

	public void Awake()
	{
		m_MusicAudioSource = gameObject.AddComponent<AudioSource>();
		m_MusicAudioSource.loop = true;

		Messenger<AudioMix>.AddListener(gameObject, "ActivateAudioMix", OnActivateAudioMix);
		Messenger<bool>.AddListener(gameObject, "SetIsMusicMuted", OnSetIsMusicMuted);
	}

	public void OnDestroy()
	{
		Messenger<AudioMix>.RemoveListener(gameObject, "ActivateAudioMix", OnActivateAudioMix);
		Messenger<bool>.RemoveListener(gameObject, "SetIsMusicMuted", OnSetIsMusicMuted);
	}

	private void OnActivateAudioMix(ref AudioMix ActiveAudioMix)
	{
		// If no listener answers, this stays false and the mix plays unmuted.
		bool IsMusicMuted = false;
		Messenger<bool>.Broadcast(GlobalSettings.GetGlobalSettingsGameObject(), "GetIsMusicMuted", ref IsMusicMuted);

		m_MusicAudioSource.mute = IsMusicMuted;
		m_MusicAudioSource.clip = ActiveAudioMix.m_Music;
		m_MusicAudioSource.Play();
		Debug.Log("Audio mix " + ActiveAudioMix.name + " playing" + (IsMusicMuted ? " muted" : string.Empty));
	}

	private void OnSetIsMusicMuted(ref bool IsMusicMuted)
	{
		m_MusicAudioSource.mute = IsMusicMuted;
	}
}
