// Stand-in of Unity's UnityEngine.Object: instance ids, names, Unity's null rule (a destroyed object
// compares equal to null), Instantiate, Destroy at the end of the frame, DestroyImmediate and
// DontDestroyOnLoad.
using System;

namespace UnityEngine
{
	public class Object
	{
		private static int s_NextInstanceID = 0;

		/// <summary>
		/// Ids count up from one for every object, assets and runtime copies alike, unlike Unity,
		/// which gives objects made at runtime negative ids.
		/// </summary>
		[NonSerialized] private int m_InstanceID = ++s_NextInstanceID;
		[NonSerialized] internal bool m_IsDestroyed;
		[NonSerialized] private string m_Name = string.Empty;

		public virtual string name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		public int GetInstanceID()
		{
			return m_InstanceID;
		}

		internal static bool IsNull(Object O)
		{
			return ReferenceEquals(O, null) || O.m_IsDestroyed;
		}

		public static bool operator ==(Object A, Object B)
		{
			bool ANull = IsNull(A);
			bool BNull = IsNull(B);
			if (ANull || BNull)
			{
				return ANull && BNull;
			}
			return ReferenceEquals(A, B);
		}

		public static bool operator !=(Object A, Object B)
		{
			return !(A == B);
		}

		public static implicit operator bool(Object O)
		{
			return !IsNull(O);
		}

		public override bool Equals(object Other)
		{
			if (ReferenceEquals(Other, null))
			{
				return IsNull(this);
			}
			Object OtherObject = Other as Object;
			return null != (object)OtherObject && this == OtherObject;
		}

		public override int GetHashCode()
		{
			return m_InstanceID;
		}

		/// <summary>
		/// Gives the short type name, such as "Player (GameObject)", where Unity writes the full
		/// name, "Player (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		public static Object Instantiate(Object Original)
		{
			return Engine.Clone(Original, null, null);
		}

		public static Object Instantiate(Object Original, Vector3 Position, Quaternion Rotation)
		{
			return Engine.Clone(Original, Position, Rotation);
		}

		public static void Destroy(Object Target)
		{
			Engine.QueueDestroy(Target);
		}

		public static void DestroyImmediate(Object Target)
		{
			Engine.DestroyNow(Target);
		}

		public static void DontDestroyOnLoad(Object Target)
		{
			GameObject TargetGameObject = Target as GameObject;
			if (null == (object)TargetGameObject && Target is Component)
			{
				TargetGameObject = ((Component)Target).gameObject;
			}
			if (null != (object)TargetGameObject)
			{
				TargetGameObject.transform.root.gameObject.m_DontDestroyOnLoad = true;
			}
		}

		internal Object MemberwiseCopy()
		{
			Object Copy = (Object)MemberwiseClone();
			Copy.m_InstanceID = ++s_NextInstanceID;
			return Copy;
		}
	}
}
