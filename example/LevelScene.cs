// The four Level scenes, built by one builder with the organ as its parameter, and the unit
// prefabs that they and the HUD share: warriors that attack, germs that are victims, coat walls and
// produce copies, the coating, and the effects, all pooled by the level's swarm item manager.
using System.Collections.Generic;
using UnityEngine;

namespace Example
{
	public static partial class Scenes
	{
		/// <summary>
		/// The unit prefabs are built once and kept here for both the level builder and the HUD
		/// builder; a non-null s_WarriorPrefab marks them as built.
		/// </summary>
		private static Spawnable s_WarriorPrefab;
		private static Spawnable s_GermPrefab;
		private static Spawnable s_CoatingPrefab;
		/// <summary>
		/// Every effect made through PooledEffect is added here so the level's swarm item manager
		/// gives it a pool.
		/// </summary>
		private static List<GameObject> s_EffectPrefabs = new List<GameObject>();
		/// <summary>
		/// The bomb effect is also the batch effect of every spawner.
		/// </summary>
		private static BasicEffect s_BombEffect;
		private static Gesture s_GesturePrefab;

		/// <summary>
		/// One multiplier per organ, indexed by the organ's enum value: index 2 gives 1.5 and index
		/// 3 gives 2.0.
		/// </summary>
		private static readonly float[] s_CloneRateMultipliers = { 1.0f, 1.25f, 1.5f, 2.0f };

