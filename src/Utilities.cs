using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Helpers shared across the game: saving and loading in PlayerPrefs, list serialization, hashing,
/// instantiating and destroying through the swarm item manager, layers, floats, colours and logging.
/// </summary>
public static class Utilities
{
	////////////////////////////////////////////////////////////////////////
	// Saving and loading
	////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Saves a string as it is, or an ISerializable object as the JSON object of its serialized values.
	/// </summary>
	public static void Save<T>(string Key, T Value)
	{
		ISerializable SerializableValue = Value as ISerializable;
		if (null != SerializableValue)
		{
			SerializationInfo Info = new SerializationInfo(Value.GetType(), new FormatterConverter());
			SerializableValue.GetObjectData(Info, new StreamingContext(StreamingContextStates.Persistence));

			Dictionary<string, object> Values = new Dictionary<string, object>();
			foreach (SerializationEntry Entry in Info)
			{
				Values[Entry.Name] = (Entry.Value is DateTime) ? ((DateTime)Entry.Value).ToString("o", CultureInfo.InvariantCulture) : Entry.Value;
			}
			PlayerPrefs.SetString(Key, JsonFx.Json.JsonWriter.Serialize(Values));
		}
		else
		{
			PlayerPrefs.SetString(Key, Convert.ToString(Value, CultureInfo.InvariantCulture));
		}
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Loads what Save wrote under the key; the default of T when nothing was saved.
	/// </summary>
	public static T Load<T>(string Key)
	{
		if (!PlayerPrefs.HasKey(Key))
		{
			return default(T);
		}

		string Text = PlayerPrefs.GetString(Key);
		if (!typeof(ISerializable).IsAssignableFrom(typeof(T)))
		{
			return (T)Convert.ChangeType(Text, typeof(T), CultureInfo.InvariantCulture);
		}

		SerializationInfo Info = new SerializationInfo(typeof(T), new FormatterConverter());
		foreach (KeyValuePair<string, object> Entry in JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>>(Text))
		{
			Info.AddValue(Entry.Key, Entry.Value);
		}
		return (T)Activator.CreateInstance(typeof(T), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
			new object[] { Info, new StreamingContext(StreamingContextStates.Persistence) }, null);
	}

	public static string SerializeList<T>(List<T> List)
	{
		return JsonFx.Json.JsonWriter.Serialize(List);
	}

	public static List<T> DeserializeList<T>(string Text)
	{
		return JsonFx.Json.JsonReader.Deserialize<List<T>>(Text);
	}

	/// <summary>
	/// The HMAC-MD5 of the message under the key, as lowercase hexadecimal.
	/// </summary>
	public static string HMACMD5(string Key, string Message)
	{
		byte[] Hash = System.Security.Cryptography.HMACMD5.HashData(Encoding.UTF8.GetBytes(Key), Encoding.UTF8.GetBytes(Message));
		return Convert.ToHexString(Hash).ToLowerInvariant();
	}

	////////////////////////////////////////////////////////////////////////
	// Instantiating and destroying
	////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Makes an instance of a prefab (the prefab that an instance was made from, when given an
	/// instance): an item of the swarm item manager when it manages the prefab, else a new object.
	/// </summary>
	public static GameObject InstantiatePrefab(GameObject Prefab, Vector3 Position, Quaternion Rotation)
	{
		Prefab = GetPrefab(Prefab);

		bool Handled = false;
		GameObject NewGameObject = null;
		if (null != EndGamesSwarmItemManager.GetInstance())
		{
			NewGameObject = EndGamesSwarmItemManager.InstantiateGameObject(Prefab, out Handled, Position, Rotation);
		}
		if (!Handled)
		{
			NewGameObject = (GameObject)UnityEngine.Object.Instantiate(Prefab, Position, Rotation);
		}
		return NewGameObject;
	}

	public static GameObject InstantiatePrefab(EndGamesSwarmItem Prefab, Vector3 Position, Quaternion Rotation)
	{
		return InstantiatePrefab(Prefab.gameObject, Position, Rotation);
	}

	public static T InstantiatePrefab<T>(T Prefab) where T : Component
	{
		GameObject NewGameObject = InstantiatePrefab(Prefab.gameObject, Prefab.transform.position, Prefab.transform.rotation);
		return (null != NewGameObject) ? NewGameObject.GetComponent<T>() : null;
	}

	/// <summary>
	/// Returns the object to the swarm item manager's pool when the manager holds it, else destroys it.
	/// </summary>
	public static void DestroyGameObject(Component Target)
	{
		bool Handled = false;
		if (null != EndGamesSwarmItemManager.GetInstance())
		{
			EndGamesSwarmItemManager.DestroyGameObject(Target.gameObject, out Handled);
		}
		if (!Handled)
		{
			UnityEngine.Object.Destroy(Target.gameObject);
		}
	}

	/// <summary>
	/// How many more instances of the prefab the swarm item manager allows; no limit for a prefab
	/// that it does not manage.
	/// </summary>
	public static int GetMaxInstantiateCount(EndGamesSwarmItem Prefab)
	{
		bool Handled = false;
		int MaxInstantiateCount = 0;
		if (null != EndGamesSwarmItemManager.GetInstance())
		{
			MaxInstantiateCount = EndGamesSwarmItemManager.GetMaxInstantiateCount(GetPrefab(Prefab.gameObject), out Handled);
		}
		return Handled ? MaxInstantiateCount : int.MaxValue;
	}

	private static GameObject GetPrefab(GameObject PrefabOrInstance)
	{
		PrefabPointer Pointer = PrefabOrInstance.GetComponent<PrefabPointer>();
		return (null != Pointer) ? Pointer.GetPrefab() : PrefabOrInstance;
	}

	public static void ParentGameObject(GameObject Parent, GameObject Child)
	{
		Child.transform.parent = Parent.transform;
	}

	////////////////////////////////////////////////////////////////////////
	// Values
	////////////////////////////////////////////////////////////////////////

	public static bool IsGameObjectInLayers(GameObject TestGameObject, LayerMask Layers)
	{
		return 0 != (Layers & (1 << TestGameObject.layer));
	}

	public static bool AreFloatsEqual(float A, float B)
	{
		return Mathf.Abs(A - B) < Constants.s_SmallDelta;
	}

	/// <summary>
	/// An 8-bit colour channel value as a 0 to 1 colour scalar.
	/// </summary>
	public static float ColorRGBAToScalar(int Value)
	{
		return (float)Mathf.Clamp(Value, Constants.s_MinRGBA, Constants.s_MaxRGBA) / Constants.s_MaxRGBA;
	}

	////////////////////////////////////////////////////////////////////////
	// Logging
	////////////////////////////////////////////////////////////////////////

	public static void Log(GameObject Source, string Message)
	{
		Debug.Log(Source.name + ": " + Message, Source);
	}

	public static void LogError(GameObject Source, string Message)
	{
		Debug.LogError(Source.name + ": " + Message, Source);
	}
}
