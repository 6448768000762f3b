/*
 * Checks how a round's germ populations are counted and turned into health. Prefabs makes a Good
 * and a Bad pooled Spawnable prefab. Spawn takes one object from the pool, and SpawnerChange
 * announces that a spawner of a prefab changed its count, which counters with
 * m_CountSpawnerPopulations include. Counting builds the counter settings shared by
 * UIPopulationCounter, HealthStats, HealthStatsGood, HealthStatsBad and EndOfRoundListener, and
 * the final test feeds their results into EndOfRoundHandler.
 */
using System;
using System.IO;
using System.Linq;
using EndGamesAPIModels;
using UnityEngine;
using Xunit;

public class HealthTests : EngineTest
{
	private GameObject m_Good;
	private GameObject m_Bad;

	private void Prefabs()
	{
		m_Good = Item("Good", P => P.AddComponent<Spawnable>().m_MinProximityCheckInterval = 0.0f);
		m_Bad = Item("Bad", P => P.AddComponent<Spawnable>().m_MinProximityCheckInterval = 0.0f);
		Manager(M => { }, Pooled(m_Good, 20, 0), Pooled(m_Bad, 20, 0));
	}

	private static PopulationCounter.PopulationCounterInfo[] Counting(params GameObject[] Prefabs)
	{
		// Builds one entry per prefab that counts spawner populations and lowers the count on
		// culling. Tests switch single flags off afterwards.
		return Prefabs.Select(P => new PopulationCounter.PopulationCounterInfo { m_PopulationSpawnable = P.GetComponent<Spawnable>(), m_CountSpawnerPopulations = true, m_DecreaseCountIfCulled = true }).ToArray();
	}

	private static GameObject Spawn(GameObject Prefab)
	{
		return Spawnable.Spawn(Prefab.GetComponent<Spawnable>(), Vector3.zero, Quaternion.identity).gameObject;
	}

	private static void SpawnerChange(GameObject Prefab, int Change)
	{
		Spawnable Spawned = Prefab.GetComponent<Spawnable>();
		Messenger<Spawnable, int>.BroadcastToAllListeners("SpawnerSpawnCountChanged", ref Spawned, ref Change);
	}

	[Fact]
	public void APopulationCounterCountsItsPopulationsAndShowsTheCount()
	{
		Prefabs();
		// Counter counts spawner populations but ignores culling. Unspawned ignores spawners but
		// lowers its count on culling.
		UIPopulationCounter Counter = Make<UIPopulationCounter>("Counter", C =>
		{
			C.GetComponent<SpriteText>().Text = "Bad: {0}";
			C.m_PopulationCounterInfos = Counting(m_Bad);
			C.m_PopulationCounterInfos[0].m_DecreaseCountIfCulled = false;
		});
		UIPopulationCounter Unspawned = Make<UIPopulationCounter>("Unspawned", C =>
		{
			C.GetComponent<SpriteText>().Text = "{0}";
			C.m_PopulationCounterInfos = Counting(m_Bad);
			C.m_PopulationCounterInfos[0].m_CountSpawnerPopulations = false;
		});
		Engine.Frame();
		Assert.Equal("Bad: 0", Counter.GetComponent<SpriteText>().Text);
		GameObject First = Spawn(m_Bad);
		GameObject Second = Spawn(m_Bad);
		Spawn(m_Good);
		SpawnerChange(m_Bad, 5);
		SpawnerChange(m_Good, 5);
		// Two spawned Bad germs plus a spawner change of 5 give 7, and Good spawns and changes are
		// not counted. Unspawned sees only the 2 spawns.
		Assert.Equal("Bad: 7", Counter.GetComponent<SpriteText>().Text);
		Assert.Equal("2", Unspawned.GetComponent<SpriteText>().Text);
		// Destroying one germ lowers both counts. Culling the other through ProximityExited lowers
		// only Unspawned, so Counter shows 6 and Unspawned shows 0.
		Utilities.DestroyGameObject(First.transform);
		Messenger.Broadcast(Second, "ProximityExited");
		Assert.True(Second.GetComponent<Spawnable>().GetIsCulled());
		Assert.Equal("Bad: 6", Counter.GetComponent<SpriteText>().Text);
		Assert.Equal("0", Unspawned.GetComponent<SpriteText>().Text);
	}