		private static void Level(GameConstants.EOrganIndex Organ)
		{
			BuildUnitPrefabs();

			GameObject CameraGameObject = Make("MainCamera", null, 0.0f, 50.0f, 0.0f);
			// Placed at height 50 and turned 90 degrees about x, the camera looks straight down on
			// the ground plane.
			CameraGameObject.transform.rotation = Quaternion.AngleAxis(90.0f, new Vector3(1, 0, 0));
			CameraGameObject.tag = "MainCamera";
			Add<Camera>(CameraGameObject, C => C.orthographicSize = 20.0f);

			// The ground box is 1 unit thick and centred at y -0.5, so its top face is at y 0,
			// where the spawners stand.
			GameObject Ground = Make("Ground", null, 0.0f, -0.5f, 0.0f);
			Ground.layer = s_GroundLayer;
			Add<BoxCollider>(Ground, B => B.size = new Vector3(56.0f, 1.0f, 40.0f));
			// The walkable rectangle spans x -26 to 26 and -19 to 19 on its second axis, inside
			// the 56 by 40 ground box.
			Engine.WalkableArea = new Rect(-26.0f, -19.0f, 52.0f, 38.0f);

			Add<EndGamesSwarmItemManager>(Make("SwarmItemManager", null), M =>
			{
				List<SwarmItemManager.PrefabItem> Items = new List<SwarmItemManager.PrefabItem>();
				// Warriors pool up to 30 with 10 made ahead; germs up to 80 with 20; coating up to
				// 80 with 10.
				Items.Add(PrefabItem(s_WarriorPrefab.gameObject, 30, 10));
				// Each member of the germs' population group can reach the group's limit.
				Items.Add(PrefabItem(s_GermPrefab.gameObject, 80, 20));
				Items.Add(PrefabItem(s_CoatingPrefab.gameObject, 80, 10));
				foreach (GameObject Effect in s_EffectPrefabs)
				{
					// Each pooled effect gets up to 200 copies, 4 made ahead.
					Items.Add(PrefabItem(Effect, 200, 4));
				}
				M.itemPrefabs = Items.ToArray();
				EndGamesSwarmItemManager.PopulationGroup Bad = new EndGamesSwarmItemManager.PopulationGroup();
				Bad.m_PrefabSwarmItems = new[] { s_GermPrefab.GetEndGamesSwarmItem(), s_CoatingPrefab.GetEndGamesSwarmItem() };
				// Germs and coating share this one cap of 80 between them.
				Bad.m_MaxPopulationCount = 80;
				M.m_PopulationGroups = new[] { Bad };
			});
			// The HUD scene is loaded on top of the level after a 1.0 delay.
			Add<LoadExtraScenes>(Make("LoadExtraScenes", null), L => { L.m_Scenes = new[] { "Scene-InGameUI" }; L.m_Delay = 1.0f; });

			// Later organs get more germs: organ 0 gives 16 and organ 3 gives 28.
			int GermCount = 16 + 4 * (int)Organ;
			MakeSpawner("WarriorSpawner", -20.0f, 0.0f, s_WarriorPrefab, 12, 3, true, false);
			MakeSpawner("GermSpawner", 15.0f, 8.0f, s_GermPrefab, GermCount, 2, true, false);
			// The nest is the only spawner marked proximity-triggerable and not triggered;
			// warriors carry a SpawnerProximityTriggerer.
			MakeSpawner("GermNest", 15.0f, -10.0f, s_GermPrefab, 8, 4, false, true);
			// Six warriors in a single batch of 6, spawned on the HUD's "CallReinforcements"
			// message; "CanCallReinforcements" answers the HUD's check, and a capped spawn is not
			// retried.
			Spawner Reinforcements = MakeSpawner("ReinforcementSpawner", -20.0f, -10.0f, s_WarriorPrefab, 6, 6, false, false);
			Reinforcements.m_SpawnMessage = "CallReinforcements";
			Reinforcements.m_CanSpawnMessage = "CanCallReinforcements";
			Reinforcements.m_RetryIfCapped = false;

			GameObject Player = Make("Player", null);
			Add<ProximityTriggerer>(Player, P => Player.GetComponent<SphereCollider>().isTrigger = true);
			// A 40-unit trigger sphere around the player's origin.
			Player.GetComponent<SphereCollider>().radius = 40.0f;

			Add<Bomb>(Make("Bomb", null, 10.0f, 0.0f, 0.0f), B =>
			{
				B.m_Radius = 12.0f;
				// Layers 10 and 11 give 1024 | 2048 = 3072, so the bomb hits germs and coating but
				// not warriors.
				B.m_AffectedLayers = (1 << s_GermLayer) | (1 << s_CoatingLayer);
				B.m_FireMessage = "FireBomb";
				B.m_UseBasicEffect = s_BombEffect;
			});
			Add<CloneRateManager>(Make("CloneRateManager", null), C => { C.m_SpawnablePrefabs = new[] { s_GermPrefab }; C.m_CloneRateMultiplier = s_CloneRateMultipliers[(int)Organ]; });

			PopulationCounter.PopulationCounterInfo Warriors = Population(s_WarriorPrefab, true);
			PopulationCounter.PopulationCounterInfo Germs = Population(s_GermPrefab, true);
			PopulationCounter.PopulationCounterInfo Coating = Population(s_CoatingPrefab, true);
			// Three health stats over the same counter settings: all units, warriors only, and
			// germs plus coating.
			Add<HealthStats>(Make("HealthStats", null), H => H.m_PopulationCounterInfos = new[] { Warriors, Germs, Coating });
			Add<HealthStatsGood>(Make("HealthStatsGood", null), H => H.m_PopulationCounterInfos = new[] { Warriors });
			Add<HealthStatsBad>(Make("HealthStatsBad", null), H => H.m_PopulationCounterInfos = new[] { Germs, Coating });
			// The end-of-round listener watches germs plus coating against a count of 0, after a
			// 5.0 initial delay.
			Add<EndOfRoundListener>(Make("EndOfRoundListener", null), E => { E.m_PopulationCounterInfos = new[] { Germs, Coating }; E.m_InitialDelay = 5.0f; E.m_EndOfRoundPopulationCount = 0; });

			Add<InputManager>(Make("InputManager", null), I =>
			{
				// Both input managers steer units on the warrior layer and cast only against the
				// ground layer.
				I.m_ControlLayers = 1 << s_WarriorLayer;
				I.m_MouseCollisionLayerMask = 1 << s_GroundLayer;
				I.m_SignalRadius = -1.0f;
			});
			Add<GestureInputManager>(Make("GestureInputManager", null), G =>
			{
				G.m_ControlLayers = 1 << s_WarriorLayer;
				G.m_InputCollisionLayerMask = 1 << s_GroundLayer;
				G.m_GesturePrefab = s_GesturePrefab;
			});
		}

		private static SwarmItemManager.PrefabItem PrefabItem(GameObject Prefab, int MaxItemCount, int InitialInactiveItemCount)
		{
			SwarmItemManager.PrefabItem Item = new SwarmItemManager.PrefabItem();
			Item.prefab = Prefab;
			Item.maxItemCount = MaxItemCount;
			Item.initialInactiveItemCount = InitialInactiveItemCount;
			return Item;
		}

		/// <summary>
		/// Every spawner stands at y 0 with a 3-unit sphere and releases batches 1 to 2 seconds
		/// apart.
		/// </summary>
		private static Spawner MakeSpawner(string Name, float X, float Z, Spawnable Prefab, int Count, int BatchSize, bool IsTriggered, bool IsProximityTriggerable)
		{
			return Add<Spawner>(Make(Name, null, X, 0.0f, Z), S =>
			{
				S.GetComponent<SphereCollider>().radius = 3.0f;
				S.m_SpawnablePrefab = Prefab;
				S.m_SpawnCount = Count;
				S.m_BatchSize = BatchSize;
				S.m_BatchIntervalMin = 1.0f;
				S.m_BatchIntervalMax = 2.0f;
				S.m_IsTriggered = IsTriggered;
				S.m_IsProximityTriggerable = IsProximityTriggerable;
				S.m_SpawnBatchBasicEffect = s_BombEffect;
			});
		}

