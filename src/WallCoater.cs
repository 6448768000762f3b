/*
 * Makes a moving swarm item turn itself into wall coating when it reaches a navigation mesh edge.
 * A timer with a random interval between the configured minimum and maximum triggers a check while
 * the world is not paused. The check finds the nearest mesh edge and, if it is close and no
 * coating already overlaps this item, spawns a coating piece there. The new piece gets hit points
 * scaled from this item's own, a rotation facing the wall, and a grow animation. Any Victim on the
 * same object then tells its attackers, and this item destroys itself, so each coater coats at
 * most once.
 */
using UnityEngine;

/// <summary>
/// A class that coats walls with matter.
/// </summary>
[RequireComponent( typeof( SphereCollider ) )]
[RequireComponent( typeof( Spawnable ) )]
public class WallCoater : EndGamesSwarmItemBase
{
    /// <summary>
    /// The largest distance to the nearest mesh edge at which coating may happen.
    /// </summary>
    public float        m_MinDistanceMargin         = 0.2f;

    public float        m_WallCheckIntervalMin      = 0.2f;
    public float        m_WallCheckIntervalMax      = 0.3f;

    public Spawnable    m_CoatingSpawnable          = null;

    /// <summary>
    /// Multiplies this item's hit points to give the new coating's hit points.
    /// </summary>
    public float        m_CoatingHitPointScalar     = 1.0f;

    public BasicEffect  m_WallCoatBasicEffect       = null;

    private Transform           m_Transform             = null;
    private NavMeshAgent        m_NavMeshAgent          = null;
    private SphereCollider      m_SphereCollider        = null;
    private Spawnable           m_Spawnable             = null;

    private Victim              m_Victim                = null;

    private Timer               m_WallCheckIntervalTimer    = null;

    /// <summary>
    /// Set by "PauseWorld" messages and cleared again on activation.
    /// </summary>
    private bool                m_IsPaused              = false;

    ////////////////////////////////////////////////////////////////////////
    // Functions
    ////////////////////////////////////////////////////////////////////////
    
    public override void Awake()
    {
        base.Awake();

        m_Transform             = gameObject.transform;
        m_NavMeshAgent          = gameObject.GetComponent<NavMeshAgent>();
        m_SphereCollider        = gameObject.GetComponent<SphereCollider>();
        m_Spawnable             = gameObject.GetComponent<Spawnable>();
        // Can be null, because no Victim component is required, and the notification step checks
        // for that.
        m_Victim                = gameObject.GetComponent<Victim>();

        // Keeps the minimum at zero or more and the maximum no lower than the minimum, so
        // Random.Range always gets a valid range.
        m_WallCheckIntervalMin = Mathf.Max( m_WallCheckIntervalMin, 0 );
        m_WallCheckIntervalMax = Mathf.Max( m_WallCheckIntervalMax, m_WallCheckIntervalMin );

        m_WallCheckIntervalTimer = new Timer( 1, true );
        ResetWallCheckIntervalTimer();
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
        if ( !m_IsPaused )
        {
            // The timer only advances while the world is not paused, so pausing stops the
            // countdown.
            m_WallCheckIntervalTimer.Update();
            if ( m_WallCheckIntervalTimer.GetIsElapsed() )
            {
                CoatWallIfPossible();
                // The timer is restarted after every check, including failed ones, so a coater
                // that is far from an edge keeps retrying at random intervals.
                ResetWallCheckIntervalTimer();
            }
        }
    }

    public override void OnSwarmItemActivated()
    {
        base.OnSwarmItemActivated();

        // Reused items start a new random interval and are not paused, whatever state they were in
        // when last deactivated.
        ResetWallCheckIntervalTimer();
        m_IsPaused = false;
    }

    public override void OnSwarmItemPostActivated()
    {
        base.OnSwarmItemPostActivated();
    }

    public override void OnSwarmItemDeactivated()
    {
        base.OnSwarmItemDeactivated();
    }

    protected override void RegisterMessageHandlers( bool DoRegister )
    {
        // Comparing against m_AreMessageHandlersRegistered before calling the base method stops
        // the PauseWorld listener from being added or removed twice.
        if ( DoRegister != m_AreMessageHandlersRegistered )
        {
            if ( DoRegister )
            {
                Messenger<bool>.AddListener( gameObject, "PauseWorld", OnPauseWorld );
            }
            else
            {
                Messenger<bool>.RemoveListener( gameObject, "PauseWorld", OnPauseWorld );
            }
        }

        base.RegisterMessageHandlers( DoRegister );
    }

    private void OnPauseWorld( ref bool IsPaused )
    {
        // Pause messages received while the object is inactive are ignored.
        if ( gameObject.active )
        {
            m_IsPaused = IsPaused;
        }
    }
    
