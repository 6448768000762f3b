using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Represents a spawnable instance
/// </summary>
public class Spawnable : EndGamesSwarmItemBase
{
   private const float s_EarlyProximityCheckTime = 1f;   ///<summary>Represents an early proximity check time after starting from a navmesh mesh-link</summary>

   public BasicEffect m_SpawnBasicEffect; ///<summary>The instance's spawn basic effect; managed by editor unserialization</summary>

   private Transform m_Transform;                  ///<summary>The instance's initial <see cref="Transform"/></summary>
   private DirectableNavMeshAgent m_DirectableNavMeshAgent;   ///<summary>The instance's optional <see cref="DirectableNavMeshAgent"/></summary>
   private FidgetingNavMeshAgent m_FidgetingNavMeshAgent;     ///<summary>The instance's optional <see cref="FidgetingNavMeshAgent"/></summary>
   private bool m_IsCulled;                       ///<summary>Tracks whether prefab was culled</summary>
   private ProximityTriggerer m_ProximityTriggerer;   ///<summary>The last known player <see cref="ProximityTriggerer"/></summary>

   private Timer m_ProximityCheckTimer;    ///<summary>The instance's proximity check timer; only created if check intervals are set</summary>
   public float m_MinProximityCheckInterval = 10f;    ///<summary>The minimum time between proximity checks; managed by editor unserialization</summary>
   public float m_MaxProximityCheckInterval = 12f;    ///<summary>The maximum time between proximity checks; managed by editor unserialization</summary>
   public bool m_CullWhenOutOfProximity = true; ///<summary>Tracks whether instance should be culled if out of proximity to player; managed by editor unserialization</summary>
     
   #region overridden methods
   /// <summary>
   /// <see cref="MonoBehaviour.Awake"/>
   /// </summary>
   public override void Awake()
   {
      base.Awake();

      #region first usage
      m_Transform = gameObject.transform;
      m_DirectableNavMeshAgent = gameObject.GetComponent<DirectableNavMeshAgent>();
      m_FidgetingNavMeshAgent = gameObject.GetComponent<FidgetingNavMeshAgent>();
      m_MinProximityCheckInterval = Mathf.Max(m_MinProximityCheckInterval, 0f);
      m_MaxProximityCheckInterval = Mathf.Max(m_MaxProximityCheckInterval, m_MinProximityCheckInterval);
      if(!Utilities.AreFloatsEqual(0f, m_MinProximityCheckInterval) ||
         !Utilities.AreFloatsEqual(0f, m_MaxProximityCheckInterval))
      {
         m_ProximityCheckTimer = new Timer(0f, true);
         ResetProximityCheckTimer();
      }
      #endregion
   }

   /// <summary>
   /// <see cref="MonoBehaviour.Start"/>
   /// </summary>
   public override void Start()
   {
      base.Start();
   }

   /// <summary>
   /// <see cref="MonoBehaviour.OnEnable"/>
   /// </summary>
   public override void OnEnable()
   {
      base.OnEnable();
   }

   /// <summary>
   /// <see cref="MonoBehaviour.OnDisable"/>
   /// </summary>
   public override void OnDisable()
   {
      base.OnDisable();
   }

   /// <summary>
   /// <see cref="MonoBehaviour.Update"/>
   /// </summary>
   public void Update()
   {
      if(null != m_ProximityCheckTimer && m_CullWhenOutOfProximity)
      {
         m_ProximityCheckTimer.Update();
         if(m_ProximityCheckTimer.GetIsElapsed())
         {
            GetProximityTriggerer();
            if(null != m_ProximityTriggerer && // in case player was deactivated
               !m_ProximityTriggerer.GetIsWithinProximity(m_Transform.position))
            {
               ProximityExited();
            }
            ResetProximityCheckTimer();
         }
      }
   }

   /// <summary>
   /// <see cref="EndGamesSwarmItemBase.OnDestroy"/>
   /// </summary>
   public override void OnDestroy()
   {
      base.OnDestroy();
   }
   #endregion

