/*
 * Keeps an idle NavMeshAgent wandering to nearby random points through a four-state loop of Idle,
 * Fidgeting, Moving and BecomingIdle. Awake caches the agent's original speeds, fills a delegate
 * table indexed by UpdateState and builds the settle timer. Update then runs the current state's
 * delegate each frame unless the agent is paused or movement is disabled. Every state change goes
 * through SwitchToUpdateState, which sets the agent's speeds and, for BecomingIdle, restarts the
 * timer. Swarm activation clears the pause and movement flags and enters m_InitialUpdateState.
 */
using UnityEngine;

/// <summary>
/// This class will attempt to make its GameObject fidget when it's controlling a NavMeshAgent has no destination.
/// </summary>
[RequireComponent(typeof(NavMeshAgent))]
public class FidgetingNavMeshAgent : EndGamesSwarmItemBase
{
	public float m_MinIdleDestinationDistance = 1.0f;
	public float m_MaxIdleDestinationDistance = 5.0f;

	public float m_MinBecomingIdleTime = 1.0f;
	public float m_MaxBecomingIdleTime = 2.0f;

	public float m_FidgetSpeedScalar = 1.0f;

	public enum UpdateState
	{
		Idle = 0,
		Fidgeting,
		Moving,
		BecomingIdle,
	};
	public UpdateState m_InitialUpdateState = UpdateState.BecomingIdle;


	private Transform m_Transform = null;
	private NavMeshAgent m_NavMeshAgent = null;

	private float m_OriginalNavMeshAgentSpeed = 0.0f;
	private float m_OriginalNavMeshAgentAngularSpeed = 0.0f;

	private bool m_IsPaused = false;
	private bool m_IsMovementEnabled = true;


	private UpdateState m_UpdateState = UpdateState.Idle;
	private Timer m_BecomingIdleTimer = null;

	private delegate void UpdateStateDelegate();
	/// <summary>
	/// Sized from the number of UpdateState values; each member needs its delegate assigned in
	/// Awake, or its slot stays null.
	/// </summary>
	private UpdateStateDelegate[] m_UpdateStateDelegates = new UpdateStateDelegate[System.Enum.GetValues(typeof(UpdateState)).Length];

	#region Unity Functions
	public override void Awake()
	{
		base.Awake();

		m_Transform = gameObject.transform;
		m_NavMeshAgent = gameObject.GetComponent<NavMeshAgent>();

		// Captured once here. ApplyFidgetSpeed always scales from these values, so fidget scaling
		// never compounds, and speed changes made to the agent after Awake are overwritten on the
		// next state switch.
		m_OriginalNavMeshAgentSpeed = m_NavMeshAgent.speed;
		m_OriginalNavMeshAgentAngularSpeed = m_NavMeshAgent.angularSpeed;

		m_UpdateStateDelegates[(int)UpdateState.Idle] = UpdateStateIdle;
		m_UpdateStateDelegates[(int)UpdateState.Fidgeting] = UpdateStateFidgeting;
		m_UpdateStateDelegates[(int)UpdateState.Moving] = UpdateStateMoving;
		m_UpdateStateDelegates[(int)UpdateState.BecomingIdle] = UpdateStateBecomingIdle;

		// The minimum is kept positive and the maximum is never below the minimum. For example,
		// min 3 and max 2 leave max at 3, so every idle hop is exactly 3 units before scaling.
		m_MinIdleDestinationDistance = Mathf.Max(m_MinIdleDestinationDistance, Constants.s_SmallDelta);
		m_MaxIdleDestinationDistance = Mathf.Max(m_MaxIdleDestinationDistance, m_MinIdleDestinationDistance);

		m_MinBecomingIdleTime = Mathf.Max(m_MinBecomingIdleTime, Constants.s_SmallDelta);
		m_MaxBecomingIdleTime = Mathf.Max(m_MaxBecomingIdleTime, m_MinBecomingIdleTime);

		// ResetBecomingIdleTimer replaces this length with a random one on every switch into
		// BecomingIdle.
		m_BecomingIdleTimer = new Timer(1.0f, true);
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
		if (!m_IsPaused && m_IsMovementEnabled)
		{
			m_UpdateStateDelegates[(int)m_UpdateState]();
		}
	}

