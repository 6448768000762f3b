using UnityEngine;

[RequireComponent( typeof( EndGamesSwarmItem ) )]
public abstract class EndGamesSwarmItemBase : MonoBehaviour
{
	public bool	m_PersistentMessageHandlers = true; // Is, whether we wish to handle messages when our object is not active
	
	// Subclasses should set this to true/false so that we can cleanly handle multiple
	// callers to RegisterMessageHandlers
	protected bool	m_AreMessageHandlersRegistered = false;
	
	protected EndGamesSwarmItem	m_EndGamesSwarmItem;

	//
	// Public methods
	//

	#region public region
	public virtual void Awake()
	{
		m_EndGamesSwarmItem = gameObject.GetComponent< EndGamesSwarmItem >();
	}

	public virtual void Start()
	{
	}

	public virtual void OnEnable()
	{
		RegisterMessageHandlers( true );
	}

	public virtual void OnDisable()
	{
		if( !m_PersistentMessageHandlers )
		{
			RegisterMessageHandlers( false );
		}
	}

	public virtual void OnDestroy()
	{
		RegisterMessageHandlers( false );
	}
	
	public EndGamesSwarmItem GetEndGamesSwarmItem()
	{
		if( null == m_EndGamesSwarmItem )
		{
			m_EndGamesSwarmItem = gameObject.GetComponent< EndGamesSwarmItem >();
		}
		
		return m_EndGamesSwarmItem;
	}

	public virtual void OnSwarmItemActivated()
	{
	}

	public virtual void OnSwarmItemPostActivated()
	{
	}

	public virtual void OnSwarmItemDeactivated()
	{
	}

	#endregion
	
	//
	// Protected methods
	//

	#region protected region
	
	// Override this in subclasses to regiter for message handlers. Then, set m_AreMessagesRegistered accordingly. Make sure
	// you call this at the END of your function, so that it allows your class to unregister before our object becomes
	// inactive.
	protected virtual void RegisterMessageHandlers( bool DoRegister )
	{
		if( DoRegister != m_AreMessageHandlersRegistered )
		{
			m_AreMessageHandlersRegistered = DoRegister;
		}
	}
	#endregion
}
