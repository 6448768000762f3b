using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The listener registry that the Messenger classes share: one delegate per GameObject and event
/// name hash, holding every listener of that pair.
/// </summary>
static public class MessengerInternal
{
	public static Dictionary<KeyValuePair<GameObject, int>, Delegate> s_EventRegistry = new Dictionary<KeyValuePair<GameObject, int>, Delegate>();

	public static void OnListenerAdding(KeyValuePair<GameObject, int> GameObjectEventPair, Delegate ListenerBeingAdded)
	{
		Delegate Listeners;
		if (s_EventRegistry.TryGetValue(GameObjectEventPair, out Listeners) && null != Listeners)
		{
			if (Listeners.GetType() != ListenerBeingAdded.GetType())
			{
				throw new Exception(string.Format("Attempting to add listener with inconsistent signature for event {0}. Current listeners have type {1} and listener being added has type {2}", GameObjectEventPair.Value, Listeners.GetType().Name, ListenerBeingAdded.GetType().Name));
			}
			s_EventRegistry[GameObjectEventPair] = Delegate.Combine(Listeners, ListenerBeingAdded);
		}
		else
		{
			s_EventRegistry[GameObjectEventPair] = ListenerBeingAdded;
		}
	}

	public static void OnListenerRemoving(KeyValuePair<GameObject, int> GameObjectEventPair, Delegate ListenerBeingRemoved)
	{
		Delegate Listeners;
		if (s_EventRegistry.TryGetValue(GameObjectEventPair, out Listeners))
		{
			Listeners = Delegate.Remove(Listeners, ListenerBeingRemoved);
			if (null == Listeners)
			{
				s_EventRegistry.Remove(GameObjectEventPair);
			}
			else
			{
				s_EventRegistry[GameObjectEventPair] = Listeners;
			}
		}
	}

	/// <summary>
	/// Collects the listeners of an event name on every living GameObject; List stays null when
	/// there are none.
	/// </summary>
	public static void OnBroadcastToAll(string EventName, ref ArrayList List)
	{
		int EventNameHash = EventName.GetHashCode();
		foreach (KeyValuePair<KeyValuePair<GameObject, int>, Delegate> Entry in s_EventRegistry)
		{
			if (EventNameHash == Entry.Key.Value && null != Entry.Key.Key)
			{
				if (null == List)
				{
					List = new ArrayList();
				}
				List.Add(Entry.Value);
			}
		}
	}
}
