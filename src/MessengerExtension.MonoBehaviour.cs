/*
 * Routes events to listeners registered on a specific GameObject, for handlers taking two to five
 * arguments by reference. Each listener is stored in MessengerInternal under a key that pairs the
 * GameObject with the hash code of the event name, so AddListener and RemoveListener must be given
 * the same object, name and delegate. Broadcast rebuilds that key, invokes the stored delegate
 * with the caller's arguments by reference, then walks the object's child transforms recursively
 * unless told not to. BroadcastToAllListeners ignores GameObjects and calls every callback that
 * MessengerInternal gathers for the name. The four generic classes repeat the same logic and
 * differ only in how many arguments they carry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/////////////////////////////////////////////////////////////////////////////////////////////////////
///////              Here are added equivalents for GameObject instead of MonoBehaviour       ///////
/////////////////////////////////////////////////////////////////////////////////////////////////////
public static class Messenger<Type1, Type2> // Two arguments with return values
{
    /// <summary>
    /// Registers Handler for EventName on this particular GameObject; the same handler added under
    /// another object is a separate listener with its own key.
    /// </summary>
    public static void AddListener(GameObject GameObject, string EventName, Callback<Type1, Type2> Handler)
    {
        // Only the name's hash code is kept, so two different event names with equal hash codes
        // map to the same registry key.
        KeyValuePair<GameObject, int> InstanceEventKey = new KeyValuePair<GameObject, int>(GameObject, EventName.GetHashCode());

        MessengerInternal.OnListenerAdding(InstanceEventKey, Handler);
    }

    /// <summary>
    /// The key is rebuilt from the arguments here, so they must match those given to AddListener or
    /// nothing is removed from the matching entry.
    /// </summary>
    public static void RemoveListener(GameObject GameObject, string EventName, Callback<Type1, Type2> Handler)
    {
        KeyValuePair<GameObject, int> InstanceEventKey = new KeyValuePair<GameObject, int>(GameObject, EventName.GetHashCode());

        MessengerInternal.OnListenerRemoving(InstanceEventKey, Handler);
    }

    /// <summary>
    /// Returns true only when this GameObject itself had listeners; results of the child calls
    /// below are discarded, so listeners found only on descendants still give false. Because the
    /// arguments are passed by ref, each handler sees changes made by the ones before it, and the
    /// caller receives the final values.
    /// </summary>
    public static bool Broadcast(GameObject GameObject, string EventName, ref Type1 Argument1, ref Type2 Argument2, bool IgnoreChildren)
    {
        bool BroadcastedToListeners = false;

        // UnityEngine.Object overloads ==, so a destroyed GameObject also fails this test and the
        // call returns false without visiting children.
        if (null != GameObject)
        {
            // Broadcast to the listeners of this GameObject for this event.

            KeyValuePair<GameObject, int> InstanceEventKey = new KeyValuePair<GameObject, int>(GameObject, EventName.GetHashCode());
            Delegate HandlersAsDelegate;

            // A missing key is not an error: this object simply has no listeners for the event,
            // and its children are still visited.
            if (MessengerInternal.s_EventRegistry.TryGetValue(InstanceEventKey, out HandlersAsDelegate) == true)
            {
                // Convert the handlers to the proper signature.

                Callback<Type1, Type2> Handlers = HandlersAsDelegate as Callback<Type1, Type2>;

                // The as cast yields null when the stored delegate has a different parameter list,
                // for example one added through the three-argument class under the same object and
                // name.
                if (Handlers != null)
                {
                    // Broadcast to those listeners.

                    Handlers(ref Argument1, ref Argument2);
                    BroadcastedToListeners = true;
                }
                else
                {
                    // The message shows the hash code of the event name, not the name; throwing
                    // here also skips the child traversal and any remaining siblings of this
                    // object.
                    throw new Exception(string.Format("Broadcasting message {0} but listeners have a different signature than the broadcaster.", InstanceEventKey.Value));
                }
            }


            // Broadcast to each Transform in this GameObject instance's transform tree.

            if (IgnoreChildren == false)
            {
                // Enumerating a Transform yields its direct children, each as an object that must
                // be cast back to Transform.
                IEnumerator ChildTransformEnumerator = GameObject.transform.GetEnumerator();

                while (ChildTransformEnumerator.MoveNext() == true)
                {
                    Transform ChildTransform = (Transform)(ChildTransformEnumerator.Current);

                    // This overload passes IgnoreChildren as false, so every descendant at any
                    // depth is visited depth-first; for a parent P with child C and grandchild G,
                    // listeners run in the order P, C, G.
                    Broadcast(ChildTransform.gameObject, EventName, ref Argument1, ref Argument2);
                }
            }
        }

        return BroadcastedToListeners;
    }

    /// <summary>
    /// Convenience overload that always includes the whole child tree.
    /// </summary>
    public static bool Broadcast(GameObject GameObject, string EventName, ref Type1 Argument1, ref Type2 Argument2)
    {
        return Broadcast(GameObject, EventName, ref Argument1, ref Argument2, false /* IgnoreChildren */);
    }

    /// <summary>
    /// Not tied to any GameObject: delivery goes to whatever callbacks MessengerInternal collects
    /// for EventName.
    /// </summary>
    public static bool BroadcastToAllListeners(string EventName, ref Type1 Argument1, ref Type2 Argument2)
    {
        // Declare the boolean returned by this helper function.

        bool bBroadcastedToListeners = false;

        ArrayList listeners = null;
        // OnBroadcastToAll fills listeners through the ref parameter; if it leaves it null, no
        // callback runs and false is returned.
        MessengerInternal.OnBroadcastToAll(EventName, ref listeners);
        // The is test is false for null, so this works as a null check.
        if (listeners is ArrayList)
        {
            // Each element is cast to this class's Callback type; an element of any other delegate
            // type throws InvalidCastException and stops the remaining calls.
            foreach (Callback<Type1, Type2> _delegate in listeners)
                _delegate(ref Argument1, ref Argument2);
            // Set whenever a list came back, even an empty one, so true does not prove that any
            // callback ran.
            bBroadcastedToListeners = true;
        }

        // Return whether we delivered each broadcast to any listeners.

        return bBroadcastedToListeners;
    }
};


