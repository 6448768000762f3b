using UnityEngine;

/// <summary>
/// Represents a spawner instance
/// </summary>
[RequireComponent (typeof(SphereCollider))]
public class Spawner : MonoBehaviour
{
   public bool m_IsTriggered;                     ///<summary>Tracks whether is triggered; managed by editor unserialization</summary>
   public bool m_IsProximityTriggerable;          ///<summary>Tracks whether is proximity triggerable; managed by editor unserialization</summary>
   public string m_SpawnMessage;                 ///<summary>The instance's "spawn" message; managed by editor unserialization; may be <see cref="string.Empty"/></summary>
   public string m_CanSpawnMessage;              ///<summary>The instance's "can-spawn" message; managed by editor unserialization; may be <see cref="string.Empty"/></summary>
   public Spawnable m_SpawnablePrefab; ///<summary>The instance's spawnable; managed by editor unserialization</summary>
   public bool m_AutoResetWhenExhausted; ///<summary>Tracks whether to auto-reset when exhausted; managed by editor unserialization</summary>
   public BasicEffect m_SpawnBasicEffect; ///<summary>The instance's spawn basic effect; managed by editor unserialization</summary>
   public BasicEffect m_SpawnBatchBasicEffect; ///<summary>The instance's batch spawn basic effect; managed by editor unserialization</summary>

   private Transform m_Transform;                  ///<summary>The instance's initial <see cref="Transform"/></summary>
   private SphereCollider m_SphereCollider; ///<summary>The instance's initial <see cref="SphereCollider"/></summary>
   private bool m_IsPaused;         ///<summary>Tracks whether the world is paused; managed by pause message handler</summary>
  private bool m_InitialIsTriggered;     ///<summary>The instance's initial "is-triggered"; used to restore initial state on reset</summary>

   private int m_SpawnedCount;      ///<summary>The instance's total number of spawned objects</summary>
   private Timer m_BatchTimer;      ///<summary>The instance's spawn batch timer; initialized against regression</summary>
   private Timer m_InitialTimer;    ///<summary>The instance's initial activation timer; delays spawning after activation</summary>

   public bool m_IsWaitingForExtraScenesLoad = true;    ///<summary>Tracks whether is waiting for extra scenes load; managed by editor unserialization</summary>
   public int m_SpawnCount = 10;                  ///<summary>The instance's total number of spawn objects; managed by editor unserialization</summary>
   public int m_BatchSize = 1;                  ///<summary>The instance's per spawn batch number of spawn objects; managed by editor unserialization</summary>
   public float m_BatchIntervalMin = 1f;            ///<summary>The instance's minimum timer duration; managed by editor unserialization</summary>
   public float m_BatchIntervalMax = 2f;            ///<summary>The instance's maximum timer duration; managed by editor unserialization</summary>
   public bool m_RetryIfCapped = true;          ///<summary>Tracks whether to retry spawning when capped; managed by editor unserialization</summary>

   /// <summary>
   /// <see cref="MonoBehaviour.Awake"/>
   /// </summary>
   public void Awake()
   {
      #region first usage
      m_Transform = gameObject.transform;
      m_SphereCollider = gameObject.GetComponent<SphereCollider>();
      m_InitialIsTriggered = m_IsTriggered;
      m_BatchIntervalMin = Mathf.Max(m_BatchIntervalMin, 0f);
      m_BatchIntervalMax = Mathf.Max(m_BatchIntervalMax, m_BatchIntervalMin);
      m_BatchTimer = new Timer(0f, true);
      ResetBatchTimer();
      m_InitialTimer = new Timer(Mathf.Max(EndGamesSwarmItem.s_MinInactiveTime * 2f, 0.55f), false);
      #endregion
   }

   /// <summary>
   /// <see cref="MonoBehaviour.Start"/>
   /// </summary>
   public void Start()
   {
   }

   /// <summary>
   /// <see cref="MonoBehaviour.OnEnable"/>
   /// </summary>
   public void OnEnable()
   {
      #region extra first usage
      Messenger<bool>.AddListener(gameObject, "PauseWorld", OnPauseWorld);
      Messenger.AddListener(gameObject, "ExtraScenesLoaded", OnExtraScenesLoaded);
      Messenger.AddListener(gameObject, "SpawnerProximityEntered", OnSpawnerProximityEntered);
      Messenger.AddListener(gameObject, "SpawnerProximityExited", OnSpawnerProximityExited);
      Messenger.AddListener(gameObject, "Reset", OnReset);
      if(string.Empty != m_SpawnMessage)
      {
         Messenger.AddListener(gameObject, m_SpawnMessage, OnSpawnMessage);
      }
      if(string.Empty != m_CanSpawnMessage)
      {
         Messenger<bool>.AddListener(gameObject, m_CanSpawnMessage, OnCanSpawnMessage);
      }
      #endregion
   }

