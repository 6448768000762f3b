/*
 * Watches the population count inherited from PopulationCounter. Once an initial delay has passed
 * and the count is at or below m_EndOfRoundPopulationCount, it broadcasts "BeginEndOfRound" and
 * stops testing. Checks are suspended while "PauseWorld" reports a pause.
 */
using UnityEngine;
using JsonFx.Json;
using EndGamesAPIModels;

public class EndOfRoundListener : PopulationCounter
{
	public float 	m_InitialDelay = 1.0f;
	public int 		m_EndOfRoundPopulationCount = 0;
	
	private bool 	m_IsPaused = false;
	private Timer 	m_InitialDelayTimer = null;
	private bool 	m_IsEndOfRound = false;

	public override void Awake()
	{
		base.Awake();
		
		// The delay is clamped to at least a small positive value so the timer does not start at
		// zero.
		m_InitialDelay = Mathf.Max( m_InitialDelay, Constants.s_SmallDelta );
		m_InitialDelayTimer = new Timer( m_InitialDelay, false );
	}
	
	public override void Start()
	{
		base.Start();
	}
	
	public override void OnEnable()
	{
		base.OnEnable();
		
		Messenger<bool>.AddListener( gameObject, "PauseWorld", OnPauseWorld );
	}
	
	public override void OnDisable()
	{
		base.OnDisable();
		
		Messenger<bool>.RemoveListener( gameObject, "PauseWorld", OnPauseWorld );
	}
	
	public void Update()
	{
		// Neither the timer nor the test advances while paused, and m_IsEndOfRound stops both
		// after the first trigger.
		if( !m_IsPaused && !m_IsEndOfRound )
		{
			m_InitialDelayTimer.Update();
			if( m_InitialDelayTimer.GetIsElapsed() )
			{
				TestForEndOfRound();
			}
		}
	}
	
	public void BeginEndOfRound()
	{
		Messenger.BroadcastToAllListeners( "BeginEndOfRound" );
	}

	private void OnPauseWorld( ref bool IsPaused )
	{
		m_IsPaused = IsPaused;
	}
	
	private void TestForEndOfRound()
	{
		if( m_PopulationCount <= m_EndOfRoundPopulationCount )
		{
			BeginEndOfRound();
			m_IsEndOfRound = true;
		}
	}
}