   #region public methods
   /// <summary>
   /// Spawns clone of spawnable
   /// </summary>
   /// <param name="SpawnablePrefab">spawnable to spawn</param>
   /// <param name="Position">desired instantiation position</param>
   /// <param name="Rotation">desired instantiation rotation</param>
   /// <returns>clone of spawnable</returns>
   public static Spawnable Spawn(Spawnable SpawnablePrefab, Vector3 Position, Quaternion Rotation)
   {
      if(null == SpawnablePrefab)
      {
         return null;
      }

      GameObject cloneGameObject = Utilities.InstantiatePrefab(SpawnablePrefab.GetEndGamesSwarmItem(), Position, Rotation);
      if(null == cloneGameObject)
      {
         return null;
      }
      Spawnable spawnable = cloneGameObject.GetComponent<Spawnable>();
      BasicEffect.PlayEffect(spawnable.gameObject, spawnable.m_SpawnBasicEffect);

      return spawnable;
   }

   /// <summary>
   /// Returns whether was culled
   /// </summary>
   /// <returns><see langword="true"/> if culled; <see langword="false"/> otherwise</returns>
   public bool GetIsCulled()
   {
      return m_IsCulled;
   }

   /// <summary>
   /// Returns directable navmesh agent's destination, if any
   /// </summary>
   /// <param name="DirectableNavMeshAgentDestination">directable navmesh agent's destination</param>
   /// <returns><see langword="true"/> if has directable navmesh agent's destination; <see langword="false"/> otherwise</returns>
   public bool GetDirectableNavMeshAgentDestination(ref Vector3 DirectableNavMeshAgentDestination)
   {
      if(null == m_DirectableNavMeshAgent)
      {
         return false;
      }
      m_DirectableNavMeshAgent.GetNavMeshAgentDestination(out DirectableNavMeshAgentDestination);
      return true;
   }

   /// <summary>
   /// Sets directable navmesh agent's destination, if any
   /// </summary>
   /// <param name="DirectableNavMeshAgentDestination">directable navmesh agent's destination</param>
   /// <returns><see langword="true"/> if has directable navmesh agent; <see langword="false"/> otherwise</returns>
   public bool SetDirectableNavMeshAgentDestination(Vector3 DirectableNavMeshAgentDestination)
   {
      if(null == m_DirectableNavMeshAgent)
      {
         return false;
      }
      m_DirectableNavMeshAgent.SetNavMeshAgentDestination(DirectableNavMeshAgentDestination);
      return true;
   }

   /// <summary>
   /// Gets directable navmesh agent's destinations, if any
   /// </summary>
   /// <param name="DirectableNavMeshAgentDestinations">directable navmesh agent's destinations</param>
   /// <returns><see langword="true"/> if has directable navmesh agent; <see langword="false"/> otherwise</returns>
   public bool GetDirectableNavMeshAgentDestinations(ref List<Vector3> DirectableNavMeshAgentDestinations)
   {
      if(null == m_DirectableNavMeshAgent)
      {
         return false;
      }
      m_DirectableNavMeshAgent.GetNavMeshAgentDestinations(out DirectableNavMeshAgentDestinations);
      return true;
   }

   /// <summary>
   /// Sets directable navmesh agent's destinations, if any
   /// </summary>
   /// <param name="DirectableNavMeshAgentDestinations">directable navmesh agent's destinations</param>
   /// <returns><see langword="true"/> if has directable navmesh agent; <see langword="false"/> otherwise</returns>
   public bool SetDirectableNavMeshAgentDestinations(List<Vector3> DirectableNavMeshAgentDestinations)
   {
      if(null == m_DirectableNavMeshAgent)
      {
         return false;
      }
      m_DirectableNavMeshAgent.SetNavMeshAgentDestinations(DirectableNavMeshAgentDestinations);
      return true;
   }

   /// <summary>
   /// Gets fidgeting navmesh agent's update state, if any
   /// </summary>
   /// <param name="FidgetingNavMeshAgentUpdateState">fidgeting navmesh agent's update state</param>
   /// <returns><see langword="true"/> if has fidgeting navmesh agent; <see langword="false"/> otherwise</returns>
   public bool GetFidgetingNavMeshAgentUpdateState(ref FidgetingNavMeshAgent.UpdateState FidgetingNavMeshAgentUpdateState)
   {
      if(null == m_FidgetingNavMeshAgent)
      {
         return false;
      }
      FidgetingNavMeshAgentUpdateState = m_FidgetingNavMeshAgent.GetUpdateState();
      return true;
   }