	[Fact]
	public void HealthStatsAnswerTheCountsRatiosAndScoreAndAnnounceChangesOnceAFrame()
	{
		Prefabs();
		HealthStats Stats = Make<HealthStats>("HealthStats", H => H.m_PopulationCounterInfos = Counting(m_Good, m_Bad));
		HealthStats.HealthStatsContainer Answer = null;
		// GetHealthStats needs both the HealthStatsGood and HealthStatsBad objects, and it prints
		// an error naming the first one that is missing.
		Messenger<HealthStats.HealthStatsContainer>.Broadcast(Stats.gameObject, "GetHealthStats", ref Answer);
		Assert.Contains("Error: HealthStats: Failed to get HealthStatsGood GameObject!", Printed);
		HealthStatsGood Good = Make<HealthStatsGood>("HealthStatsGood", H => H.m_PopulationCounterInfos = Counting(m_Good));
		Messenger<HealthStats.HealthStatsContainer>.Broadcast(Stats.gameObject, "GetHealthStats", ref Answer);
		Assert.Contains("Error: HealthStats: Failed to get HealthStatsBad GameObject!", Printed);
		HealthStatsBad Bad = Make<HealthStatsBad>("HealthStatsBad", H => H.m_PopulationCounterInfos = Counting(m_Bad));
		SpriteText Shown = Make<SpriteText>("Health", T => T.Text = "Health {0:P0}");
		Shown.gameObject.AddComponent<UIHealthStats>();
		int Announced = 0;
		Messenger<HealthStats.HealthStatsContainer>.AddListener(Shown.gameObject, "HealthStatsChanged", (ref HealthStats.HealthStatsContainer Changed) => Announced++);
		HealthStats.SetCurrentPatientIndex(2);
		HealthStats.SetCurrentOrganIndex(GameConstants.EOrganIndex.Colon);

		// 2 Good and 4 Bad spawns give health 2 / 6, shown as 33%. Two frames produce one
		// HealthStatsChanged, so a frame with no change announces nothing.
		Spawn(m_Good);
		Spawn(m_Good);
		GameObject[] Germs = { Spawn(m_Bad), Spawn(m_Bad), Spawn(m_Bad), Spawn(m_Bad) };
		Engine.Frame();
		Engine.Frame();
		Assert.Equal(1, Announced);
		Assert.Equal("Health 33%", Shown.Text);
		// With two Bad germs destroyed, 2 Good and 2 Bad make a total of 4, a health of 0.5, 4
		// created and 2 destroyed. One frame later, a second announcement has gone out.
		Utilities.DestroyGameObject(Germs[0].transform);
		Utilities.DestroyGameObject(Germs[1].transform);
		Engine.Frame();
		Messenger<HealthStats.HealthStatsContainer>.Broadcast(Stats.gameObject, "GetHealthStats", ref Answer);
		Assert.Equal(2, Announced);
		Assert.Equal(2, Answer.m_PatientIndex);
		Assert.Equal(GameConstants.EOrganIndex.Colon, Answer.m_OrganIndex);
		Assert.Equal(2, Answer.m_GoodCoatPopulationCount);
		Assert.Equal(2, Answer.m_BadPopulationCount);
		Assert.Equal(4, Answer.m_BadPopulationCreatedCount);
		Assert.Equal(2, Answer.m_BadPopulationDestroyedCount);
		Assert.Equal(4, Answer.m_TotalPopulationCount);
		Assert.Equal(0.5f, Answer.m_HealthRatio);
		Assert.Equal(0.5f, Answer.m_UnhealthRatio);
		Assert.Equal(100, Answer.m_Score);
		// A query right after a third destroy already reflects it without a frame: 2 / 3 rounded
		// to four places gives 0.6667 and 0.3333.
		Utilities.DestroyGameObject(Germs[2].transform);
		Messenger<HealthStats.HealthStatsContainer>.Broadcast(Stats.gameObject, "GetHealthStats", ref Answer);
		Assert.Equal(0.6667f, Answer.m_HealthRatio);
		Assert.Equal(0.3333f, Answer.m_UnhealthRatio);
		Assert.Equal(201, Answer.m_Score);
		GameObject Found = null;
		// GetHealthStatsGoodGameObject answers with the HealthStatsGood object through the ref.
		Messenger<GameObject>.BroadcastToAllListeners("GetHealthStatsGoodGameObject", ref Found);
		Assert.Same(Good.gameObject, Found);
	}

