/*
 * Tracks a unit's hit points and plays damage or death effects as they change, destroying the
 * unit's swarm item when they reach zero. Every change, whether a direct call or a message on the
 * game object, passes through AlterHitPoints, which ignores it while the invincibility timer runs.
 * Activation as a swarm item restores the initial state so a reused unit starts fresh.
 */
using UnityEngine;

public class HitPoints : EndGamesSwarmItemBase
{
	public int m_MaxHitPoints = 1;
	public int m_InitialHitPoints = 1;
	public BasicEffect m_TakeDamageBasicEffect;
	public BasicEffect m_DeathBasicEffect;

	private bool m_HasDied;
	private int m_CurrentHitPoints;
	private Timer m_InvincibilityTimer;

	public override void Awake()
	{
		base.Awake();

		m_CurrentHitPoints = m_InitialHitPoints;

		m_InvincibilityTimer = new Timer(0.0f, true);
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
		UpdateInvincibility();
	}

	public void AlterHitPoints(int HitPointDelta)
	{
		if (!IsInvincible() && !m_HasDied)
		{
			// Clamped to 0..m_MaxHitPoints: with 3 of 5, a delta of -4 gives 0 and kills, and +10
			// gives 5. Any result above zero plays the damage effect, healing included.
			m_CurrentHitPoints = Mathf.Clamp(m_CurrentHitPoints + HitPointDelta, 0, m_MaxHitPoints);

			if (m_CurrentHitPoints == 0)
			{
				BasicEffect.PlayEffect(gameObject, m_DeathBasicEffect);

				Die();
			}
			else
			{
				BasicEffect.PlayEffect(gameObject, m_TakeDamageBasicEffect);
			}
		}
	}

	public void Deathblow()
	{
		// Subtracts exactly the current amount, so the clamp lands on 0 and the death path runs
		// unless the unit is invincible.
		AlterHitPoints(-m_CurrentHitPoints);
	}

	public override void OnSwarmItemActivated()
	{
		base.OnSwarmItemActivated();

		// The unit can die again, starts at its initial hit points and loses any leftover
		// invincibility.
		m_HasDied = false;
		m_CurrentHitPoints = m_InitialHitPoints;
		m_InvincibilityTimer.Elapse();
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
		// Listeners change only when the requested state differs from the recorded one, so
		// repeated calls add no duplicates.
		if (DoRegister != m_AreMessageHandlersRegistered)
		{
			if (DoRegister)
			{
				Messenger<int>.AddListener(gameObject, "GetHitPoints", OnGetHitPoints);
				Messenger<int>.AddListener(gameObject, "SetHitPoints", OnSetHitPoints);
				Messenger<int>.AddListener(gameObject, "AlterHitPoints", OnAlterHitPoints);
				Messenger<float>.AddListener(gameObject, "MakeInvincible", OnMakeInvincible);
				Messenger.AddListener(gameObject, "MakeVincible", OnMakeVincible);
			}
			else
			{
				Messenger<int>.RemoveListener(gameObject, "GetHitPoints", OnGetHitPoints);
				Messenger<int>.RemoveListener(gameObject, "SetHitPoints", OnSetHitPoints);
				Messenger<int>.RemoveListener(gameObject, "AlterHitPoints", OnAlterHitPoints);
				Messenger<float>.RemoveListener(gameObject, "MakeInvincible", OnMakeInvincible);
				Messenger.RemoveListener(gameObject, "MakeVincible", OnMakeVincible);
			}
		}

		base.RegisterMessageHandlers(DoRegister);
	}
	
	private void OnGetHitPoints(ref int CurrentHitPoints)
	{
		if (gameObject.active)
		{
			CurrentHitPoints = m_CurrentHitPoints;
		}
	}
	
	private void OnSetHitPoints(ref int CurrentHitPoints)
	{
		if (gameObject.active)
		{
			// The absolute value becomes a delta so it goes through clamping, invincibility and
			// effects: from 4 to 1 gives -3.
			AlterHitPoints(CurrentHitPoints - m_CurrentHitPoints);
		}
	}

	private void OnAlterHitPoints(ref int HitPointDelta)
	{
		if (gameObject.active)
		{
			AlterHitPoints(HitPointDelta);
		}
	}

	private void OnMakeInvincible(ref float InvincibleTime)
	{
		if (gameObject.active)
		{
			m_InvincibilityTimer.SetLength(InvincibleTime);
			m_InvincibilityTimer.Reset();
		}
	}
	
	private void OnMakeVincible()
	{
		if (gameObject.active)
		{
			m_InvincibilityTimer.Elapse();
		}
	}

	private void Die()
	{
		// Broadcast before the flag is set and the item destroyed, so listeners still see a live
		// unit.
		Messenger.Broadcast(gameObject, "AboutToDie");

		m_HasDied = true;

		Utilities.DestroyGameObject(GetEndGamesSwarmItem());
	}

	private bool IsInvincible()
	{
		return m_InvincibilityTimer.GetIsRunning();
	}

	private void UpdateInvincibility()
	{
		m_InvincibilityTimer.Update();
	}
}
