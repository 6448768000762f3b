/*
 * Drives the whole game through scripted command strings and checks the text each show command
 * prints, then tests single menu components inside the engine harness. Each game test joins
 * commands with semicolons, starting from ToStore or ToLevel, splits the output with Shows and
 * asserts on the panels, buttons, texts and world lines of chosen snapshots. Several tests call
 * Run more than once on one Game to check what a later run keeps, such as the tutorial having been
 * seen or a mute toggle. Warriors reduces a snapshot to its warrior lines, so equal lists across a
 * wait mean the world stood still.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuGameTests
{
	public const string ToStore = "wait 6;tap FacebookPromptCancel;wait 1";
	/// <summary>
	/// ToLevel continues from the store: tapping Mouth and waiting 5 seconds puts any later show
	/// inside that level.
	/// </summary>
	public const string ToLevel = ToStore + ";tap Mouth;wait 5";

	// What each show printed, up to the next command.
	public static string[] Shows(string Output)
	{
		// Text before the first show is dropped by Skip(1), and each piece is cut at the next
		// echoed prompt; for "x\n> show\nA\nB\n> wait 1\n> show\nC" the result is {"A\nB", "C"}.
		return Output.Split("> show\n").Skip(1).Select(Shown => Shown.Split("\n> ")[0]).ToArray();
	}

	[Fact]
	public void TheTutorialComesOnTheFirstRunOnlyAndItsOKButtonResumesTheGame()
	{
		using (Game TheGame = new Game())
		{
			// Three snapshots: the tutorial panel on arrival, no warriors 3 seconds later while it
			// waits, then gameplay with warriors after TutorialOK.
			string[] First = Shows(TheGame.Run(ToLevel + ";show;wait 3;show;tap TutorialOK;wait 3;show"));
			Assert.Contains("panel HUDPanelManager: TutorialPanel", First[0]);
			Assert.DoesNotContain("Warrior(Clone)", First[1]);
			Assert.Contains("panel HUDPanelManager: GameplayPanel", First[2]);
			Assert.Contains("Warrior(Clone)", First[2]);
			// A second run on the same Game goes straight to the gameplay panel, so the tutorial
			// seen in the first run is not shown again.
			Assert.Contains("panel HUDPanelManager: GameplayPanel", Shows(TheGame.Run(ToLevel + ";show"))[0]);
		}
	}

	private static string[] Warriors(string Shown)
	{
		// Only the world lines for warriors are kept, so comparing two snapshots tells whether the
		// warriors moved between them.
		return Shown.Split('\n').Where(Line => Line.StartsWith("world Warrior")).ToArray();
	}

	[Fact]
	public void ResumingTheAppBringsInThePausePanelOnceThePanelsHaveStoppedMovingAndPausesTheWorld()
	{
		using (Game TheGame = new Game())
		{
			// pause;resume straight after TutorialOK still shows gameplay while the panels move,
			// and the pause panel appears a second later; after 4 seconds of play the same pair
			// shows the pause panel at once.
			string[] Paused = Shows(TheGame.Run(ToLevel + ";tap TutorialOK;pause;resume;show;wait 1;show;tap ResumeButton;wait 4;pause;resume;show;wait 2;show;tap ResumeButton;wait 2;show"));
			Assert.Contains("panel HUDPanelManager: GameplayPanel", Paused[0]);
			Assert.Contains("panel HUDPanelManager: PausePanel", Paused[1]);
			Assert.Contains("panel HUDPanelManager: PausePanel", Paused[2]);
			Assert.NotEmpty(Warriors(Paused[2]));
			// Equal warrior lines over 2 seconds show the world is paused; after ResumeButton they
			// differ.
			Assert.Equal(Warriors(Paused[2]), Warriors(Paused[3]));
			Assert.NotEqual(Warriors(Paused[3]), Warriors(Paused[4]));
		}
	}

	[Fact]
	public void ThePauseButtonBringsInThePausePanelAndPausesTheWorldUntilTheResumeButton()
	{
		using (Game TheGame = new Game())
		{
			string[] Shown = Shows(TheGame.Run(ToLevel + ";tap TutorialOK;wait 2;tap PauseButton;wait 1;show;wait 2;show;tap ResumeButton;wait 1;show;wait 2;show"));
			Assert.Contains("panel HUDPanelManager: PausePanel", Shown[0]);
			Assert.NotEmpty(Warriors(Shown[0]));
			// The pause panel holds the world still for 2 seconds; after ResumeButton the pause
			// button is enabled again and the warriors move.
			Assert.Equal(Warriors(Shown[0]), Warriors(Shown[1]));
			Assert.Contains("panel HUDPanelManager: GameplayPanel", Shown[2]);
			Assert.Contains("button PauseButton: enabled", Shown[2]);
			Assert.NotEqual(Warriors(Shown[2]), Warriors(Shown[3]));
		}
	}

	[Fact]
	public void AMessageBoxShowsItsTextAndCallsBackOnAcceptOrCancel()
	{
		using (Game TheGame = new Game())
		{
			// Declining keeps 1,000 coins; accepting the second confirmation takes the shown price
			// of 100, leaving 900, and each answer closes the box.
			string[] Boxes = Shows(TheGame.Run(ToStore + ";tap Item210Buy;wait 1;show;tap MessageBox_ConfirmIgcBuyNo;wait 1;show;tap Item210Buy;wait 1;tap MessageBox_ConfirmIgcBuyYes;wait 1;show"));
			Assert.Contains("text MessageBox_ConfirmIgcBuyText: Buy for 100?", Boxes[0]);
			Assert.Contains("button MessageBox_ConfirmIgcBuyYes: enabled", Boxes[0]);
			Assert.DoesNotContain("MessageBox_ConfirmIgcBuyYes", Boxes[1]);
			Assert.Contains("text Coins: 1,000 coins", Boxes[1]);
			Assert.Contains("text Coins: 900 coins", Boxes[2]);
			Assert.DoesNotContain("MessageBox_ConfirmIgcBuyYes", Boxes[2]);
		}
	}

	[Fact]
	public void TheAudioTogglesMuteAndKeepTheirStateAcrossRuns()
	{
		using (Game TheGame = new Game())
		{
			string Muted = TheGame.Run(ToStore + ";tap MuteMusic;wait 1;show");
			Assert.Contains("Audio on, music muted", Muted);
			Assert.Contains("button MuteMusic: enabled, state 1", Muted);
			// This run starts with music still muted from the first run; muting all audio then
			// hides the music toggle and its label, and the level starts its mix muted.
			string Output = TheGame.Run(ToStore + ";show;tap MuteAudio;wait 1;show;tap Mouth;wait 1");
			string[] Again = Shows(Output);
			Assert.Contains("button MuteMusic: enabled, state 1", Again[0]);
			Assert.Contains("button MuteAudio: enabled, state 1", Again[1]);
			Assert.DoesNotContain("MuteMusic", Again[1]);
			Assert.DoesNotContain("text MusicLabel", Again[1]);
			Assert.Contains("Audio mix LevelMix playing muted", Output);
		}
	}

	[Fact]
	public void ALoadLevelButtonShowsTheLoadingPanelThenLoadsItsLevelOrTheLastOne()
	{
		using (Game TheGame = new Game())
		{
			string Output = TheGame.Run(ToStore + ";tap Stomach;wait 1;show;wait 2;show;wait 3;tap TutorialOK;wait 1;show;tap RetryButton;wait 2;show");
			string[] Loading = Shows(Output);
			// The first snapshot is still the store scene with one of three loading texts and the
			// level buttons hidden; the next is in Level-Stomach.
			Assert.Matches("text LoadingText: (Scrubbing in|Sharpening flagella|Counting germs)...", Loading[0]);
			Assert.Contains("scenes: Scene-StoreUI", Loading[0]);
			Assert.DoesNotContain("button Mouth", Loading[0]);
			Assert.Contains("scenes: Level-Stomach", Loading[1]);
			// The clone rate reads "x1." followed by a digit other than 0, and RetryButton reloads
			// the same level.
			Assert.Contains("text CloneRate: Clone rate x1.", Loading[2]);
			Assert.DoesNotContain("text CloneRate: Clone rate x1.0", Loading[2]);
			Assert.Contains("RetryButton: Loading Level-Stomach...", Output);
			Assert.Contains("scenes: Level-Stomach", Loading[3]);
		}
	}

	[Fact]
	public void TheScrollListButtonsStepThroughThePatientsAndHideAtTheEnds()
	{
		using (Game TheGame = new Game())
		{
			string[] Steps = Shows(TheGame.Run(ToStore + ";show;tap PatientsForward;wait 0.1;show;tap PatientsForward;tap PatientsForward;wait 0.1;show;tap PatientsForward;tap PatientsBack;wait 0.1;show"));
			// Back is hidden at the first patient; three forward steps reach the end and hide
			// Forward; one more forward there followed by a back brings Forward back.
			Assert.DoesNotContain("button PatientsBack", Steps[0]);
			Assert.Contains("button PatientsBack", Steps[1]);
			Assert.Contains("button PatientsForward", Steps[1]);
			Assert.DoesNotContain("button PatientsForward", Steps[2]);
			Assert.Contains("button PatientsForward", Steps[3]);
		}
	}

	[Fact]
	public void TheSplashProgressBarFollowsItsTweenAndTheStoreHidesButtonsOfOtherStores()
	{
		using (Game TheGame = new Game())
		{
			// Without the ToStore prefix the splash is seen: the bar reads 0.20 after 1 second and
			// 0.60 after 3, and the store then shows no button whose name contains AppStore.
			string[] Shown = Shows(TheGame.Run("wait 1;show;wait 2;show;wait 3;tap FacebookPromptCancel;wait 1;show"));
			Assert.Contains("bar SplashProgress: 0.20", Shown[0]);
			Assert.Contains("bar SplashProgress: 0.60", Shown[1]);
			Assert.Contains("button Mouth", Shown[2]);
			Assert.DoesNotContain("AppStore", Shown[2]);
		}
	}
}

public class MenuTests : EngineTest
{
	[Fact]
	public void PersistentKeepsItsObjectAndMarksItsControlsAcrossLoads()
	{
		// Root stays inactive until its components and children are in place; after a level load
		// and a frame, Unity's null comparison shows none of the objects was destroyed, and each
		// control under Persistent carries its persistent flag.
		GameObject Root = new GameObject("Root");
		Root.active = false;
		Root.AddComponent<Persistent>();
		SpriteText Text = Root.AddComponent<SpriteText>();
		UIButton Button = new GameObject("Button").AddComponent<UIButton>();
		Button.transform.parent = Root.transform;
		UIProgressBar Bar = new GameObject("Bar").AddComponent<UIProgressBar>();
		Bar.transform.parent = Root.transform;
		Root.active = true;
		Application.LoadLevel("Test-First");
		Engine.Frame();
		Assert.True(null != Root && null != Button && null != Bar);
		Assert.True(Text.Persistent && Button.persistent && Bar.persistent);
	}

	[Fact]
	public void TheGlobalPauseBroadcastsEachChangeOncePausesTweensAndAnimations()
	{
		int Changes = 0;
		bool WorldPaused = false;
		GameObject Listener = new GameObject("Listener");
		// Changes counts PauseWorld broadcasts and WorldPaused keeps the last value sent.
		Messenger<bool>.AddListener(Listener, "PauseWorld", (ref bool IsPaused) => { Changes++; WorldPaused = IsPaused; });
		iTween Tween = new GameObject("Tween").AddComponent<iTween>();
		Animation Swimming = new GameObject("Swimmer").AddComponent<Animation>();
		Swimming.clip = new AnimationClip("Swim", 1.0f);
		Swimming.gameObject.AddComponent<PausableAnimation>();
		// m_BeginPaused makes the pauser pause the world at start, so after 0.5 seconds the tween
		// has not moved and the animation speed is 0.
		PauseListener Pauser = Make<PauseListener>("Pauser", P => P.m_BeginPaused = true);
		Engine.Run(0.5f);
		Assert.True(WorldPaused);
		Assert.Equal(0.0f, Tween.GetPercentage());
		Assert.Equal(0.0f, Swimming["Swim"].speed);

		// Pause while already paused sends nothing, so Changes stays 1; the toggle then unpauses
		// (2) and restores speed 1, and 0.5 seconds of running moves the tween to about half.
		Pauser.Pause();
		Assert.Equal(1, Changes);
		Pauser.TogglePause();
		Assert.False(WorldPaused);
		Assert.Equal(1.0f, Swimming["Swim"].speed);
		Engine.Run(0.5f);
		Assert.InRange(Tween.GetPercentage(), 0.4f, 0.6f);
		// Resume while running sends nothing; the toggle pauses (3) and Resume unpauses (4).
		Pauser.Resume();
		Pauser.TogglePause();
		Assert.Equal(3, Changes);
		Pauser.Resume();
		Assert.Equal(4, Changes);
	}

	[Fact]
	public void AMessageBoxIgnoresOtherNamesAndWarnsWithoutAPanel()
	{
		// Only BoxA has a panel; the broadcast names BoxB, so BoxB warns that it lacks a panel and
		// BoxA ignores the message, leaving its panel hidden after a frame.
		MessageBoxListener Box = Make<MessageBoxListener>("BoxA", B => B.gameObject.AddComponent<UIPanel>());
		Make<MessageBoxListener>("BoxB", B => { });
		MonoBehaviour Caller = Box;
		string Name = "BoxB";
		string Accept = "Accepted";
		string Cancel = string.Empty;
		Messenger<string, MonoBehaviour, string, string>.BroadcastToAllListeners("MessageBox", ref Name, ref Caller, ref Accept, ref Cancel);
		Assert.Contains("Warning: Received Message For MessageBox (BoxB) But Can't Do Anything Without A Panel!", Printed);
		Engine.Frame();
		Assert.False(Box.GetComponent<UIPanel>().IsShowing);
	}
}
