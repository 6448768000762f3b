/*
 * Drives one swarm attacker: it periodically picks a victim within its vision radius, periodically
 * broadcasts that victim's position as a navigation destination, and damages any matching victim
 * it touches. Two Timer instances pace targeting and seeking in Update, and both halt while the
 * world is paused. The target is kept as a Victim plus its Transform, always set and cleared
 * together. The attacker calls AddAttacker or RemoveAttacker on a victim whenever it takes,
 * switches or drops it. m_AttackInfos decides what counts as a victim, both through a layer mask
 * and through a prefab match.
 */
using System;
using UnityEngine;

[RequireComponent( typeof( SphereCollider ) )]
public class Attacker : EndGamesSwarmItemBase
{
	[System.Serializable]
	public class AttackInfo
	{
		public Victim       m_VictimPrefab              = null;
		public BasicEffect  m_AttackBasicEffect         = null;
		public int          m_AttackDamage              = 1;
	}

	public AttackInfo[] m_AttackInfos = null;
	public float        m_TargetingVisionRadius         = 1.0f;
	public float        m_TargetVictimFrequency         = 1.0f;
	public float        m_SeekVictimFrequency           = 0.1f;

	private Transform   m_Transform                     = null;
	private bool        m_IsPaused                      = false;
	private Timer       m_TargetVictimTimer             = null;
	private Timer       m_SeekVictimTimer               = null;
	private Victim      m_TargetedVictim                = null;
	private Transform   m_TargetedVictimTransform       = null;
	private LayerMask   m_VictimLayerMask               = 0;

	public override void Awake()
	{
		base.Awake();

		m_Transform               = gameObject.transform;

		// Clamped to a small positive value so that a zero or negative inspector setting still
		// gives the timer a usable period.
		m_TargetVictimFrequency   = Mathf.Max( m_TargetVictimFrequency, Constants.s_SmallDelta );
		m_TargetVictimTimer       = new Timer( m_TargetVictimFrequency, false );
		// Starting with a random remaining time between Constants.s_SmallDelta and the full period
		// spreads out the first targeting attempts of attackers created together.
		ResetTargetVictimTimerToRandomRemaining();
		
		m_SeekVictimFrequency     = Mathf.Max( m_SeekVictimFrequency, Constants.s_SmallDelta );
		m_SeekVictimTimer         = new Timer( m_SeekVictimFrequency, false );
		ResetSeekVictimTimer();

		foreach( AttackInfo attackInfo in m_AttackInfos )
		{
			if( null != attackInfo.m_VictimPrefab )
			{
				// Builds one mask bit per victim layer, used for the overlap search and the
				// collision check; for example, a prefab on layer 8 adds 1 << 8 = 256.
				m_VictimLayerMask |= ( 1 << attackInfo.m_VictimPrefab.gameObject.layer );
			}
		}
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
		if( !m_IsPaused )
		{
			m_TargetVictimTimer.Update();
			if( m_TargetVictimTimer.GetIsElapsed() )
			{
				TargetVictim();
				ResetTargetVictimTimer();
			}
			
			m_SeekVictimTimer.Update();
			if( m_SeekVictimTimer.GetIsElapsed() )
			{
				SeekTargetedVictim();
				ResetSeekVictimTimer();
			}
		}
	}

	public void OnTriggerStay( Collider OtherCollider )
	{
		// Runs on every physics step while the trigger overlaps, so a victim in contact takes
		// damage repeatedly, not once.
		HandleCollision( OtherCollider.gameObject );
	}

	public void OnVictimDestroyed()
	{
		if( null != m_TargetedVictim )
		{
			m_TargetedVictim = null;
			m_TargetedVictimTransform = null;
		}
	}

	public void OnVictimCoatingWall( GameObject CoatingGameObject )
	{
		// Only an attacker already holding a target reacts. It leaves the old victim and takes the
		// coating object as its new target if that object matches an AttackInfo; otherwise it ends
		// up with no target.
		if( ( null != CoatingGameObject ) && ( null != m_TargetedVictim ) )
		{
			m_TargetedVictim.RemoveAttacker( this );

			Victim victim = null;
			AttackInfo attackInfo = null;
			if( CanBeVictim( CoatingGameObject, out victim, out attackInfo ) )
			{
				m_TargetedVictim = victim;
				m_TargetedVictimTransform = victim.gameObject.transform;

				m_TargetedVictim.AddAttacker( this );
			}
			else
			{
				m_TargetedVictim = null;
				m_TargetedVictimTransform = null;
			}
		}
	}

	public override void OnSwarmItemActivated()
	{
		base.OnSwarmItemActivated();
		
		m_IsPaused = false;
		m_TargetedVictim = null;
		m_TargetedVictimTransform = null;
		// Activation clears any target left from before and restarts both timers, randomising the
		// targeting one again.
		ResetTargetVictimTimerToRandomRemaining();
		ResetSeekVictimTimer();
	}
	
	public override void OnSwarmItemPostActivated()
	{
		base.OnSwarmItemPostActivated();
	}
	