		/// <summary>
		/// Like Effect, but the prefab is also recorded for pooling.
		/// </summary>
		private static BasicEffect PooledEffect(string Name, float Seconds)
		{
			BasicEffect NewEffect = Effect(Name, Seconds);
			s_EffectPrefabs.Add(NewEffect.gameObject);
			return NewEffect;
		}

		// A unit: a pooled, spawnable swarm item on its layer, seen by the camera.
		private static GameObject Unit(string Name, int Layer, BasicEffect SpawnEffect, float Radius, bool IsTrigger)
		{
			GameObject Prefab = new GameObject(Name);
			Prefab.layer = Layer;
			// Each unit checks its proximity every 2 to 3 seconds.
			Add<Spawnable>(Prefab, S => { S.m_SpawnBasicEffect = SpawnEffect; S.m_MinProximityCheckInterval = 2.0f; S.m_MaxProximityCheckInterval = 3.0f; });
			Add<SphereCollider>(Prefab, C => { C.radius = Radius; C.isTrigger = IsTrigger; });
			Add<MeshRenderer>(Prefab);
			return Prefab;
		}

		private static void BuildUnitPrefabs()
		{
			// A second call, such as the HUD's after a level, builds nothing again.
			if (null != s_WarriorPrefab)
			{
				return;
			}

			BasicEffect SpawnEffect = PooledEffect("SpawnEffect", 0.3f);
			BasicEffect AttackEffect = PooledEffect("AttackEffect", 0.2f);
			BasicEffect DamageEffect = PooledEffect("DamageEffect", 0.3f);
			BasicEffect DeathEffect = PooledEffect("DeathEffect", 0.5f);
			BasicEffect ProduceEffect = PooledEffect("ProduceEffect", 0.3f);
			BasicEffect SwimEffect = PooledEffect("SwimEffect", 0.2f);
			s_BombEffect = PooledEffect("BombEffect", 1.0f);
			BasicEffect CoatEffect = PooledEffect("CoatEffect", 0.5f);
			Engine.Prefab(() =>
			{
				// The growth child is built inside the coat effect's prefab and becomes its tween
				// transform, with a 0.5 tween time.
				GameObject Growth = Make("Growth", CoatEffect.gameObject);
				Add<iTweenEvent>(Growth, T => T.time = 0.5f);
				CoatEffect.m_TweenTransform = Growth.transform;
				return Growth;
			});

			// Coating is built before the germ because the germ's WallCoater needs
			// s_CoatingPrefab.
			GameObject Coating = Engine.Prefab(() =>
			{
				GameObject Prefab = Unit("Coating", s_CoatingLayer, SpawnEffect, 0.5f, false);
				// Coating is not culled out of proximity, has a solid collider and starts at 2 of
				// 10 hit points.
				Prefab.GetComponent<Spawnable>().m_CullWhenOutOfProximity = false;
				Add<Victim>(Prefab);
				Add<HitPoints>(Prefab, H => { H.m_MaxHitPoints = 10; H.m_InitialHitPoints = 2; H.m_TakeDamageBasicEffect = DamageEffect; H.m_DeathBasicEffect = DeathEffect; });
				return Prefab;
			});
			s_CoatingPrefab = Coating.GetComponent<Spawnable>();

			GameObject Germ = Engine.Prefab(() =>
			{
				GameObject Prefab = Unit("Germ", s_GermLayer, SpawnEffect, 0.5f, true);
				Add<Victim>(Prefab);
				Add<HitPoints>(Prefab, H => { H.m_MaxHitPoints = 3; H.m_InitialHitPoints = 3; H.m_TakeDamageBasicEffect = DamageEffect; H.m_DeathBasicEffect = DeathEffect; });
				Add<NavMeshAgent>(Prefab, A => A.speed = 2.0f);
				Add<DirectableNavMeshAgent>(Prefab);
				Add<FidgetingNavMeshAgent>(Prefab, F => F.m_FidgetSpeedScalar = 0.5f);
				Add<Retreater>(Prefab, R => R.m_VisionRadius = 4.0f);
				Add<WallCoater>(Prefab, W => { W.m_CoatingSpawnable = s_CoatingPrefab; W.m_MinDistanceMargin = 0.5f; W.m_WallCheckIntervalMin = 0.5f; W.m_WallCheckIntervalMax = 1.0f; W.m_CoatingHitPointScalar = 2.0f; W.m_WallCoatBasicEffect = CoatEffect; });
				Add<Producer>(Prefab, P => { P.m_ProduceBasicEffect = ProduceEffect; P.m_MinProduceInterval = 4.0f; P.m_MaxProduceInterval = 8.0f; P.m_PercentChanceToProduce = 30; P.m_AffectedByCloneRateMultiplier = true; });
				Add<OnDeathProducer>(Prefab, P => { P.m_PercentChanceToProduce = 25; P.m_ProducedInvincibilityTime = 1.0f; });
				Add<DestroyIfLowFPS>(Prefab, D => D.m_MinFPSRequired = 5.0f);
				Prefab.GetComponent<Renderer>().materials = new[] { new Material() };
				// The renderer gets one blank material, and RandomMaterial has two named materials
				// to choose from.
				Add<RandomMaterial>(Prefab, M => M._materials = new[] { new Material { name = "Green" }, new Material { name = "Purple" } });
				return Prefab;
			});
			s_GermPrefab = Germ.GetComponent<Spawnable>();
			// Germs produce germs, so both producers are given s_GermPrefab only once the germ
			// prefab exists.
			Germ.GetComponent<Producer>().m_SpawnablePrefab = s_GermPrefab;
			Germ.GetComponent<OnDeathProducer>().m_SpawnablePrefab = s_GermPrefab;

			// The warrior is built last because its attack infos need both victim prefabs.
			GameObject Warrior = Engine.Prefab(() =>
			{
				GameObject Prefab = Unit("Warrior", s_WarriorLayer, SpawnEffect, 0.6f, true);
				Add<NavMeshAgent>(Prefab, A => { A.speed = 8.0f; A.stoppingDistance = 0.2f; });
				Add<DirectableNavMeshAgent>(Prefab, D => D.m_AutoDirectToCenterIfOffScreen = true);
				Add<OffScreenDetector>(Prefab);
				Add<FidgetingNavMeshAgent>(Prefab, F => { F.m_MinIdleDestinationDistance = 0.5f; F.m_MaxIdleDestinationDistance = 2.0f; F.m_FidgetSpeedScalar = 0.3f; });
				Add<Attacker>(Prefab, A =>
				{
					A.m_AttackInfos = new[] { Attack(s_GermPrefab, AttackEffect), Attack(s_CoatingPrefab, AttackEffect) };
					A.m_TargetingVisionRadius = 10.0f;
					A.m_TargetVictimFrequency = 0.5f;
					A.m_SeekVictimFrequency = 0.2f;
				});
				Add<SpawnerProximityTriggerer>(Prefab);
				AnimationClip Swim = new AnimationClip("Swim", 1.0f) { wrapMode = WrapMode.Loop };
				// Halfway through each 1-second loop, an event names PlayBasicEffect and passes
				// the swim effect's object.
				Swim.AddEvent(new AnimationEvent { time = 0.5f, functionName = "PlayBasicEffect", objectReferenceParameter = SwimEffect.gameObject });
				Add<Animation>(Prefab, A => A.clip = Swim);
				Add<PausableAnimation>(Prefab);
				Add<RandomAnimOffset>(Prefab);
				Add<AnimationEventHandler>(Prefab);
				return Prefab;
			});
			s_WarriorPrefab = Warrior.GetComponent<Spawnable>();
			// The retreat rule needs the warrior's Attacker, so it is set only now; Add reuses the
			// germ's Retreater, which keeps its vision radius of 4.
			Add<Retreater>(Germ).m_RetreatInfos = new[] { new Retreater.RetreatInfo { m_AttackerPrefab = Warrior.GetComponent<Attacker>() } };

			s_GesturePrefab = Engine.Prefab(() =>
			{
				GameObject Prefab = new GameObject("Gesture");
				GameObject Marker = Make("GestureBeginMarker", Prefab);
				Add<MeshRenderer>(Marker);
				return Add<Gesture>(Prefab, G =>
				{
					G.m_LineRenderer = Add<LineRenderer>(Prefab);
					G.m_BeginMarker = Marker;
					// The begin effect goes through PooledEffect, so it is pooled like the others.
					G.m_BeginBasicEffect = PooledEffect("GestureBeginEffect", 0.3f);
					G.m_Size = 6.0f;
					G.m_AutoEndTime = 1.5f;
					G.m_DyingTime = 1.0f;
				}).gameObject;
			}).GetComponent<Gesture>();
		}

		/// <summary>
		/// Every attack deals 1 damage, so a germ with 3 hit points falls to three hits and new
		/// coating with 2 to two.
		/// </summary>
		private static Attacker.AttackInfo Attack(Spawnable Victim, BasicEffect Effect)
		{
			Attacker.AttackInfo Info = new Attacker.AttackInfo();
			Info.m_VictimPrefab = Victim.GetComponent<Victim>();
			Info.m_AttackBasicEffect = Effect;
			Info.m_AttackDamage = 1;
			return Info;
		}
	}
}
