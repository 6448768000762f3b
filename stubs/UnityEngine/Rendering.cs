// Stand-in of Unity's rendering, particles, animation and audio as plain state: renderers with
// materials and visibility, line and trail renderers, particle emitters whose particles live for
// their energy, animation clips that advance with time and fire their events, and audio sources
// that play for their clip's length. Textures, text assets and clips are blank placeholders that
// the host makes with their sizes, texts and lengths.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;
	}

	public class Renderer : Behaviour
	{
		[NonSerialized] private Material m_Material;
		private Material[] m_Materials = new Material[0];

		public Material material
		{
			get
			{
				if (null == (object)m_Material)
				{
					m_Material = m_Materials.Length > 0 && null != (object)m_Materials[0] ? (Material)m_Materials[0].MemberwiseCopy() : new Material();
				}
				return m_Material;
			}
			// Sets only what this getter returns; in Unity the setter also replaces the first
			// entry of materials.
			set { m_Material = value; }
		}

		public Material[] materials
		{
			// Returns the same Material objects in a new array, unlike Unity, which returns
			// instanced copies of every material.
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = (Material[])value.Clone(); }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		[NonSerialized] internal List<Vector3> m_Positions = new List<Vector3>();
		[NonSerialized] internal Color m_StartColor = Color.white;
		[NonSerialized] internal Color m_EndColor = Color.white;
		[NonSerialized] internal float m_StartWidth = 1.0f;

		public void SetWidth(float Start, float End)
		{
			// End is ignored in this stub; Unity tapers the line from the start width to the end
			// width.
			m_StartWidth = Start;
		}

		public void SetColors(Color Start, Color End)
		{
			m_StartColor = Start;
			m_EndColor = End;
		}

		public void SetVertexCount(int Count)
		{
			while (m_Positions.Count < Count)
			{
				m_Positions.Add(Vector3.zero);
			}
			m_Positions.RemoveRange(Count, m_Positions.Count - Count);
		}

		public void SetPosition(int Index, Vector3 Position)
		{
			m_Positions[Index] = Position;
		}
	}

	public class TrailRenderer : Renderer
	{
		public float time = 1.0f;
	}

	public class ParticleRenderer : Renderer
	{
	}

	public class ParticleAnimator : Component
	{
		/// <summary>
		/// Only stored in this stub; in Unity the GameObject is destroyed once the emitter has
		/// emitted and no particles remain.
		/// </summary>
		public bool autodestruct;
	}

	public class ParticleEmitter : Component
	{
		public bool emit;
		public float minEnergy = 1.0f;
		public float maxEnergy = 1.0f;
		public float minEmission = 10.0f;
		public float maxEmission = 10.0f;
		[NonSerialized] private List<float> m_Particles = new List<float>();
		[NonSerialized] private float m_EmitDebt;

		public int particleCount
		{
			get { return m_Particles.Count; }
		}

		public void Emit()
		{
			int Count = Mathf.RoundToInt(Random.Range(minEmission, maxEmission));
			for (int Index = 0; Index < Count; ++Index)
			{
				m_Particles.Add(Random.Range(minEnergy, maxEnergy));
			}
		}

		public void ClearParticles()
		{
			m_Particles.Clear();
		}

		internal override void EngineUpdate()
		{
			for (int Index = m_Particles.Count - 1; Index >= 0; --Index)
			{
				m_Particles[Index] -= Time.deltaTime;
				if (m_Particles[Index] <= 0.0f)
				{
					m_Particles.RemoveAt(Index);
				}
			}
			if (emit)
			{
				for (m_EmitDebt += Random.Range(minEmission, maxEmission) * Time.deltaTime; m_EmitDebt >= 1.0f; m_EmitDebt -= 1.0f)
				{
					m_Particles.Add(Random.Range(minEnergy, maxEnergy));
				}
			}
		}
	}

	public class Texture : Object
	{
		[NonSerialized] internal int m_Width;
		[NonSerialized] internal int m_Height;

		public int width
		{
			get { return m_Width; }
		}

		public int height
		{
			get { return m_Height; }
		}
	}

	public class Texture2D : Texture
	{
		public Texture2D(int Width, int Height)
		{
			m_Width = Width;
			m_Height = Height;
		}
	}

	public class TextAsset : Object
	{
		[NonSerialized] private string m_Text;

		public TextAsset(string Text)
		{
			m_Text = Text;
		}

		public string text
		{
			get { return m_Text; }
		}
	}

	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8,
	}

	public sealed class AnimationEvent
	{
		public float time;
		public string functionName;
		public Object objectReferenceParameter;
	}

	public sealed class AnimationClip : Object
	{
		[NonSerialized] internal float m_Length;
		[NonSerialized] internal List<AnimationEvent> m_Events = new List<AnimationEvent>();
		public WrapMode wrapMode = WrapMode.Default;

		public AnimationClip(string Name, float Length)
		{
			name = Name;
			m_Length = Length;
		}

		public float length
		{
			get { return m_Length; }
		}

		public void AddEvent(AnimationEvent Event)
		{
			m_Events.Add(Event);
		}
	}

	public sealed class AnimationState
	{
		internal AnimationClip m_Clip;
		public string name;
		public float speed = 1.0f;
		public float time;
		public bool enabled;
		public int layer;
		public WrapMode wrapMode;

		public AnimationClip clip
		{
			get { return m_Clip; }
		}

		public float length
		{
			get { return m_Clip.length; }
		}

		public float normalizedTime
		{
			get { return length > 0.0f ? time / length : 0.0f; }
			set { time = value * length; }
		}

		public float normalizedSpeed
		{
			get { return length > 0.0f ? speed / length : 0.0f; }
			set { speed = value * length; }
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		[NonSerialized] private List<AnimationState> m_States = new List<AnimationState>();
		[NonSerialized] private bool m_AutoPlayDone;

		public AnimationState this[string Name]
		{
			get
			{
				AnimationState Found = m_States.Find(State => State.name == Name);
				if (null == Found && null != (object)clip && clip.name == Name)
				{
					Found = AddState(clip, Name);
				}
				return Found;
			}
		}

		private AnimationState AddState(AnimationClip Clip, string Name)
		{
			AnimationState State = new AnimationState();
			State.m_Clip = Clip;
			State.name = Name;
			State.wrapMode = Clip.wrapMode;
			m_States.Add(State);
			return State;
		}

		public void AddClip(AnimationClip Clip, string Name)
		{
			m_States.RemoveAll(State => State.name == Name);
			AddState(Clip, Name);
		}

		public void RemoveClip(AnimationClip Clip)
		{
			m_States.RemoveAll(State => State.m_Clip == (object)Clip);
		}

		public AnimationClip GetClip(string Name)
		{
			AnimationState State = this[Name];
			return null != State ? State.m_Clip : null;
		}

		public bool Play(string Name)
		{
			AnimationState State = this[Name];
			if (null == State)
			{
				return false;
			}
			foreach (AnimationState Looper in m_States)
			{
				if (Looper.layer == State.layer && Looper != State)
				{
					Looper.enabled = false;
				}
			}
			State.enabled = true;
			// Rewinds even a state that is already playing; Unity's Play stops the others on the
			// layer but leaves an animation that is already playing where it is.
			State.time = 0.0f;
			return true;
		}

		public void CrossFade(string Name)
		{
			// No blending in this stub: the switch is instant and rewinds, whereas Unity fades the
			// new animation in over 0.3 seconds by default.
			Play(Name);
		}

		public void Stop(string Name)
		{
			AnimationState State = this[Name];
			if (null != State)
			{
				State.enabled = false;
				State.time = 0.0f;
			}
		}

		public bool IsPlaying(string Name)
		{
			AnimationState State = m_States.Find(Looper => Looper.name == Name);
			return null != State && State.enabled;
		}

		public IEnumerator GetEnumerator()
		{
			if (null != (object)clip)
			{
				AnimationState Default = this[clip.name];
			}
			return new List<AnimationState>(m_States).GetEnumerator();
		}

		internal override void EngineUpdate()
		{
			if (!enabled)
			{
				return;
			}
			if (!m_AutoPlayDone)
			{
				m_AutoPlayDone = true;
				AnimationState Default = null != (object)clip ? this[clip.name] : null;
				if (playAutomatically && null != Default)
				{
					Default.enabled = true;
				}
			}
			foreach (AnimationState State in m_States.ToArray())
			{
				if (!State.enabled)
				{
					continue;
				}
				float From = State.time;
				State.time += Time.deltaTime * State.speed;
				foreach (AnimationEvent Event in State.m_Clip.m_Events.ToArray())
				{
					if (Event.time > From && Event.time <= State.time)
					{
						gameObject.SendMessage(Event.functionName, Event.objectReferenceParameter, SendMessageOptions.DontRequireReceiver);
					}
				}
				if (State.time >= State.length)
				{
					if (WrapMode.Loop == State.wrapMode)
					{
						State.time = State.length > 0.0f ? State.time % State.length : 0.0f;
					}
					else if (WrapMode.ClampForever != State.wrapMode)
					{
						State.enabled = false;
						State.time = 0.0f;
					}
				}
			}
		}
	}

	public sealed class AudioClip : Object
	{
		[NonSerialized] private float m_Length;

		public AudioClip(string Name, float Length)
		{
			name = Name;
			m_Length = Length;
		}

		public float length
		{
			get { return m_Length; }
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool mute;
		public float volume = 1.0f;
		[NonSerialized] private bool m_IsPlaying;
		[NonSerialized] private float m_Time;

		public bool isPlaying
		{
			get { return m_IsPlaying; }
		}

		public void Play()
		{
			m_IsPlaying = null != (object)clip;
			m_Time = 0.0f;
		}

		public void Stop()
		{
			m_IsPlaying = false;
		}

		internal override void EngineUpdate()
		{
			if (m_IsPlaying && !loop)
			{
				// Playback time here follows scaled Time.deltaTime; in Unity, Time.timeScale does
				// not change the rate at which audio plays.
				m_Time += Time.deltaTime;
				m_IsPlaying = m_Time < clip.length;
			}
		}
	}

	public static class AudioListener
	{
		public static float volume = 1.0f;
	}
}