	public override void OnSwarmItemDeactivated()
	{
		if( null != m_TargetedVictim )
		{
			m_TargetedVictim.RemoveAttacker( this );
			m_TargetedVictim = null;
			m_TargetedVictimTransform = null;
		}

		base.OnSwarmItemDeactivated();
	}

	protected override void RegisterMessageHandlers( bool DoRegister )
	{
		// The flag is compared before the base call runs, so listeners are added or removed only
		// when the requested state differs from the current one.
		if( DoRegister != m_AreMessageHandlersRegistered )
		{
			if( DoRegister )
			{
				Messenger<bool>.AddListener( gameObject, "PauseWorld", OnPauseWorld );
				Messenger.AddListener( gameObject, "TargetVictim", OnTargetVictim );
			}
			else
			{
				Messenger<bool>.RemoveListener( gameObject, "PauseWorld", OnPauseWorld );
				Messenger.RemoveListener( gameObject, "TargetVictim", OnTargetVictim );
			}
		}

		base.RegisterMessageHandlers( DoRegister );
	}
	
	private void OnPauseWorld( ref bool IsPaused )
	{
		if( gameObject.active )
		{
			m_IsPaused = IsPaused;
		}
	}
	
	private void OnTargetVictim()
	{
		if( gameObject.active )
		{
			TargetVictim();
		}
	}
	
	private void ResetTargetVictimTimerToRandomRemaining()
	{
		m_TargetVictimTimer.SetRemaining( UnityEngine.Random.Range( Constants.s_SmallDelta, m_TargetVictimFrequency ) );
	}
	
	private void ResetTargetVictimTimer()
	{
		m_TargetVictimTimer.Reset();
	}
	
	private void ResetSeekVictimTimer()
	{
		m_SeekVictimTimer.Reset();
	}
	
	private bool CanBeVictim( GameObject TestGameObject, out Victim VictimComponent, out AttackInfo VictimAttackInfo )
	{
		if( ( null != TestGameObject ) && Utilities.IsGameObjectInLayers( TestGameObject, m_VictimLayerMask ) )
		{
			VictimComponent = TestGameObject.GetComponent<Victim>();
			if( null != VictimComponent )
			{
				PrefabPointer victimPrefabPointer = VictimComponent.GetPrefabPointer();
				if( null != victimPrefabPointer )
				{
					foreach( AttackInfo attackInfo in m_AttackInfos )
					{
						if( null != attackInfo.m_VictimPrefab )
						{
							PrefabPointer attackVictimPrefabPointer = attackInfo.m_VictimPrefab.GetPrefabPointer();
							// The first AttackInfo whose prefab matches the victim's prefab wins.
							// On any failure both out values are null.
							if( ( null != attackVictimPrefabPointer ) && ( victimPrefabPointer.Is( attackVictimPrefabPointer ) ) )
							{
								VictimAttackInfo = attackInfo;
								return true;
							}
						}
					}
				}
			}
		}
		
		VictimComponent = null;
		VictimAttackInfo = null;
		return false;
	}

	private void HandleCollision( GameObject CollidingGameObject )
	{
		Victim victim = null;
		AttackInfo attackInfo = null;
		if( CanBeVictim( CollidingGameObject, out victim, out attackInfo ) )
		{
			BasicEffect.PlayEffect( gameObject, attackInfo.m_AttackBasicEffect );

			// Damage is negated before it is applied, so an m_AttackDamage of 1 alters hit points
			// by -1.
			int damage = -attackInfo.m_AttackDamage;
			victim.GetHitPoints().AlterHitPoints( damage );
		}
	}
	
	private void TargetVictim()
	{
		if( ( null == m_TargetedVictim ) && ( m_TargetingVisionRadius > 0.0f ) )
		{
			Collider[] overlapColliders = Physics.OverlapSphere( m_Transform.position, m_TargetingVisionRadius, m_VictimLayerMask );
			if( overlapColliders.Length > 0 )
			{
				// Makes up to Constants.s_SafetyLoopCount random picks with repetition, because the
				// overlap may include colliders on victim layers that fail the prefab match. If every
				// pick misses, the next timer elapse tries again.
				for( int i = 0; i < Constants.s_SafetyLoopCount; ++i )
				{
					int colliderIndex = UnityEngine.Random.Range( 0, overlapColliders.Length );
					Collider collider = overlapColliders[colliderIndex];
					
					Victim victim = null;
					AttackInfo attackInfo = null;
					if( CanBeVictim( collider.gameObject, out victim, out attackInfo ) )
					{
						m_TargetedVictim = victim;
						m_TargetedVictimTransform = victim.gameObject.transform;
						m_TargetedVictim.AddAttacker( this );
						break;
					}
				}
			}
		}
	}
	
	private void SeekTargetedVictim()
	{
		if( null != m_TargetedVictim )
		{
			// Sends the victim's current position at each seek interval, so the destination
			// follows a moving victim.
			Vector3 destination = m_TargetedVictimTransform.position;
			Messenger<Vector3>.Broadcast( gameObject, "SetNavMeshAgentDestination", ref destination );
		}
	}
}