   /// <summary>
   /// <see cref="MonoBehaviour.OnDisable"/>
   /// </summary>
   public void OnDisable()
   {
      #region extra last usage
      Messenger<bool>.RemoveListener(gameObject, "PauseWorld", OnPauseWorld);
      Messenger.RemoveListener(gameObject, "ExtraScenesLoaded", OnExtraScenesLoaded);
      Messenger.RemoveListener(gameObject, "SpawnerProximityEntered", OnSpawnerProximityEntered);
      Messenger.RemoveListener(gameObject, "SpawnerProximityExited", OnSpawnerProximityExited);
      Messenger.RemoveListener(gameObject, "Reset", OnReset);
      if(string.Empty != m_SpawnMessage)
      {
         Messenger.RemoveListener(gameObject, m_SpawnMessage, OnSpawnMessage);
      }
      if(string.Empty != m_CanSpawnMessage)
      {
         Messenger<bool>.RemoveListener(gameObject, m_CanSpawnMessage, OnCanSpawnMessage);
      }
      #endregion
   }

   /// <summary>
   /// <see cref="MonoBehaviour.Update"/>
   /// </summary>
   public void Update()
   {
      m_InitialTimer.Update();
      if(m_InitialTimer.GetIsElapsed() && !m_IsPaused && !m_IsWaitingForExtraScenesLoad && m_IsTriggered)
      {
         m_BatchTimer.Update();
         if(m_BatchTimer.GetIsElapsed())
         {
            TryToSpawn();
         }
      }
   }

   /// <summary>
   /// <see cref="MonoBehaviour.OnDestroy"/>
   /// </summary>
   public void OnDestroy()
   {
      Spawnable PrefabSpawnable = m_SpawnablePrefab;
      int YetToSpawnCount = -GetYetToSpawnCount();
      Messenger<Spawnable, int>.BroadcastToAllListeners("SpawnerSpawnCountChanged", ref PrefabSpawnable, ref YetToSpawnCount);
   }

   /// <summary>
   /// Handles pause-world messages
   /// </summary>
   /// <param name="IsPaused">whether the world is paused</param>
   private void OnPauseWorld(ref bool IsPaused)
   {
      m_IsPaused = IsPaused;
   }

   /// <summary>
   /// Handles extra scenes loaded messages
   /// </summary>
   private void OnExtraScenesLoaded()
   {
      Spawnable PrefabSpawnable = m_SpawnablePrefab;
      int SpawnCount = m_SpawnCount;
      Messenger<Spawnable, int>.BroadcastToAllListeners("SpawnerSpawnCountChanged", ref PrefabSpawnable, ref SpawnCount);
      m_IsWaitingForExtraScenesLoad = false;
   }

   /// <summary>
   /// Handles spawn proximity entered messages
   /// </summary>
   private void OnSpawnerProximityEntered()
   {
      if(m_IsProximityTriggerable)
      {
         m_IsTriggered = true;
      }
   }

   /// <summary>
   /// Handles spawn proximity exited messages
   /// </summary>
   private void OnSpawnerProximityExited()
   {
      if(m_IsProximityTriggerable)
      {
         m_IsTriggered = false;
      }
   }

   /// <summary>
   /// Handles spawn messages
   /// </summary>
   private void OnSpawnMessage()
   {
      m_IsTriggered = true;
      m_BatchTimer.Elapse();
   }

   /// <summary>
   /// Handles can-spawn messages
   /// </summary>
   private void OnCanSpawnMessage(ref bool CanSpawn)
   {
      CanSpawn = GetCanSpawn();
   }

  /// <summary>
  /// Handles reset messages
  /// </summary>
  private void OnReset()
  {
    Reset();
  }

   /// <summary>
   /// Resets batch timer
   /// </summary>
   private void ResetBatchTimer()
   {
      m_BatchTimer.SetLength(Random.Range(m_BatchIntervalMin, m_BatchIntervalMax));
      m_BatchTimer.Reset();
   }

   /// <summary>
   /// Gets yet-to-spawn count
   /// </summary>
   /// <returns>yet-to-spawn count</returns>
   private int GetYetToSpawnCount()
   {
      return m_SpawnCount - m_SpawnedCount;
   }

