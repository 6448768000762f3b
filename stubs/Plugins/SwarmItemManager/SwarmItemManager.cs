// Stand-in of the Swarm Item Manager library: a pool of items per prefab. ActivateItem reuses an
// inactive item that is ready to activate, else makes a new one, and never lets a prefab's active
// items pass its maxItemCount; an item that is killed is deactivated and kept for reuse.
// Initialize makes each prefab's initialInactiveItemCount items up front; FrameUpdate turns items
// waiting to be activated into active ones and prunes the inactive items of prefabs that ask for it.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SwarmItemManager : MonoBehaviour
{
	[Serializable]
	public class PrefabItem
	{
		public GameObject prefab;
		public int maxItemCount;
		public int initialInactiveItemCount;
		public float inactivePrunePercentage;
	}

	public class PrefabItemLists
	{
		public LinkedList<SwarmItem> activeItems = new LinkedList<SwarmItem>();
		public LinkedList<SwarmItem> inactiveItems = new LinkedList<SwarmItem>();
	}

	public PrefabItem[] itemPrefabs = new PrefabItem[0];

	protected PrefabItemLists[] _prefabItemLists;

	public virtual void Initialize()
	{
		_prefabItemLists = new PrefabItemLists[itemPrefabs.Length];
		for (int Index = 0; Index < itemPrefabs.Length; ++Index)
		{
			_prefabItemLists[Index] = new PrefabItemLists();
		}
		InitializeWithInactiveItems();
	}

	protected virtual void InitializeWithInactiveItems()
	{
		for (int Index = 0; Index < itemPrefabs.Length; ++Index)
		{
			List<SwarmItem> NewItems = new List<SwarmItem>();
			for (int Count = 0; Count < itemPrefabs[Index].initialInactiveItemCount; ++Count)
			{
				NewItems.Add(ActivateItem(Index, transform.position, transform.rotation));
			}
			foreach (SwarmItem Item in NewItems)
			{
				if (null != Item)
				{
					Item.Kill();
				}
			}
		}
	}

	public virtual SwarmItem ActivateItem(int ItemPrefabIndex, Vector3 Position, Quaternion Rotation)
	{
		PrefabItem Prefab = itemPrefabs[ItemPrefabIndex];
		PrefabItemLists Lists = _prefabItemLists[ItemPrefabIndex];
		if (Prefab.maxItemCount > 0 && Lists.activeItems.Count >= Prefab.maxItemCount)
		{
			return null;
		}

		SwarmItem Item = null;
		foreach (SwarmItem Inactive in Lists.inactiveItems)
		{
			if (Inactive.GetIsReadyToActivate())
			{
				Item = Inactive;
				break;
			}
		}

		if (null != Item)
		{
			Lists.inactiveItems.Remove(Item);
			Item.transform.position = Position;
			Item.transform.rotation = Rotation;
		}
		else
		{
			GameObject NewGameObject = (GameObject)Instantiate(Prefab.prefab, Position, Rotation);
			Item = NewGameObject.GetComponent<SwarmItem>();
			Item.m_Manager = this;
			Item.m_PrefabIndex = ItemPrefabIndex;
		}

		Lists.activeItems.AddLast(Item);
		Item.SetState(SwarmItem.STATE.WAITING_TO_BE_ACTIVATED);
		return Item;
	}

	internal void ItemKilled(SwarmItem Item)
	{
		PrefabItemLists Lists = _prefabItemLists[Item.m_PrefabIndex];
		Lists.activeItems.Remove(Item);
		Lists.inactiveItems.AddLast(Item);
	}

	public virtual void FrameUpdate()
	{
		for (int Index = 0; Index < itemPrefabs.Length; ++Index)
		{
			PrefabItemLists Lists = _prefabItemLists[Index];
			foreach (SwarmItem Item in new List<SwarmItem>(Lists.activeItems))
			{
				if (SwarmItem.STATE.WAITING_TO_BE_ACTIVATED == Item.State)
				{
					Item.SetState(SwarmItem.STATE.ACTIVE);
				}
			}

			int PruneCount = Mathf.RoundToInt(Lists.inactiveItems.Count * Mathf.Clamp(itemPrefabs[Index].inactivePrunePercentage, 0.0f, 1.0f));
			for (; PruneCount > 0; --PruneCount)
			{
				SwarmItem Pruned = Lists.inactiveItems.First.Value;
				Lists.inactiveItems.RemoveFirst();
				Destroy(Pruned.gameObject);
			}
		}
	}
}

public class SwarmItem : MonoBehaviour
{
	public enum STATE
	{
		INACTIVE,
		WAITING_TO_BE_ACTIVATED,
		ACTIVE,
	}

	internal SwarmItemManager m_Manager;
	internal int m_PrefabIndex;
	private STATE m_State = STATE.INACTIVE;

	public STATE State
	{
		get { return m_State; }
	}

	internal void SetState(STATE NewState)
	{
		OnPreStateChange(NewState);
		m_State = NewState;
		if (STATE.WAITING_TO_BE_ACTIVATED == NewState)
		{
			gameObject.SetActiveRecursively(true);
		}
		else if (STATE.INACTIVE == NewState)
		{
			gameObject.SetActiveRecursively(false);
		}
		OnStateChange(NewState);
	}

	public virtual bool GetIsReadyToActivate()
	{
		return true;
	}

	public virtual void Kill()
	{
		if (STATE.INACTIVE != m_State && null != m_Manager)
		{
			m_Manager.ItemKilled(this);
			SetState(STATE.INACTIVE);
		}
	}

	protected virtual void OnPreStateChange(STATE NewState)
	{
	}

	protected virtual void OnStateChange(STATE NewState)
	{
	}
}