/// <summary>
/// Three-argument form of the same messenger; a listener registered here shares the key space with
/// the other arities, so mixing arities on one object and name makes Broadcast throw.
/// </summary>
public static class Messenger<Type1, Type2, Type3> // Three arguments with return values
{
    public static void AddListener(GameObject GameObject, string EventName, Callback<Type1, Type2, Type3> Handler)
    {
        KeyValuePair<GameObject, int> InstanceEventKey = new KeyValuePair<GameObject, int>(GameObject, EventName.GetHashCode());

        MessengerInternal.OnListenerAdding(InstanceEventKey, Handler);
    }

    public static void RemoveListener(GameObject GameObject, string EventName, Callback<Type1, Type2, Type3> Handler)
    {
        KeyValuePair<GameObject, int> InstanceEventKey = new KeyValuePair<GameObject, int>(GameObject, EventName.GetHashCode());

        MessengerInternal.OnListenerRemoving(InstanceEventKey, Handler);
    }

    /// <summary>
    /// Same flow as the two-argument Broadcast: own listeners first, then the child tree, with only
    /// this object's outcome returned.
    /// </summary>
    public static bool Broadcast(GameObject GameObject, string EventName, ref Type1 Argument1, ref Type2 Argument2, ref Type3 Argument3, bool IgnoreChildren)
    {
        bool BroadcastedToListeners = false;

        if (null != GameObject)
        {
            // Broadcast to the listeners of this GameObject for this event.

            KeyValuePair<GameObject, int> InstanceEventKey = new KeyValuePair<GameObject, int>(GameObject, EventName.GetHashCode());
            Delegate HandlersAsDelegate;

            if (MessengerInternal.s_EventRegistry.TryGetValue(InstanceEventKey, out HandlersAsDelegate) == true)
            {
                // Convert the handlers to the proper signature.

                Callback<Type1, Type2, Type3> Handlers = HandlersAsDelegate as Callback<Type1, Type2, Type3>;

                // Null here means the stored delegate was registered with a different argument
                // count or types.
                if (Handlers != null)
                {
                    // Broadcast to those listeners.

                    Handlers(ref Argument1, ref Argument2, ref Argument3);
                    BroadcastedToListeners = true;
                }
                else
                {
                    throw new Exception(string.Format("Broadcasting message {0} but listeners have a different signature than the broadcaster.", InstanceEventKey.Value));
                }
            }


            // Broadcast to each Transform in this GameObject instance's transform tree.

            if (IgnoreChildren == false)
            {
                IEnumerator ChildTransformEnumerator = GameObject.transform.GetEnumerator();

                while (ChildTransformEnumerator.MoveNext() == true)
                {
                    Transform ChildTransform = (Transform)(ChildTransformEnumerator.Current);

                    // Recurses through the overload without IgnoreChildren, so children of
                    // children are reached as well.
                    Broadcast(ChildTransform.gameObject, EventName, ref Argument1, ref Argument2, ref Argument3);
                }
            }
        }

        return BroadcastedToListeners;
    }

