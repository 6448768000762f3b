using UnityEngine;

/// \brief Samples and records overall frames per second
public class FPSMonitor : MonoBehaviour
{
	// Sampling interval
	private const float s_SamplingInterval = (1.0f / 4.0f); /* 4x Per second */
	
	// GameObject name of FPSMonitor
	private const string s_GameObjectName = "FPSMonitor";
	
	/// \brief Sets up the GameObject and necessary components hosting this script
	public static void SetUpFPSMonitorGameObject()
	{
		// Do we need to create the GameObject hosting this script?
		if (null == s_FPSMonitorGameObject)
		{
			// Create the GameObject hosting this script
			s_FPSMonitorGameObject = new GameObject(s_GameObjectName);
			
			s_FPSMonitorGameObject.AddComponent<Persistent>();
			s_FPSMonitor = s_FPSMonitorGameObject.AddComponent<FPSMonitor>();
		}
	}

	/// \brief Returns a reference to the GameObject hosting this script
	public static GameObject GetFPSMonitorGameObject()
	{
		// Do we need to create the GameObject hosting this script?
		if (null == s_FPSMonitorGameObject)
		{
			// Set up the GameObject hosting this script
			SetUpFPSMonitorGameObject();
		}
		
		return s_FPSMonitorGameObject;
	}
	
	/// \brief Returns a reference to the FPSMonitor attached to the GameObject hosting this script
	public static FPSMonitor GetFPSMonitor()
	{
		// Do we need to create the GameObject hosting this script?
		if (null == s_FPSMonitor)
		{
			// Set up the GameObject hosting this script
			SetUpFPSMonitorGameObject();
		}
		
		return s_FPSMonitor;
	}
	
	public void Awake()
	{
		// Set up sampling timer
		m_SamplingTimer = new Timer(s_SamplingInterval, true);
	}
	
	/// Called once per frame by Unity Engine to update functionality
	public void Update()
	{
		// Increment frame count
		m_FramesSinceLastSampling += 1;
		
		// Increment time since last sampling
		if (Time.timeScale > 0.0f)
		{
			m_TimeSinceLastSampling += (Time.deltaTime / Time.timeScale);
		}
		
		// Update sampling timer
		m_SamplingTimer.Update();
		
		// Has the sampling period ended?
		if (m_SamplingTimer.GetIsElapsed())
		{
			// Detect divide by 0
			if (m_TimeSinceLastSampling > 0.0f)
			{
				// Process frame per second
				m_FPS = m_FramesSinceLastSampling / m_TimeSinceLastSampling;
			}
			
			// Reset imestamp
			m_TimeSinceLastSampling = 0.0f;
			
			// Reset frame count
			m_FramesSinceLastSampling = 0;
			
			// Reset sampling timer
			m_SamplingTimer.Reset();
		}
	}
	
	/// \brief Returns the current frame per second
	public float GetFPS()
	{
		return m_FPS;
	}
	
	/** \name Resources
	 * \{
	 */
	/// The GameObject hosting the FPSMonitor
	private static GameObject s_FPSMonitorGameObject = null;
	
	/// A static reference to the FPSMonitor
	private static FPSMonitor s_FPSMonitor;
	/// \}
	
	/** \name Sampling Time
	 * \{
	 */
	/// The timer used to determine whether a sampling period has passed
	private Timer m_SamplingTimer;
	
	/// We don't want to rely on our assumption that a sampling period is indeed
	/// exactly the sampling interval, so keep track of time between sampling periods. Also important for
	/// uneven FPS within a sampling period.
	private float m_TimeSinceLastSampling;
	/// \}

	/// Keeps track of the number of frames within the past sampling period
	private int m_FramesSinceLastSampling;
	
	/// Keeps track of the current frame per second
	private float m_FPS = 10000.0f;
}