	public UpdateState GetUpdateState()
	{
		return m_UpdateState;
	}

	/// <summary>
	/// Routed through SwitchToUpdateState so the agent's speeds and the settle timer match the new
	/// state.
	/// </summary>
	public void SetUpdateState(UpdateState NewUpdateState)
	{
		SwitchToUpdateState(NewUpdateState);
	}
	#endregion

	#region EndGamesSwarmItemBase Functions
	public override void OnSwarmItemActivated()
	{
		base.OnSwarmItemActivated();

		m_IsMovementEnabled = true;
		m_IsPaused = false;

		SwitchToUpdateState(m_InitialUpdateState);
	}

	public override void OnSwarmItemPostActivated()
	{
		base.OnSwarmItemPostActivated();
	}

	public override void OnSwarmItemDeactivated()
	{
		base.OnSwarmItemDeactivated();
	}
	#endregion

	#region EndGamesSwarmItem Functions
	protected override void RegisterMessageHandlers(bool DoRegister)
	{
		// Listeners are added or removed only when the requested state differs from the current
		// registration, so repeated calls do not register twice; the base call runs either way.
		if (DoRegister != m_AreMessageHandlersRegistered)
		{
			if (DoRegister)
			{
				Messenger<bool>.AddListener(gameObject, "PauseWorld", OnPauseWorld);
				Messenger<bool>.AddListener(gameObject, "EnableMovement", OnEnableMovement);

				Messenger<UpdateState>.AddListener(gameObject, "GetFidgetingNavMeshAgentUpdateState", OnGetFidgetingNavMeshAgentUpdateState);
				Messenger<UpdateState>.AddListener(gameObject, "SetFidgetingNavMeshAgentUpdateState", OnSetFidgetingNavMeshAgentUpdateState);
			}
			else
			{
				Messenger<bool>.RemoveListener(gameObject, "PauseWorld", OnPauseWorld);
				Messenger<bool>.RemoveListener(gameObject, "EnableMovement", OnEnableMovement);

				Messenger<UpdateState>.RemoveListener(gameObject, "GetFidgetingNavMeshAgentUpdateState", OnGetFidgetingNavMeshAgentUpdateState);
				Messenger<UpdateState>.RemoveListener(gameObject, "SetFidgetingNavMeshAgentUpdateState", OnSetFidgetingNavMeshAgentUpdateState);
			}
		}

		base.RegisterMessageHandlers(DoRegister);
	}

	private void OnPauseWorld(ref bool IsPaused)
	{
		// Inactive GameObjects ignore this message, as in the three handlers below.
		if (gameObject.active)
		{
			m_IsPaused = IsPaused;
		}
	}

	private void OnEnableMovement(ref bool MovementEnabled)
	{
		if (gameObject.active)
		{
			m_IsMovementEnabled = MovementEnabled;
		}
	}

	private void OnGetFidgetingNavMeshAgentUpdateState(ref UpdateState FidgetingNavMeshAgentUpdateState)
	{
		if (gameObject.active)
		{
			FidgetingNavMeshAgentUpdateState = GetUpdateState();
		}
	}

	private void OnSetFidgetingNavMeshAgentUpdateState(ref UpdateState FidgetingNavMeshAgentUpdateState)
	{
		if (gameObject.active)
		{
			SetUpdateState(FidgetingNavMeshAgentUpdateState);
		}
	}
	#endregion

	private bool GetIsMoving()
	{
		// pathPending counts too, so in the frames after SetDestination, before a path exists, the
		// agent is already treated as moving and Fidgeting is not left at once.
		return (m_NavMeshAgent.pathPending || m_NavMeshAgent.hasPath);
	}

