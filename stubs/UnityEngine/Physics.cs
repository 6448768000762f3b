// Stand-in of Unity's physics, navigation and camera for a top-down game: sphere and box colliders
// (boxes axis-aligned), Physics.OverlapSphere and Physics.Raycast by layer mask, a NavMeshAgent
// that moves straight to its destination at its speed inside the level's walkable rectangle
// (Engine.WalkableArea) and finds that rectangle's closest edge, and an orthographic camera that
// looks along its forward axis (a level's camera is turned to look straight down the y axis) at a
// view orthographicSize high and as wide as the screen's aspect.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool isTrigger;
		public Vector3 center = Vector3.zero;

		// The world bounds, worked out once for the checks of a frame or a query.
		[NonSerialized] internal Vector3 m_WorldCenter;
		[NonSerialized] internal Vector3 m_Min;
		[NonSerialized] internal Vector3 m_Max;

		internal virtual void CacheBounds()
		{
			m_WorldCenter = transform.TransformPoint(center);
		}

		internal virtual float DistanceTo(Vector3 Point)
		{
			return 0.0f;
		}

		internal virtual bool Overlaps(Collider Other)
		{
			return false;
		}

		internal virtual bool Raycast(Ray TheRay, out float Distance)
		{
			Distance = 0.0f;
			return false;
		}
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		[NonSerialized] private float m_WorldRadius;

		internal override void CacheBounds()
		{
			base.CacheBounds();
			Vector3 Scale = transform.lossyScale;
			m_WorldRadius = radius * Mathf.Max(Mathf.Abs(Scale.x), Mathf.Max(Mathf.Abs(Scale.y), Mathf.Abs(Scale.z)));
		}

		internal override float DistanceTo(Vector3 Point)
		{
			return Mathf.Max(Vector3.Distance(Point, m_WorldCenter) - m_WorldRadius, 0.0f);
		}

		internal override bool Overlaps(Collider Other)
		{
			return Other.DistanceTo(m_WorldCenter) <= m_WorldRadius;
		}

		internal override bool Raycast(Ray TheRay, out float Distance)
		{
			Vector3 ToCenter = m_WorldCenter - TheRay.origin;
			float Along = Vector3.Dot(ToCenter, TheRay.direction);
			float Squared = m_WorldRadius * m_WorldRadius - (ToCenter.sqrMagnitude - Along * Along);
			Distance = Along - Mathf.Sqrt(Mathf.Max(Squared, 0.0f));
			return Squared >= 0.0f && Along >= 0.0f;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;

		internal override void CacheBounds()
		{
			base.CacheBounds();
			Vector3 Scale = transform.lossyScale;
			Vector3 Half = new Vector3(Mathf.Abs(size.x * Scale.x), Mathf.Abs(size.y * Scale.y), Mathf.Abs(size.z * Scale.z)) * 0.5f;
			m_Min = m_WorldCenter - Half;
			m_Max = m_WorldCenter + Half;
		}

		internal override float DistanceTo(Vector3 Point)
		{
			Vector3 Closest = new Vector3(Mathf.Clamp(Point.x, m_Min.x, m_Max.x), Mathf.Clamp(Point.y, m_Min.y, m_Max.y), Mathf.Clamp(Point.z, m_Min.z, m_Max.z));
			return Vector3.Distance(Point, Closest);
		}

		internal override bool Overlaps(Collider Other)
		{
			if (Other is SphereCollider)
			{
				return Other.Overlaps(this);
			}
			return m_Min.x <= Other.m_Max.x && m_Max.x >= Other.m_Min.x && m_Min.y <= Other.m_Max.y && m_Max.y >= Other.m_Min.y && m_Min.z <= Other.m_Max.z && m_Max.z >= Other.m_Min.z;
		}

		internal override bool Raycast(Ray TheRay, out float Distance)
		{
			float Near = 0.0f;
			float Far = float.PositiveInfinity;
			float[] Origin = { TheRay.origin.x, TheRay.origin.y, TheRay.origin.z };
			float[] Direction = { TheRay.direction.x, TheRay.direction.y, TheRay.direction.z };
			float[] Low = { m_Min.x, m_Min.y, m_Min.z };
			float[] High = { m_Max.x, m_Max.y, m_Max.z };
			for (int Axis = 0; Axis < 3; ++Axis)
			{
				if (Mathf.Abs(Direction[Axis]) < 1E-06f)
				{
					if (Origin[Axis] < Low[Axis] || Origin[Axis] > High[Axis])
					{
						Distance = 0.0f;
						return false;
					}
					continue;
				}
				float T1 = (Low[Axis] - Origin[Axis]) / Direction[Axis];
				float T2 = (High[Axis] - Origin[Axis]) / Direction[Axis];
				Near = Mathf.Max(Near, Mathf.Min(T1, T2));
				Far = Mathf.Min(Far, Mathf.Max(T1, T2));
			}
			Distance = Near;
			return Near <= Far;
		}
	}

	public static class Physics
	{
		private static bool InMask(Collider Target, int LayerMask)
		{
			return 0 != (LayerMask & (1 << Target.gameObject.layer));
		}

		public static Collider[] OverlapSphere(Vector3 Position, float Radius, int LayerMask)
		{
			List<Collider> Found = new List<Collider>();
			foreach (Collider Looper in Engine.LiveComponents<Collider>())
			{
				Looper.CacheBounds();
				if (InMask(Looper, LayerMask) && Looper.DistanceTo(Position) <= Radius)
				{
					Found.Add(Looper);
				}
			}
			return Found.ToArray();
		}

		public static bool Raycast(Ray TheRay, out RaycastHit HitInfo, float Distance, int LayerMask)
		{
			HitInfo = new RaycastHit();
			HitInfo.distance = float.PositiveInfinity;
			foreach (Collider Looper in Engine.LiveComponents<Collider>())
			{
				float HitDistance;
				Looper.CacheBounds();
				if (InMask(Looper, LayerMask) && Looper.Raycast(TheRay, out HitDistance) && HitDistance <= Distance && HitDistance < HitInfo.distance)
				{
					HitInfo.distance = HitDistance;
					HitInfo.collider = Looper;
					HitInfo.point = TheRay.origin + TheRay.direction * HitDistance;
				}
			}
			return null != (object)HitInfo.collider;
		}
	}

	public enum ObstacleAvoidanceType
	{
		NoObstacleAvoidance,
		LowQualityObstacleAvoidance,
		MedQualityObstacleAvoidance,
		GoodQualityObstacleAvoidance,
		HighQualityObstacleAvoidance,
	}

	public struct NavMeshHit
	{
		public Vector3 position;
		public Vector3 normal;
		public float distance;
		public bool hit;
	}

	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public float angularSpeed = 120.0f;
		public float stoppingDistance = 0.0f;
		public ObstacleAvoidanceType obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
		[NonSerialized] private Vector3 m_Destination;
		[NonSerialized] private bool m_HasPath;
		[NonSerialized] private bool m_IsStopped;

		public bool hasPath
		{
			get { return m_HasPath; }
		}

		/// <summary>
		/// Always false, since no path is worked out over several frames here; in Unity it stays
		/// true while a requested path is still being computed.
		/// </summary>
		public bool pathPending
		{
			get { return false; }
		}

		public Vector3 destination
		{
			get { return m_HasPath ? m_Destination : transform.position; }
			set { SetDestination(value); }
		}

		/// <summary>
		/// Always succeeds and returns true, snapping the target into the walkable rectangle at
		/// once, unlike Unity, which returns false when the destination cannot be requested.
		/// </summary>
		public bool SetDestination(Vector3 Target)
		{
			m_Destination = ClampToArea(Target);
			m_HasPath = true;
			return true;
		}

		public void ResetPath()
		{
			m_HasPath = false;
		}

		/// <summary>
		/// StopUpdates is ignored here; in Unity, true also stops the agent from updating the
		/// transform's position and rotation.
		/// </summary>
		public void Stop(bool StopUpdates)
		{
			m_IsStopped = true;
		}

		public void Resume()
		{
			m_IsStopped = false;
		}

		public bool FindClosestEdge(out NavMeshHit Hit)
		{
			Hit = new NavMeshHit();
			Rect Area = Engine.WalkableArea;
			if (Area.width <= 0.0f || Area.height <= 0.0f)
			{
				return false;
			}
			Vector3 Position = ClampToArea(transform.position);
			float[] Distances = { Position.x - Area.xMin, Area.xMax - Position.x, Position.z - Area.yMin, Area.yMax - Position.z };
			Vector3[] Normals = { new Vector3(1, 0, 0), new Vector3(-1, 0, 0), new Vector3(0, 0, 1), new Vector3(0, 0, -1) };
			int Closest = 0;
			for (int Edge = 1; Edge < 4; ++Edge)
			{
				if (Distances[Edge] < Distances[Closest])
				{
					Closest = Edge;
				}
			}
			Hit.distance = Distances[Closest];
			Hit.normal = Normals[Closest];
			Hit.position = Position - Normals[Closest] * Distances[Closest];
			Hit.hit = true;
			return true;
		}

		private static Vector3 ClampToArea(Vector3 Point)
		{
			Rect Area = Engine.WalkableArea;
			if (Area.width <= 0.0f || Area.height <= 0.0f)
			{
				return Point;
			}
			return new Vector3(Mathf.Clamp(Point.x, Area.xMin, Area.xMax), Point.y, Mathf.Clamp(Point.z, Area.yMin, Area.yMax));
		}

		/// <summary>
		/// The agent moves at full speed from the first frame and is never turned, so angularSpeed
		/// and obstacleAvoidanceType have no effect, unlike Unity, which accelerates, turns the
		/// agent at angularSpeed and steers it around other agents.
		/// </summary>
		internal override void EngineUpdate()
		{
			if (!m_HasPath || m_IsStopped || !enabled)
			{
				return;
			}
			Vector3 Position = transform.position;
			Vector3 ToDestination = new Vector3(m_Destination.x - Position.x, 0.0f, m_Destination.z - Position.z);
			float Step = speed * Time.deltaTime;
			float Remaining = ToDestination.magnitude;
			if (Remaining <= Mathf.Max(stoppingDistance, Step))
			{
				transform.position = Remaining <= Step ? new Vector3(m_Destination.x, Position.y, m_Destination.z) : Position;
				m_HasPath = false;
			}
			else
			{
				transform.position = Position + ToDestination / Remaining * Step;
			}
		}
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 10.0f;
		/// <summary>
		/// Defaults to orthographic, and every projection below is orthographic whatever this flag
		/// says, unlike Unity, whose new cameras are perspective and whose projections follow the
		/// flag.
		/// </summary>
		public bool orthographic = true;
		public int cullingMask = -1;
		public float farClipPlane = 1000.0f;

		public static Camera main
		{
			get
			{
				foreach (Camera Looper in Engine.LiveComponents<Camera>())
				{
					if ("MainCamera" == Looper.gameObject.tag)
					{
						return Looper;
					}
				}
				return null;
			}
		}

		public static Camera[] allCameras
		{
			get { return Engine.LiveComponents<Camera>().ToArray(); }
		}

		private float ViewHeight
		{
			get { return orthographicSize * 2.0f; }
		}

		private float ViewWidth
		{
			get { return ViewHeight * Screen.width / Screen.height; }
		}

		public Vector3 WorldToViewportPoint(Vector3 Position)
		{
			Quaternion Rotation = transform.rotation;
			Vector3 Offset = Position - transform.position;
			return new Vector3(Vector3.Dot(Offset, Rotation * new Vector3(1, 0, 0)) / ViewWidth + 0.5f,
				Vector3.Dot(Offset, Rotation * Vector3.up) / ViewHeight + 0.5f, Vector3.Dot(Offset, Rotation * Vector3.forward));
		}

		public Vector3 ViewportToWorldPoint(Vector3 Position)
		{
			Quaternion Rotation = transform.rotation;
			return transform.position + Rotation * new Vector3((Position.x - 0.5f) * ViewWidth, (Position.y - 0.5f) * ViewHeight, Position.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 Position)
		{
			return ViewportToWorldPoint(new Vector3(Position.x / Screen.width, Position.y / Screen.height, Position.z));
		}

		public Ray ScreenPointToRay(Vector3 Position)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(Position.x, Position.y, 0.0f)), transform.rotation * Vector3.forward);
		}

		internal bool Sees(Vector3 Position)
		{
			Vector3 Viewport = WorldToViewportPoint(Position);
			return Viewport.x >= 0.0f && Viewport.x <= 1.0f && Viewport.y >= 0.0f && Viewport.y <= 1.0f && Viewport.z >= 0.0f && Viewport.z <= farClipPlane;
		}
	}
}