	[Fact]
	public void TheEndOfRoundComesOnceWhenThePopulationFallsAfterTheDelayAndNotWhilePaused()
	{
		Prefabs();
		int Ends = 0;
		GameObject Listener = new GameObject("Listener");
		Messenger.AddListener(Listener, "BeginEndOfRound", () => Ends++);
		// The round ends only after the 2 second initial delay has passed and the Bad count,
		// spawner changes included, has reached 0.
		Make<EndOfRoundListener>("EndOfRoundListener", E => { E.m_PopulationCounterInfos = Counting(m_Bad); E.m_InitialDelay = 2.0f; E.m_EndOfRoundPopulationCount = 0; });
		Engine.Run(1.0f);
		// At 3 seconds, the spawner change keeps the count at 1, so no end comes yet.
		SpawnerChange(m_Bad, 1);
		Engine.Run(2.0f);
		Assert.Equal(0, Ends);
		GameObject First = Spawn(m_Bad);
		// The -1 change cancels the earlier +1, leaving the two spawns. Destroying them while
		// paused drops the count to 0 without ending the round.
		SpawnerChange(m_Bad, -1);
		GameObject Second = Spawn(m_Bad);
		bool IsPaused = true;
		Messenger<bool>.BroadcastToAllListeners("PauseWorld", ref IsPaused);
		Utilities.DestroyGameObject(First.transform);
		Utilities.DestroyGameObject(Second.transform);
		Engine.Run(1.0f);
		Assert.Equal(0, Ends);
		IsPaused = false;
		Messenger<bool>.BroadcastToAllListeners("PauseWorld", ref IsPaused);
		// After unpausing, the end comes within a second, and a later fall back to 0 does not
		// bring another.
		Engine.Run(1.0f);
		Assert.Equal(1, Ends);
		Utilities.DestroyGameObject(Spawn(m_Bad).transform);
		Engine.Run(1.0f);
		Assert.Equal(1, Ends);
	}