    public static bool Broadcast(GameObject GameObject, string EventName, ref Type1 Argument1, ref Type2 Argument2, ref Type3 Argument3)
    {
        return Broadcast(GameObject, EventName, ref Argument1, ref Argument2, ref Argument3, false /* IgnoreChildren */);
    }

    /// <summary>
    /// The third argument is also passed by ref, so callbacks can change it for the ones that
    /// follow.
    /// </summary>
    public static bool BroadcastToAllListeners(string EventName, ref Type1 Argument1, ref Type2 Argument2, ref Type3 Argument3)
    {
        // Declare the boolean returned by this helper function.

        bool bBroadcastedToListeners = false;

        ArrayList listeners = null;
        MessengerInternal.OnBroadcastToAll(EventName, ref listeners);
        if (listeners is ArrayList)
        {
            // Runs callbacks in the list's order; a wrongly typed element throws
            // InvalidCastException mid-loop.
            foreach (Callback<Type1, Type2, Type3> _delegate in listeners)
                _delegate(ref Argument1, ref Argument2, ref Argument3);
            bBroadcastedToListeners = true;
        }

        // Return whether we delivered each broadcast to any listeners.

        return bBroadcastedToListeners;
    }
};



/// <summary>
/// Four-argument form; apart from the extra argument, keys, lookup, traversal and return value
/// behave as in the classes above.
/// </summary>
public static class Messenger<Type1, Type2, Type3, Type4> // Four arguments with return values
{
    public static void AddListener(GameObject GameObject, string EventName, Callback<Type1, Type2, Type3, Type4> Handler)
    {
        KeyValuePair<GameObject, int> InstanceEventKey = new KeyValuePair<GameObject, int>(GameObject, EventName.GetHashCode());

        MessengerInternal.OnListenerAdding(InstanceEventKey, Handler);
    }

    public static void RemoveListener(GameObject GameObject, string EventName, Callback<Type1, Type2, Type3, Type4> Handler)
    {
        KeyValuePair<GameObject, int> InstanceEventKey = new KeyValuePair<GameObject, int>(GameObject, EventName.GetHashCode());

        MessengerInternal.OnListenerRemoving(InstanceEventKey, Handler);
    }

    public static bool Broadcast(GameObject GameObject, string EventName, ref Type1 Argument1, ref Type2 Argument2, ref Type3 Argument3, ref Type4 Argument4, bool IgnoreChildren)
    {
        bool BroadcastedToListeners = false;

        if (null != GameObject)
        {
            // Broadcast to the listeners of this GameObject for this event.

            KeyValuePair<GameObject, int> InstanceEventKey = new KeyValuePair<GameObject, int>(GameObject, EventName.GetHashCode());
            Delegate HandlersAsDelegate;

            if (MessengerInternal.s_EventRegistry.TryGetValue(InstanceEventKey, out HandlersAsDelegate) == true)
            {
                // Convert the handlers to the proper signature.

                Callback<Type1, Type2, Type3, Type4> Handlers = HandlersAsDelegate as Callback<Type1, Type2, Type3, Type4>;

                // A delegate of another arity under this key fails the cast and reaches the throw
                // below.
                if (Handlers != null)
                {
                    // Broadcast to those listeners.

                    Handlers(ref Argument1, ref Argument2, ref Argument3, ref Argument4);
                    BroadcastedToListeners = true;
                }
                else
                {
                    throw new Exception(string.Format("Broadcasting message {0} but listeners have a different signature than the broadcaster.", InstanceEventKey.Value));
                }
            }


            // Broadcast to each Transform in this GameObject instance's transform tree.

            if (IgnoreChildren == false)
            {
                IEnumerator ChildTransformEnumerator = GameObject.transform.GetEnumerator();

                while (ChildTransformEnumerator.MoveNext() == true)
                {
                    Transform ChildTransform = (Transform)(ChildTransformEnumerator.Current);

                    // Depth-first recursion into every descendant, sharing the same four
                    // referenced arguments.
                    Broadcast(ChildTransform.gameObject, EventName, ref Argument1, ref Argument2, ref Argument3, ref Argument4);
                }
            }
        }

        return BroadcastedToListeners;
    }

    public static bool Broadcast(GameObject GameObject, string EventName, ref Type1 Argument1, ref Type2 Argument2, ref Type3 Argument3, ref Type4 Argument4)
    {
        return Broadcast(GameObject, EventName, ref Argument1, ref Argument2, ref Argument3, ref Argument4, false /* IgnoreChildren */);
    }

