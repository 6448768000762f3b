using UnityEngine;

/// <summary>
/// Represents a retreater instance
/// </summary>
[RequireComponent (typeof(SphereCollider))]
public class Retreater : EndGamesSwarmItemBase
{
   [System.Serializable]
   public class RetreatInfo
   {
      public Attacker m_AttackerPrefab;
   }

   public RetreatInfo[] m_RetreatInfos;   ///<summary>The instance's retreat info instances; managed by editor unserialization</summary>

   private Transform m_Transform;      ///<summary>The instance's initial <see cref="Transform"/></summary>

   public float m_VisionRadius = 1f;         ///<summary>The instance's vision radius; managed by editor unserialization</summary>
   public float m_VisionFrequency = 1f;      ///<summary>The instance's vision look-for-attackers overlap casting interval; managed by editor unserialization</summary>
   private bool m_IsPaused;                     ///<summary>Keeps track of whether the world is paused</summary>
   private Timer m_VisionTimer;                 ///<summary>Used to track vision time</summary>
   private LayerMask m_AttackerLayerMask = 0; ///<summary>The instance's attacker layer mask</summary>

   #region overridden methods
   /// <summary>
   /// <see cref="MonoBehaviour.Awake"/>
   /// </summary>
   public override void Awake()
   {
      base.Awake();

      #region first usage
      m_Transform = gameObject.transform;
      m_VisionFrequency = Mathf.Max(m_VisionFrequency, Constants.s_SmallDelta);
      m_VisionTimer = new Timer(m_VisionFrequency, false);
      ResetVisionTimerToRandomRemaining();
      foreach(RetreatInfo retreatInfo in m_RetreatInfos)
      {
         if(null != retreatInfo.m_AttackerPrefab)
         {
            m_AttackerLayerMask |= 1 << retreatInfo.m_AttackerPrefab.gameObject.layer;
         }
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
   /// <see cref="EndGamesSwarmItemBase.OnDestroy"/>
   /// </summary>
   public override void OnDestroy()
   {
      base.OnDestroy();
   }
   #endregion

   #region public methods
   /// <summary>
   /// <see cref="MonoBehaviour.Update"/>
   /// </summary>
   public void Update()
   {
      if(!m_IsPaused)
      {
         m_VisionTimer.Update();
         if(m_VisionTimer.GetIsElapsed())
         {
            LookForAttackers();
            ResetVisionTimer();
         }
      }
   }

   /// <summary>
   /// <see cref="EndGamesSwarmItemBase.OnSwarmItemActivated"/>
   /// </summary>
   public override void OnSwarmItemActivated()
   {
      base.OnSwarmItemActivated();

      m_IsPaused = false;
      ResetVisionTimerToRandomRemaining();
   }

   /// <summary>
   /// <see cref="EndGamesSwarmItemBase.OnSwarmItemPostActivated"/>
   /// </summary>
   public override void OnSwarmItemPostActivated()
   {
      base.OnSwarmItemPostActivated();
   }

   /// <summary>
   /// <see cref="EndGamesSwarmItemBase.OnSwarmItemDeactivated"/>
   /// </summary>
   public override void OnSwarmItemDeactivated()
   {
      base.OnSwarmItemDeactivated();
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
            Messenger<bool>.AddListener(gameObject, "PauseWorld", OnPauseWorld);
         }
         else
         {
            Messenger<bool>.RemoveListener(gameObject, "PauseWorld", OnPauseWorld);
         }
      }

      base.RegisterMessageHandlers(DoRegister);
   }

   /// <summary>
   /// Handles pause-world messages
   /// </summary>
   /// <param name="IsPaused">whether the world is paused</param>
   private void OnPauseWorld(ref bool IsPaused)
   {
      if(gameObject.active)
      {
         m_IsPaused = IsPaused;
      }
   }

   /// <summary>
   /// Resets the vision timer to have a random amount remaining
   /// </summary>
   private void ResetVisionTimerToRandomRemaining()
   {
      m_VisionTimer.SetRemaining(Random.Range(Constants.s_SmallDelta, m_VisionFrequency));
   }

   /// <summary>
   /// Resets vision timer
   /// </summary>
   private void ResetVisionTimer()
   {
      m_VisionTimer.Reset();
   }

   /// <summary>
   /// Returns whether a game object is designed to be a attacker
   /// </summary>
   /// <param name="TestGameObject">game object to test</param>
   /// <returns><see langword="true"/> if game object is a attacker; <see langword="false"/> otherwise</returns>
   private bool CanBeAttacker(GameObject TestGameObject)
   {
      if(null != TestGameObject && Utilities.IsGameObjectInLayers(TestGameObject, m_AttackerLayerMask))
      {
         Attacker attacker = TestGameObject.GetComponent<Attacker>();
         if(null != attacker)
         {
            PrefabPointer attackerPrefab = attacker.GetEndGamesSwarmItem().GetPrefabPointer();
            if(null != attackerPrefab)
            {
               foreach(RetreatInfo retreatInfo in m_RetreatInfos)
               {
                  if(null != retreatInfo.m_AttackerPrefab)
                  {
                     PrefabPointer retreatAttackerPrefab = retreatInfo.m_AttackerPrefab.GetEndGamesSwarmItem().GetPrefabPointer();
                     if(null != retreatAttackerPrefab && attackerPrefab.Is(retreatAttackerPrefab))
                     {
                        return true;
                     }
                  }
               }
            }
         }
      }
      return false;
   }

   /// <summary>
   /// Retreats from specified attacker game object
   /// </summary>
   /// <param name="AttackerGameObject">game object to retreat from</param>
   private void RetreatFrom(GameObject AttackerGameObject)
   {
      Vector3 delta = m_Transform.position - AttackerGameObject.transform.position;
      Vector3 retreatPosition = m_Transform.position + delta;
      Messenger<Vector3>.Broadcast(gameObject, "SetNavMeshAgentDestination", ref retreatPosition);
   }

   /// <summary>
   /// Checks for attackers within the vision radius
   /// </summary>
   private void LookForAttackers()
   {
      if(m_VisionRadius > 0f)
      {
         Collider[] colliders = Physics.OverlapSphere(m_Transform.position, m_VisionRadius, m_AttackerLayerMask);
         if(0 != colliders.Length)
         {
            int numTries = 0;
            do
            {
               int colliderIndex = Random.Range(0, colliders.Length);
               Collider collider = colliders[colliderIndex];
               if(CanBeAttacker(collider.gameObject))
               {
                  RetreatFrom(collider.gameObject);
                  break;
               }
            }
            while(++numTries < Constants.s_SafetyLoopCount);
         }
      }
   }
   #endregion
}