    private void CoatWallIfPossible()
    {
        NavMeshHit ClosestEdge;
        if ( null != m_CoatingSpawnable && m_NavMeshAgent.FindClosestEdge( out ClosestEdge ) )
        {
            // An edge farther than m_MinDistanceMargin, such as 0.5 against the default 0.2, means
            // no coating this time.
            if ( ClosestEdge.distance <= m_MinDistanceMargin )
            {
                // Don't allow coating if an obstacle is likely encroaching onto this coating's space.
                LayerMask CoatingSpawnableLayerMask = 1 << ( m_CoatingSpawnable.gameObject ).layer;
                // Only colliders on the coating's layer are counted. The sphere uses this item's
                // collider radius, so any existing coating inside it prevents a new one.
                Collider[] CollidersInsideCoatingSpawnable = Physics.OverlapSphere( m_Transform.position, m_SphereCollider.radius, CoatingSpawnableLayerMask );
                if ( CollidersInsideCoatingSpawnable.Length == 0 )
                {
                    // Wall's close enough.  Let's build a wall!
                    Spawnable NewSpawnedObject = Spawnable.Spawn( m_CoatingSpawnable, ClosestEdge.position, Quaternion.identity );
                    if ( null != NewSpawnedObject )
                    {
                        // Make this new wall an adorable size (or amortable, if you will!).
                        int WallCoaterHitPoints = 0;
                        // Asks this object for its hit points; the reply is written into the ref
                        // variable.
                        Messenger<int>.Broadcast( gameObject, "GetHitPoints", ref WallCoaterHitPoints );
                        // For example, 7 hit points with a scalar of 1.5 gives 10.5, which rounds
                        // to 10 for the coating.
                        WallCoaterHitPoints = Mathf.RoundToInt( WallCoaterHitPoints * m_CoatingHitPointScalar );
                        Messenger<int>.Broadcast( NewSpawnedObject.gameObject, "SetHitPoints", ref WallCoaterHitPoints );

                        // Make it the correct rotation.
                        // NOTE:  This is a bit of a bandaid, but it should work just as well as using NormalToQuaternion( ClosestEdge.normal )
                        //        which would, of course, be much more complex.
                        Vector3 NormalizedOffsetToClosestEdge = new Vector3( ClosestEdge.normal.x, 0, ClosestEdge.normal.z );
                        // The normal is flattened onto the ground plane, so only its horizontal
                        // direction sets the coating's yaw.
                        NormalizedOffsetToClosestEdge.Normalize();
                        
                        // Vector3.Angle gives an unsigned angle from 0 to 180, so it cannot tell
                        // left from right on its own.
                        float AngleToClosestEdge = Vector3.Angle( NormalizedOffsetToClosestEdge, Vector3.forward );
                        float RotationCompensationAngle = AngleToClosestEdge;
                        // The sign is taken from x: a normal of (1,0,0) gives +90 degrees and
                        // (-1,0,0) gives -90, so the yaw covers the full circle.
                        if ( NormalizedOffsetToClosestEdge.x < 0 )
                        {
                            RotationCompensationAngle = -RotationCompensationAngle;
                        }
                        
                        // Make it perform a fabulous animation.
                        BasicEffect NewWallCoatBasicEffect = BasicEffect.SetUpEffect( NewSpawnedObject.gameObject, m_WallCoatBasicEffect );
                        if ( null != NewWallCoatBasicEffect )
                        {
                            if ( null != NewWallCoatBasicEffect.m_TweenTransform )
                            {
                                // Reset the parameters to make sure the tween behaves.
                                NewWallCoatBasicEffect.m_TweenTransform.position = Vector3.zero;
                                // Position, scale and rotation are reset before the yaw is
                                // applied, so the tween starts from zero scale at the origin
                                // instead of from leftover values.
                                NewWallCoatBasicEffect.m_TweenTransform.localScale = Vector3.zero;
                                NewWallCoatBasicEffect.m_TweenTransform.rotation = Quaternion.identity;

                                // Turns around the vertical axis by the signed angle worked out
                                // above.
                                NewWallCoatBasicEffect.m_TweenTransform.Rotate( Vector3.up, RotationCompensationAngle );
                            }

                            NewWallCoatBasicEffect.Play( NewSpawnedObject.gameObject );
                        }

                        // Notify the natural enemy (if applicable) that it just coated a wall.
                        if ( null != m_Victim )
                        {
                            // Lets the Victim's attackers react to the new coating before this
                            // item is destroyed.
                            m_Victim.OnCoatingWall( NewSpawnedObject.gameObject );
                        }

                        // The newly spawned wall blocks may have trapped this WallCoater, so check sooner than later.
                        NewSpawnedObject.PerformEarlyProximityCheck();
                        
                        // Destroy this guy.
                        Utilities.DestroyGameObject( m_Spawnable.GetEndGamesSwarmItem() );
                    }
                }
            }
        }
    }

    private void ResetWallCheckIntervalTimer()
    {
        // The next check is a random length of time between the minimum and maximum, so coaters
        // made at the same time do not all check on the same frame.
        m_WallCheckIntervalTimer.SetLength( Random.Range( m_WallCheckIntervalMin, m_WallCheckIntervalMax ) );
        m_WallCheckIntervalTimer.Reset();
    }
}
