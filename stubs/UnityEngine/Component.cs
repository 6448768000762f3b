// Stand-in of Unity's Component, Behaviour and Transform: a component belongs to one GameObject;
// Transform keeps a local position, rotation and scale under its parent and enumerates its
// children.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject m_GameObject;

		public GameObject gameObject
		{
			get { return m_GameObject; }
		}

		public Transform transform
		{
			get { return m_GameObject.transform; }
		}

		public override string name
		{
			get { return null != (object)m_GameObject ? m_GameObject.name : string.Empty; }
			set { m_GameObject.name = value; }
		}

		public Animation animation
		{
			get { return GetComponent<Animation>(); }
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public T GetComponent<T>() where T : class
		{
			return m_GameObject.GetComponent<T>();
		}

		public Component GetComponent(Type ComponentType)
		{
			return m_GameObject.GetComponent(ComponentType);
		}

		public T GetComponentInChildren<T>() where T : class
		{
			return m_GameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>() where T : class
		{
			return m_GameObject.GetComponentsInChildren<T>();
		}

		public void SendMessage(string MethodName, object Value, SendMessageOptions Options)
		{
			m_GameObject.SendMessage(MethodName, Value, Options);
		}

		// Advanced once a frame by the engine while its GameObject is active.
		internal virtual void EngineUpdate()
		{
		}
	}

	public class Behaviour : Component
	{
		[NonSerialized] internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled != value)
				{
					m_Enabled = value;
					Engine.EnabledChanged(this);
				}
			}
		}
	}

	public sealed class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Vector3 m_LocalPosition = Vector3.zero;
		[NonSerialized] internal Quaternion m_LocalRotation = Quaternion.identity;
		[NonSerialized] internal Vector3 m_LocalScale = Vector3.one;
		[NonSerialized] private Transform m_Parent;
		[NonSerialized] private List<Transform> m_Children = new List<Transform>();

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		internal Vector3 lossyScale
		{
			get
			{
				Vector3 ParentScale = null != (object)m_Parent ? m_Parent.lossyScale : Vector3.one;
				return Vector3.Scale(ParentScale, m_LocalScale);
			}
		}

		public Vector3 position
		{
			get { return null != (object)m_Parent ? m_Parent.TransformPoint(m_LocalPosition) : m_LocalPosition; }
			set { m_LocalPosition = null != (object)m_Parent ? m_Parent.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return null != (object)m_Parent ? m_Parent.rotation * m_LocalRotation : m_LocalRotation; }
			set { m_LocalRotation = null != (object)m_Parent ? Quaternion.Inverse(m_Parent.rotation) * value : value; }
		}

		public Transform parent
		{
			get { return m_Parent; }
			// Keeps the world position and rotation but leaves localScale as it was, so the world
			// scale follows the new parent's scale; Unity also adjusts localScale to keep the
			// world scale.
			set
			{
				Vector3 WorldPosition = position;
				Quaternion WorldRotation = rotation;
				if (null != (object)m_Parent)
				{
					m_Parent.m_Children.Remove(this);
				}
				m_Parent = value;
				if (null != (object)m_Parent)
				{
					m_Parent.m_Children.Add(this);
				}
				position = WorldPosition;
				rotation = WorldRotation;
			}
		}

		public Transform root
		{
			get { return null != (object)m_Parent ? m_Parent.root : this; }
		}

		public int GetChildCount()
		{
			return m_Children.Count;
		}

		public Transform GetChild(int Index)
		{
			return m_Children[Index];
		}

		public Transform FindChild(string ChildName)
		{
			// Matches only a direct child's exact name, so a path such as "Arm/Hand" finds nothing
			// here; Unity's Find follows such paths down the hierarchy.
			foreach (Transform Child in m_Children)
			{
				if (Child.name == ChildName)
				{
					return Child;
				}
			}
			return null;
		}

		internal Vector3 TransformPoint(Vector3 LocalPoint)
		{
			return position + rotation * Vector3.Scale(lossyScale, LocalPoint);
		}

		internal Vector3 InverseTransformPoint(Vector3 WorldPoint)
		{
			Vector3 Scale = lossyScale;
			Vector3 Local = Quaternion.Inverse(rotation) * (WorldPoint - position);
			return new Vector3(Local.x / Scale.x, Local.y / Scale.y, Local.z / Scale.z);
		}

		public void Rotate(Vector3 Axis, float Angle)
		{
			m_LocalRotation = m_LocalRotation * Quaternion.AngleAxis(Angle, Axis);
		}

		internal List<Transform> Children()
		{
			return new List<Transform>(m_Children);
		}

		public IEnumerator GetEnumerator()
		{
			return Children().GetEnumerator();
		}
	}
}
