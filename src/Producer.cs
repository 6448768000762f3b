/*
 * Runs a random-length timer while not paused. Each time it elapses, it rolls a chance to spawn
 * copies of a prefab at this object. The chance can be scaled by a clone-rate multiplier from a
 * CloneRateManager found by broadcast. On success it plays an effect once, then spawns up to
 * m_ProduceCount copies, limited by Utilities.GetMaxInstantiateCount. Each copy takes this
 * object's navigation destination, route and fidget state when this object reports them. Swarm
 * activation unpauses, restarts the timer and looks up the manager, and "PauseWorld" messages
 * toggle pausing.
 */
using UnityEngine;

[RequireComponent(typeof(Spawnable))]
public class Producer : EndGamesSwarmItemBase
{

	public Spawnable		m_SpawnablePrefab;
	public BasicEffect		m_ProduceBasicEffect;
	public float			m_MinProduceInterval;
	public float			m_MaxProduceInterval;
	public bool				m_AffectedByCloneRateMultiplier;
	
	private bool		m_IsPaused									= false;	
	private Spawnable	m_Spawnable;				
	private Timer		m_ProduceIntervalTimer;
	private CloneRateManager	m_CloneRateManager					= null;
	
	public int		m_PercentChanceToProduce	= 100;
	public int		m_ProduceCount				= 1;
	
	// Virtual methods

	public override void Awake()
    {
        base.Awake();
        
        m_Spawnable = gameObject.GetComponent<Spawnable>();
        
		// A floor of s_SmallDelta stops the interval from being zero, and raising the maximum to
		// the minimum keeps the range ordered.
		m_MinProduceInterval = Mathf.Max(m_MinProduceInterval, Constants.s_SmallDelta);
		m_MaxProduceInterval = Mathf.Max(m_MinProduceInterval, m_MaxProduceInterval);
        // The timer must exist before ResetProduceIntervalTimer sets its length.
        m_ProduceIntervalTimer = new Timer(0, true);
        ResetProduceIntervalTimer();
        
		m_PercentChanceToProduce	= Mathf.Clamp(m_PercentChanceToProduce,	0, 100);
		m_ProduceCount				= Mathf.Max(m_ProduceCount,				0);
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
		if (!m_IsPaused)
		{
			UpdateProducing();
		}
	}
	
	public override void OnSwarmItemActivated() 
	{
		base.OnSwarmItemActivated();
		
		// Activation always clears the pause, whatever state was set before.
		m_IsPaused = false;
		ResetProduceIntervalTimer();
		GetCloneRateManager();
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
				Messenger<bool>.AddListener(gameObject, "PauseWorld", OnPauseWorld);
			}
			else
			{
				Messenger<bool>.RemoveListener(gameObject, "PauseWorld", OnPauseWorld);
			}
		}
		
		base.RegisterMessageHandlers(DoRegister);
	}
	
	// Message handling methods
	
	private void OnPauseWorld(ref bool IsPaused)
	{
		// Inactive objects ignore pause messages.
		if (gameObject.active)
		{
			m_IsPaused = IsPaused;
		}
	}
	
	private void GetCloneRateManager()
	{
		if (null == m_CloneRateManager)
		{
			Spawnable	Spawnable = m_SpawnablePrefab;
			// The manager arrives through the ref argument; if no listener answers it stays null,
			// the multiplier is 1, and the lookup runs again on the next activation.
			Messenger<Spawnable, CloneRateManager>.BroadcastToAllListeners("GetCloneRateManager", ref Spawnable, ref m_CloneRateManager);
		}
	}
	
	private float GetCloneRateMultiplier()
	{
		if (null != m_CloneRateManager)
		{
			return m_CloneRateManager.GetCloneRateMultiplier();
		}
		
		return 1.0f;
	}

	// Methods
	
	private void TryToProduce()
	{
		if (null != m_SpawnablePrefab && m_ProduceCount > 0)
		{			
			float	PercentChanceToProduce = m_PercentChanceToProduce;
			
			if (m_AffectedByCloneRateMultiplier)
			{
				// For example, 100 times a multiplier of 0.5 gives 50, so rolls 0 to 49 pass; a
				// multiplier above 1 can lift a lower chance toward or past 100.
				PercentChanceToProduce *= GetCloneRateMultiplier();
			}
			
			if (Random.Range(0, 100) < PercentChanceToProduce)
			{
				int	InstantiateCount = Utilities.GetMaxInstantiateCount(m_SpawnablePrefab.GetEndGamesSwarmItem());
				
				if (InstantiateCount > 0)
				{				
					// Played once per successful roll, before any copy is spawned.
					BasicEffect.PlayEffect(gameObject, m_ProduceBasicEffect);
				
					int	InstantiateableCount = Mathf.Min(InstantiateCount, m_ProduceCount);
				
					while (InstantiateableCount > 0)
					{
						Spawnable			NewSpawnable 		= Spawnable.Spawn(m_SpawnablePrefab, gameObject.transform.position, gameObject.transform.rotation);
						
						Vector3	OwnerNavMeshAgentDestination = new Vector3();
						// Each navigation value is passed on only when the owner's getter reports
						// one.
						if (m_Spawnable.GetDirectableNavMeshAgentDestination(ref OwnerNavMeshAgentDestination))
						{
							NewSpawnable.SetDirectableNavMeshAgentDestination(OwnerNavMeshAgentDestination);
						}
						
						System.Collections.Generic.List<Vector3>	OwnerNavMeshAgentDestinations = new System.Collections.Generic.List<Vector3>();
						if (m_Spawnable.GetDirectableNavMeshAgentDestinations(ref OwnerNavMeshAgentDestinations))
						{
							NewSpawnable.SetDirectableNavMeshAgentDestinations(OwnerNavMeshAgentDestinations);
						}
						
						FidgetingNavMeshAgent.UpdateState OwnerUpdateState = FidgetingNavMeshAgent.UpdateState.Idle;
						if (m_Spawnable.GetFidgetingNavMeshAgentUpdateState(ref OwnerUpdateState))
						{
							NewSpawnable.SetFidgetingNavMeshAgentUpdateState(OwnerUpdateState);
						}
						
						--InstantiateableCount;
						
						// Runs after navigation and fidget state are set on the new copy.
						NewSpawnable.PerformEarlyProximityCheck();
					}
				}
			}
		}		
	}
	
	private void ResetProduceIntervalTimer()
	{
		m_ProduceIntervalTimer.SetLength(Random.Range(m_MinProduceInterval, m_MaxProduceInterval));
		m_ProduceIntervalTimer.Reset();
	}
	
	private void UpdateProducing()
	{
		m_ProduceIntervalTimer.Update();
		
		if (m_ProduceIntervalTimer.GetIsElapsed())
		{		
			TryToProduce();
			// Re-rolled after each attempt, so every interval gets a fresh random length.
			ResetProduceIntervalTimer();
		}
	}
}
