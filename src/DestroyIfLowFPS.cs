/*
 * Removes this pooled swarm item once FPSMonitor reports a frame rate below a configurable floor;
 * the check runs each frame in Update, and the lifecycle overrides only forward to the base class.
 */
using UnityEngine;

public class DestroyIfLowFPS : EndGamesSwarmItemBase
{
	/// <summary>
	/// Compared with a strict less-than, so at exactly 15.0 FPS the object stays.
	/// </summary>
	public float m_MinFPSRequired = 15.0f;

	//
	// Public methods
	//
	
	#region public region
	
	public override void Awake()
	{
		base.Awake();
	}
	
	// Use this for initialization
	public override void Start ()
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
	
	public void Update()
	{
		// Destroy this gameobject/zone if our FPS are too low
		if( FPSMonitor.GetFPSMonitor().GetFPS() < m_MinFPSRequired )
		{
			// Destruction goes through the swarm item returned by GetEndGamesSwarmItem, not
			// through gameObject directly.
			Utilities.DestroyGameObject( GetEndGamesSwarmItem() );
		}
	}
	
	protected override void RegisterMessageHandlers( bool DoRegister )
	{
		base.RegisterMessageHandlers( DoRegister );
	}
	#endregion
}
