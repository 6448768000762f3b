/*
 * Drives a NavMeshAgent from broadcast messages. A single destination is applied at once, while a
 * list is queued and handed to the agent one entry at a time from Update whenever the agent has no
 * path or a stuck timeout elapses. Three timers with random lengths pace the work: the stuck
 * timeout, short bursts of obstacle avoidance, and re-aiming at the screen center while off
 * screen. Pause and movement-disable messages share one stop reference count. Swarm activation
 * resets the timers, flags, path and count.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(NavMeshAgent))]
public class DirectableNavMeshAgent : EndGamesSwarmItemBase
{
	/// <summary>
	/// Each min/max pair is clamped in Awake so that min &gt;= 0 and max &gt;= min; timer lengths
	/// are drawn with Random.Range between them on every reset.
	/// </summary>
	public float m_StuckTimeoutMin = 2.0f;
	public float m_StuckTimeoutMax = 3.0f;
	public float m_AvoidIntervalMin = 0.1f;
	public float m_AvoidIntervalMax = 0.2f;
	public float m_AutoDirectIntervalMin = 1.0f;
	public float m_AutoDirectIntervalMax = 1.5f;
	/// <summary>
	/// Takes effect only when an OffScreenDetector is on the same GameObject.
	/// </summary>
	public bool m_AutoDirectToCenterIfOffScreen = false;
	
	private Transform m_Transform;
	private NavMeshAgent m_NavMeshAgent;
	private OffScreenDetector m_OffScreenDetector;
	private bool m_IsMovementEnabled = true;
	private bool m_IsDirectingEnabled = true;
	
	private bool m_IsPaused;
	/// <summary>
	/// Number of outstanding stop requests from pause and movement-disable; the agent stays stopped
	/// while this is above zero.
	/// </summary>
	private int m_StopReferenceCount;
	private Timer m_StuckTimer;
	private Timer m_AvoidIntervalTimer;
	private Timer m_AutoDirectIntervalTimer;
	/// <summary>
	/// Queue consumed from index 0; the current target is held by the agent, not by this list.
	/// </summary>
	private List<Vector3> m_Destinations = new List<Vector3>();
	
	public DirectableNavMeshAgent ()
	{
	}

	public override void Awake()
	{
		base.Awake ();
		
		m_Transform = gameObject.transform;
		GetNavMeshAgent();
		m_OffScreenDetector = gameObject.GetComponent<OffScreenDetector>();
		
		m_StuckTimeoutMin = Mathf.Max (m_StuckTimeoutMin,0);
		m_StuckTimeoutMax = Mathf.Max (m_StuckTimeoutMax,m_StuckTimeoutMin);
		// Starts at length 0; ResetStuckTimer gives it a real length each time a queued
		// destination is taken.
		m_StuckTimer = new Timer (0,true);
		
		m_AvoidIntervalMin = Mathf.Max (m_AvoidIntervalMin,0);
		m_AvoidIntervalMax = Mathf.Max (m_AvoidIntervalMax,m_AvoidIntervalMin);
		// With both avoid bounds at zero the timer stays null and Update never touches obstacle
		// avoidance.
		if (!Utilities.AreFloatsEqual(0,m_AvoidIntervalMin) || !Utilities.AreFloatsEqual(0,m_AvoidIntervalMax))
		{
			m_AvoidIntervalTimer = new Timer (m_AvoidIntervalMin,true);
		}

		m_AutoDirectIntervalMin = Mathf.Max (m_AutoDirectIntervalMin,0);
		m_AutoDirectIntervalMax = Mathf.Max (m_AutoDirectIntervalMax,m_AutoDirectIntervalMin);
		// Length 0 until the first directed destination resets it to a random interval.
		m_AutoDirectIntervalTimer = new Timer (0,true);
}

	public override void Start()
	{
		base.Start ();		
	}

	public override void OnEnable()
	{
		base.OnEnable ();		
	}

	public override void OnDisable()
	{
		base.OnDisable ();
	}

	public override void OnDestroy()
	{
		base.OnDestroy ();
	}

	public void Update()
	{
		bool stuck = false;
		if (m_StuckTimer.GetIsRunning ())
		{
			m_StuckTimer.Update ();
			stuck = m_StuckTimer.GetIsElapsed ();
		}
		// Either condition pops the next queued destination; with an empty queue nothing happens,
		// so a stuck agent keeps its current path.
		if (!GetIsMoving() || stuck)
		{
			TargetNextDestination ();
		}
		
		if (m_AvoidIntervalTimer != null)
		{
			// Avoidance is forced off every frame and set to low quality only on the frame the
			// interval elapses, lasting until the next Update; bounds of 0.1 and 0.2 give one such
			// frame every 0.1 to 0.2 seconds.
			if (m_NavMeshAgent.obstacleAvoidanceType != ObstacleAvoidanceType.NoObstacleAvoidance)
			{
				m_NavMeshAgent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
			}
			m_AvoidIntervalTimer.Update ();
			if (m_AvoidIntervalTimer.GetIsElapsed ())
			{
				m_NavMeshAgent.obstacleAvoidanceType = ObstacleAvoidanceType.LowQualityObstacleAvoidance;
				ResetAvoidIntervalTimer();
			}	
		}
		
		if (m_AutoDirectToCenterIfOffScreen && 
		    null!=m_OffScreenDetector && 
		    m_OffScreenDetector.GetIsOffScreen())
		{
			// Time counts only while off screen; re-aiming at the center restarts this timer
			// through SetNavMeshAgentDestination.
			m_AutoDirectIntervalTimer.Update();
			if (m_AutoDirectIntervalTimer.GetIsElapsed())
			{
				AutoDirectToCenter();
			}
		}
	}

	public void OnDrawGizmos() 
	{		
		// Fetches the agent lazily because gizmos can draw before Awake runs.
		GetNavMeshAgent ();
		
		if (m_IsMovementEnabled)
		{
			if (GetIsMoving())
			{
				Gizmos.color = Color.green;
				Gizmos.DrawWireSphere (m_NavMeshAgent.destination, m_NavMeshAgent.stoppingDistance);
				Gizmos.DrawLine (m_Transform.position, m_NavMeshAgent.destination);
			}
			
			// The magenta chain runs from the current target through the queue in order, with
			// spheres sized by the stopping distance.
			if (m_Destinations.Count > 0)
			{
				Gizmos.color = Color.magenta;
	        	Gizmos.DrawLine (m_NavMeshAgent.destination,m_Destinations[0]);
				
				Vector3 previousDestination = Vector3.zero;
		
				foreach (Vector3 destination in m_Destinations)
				{	
			        Gizmos.DrawWireSphere(destination, m_NavMeshAgent.stoppingDistance);
					// Vector3.zero marks the first point, so a queued destination exactly at the
					// origin gets no line from its predecessor.
					if (previousDestination != Vector3.zero)
					{
			        	Gizmos.DrawLine (previousDestination,destination);
					}
					previousDestination = destination;
				}
			}
		}
	}
	
	public void GetNavMeshAgentDestination (out Vector3 Destination)
	{
		Destination = m_NavMeshAgent.destination;
	}

	/// <summary>
	/// Ignored while directing is disabled; otherwise it also broadcasts
	/// DirectableNavMeshAgentDirected and restarts the auto-direct interval.
	/// </summary>
	public void SetNavMeshAgentDestination (Vector3 Destination)
	{
		if(m_IsDirectingEnabled)
		{
			m_NavMeshAgent.SetDestination (Destination);
			Messenger.Broadcast (gameObject,"DirectableNavMeshAgentDirected");
			ResetAutoDirectIntervalTimer();
		}
	}
	
	public void GetNavMeshAgentDestinations (out List<Vector3> Destinations)
	{
		// Hands back a copy, so callers cannot alter the queue.
		Destinations = new List<Vector3> (m_Destinations);
	}

	public void SetNavMeshAgentDestinations (List<Vector3> Destinations)
	{
		if(m_IsDirectingEnabled)
		{
			// Replaces the whole queue with a copy; the agent keeps its current target until
			// Update pops the first entry.
			m_Destinations = new List<Vector3> (Destinations);
		}
	}

	public override void OnSwarmItemActivated()
	{
		base.OnSwarmItemActivated ();

		// Forces the timers to elapsed, and the lines below reset every flag and the stop count,
		// so a reused swarm item starts with no path and is free to move.
		m_StuckTimer.Elapse ();
		if (m_AvoidIntervalTimer != null)
		{
			m_AvoidIntervalTimer.Elapse ();
		}
		m_AutoDirectIntervalTimer.Elapse();
		m_IsMovementEnabled = true;
		m_IsPaused = false;
		m_IsDirectingEnabled = true;
		m_StopReferenceCount = 0;
		m_NavMeshAgent.ResetPath ();
		m_NavMeshAgent.Resume();
	}

	public override void OnSwarmItemPostActivated()
	{
		base.OnSwarmItemPostActivated ();
	}

	public override void OnSwarmItemDeactivated()
	{
		base.OnSwarmItemDeactivated ();
	}

	protected override void RegisterMessageHandlers (bool DoRegister)
	{
		// Comparing with m_AreMessageHandlersRegistered keeps repeated calls from adding duplicate
		// listeners or removing absent ones; the base call runs in both cases.
		if (DoRegister != m_AreMessageHandlersRegistered)
		{
			if (DoRegister)
			{
				Messenger<bool>.AddListener (gameObject,"PauseWorld", OnPauseWorld);
				Messenger<bool>.AddListener (gameObject,"EnableMovement", OnEnableMovement);
				Messenger<bool>.AddListener (gameObject,"EnableDirecting", OnEnableDirecting);
				Messenger<LayerMask,Vector3>.AddListener (gameObject,"SetNavMeshAgentsInLayersDestination", OnSetNavMeshAgentsInLayersDestination);	
				Messenger<LayerMask,Vector3,float>.AddListener (gameObject,"SetNavMeshAgentsInLayersDestinationIfWithinRadius", OnSetNavMeshAgentsInLayersDestinationIfWithinRadius);						
				Messenger<LayerMask,List<Vector3>>.AddListener (gameObject,"SetNavMeshAgentsInLayersDestinations", OnSetNavMeshAgentsInLayersDestinations);	
				Messenger<LayerMask,Vector3,List<Vector3>,float>.AddListener (gameObject,"SetNavMeshAgentsInLayersDestinationsIfWithinRadius", OnSetNavMeshAgentsInLayersDestinationsIfWithinRadius);						
				Messenger<Vector3>.AddListener (gameObject,"GetNavMeshAgentDestination", OnGetNavMeshAgentDestination);
				Messenger<Vector3>.AddListener (gameObject,"SetNavMeshAgentDestination", OnSetNavMeshAgentDestination);
				Messenger<List<Vector3>>.AddListener (gameObject,"GetNavMeshAgentDestinations", OnGetNavMeshAgentDestinations);
				Messenger<List<Vector3>>.AddListener (gameObject,"SetNavMeshAgentDestinations", OnSetNavMeshAgentDestinations);
			}
			else
			{
				Messenger<bool>.RemoveListener (gameObject,"PauseWorld", OnPauseWorld);
				Messenger<bool>.RemoveListener (gameObject,"EnableMovement", OnEnableMovement);
				Messenger<bool>.RemoveListener (gameObject,"EnableDirecting", OnEnableDirecting);
				Messenger<LayerMask,Vector3>.RemoveListener (gameObject,"SetNavMeshAgentsInLayersDestination", OnSetNavMeshAgentsInLayersDestination);	
				Messenger<LayerMask,Vector3,float>.RemoveListener (gameObject,"SetNavMeshAgentsInLayersDestinationIfWithinRadius", OnSetNavMeshAgentsInLayersDestinationIfWithinRadius);						
				Messenger<LayerMask,List<Vector3>>.RemoveListener (gameObject,"SetNavMeshAgentsInLayersDestinations", OnSetNavMeshAgentsInLayersDestinations);	
				Messenger<LayerMask,Vector3,List<Vector3>,float>.RemoveListener (gameObject,"SetNavMeshAgentsInLayersDestinationsIfWithinRadius", OnSetNavMeshAgentsInLayersDestinationsIfWithinRadius);						
				Messenger<Vector3>.RemoveListener (gameObject,"GetNavMeshAgentDestination", OnGetNavMeshAgentDestination);
				Messenger<Vector3>.RemoveListener (gameObject,"SetNavMeshAgentDestination", OnSetNavMeshAgentDestination);
				Messenger<List<Vector3>>.RemoveListener (gameObject,"GetNavMeshAgentDestinations", OnGetNavMeshAgentDestinations);
				Messenger<List<Vector3>>.RemoveListener (gameObject,"SetNavMeshAgentDestinations", OnSetNavMeshAgentDestinations);
			}
		}
		base.RegisterMessageHandlers (DoRegister);
	}

	private void GetNavMeshAgent ()
	{
		if (null == m_NavMeshAgent)
		{
			m_NavMeshAgent = gameObject.GetComponent<NavMeshAgent> ();	
		}
	}

	private void OnPauseWorld (ref bool IsPaused)
	{
		// Only a change of state counts, so repeated identical pause messages do not push the stop
		// count twice.
		if (gameObject.active && m_IsPaused != IsPaused)
		{
			m_IsPaused = IsPaused;
			Stop (m_IsPaused);
		}
	}

	private void OnEnableMovement (ref bool MovementEnabled)
	{
		if (gameObject.active && m_IsMovementEnabled != MovementEnabled)
		{
			m_IsMovementEnabled = MovementEnabled;
			// Disabling movement adds a stop reference and enabling removes one, the same as
			// pausing.
			Stop (!m_IsMovementEnabled);
		}
	}

	private void OnEnableDirecting (ref bool DirectingEnabled)
	{
		if (gameObject.active && m_IsDirectingEnabled != DirectingEnabled)
		{
			m_IsDirectingEnabled = DirectingEnabled;		
		}
	}

	private void OnSetNavMeshAgentsInLayersDestination (ref LayerMask LayerMaskFilter, ref Vector3 Destination)
	{
		// Each of these handlers ignores broadcasts while the GameObject is inactive and forwards
		// the unwrapped arguments.
		if (gameObject.active )
		{			
			SetNavMeshAgentsInLayersDestination (LayerMaskFilter, Destination);
		}
	}
		
	private void OnSetNavMeshAgentsInLayersDestinationIfWithinRadius (ref LayerMask LayerMaskFilter, ref Vector3 Destination, ref float Radius)
	{
		if (gameObject.active )
		{			
			SetNavMeshAgentsInLayersDestinationIfWithinRadius (LayerMaskFilter, Destination, Radius);
		}
	}

	private void OnSetNavMeshAgentsInLayersDestinations (ref LayerMask LayerMaskFilter, ref List<Vector3> Destinations)
	{
		if (gameObject.active )
		{			
			SetNavMeshAgentsInLayersDestinations (LayerMaskFilter, Destinations);
		}
	}
		
	private void OnSetNavMeshAgentsInLayersDestinationsIfWithinRadius (ref LayerMask LayerMaskFilter, ref Vector3 BeginPoint, ref List<Vector3> Destinations, ref float Radius)
	{
		if (gameObject.active )
		{	
			SetNavMeshAgentsInLayersDestinationsIfWithinRadius (LayerMaskFilter, BeginPoint, Destinations, Radius);
		}
	}
	
	private void OnGetNavMeshAgentDestination (ref Vector3 Destination)
	{
		if (gameObject.active)
		{			
			// When inactive, Destination keeps whatever value the broadcaster passed in.
			GetNavMeshAgentDestination (out Destination);
		}
	}
		
	private void OnSetNavMeshAgentDestination (ref Vector3 Destination)
	{
		if (gameObject.active)
		{				
			SetNavMeshAgentDestination (Destination);		
		}
	}

	private void OnGetNavMeshAgentDestinations (ref List<Vector3> Destinations)
	{
		if (gameObject.active)
		{			
			GetNavMeshAgentDestinations (out Destinations);
		}
	}
		
	private void OnSetNavMeshAgentDestinations (ref List<Vector3> Destinations)
	{
		if (gameObject.active)
		{				
			SetNavMeshAgentDestinations (Destinations);		
		}
	}

	private bool GetIsMoving()
	{
		// Counts a pending path calculation as moving, so Update does not pop another destination
		// while a path is still being computed.
		return m_NavMeshAgent.pathPending || m_NavMeshAgent.hasPath;
	}
	
	private void SetNavMeshAgentsInLayersDestination (LayerMask LayerMaskFilter, Vector3 Destination)
	{
		if (m_IsDirectingEnabled && Utilities.IsGameObjectInLayers (gameObject, LayerMaskFilter))
		{	
			SetNavMeshAgentDestination (Destination);		
		}
	}
		
	private void SetNavMeshAgentsInLayersDestinationIfWithinRadius (LayerMask LayerMaskFilter, Vector3 Destination, float Radius)
	{
		if (m_IsDirectingEnabled && Utilities.IsGameObjectInLayers (gameObject, LayerMaskFilter))
		{				
			// Compares squared distances, which avoids a square root: with Radius 5, a destination
			// 4 units away passes because 16 <= 25.
			bool withinRadius = (Destination - m_Transform.position).sqrMagnitude <= (Radius*Radius);
			if (withinRadius)
			{
				SetNavMeshAgentDestination (Destination);		
			}
		}
	}

	private void SetNavMeshAgentsInLayersDestinations (LayerMask LayerMaskFilter, List<Vector3> Destinations)
	{
		// An empty list is ignored here rather than clearing the queue.
		if (m_IsDirectingEnabled && Utilities.IsGameObjectInLayers (gameObject, LayerMaskFilter) && Destinations.Count > 0)
		{					
			SetNavMeshAgentDestinations (Destinations);		
		}
	}
		
	private void SetNavMeshAgentsInLayersDestinationsIfWithinRadius (LayerMask LayerMaskFilter, Vector3 BeginPoint, List<Vector3> Destinations, float Radius)
	{
		if (m_IsDirectingEnabled && Utilities.IsGameObjectInLayers (gameObject, LayerMaskFilter) && Destinations.Count > 0)
		{				
			// The radius test uses BeginPoint, not the destinations, to choose which agents
			// receive the route.
			bool withinRadius = (BeginPoint - m_Transform.position).sqrMagnitude <= (Radius*Radius);
			if (withinRadius)
			{
				SetNavMeshAgentDestinations (Destinations);		
			}
		}
	}

	private void ResetStuckTimer()
	{
		if (m_StuckTimer != null)
		{
			// With bounds of 2 and 3, the timeout is any value from 2 to 3 seconds.
			m_StuckTimer.SetLength(Random.Range(m_StuckTimeoutMin,m_StuckTimeoutMax));
			m_StuckTimer.Reset();
		}
	}
	
	private void ResetAvoidIntervalTimer()
	{
		if (m_AvoidIntervalTimer != null)
		{
			m_AvoidIntervalTimer.SetLength(Random.Range(m_AvoidIntervalMin,m_AvoidIntervalMax));
			m_AvoidIntervalTimer.Reset();
		}
	}
	
	private void ResetAutoDirectIntervalTimer()
	{
		if (m_AutoDirectIntervalTimer != null)
		{
			m_AutoDirectIntervalTimer.SetLength(Random.Range(m_AutoDirectIntervalMin,m_AutoDirectIntervalMax));
			m_AutoDirectIntervalTimer.Reset();			
		}
	}
	
	private Vector3 TakeNextDestination()
	{
		// Throws on an empty queue; TargetNextDestination checks Count first.
		Vector3 nextDestination = m_Destinations[0];
		m_Destinations.RemoveAt (0);
		return nextDestination;
	}
	
	private bool TargetNextDestination()
	{		
		if (m_Destinations.Count>0)
		{			
			// With directing disabled, the entry is still removed from the queue but is not
			// applied.
			SetNavMeshAgentDestination (TakeNextDestination());
			// Restarts the stuck timeout for the new target; when it elapses, Update pops the next
			// entry even if this one was not reached.
			ResetStuckTimer();
			return true;
		}
		return false;
	}	
	
	private void Stop (bool DoStop)
	{
		if (DoStop)
		{			
			// Only the first request calls NavMeshAgent.Stop. Pausing and then disabling movement
			// gives a count of 2, and the agent resumes only after both are released.
			if (0 == m_StopReferenceCount)
			{								
				m_NavMeshAgent.Stop (true);						 
			}
			m_StopReferenceCount++;
		} 
		else 
		{			
			if (1 == m_StopReferenceCount)
			{				
				m_NavMeshAgent.Resume ();
			} 	
			// Clamped at zero so an unmatched release cannot make the count negative.
			m_StopReferenceCount = Mathf.Max (m_StopReferenceCount-1, 0);		
		}		
	}
	
	private void AutoDirectToCenter ()
	{
		Camera camera = Camera.main;
		// Viewport point (0.5, 0.5) at far-clip depth lies on the camera's center ray; its height
		// is then replaced with the agent's so the target sits at the agent's level.
		Vector3 viewportCenterAtFarClip = new Vector3 (0.5f,0.5f,camera.farClipPlane); 
		Vector3 worldCenter = camera.ViewportToWorldPoint (viewportCenterAtFarClip);
		worldCenter.y = m_Transform.position.y;
		
		SetNavMeshAgentDestination (worldCenter);
	}
}
