/*
 * Builds small levels in this process and checks how the game's spawning, combat, movement and
 * proximity scripts behave over simulated time. Most tests make prefabs, pool them in a swarm item
 * manager through Manager and spawn from the pool. They then advance time with Engine.Run or
 * Engine.Frame and check positions, active flags and what Census, HitPointsOf or a Messenger
 * listener heard. Most steps go through Messenger, either to one object or to every listener, and
 * pausing the world is the PauseWorld message that Pause sends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests : EngineTest
{
	/// <summary>
	/// These are the physics layers the units sit on. Masks below are built as 1 &lt;&lt; layer, so
	/// the germ mask is 1024.
	/// </summary>
	private const int s_WarriorLayer = 9;
	private const int s_GermLayer = 10;
	private const int s_CoatingLayer = 11;

	// What the spawn messages told: the spawned, the destroyed and the spawners' count changes.
	private class Census
	{
		public int m_Spawned;
		public int m_Destroyed;
		/// <summary>
		/// Sums the signed changes that spawners report, so it tracks how many spawns they still
		/// have to make: 5 once announced, 3 after a batch of 2.
		/// </summary>
		public int m_SpawnerChange;

		public Census()
		{
			GameObject Listener = new GameObject("Census");
			Messenger<Spawnable>.AddListener(Listener, "SpawnableSpawned", (ref Spawnable Made) => m_Spawned++);
			Messenger<Spawnable>.AddListener(Listener, "SpawnableDestroyed", (ref Spawnable Gone) => m_Destroyed++);
			Messenger<Spawnable, int>.AddListener(Listener, "SpawnerSpawnCountChanged", (ref Spawnable Prefab, ref int Change) => m_SpawnerChange += Change);
		}
	}

	// A level seen from above: a camera over a walkable 40 by 40 square.
	private static void Ground()
	{
		Engine.WalkableArea = new Rect(-20, -20, 40, 40);
		GameObject Eye = new GameObject("Eye");
		Eye.tag = "MainCamera";
		Eye.transform.position = new Vector3(0, 50, 0);
		Eye.transform.rotation = Quaternion.AngleAxis(90.0f, new Vector3(1, 0, 0));
		Eye.AddComponent<Camera>().orthographicSize = 20.0f;
	}

	/// <summary>
	/// Makes a pooled unit prefab on the given layer with a trigger sphere. Culling is off unless
	/// Setup turns it on, so units are not removed for being away from a player.
	/// </summary>
	private static GameObject Unit(string Name, int Layer, Action<GameObject> Setup = null)
	{
		return Item(Name, Prefab =>
		{
			Prefab.layer = Layer;
			Prefab.AddComponent<Spawnable>().m_CullWhenOutOfProximity = false;
			Prefab.AddComponent<SphereCollider>().isTrigger = true;
			if (null != Setup)
			{
				Setup(Prefab);
			}
		});
	}

	/// <summary>
	/// Makes a spawner for Prefab. Unless Setup changes it, the spawner makes 5 in batches of 2
	/// exactly 1 s apart, starts triggered and listens for no named messages.
	/// </summary>
	private static Spawner MakeSpawner(GameObject Prefab, Action<Spawner> Setup)
	{
		return Make<Spawner>("Spawner", S =>
		{
			S.m_SpawnablePrefab = Prefab.GetComponent<Spawnable>();
			S.m_SpawnCount = 5;
			S.m_BatchSize = 2;
			S.m_BatchIntervalMin = 1.0f;
			S.m_BatchIntervalMax = 1.0f;
			S.m_IsTriggered = true;
			S.m_SpawnMessage = string.Empty;
			S.m_CanSpawnMessage = string.Empty;
			Setup(S);
		});
	}

	private static void Pause(bool IsPaused)
	{
		Messenger<bool>.BroadcastToAllListeners("PauseWorld", ref IsPaused);
	}

	/// <summary>
	/// Answer starts false, so when no listener answers, the result is false.
	/// </summary>
	private static bool CanSpawn(string Message)
	{
		bool Answer = false;
		Messenger<bool>.BroadcastToAllListeners(Message, ref Answer);
		return Answer;
	}

	[Fact]
	public void ASpawnerSpawnsBatchesWhileTriggeredWithinTheSwarmLimit()
	{
		// The pool caps blobs at 3, fewer than the spawner's 5, and that cap is what limits the
		// later batches.
		GameObject Blob = Unit("Blob", 0);
		Manager(M => { }, Pooled(Blob, 3, 0));
		Census Counted = new Census();
		MakeSpawner(Blob, S => { S.m_SpawnMessage = "TestSpawn"; S.m_CanSpawnMessage = "TestCanSpawn"; });
		// Nothing spawns until ExtraScenesLoaded, and the spawner then reports its full count of
		// 5.
		Engine.Run(2.0f);
		Assert.Equal(0, Counted.m_Spawned);
		Messenger.BroadcastToAllListeners("ExtraScenesLoaded");
		Assert.Equal(5, Counted.m_SpawnerChange);
		// The first batch waits the 1 s interval: there are none at 0.9 s and 2 by 1.1 s, leaving
		// 3 to spawn. The new blobs appear within 0.5 of the spawner at the origin.
		Engine.Run(0.9f);
		Assert.Equal(0, Counted.m_Spawned);
		Engine.Run(0.2f);
		Assert.Equal(2, Counted.m_Spawned);
		Assert.Equal(3, Counted.m_SpawnerChange);
		Assert.All(Engine.Objects.Where(O => O.name == "Blob(Clone)" && O.active), O => Assert.InRange(Vector3.Distance(O.transform.position, Vector3.zero), 0.0f, 0.5f));

		// Paused time does not count toward the interval. After resuming, the next batch of 2
		// yields only 1 because the pool holds 3, and nothing more spawns while the pool is full.
		Pause(true);
		Engine.Run(2.0f);
		Assert.Equal(2, Counted.m_Spawned);
		Pause(false);
		Engine.Run(1.0f);
		Assert.Equal(3, Counted.m_Spawned);
		Assert.False(CanSpawn("TestCanSpawn"));
		Engine.Run(2.0f);
		Assert.Equal(3, Counted.m_Spawned);

		// Freeing the pool lets TestSpawn spawn the remaining 2 at once. That makes 5 in all, and
		// the count drops to 0 (5 - 2 - 1 - 2). The exhausted spawner then answers false and
		// spawns nothing more.
		foreach (GameObject Spawned in Engine.Objects.Where(O => O.name == "Blob(Clone)" && O.active))
		{
			Utilities.DestroyGameObject(Spawned.transform);
		}
		Assert.True(CanSpawn("TestCanSpawn"));
		Messenger.BroadcastToAllListeners("TestSpawn");
		Engine.Frame();
		Assert.Equal(5, Counted.m_Spawned);
		Assert.Equal(0, Counted.m_SpawnerChange);
		Assert.False(CanSpawn("TestCanSpawn"));
		Engine.Run(3.0f);
		Assert.Equal(5, Counted.m_Spawned);
	}

	[Fact]
	public void ASpawnerResetsIsTriggeredByProximityAndCountsWhatItWillNotSpawn()
	{
		// Here the pool holds 2. Capped tries a batch of 3 and, with retry off, still takes all 3
		// from its count, so the total is 6 + 2 - 3 even though only 2 spawned. Nest is
		// untriggered and spawns nothing yet.
		GameObject Blob = Unit("Blob", 0);
		Manager(M => { }, Pooled(Blob, 2, 0));
		Census Counted = new Census();
		Spawner Capped = MakeSpawner(Blob, S => { S.m_RetryIfCapped = false; S.m_BatchSize = 3; S.m_SpawnCount = 6; });
		Spawner Nest = MakeSpawner(Blob, S => { S.m_IsTriggered = false; S.m_IsProximityTriggerable = true; S.m_AutoResetWhenExhausted = true; S.m_SpawnCount = 2; S.m_BatchSize = 1; });
		Messenger.BroadcastToAllListeners("ExtraScenesLoaded");
		Engine.Run(1.5f);
		Assert.Equal(0, Counted.m_Spawned);
		Engine.Run(0.1f);
		Assert.Equal(2, Counted.m_Spawned);
		Assert.Equal(6 + 2 - 3, Counted.m_SpawnerChange);

		// Reset adds 6 to the total, and destroying the spawner takes 6 away again.
		Messenger.Broadcast(Capped.gameObject, "Reset");
		Assert.Equal(6 + 2 - 3 + 6, Counted.m_SpawnerChange);
		UnityEngine.Object.DestroyImmediate(Capped.gameObject);
		Assert.Equal(6 + 2 - 3, Counted.m_SpawnerChange);

		foreach (GameObject Spawned in Engine.Objects.Where(O => O.name == "Blob(Clone)" && O.active))
		{
			Utilities.DestroyGameObject(Spawned.transform);
		}
		// With Capped gone and Nest untriggered, nothing spawns until Nest hears that its
		// proximity was entered. Each entry gives a batch of 1, and nothing comes while the
		// proximity is exited. Once its 2 are used, the auto reset adds 2 back: 5 - 1 - 1 + 2.
		Engine.Run(2.0f);
		Assert.Equal(2, Counted.m_Spawned);
		Messenger.Broadcast(Nest.gameObject, "SpawnerProximityEntered");
		Engine.Run(1.1f);
		Assert.Equal(3, Counted.m_Spawned);
		Messenger.Broadcast(Nest.gameObject, "SpawnerProximityExited");
		Engine.Run(2.0f);
		Assert.Equal(3, Counted.m_Spawned);
		Messenger.Broadcast(Nest.gameObject, "SpawnerProximityEntered");
		Engine.Run(1.1f);
		Assert.Equal(4, Counted.m_Spawned);
		Assert.Equal(6 + 2 - 3 - 1 - 1 + 2, Counted.m_SpawnerChange);
	}

	[Fact]
	public void ASpawnableIsCulledOutOfThePlayersProximityAndHandsOnItsAgentsStates()
	{
		Ground();
		BasicEffect Puff = Item("Puff", P => P.AddComponent<BasicEffect>()).GetComponent<BasicEffect>();
		GameObject Blob = Unit("Blob", 0, P =>
		{
			P.GetComponent<Spawnable>().m_CullWhenOutOfProximity = true;
			// Proximity checks run every 5 s exactly, so a blob that is out of range waits for its
			// first check unless an early check is asked for.
			P.GetComponent<Spawnable>().m_MinProximityCheckInterval = 5.0f;
			P.GetComponent<Spawnable>().m_MaxProximityCheckInterval = 5.0f;
			P.GetComponent<Spawnable>().m_SpawnBasicEffect = Puff;
			P.AddComponent<DirectableNavMeshAgent>();
			FidgetingNavMeshAgent Fidget = P.AddComponent<FidgetingNavMeshAgent>();
			Fidget.m_InitialUpdateState = FidgetingNavMeshAgent.UpdateState.Moving;
			Fidget.m_MinIdleDestinationDistance = 0.01f;
			Fidget.m_MaxIdleDestinationDistance = 0.01f;
		});
		Manager(M => { }, Pooled(Blob, 5, 0), Pooled(Puff.gameObject, 5, 0));
		Census Counted = new Census();
		// The player's trigger sphere has radius 10, so only Near at x 2 starts inside; Far at x
		// 15 and Early at z 15 are outside.
		GameObject Player = new GameObject("Player");
		Player.AddComponent<SphereCollider>().radius = 10.0f;
		Player.AddComponent<ProximityTriggerer>();

		Spawnable Near = Spawnable.Spawn(Blob.GetComponent<Spawnable>(), new Vector3(2, 0, 0), Quaternion.identity);
		Spawnable Far = Spawnable.Spawn(Blob.GetComponent<Spawnable>(), new Vector3(15, 0, 0), Quaternion.identity);
		Spawnable Early = Spawnable.Spawn(Blob.GetComponent<Spawnable>(), new Vector3(0, 0, 15), Quaternion.identity);
		Assert.Equal(3, Counted.m_Spawned);
		// Each spawn plays the Puff effect, which gives 3 active Puffs.
		Assert.Equal(3, Count("Puff", true));
		Early.PerformEarlyProximityCheck();
		Engine.Run(1.1f);
		Assert.True(Early.GetIsCulled());
		Assert.False(Early.gameObject.active);
		Assert.Equal(1, Counted.m_Destroyed);
		// A ProximityExited message culls Near without waiting for a check.
		Messenger.Broadcast(Near.gameObject, "ProximityExited");
		Assert.True(Near.GetIsCulled());
		// Another 4 s takes the time past the 5 s check, which culls Far. Each cull counts as a
		// destroy, so there are 3 in all.
		Engine.Run(4.0f);
		Assert.True(Far.GetIsCulled());
		Assert.Equal(3, Counted.m_Destroyed);

		// A spawn at the origin lies within the player's sphere. Its agents' destinations and
		// fidget state are set and read back through the Spawnable, and the getters return true
		// here.
		Spawnable Leader = Spawnable.Spawn(Blob.GetComponent<Spawnable>(), Vector3.zero, Quaternion.identity);
		Assert.False(Leader.GetIsCulled());
		Leader.SetDirectableNavMeshAgentDestinations(new List<Vector3> { new Vector3(5, 0, 5), new Vector3(6, 0, 6) });
		List<Vector3> Destinations = null;
		Assert.True(Leader.GetDirectableNavMeshAgentDestinations(ref Destinations));
		Assert.Equal(2, Destinations.Count);
		Leader.SetFidgetingNavMeshAgentUpdateState(FidgetingNavMeshAgent.UpdateState.Idle);
		FidgetingNavMeshAgent.UpdateState State = FidgetingNavMeshAgent.UpdateState.Moving;
		Assert.True(Leader.GetFidgetingNavMeshAgentUpdateState(ref State));
		Assert.Equal(FidgetingNavMeshAgent.UpdateState.Idle, State);
		Leader.SetDirectableNavMeshAgentDestination(new Vector3(1, 0, 1));
		Vector3 Destination = Vector3.zero;
		Assert.True(Leader.GetDirectableNavMeshAgentDestination(ref Destination));
		Assert.Equal(new Vector3(1, 0, 1), Destination);
	}

	private static BasicEffect Blank(string Name)
	{
		return Item(Name, P => P.AddComponent<BasicEffect>()).GetComponent<BasicEffect>();
	}

	// Germs (victims with hit points), mites (victims of another kind) and warriors (attackers of
	// germs and of the coating that germs leave), pooled by a swarm item manager.
	private class Armies
	{
		/// <summary>
		/// Effect prefabs for hits, damage and death, each pooled as its own item.
		/// </summary>
		public BasicEffect m_Hit = Blank("Hit");
		public BasicEffect m_Hurt = Blank("Hurt");
		public BasicEffect m_Death = Blank("Death");
		public GameObject m_Germ;
		public GameObject m_Mite;
		public GameObject m_Coating;
		public GameObject m_Warrior;

		/// <summary>
		/// Every army prefab, effects included, goes into one manager that pools up to 10 of each
		/// and starts none inactive. GermSetup and WarriorSetup add test-specific parts to the
		/// prefabs before they are pooled.
		/// </summary>
		public Armies(Action<GameObject> GermSetup = null, Action<GameObject> WarriorSetup = null)
		{
			Ground();
			// Coating can hold up to 10 hit points but starts with only 1.
			m_Coating = Unit("Coating", s_CoatingLayer, P => Wounded(P, 10, 1));
			m_Germ = Unit("Germ", s_GermLayer, P =>
			{
				Wounded(P, 3, 3);
				P.AddComponent<NavMeshAgent>().speed = 2.0f;
				P.AddComponent<DirectableNavMeshAgent>();
				if (null != GermSetup)
				{
					GermSetup(P);
				}
			});
			// Mites share the germ layer and hit points, but no AttackInfo names their prefab.
			m_Mite = Unit("Mite", s_GermLayer, P => Wounded(P, 3, 3));
			m_Warrior = Unit("Warrior", s_WarriorLayer, P =>
			{
				P.AddComponent<NavMeshAgent>().speed = 5.0f;
				P.AddComponent<DirectableNavMeshAgent>();
				Attacker Fighter = P.AddComponent<Attacker>();
				Fighter.m_AttackInfos = new[]
				{
					new Attacker.AttackInfo { m_VictimPrefab = m_Germ.GetComponent<Victim>(), m_AttackBasicEffect = m_Hit, m_AttackDamage = 1 },
					new Attacker.AttackInfo { m_VictimPrefab = m_Coating.GetComponent<Victim>(), m_AttackBasicEffect = m_Hit, m_AttackDamage = 1 },
				};
				Fighter.m_TargetingVisionRadius = 6.0f;
				Fighter.m_TargetVictimFrequency = 0.5f;
				Fighter.m_SeekVictimFrequency = 0.2f;
				if (null != WarriorSetup)
				{
					WarriorSetup(P);
				}
			});
			Manager(M => { }, Pooled(m_Germ, 10, 0), Pooled(m_Mite, 10, 0), Pooled(m_Coating, 10, 0), Pooled(m_Warrior, 10, 0),
				Pooled(m_Hit.gameObject, 10, 0), Pooled(m_Hurt.gameObject, 10, 0), Pooled(m_Death.gameObject, 10, 0));
		}

		/// <summary>
		/// HitPoints is looked up, not added, after Victim is added, so this relies on the prefab
		/// already having a HitPoints once Victim is added.
		/// </summary>
		private void Wounded(GameObject Prefab, int Max, int Initial)
		{
			Prefab.AddComponent<Victim>();
			HitPoints Points = Prefab.GetComponent<HitPoints>();
			Points.m_MaxHitPoints = Max;
			Points.m_InitialHitPoints = Initial;
			Points.m_TakeDamageBasicEffect = m_Hurt;
			Points.m_DeathBasicEffect = m_Death;
		}

		public GameObject Spawn(GameObject Prefab, float X, float Z)
		{
			return Spawnable.Spawn(Prefab.GetComponent<Spawnable>(), new Vector3(X, 0, Z), Quaternion.identity).gameObject;
		}
	}

	private static int HitPointsOf(GameObject Unit)
	{
		// Starts at -1, so a unit that does not answer GetHitPoints reads as -1.
		int Points = -1;
		Messenger<int>.Broadcast(Unit, "GetHitPoints", ref Points);
		return Points;
	}

	[Fact]
	public void AnAttackerHuntsAMatchingVictimInSightAndDamagesItUntilItDies()
	{
		// The mite at (1,1) is nearer than the germ at (4,0) but does not match any attack info.
		// The second germ, at z 15, is beyond the 6 unit vision.
		Armies Sides = new Armies();
		GameObject Warrior = Sides.Spawn(Sides.m_Warrior, 0, 0);
		GameObject Mite = Sides.Spawn(Sides.m_Mite, 1, 1);
		GameObject Germ = Sides.Spawn(Sides.m_Germ, 4, 0);
		GameObject Far = Sides.Spawn(Sides.m_Germ, 0, 15);
		int Died = 0;
		Messenger.AddListener(Germ, "AboutToDie", () => Died++);

		// While the world is paused, the warrior keeps still.
		Pause(true);
		Engine.Run(1.0f);
		Assert.Equal(Vector3.zero, Warrior.transform.position);
		Pause(false);
		Messenger.Broadcast(Warrior, "TargetVictim");
		Engine.Run(0.3f);
		Assert.True(Warrior.transform.position.x > 0.3f);
		// The germ's 3 hit points, at 1 damage a hit, are gone within 1.8 s. The unmatched mite
		// and the distant germ keep all 3 of theirs.
		Engine.Run(1.5f);
		Assert.Equal(1, Died);
		Assert.False(Germ.active);
		Assert.Equal(3, HitPointsOf(Mite));
		Assert.Equal(3, HitPointsOf(Far));
		Assert.True(Count("Hit", true) + Count("Hit", false) > 0);
		Assert.True(Count("Death", true) + Count("Death", false) > 0);
		// With its victim dead, the warrior stays within 0.5 of where it stopped.
		Vector3 Resting = Warrior.transform.position;
		Engine.Run(1.0f);
		Assert.True(Vector3.Distance(Resting, Warrior.transform.position) < 0.5f);
	}

	[Fact]
	public void AVictimTellsItsAttackersOfItsCoatingSoTheyTurnOnTheCoating()
	{
		Armies Sides = new Armies();
		GameObject Warrior = Sides.Spawn(Sides.m_Warrior, 0, 0);
		GameObject Germ = Sides.Spawn(Sides.m_Germ, 5, 0);
		GameObject Mite = Sides.Spawn(Sides.m_Mite, 0, 5);
		Messenger.Broadcast(Warrior, "TargetVictim");
		GameObject Coating = Sides.Spawn(Sides.m_Coating, 0, -5);
		// Told of the coating at z -5, the warrior moves toward -z. The coating's single hit point
		// is gone within 2.3 s, while the germ stays alive.
		Germ.GetComponent<Victim>().OnCoatingWall(Coating);
		Engine.Run(0.3f);
		Assert.True(Warrior.transform.position.z < -0.3f);
		Engine.Run(2.0f);
		Assert.False(Coating.active);
		Assert.True(Germ.active);

		Messenger.Broadcast(Warrior, "TargetVictim");
		Engine.Run(0.1f);
		Vector3 Before = Warrior.transform.position;
		// Passing a mite as the coating, which matches no attack info, leaves the warrior within
		// 0.5 of where it was over the next 0.5 s.
		Germ.GetComponent<Victim>().OnCoatingWall(Mite);
		Engine.Run(0.5f);
		Assert.True(Vector3.Distance(Before, Warrior.transform.position) < 0.5f);
	}

	[Fact]
	public void HitPointsStayWithinTheirLimitsAndInvincibilityShieldsThem()
	{
		Armies Sides = new Armies();
		GameObject Germ = Sides.Spawn(Sides.m_Germ, 0, 0);
		HitPoints Points = Germ.GetComponent<HitPoints>();
		// The gain of 10 is clipped to the maximum of 3. After that gain and SetHitPoints to 1,
		// two Hurt effects are active.
		Points.AlterHitPoints(10);
		Assert.Equal(3, HitPointsOf(Germ));
		int Set = 1;
		Messenger<int>.Broadcast(Germ, "SetHitPoints", ref Set);
		Assert.Equal(1, HitPointsOf(Germ));
		Assert.Equal(2, Count("Hurt", true));
		// During the 1 s of invincibility a deathblow leaves the points unchanged. MakeVincible
		// ends the invincibility early, and -5 then kills the germ, playing one Death effect.
		float Shield = 1.0f;
		Messenger<float>.Broadcast(Germ, "MakeInvincible", ref Shield);
		Points.Deathblow();
		Assert.Equal(1, HitPointsOf(Germ));
		Messenger.Broadcast(Germ, "MakeVincible");
		Points.AlterHitPoints(-5);
		Assert.False(Germ.active);
		Assert.Equal(1, Count("Death", true));

		// The pool hands back the same object with its hit points reset to 3. This time the
		// invincibility runs out after 1 s, so the deathblow at 1.1 s kills it.
		GameObject Again = Sides.Spawn(Sides.m_Germ, 0, 0);
		Assert.Same(Germ, Again);
		Assert.Equal(3, HitPointsOf(Again));
		int Delta = -1;
		Messenger<int>.Broadcast(Again, "AlterHitPoints", ref Delta);
		Assert.Equal(2, HitPointsOf(Again));
		Messenger<float>.Broadcast(Again, "MakeInvincible", ref Shield);
		Engine.Run(1.1f);
		Points.Deathblow();
		Assert.False(Again.active);
	}

	[Fact]
	public void ABombKillsTheVictimsWithinItsRadiusOnItsLayers()
	{
		Armies Sides = new Armies();
		BasicEffect Blast = Blank("Blast");
		// The bomb sits at the origin. The germ at 3 is inside its radius of 5 and dies, and the
		// germ at 8 is outside. The coating at 2 is also inside, but it is on layer 11, which the
		// mask 1 << 10 leaves out. One Blast effect plays.
		Make<Bomb>("Bomb", B => { B.m_Radius = 5.0f; B.m_AffectedLayers = 1 << s_GermLayer; B.m_FireMessage = "TestFire"; B.m_UseBasicEffect = Blast; });
		GameObject Near = Sides.Spawn(Sides.m_Germ, 3, 0);
		GameObject Far = Sides.Spawn(Sides.m_Germ, 8, 0);
		GameObject Coating = Sides.Spawn(Sides.m_Coating, 0, 2);
		Messenger.BroadcastToAllListeners("TestFire");
		Assert.False(Near.active);
		Assert.True(Far.active);
		Assert.True(Coating.active);
		Assert.Equal(1, Count("Blast", true));
	}

	[Fact]
	public void ARetreaterMovesAwayFromAMatchingAttackerInSight()
	{
		// Warriors get a vision radius of 0 here, and the retreat info is set on the germ prefab
		// before any germ spawns.
		Armies Sides = new Armies(Germ =>
		{
			Retreater Coward = Germ.AddComponent<Retreater>();
			Coward.m_VisionRadius = 5.0f;
			Coward.m_VisionFrequency = 0.5f;
		}, Warrior => Warrior.GetComponent<Attacker>().m_TargetingVisionRadius = 0.0f);
		Sides.m_Germ.GetComponent<Retreater>().m_RetreatInfos = new[] { new Retreater.RetreatInfo { m_AttackerPrefab = Sides.m_Warrior.GetComponent<Attacker>() } };
		// The germ at the origin is 2 units from the warrior and moves along -x, past -1.5 within
		// 1.5 s at speed 2. The germ at z 12, over 12 units away, stays put.
		Sides.Spawn(Sides.m_Warrior, 2, 0);
		GameObject Germ = Sides.Spawn(Sides.m_Germ, 0, 0);
		GameObject Calm = Sides.Spawn(Sides.m_Germ, 0, 12);
		Engine.Run(1.5f);
		Assert.True(Germ.transform.position.x < -1.5f);
		Assert.Equal(new Vector3(0, 0, 12), Calm.transform.position);
	}

	[Fact]
	public void AWallCoaterNearAnEdgeTurnsIntoCoatingFacingTheWall()
	{
		// Builds a wall coat effect with a 2 s audio clip; its tween child is what the test later
		// reads to check the facing.
		BasicEffect Coat = Item("Coat", P =>
		{
			GameObject Growth = new GameObject("Growth");
			Growth.transform.parent = P.transform;
			P.AddComponent<BasicEffect>().m_TweenTransform = Growth.transform;
			P.GetComponent<AudioSource>().clip = new AudioClip("Coat", 2.0f);
		}).GetComponent<BasicEffect>();
		GameObject CoatingPrefab = null;
		Armies Sides = new Armies(Germ => Germ.AddComponent<WallCoater>(), Warrior => Warrior.GetComponent<Attacker>().m_TargetingVisionRadius = 3.0f);
		WallCoater Coater = Sides.m_Germ.GetComponent<WallCoater>();
		Coater.m_CoatingSpawnable = Sides.m_Coating.GetComponent<Spawnable>();
		// The germ at 19.8 is 0.2 from the square's edge at 20, and the inland germ is 20 from
		// every edge. The germ at -19.7 is as near the other edge but already has coating 0.2
		// away. Of the three, only the first stops being active.
		Coater.m_CoatingHitPointScalar = 2.0f;
		Coater.m_MinDistanceMargin = 0.5f;
		Coater.m_WallCoatBasicEffect = Coat;
		// Pausing holds everything still while the units are placed. Meanwhile the warrior, 2.3
		// from the edge germ and inside its vision of 3, is told to target.
		Pause(true);
		GameObject Germ = Sides.Spawn(Sides.m_Germ, 19.8f, 0);
		GameObject Warrior = Sides.Spawn(Sides.m_Warrior, 17.5f, 0);
		GameObject Inland = Sides.Spawn(Sides.m_Germ, 0, 0);
		GameObject Blocked = Sides.Spawn(Sides.m_Germ, -19.7f, 5);
		Sides.Spawn(Sides.m_Coating, -19.7f, 5.2f);
		Messenger.Broadcast(Warrior, "TargetVictim");
		Pause(false);
		Engine.Run(0.5f);

		// The edge germ becomes coating exactly on the edge at x 20, with 6 hit points: its 3
		// times the scalar of 2. The coat effect's forward points along -x.
		Assert.False(Germ.active);
		GameObject Coating = Engine.Objects.Single(O => O.name == "Coating(Clone)" && O.active && O.transform.position.x > 0);
		Assert.Equal(20.0f, Coating.transform.position.x);
		Assert.Equal(6, HitPointsOf(Coating));
		Transform Facing = Engine.Objects.Single(O => O.name == "Coat(Clone)").GetComponent<BasicEffect>().m_TweenTransform;
		Assert.True(Vector3.Distance(Facing.rotation * Vector3.forward, new Vector3(-1, 0, 0)) < 0.01f);
		Assert.True(Inland.active);
		Assert.True(Blocked.active);
		Engine.Run(1.0f);
		// The warrior then moves on past x 18, toward the coating.
		Assert.True(Warrior.transform.position.x > 18.0f);
	}

	[Fact]
	public void ProducersCloneAtTheirRateAndOnDeathWithTheirLeadersWays()
	{
		// Germs clone every 1 s, 2 at a time, scaled by the clone rate. A dying germ produces
		// germs that are invincible for 1 s.
		Armies Sides = new Armies(Germ =>
		{
			Producer Cloner = Germ.AddComponent<Producer>();
			Cloner.m_MinProduceInterval = 1.0f;
			Cloner.m_MaxProduceInterval = 1.0f;
			Cloner.m_ProduceCount = 2;
			Cloner.m_AffectedByCloneRateMultiplier = true;
			OnDeathProducer Splitter = Germ.AddComponent<OnDeathProducer>();
			Splitter.m_ProducedInvincibilityTime = 1.0f;
			Germ.AddComponent<FidgetingNavMeshAgent>();
		});
		Sides.m_Germ.GetComponent<Producer>().m_SpawnablePrefab = Sides.m_Germ.GetComponent<Spawnable>();
		Sides.m_Germ.GetComponent<OnDeathProducer>().m_SpawnablePrefab = Sides.m_Germ.GetComponent<Spawnable>();
		// A multiplier of 0 keeps the leader from cloning. The label formats the multiplier with
		// x{0:F1}, so it reads x0.0 under the test's en-US culture.
		CloneRateManager Rate = Make<CloneRateManager>("CloneRateManager", C => { C.m_SpawnablePrefabs = new[] { Sides.m_Germ.GetComponent<Spawnable>() }; C.m_CloneRateMultiplier = 0.0f; });
		SpriteText Shown = Make<SpriteText>("CloneRate", T => T.Text = "x{0:F1}");
		Shown.gameObject.AddComponent<UICloneRateMultiplier>();
		Messenger.BroadcastToAllListeners("ExtraScenesLoaded");
		Assert.Equal("x0.0", Shown.Text);

		GameObject Leader = Sides.Spawn(Sides.m_Germ, 0, 0);
		Engine.Run(2.5f);
		Assert.Equal(1, Count("Germ", true));
		UnityEngine.Object.DestroyImmediate(Leader);
		// With the multiplier at 1, a fresh leader makes 2 clones by 1.1 s, giving 3 germs. A
		// clone takes the first of the leader's two destinations as its current one and the rest
		// as its list, and it also takes the Fidgeting state.
		Rate.m_CloneRateMultiplier = 1.0f;
		Leader = Sides.Spawn(Sides.m_Germ, 0, 0);
		Pause(true);
		Leader.GetComponent<Spawnable>().SetDirectableNavMeshAgentDestinations(new List<Vector3> { new Vector3(5, 0, 5), new Vector3(6, 0, 6) });
		Leader.GetComponent<Spawnable>().SetFidgetingNavMeshAgentUpdateState(FidgetingNavMeshAgent.UpdateState.Fidgeting);
		Pause(false);
		Engine.Run(1.1f);
		Assert.Equal(3, Count("Germ", true));
		GameObject Copy = Engine.Objects.First(O => O.name == "Germ(Clone)" && O.active && O != Leader);
		List<Vector3> Destinations = null;
		Assert.True(Copy.GetComponent<Spawnable>().GetDirectableNavMeshAgentDestinations(ref Destinations));
		Assert.Equal(new Vector3(6, 0, 6), Destinations.Single());
		Vector3 Destination = Vector3.zero;
		Copy.GetComponent<Spawnable>().GetDirectableNavMeshAgentDestination(ref Destination);
		Assert.Equal(new Vector3(5, 0, 5), Destination);
		Assert.Equal(FidgetingNavMeshAgent.UpdateState.Fidgeting, Copy.GetComponent<FidgetingNavMeshAgent>().GetUpdateState());

		// The dying clone is replaced, so 3 stay active. The replacement is still within its 1 s
		// of invincibility and survives a deathblow.
		Copy.GetComponent<HitPoints>().Deathblow();
		Assert.False(Copy.active);
		Assert.Equal(3, Count("Germ", true));
		GameObject Split = Engine.Objects.Last(O => O.name == "Germ(Clone)" && O.active);
		Split.GetComponent<HitPoints>().Deathblow();
		Assert.True(Split.active);
	}

	[Fact]
	public void ADirectableAgentFollowsItsOrdersUnlessPausedStoppedOrUndirectable()
	{
		Ground();
		GameObject Runner = Unit("Runner", s_WarriorLayer, P =>
		{
			P.AddComponent<NavMeshAgent>().speed = 6.0f;
			DirectableNavMeshAgent Directed = P.AddComponent<DirectableNavMeshAgent>();
			Directed.m_AutoDirectToCenterIfOffScreen = true;
			Directed.m_StuckTimeoutMin = 1.0f;
			Directed.m_StuckTimeoutMax = 1.0f;
			OffScreenDetector Detector = P.AddComponent<OffScreenDetector>();
			Detector.m_CheckIntervalMin = 0.1f;
			Detector.m_CheckIntervalMax = 0.1f;
		});
		Manager(M => { }, Pooled(Runner, 5, 0));
		GameObject Agent = Spawnable.Spawn(Runner.GetComponent<Spawnable>(), Vector3.zero, Quaternion.identity).gameObject;
		GameObject Other = Spawnable.Spawn(Runner.GetComponent<Spawnable>(), new Vector3(-10, 0, 0), Quaternion.identity).gameObject;

		// Only the agent within radius 5 of the target (3 away) is sent; the other, 13 away, stays
		// put. At speed 6 the agent covers those 3 units within the 1 s run.
		LayerMask Layers = 1 << s_WarriorLayer;
		Vector3 Target = new Vector3(3, 0, 0);
		float Radius = 5.0f;
		Messenger<LayerMask, Vector3, float>.BroadcastToAllListeners("SetNavMeshAgentsInLayersDestinationIfWithinRadius", ref Layers, ref Target, ref Radius);
		Engine.Run(1.0f);
		Assert.Equal(Target, Agent.transform.position);
		Assert.Equal(new Vector3(-10, 0, 0), Other.transform.position);

		// The middle point of this path lies outside the 40 by 40 walkable square. The first leg,
		// 6 units long, fits in the 1 s run.
		List<Vector3> Path = new List<Vector3> { new Vector3(3, 0, 6), new Vector3(30, 0, 6), new Vector3(-3, 0, 6) };
		Vector3 Begin = Agent.transform.position;
		Messenger<LayerMask, Vector3, List<Vector3>, float>.BroadcastToAllListeners("SetNavMeshAgentsInLayersDestinationsIfWithinRadius", ref Layers, ref Begin, ref Path, ref Radius);
		Engine.Run(1.0f);
		Assert.True(Vector3.Distance(new Vector3(3, 0, 6), Agent.transform.position) < 0.3f);
		// Switching movement off and then on again while paused still leaves the agent where it is
		// until the world resumes.
		bool Moving = false;
		Messenger<bool>.Broadcast(Agent, "EnableMovement", ref Moving);
		Pause(true);
		Moving = true;
		Messenger<bool>.Broadcast(Agent, "EnableMovement", ref Moving);
		Vector3 Stopped = Agent.transform.position;
		Engine.Run(1.0f);
		Assert.Equal(Stopped, Agent.transform.position);
		// In 1.5 s at speed 6 the agent can cover 9 units, yet it ends exactly on (-3,0,6), 6 from
		// the first point. So the leg toward (30,0,6) cost it no travel.
		Pause(false);
		Engine.Run(1.5f);
		Assert.Equal(new Vector3(-3, 0, 6), Agent.transform.position);

		// With directing off, the destination message is ignored.
		bool Directing = false;
		Messenger<bool>.Broadcast(Agent, "EnableDirecting", ref Directing);
		Vector3 Ignored = new Vector3(0, 0, -5);
		Messenger<Vector3>.Broadcast(Agent, "SetNavMeshAgentDestination", ref Ignored);
		Engine.Run(1.0f);
		Assert.Equal(new Vector3(-3, 0, 6), Agent.transform.position);

		// At z 30 the agent is past the 20 units the camera shows on either side, so it is flagged
		// off screen. Its directing is off, so it stays. Other is still directable and is brought
		// back below z 15 within 3 s.
		Agent.transform.position = new Vector3(0, 0, 30);
		Engine.Run(0.3f);
		Assert.True(Agent.GetComponent<OffScreenDetector>().GetIsOffScreen());
		Assert.Equal(new Vector3(0, 0, 30), Agent.transform.position);
		Other.transform.position = new Vector3(0, 0, 24);
		Engine.Run(3.0f);
		Assert.True(Other.transform.position.z < 15.0f);
	}

	[Fact]
	public void AnIdleFidgetingAgentWandersNearbyAtItsFidgetSpeed()
	{
		Ground();
		GameObject Wanderer = Unit("Wanderer", 0, P =>
		{
			P.AddComponent<NavMeshAgent>().speed = 4.0f;
			FidgetingNavMeshAgent Fidget = P.AddComponent<FidgetingNavMeshAgent>();
			// The fidget speed is 4 × 0.25 = 1, and idle destinations are 1 to 2 units away.
			Fidget.m_FidgetSpeedScalar = 0.25f;
			Fidget.m_MinIdleDestinationDistance = 1.0f;
			Fidget.m_MaxIdleDestinationDistance = 2.0f;
			Fidget.m_MinBecomingIdleTime = 0.5f;
			Fidget.m_MaxBecomingIdleTime = 0.5f;
		});
		Manager(M => { }, Pooled(Wanderer, 5, 0));
		GameObject Agent = Spawnable.Spawn(Wanderer.GetComponent<Spawnable>(), Vector3.zero, Quaternion.identity).gameObject;
		// The agent starts BecomingIdle and turns Fidgeting once its fixed 0.5 s has passed.
		FidgetingNavMeshAgent.UpdateState State = FidgetingNavMeshAgent.UpdateState.Moving;
		Messenger<FidgetingNavMeshAgent.UpdateState>.Broadcast(Agent, "GetFidgetingNavMeshAgentUpdateState", ref State);
		Assert.Equal(FidgetingNavMeshAgent.UpdateState.BecomingIdle, State);
		Engine.Run(0.6f);
		Assert.Equal(FidgetingNavMeshAgent.UpdateState.Fidgeting, Agent.GetComponent<FidgetingNavMeshAgent>().GetUpdateState());
		Assert.Equal(1.0f, Agent.GetComponent<NavMeshAgent>().speed);
		// After 5 s of fidgeting it is still within 4 of the origin, and switching to Moving
		// restores speed 4.
		Engine.Run(5.0f);
		Assert.InRange(Agent.transform.position.magnitude, 0.0f, 4.0f);
		State = FidgetingNavMeshAgent.UpdateState.Moving;
		Messenger<FidgetingNavMeshAgent.UpdateState>.Broadcast(Agent, "SetFidgetingNavMeshAgentUpdateState", ref State);
		Assert.Equal(4.0f, Agent.GetComponent<NavMeshAgent>().speed);
	}

	[Fact]
	public void ProximityTriggerersTellWhatEntersAndLeavesThem()
	{
		// The player's sphere of radius 3 sits at the origin, and the cursor's trigger sphere at z
		// 10 reports spawner proximity.
		List<string> Heard = new List<string>();
		GameObject Player = new GameObject("Player");
		Player.AddComponent<SphereCollider>().radius = 3.0f;
		ProximityTriggerer Proximity = Player.AddComponent<ProximityTriggerer>();
		GameObject Cursor = new GameObject("Cursor");
		Cursor.transform.position = new Vector3(0, 0, 10);
		Cursor.AddComponent<SphereCollider>().isTrigger = true;
		Cursor.AddComponent<SpawnerProximityTriggerer>();
		GameObject Visitor = new GameObject("Visitor");
		Visitor.transform.position = new Vector3(6, 0, 0);
		Visitor.AddComponent<SphereCollider>().isTrigger = true;
		foreach (string Message in new[] { "ProximityEntered", "ProximityExited", "SpawnerProximityEntered", "SpawnerProximityExited" })
		{
			Messenger.AddListener(Visitor, Message, () => Heard.Add(Message));
		}
		// The visitor starts outside at x 6, enters at 2 and stays a second frame without a repeat
		// message. It then leaves at 6, visits the cursor and moves 20 out, so each of the four
		// messages arrives once, in order.
		Engine.Frame();
		Visitor.transform.position = new Vector3(2, 0, 0);
		Engine.Frame();
		Engine.Frame();
		Visitor.transform.position = new Vector3(6, 0, 0);
		Engine.Frame();
		Visitor.transform.position = new Vector3(0, 0, 10);
		Engine.Frame();
		Visitor.transform.position = new Vector3(0, 0, 20);
		Engine.Frame();
		Assert.Equal(new[] { "ProximityEntered", "ProximityExited", "SpawnerProximityEntered", "SpawnerProximityExited" }, Heard);
		ProximityTriggerer Found = null;
		// Points are judged against the radius of 3: (2,0,2) is 2.83 from the origin and inside,
		// while (3,0,3) is 4.24 away and outside.
		Messenger<ProximityTriggerer>.BroadcastToAllListeners("GetProximityTriggerer", ref Found);
		Assert.Same(Proximity, Found);
		Assert.True(Found.GetIsWithinProximity(new Vector3(2, 0, 2)));
		Assert.False(Found.GetIsWithinProximity(new Vector3(3, 0, 3)));
	}
}
