/*
 * Checks the game's core components, mostly inside EngineTest, where components are built with
 * Make and a setup callback, time advances through Engine.Frame and Engine.Run, and printed text
 * collects in Printed. One test instead runs a whole Game from a command script. The frame time
 * these tests imply is one thirtieth of a second: a 0.1 second Timer loses a third per Update, and
 * FPSMonitor reports 30. PlatformExtraInfo cases each build their own FreshGame through
 * PlatformExtraInfoWith.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void TheStartWaitsForItsDelayAndThePreloadThenLoadsTheStore()
	{
		using (Game TheGame = new Game())
		{
			// Splitting at the "> show" echoes gives three pieces: the output before the first
			// show, the first listing plus what the 0.2 second wait printed, and the second
			// listing. The preload is done by 4.9 seconds, but the delay elapses only between 4.9
			// and 5.1 seconds, and the store scene replaces STARTUP only after that.
			string[] Shows = TheGame.Run("wait 4.9;show;wait 0.2;show").Split("> show");
			Assert.Contains("preload complete", Shows[0]);
			Assert.DoesNotContain("delay elapsed", Shows[0]);
			Assert.Contains("scenes: Scene-STARTUP", Shows[1]);
			Assert.Contains("delay elapsed", Shows[1]);
			Assert.Contains("scenes: Scene-StoreUI", Shows[2]);
		}
	}
}

public class CoreTests : EngineTest
{
	[Fact]
	public void StartWithoutAStartSceneOnlyWaitsItsDelay()
	{
		Application.LoadLevel("Test-First");
		Engine.Frame();
		Make<QuavaVoStartup>("Startup", S => S.m_MinimumDelay = 1);
		Engine.Run(0.9f);
		Assert.DoesNotContain("delay elapsed", Printed);
		Engine.Run(0.2f);
		Assert.Contains("delay elapsed", Printed);
		// Even a frame after the one second delay, Test-First is still the only scene, since this
		// startup has no start scene to move on to.
		Engine.Frame();
		Assert.Equal(new[] { "Test-First" }, Engine.LoadedScenes);
	}

	[Fact]
	public void MessengerReachesTheObjectItsChildrenAndAllListenersAndAnswersThroughRef()
	{
		GameObject Parent = new GameObject("Parent");
		GameObject Child = new GameObject("Child");
		Child.transform.parent = Parent.transform;
		int Heard = 0;
		Callback<int> Listener = (ref int Value) => { Heard += Value; Value = 7; };
		Messenger<int>.AddListener(Child, "TestPing", Listener);

		// A broadcast from the parent reaches the listener on its child. Heard gains 1, and the 7
		// the listener writes comes back in Argument, though the call returns false.
		int Argument = 1;
		Assert.False(Messenger<int>.Broadcast(Parent, "TestPing", ref Argument));
		Assert.Equal(1, Heard);
		Assert.Equal(7, Argument);
		Argument = 1;
		// With the trailing true the child is not reached, so Heard stays 1.
		Messenger<int>.Broadcast(Parent, "TestPing", ref Argument, true);
		Assert.Equal(1, Heard);
		Argument = 2;
		// BroadcastToAllListeners does not go through the object tree. It adds 2, so Heard is 3,
		// and it returns true.
		Assert.True(Messenger<int>.BroadcastToAllListeners("TestPing", ref Argument));
		Assert.Equal(3, Heard);

		bool WrongSignature = false;
		// The message was registered with an int argument, so broadcasting it with a bool throws.
		Assert.Throws<Exception>(() => Messenger<bool>.Broadcast(Child, "TestPing", ref WrongSignature));

		Messenger<int>.RemoveListener(Child, "TestPing", Listener);
		Assert.False(Messenger<int>.BroadcastToAllListeners("TestPing", ref Argument));
		Assert.Equal(3, Heard);

		// The argument-free Messenger follows the same rules. Of its four sends, only the plain
		// parent broadcast and the first send to all listeners are heard, so Poked ends at 2.
		int Poked = 0;
		Callback Poke = () => Poked++;
		Messenger.AddListener(Child, "TestPoke", Poke);
		Messenger.Broadcast(Parent, "TestPoke");
		Messenger.Broadcast(Parent, "TestPoke", true);
		Messenger.BroadcastToAllListeners("TestPoke");
		Messenger.RemoveListener(Child, "TestPoke", Poke);
		Messenger.BroadcastToAllListeners("TestPoke");
		Assert.Equal(2, Poked);
	}

	[Fact]
	public void TimerCountsDownByTheFrameTime()
	{
		// With a 1/30 second frame, one Update leaves 0.1 - 0.0333 = 0.0667 seconds, a ratio of
		// 2/3. The third Update reaches zero and elapses the timer, and the fourth stops it
		// running.
		Timer Countdown = new Timer(0.1f, false);
		Assert.True(Countdown.GetIsRunning());
		Countdown.Update();
		Assert.Equal(2.0f / 3.0f, Countdown.GetRemainingRatio(), 3);
		Countdown.Update();
		Countdown.Update();
		Assert.True(Countdown.GetIsElapsed());
		Countdown.Update();
		Assert.False(Countdown.GetIsRunning());

		// Reset refills the timer to the new length, so the ratio is 1. SetRemaining 0.5 of a 1.0
		// length then gives 0.5.
		Countdown.SetLength(1.0f);
		Countdown.Reset();
		Assert.Equal(1.0f, Countdown.GetRemainingRatio());
		Countdown.SetRemaining(0.5f);
		Assert.Equal(0.5f, Countdown.GetRemainingRatio());
		Countdown.Elapse();
		Assert.True(Countdown.GetIsElapsed());
		// A true second argument yields a timer that is already elapsed at construction.
		Assert.True(new Timer(1.0f, true).GetIsElapsed());
	}

	[Fact]
	public void MakeSingletonKeepsTheFirstOfANameAcrossLoadsAndPlatformExcluderRemovesItsObject()
	{
		MakeSingleton First = new GameObject("TestSingleton").AddComponent<MakeSingleton>();
		MakeSingleton Second = new GameObject("TestSingleton").AddComponent<MakeSingleton>();
		// The second component on an object of the same name is destroyed at once. The checks use
		// null == because Unity's overloaded equality treats a destroyed object as null.
		Assert.True(null == Second);
		// After a frame, the excluder for ANDROID has removed its object while the IOS one
		// remains, so the engine here counts as ANDROID.
		PlatformExcluder Excluded = Make<PlatformExcluder>("Excluded", E => E.m_ExcludeFromPlatforms = new[] { PlatformExtraInfo.Platform.ANDROID });
		PlatformExcluder Kept = Make<PlatformExcluder>("Kept", E => E.m_ExcludeFromPlatforms = new[] { PlatformExtraInfo.Platform.IOS });
		Engine.Frame();
		Assert.True(null == Excluded);
		Assert.True(null != Kept);

		// Loading another level keeps the singleton and drops the ordinary object.
		Application.LoadLevel("Test-Second");
		Engine.Frame();
		Assert.True(null != First);
		Assert.True(null == Kept);

		// Once the first singleton is gone, its name is free, and a new one survives.
		UnityEngine.Object.DestroyImmediate(First.gameObject);
		Assert.True(null != new GameObject("TestSingleton").AddComponent<MakeSingleton>());
	}

	[Fact]
	public void LoadExtraScenesLoadsItsScenesInTurnOrTheNextLevel()
	{
		int Loaded = 0;
		Callback OnLoaded = () => Loaded++;
		GameObject Listener = new GameObject("Listener");
		// DontDestroyOnLoad keeps the listener object, and with it the registration, through the
		// scene loads that follow.
		UnityEngine.Object.DontDestroyOnLoad(Listener);
		Messenger.AddListener(Listener, "ExtraScenesLoaded", OnLoaded);
		Make<LoadExtraScenes>("Loader", L => { L.m_Scenes = new[] { "Test-First", "Test-Second" }; L.m_Delay = 0.5f; });
		// Nothing loads before the 0.5 second delay. After 2.4 seconds, both scenes' objects exist
		// and ExtraScenesLoaded has been announced exactly once.
		Engine.Run(0.4f);
		Assert.DoesNotContain(Engine.Objects, O => O.name == "FirstSceneObject");
		Engine.Run(2.0f);
		Assert.Equal(1, Loaded);
		Assert.Equal(2, Engine.Objects.Count(O => O.name == "FirstSceneObject" || O.name == "SecondSceneObject"));

		Application.LoadLevel("Test-Second");
		Engine.Frame();
		// With an empty scene list it loads the next level instead. From Test-Second that is
		// Test-First, which becomes the only loaded scene.
		Make<LoadExtraScenes>("Loader", L => L.m_Scenes = new string[0]);
		Engine.Run(0.2f);
		Assert.Equal(new[] { "Test-First" }, Engine.LoadedScenes);
		Messenger.RemoveListener(Listener, "ExtraScenesLoaded", OnLoaded);
	}

	[Fact]
	public void FPSMonitorMeasuresTheFrameRateAndDisableIfLowFPSActsBelowItsMinimum()
	{
		DisableIfLowFPS Disabled = Make<DisableIfLowFPS>("Demanding", D => D.m_MinFPSRequired = 40.0f);
		DisableIfLowFPS Enabled = Make<DisableIfLowFPS>("Modest", D => D.m_MinFPSRequired = 20.0f);
		// One second at the 30 frames per second measured here disables the object that needs 40
		// and leaves the one that needs 20 active.
		Engine.Run(1.0f);
		Assert.Equal(30.0f, FPSMonitor.GetFPSMonitor().GetFPS(), 1);
		Assert.False(Disabled.gameObject.active);
		Assert.True(Enabled.gameObject.active);
	}

	[Fact]
	public void GameObjectPoolManagerReusesItsObjects()
	{
		GameObject Prefab = Engine.Prefab(() => new GameObject("Pooled"));
		GameObject Destroyed = null;
		Callback<GameObject> OnDestroyed = (ref GameObject Target) => Destroyed = Target;
		GameObject Listener = new GameObject("Listener");
		Messenger<GameObject>.AddListener(Listener, "ObjectDestroyed", OnDestroyed);
		new GameObject("Pools").AddComponent<GameObjectPoolManager>();

		// Destroy only deactivates a pooled object and announces ObjectDestroyed, which a listener
		// outside its hierarchy hears. The next Instantiate hands the same object back, and with
		// the pool then empty, another call makes a new one.
		GameObjectPoolManager.Preallocate(Prefab, 1);
		GameObject First = GameObjectPoolManager.Instantiate(Prefab, new Vector3(1, 2, 3), Quaternion.identity);
		Assert.True(First.active);
		Assert.Equal(new Vector3(1, 2, 3), First.transform.position);
		GameObjectPoolManager.Destroy(First);
		Assert.Same(First, Destroyed);
		Assert.False(First.active);
		Assert.Same(First, GameObjectPoolManager.Instantiate(Prefab));
		GameObject Second = GameObjectPoolManager.Instantiate(Prefab);
		Assert.NotSame(First, Second);
		GameObjectPoolManager.DestroyObject(Second);
		Assert.Same(Second, Destroyed);
		Messenger<GameObject>.RemoveListener(Listener, "ObjectDestroyed", OnDestroyed);
	}

	[Fact]
	public void GameObjectHelpersFindChildrenAndParentsAndLockPositionToYPinsTheHeight()
	{
		GameObject Root = new GameObject("Root");
		Root.AddComponent<MeshRenderer>();
		GameObject Middle = new GameObject("Middle");
		Middle.transform.parent = Root.transform;
		GameObject Leaf = new GameObject("Leaf");
		Leaf.transform.parent = Middle.transform;
		Leaf.AddComponent<AudioSource>();
		// FindChildRecursive reaches the grandchild. GetComponentInSpecificChild finds the leaf
		// from its parent but not from the root, so it looks only at direct children.
		// GetComponentInParentRecursive climbs two levels to the root.
		Assert.Same(Leaf.transform, GameObjectHelpers.FindChildRecursive(Root.transform, "Leaf"));
		Assert.Null(GameObjectHelpers.FindChildRecursive(Root.transform, "Nobody"));
		Assert.NotNull(GameObjectHelpers.GetComponentInSpecificChild<AudioSource>(Middle, "Leaf"));
		Assert.Null(GameObjectHelpers.GetComponentInSpecificChild<AudioSource>(Root, "Leaf"));
		Assert.Same(Root.GetComponent<MeshRenderer>(), GameObjectHelpers.GetComponentInParentRecursive<MeshRenderer>(Leaf));

		// After one frame, LockPositionToY sets only the height to 2 and keeps x and z.
		Leaf.AddComponent<LockPositionToY>().m_Y = 2.0f;
		Leaf.transform.position = new Vector3(1, 5, 3);
		Engine.Frame();
		Assert.Equal(new Vector3(1, 2, 3), Leaf.transform.position);
	}

	private class Cleaner : ActOnDisable
	{
		public int m_Actions;

		protected override void OnDisableAction()
		{
			m_Actions++;
		}
	}

	[Fact]
	public void ActOnDisableActsWhenDisabledButNotWhileQuittingOrAfterASceneLoad()
	{
		Cleaner Plain = new GameObject("Plain").AddComponent<Cleaner>();
		Plain.enabled = false;
		Assert.Equal(1, Plain.m_Actions);

		// After OnApplicationQuit, disabling no longer triggers the action.
		Cleaner Quitting = new GameObject("Quitting").AddComponent<Cleaner>();
		Quitting.OnApplicationQuit();
		Quitting.enabled = false;
		Assert.Equal(0, Quitting.m_Actions);

		Cleaner Loaded = new GameObject("Loaded").AddComponent<Cleaner>();
		string Scene = "Test-First";
		// A PostSceneLoad message to the object has the same effect, even when the disable comes
		// from deactivating the whole object.
		Messenger<string>.Broadcast(Loaded.gameObject, "PostSceneLoad", ref Scene);
		Loaded.gameObject.active = false;
		Assert.Equal(0, Loaded.m_Actions);
	}

	[Fact]
	public void RandomMaterialAndRandomAnimOffsetVaryTheirObjects()
	{
		Material Original = new Material();
		Material[] Choices = { new Material(), new Material() };
		// RandomMaterial has already swapped the renderer's first material for one of Choices when
		// Make returns, before any frame.
		RandomMaterial Varied = Make<RandomMaterial>("Varied", R =>
		{
			R.gameObject.AddComponent<MeshRenderer>().materials = new[] { Original };
			R._materials = Choices;
		});
		Assert.Contains(Varied.GetComponent<Renderer>().materials[0], Choices);

		AnimationClip Clip = new AnimationClip("Swim", 2.0f);
		RandomAnimOffset Offset = Make<RandomAnimOffset>("Swimmer", R => R.gameObject.AddComponent<Animation>().clip = Clip);
		// After a frame, the clip's speed lies between 0.8 and 1.3 and differs from 1, and its
		// normalized time lies within the clip.
		Engine.Frame();
		AnimationState State = Offset.animation["Swim"];
		Assert.InRange(State.speed, 0.8f, 1.3f);
		Assert.NotEqual(1.0f, State.speed);
		Assert.InRange(State.normalizedTime, 0.0f, 1.0f);
	}

	// PlatformExtraInfo keeps its first instance's settings in statics, so each case runs on its own
	// copy of the engine and the game.
	private static Func<string, object> PlatformExtraInfoWith(string BundleID, bool TestMode, bool SimulateOffline)
	{
		FreshGame Fresh = new FreshGame();
		// The second instance, with a different bundle ID, is made after the first. The test
		// expects every answer to come from the first.
		for (int Instance = 0; Instance < 2; ++Instance)
		{
			Fresh.Make("PlatformExtraInfo", Info =>
			{
				FreshGame.Set(Info, "m_BundleID", 0 == Instance ? BundleID : "second.kong");
				FreshGame.Set(Info, "m_TestMode", TestMode);
				FreshGame.Set(Info, "m_TestPlatform", "IOS");
				FreshGame.Set(Info, "m_SimulateOffline", SimulateOffline);
			});
		}
		return Method => Fresh.Call("PlatformExtraInfo", Method);
	}

	[Fact]
	public void PlatformExtraInfoAnswersFromItsFirstInstance()
	{
		// Outside test mode, m_TestPlatform is ignored: the .am bundle ID gives AMAZON_ANDROID and
		// the matching store answers, and without simulated offline the internet is reachable.
		Func<string, object> Amazon = PlatformExtraInfoWith("com.studio.game.am", false, false);
		Assert.Equal(true, Amazon("IsAmazonStore"));
		Assert.Equal(false, Amazon("IsKongregate"));
		Assert.Equal("AMAZON_ANDROID", Amazon("GetPlatform").ToString());
		Assert.Equal(true, Amazon("IsInternetReachable"));
		Assert.Equal("com.studio.game.am", Amazon("GetBundleID"));

		// In test mode, GetPlatform returns m_TestPlatform and SimulateOffline makes the internet
		// unreachable. The .fb bundle ID still marks the build as Facebook.
		Func<string, object> Test = PlatformExtraInfoWith("com.studio.game.fb", true, true);
		Assert.Equal(true, Test("IsFacebook"));
		Assert.Equal(true, Test("IsTestMode"));
		Assert.Equal("IOS", Test("GetPlatform").ToString());
		Assert.Equal(false, Test("IsInternetReachable"));
	}
}
