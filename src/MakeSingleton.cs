using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Use this as a MonoBehavior attached to an object that you want to have in persistent across multiple scene loads.
/// The script enforces that only one instance of the object's instance name is needed and extra objects will be destroyed.
/// </summary>
public class MakeSingleton : MonoBehaviour
{
	public static HashSet<string> _LoadedSingletons = new HashSet<string>();

	private bool _RemoveFromList = true;
	
	void Awake() 
	{
		if(!_LoadedSingletons.Contains(gameObject.name) ) 
		{
			DontDestroyOnLoad(gameObject);
			_LoadedSingletons.Add (gameObject.name);
		}
		else
		{
			_RemoveFromList = false;
			DestroyImmediate(gameObject);
		}
    }
	
	void OnDestroy()
	{
		if( _RemoveFromList )
		{
			_LoadedSingletons.Remove(gameObject.name);
		}
	}
}
