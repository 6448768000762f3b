/*
 * Turns mouse clicks into movement orders while the world is not paused. On a press, and again
 * every sample interval while the button is held, it raycasts from the main camera. It then
 * broadcasts the hit point as a destination for agents in the control layers, skipping clicks over
 * UI or outside the screen.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{
	public LayerMask m_ControlLayers = -1;
	public float m_SignalRadius = -1.0f;
	public int m_MouseButtonToUse;
	public LayerMask m_MouseCollisionLayerMask;
	public float m_InputSampleInterval = 0.1f;

	private bool m_IsPaused;
	private Timer m_InputSampleTimer;

	public void Awake()
	{
		// Any non-positive radius becomes -1, the value that later selects the broadcast with no
		// radius limit.
		if (m_SignalRadius <= 0.0f)
		{
			m_SignalRadius = -1.0f;
		}

		m_InputSampleInterval = Mathf.Max(m_InputSampleInterval, Constants.s_SmallDelta);
		m_InputSampleTimer = new Timer(m_InputSampleInterval, true);
	}

	public void OnEnable()
	{
		Messenger<bool>.AddListener(gameObject, "PauseWorld", OnPauseWorld);
	}

	public void OnDisable()
	{
		Messenger<bool>.RemoveListener(gameObject, "PauseWorld", OnPauseWorld);
	}

	public void Update()
	{
		if (!m_IsPaused)
		{
			m_InputSampleTimer.Update();

			// A new press fires at once, and holding repeats it: with a 0.1 interval, holding for
			// 0.35 seconds gives the press plus about three more orders.
			if (Input.GetMouseButtonDown(m_MouseButtonToUse) || (Input.GetMouseButton(m_MouseButtonToUse) && m_InputSampleTimer.GetIsElapsed()))
			{
				ProcessInput();
				m_InputSampleTimer.Reset();
			}
		}
	}

	private void OnPauseWorld(ref bool IsPaused)
	{
		m_IsPaused = IsPaused;
	}

	private void ProcessInput()
	{
		if (UIManager.Exists() && UIManager.instance.DidAnyPointerHitUI())
		{
			return;
		}

		Rect ScreenRect = new Rect(0.0f, 0.0f, Screen.width, Screen.height);

		if (!ScreenRect.Contains(Input.mousePosition))
		{
			return;
		}

		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit HitInfo;

		if (Physics.Raycast(ray, out HitInfo, float.PositiveInfinity, m_MouseCollisionLayerMask))
		{
			LayerMask ControlLayers = m_ControlLayers;
			Vector3 HitPoint = HitInfo.point;
			
			if (Utilities.AreFloatsEqual(-1.0f, m_SignalRadius))
			{
				Messenger<LayerMask, Vector3>.BroadcastToAllListeners("SetNavMeshAgentsInLayersDestination", ref ControlLayers, ref HitPoint);
			}
			else
			{
				Messenger<LayerMask, Vector3, float>.BroadcastToAllListeners("SetNavMeshAgentsInLayersDestinationIfWithinRadius", ref ControlLayers, ref HitPoint, ref m_SignalRadius);
			}
		}
	}
}