	[Fact]
	public void TheEndOfRoundHandlerShowsTheResultStoresItPostsItAndEndsTheRound()
	{
		using (Api Server = new Api())
		{
			Prefabs();
			Make<EndGamesAPI>("EndGamesAPI", A =>
			{
				A.m_ApiUrl = Server.Url + "/";
				A.m_ApiKey = ApiServer.s_DefaultKey;
				A.m_SecretKey = ApiServer.s_DefaultSecret;
				A.m_OptionsLoading = EndGamesAPI.LoadStyle.PRELOAD;
			});
			Make<HealthStats>("HealthStats", H => H.m_PopulationCounterInfos = Counting(m_Good, m_Bad));
			Make<HealthStatsGood>("HealthStatsGood", H => H.m_PopulationCounterInfos = Counting(m_Good));
			Make<HealthStatsBad>("HealthStatsBad", H => H.m_PopulationCounterInfos = Counting(m_Bad));
			HealthStats.SetCurrentPatientIndex(1);
			HealthStats.SetCurrentOrganIndex(GameConstants.EOrganIndex.Stomach);
			BasicEffect Twinkle = Item("Twinkle", P => { P.AddComponent<BasicEffect>(); P.GetComponent<AudioSource>().clip = new AudioClip("Twinkle", 5.0f); }).GetComponent<BasicEffect>();
			UIPanelManager Panels = new GameObject("Panels").AddComponent<UIPanelManager>();
			UIPanel Hud = new GameObject("Hud").AddComponent<UIPanel>();
			UIPanel Round = new GameObject("Round").AddComponent<UIPanel>();
			UIPanel Ad = new GameObject("Ad").AddComponent<UIPanel>();
			EndOfRoundHandler Handler = Make<EndOfRoundHandler>("EndOfRoundHandler", H =>
			{
				H.m_PanelManager = Panels;
				H.m_InGameHUDPanel = Hud;
				H.m_EndOfRoundPanel = Round;
				H.m_EndOfRoundPanelGoButton = new GameObject("Go").AddComponent<UIButton>();
				H.m_AdPanel = Ad;
				H.m_RestorePanelsUponExit = true;
				H.m_HealthRatioSpriteText = new GameObject("Ratio").AddComponent<SpriteText>();
				H.m_HealthRatioSpriteText.Text = "{0:P0}";
				H.m_ScoreSpriteText = new GameObject("Score").AddComponent<SpriteText>();
				H.m_ScoreSpriteText.Text = "{0}";
				// Stars appear at health ratios of 0.3, 0.6 and 0.9, and each plays Twinkle when
				// shown.
				H.m_StarDisplays = new[] { 0.3f, 0.6f, 0.9f }.Select(Least => new EndOfRoundHandler.StarDisplay { m_StarPackedSprite = new GameObject("Star").AddComponent<PackedSprite>(), m_MinimumHealthRatioToDisplay = Least, m_DisplayBasicEffect = Twinkle }).ToArray();
				H.m_MinimumHealthRatioForFacebookAction = 0.5f;
			});
			// Logging in lets the handler post the Facebook action.
			FacebookAndroid.setAccount("{\"me\": {\"id\": \"1000\"}, \"access_token\": \"token-1000\"}");
			FacebookAndroid.showLoginDialog();
			Engine.Run(0.5f);
			// 3 Good and 1 living Bad give health 3 / 4, shown as 75%, which is above the 0.5
			// needed for the Facebook action.
			Spawn(m_Good);
			Spawn(m_Good);
			Spawn(m_Good);
			Utilities.DestroyGameObject(Spawn(m_Bad).transform);
			Spawn(m_Bad);
			bool Paused = false;
			Messenger<bool>.AddListener(Handler.gameObject, "PauseWorld", (ref bool IsPaused) => Paused = IsPaused);

			// The handler pauses the world and shows the ratio and score at once, with every star
			// still at zero scale. It also saves the progress into the option read below and posts
			// to Facebook.
			Messenger.BroadcastToAllListeners("BeginEndOfRound");
			Assert.True(Paused);
			Assert.Equal("75%", Handler.m_HealthRatioSpriteText.Text);
			Assert.Equal("75", Handler.m_ScoreSpriteText.Text);
			Assert.All(Handler.m_StarDisplays, Star => Assert.Equal(Vector3.zero, Star.m_StarPackedSprite.transform.localScale));
			Option Stomach = null;
			int OptionID = GameConstants.s_PatientOrganHealthOptionIDs[1, 1];
			Messenger<int, Option>.BroadcastToAllListeners("EndAPI:GetOption", ref OptionID, ref Stomach);
			Assert.Equal(0.75f, Stomach.UserValues.Progress);
			Assert.Contains("EndAPI: Saving User Options", Printed);
			Assert.Contains("Facebook: POST me/microwarriors:clean", Printed);
			Assert.Contains("Stomach with a score of 75 in Microwarriors!", Printed);
			// After 0.7 seconds, the end panel is current and the two stars for 0.3 and 0.6 have
			// played their effect. The score has also been sent to the leaderboard.
			Engine.Run(0.7f);
			Assert.Same(Round, Panels.CurrentPanel);
			Assert.Equal(2, Count("Twinkle", true));
			Assert.Contains("EndApiWebRequest: " + Server.Url + "/Leaderboard/ReportScoreFB", Printed);

			// Go leads to the ad panel. Ending with the ad unpauses the world, restores the HUD
			// because m_RestorePanelsUponExit is set, and opens a URL.
			Handler.m_EndOfRoundPanelGoButton.Tap();
			Engine.Frame();
			Assert.Same(Ad, Panels.CurrentPanel);
			Handler.EndEndOfRoundWithAd();
			Assert.False(Paused);
			Assert.Same(Hud, Panels.CurrentPanel);
			Assert.Contains("OpenURL: http://www.sponsor.example/", Printed);
			FacebookAndroid.logout();
			// The program's SocialNetworkInterface, left out here, hears the post's answer and frees its graph request queue.
			typeof(SocialNetworkInterface).GetField("m_FacebookGraphRequestInProgress", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
		}
	}
}
