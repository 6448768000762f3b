using UnityEngine;

/// <summary>
/// A mix of the game's audio: the music that plays while it is active.
/// </summary>
public class AudioMix : MonoBehaviour
{
	public AudioClip m_Music;
}
