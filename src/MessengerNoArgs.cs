/*
 * Registers and fires argument-free callbacks through MessengerInternal's shared registry, keyed
 * by GameObject and the hash of the event name. Broadcast invokes the combined delegate of one
 * object's pair, then recurses into each child transform. BroadcastToAllListeners gathers the
 * matching entries of every living object. All listeners under a name must be Callback: adding
 * another delegate type for the same pair throws, and so does broadcasting to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Messaging without arguments, the counterpart of the generic Messenger classes.
/// </summary>
public static class Messenger
{
	public static void AddListener(GameObject GameObject, string EventName, Callback Handler)
	{
		KeyValuePair<GameObject, int> NameObjectPair = new KeyValuePair<GameObject, int>(GameObject, EventName.GetHashCode());
		MessengerInternal.OnListenerAdding(NameObjectPair, Handler);
	}

	public static void RemoveListener(GameObject GameObject, string EventName, Callback Handler)
	{
		KeyValuePair<GameObject, int> NameObjectPair = new KeyValuePair<GameObject, int>(GameObject, EventName.GetHashCode());
		MessengerInternal.OnListenerRemoving(NameObjectPair, Handler);
	}

	/// <summary>
	/// Broadcast a message to the listeners of a GameObject, and of its children unless IgnoreChildren.
	/// </summary>
	public static bool Broadcast(GameObject GameObject, string EventName, bool IgnoreChildren)
	{
		bool EventSent = false;

		if (null != GameObject)
		{
			KeyValuePair<GameObject, int> GameObjectEventPair = new KeyValuePair<GameObject, int>(GameObject, EventName.GetHashCode());
			Delegate del;
			if (MessengerInternal.s_EventRegistry.TryGetValue(GameObjectEventPair, out del))
			{
				Callback callback = del as Callback;
				if (callback != null)
				{
					callback();
					// Only a listener on this object sets the result, so a broadcast that reaches
					// listeners only on children still returns false.
					EventSent = true;
				}
				else
				{
					throw new Exception(string.Format("Broadcasting message {0} but listeners have a different signature than the broadcaster.", GameObjectEventPair.Value));
				}
			}

			if (false == IgnoreChildren)
			{
				foreach (Transform child in GameObject.transform)
				{
					// The two-argument overload passes false, so the whole subtree is reached: for
					// A with child B and grandchild C, the listeners fire in the order A, B, C.
					Messenger.Broadcast(child.gameObject, EventName);
				}
			}
		}

		return EventSent;
	}

	public static bool Broadcast(GameObject GameObject, string EventName)
	{
		return Broadcast(GameObject, EventName, false);
	}

	public static bool BroadcastToAllListeners(string EventName)
	{
		bool EventSent = false;
		ArrayList List = null;

		MessengerInternal.OnBroadcastToAll(EventName, ref List);
		if (List != null)
		{
			foreach (Callback callback in List)
			{
				callback();
			}
			EventSent = true;
		}

		return EventSent;
	}
}
