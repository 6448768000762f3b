using UnityEngine;
using System.Collections.Generic;

/// \brief Pooling resource for a single GameObject prefab!!
public class GameObjectPool
{
	private GameObject _prefab;
	private List<GameObject> _objects = new List<GameObject>();

	public GameObjectPool(GameObject prefab)
	{
		_prefab = prefab;
	}

	/// Fetches a GameObject from the pool
	public GameObject Fetch ()
	{
		GameObject result;

		if (_objects.Count == 0)
		{
			result = Object.Instantiate (_prefab) as GameObject;
		}
		else
		{
			result = _objects[0];
			_objects.RemoveAt (0);
			result.SetActiveRecursively (true);
		}

		return result;
	}
	
	/// Fetches a GameObject from the pool
	public GameObject Fetch (Vector3 position, Quaternion rotation)
	{
		GameObject result;
		
		if (_objects.Count == 0)
		{
			result = Object.Instantiate (_prefab, position, rotation) as GameObject;
		}
		else
		{
			result = _objects[0];
			_objects.RemoveAt (0);
			result.SetActiveRecursively (true);

			result.transform.position = position;
			result.transform.rotation = rotation;
		}
		
		return result;
	}

	/// Returns a GameObject to the pool
	public void Return(GameObject obj)
	{
		obj.SetActiveRecursively (false);
		_objects.Add (obj);
	}

	/// Preallocate a certain number of objects in this pool
	public void Preallocate(int amount)
	{
		for (int i = 0; i < amount; i++)
		{
			GameObject obj = Object.Instantiate (_prefab) as GameObject;
			obj.SetActiveRecursively (false);
			_objects.Add (obj);
		}
	}
}
