/*
 * Spawns copies of a prefab when this object receives its "AboutToDie" message while active. A
 * percent roll decides whether anything spawns at all. If it does, it places up to m_ProduceCount
 * copies at this object's position and rotation, limited by Utilities.GetMaxInstantiateCount. Each
 * copy can be sent a "MakeInvincible" message carrying a duration. Awake clamps the inspector
 * values first, so the later checks in TryToProduce can rely on their ranges.
 */
using UnityEngine;

[RequireComponent(typeof(HitPoints))]
public class OnDeathProducer : EndGamesSwarmItemBase
{

	public Spawnable	m_SpawnablePrefab;
	public float		m_ProducedInvincibilityTime;
	
	public int		m_PercentChanceToProduce	= 100;
	public int		m_ProduceCount				= 1;
	
	// Virtual methods

	public override void Awake()
    {
        base.Awake();
        
		// Keeps the chance within 0 to 100 and the count and invincibility time non-negative,
		// whatever was typed in the inspector.
		m_PercentChanceToProduce	= Mathf.Clamp(m_PercentChanceToProduce,	0, 100);
		m_ProduceCount				= Mathf.Max(m_ProduceCount,				0);
		m_ProducedInvincibilityTime	= Mathf.Max(m_ProducedInvincibilityTime,0);     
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
	
	public override void OnSwarmItemActivated() 
	{
		base.OnSwarmItemActivated();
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
		// Adds or removes the listener only when the requested state differs from the current one,
		// so it is never added twice or removed when absent.
		if (DoRegister != m_AreMessageHandlersRegistered)
		{
			if (DoRegister)
			{
				Messenger.AddListener(gameObject, "AboutToDie", OnAboutToDie);
			}
			else
			{
				Messenger.RemoveListener(gameObject, "AboutToDie", OnAboutToDie);
			}
		}
		
		base.RegisterMessageHandlers(DoRegister);
	}
	
	// Message handling methods
	
	private void OnAboutToDie()
	{
		if (gameObject.active)
		{
			TryToProduce();
		}
	}
	
	// Methods
	
	private void TryToProduce()
	{
		if (null != m_SpawnablePrefab && m_ProduceCount > 0)
		{			
			// The integer overload of Random.Range returns 0 to 99, so a chance of 100 passes
			// every time and 0 never does.
			if (Random.Range(0, 100) < m_PercentChanceToProduce)
			{
				int	InstantiateCount = Utilities.GetMaxInstantiateCount(m_SpawnablePrefab.GetEndGamesSwarmItem());
				
				if (InstantiateCount > 0)
				{
					// For example, a cap of 3 with m_ProduceCount 5 spawns 3 copies.
					int	InstantiateableCount = Mathf.Min(InstantiateCount, m_ProduceCount);
				
					while (InstantiateableCount > 0)
					{
						Spawnable	NewSpawnable = Spawnable.Spawn(m_SpawnablePrefab, gameObject.transform.position, gameObject.transform.rotation);
						--InstantiateableCount;

						if (null != NewSpawnable && m_ProducedInvincibilityTime > 0)
						{					
							// Copied into a local because Broadcast takes the value by ref.
							float	InvincibilityTime = m_ProducedInvincibilityTime;
							Messenger<float>.Broadcast(NewSpawnable.gameObject, "MakeInvincible", ref InvincibilityTime);
						}
					}
				}
			}
		}
	}
}