   /// <summary>
   /// Sets fidgeting navmesh agent's update state, if any
   /// </summary>
   /// <param name="FidgetingNavMeshAgentUpdateState">fidgeting navmesh agent's update state</param>
   /// <returns><see langword="true"/> if has fidgeting navmesh agent; <see langword="false"/> otherwise</returns>
   public bool SetFidgetingNavMeshAgentUpdateState(FidgetingNavMeshAgent.UpdateState FidgetingNavMeshAgentUpdateState)
   {
      if(null == m_FidgetingNavMeshAgent)
      {
         return false;
      }
      m_FidgetingNavMeshAgent.SetUpdateState(FidgetingNavMeshAgentUpdateState);
      return true;
   }

   /// <summary>
   /// Resets proximity check timer
   /// </summary>
   public void ResetProximityCheckTimer()
   {
      if(null != m_ProximityCheckTimer)
      {
         m_ProximityCheckTimer.SetLength(Random.Range(m_MinProximityCheckInterval, m_MaxProximityCheckInterval));
         m_ProximityCheckTimer.Reset();
      }
   }

   /// <summary>
   /// Performs an early proximity check
   /// </summary>
   public void PerformEarlyProximityCheck()
   {
      if(null != m_ProximityCheckTimer)
      {
         m_ProximityCheckTimer.SetRemaining(s_EarlyProximityCheckTime);
      }
   }

   /// <summary>
   /// <see cref="EndGamesSwarmItemBase.OnSwarmItemActivated"/>
   /// </summary>
   public override void OnSwarmItemActivated()
   {
      base.OnSwarmItemActivated();

      m_IsCulled = false;
      ResetProximityCheckTimer();
      m_ProximityTriggerer = null;
   }

   /// <summary>
   /// <see cref="EndGamesSwarmItemBase.OnSwarmItemPostActivated"/>
   /// </summary>
   public override void OnSwarmItemPostActivated()
   {
      base.OnSwarmItemPostActivated();

      Spawnable spawnable = this;
      Messenger<Spawnable>.BroadcastToAllListeners("SpawnableSpawned", ref spawnable);
   }

   /// <summary>
   /// <see cref="EndGamesSwarmItemBase.OnSwarmItemDeactivated"/>
   /// </summary>
   public override void OnSwarmItemDeactivated()
   {
      base.OnSwarmItemDeactivated();

      Spawnable spawnable = this;
      Messenger<Spawnable>.BroadcastToAllListeners("SpawnableDestroyed", ref spawnable);
   }
   #endregion

   #region private methods
   /// <summary>
   /// Registers message handlers
   /// </summary>
   /// <param name="DoRegister"><see langword="true"/> if should register; <see langword="false"/> to unregister</param>
   protected override void RegisterMessageHandlers(bool DoRegister)
   {
      if(DoRegister != m_AreMessageHandlersRegistered)
      {
         if(DoRegister)
         {
            Messenger.AddListener(gameObject, "ProximityExited", OnProximityExited);
         }
         else
         {
            Messenger.RemoveListener(gameObject, "ProximityExited", OnProximityExited);
         }
      }

      base.RegisterMessageHandlers(DoRegister);
   }

   /// <summary>
   /// Handles being informed that has exited proximity
   /// </summary>
   private void OnProximityExited()
   {
      if(gameObject.active)
      {
         ProximityExited();
      }
   }

   /// <summary>
   /// Gets the game's player proximity triggerer, if any
   /// </summary>
   private void GetProximityTriggerer()
   {
      if(null == m_ProximityTriggerer)
      {
         Messenger<ProximityTriggerer>.BroadcastToAllListeners("GetProximityTriggerer", ref m_ProximityTriggerer);
      }
   }

   /// <summary>
   /// Culls prefab
   /// </summary>
   private void Cull()
   {
      m_IsCulled = true;
      Utilities.DestroyGameObject(GetEndGamesSwarmItem());
   }

   /// <summary>
   /// Handles proximity exited
   /// </summary>
   private void ProximityExited()
   {
      if(m_CullWhenOutOfProximity)
      {
         Cull();
      }
   }
   #endregion
}