	private void SetNavMeshAgentDestination(Vector3 Destination)
	{
		m_NavMeshAgent.SetDestination(Destination);
	}

	private void SetIdleDestination()
	{
		Vector3 Destination;
		float Angle = Random.Range(0.0f, Constants.s_DegreesInCircle);
		float Distance = Random.Range(m_MinIdleDestinationDistance, m_MaxIdleDestinationDistance);
		// Offsets lie on a horizontal circle scaled by local scale, and y keeps the current
		// height. With Distance 2 and localScale.x 1.5, the x offset is at most 3 in magnitude.
		Destination.x = m_Transform.position.x + (Mathf.Cos(Angle) * Distance * transform.localScale.x);
		Destination.y = m_Transform.position.y;
		Destination.z = m_Transform.position.z + (Mathf.Sin(Angle) * Distance * transform.localScale.z);
		SetNavMeshAgentDestination(Destination);
	}

	#region UpdateState Functions
	private void UpdateStateIdle()
	{
		if (GetIsMoving())
		{
			SwitchToUpdateState(UpdateState.Moving);
		}
		else
		{
			// Idle lasts one frame: the agent either has a path and goes to Moving, or is sent to
			// a random nearby point and fidgets.
			SetIdleDestination();

			SwitchToUpdateState(UpdateState.Fidgeting);
		}
	}

	private void UpdateStateFidgeting()
	{
		if (!GetIsMoving())
		{
			SwitchToUpdateState(UpdateState.BecomingIdle);
		}
	}

	private void UpdateStateMoving()
	{
		if (!GetIsMoving())
		{
			SwitchToUpdateState(UpdateState.BecomingIdle);
		}
	}

	private void UpdateStateBecomingIdle()
	{
		if (GetIsMoving())
		{
			SwitchToUpdateState(UpdateState.Moving);
		}
		else
		{
			// The timer only advances on frames without a path. Gaining a path sends the agent to
			// Moving, and returning to BecomingIdle restarts the timer with a fresh length.
			m_BecomingIdleTimer.Update();
			if (m_BecomingIdleTimer.GetIsElapsed())
			{
				SwitchToUpdateState(UpdateState.Idle);
			}
		}
	}
	#endregion

	private void ResetBecomingIdleTimer()
	{
		m_BecomingIdleTimer.SetLength(Random.Range(m_MinBecomingIdleTime, m_MaxBecomingIdleTime));
		m_BecomingIdleTimer.Reset();
	}

	private void ApplyFidgetSpeed(bool DoApply)
	{
		if (DoApply)
		{
			// Example: an original speed of 3.5 and a scalar of 0.5 give 1.75 while fidgeting; any
			// other state restores 3.5.
			m_NavMeshAgent.speed = m_OriginalNavMeshAgentSpeed * m_FidgetSpeedScalar;
			m_NavMeshAgent.angularSpeed = m_OriginalNavMeshAgentAngularSpeed * m_FidgetSpeedScalar;
		}
		else
		{
			m_NavMeshAgent.speed = m_OriginalNavMeshAgentSpeed;
			m_NavMeshAgent.angularSpeed = m_OriginalNavMeshAgentAngularSpeed;
		}
	}

	private void SwitchToUpdateState(UpdateState NewUpdateState)
	{
		switch (NewUpdateState)
		{
			case FidgetingNavMeshAgent.UpdateState.Idle:
			{
				ApplyFidgetSpeed(false);
			}
			break;
			case FidgetingNavMeshAgent.UpdateState.Fidgeting:
			{
				ApplyFidgetSpeed(true);
			}
			break;
			case FidgetingNavMeshAgent.UpdateState.Moving:
			{
				ApplyFidgetSpeed(false);
			}
			break;
			case FidgetingNavMeshAgent.UpdateState.BecomingIdle:
			{
				ApplyFidgetSpeed(false);

				ResetBecomingIdleTimer();
			}
			break;
		}

		m_UpdateState = NewUpdateState;
	}
}