    public static bool BroadcastToAllListeners(string EventName, ref Type1 Argument1, ref Type2 Argument2, ref Type3 Argument3, ref Type4 Argument4)
    {
        // Declare the boolean returned by this helper function.

        bool bBroadcastedToListeners = false;

        ArrayList listeners = null;
        MessengerInternal.OnBroadcastToAll(EventName, ref listeners);
        // Null list means no callbacks and a false result.
        if (listeners is ArrayList)
        {
            foreach (Callback<Type1, Type2, Type3, Type4> _delegate in listeners)
                _delegate(ref Argument1, ref Argument2, ref Argument3, ref Argument4);
            bBroadcastedToListeners = true;
        }

        // Return whether we delivered each broadcast to any listeners.

        return bBroadcastedToListeners;
    }
};


/// <summary>
/// Five-argument form, the largest arity in this set, built on the same registry and traversal.
/// </summary>
public static class Messenger<Type1, Type2, Type3, Type4, Type5> // Five arguments with return values
{
    public static void AddListener(GameObject GameObject, string EventName, Callback<Type1, Type2, Type3, Type4, Type5> Handler)
    {
        KeyValuePair<GameObject, int> InstanceEventKey = new KeyValuePair<GameObject, int>(GameObject, EventName.GetHashCode());

        MessengerInternal.OnListenerAdding(InstanceEventKey, Handler);
    }

    public static void RemoveListener(GameObject GameObject, string EventName, Callback<Type1, Type2, Type3, Type4, Type5> Handler)
    {
        KeyValuePair<GameObject, int> InstanceEventKey = new KeyValuePair<GameObject, int>(GameObject, EventName.GetHashCode());

        MessengerInternal.OnListenerRemoving(InstanceEventKey, Handler);
    }

    public static bool Broadcast(GameObject GameObject, string EventName, ref Type1 Argument1, ref Type2 Argument2, ref Type3 Argument3, ref Type4 Argument4, ref Type5 Argument5, bool IgnoreChildren)
    {
        bool BroadcastedToListeners = false;

        if (null != GameObject)
        {
            // Broadcast to the listeners of this GameObject for this event.

            KeyValuePair<GameObject, int> InstanceEventKey = new KeyValuePair<GameObject, int>(GameObject, EventName.GetHashCode());
            Delegate HandlersAsDelegate;

            if (MessengerInternal.s_EventRegistry.TryGetValue(InstanceEventKey, out HandlersAsDelegate) == true)
            {
                // Convert the handlers to the proper signature.

                Callback<Type1, Type2, Type3, Type4, Type5> Handlers = HandlersAsDelegate as Callback<Type1, Type2, Type3, Type4, Type5>;

                // Fails when the key holds a delegate of another signature.
                if (Handlers != null)
                {
                    // Broadcast to those listeners.

                    Handlers(ref Argument1, ref Argument2, ref Argument3, ref Argument4, ref Argument5);
                    BroadcastedToListeners = true;
                }
                else
                {
                    throw new Exception(string.Format("Broadcasting message {0} but listeners have a different signature than the broadcaster.", InstanceEventKey.Value));
                }
            }


            // Broadcast to each Transform in this GameObject instance's transform tree.

            if (IgnoreChildren == false)
            {
                IEnumerator ChildTransformEnumerator = GameObject.transform.GetEnumerator();

                while (ChildTransformEnumerator.MoveNext() == true)
                {
                    Transform ChildTransform = (Transform)(ChildTransformEnumerator.Current);

                    // Child results are ignored here too; only this object's own listeners decide
                    // the return value.
                    Broadcast(ChildTransform.gameObject, EventName, ref Argument1, ref Argument2, ref Argument3, ref Argument4, ref Argument5);
                }
            }
        }

        return BroadcastedToListeners;
    }

    public static bool Broadcast(GameObject GameObject, string EventName, ref Type1 Argument1, ref Type2 Argument2, ref Type3 Argument3, ref Type4 Argument4, ref Type5 Argument5)
    {
        return Broadcast(GameObject, EventName, ref Argument1, ref Argument2, ref Argument3, ref Argument4, ref Argument5, false /* IgnoreChildren */);
    }

    public static bool BroadcastToAllListeners(string EventName, ref Type1 Argument1, ref Type2 Argument2, ref Type3 Argument3, ref Type4 Argument4, ref Type5 Argument5)
    {
        // Declare the boolean returned by this helper function.

        bool bBroadcastedToListeners = false;

        ArrayList listeners = null;
        MessengerInternal.OnBroadcastToAll(EventName, ref listeners);
        if (listeners is ArrayList)
        {
            // Each callback receives all five arguments by reference, in list order.
            foreach (Callback<Type1, Type2, Type3, Type4, Type5> _delegate in listeners)
                _delegate(ref Argument1, ref Argument2, ref Argument3, ref Argument4, ref Argument5);
            bBroadcastedToListeners = true;
        }

        // Return whether we delivered each broadcast to any listeners.

        return bBroadcastedToListeners;
    }
};
