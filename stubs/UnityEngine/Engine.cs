// The stand-in's engine core: what Unity itself does around the scripts. It keeps the scene
// objects, calls the message methods by name (Awake, OnEnable, Start, Update, OnDisable,
// OnDestroy, trigger and visibility messages), runs coroutines and invokes, destroys at the end of
// the frame, clones objects for Instantiate and loads the scenes that the host registers. The
// host (the example, or a test) drives it: RegisterScene, Prefab, Frame, Run, Pause and Quit.
// The host builds scenes and prefabs in code as the editor would, so a script added then gets the
// editor's defaults, and one added to a prefab its Reset message.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static bool s_BuildingAsset;
		private static bool s_Loading;
		private static int s_Frame;

		private static List<GameObject> s_Objects = new List<GameObject>();
		private static List<Component> s_PendingAwake = new List<Component>();
		private static List<Object> s_DestroyQueue = new List<Object>();
		private static List<Coroutine> s_Coroutines = new List<Coroutine>();
		private static List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		private static Dictionary<(Type, string, bool), MethodInfo> s_Methods = new Dictionary<(Type, string, bool), MethodInfo>();

		private static List<string> s_SceneNames = new List<string>();
		private static List<Action> s_SceneBuilders = new List<Action>();
		private static List<KeyValuePair<int, AsyncOperation>> s_PendingLoads = new List<KeyValuePair<int, AsyncOperation>>();
		private static List<bool> s_PendingLoadsAdditive = new List<bool>();
		internal static int s_LoadedLevel = -1;
		private static List<string> s_LoadedScenes = new List<string>();

		private static HashSet<long> s_TriggerPairs = new HashSet<long>();
		private static HashSet<Renderer> s_VisibleRenderers = new HashSet<Renderer>();

		private class InvokeEntry
		{
			public MonoBehaviour m_Owner;
			public string m_MethodName;
			public float m_Time;
			public float m_RepeatRate;
		}

		////////////////////////////////////////////////////////////////////////
		// Host interface
		////////////////////////////////////////////////////////////////////////

		/// The walkable rectangle (x and z) of the level's nav mesh; empty when there is none.
		public static Rect WalkableArea;

		/// Registers a scene under its name with the code that builds it, in build order.
		public static void RegisterScene(string Name, Action Build)
		{
			s_SceneNames.Add(Name);
			s_SceneBuilders.Add(Build);
		}

		/// Builds a prefab: objects made inside Build are assets that get no messages, as a prefab
		/// in the project folder; Instantiate makes live copies of them.
		public static GameObject Prefab(Func<GameObject> Build)
		{
			bool WasBuildingAsset = s_BuildingAsset;
			s_BuildingAsset = true;
			try
			{
				return Build();
			}
			finally
			{
				s_BuildingAsset = WasBuildingAsset;
			}
		}

		/// The live objects of the loaded scenes, including DontDestroyOnLoad ones.
		public static List<GameObject> Objects
		{
			get { return new List<GameObject>(s_Objects); }
		}

		/// The names of the scenes loaded now: the last one loaded and those added to it.
		public static List<string> LoadedScenes
		{
			get { return new List<string>(s_LoadedScenes); }
		}

		/// Runs one frame of Time.deltaTime.
		public static void Frame()
		{
			s_Frame++;
			Time.s_Time += Time.deltaTime;

			UpdateTriggers();
			RunStarts();
			// Only Update is sent to scripts in the frame: this stub never calls LateUpdate or
			// FixedUpdate, unlike Unity, which calls LateUpdate every frame and FixedUpdate at its
			// fixed physics steps.
			foreach (MonoBehaviour Looper in LiveBehaviours())
			{
				if (Looper.m_Started && IsLive(Looper))
				{
					Call(Looper, "Update", null);
				}
			}
			RunCoroutines();
			RunInvokes();
			foreach (GameObject Looper in s_Objects.ToArray())
			{
				if (Looper.m_Active && !Looper.m_IsDestroyed)
				{
					foreach (Component ComponentLooper in Looper.m_Components.ToArray())
					{
						ComponentLooper.EngineUpdate();
					}
				}
			}
			UpdateVisibility();
			RunDestroys();
			RunLoads();
			Input.EndFrame();
		}

		/// Runs frames for the given simulated time.
		public static void Run(float Seconds)
		{
			int Frames = Mathf.RoundToInt(Seconds / Time.deltaTime);
			for (int FrameIndex = 0; FrameIndex < Frames; ++FrameIndex)
			{
				Frame();
			}
		}

		/// The device pauses or resumes the application.
		public static void Pause(bool Paused)
		{
			SendToAll("OnApplicationPause", Paused);
		}

		/// The application quits: OnApplicationQuit, every object is destroyed, then the preferences
		/// are written.
		public static void Quit()
		{
			SendToAll("OnApplicationQuit", null);
			foreach (GameObject Looper in s_Objects.ToArray())
			{
				if (null == (object)Looper.transform.parent)
				{
					DestroyNow(Looper);
				}
			}
			PlayerPrefs.Save();
		}

		////////////////////////////////////////////////////////////////////////
		// Messages
		////////////////////////////////////////////////////////////////////////

		// The method of that name, taking the value when one is given and nothing when none is, as
		// Unity picks it; else the other form.
		private static MethodInfo FindMethod(Type TargetType, string MethodName, bool HasValue)
		{
			(Type, string, bool) Key = (TargetType, MethodName, HasValue);
			MethodInfo Found;
			if (!s_Methods.TryGetValue(Key, out Found))
			{
				MethodInfo Other = null;
				for (Type Looper = TargetType; null != Looper && null == Found; Looper = Looper.BaseType)
				{
					foreach (MethodInfo Candidate in Looper.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						int Parameters = Candidate.GetParameters().Length;
						if (Candidate.Name != MethodName || Parameters > 1 || Candidate.IsGenericMethod)
						{
							continue;
						}
						if ((1 == Parameters) == HasValue)
						{
							Found = Candidate;
							break;
						}
						Other = Other ?? Candidate;
					}
				}
				Found = Found ?? Other;
				s_Methods[Key] = Found;
			}
			return Found;
		}

		internal static bool Call(Component Target, string MethodName, object Value)
		{
			MethodInfo Method = FindMethod(Target.GetType(), MethodName, null != Value);
			if (null == Method)
			{
				return false;
			}
			Invoke(Target, Method, Value);
			return true;
		}

		internal static object CallAndReturn(Component Target, string MethodName, object Value)
		{
			MethodInfo Method = FindMethod(Target.GetType(), MethodName, null != Value);
			return null != Method ? Invoke(Target, Method, Value) : null;
		}

		private static object Invoke(Component Target, MethodInfo Method, object Value)
		{
			try
			{
				return Method.Invoke(Target, 0 == Method.GetParameters().Length ? null : new object[] { Value });
			}
			catch (TargetInvocationException Error)
			{
				Debug.LogError(Error.InnerException.GetType().Name + ": " + Error.InnerException.Message + "\n" + Error.InnerException.StackTrace);
				return null;
			}
		}

		private static void SendToAll(string MethodName, object Value)
		{
			foreach (MonoBehaviour Looper in LiveBehaviours())
			{
				if (IsLive(Looper))
				{
					Call(Looper, MethodName, Value);
				}
			}
		}

		private static void SendToGameObject(GameObject Target, string MethodName, object Value)
		{
			foreach (Component Looper in Target.m_Components.ToArray())
			{
				MonoBehaviour Behaviour = Looper as MonoBehaviour;
				if (null != (object)Behaviour && Behaviour.m_Awoken && !Behaviour.m_IsDestroyed)
				{
					Call(Behaviour, MethodName, Value);
				}
			}
		}

		private static bool IsLive(MonoBehaviour Behaviour)
		{
			GameObject Owner = Behaviour.m_GameObject;
			return !Behaviour.m_IsDestroyed && Behaviour.m_Awoken && Behaviour.m_Enabled && Owner.m_Active && !Owner.m_IsDestroyed;
		}

		private static List<MonoBehaviour> LiveBehaviours()
		{
			List<MonoBehaviour> Found = new List<MonoBehaviour>();
			foreach (GameObject Looper in s_Objects.ToArray())
			{
				if (Looper.m_Active && !Looper.m_IsDestroyed)
				{
					foreach (Component ComponentLooper in Looper.m_Components)
					{
						MonoBehaviour Behaviour = ComponentLooper as MonoBehaviour;
						if (null != (object)Behaviour && IsLive(Behaviour))
						{
							Found.Add(Behaviour);
						}
					}
				}
			}
			return Found;
		}

		private static void RunStarts()
		{
			for (int Pass = 0; Pass < 8; ++Pass)
			{
				bool Started = false;
				foreach (MonoBehaviour Looper in LiveBehaviours())
				{
					if (!Looper.m_Started && IsLive(Looper))
					{
						Looper.m_Started = true;
						Started = true;
						IEnumerator Routine = CallAndReturn(Looper, "Start", null) as IEnumerator;
						if (null != Routine)
						{
							StartCoroutine(Looper, Routine);
						}
					}
				}
				if (!Started)
				{
					break;
				}
			}
		}

		////////////////////////////////////////////////////////////////////////
		// Life cycle
		////////////////////////////////////////////////////////////////////////

		internal static void Register(GameObject NewGameObject)
		{
			if (!NewGameObject.m_IsAsset)
			{
				s_Objects.Add(NewGameObject);
			}
		}

		// The host builds scenes and prefabs as the editor would: a script added then gets the
		// editor's defaults, and one added to a prefab the editor's Reset message; an instance made
		// by Instantiate gets neither.
		internal static void ComponentAdded(Component NewComponent, bool FromHost)
		{
			GameObject Owner = NewComponent.m_GameObject;
			if (!(NewComponent is MonoBehaviour))
			{
				return;
			}
			if (FromHost && (Owner.m_IsAsset || s_Loading))
			{
				SetEditorDefaults(NewComponent);
			}
			if (FromHost && Owner.m_IsAsset)
			{
				Call(NewComponent, "Reset", null);
			}
			if (Owner.m_IsAsset)
			{
				return;
			}
			if (s_Loading)
			{
				s_PendingAwake.Add(NewComponent);
			}
			else if (Owner.m_Active)
			{
				AwakeAndEnable((MonoBehaviour)NewComponent);
			}
		}

		// As the editor's serialization does, a script's serialized strings, arrays, lists and
		// serializable objects are never null: empty ones stand for unset values.
		private static void SetEditorDefaults(Component Target)
		{
			for (Type Looper = Target.GetType(); typeof(MonoBehaviour) != Looper; Looper = Looper.BaseType)
			{
				foreach (FieldInfo Field in Looper.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					Type FieldType = Field.FieldType;
					if (null != Field.GetValue(Target) || Field.IsNotSerialized || Field.IsInitOnly || (!Field.IsPublic && !Field.IsDefined(typeof(SerializeField), true)))
					{
						continue;
					}
					if (typeof(string) == FieldType)
					{
						Field.SetValue(Target, string.Empty);
					}
					else if (FieldType.IsArray)
					{
						Field.SetValue(Target, Array.CreateInstance(FieldType.GetElementType(), 0));
					}
					else if (FieldType.IsGenericType && typeof(List<>) == FieldType.GetGenericTypeDefinition())
					{
						Field.SetValue(Target, Activator.CreateInstance(FieldType));
					}
					else if (FieldType.IsClass && FieldType.IsSerializable && !FieldType.IsGenericType && !typeof(Object).IsAssignableFrom(FieldType) && !typeof(Delegate).IsAssignableFrom(FieldType) && null != FieldType.GetConstructor(Type.EmptyTypes))
					{
						Field.SetValue(Target, Activator.CreateInstance(FieldType));
					}
				}
			}
		}

		private static void AwakeAndEnable(MonoBehaviour Behaviour)
		{
			if (Behaviour.m_IsDestroyed || Behaviour.m_GameObject.m_IsDestroyed || !Behaviour.m_GameObject.m_Active)
			{
				return;
			}
			if (!Behaviour.m_Awoken)
			{
				Behaviour.m_Awoken = true;
				Call(Behaviour, "Awake", null);
			}
			if (Behaviour.m_Enabled && !Behaviour.m_OnEnableCalled && !Behaviour.m_IsDestroyed && !Behaviour.m_GameObject.m_IsDestroyed && Behaviour.m_GameObject.m_Active)
			{
				Behaviour.m_OnEnableCalled = true;
				Call(Behaviour, "OnEnable", null);
			}
		}

		private static void Disable(MonoBehaviour Behaviour)
		{
			if (Behaviour.m_OnEnableCalled)
			{
				Behaviour.m_OnEnableCalled = false;
				Call(Behaviour, "OnDisable", null);
			}
		}

		internal static void Activate(GameObject Target)
		{
			if (Target.m_IsAsset || s_Loading || Target.m_IsDestroyed)
			{
				return;
			}
			foreach (Component Looper in Target.m_Components.ToArray())
			{
				if (Looper is MonoBehaviour)
				{
					AwakeAndEnable((MonoBehaviour)Looper);
				}
			}
		}

		internal static void Deactivate(GameObject Target)
		{
			if (Target.m_IsAsset)
			{
				return;
			}
			foreach (Component Looper in Target.m_Components.ToArray())
			{
				if (Looper is MonoBehaviour)
				{
					Disable((MonoBehaviour)Looper);
					StopCoroutines((MonoBehaviour)Looper);
				}
			}
		}

		internal static void EnabledChanged(Behaviour Target)
		{
			MonoBehaviour Behaviour = Target as MonoBehaviour;
			if (null == (object)Behaviour || !Behaviour.m_Awoken || !Behaviour.m_GameObject.m_Active || Behaviour.m_GameObject.m_IsAsset)
			{
				return;
			}
			if (Behaviour.m_Enabled)
			{
				AwakeAndEnable(Behaviour);
			}
			else
			{
				Disable(Behaviour);
			}
		}

		internal static void QueueDestroy(Object Target)
		{
			if (!Object.IsNull(Target) && !s_DestroyQueue.Contains(Target))
			{
				s_DestroyQueue.Add(Target);
			}
		}

		internal static void DestroyNow(Object Target)
		{
			if (Object.IsNull(Target))
			{
				return;
			}
			GameObject TargetGameObject = Target as GameObject;
			Component TargetComponent = Target as Component;
			if (null != (object)TargetGameObject)
			{
				List<GameObject> Tree = new List<GameObject>();
				CollectTree(TargetGameObject, Tree);
				foreach (GameObject Looper in Tree)
				{
					foreach (Component ComponentLooper in Looper.m_Components.ToArray())
					{
						DestroyComponent(ComponentLooper);
					}
				}
				foreach (GameObject Looper in Tree)
				{
					Looper.m_IsDestroyed = true;
					s_Objects.Remove(Looper);
				}
				if (null != (object)TargetGameObject.transform.parent)
				{
					TargetGameObject.transform.parent = null;
				}
			}
			else if (null != (object)TargetComponent)
			{
				DestroyComponent(TargetComponent);
				TargetComponent.m_GameObject.m_Components.Remove(TargetComponent);
			}
			else
			{
				Target.m_IsDestroyed = true;
			}
		}

		private static void DestroyComponent(Component Target)
		{
			MonoBehaviour Behaviour = Target as MonoBehaviour;
			if (null != (object)Behaviour && !Behaviour.m_IsDestroyed)
			{
				Disable(Behaviour);
				if (Behaviour.m_Awoken)
				{
					Call(Behaviour, "OnDestroy", null);
				}
				StopCoroutines(Behaviour);
				CancelInvokes(Behaviour, null);
			}
			Target.m_IsDestroyed = true;
		}

		private static void CollectTree(GameObject Root, List<GameObject> Tree)
		{
			Tree.Add(Root);
			foreach (Transform Child in Root.transform.Children())
			{
				CollectTree(Child.gameObject, Tree);
			}
		}

		private static void RunDestroys()
		{
			while (s_DestroyQueue.Count > 0)
			{
				Object[] Queued = s_DestroyQueue.ToArray();
				s_DestroyQueue.Clear();
				foreach (Object Looper in Queued)
				{
					DestroyNow(Looper);
				}
			}
		}

		////////////////////////////////////////////////////////////////////////
		// Instantiate
		////////////////////////////////////////////////////////////////////////

		internal static Object Clone(Object Original, Vector3? Position, Quaternion? Rotation)
		{
			if (Object.IsNull(Original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject OriginalGameObject = Original as GameObject;
			Component OriginalComponent = Original as Component;
			if (null != (object)OriginalComponent)
			{
				OriginalGameObject = OriginalComponent.m_GameObject;
			}
			if (null == (object)OriginalGameObject)
			{
				return Original.MemberwiseCopy();
			}

			Dictionary<Object, Object> Map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> Pairs = new List<KeyValuePair<Component, Component>>();
			GameObject Root = CloneTree(OriginalGameObject, null, Map, Pairs);
			Root.name = OriginalGameObject.name + "(Clone)";
			Root.transform.m_LocalPosition = Position.HasValue ? Position.Value : OriginalGameObject.transform.position;
			Root.transform.m_LocalRotation = Rotation.HasValue ? Rotation.Value : OriginalGameObject.transform.rotation;
			foreach (KeyValuePair<Component, Component> Pair in Pairs)
			{
				CopyFields(Pair.Key, Pair.Value, Map);
			}
			List<GameObject> Tree = new List<GameObject>();
			CollectTree(Root, Tree);
			foreach (GameObject Looper in Tree)
			{
				Register(Looper);
			}
			foreach (KeyValuePair<Component, Component> Pair in Pairs)
			{
				ComponentAdded(Pair.Value, false);
			}
			return null != (object)OriginalComponent ? Map[OriginalComponent] : Root;
		}

		private static GameObject CloneTree(GameObject Original, Transform Parent, Dictionary<Object, Object> Map, List<KeyValuePair<Component, Component>> Pairs)
		{
			bool WasBuildingAsset = s_BuildingAsset;
			s_BuildingAsset = false;
			GameObject Copy = new GameObject(Original.name, false);
			s_BuildingAsset = WasBuildingAsset;
			Copy.layer = Original.layer;
			Copy.tag = Original.tag;
			Copy.m_Active = Original.m_Active;
			Map[Original] = Copy;
			Map[Original.transform] = Copy.transform;
			Copy.transform.m_LocalPosition = Original.transform.m_LocalPosition;
			Copy.transform.m_LocalRotation = Original.transform.m_LocalRotation;
			Copy.transform.m_LocalScale = Original.transform.m_LocalScale;
			if (null != (object)Parent)
			{
				Copy.transform.parent = Parent;
				Copy.transform.m_LocalPosition = Original.transform.m_LocalPosition;
				Copy.transform.m_LocalRotation = Original.transform.m_LocalRotation;
			}
			foreach (Component Looper in Original.m_Components)
			{
				if (Looper is Transform || Looper.m_IsDestroyed)
				{
					continue;
				}
				Component CopyComponent = (Component)Activator.CreateInstance(Looper.GetType(), true);
				Copy.Attach(CopyComponent);
				if (Looper is Behaviour)
				{
					((Behaviour)CopyComponent).m_Enabled = ((Behaviour)Looper).m_Enabled;
				}
				Map[Looper] = CopyComponent;
				Pairs.Add(new KeyValuePair<Component, Component>(Looper, CopyComponent));
			}
			foreach (Transform Child in Original.transform.Children())
			{
				CloneTree(Child.gameObject, Copy.transform, Map, Pairs);
			}
			return Copy;
		}

		// Copies what Unity serializes: public fields and [SerializeField] ones of the scripts; all
		// but the engine's own bookkeeping ([NonSerialized]) for the engine's components.
		private static void CopyFields(object Source, object Target, Dictionary<Object, Object> Map)
		{
			bool IsEngineType = Source.GetType().Assembly == typeof(Engine).Assembly;
			for (Type Looper = Source.GetType(); null != Looper && typeof(object) != Looper; Looper = Looper.BaseType)
			{
				foreach (FieldInfo Field in Looper.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (Field.IsNotSerialized || Field.IsInitOnly || typeof(Delegate).IsAssignableFrom(Field.FieldType))
					{
						continue;
					}
					if (!IsEngineType && !Field.IsPublic && !Field.IsDefined(typeof(SerializeField), true))
					{
						continue;
					}
					object Value;
					if (CopyValue(Field.GetValue(Source), Field.FieldType, Map, IsEngineType, out Value))
					{
						Field.SetValue(Target, Value);
					}
				}
			}
		}

		private static bool CopyValue(object Value, Type FieldType, Dictionary<Object, Object> Map, bool IsEngineType, out object Copy)
		{
			Copy = Value;
			if (null == Value || Value is string || FieldType.IsValueType)
			{
				return true;
			}
			Object UnityObject = Value as Object;
			if (null != (object)UnityObject)
			{
				Object Mapped;
				if (Map.TryGetValue(UnityObject, out Mapped))
				{
					Copy = Mapped;
				}
				return true;
			}
			if (Value is Array)
			{
				Array Source = (Array)Value;
				Type ElementType = FieldType.GetElementType() ?? typeof(object);
				Array Target = Array.CreateInstance(ElementType, Source.Length);
				for (int Index = 0; Index < Source.Length; ++Index)
				{
					object Element;
					CopyValue(Source.GetValue(Index), ElementType, Map, IsEngineType, out Element);
					Target.SetValue(Element, Index);
				}
				Copy = Target;
				return true;
			}
			Type ValueType = Value.GetType();
			if (ValueType.IsGenericType && typeof(List<>) == ValueType.GetGenericTypeDefinition())
			{
				IList Source = (IList)Value;
				IList Target = (IList)Activator.CreateInstance(ValueType);
				Type ElementType = ValueType.GetGenericArguments()[0];
				foreach (object Element in Source)
				{
					object ElementCopy;
					CopyValue(Element, ElementType, Map, IsEngineType, out ElementCopy);
					Target.Add(ElementCopy);
				}
				Copy = Target;
				return true;
			}
			if (ValueType.IsSerializable && !ValueType.IsGenericType)
			{
				object Target = Activator.CreateInstance(ValueType, true);
				CopyFields(Value, Target, Map);
				Copy = Target;
				return true;
			}
			// Not serialized: an engine component keeps its own state objects, a script keeps the
			// value of its initializer.
			if (IsEngineType)
			{
				return true;
			}
			return false;
		}

		////////////////////////////////////////////////////////////////////////
		// Coroutines and invokes
		////////////////////////////////////////////////////////////////////////

		internal static Coroutine StartCoroutine(MonoBehaviour Owner, IEnumerator Routine)
		{
			Coroutine NewCoroutine = new Coroutine();
			NewCoroutine.m_Owner = Owner;
			NewCoroutine.m_Routine = Routine;
			if (null == Routine)
			{
				NewCoroutine.m_IsDone = true;
				return NewCoroutine;
			}
			s_Coroutines.Add(NewCoroutine);
			Step(NewCoroutine);
			return NewCoroutine;
		}

		private static void Step(Coroutine Target)
		{
			bool MovedNext = false;
			try
			{
				MovedNext = Target.m_Routine.MoveNext();
			}
			catch (Exception Error)
			{
				Debug.LogError(Error.GetType().Name + ": " + Error.Message + "\n" + Error.StackTrace);
			}
			if (!MovedNext)
			{
				Target.m_IsDone = true;
				s_Coroutines.Remove(Target);
				return;
			}
			object Yielded = Target.m_Routine.Current;
			WaitForSeconds Wait = Yielded as WaitForSeconds;
			Target.m_ResumeTime = null != Wait ? Time.time + Wait.m_Seconds : Time.time;
			Target.m_Waiting = null != Wait ? null : Yielded;
			Target.m_StepFrame = s_Frame;
		}

		private static bool IsReady(Coroutine Target)
		{
			if (Target.m_StepFrame == s_Frame || Time.time < Target.m_ResumeTime)
			{
				return false;
			}
			object Waiting = Target.m_Waiting;
			if (Waiting is Coroutine)
			{
				return ((Coroutine)Waiting).m_IsDone;
			}
			if (Waiting is AsyncOperation)
			{
				return ((AsyncOperation)Waiting).isDone;
			}
			if (Waiting is WWW)
			{
				return ((WWW)Waiting).isDone;
			}
			// Any other yielded object resumes on the next frame here, so a WaitForEndOfFrame, if
			// yielded, waits a whole frame; Unity resumes WaitForEndOfFrame later in the same
			// frame.
			return true;
		}

		private static void RunCoroutines()
		{
			foreach (Coroutine Looper in s_Coroutines.ToArray())
			{
				if (Looper.m_IsDone)
				{
					continue;
				}
				GameObject Owner = Looper.m_Owner.m_GameObject;
				if (Looper.m_Owner.m_IsDestroyed || Owner.m_IsDestroyed || !Owner.m_Active)
				{
					Looper.m_IsDone = true;
					s_Coroutines.Remove(Looper);
				}
				else if (IsReady(Looper))
				{
					Step(Looper);
				}
			}
		}

		internal static void StopCoroutines(MonoBehaviour Owner)
		{
			foreach (Coroutine Looper in s_Coroutines.ToArray())
			{
				if (Looper.m_Owner == (object)Owner)
				{
					Looper.m_IsDone = true;
					s_Coroutines.Remove(Looper);
				}
			}
		}

		internal static void AddInvoke(MonoBehaviour Owner, string MethodName, float Delay, float RepeatRate)
		{
			InvokeEntry Entry = new InvokeEntry();
			Entry.m_Owner = Owner;
			Entry.m_MethodName = MethodName;
			Entry.m_Time = Time.time + Delay;
			Entry.m_RepeatRate = RepeatRate;
			s_Invokes.Add(Entry);
		}

		internal static void CancelInvokes(MonoBehaviour Owner, string MethodName)
		{
			s_Invokes.RemoveAll(Entry => Entry.m_Owner == (object)Owner && (null == MethodName || Entry.m_MethodName == MethodName));
		}

		// An invoke with no delay made by an invoked method runs in the same pass, before a load
		// replaces its scene.
		private static void RunInvokes()
		{
			List<InvokeEntry> Seen = new List<InvokeEntry>();
			for (InvokeEntry Looper; null != (Looper = s_Invokes.Find(Entry => !Seen.Contains(Entry)));)
			{
				Seen.Add(Looper);
				if (Looper.m_Owner.m_IsDestroyed)
				{
					s_Invokes.Remove(Looper);
				}
				else if (Time.time >= Looper.m_Time && Looper.m_Owner.m_GameObject.m_Active)
				{
					if (Looper.m_RepeatRate >= 0.0f)
					{
						Looper.m_Time += Mathf.Max(Looper.m_RepeatRate, Time.deltaTime);
					}
					else
					{
						s_Invokes.Remove(Looper);
					}
					Call(Looper.m_Owner, Looper.m_MethodName, null);
				}
			}
		}

		////////////////////////////////////////////////////////////////////////
		// Scenes
		////////////////////////////////////////////////////////////////////////

		internal static int LevelCount
		{
			get { return s_SceneNames.Count; }
		}

		internal static string LevelName(int Index)
		{
			return Index >= 0 && Index < s_SceneNames.Count ? s_SceneNames[Index] : string.Empty;
		}

		internal static AsyncOperation RequestLoad(string Name, bool Additive)
		{
			int Index = s_SceneNames.IndexOf(Name);
			if (Index < 0)
			{
				Debug.LogError("Level '" + Name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return new AsyncOperation();
			}
			return RequestLoad(Index, Additive);
		}

		internal static AsyncOperation RequestLoad(int Index, bool Additive)
		{
			AsyncOperation Operation = new AsyncOperation();
			// The index is not checked: one outside the registered scenes fails when RunLoads
			// reads s_SceneNames[Index], whereas Unity logs an error and loads nothing.
			s_PendingLoads.Add(new KeyValuePair<int, AsyncOperation>(Index, Operation));
			s_PendingLoadsAdditive.Add(Additive);
			return Operation;
		}

		private static void RunLoads()
		{
			KeyValuePair<int, AsyncOperation>[] Loads = s_PendingLoads.ToArray();
			bool[] Additives = s_PendingLoadsAdditive.ToArray();
			s_PendingLoads.Clear();
			s_PendingLoadsAdditive.Clear();
			for (int LoadIndex = 0; LoadIndex < Loads.Length; ++LoadIndex)
			{
				int Index = Loads[LoadIndex].Key;
				if (!Additives[LoadIndex])
				{
					foreach (GameObject Looper in s_Objects.ToArray())
					{
						if (null == (object)Looper.transform.parent && !Looper.m_DontDestroyOnLoad)
						{
							DestroyNow(Looper);
						}
					}
					s_LoadedLevel = Index;
					s_LoadedScenes.Clear();
					WalkableArea = new Rect();
				}
				s_LoadedScenes.Add(s_SceneNames[Index]);
				s_Loading = true;
				try
				{
					s_SceneBuilders[Index]();
				}
				finally
				{
					s_Loading = false;
				}
				Component[] Pending = s_PendingAwake.ToArray();
				s_PendingAwake.Clear();
				foreach (Component Looper in Pending)
				{
					AwakeAndEnable((MonoBehaviour)Looper);
				}
				Loads[LoadIndex].Value.m_IsDone = true;
			}
		}

		////////////////////////////////////////////////////////////////////////
		// Physics and rendering
		////////////////////////////////////////////////////////////////////////

		internal static List<T> LiveComponents<T>() where T : Component
		{
			List<T> Found = new List<T>();
			foreach (GameObject Looper in s_Objects)
			{
				if (Looper.m_Active && !Looper.m_IsDestroyed)
				{
					foreach (Component ComponentLooper in Looper.m_Components)
					{
						T Typed = ComponentLooper as T;
						if (null != (object)Typed && !Typed.m_IsDestroyed && (!(Typed is Behaviour) || (Typed as Behaviour).m_Enabled))
						{
							Found.Add(Typed);
						}
					}
				}
			}
			return Found;
		}

		private static void UpdateTriggers()
		{
			List<Collider> Colliders = LiveComponents<Collider>();
			foreach (Collider Looper in Colliders)
			{
				Looper.CacheBounds();
			}
			HashSet<long> Pairs = new HashSet<long>();
			Dictionary<int, Collider> ByID = new Dictionary<int, Collider>();
			foreach (Collider Looper in Colliders)
			{
				ByID[Looper.GetInstanceID()] = Looper;
			}
			for (int First = 0; First < Colliders.Count; ++First)
			{
				for (int Second = First + 1; Second < Colliders.Count; ++Second)
				{
					Collider A = Colliders[First];
					Collider B = Colliders[Second];
					// Any overlapping pair with a trigger on either side counts, with no Rigidbody
					// needed; Unity sends trigger messages only when at least one of the two
					// colliders has a Rigidbody.
					if ((A.isTrigger || B.isTrigger) && A.m_GameObject != (object)B.m_GameObject && A.Overlaps(B))
					{
						Pairs.Add(PairKey(A, B));
					}
				}
			}
			foreach (long Pair in Pairs)
			{
				Collider A = ByID[(int)(Pair >> 32)];
				Collider B = ByID[(int)(Pair & 0xffffffff)];
				string Message = s_TriggerPairs.Contains(Pair) ? "OnTriggerStay" : "OnTriggerEnter";
				if (!A.m_IsDestroyed && !B.m_IsDestroyed)
				{
					SendToGameObject(A.m_GameObject, Message, B);
					SendToGameObject(B.m_GameObject, Message, A);
				}
			}
			foreach (long Pair in s_TriggerPairs)
			{
				Collider A, B;
				if (!Pairs.Contains(Pair) && ByID.TryGetValue((int)(Pair >> 32), out A) && ByID.TryGetValue((int)(Pair & 0xffffffff), out B))
				{
					SendToGameObject(A.m_GameObject, "OnTriggerExit", B);
					SendToGameObject(B.m_GameObject, "OnTriggerExit", A);
				}
			}
			s_TriggerPairs = Pairs;
		}

		private static long PairKey(Collider A, Collider B)
		{
			int Low = Math.Min(A.GetInstanceID(), B.GetInstanceID());
			int High = Math.Max(A.GetInstanceID(), B.GetInstanceID());
			return ((long)Low << 32) | (uint)High;
		}

		private static void UpdateVisibility()
		{
			List<Camera> Cameras = LiveComponents<Camera>();
			HashSet<Renderer> Visible = new HashSet<Renderer>();
			foreach (Renderer Looper in LiveComponents<Renderer>())
			{
				foreach (Camera CameraLooper in Cameras)
				{
					// The test gets only the renderer's transform position, so an object whose
					// pivot is out of view but whose mesh shows stays invisible here; Unity judges
					// by the renderer's bounds.
					if (CameraLooper.Sees(Looper.transform.position))
					{
						Visible.Add(Looper);
						break;
					}
				}
			}
			foreach (Renderer Looper in Visible)
			{
				if (!s_VisibleRenderers.Contains(Looper))
				{
					SendToGameObject(Looper.m_GameObject, "OnBecameVisible", null);
				}
			}
			foreach (Renderer Looper in s_VisibleRenderers)
			{
				if (!Visible.Contains(Looper) && !Looper.m_IsDestroyed)
				{
					SendToGameObject(Looper.m_GameObject, "OnBecameInvisible", null);
				}
			}
			s_VisibleRenderers = Visible;
		}
	}
}
