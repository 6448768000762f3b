/*
 * Tests the pooled object manager and the components that ride on pooled items. Prefabs are built
 * with Item and registered through Pooled or Manager. Instances are then made and returned by
 * static helpers and by messenger broadcasts, and each test checks whether they are active, where
 * they are and how many exist. Recorder extends the swarm item base to log, in order, each
 * lifecycle callback and each "TestPing" it receives. Later tests play effects from the pool, let
 * animation events spawn effects only while their object is on camera, and return items whose
 * frame-rate minimum is not met.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SwarmTests : EngineTest
{
	/// <summary>
	/// Records each lifecycle callback after the base class has handled it, so tests can check the
	/// order of calls.
	/// </summary>
	public class Recorder : EndGamesSwarmItemBase
	{
		public List<string> m_Calls = new List<string>();

		public override void OnSwarmItemActivated()
		{
			base.OnSwarmItemActivated();
			m_Calls.Add("Activated");
		}

		public override void OnSwarmItemPostActivated()
		{
			base.OnSwarmItemPostActivated();
			m_Calls.Add("PostActivated");
		}

		public override void OnSwarmItemDeactivated()
		{
			base.OnSwarmItemDeactivated();
			m_Calls.Add("Deactivated");
		}

		protected override void RegisterMessageHandlers(bool DoRegister)
		{
			// The check against m_AreMessageHandlersRegistered comes before the base call. A
			// request that matches the current state adds or removes no second listener.
			if (DoRegister != m_AreMessageHandlersRegistered)
			{
				if (DoRegister)
				{
					Messenger.AddListener(gameObject, "TestPing", OnPing);
				}
				else
				{
					Messenger.RemoveListener(gameObject, "TestPing", OnPing);
				}
			}
			base.RegisterMessageHandlers(DoRegister);
		}

		private void OnPing()
		{
			m_Calls.Add("Ping");
		}
	}

	[Fact]
	public void TheSwarmItemManagerPoolsItsPrefabsWithinTheirLimitsAndGroups()
	{
		GameObject Blob = Item("Blob");
		GameObject Drop = Item("Drop");
		GameObject Lone = Item("Lone");
		bool Handled;
		Make<EndGamesSwarmItemManager>("SwarmItemManager", M =>
		{
			// Each prefab gets its own limit and preload count: Blob 4 and 2, Drop 10 and 1, Lone
			// 2 and 0. The group also caps Blob and Drop together at 5.
			M.itemPrefabs = new[] { Pooled(Blob, 4, 2), Pooled(Drop, 10, 1), Pooled(Lone, 2, 0) };
			EndGamesSwarmItemManager.PopulationGroup Group = new EndGamesSwarmItemManager.PopulationGroup();
			Group.m_PrefabSwarmItems = new[] { Blob.GetComponent<EndGamesSwarmItem>(), Drop.GetComponent<EndGamesSwarmItem>() };
			Group.m_MaxPopulationCount = 5;
			M.m_PopulationGroups = new[] { Group };
			M.m_SceneToLoadOnceSetUp = string.Empty;
		});
		// The manager is not reachable 0.4 s in, but it is after 0.2 s more. By then the preloaded
		// inactive copies exist.
		Engine.Run(0.4f);
		Assert.True(null == EndGamesSwarmItemManager.GetInstance());
		Engine.Run(0.2f);
		Assert.Equal(2, Count("Blob", false));
		Assert.Equal(1, Count("Drop", false));
		Assert.Equal(4, EndGamesSwarmItemManager.GetMaxInstantiateCount(Blob, out Handled));
		Assert.Equal(2, EndGamesSwarmItemManager.GetMaxInstantiateCount(Lone, out Handled));

		// The instance comes back active at the position asked for, and Handled reports that the
		// manager took the call.
		GameObject First = EndGamesSwarmItemManager.InstantiateGameObject(Blob, out Handled, new Vector3(1, 0, 0));
		Assert.True(Handled && First.active);
		Assert.Equal(new Vector3(1, 0, 0), First.transform.position);
		EndGamesSwarmItemManager.InstantiateGameObject(Blob, out Handled, new Vector3(-1, 0, 0));
		EndGamesSwarmItem DropItem = Drop.GetComponent<EndGamesSwarmItem>();
		Vector3 Position = Vector3.zero;
		Quaternion Rotation = Quaternion.identity;
		GameObject Made = null;
		Handled = false;
		// The broadcast route does the same job as the static call, returning the new object and
		// the handled flag through ref arguments.
		Messenger<EndGamesSwarmItem, Vector3, Quaternion, GameObject, bool>.BroadcastToAllListeners("EndGamesSwarmItemManagerInstantiate", ref DropItem, ref Position, ref Rotation, ref Made, ref Handled);
		Assert.True(Made.active);
		Assert.Equal(2, EndGamesSwarmItemManager.GetInstanceCount(Blob.GetComponent<EndGamesSwarmItem>(), out Handled));
		// With two Blobs active this returns 2, while a prefab the manager does not hold returns
		// int.MaxValue.
		Assert.Equal(2, Utilities.GetMaxInstantiateCount(Blob.GetComponent<EndGamesSwarmItem>()));
		Assert.Equal(int.MaxValue, Utilities.GetMaxInstantiateCount(Item("Stray").GetComponent<EndGamesSwarmItem>()));
		// Only First, at x = 1, passes the predicate; the Blob at x = -1 does not, so the count is
		// 1.
		Assert.Equal(1, EndGamesSwarmItemManager.GetQualifiedInstanceCount(Blob.GetComponent<EndGamesSwarmItem>(), Tested => Tested.transform.position.x > 0, out Handled));

		// Returning an instance deactivates it, and the next request for Blob hands back that same
		// object.
		EndGamesSwarmItemManager.DestroyGameObject(First, out Handled);
		Assert.False(First.active);
		Assert.Same(First, Utilities.InstantiatePrefab(Blob, Vector3.zero, Quaternion.identity));
		Messenger<EndGamesSwarmItem, bool>.BroadcastToAllListeners("EndGamesSwarmItemManagerDestroy", ref DropItem, ref Handled);
		EndGamesSwarmItem MadeItem = Made.GetComponent<EndGamesSwarmItem>();
		Handled = false;
		// The destroy broadcast with the instance's own component is handled and deactivates it.
		Messenger<EndGamesSwarmItem, bool>.BroadcastToAllListeners("EndGamesSwarmItemManagerDestroy", ref MadeItem, ref Handled);
		Assert.True(Handled);
		Assert.False(Made.active);

		// Lone's limit is 2, so the third request returns null.
		Assert.NotNull(Utilities.InstantiatePrefab(Lone, Vector3.zero, Quaternion.identity));
		Assert.NotNull(Utilities.InstantiatePrefab(Lone, Vector3.zero, Quaternion.identity));
		Assert.Null(Utilities.InstantiatePrefab(Lone, Vector3.zero, Quaternion.identity));
		EndGamesSwarmItemManager.GetInstance().DeactivateAllActiveItems();
		Assert.Equal(0, Count("Blob", true) + Count("Lone", true));
	}

	[Fact]
	public void TheSwarmItemManagerLogsWhatItDoesNotSupportAndCanSetUpOverFramesBeforeLoadingAScene()
	{
		GameObject Blob = Item("Blob");
		GameObject Drop = Item("Drop");
		EndGamesSwarmItemManager.PopulationGroup First = new EndGamesSwarmItemManager.PopulationGroup { m_PrefabSwarmItems = new[] { Blob.GetComponent<EndGamesSwarmItem>() }, m_MaxPopulationCount = 3 };
		EndGamesSwarmItemManager.PopulationGroup Second = new EndGamesSwarmItemManager.PopulationGroup { m_PrefabSwarmItems = new[] { Blob.GetComponent<EndGamesSwarmItem>(), Item("Stray").GetComponent<EndGamesSwarmItem>() }, m_MaxPopulationCount = 3 };
		// The 0.5 prune percentage is only there to make the manager log that pruning is
		// unsupported.
		SwarmItemManager.PrefabItem Pruned = Pooled(Drop, 10, 4);
		Pruned.inactivePrunePercentage = 0.5f;
		UIProgressBar Bar = new GameObject("Bar").AddComponent<UIProgressBar>();
		// DontDestroyOnLoad keeps the bar alive through the scene load that ends set-up.
		UnityEngine.Object.DontDestroyOnLoad(Bar.gameObject);
		Make<EndGamesSwarmItemManager>("SwarmItemManager", M =>
		{
			M.itemPrefabs = new[] { Pooled(Blob, 4, 2), Pruned };
			M.m_PopulationGroups = new[] { First, Second };
			M.m_InitializeAsynchronously = true;
			M.m_ProgressBar = Bar;
			M.m_SceneToLoadOnceSetUp = "Test-Second";
		});
		// Set-up runs over several frames, so the loop waits until the bar first moves.
		while (0.0f == Bar.Value)
		{
			Engine.Frame();
		}
		// Blob sits in both groups and Stray is managed by no pool, and both are logged as errors.
		Assert.Contains("Error: SwarmItemManager: Blob is referenced in PopulationGroup 0 and 1!", Printed);
		Assert.Contains("Error: SwarmItemManager: PopulationGroup Prefab Stray is not manged by this EndGamesSwarmItemManager!", Printed);
		Assert.Contains("Error: SwarmItemManager: Pruning is not supported by EndGamesSwarmItemManager!", Printed);
		Assert.Equal(4.0f / 12.0f, Bar.Value);
		Assert.True(EndGamesSwarmItemManager.GetInstance().GetIsInitializing());
		Engine.Frame();
		// The next frame fills the bar, but the scene has not loaded yet. It loads one frame
		// later, when the manager stops reporting that it is initializing.
		Assert.Equal(1.0f, Bar.Value);
		Assert.DoesNotContain("SecondSceneObject", Engine.Objects.Select(O => O.name));
		Engine.Frame();
		Assert.False(EndGamesSwarmItemManager.GetInstance().GetIsInitializing());
		Assert.Contains("SecondSceneObject", Engine.Objects.Select(O => O.name));
	}

	[Fact]
	public void ASwarmItemTellsItsPartsOfItsStateAndResetsItsTrailsAndParticles()
	{
		GameObject Trail = Item("Trail", Prefab =>
		{
			Prefab.AddComponent<Recorder>();
			Prefab.AddComponent<TrailRenderer>().time = 2.0f;
			Prefab.AddComponent<ParticleEmitter>();
		});
		GameObject Quiet = Item("Quiet", Prefab => Prefab.AddComponent<Recorder>().m_PersistentMessageHandlers = false);
		Manager(M => { }, Pooled(Trail, 5, 0), Pooled(Quiet, 5, 0));

		GameObject Made = Utilities.InstantiatePrefab(Trail, Vector3.zero, Quaternion.identity);
		Recorder Parts = Made.GetComponent<Recorder>();
		// Making an instance calls Activated and then PostActivated.
		Assert.Equal(new[] { "Activated", "PostActivated" }, Parts.m_Calls);
		Made.GetComponent<ParticleEmitter>().Emit();
		Utilities.DestroyGameObject(Made.GetComponent<EndGamesSwarmItem>());
		Assert.Equal("Deactivated", Parts.m_Calls.Last());
		// Returning the item resets its trail time to zero and clears its emitted particles.
		Assert.Equal(0.0f, Made.GetComponent<TrailRenderer>().time);
		Assert.Equal(0, Made.GetComponent<ParticleEmitter>().particleCount);
		// With persistent handlers, which Quiet turns off, the item still hears TestPing while
		// inactive.
		Messenger.Broadcast(Made, "TestPing");
		Assert.Equal("Ping", Parts.m_Calls.Last());

		// Right after it is returned, the object is not reused. After 0.3 s it is reused, with its
		// trail time restored to 2.0.
		Assert.NotSame(Made, Utilities.InstantiatePrefab(Trail, Vector3.zero, Quaternion.identity));
		Engine.Run(0.3f);
		Assert.Same(Made, Utilities.InstantiatePrefab(Trail, Vector3.zero, Quaternion.identity));
		Assert.Equal(2.0f, Made.GetComponent<TrailRenderer>().time);

		GameObject QuietMade = Utilities.InstantiatePrefab(Quiet, Vector3.zero, Quaternion.identity);
		Utilities.DestroyGameObject(QuietMade.GetComponent<EndGamesSwarmItem>());
		Messenger.Broadcast(QuietMade, "TestPing");
		// Quiet's handlers are dropped on deactivation, so the ping is not recorded.
		Assert.Equal("Deactivated", QuietMade.GetComponent<Recorder>().m_Calls.Last());
	}

	/// <summary>
	/// Builds an effect prefab whose particle energy and audio clip both last Seconds. Setup runs
	/// after the BasicEffect is added, so it can set effect fields.
	/// </summary>
	private static BasicEffect Effect(string Name, float Seconds, Action<BasicEffect> Setup = null)
	{
		return Item(Name, Prefab =>
		{
			Prefab.AddComponent<ParticleEmitter>().maxEnergy = Seconds;
			Prefab.GetComponent<ParticleEmitter>().minEnergy = Seconds;
			Prefab.AddComponent<AudioSource>().clip = new AudioClip(Name, Seconds);
			BasicEffect Added = Prefab.AddComponent<BasicEffect>();
			if (null != Setup)
			{
				Setup(Added);
			}
		}).GetComponent<BasicEffect>();
	}

	[Fact]
	public void ABasicEffectPlaysEverythingItHasFollowsItsSourceAndGoesBackToThePool()
	{
		BasicEffect Spark = Effect("Spark", 0.2f);
		AnimationClip Wobble = new AnimationClip("Wobble", 0.4f);
		BasicEffect Flash = Effect("Flash", 0.3f, E =>
		{
			E.gameObject.AddComponent<iTweenEvent>().time = 0.6f;
			E.m_AnimationToPlayOnObject = Wobble;
			E.m_ChainEffect = Spark;
			E.m_Attach = true;
		});
		// Glow loops its particles, so it lasts until its source goes away or it is stopped.
		BasicEffect Glow = Effect("Glow", 0.2f, E => E.m_LoopParticles = true);
		Manager(M => { }, Pooled(Flash.gameObject, 5, 1), Pooled(Spark.gameObject, 5, 1), Pooled(Glow.gameObject, 5, 1));

		GameObject Source = new GameObject("Source");
		Source.transform.position = new Vector3(3, 0, 4);
		// Flash starts at its source, plays sound, particles, its tween and the Wobble animation
		// on the source, and chains one Spark.
		BasicEffect Played = BasicEffect.PlayEffect(Source, Flash);
		Assert.Equal(new Vector3(3, 0, 4), Played.transform.position);
		Assert.True(Played.GetComponent<AudioEmitter>().GetIsPlaying());
		Assert.True(Played.GetComponent<ParticleEmitter>().particleCount > 0);
		Assert.True(Played.GetComponent<iTweenEvent>().GetIsPlaying());
		Assert.Equal(1, Source.GetComponent<Animation>().Cast<AnimationState>().Count(State => State.enabled));
		Assert.Equal(1, Count("Spark", true));
		// Because m_Attach is set, Flash follows the moved source after one frame.
		Source.transform.position = new Vector3(5, 0, 5);
		Engine.Frame();
		Assert.Equal(new Vector3(5, 0, 5), Played.transform.position);
		// At 0.5 s Flash is still playing, since its tween lasts 0.6 s, while the 0.2 s Spark has
		// returned to the pool. By 0.7 s Flash is back too, and the animation state added to the
		// source is removed.
		Engine.Run(0.5f);
		Assert.True(Played.GetIsPlaying());
		Assert.Equal(0, Count("Spark", true));
		Engine.Run(0.2f);
		Assert.False(Played.gameObject.active);
		Assert.Empty(Source.GetComponent<Animation>().Cast<AnimationState>());

		BasicEffect Looping = BasicEffect.PlayEffect(Source, Glow);
		Engine.Run(1.0f);
		Assert.True(Looping.gameObject.active);
		// Destroying the source ends the looping effect within half a second.
		UnityEngine.Object.Destroy(Source);
		Engine.Run(0.5f);
		Assert.False(Looping.gameObject.active);

		BasicEffect Stopped = BasicEffect.PlayEffect(new GameObject("Other"), Glow);
		// StopEffect sets the caller's reference to null and returns the effect to the pool.
		BasicEffect.StopEffect(ref Stopped);
		Assert.Null(Stopped);
		Engine.Run(0.5f);
		Assert.Equal(0, Count("Glow", true));

		GameObject Eye = new GameObject("Eye");
		Eye.tag = "MainCamera";
		// A culling mask with only layer 3 set leaves the new object unseen, so PlayEffect returns
		// null and logs an error. Setting the mask to -1 shows every layer again.
		Eye.AddComponent<Camera>().cullingMask = 1 << 3;
		Assert.Null(BasicEffect.PlayEffect(new GameObject("Unseen"), Flash));
		Assert.Contains("Error: Failed to set up BasicEffect Flash", Printed);
		Eye.GetComponent<Camera>().cullingMask = -1;
		GameObject Seen = new GameObject("Seen");
		// SetUpEffect readies the effect without playing it, so it stays active until Play is
		// called later.
		BasicEffect Later = BasicEffect.SetUpEffect(Seen, Flash);
		Engine.Run(0.5f);
		Assert.True(Later.gameObject.active);
		Assert.True(Later.Play(Seen));
		Assert.True(Later.GetComponent<AudioEmitter>().GetIsPlaying());
	}

	[Fact]
	public void AnAnimationEventPlaysItsEffectOnlyWhileItsObjectIsSeen()
	{
		BasicEffect Ripple = Effect("Ripple", 0.2f);
		Manager(M => { }, Pooled(Ripple.gameObject, 5, 0));
		GameObject Eye = new GameObject("Eye");
		Eye.tag = "MainCamera";
		Eye.transform.position = new Vector3(0, 50, 0);
		// A 90-degree turn about x points the camera straight down from a height of 50, so the
		// swimmer at the origin is in view.
		Eye.transform.rotation = Quaternion.AngleAxis(90.0f, new Vector3(1, 0, 0));
		Eye.AddComponent<Camera>();
		AnimationClip Swim = new AnimationClip("Swim", 0.5f) { wrapMode = WrapMode.Loop };
		// The loop fires PlayBasicEffect with Ripple at 0.25 s in each 0.5 s cycle.
		Swim.AddEvent(new AnimationEvent { time = 0.25f, functionName = "PlayBasicEffect", objectReferenceParameter = Ripple.gameObject });
		GameObject Swimmer = new GameObject("Swimmer");
		Swimmer.AddComponent<MeshRenderer>();
		Swimmer.AddComponent<Animation>().clip = Swim;
		Swimmer.AddComponent<AnimationEventHandler>();
		Engine.Run(0.3f);
		Assert.Equal(1, Count("Ripple", true));
		// Moved to x = 100 the swimmer is out of view. The first 0.2 s ripple ends and the later
		// events spawn none.
		Swimmer.transform.position = new Vector3(100, 0, 0);
		Engine.Run(0.5f);
		Assert.Equal(0, Count("Ripple", true));
	}

	[Fact]
	public void DestroyIfLowFPSReturnsItsItemBelowItsMinimum()
	{
		GameObject Demanding = Item("Demanding", Prefab => Prefab.AddComponent<DestroyIfLowFPS>().m_MinFPSRequired = 40.0f);
		GameObject Modest = Item("Modest", Prefab => Prefab.AddComponent<DestroyIfLowFPS>().m_MinFPSRequired = 20.0f);
		Manager(M => { }, Pooled(Demanding, 5, 0), Pooled(Modest, 5, 0));
		GameObject Gone = Utilities.InstantiatePrefab(Demanding, Vector3.zero, Quaternion.identity);
		GameObject Kept = Utilities.InstantiatePrefab(Modest, Vector3.zero, Quaternion.identity);
		// In this run the engine's frame rate falls between the two minimums, so only the 40 FPS
		// item is returned.
		Engine.Run(0.5f);
		Assert.False(Gone.active);
		Assert.True(Kept.active);
	}
}
