// Stand-in of Unity's GameObject (Unity 3 semantics): its own active flag, SetActiveRecursively,
// layer, tag, components (AddComponent runs Awake and OnEnable at once on an active object, as
// Unity does; RequireComponent adds the required components first) and SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> m_Components = new List<Component>();
		[NonSerialized] internal bool m_Active = true;
		[NonSerialized] internal bool m_IsAsset;
		[NonSerialized] internal bool m_DontDestroyOnLoad;
		[NonSerialized] private Transform m_Transform;

		public int layer;
		public string tag = "Untagged";

		public GameObject(string Name) : this(Name, true)
		{
		}

		internal GameObject(string Name, bool Register)
		{
			name = Name;
			m_IsAsset = Engine.s_BuildingAsset;
			m_Transform = new Transform();
			Attach(m_Transform);
			if (Register)
			{
				Engine.Register(this);
			}
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool active
		{
			get { return m_Active; }
			set
			{
				if (m_Active != value)
				{
					m_Active = value;
					if (value)
					{
						Engine.Activate(this);
					}
					else
					{
						Engine.Deactivate(this);
					}
				}
			}
		}

		public void SetActiveRecursively(bool State)
		{
			active = State;
			foreach (Transform Child in transform.Children())
			{
				Child.gameObject.SetActiveRecursively(State);
			}
		}

		internal void Attach(Component NewComponent)
		{
			NewComponent.m_GameObject = this;
			m_Components.Add(NewComponent);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type ComponentType)
		{
			foreach (RequireComponent Requirement in ComponentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type Required in new Type[] { Requirement.m_Type0, Requirement.m_Type1 })
				{
					if (null != Required && null == GetComponent(Required))
					{
						AddComponent(Required);
					}
				}
			}
			Component NewComponent = (Component)Activator.CreateInstance(ComponentType, true);
			Attach(NewComponent);
			Engine.ComponentAdded(NewComponent, true);
			return NewComponent;
		}

		public T GetComponent<T>() where T : class
		{
			return GetComponent(typeof(T)) as T;
		}

		public Component GetComponent(Type ComponentType)
		{
			foreach (Component Looper in m_Components)
			{
				if (ComponentType.IsInstanceOfType(Looper) && !Looper.m_IsDestroyed)
				{
					return Looper;
				}
			}
			return null;
		}

		public T[] GetComponents<T>() where T : class
		{
			List<T> Found = new List<T>();
			foreach (Component Looper in m_Components)
			{
				if (Looper is T && !Looper.m_IsDestroyed)
				{
					Found.Add(Looper as T);
				}
			}
			return Found.ToArray();
		}

		public T GetComponentInChildren<T>() where T : class
		{
			T[] Found = GetComponentsInChildren<T>();
			return Found.Length > 0 ? Found[0] : null;
		}

		/// <summary>
		/// Children on inactive game objects are searched here as well, unlike Unity, whose
		/// GetComponentsInChildren and GetComponentInChildren skip inactive game objects unless
		/// asked to include them.
		/// </summary>
		public T[] GetComponentsInChildren<T>() where T : class
		{
			List<T> Found = new List<T>(GetComponents<T>());
			foreach (Transform Child in transform.Children())
			{
				Found.AddRange(Child.gameObject.GetComponentsInChildren<T>());
			}
			return Found.ToArray();
		}

		public void SendMessage(string MethodName, object Value, SendMessageOptions Options)
		{
			bool Received = false;
			foreach (Component Looper in m_Components.ToArray())
			{
				if (Looper is MonoBehaviour && Engine.Call(Looper, MethodName, Value))
				{
					Received = true;
				}
			}
			if (!Received && SendMessageOptions.RequireReceiver == Options)
			{
				Debug.LogError("SendMessage " + MethodName + " has no receiver!");
			}
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver,
	}
}
