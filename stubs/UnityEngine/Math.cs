// Stand-in of Unity's value types and math: Vector2, Vector3, Quaternion, Color, Rect, LayerMask,
// Ray, RaycastHit, Mathf and Random (seeded, so runs are repeatable).
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float X, float Y)
		{
			x = X;
			y = Y;
		}

		public static implicit operator Vector3(Vector2 V)
		{
			return new Vector3(V.x, V.y, 0.0f);
		}

		public static implicit operator Vector2(Vector3 V)
		{
			return new Vector2(V.x, V.y);
		}

		public override string ToString()
		{
			return string.Format("({0:F1}, {1:F1})", x, y);
		}
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float X, float Y, float Z)
		{
			x = X;
			y = Y;
			z = Z;
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return (float)Math.Sqrt(sqrMagnitude); } }

		public Vector3 normalized
		{
			get
			{
				float Length = magnitude;
				return Length > 1E-05f ? this / Length : zero;
			}
		}

		public void Normalize()
		{
			this = normalized;
		}

		public static Vector3 operator +(Vector3 A, Vector3 B) { return new Vector3(A.x + B.x, A.y + B.y, A.z + B.z); }
		public static Vector3 operator -(Vector3 A, Vector3 B) { return new Vector3(A.x - B.x, A.y - B.y, A.z - B.z); }
		public static Vector3 operator -(Vector3 A) { return new Vector3(-A.x, -A.y, -A.z); }
		public static Vector3 operator *(Vector3 A, float D) { return new Vector3(A.x * D, A.y * D, A.z * D); }
		public static Vector3 operator *(float D, Vector3 A) { return A * D; }
		public static Vector3 operator /(Vector3 A, float D) { return new Vector3(A.x / D, A.y / D, A.z / D); }
		public static bool operator ==(Vector3 A, Vector3 B) { return (A - B).sqrMagnitude < 9.99999944E-11f; }
		public static bool operator !=(Vector3 A, Vector3 B) { return !(A == B); }

		public override bool Equals(object Other)
		{
			return Other is Vector3 && this == (Vector3)Other;
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2);
		}

		public static Vector3 Scale(Vector3 A, Vector3 B)
		{
			return new Vector3(A.x * B.x, A.y * B.y, A.z * B.z);
		}

		public static float Dot(Vector3 A, Vector3 B)
		{
			return A.x * B.x + A.y * B.y + A.z * B.z;
		}

		public static float Distance(Vector3 A, Vector3 B)
		{
			return (A - B).magnitude;
		}

		public static float Angle(Vector3 From, Vector3 To)
		{
			float Cosine = Mathf.Clamp(Dot(From.normalized, To.normalized), -1.0f, 1.0f);
			return (float)(Math.Acos(Cosine) * 180.0 / Math.PI);
		}

		public override string ToString()
		{
			return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float X, float Y, float Z, float W)
		{
			x = X;
			y = Y;
			z = Z;
			w = W;
		}

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		public static Quaternion AngleAxis(float Angle, Vector3 Axis)
		{
			Vector3 Normal = Axis.normalized;
			double Half = Angle * Math.PI / 360.0;
			float Sine = (float)Math.Sin(Half);
			return new Quaternion(Normal.x * Sine, Normal.y * Sine, Normal.z * Sine, (float)Math.Cos(Half));
		}

		public static Quaternion Inverse(Quaternion Q)
		{
			return new Quaternion(-Q.x, -Q.y, -Q.z, Q.w);
		}

		public static Quaternion operator *(Quaternion A, Quaternion B)
		{
			return new Quaternion(
				A.w * B.x + A.x * B.w + A.y * B.z - A.z * B.y,
				A.w * B.y + A.y * B.w + A.z * B.x - A.x * B.z,
				A.w * B.z + A.z * B.w + A.x * B.y - A.y * B.x,
				A.w * B.w - A.x * B.x - A.y * B.y - A.z * B.z);
		}

		public static Vector3 operator *(Quaternion Q, Vector3 V)
		{
			Quaternion Result = Q * new Quaternion(V.x, V.y, V.z, 0) * Inverse(Q);
			return new Vector3(Result.x, Result.y, Result.z);
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float R, float G, float B, float A)
		{
			r = R;
			g = G;
			b = B;
			a = A;
		}

		public Color(float R, float G, float B) : this(R, G, B, 1.0f)
		{
		}

		public static Color black { get { return new Color(0, 0, 0, 1); } }
		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public static Color green { get { return new Color(0, 1, 0, 1); } }
		public static Color magenta { get { return new Color(1, 0, 1, 1); } }

		public override string ToString()
		{
			return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
		}
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float X, float Y, float Width, float Height)
		{
			x = X;
			y = Y;
			width = Width;
			height = Height;
		}

		public float xMin { get { return x; } set { width += x - value; x = value; } }
		public float yMin { get { return y; } set { height += y - value; y = value; } }
		public float xMax { get { return x + width; } set { width = value - x; } }
		public float yMax { get { return y + height; } set { height = value - y; } }

		public bool Contains(Vector3 Point)
		{
			return Point.x >= xMin && Point.x < xMax && Point.y >= yMin && Point.y < yMax;
		}
	}

	public struct LayerMask
	{
		private int m_Mask;

		public int value
		{
			get { return m_Mask; }
			set { m_Mask = value; }
		}

		public static implicit operator int(LayerMask Mask)
		{
			return Mask.m_Mask;
		}

		public static implicit operator LayerMask(int Mask)
		{
			LayerMask Result = new LayerMask();
			Result.m_Mask = Mask;
			return Result;
		}
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 Origin, Vector3 Direction)
		{
			origin = Origin;
			direction = Direction.normalized;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
	}

	public static class Mathf
	{
		public static float Max(float A, float B) { return A > B ? A : B; }
		public static int Max(int A, int B) { return A > B ? A : B; }
		public static float Min(float A, float B) { return A < B ? A : B; }
		public static int Min(int A, int B) { return A < B ? A : B; }
		public static float Abs(float F) { return Math.Abs(F); }
		public static float Sin(float F) { return (float)Math.Sin(F); }
		public static float Cos(float F) { return (float)Math.Cos(F); }
		public static float Sqrt(float F) { return (float)Math.Sqrt(F); }
		public static int RoundToInt(float F) { return (int)Math.Round(F, MidpointRounding.ToEven); }

		public static float Clamp(float Value, float Min, float Max)
		{
			return Value < Min ? Min : (Value > Max ? Max : Value);
		}

		public static int Clamp(int Value, int Min, int Max)
		{
			return Value < Min ? Min : (Value > Max ? Max : Value);
		}
	}

	public static class Random
	{
		/// <summary>
		/// The fixed seed makes every run draw the same sequence, unlike Unity, whose generator is
		/// seeded differently at each start.
		/// </summary>
		private static System.Random s_Random = new System.Random(20131);

		/// <summary>
		/// NextDouble never yields 1, so this value lies in [0, 1), while Unity's Random.value can
		/// also return 1.
		/// </summary>
		public static float value
		{
			get { return (float)s_Random.NextDouble(); }
		}

		/// <summary>
		/// Because it is built on value, the float Range never returns Max, unlike Unity, whose
		/// float Range includes both ends.
		/// </summary>
		public static float Range(float Min, float Max)
		{
			return Min + (Max - Min) * value;
		}

		public static int Range(int Min, int Max)
		{
			return Max > Min ? s_Random.Next(Min, Max) : Min;
		}

		public static Quaternion rotation
		{
			get { return Quaternion.AngleAxis(Range(0.0f, 360.0f), new Vector3(Range(-1.0f, 1.0f), Range(-1.0f, 1.0f), Range(-1.0f, 1.0f))); }
		}
	}
}
