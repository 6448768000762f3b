using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class will convert touch input to game messages.
/// </summary>
public class GestureInputManager : MonoBehaviour
{
	public LayerMask m_ControlLayers = -1;					// Only send gesture input to NavMeshAgents on these layers

	public LayerMask	m_InputCollisionLayerMask;					// The layermask used to track touch input

	public Gesture		m_GesturePrefab;  // Prefab that shows up on the screen to indicate a touch. Should contain a Gesture script.

	private bool m_IsPaused = false;

	private Gesture	m_GestureInstance = null;

	public void Awake()
	{
	}

	public void Start()
	{
		if (null != m_GesturePrefab)
		{
			// Instantiate an instance of the gesture
			m_GestureInstance = Utilities.InstantiatePrefab<Gesture>(m_GesturePrefab);
			if (null != m_GestureInstance)
			{
				Utilities.ParentGameObject(gameObject, m_GestureInstance.gameObject);
			}
		}
		else
		{
			Utilities.LogError(this.gameObject, "No gesture prefab!  Gesture input will be disabled!");
		}
	}

	public void OnEnable()
	{
		Messenger<bool>.AddListener(gameObject, "PauseWorld", OnPauseWorld);

		FingerGestures.OnFingerDown += OnFingerGesturesFingerDown;
		FingerGestures.OnFingerMove += OnFingerGesturesFingerMove;
		FingerGestures.OnFingerUp += OnFingerGesturesFingerUp;
	}

	public void OnDisable()
	{
		Messenger<bool>.RemoveListener(gameObject, "PauseWorld", OnPauseWorld);

		FingerGestures.OnFingerDown -= OnFingerGesturesFingerDown;
		FingerGestures.OnFingerMove -= OnFingerGesturesFingerMove;
		FingerGestures.OnFingerUp -= OnFingerGesturesFingerUp;
	}

	public void OnDestroy()
	{
		//Clean up the gesture instance
		if (null != m_GestureInstance)
		{
			Utilities.DestroyGameObject(m_GestureInstance);
		}
	}

	public void Update()
	{
	}

	public void OnGestureEnd(Gesture GestureInstance)
	{
		// Now do the actual input relay based on the gesture data
		if (null != GestureInstance)
		{
			BroadcastGestureInput(GestureInstance);
		}
	}

	private void OnPauseWorld(ref bool IsPaused)
	{
		m_IsPaused = IsPaused;
	}

	private bool ScreenPositionToWorldPosition(Vector3 ScreenPosition, out Vector3 WorldPosition)
	{
		// Raycast from the camera
		Ray ScreenRay = Camera.main.ScreenPointToRay(ScreenPosition);
		RaycastHit RayCastHitInfo;

		if (Physics.Raycast(ScreenRay, out RayCastHitInfo, float.PositiveInfinity, m_InputCollisionLayerMask))
		{
			WorldPosition = RayCastHitInfo.point;
			return true;
		}

		WorldPosition = Vector3.zero;
		return false;
	}

	#region FingerGestures delegates
	void OnFingerGesturesFingerDown(int FingerIndex, Vector2 ScreenFingerPosition)
	{
		if (!m_IsPaused && FingerIndex == 0)
		{
			if (null != m_GestureInstance)
			{
				Vector3 WorldPosition = Vector3.zero;
				if (ScreenPositionToWorldPosition(ScreenFingerPosition, out WorldPosition))
				{
					m_GestureInstance.OnBegin(this, WorldPosition);
				}
			}
		}
    }

	void OnFingerGesturesFingerMove(int FingerIndex, Vector2 ScreenFingerPosition)
	{
		if (!m_IsPaused && FingerIndex == 0)
		{
			if (null != m_GestureInstance)
			{
				// Do a raycast from the ScreenFingerPosition to update the raycast
				Vector3 WorldPosition = Vector3.zero;
				if (ScreenPositionToWorldPosition(ScreenFingerPosition, out WorldPosition))
				{
					m_GestureInstance.OnMove(WorldPosition);
				}
				else
				{
					m_GestureInstance.OnEnd();
				}
			}
		}
	}

	void OnFingerGesturesFingerUp(int FingerIndex, Vector2 ScreenFingerPosition, float TimeDown)
	{
		if (!m_IsPaused && FingerIndex == 0)
		{
			if (null != m_GestureInstance)
			{
				m_GestureInstance.OnEnd();
			}
		}
	}
	#endregion
	
	private void BroadcastGestureInput(Gesture GestureInstance)
	{
		// Send broadcast to all listeners
		LayerMask ControlLayers = m_ControlLayers;
		Vector3 Position = GestureInstance.GetBeginPoint();
		List<Vector3> GesturePoints = GestureInstance.GetPathPoints();
		float Radius = GestureInstance.GetBeginRadius();
		Messenger<LayerMask, Vector3, List<Vector3>, float>.BroadcastToAllListeners("SetNavMeshAgentsInLayersDestinationsIfWithinRadius", ref ControlLayers, ref Position, ref GesturePoints, ref Radius);
	}
}
