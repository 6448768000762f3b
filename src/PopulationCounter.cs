/*
 * Keeps a running count of spawnables whose prefab matches any configured entry. It listens on its
 * own object for spawn, destroy and spawner-count messages. Each message is matched to the first
 * PopulationCounterInfo whose prefab pointer is the spawnable's, the count is shifted, and the
 * virtual hooks fire. Per-entry flags decide whether culled destructions and spawner count changes
 * affect the count. Subclasses react through the hooks; the base versions do nothing.
 */
using System;
using UnityEngine;

// -------- PopulationCounter --------

public class PopulationCounter : MonoBehaviour
{
	[Serializable]
	public class PopulationCounterInfo
	{
		public Spawnable		m_PopulationSpawnable;
		/// <summary>
		/// Filled lazily from the spawnable's swarm item; while m_PopulationSpawnable is null it
		/// stays null and the lookup is retried on each call.
		/// </summary>
		private PrefabPointer	m_PopulationSpawnablePrefabPointer	= null;
		/// <summary>
		/// When false, spawner count changes for this prefab are ignored.
		/// </summary>
		public bool				m_CountSpawnerPopulations			= true;
		/// <summary>
		/// When false, a culled spawnable's destruction leaves the count unchanged.
		/// </summary>
		public bool				m_DecreaseCountIfCulled				= true;

		// Methods
		
		public PrefabPointer GetPopulationSpawnablePrefabPointer()
		{		
			if (null == m_PopulationSpawnablePrefabPointer && null != m_PopulationSpawnable)
			{
				m_PopulationSpawnablePrefabPointer = m_PopulationSpawnable.GetEndGamesSwarmItem().GetPrefabPointer();		
			}
			return m_PopulationSpawnablePrefabPointer;
		}
	};
	
	public PopulationCounterInfo[] 	m_PopulationCounterInfos	= null;
	
	/// <summary>
	/// No bounds are applied; every delta is added as it arrives.
	/// </summary>
	protected int	m_PopulationCount;
	
	// Virtual methods
	
	public virtual void Awake()
	{
	}

	public virtual void Start()
	{
	}
	
	public virtual void OnEnable()
	{
		Messenger<Spawnable>.AddListener(gameObject, "SpawnableSpawned", OnSpawnableSpawned);
		Messenger<Spawnable>.AddListener(gameObject, "SpawnableDestroyed", OnSpawnableDestroyed);
		Messenger<Spawnable, int>.AddListener(gameObject, "SpawnerSpawnCountChanged", OnSpawnerSpawnCountChanged);
	}
	
	public virtual void OnDisable()
	{
		Messenger<Spawnable>.RemoveListener(gameObject, "SpawnableSpawned", OnSpawnableSpawned);
		Messenger<Spawnable>.RemoveListener(gameObject, "SpawnableDestroyed", OnSpawnableDestroyed);
		Messenger<Spawnable, int>.RemoveListener(gameObject, "SpawnerSpawnCountChanged", OnSpawnerSpawnCountChanged);
	}
	
	protected virtual void OnPopulationCountChanged(int CountDelta)
	{
	}
	
	protected virtual void OnPopulationSpawnableSpawned()
	{
	}
	
	protected virtual void OnPopulationSpawnableDestroyed()
	{
	}

	// methods
	
	protected bool IsForCountedPopulation(Spawnable TestSpawnable, out PopulationCounterInfo RelevantPopulationCounterInfo)
	{
		RelevantPopulationCounterInfo = null;
		
		if (null != TestSpawnable && m_PopulationCounterInfos != null)
		{			
			PrefabPointer	TestSpawnablePrefabPointer = TestSpawnable.GetEndGamesSwarmItem().GetPrefabPointer();
			if (null != TestSpawnablePrefabPointer)
			{
				// The first matching entry wins, so later entries for the same prefab are never
				// used.
				foreach (PopulationCounterInfo PopulationCounterInfoLooper in m_PopulationCounterInfos)
				{
					PrefabPointer	PopulationSpawnablePrefabPointer = PopulationCounterInfoLooper.GetPopulationSpawnablePrefabPointer();
					if (null != PopulationSpawnablePrefabPointer && PopulationSpawnablePrefabPointer.Is(TestSpawnablePrefabPointer))
					{
						RelevantPopulationCounterInfo = PopulationCounterInfoLooper;
						return true;
					}
				}
			}
		}
		
		return false;
	}

	protected bool IsForCountedPopulation(Spawnable TestSpawnable)	
	{
		PopulationCounterInfo	DummyPopulationCounterInfo = null;
		return IsForCountedPopulation(TestSpawnable, out DummyPopulationCounterInfo);
	}
	
	private void OnSpawnableSpawned(ref Spawnable SpawnableSpawned)
	{
		if (IsForCountedPopulation(SpawnableSpawned))
		{
			AlterPopulationCount(1);
			OnPopulationSpawnableSpawned();
		}
	}
	
	private void OnSpawnableDestroyed(ref Spawnable SpawnableDestroyed)
	{
		PopulationCounterInfo	RelevantPopulationCounterInfo = null;
		if (IsForCountedPopulation(SpawnableDestroyed, out RelevantPopulationCounterInfo))
		{
			// For example, a culled spawnable whose entry has m_DecreaseCountIfCulled false skips
			// the decrement.
			if (!SpawnableDestroyed.GetIsCulled() || RelevantPopulationCounterInfo.m_DecreaseCountIfCulled)
			{
				AlterPopulationCount(-1);
				OnPopulationSpawnableDestroyed();
			}
		}
	}
	
	private void OnSpawnerSpawnCountChanged(ref Spawnable SpawnerSpawnablePrefab, ref int SpawnCountDelta)
	{
		PopulationCounterInfo	RelevantPopulationCounterInfo = null;
		if (IsForCountedPopulation(SpawnerSpawnablePrefab, out RelevantPopulationCounterInfo) && RelevantPopulationCounterInfo.m_CountSpawnerPopulations)
		{
			// The delta is added as given and can be negative.
			AlterPopulationCount(SpawnCountDelta);
		}
	}
	
	private void AlterPopulationCount(int CountDelta)
	{
		m_PopulationCount = m_PopulationCount + CountDelta;
		// The hook runs after the count has already changed and receives only the delta.
		OnPopulationCountChanged(CountDelta);
	}	
}