   /// <summary>
   /// Returns whether exhausted
   /// </summary>
   /// <returns><see langword="true"/> if exhausted; <see langword="false"/> otherwise</returns>
   private bool GetIsExhausted()
   {
      return 0 == GetYetToSpawnCount();
   }

   /// <summary>
   /// Returns whether can spawn and batch specifications
   /// </summary>
   /// <param name="SpawnCount">presently spawnable count</param>
   /// <param name="BeyondMaxCount">count that would be beyond max if spawned</param>
   /// <returns><see langword="true"/> if can spawn; <see langword="false"/> otherwise</returns>
   private bool GetCanSpawn(out int SpawnCount, out int BeyondMaxCount)
   {
      SpawnCount = Mathf.Min(GetYetToSpawnCount(), m_BatchSize);
      int MaxCount = Utilities.GetMaxInstantiateCount(m_SpawnablePrefab.GetEndGamesSwarmItem());
      BeyondMaxCount = Mathf.Max(SpawnCount - MaxCount, 0);
      SpawnCount = Mathf.Min(SpawnCount, MaxCount);
      return SpawnCount > 0;
   }

   /// <summary>
   /// Returns whether can spawn
   /// </summary>
   /// <returns><see langword="true"/> if can spawn; <see langword="false"/> otherwise</returns>
   private bool GetCanSpawn()
   {
      int SpawnCount = 0;
      int BeyondMaxCount = 0;
      return GetCanSpawn(out SpawnCount, out BeyondMaxCount);
   }

   /// <summary>
   /// Spawns
   /// </summary>
  private void Spawn()
   {
      Vector3 SpawnPosition;

      // pick posh at random on disc
      float RandomAngle = Random.Range(0f, Constants.s_DegreesInCircle);
      float RandomRadius = Random.Range(0, m_SphereCollider.radius);
      SpawnPosition.x = m_Transform.position.x + Mathf.Cos(RandomAngle) * RandomRadius * transform.localScale.x;
      SpawnPosition.y = m_Transform.position.y;
      SpawnPosition.z = m_Transform.position.z + Mathf.Sin(RandomAngle) * RandomRadius * transform.localScale.z;

      Spawnable.Spawn(m_SpawnablePrefab, SpawnPosition, Random.rotation);
      ++m_SpawnedCount;
      BasicEffect.PlayEffect(gameObject, m_SpawnBasicEffect);
   }

   /// <summary>
   /// Spawns next batch
   /// </summary>
   private void SpawnBatch()
   {
      if(null != m_SpawnablePrefab)
      {
         int OldSpawnedCount = m_SpawnedCount;
         int SpawnCount;
         int BeyondMaxCount;
         if(GetCanSpawn(out SpawnCount, out BeyondMaxCount))
         {
            for(int spawnIndex = 0; spawnIndex < SpawnCount; ++spawnIndex)
            {
               Spawn();
            }
            BasicEffect.PlayEffect(gameObject, m_SpawnBatchBasicEffect);
         }
         if(!m_RetryIfCapped && BeyondMaxCount > 0)
         {
            m_SpawnedCount += BeyondMaxCount;
         }

         int SpawnCountChange = OldSpawnedCount - m_SpawnedCount;
         if(SpawnCountChange != 0)
         {
            Spawnable PrefabSpawnable = m_SpawnablePrefab;
            Messenger<Spawnable, int>.BroadcastToAllListeners("SpawnerSpawnCountChanged", ref PrefabSpawnable, ref SpawnCountChange);
         }

         // decide whether to reset
         if(GetIsExhausted() &&
            m_AutoResetWhenExhausted)
         {
            Reset();
         }
      }
   }

   /// <summary>
   /// Tries to spawn
   /// </summary>
   private void TryToSpawn()
   {
      if(GetYetToSpawnCount() > 0)
      {
         SpawnBatch();
         ResetBatchTimer();
      }
   }

   /// <summary>
   /// Resets to initial state
   /// </summary>
   private void Reset()
   {
      Spawnable PrefabSpawnable = m_SpawnablePrefab;
      int SpawnCount = m_SpawnCount;
      Messenger<Spawnable, int>.BroadcastToAllListeners("SpawnerSpawnCountChanged", ref PrefabSpawnable, ref SpawnCount);
      m_SpawnedCount = 0;
      ResetBatchTimer();
      m_IsTriggered = m_InitialIsTriggered;
   }
}
