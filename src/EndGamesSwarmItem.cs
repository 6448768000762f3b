using UnityEngine;

[RequireComponent( typeof( PrefabPointer ) )]
public class EndGamesSwarmItem : SwarmItem
{
	public static float s_MinInactiveTime = 0.2f; // In seconds
	
	protected PrefabPointer	m_PrefabPointer;
	
	private EndGamesSwarmItemBase[] m_EndGamesSwarmItemBases;
	private float m_TimeLastWentInactive;
	private TrailRenderer[] m_TrailRenderers;
	private float[] m_TrailRendererTimes;
	private ParticleEmitter[] m_ParticleEmitters;
	private EndGamesSwarmItemManager.PopulationGroup	m_PopulationGroup;
	private bool	m_HasPopulationGroup;

	//
	//	Public methods
	//
	
	#region public region
	public void Awake()
	{
		GetPrefabPointer();
		
		m_TrailRenderers = gameObject.GetComponentsInChildren< TrailRenderer >();
		if( 0 != m_TrailRenderers.Length )
		{
			m_TrailRendererTimes = new float[ m_TrailRenderers.Length ];
			for( int TrailRendererIndex = 0; TrailRendererIndex < m_TrailRenderers.Length; ++TrailRendererIndex )
			{
				m_TrailRendererTimes[ TrailRendererIndex ] = m_TrailRenderers[ TrailRendererIndex ].time;
			}
		}
		
		m_ParticleEmitters = gameObject.GetComponentsInChildren< ParticleEmitter >();
		
		m_EndGamesSwarmItemBases = gameObject.GetComponentsInChildren< EndGamesSwarmItemBase >();
	}

	public PrefabPointer GetPrefabPointer()
	{
		if( null == m_PrefabPointer )
		{
			m_PrefabPointer = gameObject.GetComponent< PrefabPointer >();
		}

		return m_PrefabPointer;
	}
	
	public override bool GetIsReadyToActivate()
	{
		if( Time.time - m_TimeLastWentInactive > s_MinInactiveTime )
		{
			return true;
		}
		
		return false;
	}

	public EndGamesSwarmItemManager.PopulationGroup	GetPopulationGroup()
	{
		if( m_HasPopulationGroup )
		{
			return m_PopulationGroup;
		}
		
		return null;
	}
	
	public void SetPopulationGroup( EndGamesSwarmItemManager.PopulationGroup PopulationGroup )
	{
		m_PopulationGroup = PopulationGroup;
		m_HasPopulationGroup = null != PopulationGroup;
	}
	#endregion
	
	//
	// Protected methods
	//

	#region protected region

	protected override void OnPreStateChange( STATE NewState )
	{
		if( !EndGamesSwarmItemManager.GetInstance().GetIsInitializing() )
		{
			if( NewState == STATE.INACTIVE )
			{
				// Send out the OnSwarmItemDeactivated message to any child
				// EndGamesSwarmItemBase classes
				foreach( EndGamesSwarmItemBase EndGamesSwarmItemBaseForSend in m_EndGamesSwarmItemBases )
				{
					EndGamesSwarmItemBaseForSend.OnSwarmItemDeactivated();
				}
			}
		}

		base.OnPreStateChange( NewState );
	}

	protected override void OnStateChange( STATE NewState )
	{
		if( !EndGamesSwarmItemManager.GetInstance().GetIsInitializing() )
		{
			if( NewState == STATE.WAITING_TO_BE_ACTIVATED )
			{
				// Tell our trail renderers to reset
				RestoreTrailRenderers();
				
				// Send out the OnSwarmItemActivated message to any child
				// EndGamesSwarmItemBase classes
				foreach( EndGamesSwarmItemBase EndGamesSwarmItemBaseForSend in m_EndGamesSwarmItemBases )
				{
					EndGamesSwarmItemBaseForSend.OnSwarmItemActivated();
				}

				// Send out the OnSwarmItemPostActivated message to any child
				// EndGamesSwarmItemBase classes
				foreach( EndGamesSwarmItemBase EndGamesSwarmItemBaseForSend in m_EndGamesSwarmItemBases )
				{
					EndGamesSwarmItemBaseForSend.OnSwarmItemPostActivated();
				}
			}
			else if( NewState == STATE.INACTIVE )
			{
				// Tell our trail renderers to do their thing
				ZeroOutTrailRenderers();

				// Reset all our particle emitters
				ResetParticleEmitters();
			}
		}

		base.OnStateChange( NewState );
	}

	#endregion
	
	//
	// Private methods
	//

	#region private region

	private void ZeroOutTrailRenderers()
	{
		for( int TrailRendererIndex = 0; TrailRendererIndex < m_TrailRenderers.Length; ++TrailRendererIndex )
		{
			m_TrailRendererTimes[ TrailRendererIndex ] = m_TrailRenderers[ TrailRendererIndex ].time;
			m_TrailRenderers[ TrailRendererIndex ].time = 0.0f;
			m_TrailRenderers[ TrailRendererIndex ].gameObject.active = true;
		}
		
		// Update the time last went inactive so we know how long we should wait to become active
		// next, if we have trail renderers. If we don't have trail renderers then we just
		// do the standard thing (go immediately active, if requested)
		if( 0 < m_TrailRenderers.Length )
		{
			m_TimeLastWentInactive = Time.time;
		}
	}
	
	private void RestoreTrailRenderers()
	{
		for( int TrailRendererIndex = 0; TrailRendererIndex < m_TrailRenderers.Length; ++TrailRendererIndex )
		{
			m_TrailRenderers[ TrailRendererIndex ].time = m_TrailRendererTimes[ TrailRendererIndex ];
		}
	}
	
	private void ResetParticleEmitters()
	{
		for( int EmitterIndex = 0; EmitterIndex < m_ParticleEmitters.Length; ++EmitterIndex )
		{
			m_ParticleEmitters[ EmitterIndex ].ClearParticles();
		}
	}
	#endregion
}
