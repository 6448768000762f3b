using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Remembers which prefab an object was made from, so that an instance can be told apart by its
/// prefab, and a prefab reference that Instantiate turned into a reference to the instance itself
/// still leads back to the prefab.
/// </summary>
public class PrefabPointer : MonoBehaviour
{
	private static Dictionary<int, GameObject> s_Prefabs = new Dictionary<int, GameObject>();

	// Set when the component is added to the prefab in the editor, and copied to every instance.
	[HideInInspector]
	public int m_PrefabID = 0;

	public void Reset()
	{
		m_PrefabID = gameObject.GetInstanceID();
		s_Prefabs[m_PrefabID] = gameObject;
	}

	/// <summary>
	/// The prefab that this object was made from; the object itself when it is the prefab.
	/// </summary>
	public GameObject GetPrefab()
	{
		GameObject Prefab = null;
		if (!s_Prefabs.TryGetValue(m_PrefabID, out Prefab) || null == Prefab)
		{
			Prefab = gameObject;
		}
		return Prefab;
	}

	public bool Is(PrefabPointer Other)
	{
		return null != Other && GetPrefab() == Other.GetPrefab();
	}
}
