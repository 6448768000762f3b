// Scene-InGameUI, which each level loads on top of itself: the HUD (health, populations, clone
// rate, the bomb, the reinforcements and the pause button), the tutorial, the pause panel and the
// end of a round.
using UnityEngine;

namespace Example
{
	public static partial class Scenes
	{
		private static void InGameUI()
		{
			// BuildUnitPrefabs runs first because the population counters below read the shared
			// germ, coating and warrior prefabs; when a level has already built them it returns at
			// once.
			BuildUnitPrefabs();
			// The HUD camera sits at x 1000 and is not tagged main, so its controls stay away from
			// the level's world near the origin and Camera.main stays the level's camera.
			UICamera("HUDCamera", 1000.0f, false);
			// The menu mix goes only to the buttons that load the store scene; the retry button is
			// given none.
			AudioMix MenuMix = Add<AudioMix>(Make("MenuMix", null), M => M.m_Music = new AudioClip("MenuMusic", 60.0f));

			UIPanelManager Manager = Add<UIPanelManager>(Make("HUDPanelManager", null, 1000.0f));
			UIPanel Gameplay = Panel(Manager, "GameplayPanel");
			// The gameplay panel is the one shown first; the pause, tutorial, end-of-round, ad and
			// loading panels are all children of the same manager.
			Manager.initialPanel = Gameplay;
			GameObject HUD = Gameplay.gameObject;

			Add<UIHealthStats>(Text(HUD, "HealthText", "Health {0:P0}").gameObject);
			// Germs and coating are summed into one count, as the level's population group also
			// caps them together.
			Add<UIPopulationCounter>(Text(HUD, "GermCount", "Germs: {0}").gameObject, C => C.m_PopulationCounterInfos = new[] { Population(s_GermPrefab, true), Population(s_CoatingPrefab, true) });
			Add<UIPopulationCounter>(Text(HUD, "WarriorCount", "Warriors: {0}").gameObject, C => C.m_PopulationCounterInfos = new[] { Population(s_WarriorPrefab, true) });
			Add<UICloneRateMultiplier>(Text(HUD, "CloneRate", "Clone rate x{0:F1}").gameObject);

			// The usable items of the store: the bomb fires the level's bomb, the reinforcements call
			// the level's reinforcement spawner when it can spawn.
			UsableItem(HUD, "Bomb", 210, 22.0f, string.Empty, "FireBomb");
			// These message names must match the level's: the bomb's "FireBomb" is the Bomb's fire
			// message, and the reinforcement spawner answers "CanCallReinforcements" and
			// "CallReinforcements"; the bomb passes an empty check message. The two use buttons
			// sit at x 22 and 14 on the row y -16.
			UsableItem(HUD, "Reinforcements", 211, 14.0f, "CanCallReinforcements", "CallReinforcements");

			PauseListener Pause = Add<PauseListener>(Make("PauseListener", null));
			UIPanel PausePanel = Panel(Manager, "PausePanel");
			Pause.m_PanelManager = Manager;
			Pause.m_PausePanel = PausePanel;
			Pause.m_GameplayPanel = Gameplay;
			// The pause button gets a 6 by 4 collider on the interface layer at (22, 16), on the
			// row opposite the use buttons.
			Box(Button(HUD, "PauseButton", Pause, "PauseRequested").gameObject, 6.0f, 4.0f).transform.localPosition = new Vector3(22.0f, 16.0f, 0.0f);
			// The resume button calls back into the same listener that opened the pause panel.
			Button(PausePanel.gameObject, "ResumeButton", Pause, "ResumeRequested");

			UIPanel Tutorial = Panel(Manager, "TutorialPanel");
			Text(Tutorial.gameObject, "TutorialText", "Tap the ground to send your warriors, or draw their path with your finger.");
			Add<TutorialManager>(Make("TutorialManager", null), T =>
			{
				T.m_PanelManager = Manager;
				T.m_TutorialPanel = Tutorial;
				T.m_TutorialPanelOKButton = Button(Tutorial.gameObject, "TutorialOK");
				T.m_MainPanel = Gameplay;
			});

			// The end of a round.
			UIPanel EndOfRound = Panel(Manager, "EndOfRoundPanel");
			UIPanel Ad = Panel(Manager, "AdPanel");
			UIPanel Loading = Panel(Manager, "LoadingPanel");
			SpriteText LoadingText = Text(Loading.gameObject, "LoadingText", string.Empty);
			GameObject Round = EndOfRound.gameObject;
			EndOfRoundHandler Handler = Add<EndOfRoundHandler>(Make("EndOfRoundHandler", null), H =>
			{
				H.m_PanelManager = Manager;
				H.m_InGameHUDPanel = Gameplay;
				H.m_EndOfRoundPanel = EndOfRound;
				H.m_EndOfRoundPanelGoButton = Button(Round, "GoButton");
				H.m_AdPanel = Ad;
				H.m_RestorePanelsUponExit = true;
				H.m_HealthRatioSpriteText = Text(Round, "RoundHealth", "Health {0:P0}");
				H.m_ScoreSpriteText = Text(Round, "RoundScore", "Score {0}");
				// Three stars with thresholds 0.25, 0.5 and 0.75 (a quarter per star), so a round
				// that ends at 0.6 health passes the first two thresholds and not the third.
				H.m_StarDisplays = new EndOfRoundHandler.StarDisplay[3];
				// One effect is shared by all three stars.
				BasicEffect StarEffect = Effect("StarEffect", 0.5f, s_UILayer);
				for (int Star = 0; Star < H.m_StarDisplays.Length; ++Star)
				{
					H.m_StarDisplays[Star] = new EndOfRoundHandler.StarDisplay();
					H.m_StarDisplays[Star].m_StarPackedSprite = Add<PackedSprite>(Make("Star" + (Star + 1), Round));
					H.m_StarDisplays[Star].m_MinimumHealthRatioToDisplay = 0.25f * (Star + 1);
					H.m_StarDisplays[Star].m_DisplayBasicEffect = StarEffect;
				}
			});
			// The two ad-panel buttons both go to the store and differ only in the handler method
			// they name.
			LoadLevelButton(Ad.gameObject, "AdButton", "Scene-StoreUI", Loading, LoadingText, Ad, MenuMix, Handler, "EndEndOfRoundWithAd");
			LoadLevelButton(Ad.gameObject, "SkipAdButton", "Scene-StoreUI", Loading, LoadingText, Ad, MenuMix, Handler, "EndEndOfRound");
			LoadLevelButton(Round, "MenuButton", "Scene-StoreUI", Loading, LoadingText, EndOfRound, MenuMix, Handler, "EndEndOfRound");
			// Retry passes an empty scene name and no mix, where the other three buttons name the
			// store and the menu mix.
			LoadLevelButton(Round, "RetryButton", string.Empty, Loading, LoadingText, EndOfRound, null, Handler, "EndEndOfRound");
		}

