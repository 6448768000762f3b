using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the multiplier of the rate at which its spawnables clone themselves, and tells the
/// producers of those spawnables that it is theirs.
/// </summary>
public class CloneRateManager : MonoBehaviour
{
	public Spawnable[] m_SpawnablePrefabs = new Spawnable[0];
	public float m_CloneRateMultiplier = 1.0f;

	public void OnEnable()
	{
		Messenger<Spawnable, CloneRateManager>.AddListener(gameObject, "GetCloneRateManager", OnGetCloneRateManager);
		Messenger.AddListener(gameObject, "ExtraScenesLoaded", OnExtraScenesLoaded);
	}

	public void OnDisable()
	{
		Messenger<Spawnable, CloneRateManager>.RemoveListener(gameObject, "GetCloneRateManager", OnGetCloneRateManager);
		Messenger.RemoveListener(gameObject, "ExtraScenesLoaded", OnExtraScenesLoaded);
	}

	public float GetCloneRateMultiplier()
	{
		return m_CloneRateMultiplier;
	}

	private void OnGetCloneRateManager(ref Spawnable SpawnablePrefab, ref CloneRateManager TheCloneRateManager)
	{
		if (null == SpawnablePrefab)
		{
			return;
		}

		PrefabPointer SpawnablePrefabPointer = SpawnablePrefab.GetEndGamesSwarmItem().GetPrefabPointer();
		foreach (Spawnable ManagedSpawnable in m_SpawnablePrefabs)
		{
			if (null != ManagedSpawnable && ManagedSpawnable.GetEndGamesSwarmItem().GetPrefabPointer().Is(SpawnablePrefabPointer))
			{
				TheCloneRateManager = this;
				return;
			}
		}
	}

	// The interface shows the multiplier once it has loaded.
	private void OnExtraScenesLoaded()
	{
		List<Spawnable> SpawnablePrefabs = new List<Spawnable>(m_SpawnablePrefabs);
		float CloneRateMultiplier = m_CloneRateMultiplier;
		Messenger<List<Spawnable>, float>.BroadcastToAllListeners("CloneRateMultiplierSet", ref SpawnablePrefabs, ref CloneRateMultiplier);
	}
}
