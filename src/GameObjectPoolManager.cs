using UnityEngine;
using System.Collections.Generic;

/// \brief A manager responsible for multiple GameObjectPools
public class GameObjectPoolManager : MonoBehaviour
{
	/** Implementation
	 * \{
	 */
	// The current active pools
	protected static Dictionary<GameObject, GameObjectPool> _poolsByPrefab = new Dictionary<GameObject, GameObjectPool>();
	protected static Dictionary<GameObject, GameObjectPool> _poolsByInstance = new Dictionary<GameObject, GameObjectPool>();
	/// \}

	/** Internal interface
	 * \{
	 */
	private void Awake()
	{
		// Make sure to start fresh when restarting scenes
		_poolsByPrefab.Clear ();
		_poolsByInstance.Clear ();
	}
	/// \}
	
	/** External interface
	 * \{
	 */
	/// \brief Prespawns a number of gameobjects from the prefab to be reused later on
	public static void Preallocate(GameObject prefab, int count)
	{
		// Find it's pool
		GameObjectPool pool = GetPoolByPrefab (prefab);
		
		// Preallocate objects in this pool
		pool.Preallocate (count);
	}

	/// \brief Retrieves a GameObject from the pool, to be returned to the pool with  pool.ReturnObject();
	public static GameObject Instantiate(GameObject prefab)
	{
		// Find the specific pool holding instances of our prefab...
		GameObjectPool pool = GetPoolByPrefab (prefab);
		
		// Now get an individual instance from this pool
		GameObject result = pool.Fetch ();
		
		// Keep track of which pool these instances belong to,
		// to automatically return it's instance to it's pool
		_poolsByInstance.Add (result, pool);

		return result;
	}

	/// \brief Retrieves a GameObject from the pool, to be returned to the pool with  pool.ReturnObject();
	public static GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		// Find the specific pool holding instances of our prefab...
		GameObjectPool pool = GetPoolByPrefab (prefab);
		
		// Now get an individual instance from this pool
		GameObject result = pool.Fetch (position, rotation);
		
		// Keep track of which pool these instances belong to,
		// to automatically return it's instance to it's pool
		_poolsByInstance.Add (result, pool);

		return result;
	}

	/// \brief Destroys an instance of a GameObject by resolving the pool it originated from and returning it
	public static void Destroy(GameObject instance)
	{
		GameObjectPool pool = null;
		if (_poolsByInstance.TryGetValue (instance, out pool))
		{
			pool.Return (instance);

			// We need to get rid of the reference to the instance as soon as we return it to the pool
			_poolsByInstance.Remove (instance);

			// Broadcast that an object is being destroyed
			Messenger<GameObject>.BroadcastToAllListeners("ObjectDestroyed", ref instance);
		}
	}

	/// Legacy support, identical to "Destroy": returns the instance to the pool it originated from.
	public static void DestroyObject(GameObject instance)
	{
		Destroy (instance);
	}
	/// \}

	/** Implementation
	 * \{
	 */
	/// \brief A shortcut method to get a pool by prefab
	protected static GameObjectPool GetPoolByPrefab(GameObject prefab)
	{
		GameObjectPool pool;
		if (_poolsByPrefab.TryGetValue (prefab, out pool))
		{
			return pool;
		}
		
		// We didn't find an existing pool, so create a new one
		pool = new GameObjectPool (prefab);
		_poolsByPrefab.Add (prefab, pool);
		
		return pool;
	}
	/// \}
}
