/*
 * Keeps the audio and music mute flags on one GameObject, which the static methods create on first
 * request along with a Persistent component. Awake reads both flags from PlayerPrefs, where a
 * missing key reads as 0 and so as unmuted. It then registers the handlers on its own GameObject
 * and applies the flags. A toggle message flips one flag, saves both and reapplies them, and a get
 * message writes the current flag into the broadcaster's ref argument.
 */
using UnityEngine;

/// <summary>
/// The game's settings that outlive every scene: whether all audio and whether the music is
/// muted, kept in PlayerPrefs and applied to the audio.
/// </summary>
public class GlobalSettings : MonoBehaviour
{
	private const string s_GameObjectName = "GlobalSettings";
	private const string s_IsAudioMutedKey = "IsAudioMuted";
	private const string s_IsMusicMutedKey = "IsMusicMuted";

	private static GameObject s_GlobalSettingsGameObject = null;

	private bool m_IsAudioMuted;
	private bool m_IsMusicMuted;

	public static void SetUpGlobalGameSettingsGameObject()
	{
		// Unity's overloaded equality also makes a destroyed object compare equal to null, so a
		// new one is made in that case as well.
		if (null == s_GlobalSettingsGameObject)
		{
			s_GlobalSettingsGameObject = new GameObject(s_GameObjectName);
			s_GlobalSettingsGameObject.AddComponent<Persistent>();
			s_GlobalSettingsGameObject.AddComponent<GlobalSettings>();
		}
	}

	public static GameObject GetGlobalSettingsGameObject()
	{
		if (null == s_GlobalSettingsGameObject)
		{
			SetUpGlobalGameSettingsGameObject();
		}

		return s_GlobalSettingsGameObject;
	}

	public void Awake()
	{
		m_IsAudioMuted = PlayerPrefs.GetInt(s_IsAudioMutedKey) != 0;
		m_IsMusicMuted = PlayerPrefs.GetInt(s_IsMusicMutedKey) != 0;

		// The handlers are keyed to this GameObject, so senders must broadcast to the object from
		// GetGlobalSettingsGameObject to reach them.
		Messenger.AddListener(gameObject, "ToggleIsAudioMuted", OnToggleIsAudioMuted);
		Messenger.AddListener(gameObject, "ToggleIsMusicMuted", OnToggleIsMusicMuted);
		Messenger<bool>.AddListener(gameObject, "GetIsAudioMuted", OnGetIsAudioMuted);
		Messenger<bool>.AddListener(gameObject, "GetIsMusicMuted", OnGetIsMusicMuted);

		ApplyAudioSettings();
	}

	public void OnDestroy()
	{
		Messenger.RemoveListener(gameObject, "ToggleIsAudioMuted", OnToggleIsAudioMuted);
		Messenger.RemoveListener(gameObject, "ToggleIsMusicMuted", OnToggleIsMusicMuted);
		Messenger<bool>.RemoveListener(gameObject, "GetIsAudioMuted", OnGetIsAudioMuted);
		Messenger<bool>.RemoveListener(gameObject, "GetIsMusicMuted", OnGetIsMusicMuted);
	}

	private void OnToggleIsAudioMuted()
	{
		m_IsAudioMuted = !m_IsAudioMuted;
		SaveAudioSettings();
	}

	private void OnToggleIsMusicMuted()
	{
		m_IsMusicMuted = !m_IsMusicMuted;
		SaveAudioSettings();
	}

	private void OnGetIsAudioMuted(ref bool IsAudioMuted)
	{
		IsAudioMuted = m_IsAudioMuted;
	}

	private void OnGetIsMusicMuted(ref bool IsMusicMuted)
	{
		IsMusicMuted = m_IsMusicMuted;
	}

	private void SaveAudioSettings()
	{
		PlayerPrefs.SetInt(s_IsAudioMutedKey, m_IsAudioMuted ? 1 : 0);
		PlayerPrefs.SetInt(s_IsMusicMutedKey, m_IsMusicMuted ? 1 : 0);
		PlayerPrefs.Save();

		ApplyAudioSettings();
	}

	private void ApplyAudioSettings()
	{
		// Volume is all or nothing: 0 when muted, 1 otherwise.
		AudioListener.volume = m_IsAudioMuted ? 0.0f : 1.0f;

		bool IsMusicMuted = m_IsMusicMuted;
		// Music muting is left to whatever listens for SetIsMusicMuted on the mixer's object, and
		// the ref parameter needs this local copy of the flag.
		Messenger<bool>.Broadcast(AudioMixer.GetAudioMixerGameObject(), "SetIsMusicMuted", ref IsMusicMuted);
		Debug.Log("Audio " + (m_IsAudioMuted ? "muted" : "on") + ", music " + (m_IsMusicMuted ? "muted" : "on"));
	}
}
