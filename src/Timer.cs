using UnityEngine;

/// <summary>
/// Counts down a length of game time, a frame's Time.deltaTime at each Update. It is running while
/// time remains and elapsed once none does.
/// </summary>
public class Timer
{
	private float m_Length;
	private float m_Remaining;

	public Timer(float Length, bool StartElapsed)
	{
		m_Length = Length;
		m_Remaining = StartElapsed ? 0.0f : Length;
	}

	public void Update()
	{
		if (m_Remaining > 0.0f)
		{
			m_Remaining = Mathf.Max(m_Remaining - Time.deltaTime, 0.0f);
		}
	}

	/// <summary>
	/// Starts the timer again from its full length.
	/// </summary>
	public void Reset()
	{
		m_Remaining = m_Length;
	}

	public void Elapse()
	{
		m_Remaining = 0.0f;
	}

	public void SetLength(float Length)
	{
		m_Length = Length;
	}

	public void SetRemaining(float Remaining)
	{
		m_Remaining = Remaining;
	}

	public bool GetIsElapsed()
	{
		return m_Remaining <= 0.0f;
	}

	public bool GetIsRunning()
	{
		return m_Remaining > 0.0f;
	}

	public float GetRemainingRatio()
	{
		return m_Length > 0.0f ? m_Remaining / m_Length : 0.0f;
	}
}
