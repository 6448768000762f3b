/*
 * Reports whether a unit lies outside the main camera's view, rechecked at random intervals rather
 * than every frame. Each check projects the position into viewport coordinates and compares it
 * with the 0..1 box, storing the result in the flag that GetIsOffScreen returns. When the unit is
 * directed as a nav mesh agent, the flag clears and the wait restarts.
 */
using UnityEngine;

public class OffScreenDetector : EndGamesSwarmItemBase
{
	public float m_CheckIntervalMin = 1.5f;
	public float m_CheckIntervalMax = 2.5f;

	private Transform m_Transform;
	private Timer m_CheckIntervalTimer;
	private Rect m_ViewportBounds;
	private bool m_IsOffScreen;

	public override void Awake()
	{
		base.Awake();

		m_Transform = gameObject.transform;

		// The minimum stays positive and the maximum no smaller than it, so Random.Range always
		// gets a valid range.
		m_CheckIntervalMin = Mathf.Max(m_CheckIntervalMin, Constants.s_SmallDelta);
		m_CheckIntervalMax = Mathf.Max(m_CheckIntervalMax, m_CheckIntervalMin);
		// The length set here is replaced at once by a random one.
		m_CheckIntervalTimer = new Timer(1.0f, true);
		ResetCheckIntervalTimer();

		m_ViewportBounds.xMin = 0.0f;
		m_ViewportBounds.yMin = 0.0f;
		m_ViewportBounds.xMax = 1.0f;
		m_ViewportBounds.yMax = 1.0f;
	}

	public override void Start()
	{
		base.Start();
	}
	
	public override void OnEnable()
	{
		base.OnEnable();
	}
	
	public override void OnDisable()
	{
		base.OnDisable();
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
	}

	public void Update()
	{
		m_CheckIntervalTimer.Update();

		if (m_CheckIntervalTimer.GetIsElapsed())
		{
			Camera TheMainCamera = Camera.main;

			// Without a main camera the previous result stands, but the wait still restarts.
			if (null != TheMainCamera)
			{
				// Viewport coordinates run from 0 to 1 across the visible view, so an x of 1.2
				// means right of the screen edge.
				Vector3 ViewportPoint = Camera.main.WorldToViewportPoint(m_Transform.position);

				if (ViewportPoint.x < m_ViewportBounds.xMin || ViewportPoint.x > m_ViewportBounds.xMax ||
				    ViewportPoint.y < m_ViewportBounds.yMin || ViewportPoint.y > m_ViewportBounds.yMax)
				{
					m_IsOffScreen = true;
				}
				else
				{
					m_IsOffScreen = false;
				}
			}

			ResetCheckIntervalTimer();
		}
	}

	public bool GetIsOffScreen()
	{
		return m_IsOffScreen;
	}

	public override void OnSwarmItemActivated()
	{
		base.OnSwarmItemActivated();

		ResetCheckIntervalTimer();
	}

	public override void OnSwarmItemPostActivated()
	{
		base.OnSwarmItemPostActivated();
	}

	public override void OnSwarmItemDeactivated()
	{
		base.OnSwarmItemDeactivated();
	}

	protected override void RegisterMessageHandlers(bool DoRegister)
	{
		if (DoRegister != m_AreMessageHandlersRegistered)
		{
			if (DoRegister)
			{
				Messenger.AddListener(gameObject, "DirectableNavMeshAgentDirected", OnDirectableNavMeshAgentDirected);
			}
			else
			{
				Messenger.RemoveListener(gameObject, "DirectableNavMeshAgentDirected", OnDirectableNavMeshAgentDirected);
			}
		}

		base.RegisterMessageHandlers(DoRegister);
	}

	private void OnDirectableNavMeshAgentDirected()
	{
		// A freshly directed unit counts as on screen until a full random interval has passed.
		m_IsOffScreen = false;
		ResetCheckIntervalTimer();
	}

	private void ResetCheckIntervalTimer()
	{
		m_CheckIntervalTimer.SetLength(Random.Range(m_CheckIntervalMin, m_CheckIntervalMax));
		m_CheckIntervalTimer.Reset();
	}
}
