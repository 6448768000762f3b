using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Messaging system primarily for updating views when the model changes.
/// Note: You must register the same number of parameters when using AddListener & RemoveListener.
/// </summary>
/// <typeparam name="Type1">Message type parameter</typeparam>
public static class Messenger<Type1>
{
    public static void AddListener(GameObject GameObject, string EventName, Callback<Type1> Handler)
    {
        KeyValuePair<GameObject, int> NameObjectPair = new KeyValuePair<GameObject, int>(GameObject, EventName.GetHashCode());
        MessengerInternal.OnListenerAdding(NameObjectPair, Handler);
    }
   
    public static void RemoveListener(GameObject GameObject, string EventName, Callback<Type1> Handler)
    {
        KeyValuePair<GameObject, int> NameObjectPair = new KeyValuePair<GameObject, int>(GameObject, EventName.GetHashCode());
        MessengerInternal.OnListenerRemoving(NameObjectPair, Handler);
    }

    /// <summary>
    /// Broadcast messsage with one argument to all listeners with a name and gameobject specified.
    /// This can optionally (not optimally) broadcast to all children recursively too.
    /// </summary>
    public static bool Broadcast(GameObject GameObject, string EventName, ref Type1 Argument1, bool IgnoreChildren)
    {
        bool EventSent = false;

        if (null != GameObject)
        {
            KeyValuePair<GameObject, int> GameObjectEventPair = new KeyValuePair<GameObject, int>(GameObject, EventName.GetHashCode());
            Delegate del;
            if (MessengerInternal.s_EventRegistry.TryGetValue(GameObjectEventPair, out del))
            {
                Callback<Type1> callback = del as Callback<Type1>;
                if (callback != null)
                {
					callback(ref Argument1);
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
                    Messenger<Type1>.Broadcast(child.gameObject, EventName, ref Argument1);
                }
            }
        }

        return EventSent;
    }

    public static bool Broadcast(GameObject GameObject, string EventName, ref Type1 Argument1)
    {
        return Broadcast(GameObject, EventName, ref Argument1, false);
    }

    public static bool BroadcastToAllListeners(string EventName, ref Type1 Argument1)
    {
        bool EventSent = false;
        ArrayList List = null;

        MessengerInternal.OnBroadcastToAll(EventName, ref List);
		if(List != null)
        {
            foreach (Callback<Type1> callback in List)
            {
                callback(ref Argument1);
            }
            EventSent = true;
        }

        return EventSent;
    }
}