		/// <summary>
		/// Builds a store item under the HUD and names its parts from Name, so "Bomb" gives
		/// "BombItem", "UseBomb", "BombCount", the fail message "BombUseFailed" and the effect
		/// "BombUseEffect".
		/// </summary>
		private static void UsableItem(GameObject HUD, string Name, int OptionID, float X, string CheckMessage, string UseMessage)
		{
			GameObject Item = Make(Name + "Item", HUD);
			Add<EndGamesAPIStoreItem>(Item, S =>
			{
				S.m_OptionID = OptionID;
				S.m_UseButton = Button(Item, "Use" + Name);
				Box(S.m_UseButton.gameObject, 6.0f, 4.0f).transform.localPosition = new Vector3(X, -16.0f, 0.0f);
				S.m_CountSpriteText = Text(Item, Name + "Count", string.Empty);
				S.m_UseConditionCheckMessage = CheckMessage;
				S.m_UseMessage = UseMessage;
				S.m_UseFailMessage = Name + "UseFailed";
				S.m_UseBasicEffect = Effect(Name + "UseEffect", 0.5f, s_UILayer);
			});
		}

		/// <summary>
		/// Adds a level-loading behaviour to a new button; Dismiss is the panel set to be
		/// dismissed, and EndMethod is the end-of-round handler method set as its extra method.
		/// </summary>
		private static void LoadLevelButton(GameObject Parent, string Name, string Scene, UIPanel Loading, SpriteText LoadingText, UIPanel Dismiss, AudioMix Mix, EndOfRoundHandler Handler, string EndMethod)
		{
			Add<UILoadLevelButton>(Button(Parent, Name).gameObject, B =>
			{
				B.m_SceneToLoad = Scene;
				B.m_LoadingPanel = Loading;
				B.m_PanelToDismiss = Dismiss;
				B.m_LoadingPanelSpriteText = LoadingText;
				// One loading text, shown on the loading panel after a 0.5-second delay setting.
				B.m_LoadingTexts = new[] { "Washing up..." };
				B.m_DelayBeforeLoad = 0.5f;
				B.m_LoadingAudioMix = Mix;
				B.m_ScriptWithExtraMethodToInvoke = Handler;
				B.m_ExtraMethodToInvoke = EndMethod;
			});
		}

		/// <summary>
		/// Every counter made here also counts culled units down; all callers pass true for
		/// CountSpawners.
		/// </summary>
		private static PopulationCounter.PopulationCounterInfo Population(Spawnable Prefab, bool CountSpawners)
		{
			PopulationCounter.PopulationCounterInfo Info = new PopulationCounter.PopulationCounterInfo();
			Info.m_PopulationSpawnable = Prefab;
			Info.m_CountSpawnerPopulations = CountSpawners;
			Info.m_DecreaseCountIfCulled = true;
			return Info;
		}
	}
}
