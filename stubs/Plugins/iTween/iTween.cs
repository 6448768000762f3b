// Stand-in of the iTween library: a tween runs for its time (or loops) while tweens are not
// paused; iTween.Pause and iTween.Resume pause and resume them all, GetPercentage tells how far a
// tween is, and iTweenEvent plays a tween on a target object.
using UnityEngine;

public class iTween : MonoBehaviour
{
	internal static bool s_IsPaused;

	public float time = 1.0f;
	private float m_Elapsed;

	public static void Pause()
	{
		s_IsPaused = true;
	}

	public static void Resume()
	{
		s_IsPaused = false;
	}

	public float GetPercentage()
	{
		return time > 0.0f ? Mathf.Min(m_Elapsed / time, 1.0f) : 1.0f;
	}

	public void Update()
	{
		if (!s_IsPaused)
		{
			m_Elapsed += Time.deltaTime;
		}
	}
}

public class iTweenEvent : MonoBehaviour
{
	public bool playAutomatically = true;
	public bool loop;
	public float time = 1.0f;
	private GameObject m_Target;
	private bool m_IsPlaying;
	private float m_Elapsed;

	public void Start()
	{
		if (playAutomatically)
		{
			Play();
		}
	}

	public void SetTargetGameObject(GameObject Target)
	{
		m_Target = Target;
	}

	public void Play()
	{
		m_IsPlaying = true;
		m_Elapsed = 0.0f;
	}

	public void Stop()
	{
		m_IsPlaying = false;
	}

	public bool GetIsLooping()
	{
		return loop;
	}

	public bool GetIsPlaying()
	{
		return m_IsPlaying;
	}

	public void Update()
	{
		if (m_IsPlaying && !iTween.s_IsPaused)
		{
			m_Elapsed += Time.deltaTime;
			m_IsPlaying = loop || m_Elapsed < time;
		}
	}
}
