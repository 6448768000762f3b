using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EndGamesAPIModels;
using UnityEngine;
using Xunit;

public class ApiGameTests
{
	[Fact]
	public void PreloadLoadsTheServersOptionsAndNewsBeforeTheStore()
	{
		// The server and the game are disposed in reverse order, so the prefs file is deleted only
		// after the server has stopped.
		using (Api Server = new Api())
		using (Game TheGame = new Game())
		{
			string Output = TheGame.Run("wait 6;show", "--api", Server.Url);
			Assert.Contains("EndApiWebRequest: " + Server.Url + "/options", Output);
			Assert.Contains("EndApiWebRequest: " + Server.Url + "/news", Output);
			// The script must announce the end of its preload before the example reacts to it.
			Assert.True(Output.IndexOf("API: PreloadComplete") < Output.IndexOf("preload complete"));
			Assert.Contains("scenes: Scene-StoreUI", Output);
			Assert.Contains("text Item202Title: Titanium Armor", Output);
			// The example's api check prints option 87 before and after a change, so one run shows
			// progress going from 0 to 1 and the option becoming unlocked with a count of 1.
			Assert.Contains("Testing api\nGot Options: Option 87: Progress 0, Unlocked False, Count 0\nGot Options: Option 87: Progress 1, Unlocked True, Count 1\nHas Option: True", Output);
			Assert.DoesNotContain("Error", Output);
		}
	}

	[Fact]
	public void OfflineOptionsComeFromTheCacheOfAnEarlierRunElseFromTheFirstInstallCache()
	{
		using (Game TheGame = new Game())
		{
			// Only the address of a stopped server is kept, so that requests to it fail.
			string Url;
			using (Api Server = new Api())
			{
				Url = Server.Url;
			}
			// With nothing cached in the new prefs file, the options come from the first install
			// data, and its costs are printed with the en-US grouping, for example 2,000.
			string FirstInstall = TheGame.Run("wait 6;show", "--api", Url);
			Assert.Contains("Warning: Using initial data due to internet issues", FirstInstall);
			Assert.Contains("Warning: EndAPI:LoadNewsError: Response empty", FirstInstall);
			Assert.Contains("scenes: Scene-StoreUI", FirstInstall);
			foreach (string Cost in new[] { "Item200IgcCost: 500", "Item201IgcCost: 2,000", "Item202IgcCost: 300", "Item210IgcCost: 100", "Item211IgcCost: 150", "Item220IapCost: $0.99" })
			{
				Assert.Contains("text " + Cost, FirstInstall);
			}

			using (Api Server = new Api())
			{
				// A short run against a live server is enough to write its options into the shared
				// prefs file.
				TheGame.Run("wait 1", "--api", Server.Url);
				Url = Server.Url;
			}
			// That server is stopped too, so these options can only come from the cache the
			// earlier run wrote.
			string Cached = TheGame.Run("wait 6;show", "--api", Url);
			Assert.Contains("EndApiCacheRequest: " + Url + "/options", Cached);
			Assert.DoesNotContain("Using initial data", Cached);
			Assert.Contains("text Item202Title: Titanium Armor", Cached);
		}
	}

	[Fact]
	public void AStartThatTheServerRefusesReachesTheMenuWithTheFirstInstallOptionsAndKeepsNoErrorAnswer()
	{
		using (Game TheGame = new Game())
		{
			string Refused;
			// A server that is given a different secret answers the game's signed requests with
			// 401.
			using (Api Server = new Api("wrong"))
			{
				// MenuGameTests.ToStore is the command string, from the menu tests, that walks
				// from the menu to the store.
				Refused = TheGame.Run(MenuGameTests.ToStore + ";show", "--api", Server.Url);
			}
			Assert.Contains("Error: 401 Unauthorized", Refused);
			Assert.Contains("Warning: Using initial data due to internet issues", Refused);
			Assert.Contains("panel PanelManager: MainMenuPanel", Refused);
			Assert.Contains("text Item202IgcCost: 300", Refused);

			using (Api Server = new Api())
			{
				// The same prefs file is used again, so a refused answer that had been cached
				// would show up here as an error or as initial data.
				string Loaded = TheGame.Run(MenuGameTests.ToStore + ";show", "--api", Server.Url);
				Assert.DoesNotContain("Using initial data", Loaded);
				Assert.DoesNotContain("Error", Loaded);
				Assert.Contains("text Item202Title: Titanium Armor", Loaded);
			}
		}
	}

	[Fact]
	public void TheTestModeUsesTheTestAccountAndSavesItsOptionsOnTheServer()
	{
		using (Api Server = new Api())
		using (Game TheGame = new Game())
		{
			string TestMode = TheGame.Run("wait 16", "--api", Server.Url, "--test-mode");
			Assert.Contains("EndAPI: User Info Load", TestMode);
			Assert.Contains("EndApiWebRequest: " + Server.Url + "/account/saveoptions", TestMode);
			// Without --test-mode the same game loads no user info.
			Assert.DoesNotContain("EndAPI: User Info Load", TheGame.Run("wait 6", "--api", Server.Url));
		}
	}
}

public class ApiTests : EngineTest
{
	private static EndGamesAPI MakeApi(string Url, Action<EndGamesAPI> Setup = null)
	{
		return Make<EndGamesAPI>("EndGamesAPI", A =>
		{
			// The trailing slash is added because request addresses are printed as the base
			// followed directly by a path such as options.
			A.m_ApiUrl = Url + "/";
			A.m_ApiKey = ApiServer.s_DefaultKey;
			A.m_SecretKey = ApiServer.s_DefaultSecret;
			A.m_OptionsLoading = EndGamesAPI.LoadStyle.PRELOAD;
			A.m_NewsLoading = EndGamesAPI.LoadStyle.PRELOAD;
			A.m_FirstInstallCache = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "FirstInstallOptions.json"));
			A.m_IapIdPrefix = string.Empty;
			A.m_WaitForExternalSettings = false;
			if (null != Setup)
			{
				Setup(A);
			}
		});
	}

	/// <summary>
	/// Found starts null and stays null unless a listener writes an option into it by ref, which is
	/// how GetOption(999) comes back null.
	/// </summary>
	private static Option GetOption(int OptionID)
	{
		Option Found = null;
		Messenger<int, Option>.BroadcastToAllListeners("EndAPI:GetOption", ref OptionID, ref Found);
		return Found;
	}

	private static bool HasOption(int OptionID)
	{
		bool Has = false;
		Messenger<int, bool>.BroadcastToAllListeners("EndAPI:HasOption", ref OptionID, ref Has);
		return Has;
	}

	private static void SetOption(int OptionID, int ParentOptionID, float Progress)
	{
		Messenger<int, int, float>.BroadcastToAllListeners("EndAPI:SetOption", ref OptionID, ref ParentOptionID, ref Progress);
	}

	private static Dictionary<int, UserOption> GetUserOptions()
	{
		Dictionary<int, UserOption> UserOptions = null;
		Messenger<Dictionary<int, UserOption>>.BroadcastToAllListeners("EndAPI:GetUserOptions", ref UserOptions);
		return UserOptions;
	}

	/// <summary>
	/// The listener is removed after Act, so only messages sent during Act count, and a later call
	/// with the same Source starts fresh.
	/// </summary>
	private static bool Heard(GameObject Source, string Message, Action Act)
	{
		bool WasHeard = false;
		Callback Listener = () => WasHeard = true;
		Messenger.AddListener(Source, Message, Listener);
		Act();
		Messenger.RemoveListener(Source, Message, Listener);
		return WasHeard;
	}

	[Fact]
	public void LazyLoadingCompletesThePreloadAtOnceAndLoadsAfterwards()
	{
		using (Api Server = new Api())
		{
			// Lazy loading is set for both options and news, so the preload completes before
			// anything is fetched.
			MakeApi(Server.Url, A => { A.m_OptionsLoading = EndGamesAPI.LoadStyle.LAZYLOAD; A.m_NewsLoading = EndGamesAPI.LoadStyle.LAZYLOAD; });
			Dictionary<int, Option> Options = null;
			bool Complete = false;
			Callback OnComplete = () =>
			{
				SetOption(200, 0, UserOption.s_ProgressPurchased);
				// Inside the handler the options have not loaded yet, so buying 200 cannot make
				// HasOption true, and Complete is set only when HasOption is false.
				Complete = !HasOption(200);
				Messenger<Dictionary<int, Option>>.BroadcastToAllListeners("EndAPI:GetAllOptions", ref Options);
			};
			GameObject Listener = new GameObject("Listener");
			Messenger.AddListener(Listener, "EndAPI:PreloadComplete", OnComplete);
			Engine.Run(0.5f);
			Assert.True(Complete);
			Assert.Null(Options);
			// Half a second later the lazy load has run and option 200 is known by name.
			Assert.Equal("Speedy Warriors", GetOption(200).Name);
		}
	}

	[Fact]
	public void ReadingOptionsAnswersOptionsByIdTypeAndPossession()
	{
		using (Api Server = new Api())
		{
			MakeApi(Server.Url);
			Engine.Run(0.5f);
			// A second EndGamesAPI compares equal to null, so the first one stays the one that
			// answers.
			Assert.True(null == MakeApi(Server.Url));
			Assert.Equal("Germ Bomb", GetOption(210).Name);
			Assert.Null(GetOption(999));
			string Type = "upgrade";
			Dictionary<int, Option> Upgrades = null;
			Messenger<string, Dictionary<int, Option>>.BroadcastToAllListeners("EndAPI:GetOptionsByType", ref Type, ref Upgrades);
			Assert.Equal(new[] { 100, 200, 201, 202 }, Upgrades.Keys.OrderBy(K => K));
			Dictionary<int, Option> All = null;
			Messenger<Dictionary<int, Option>>.BroadcastToAllListeners("EndAPI:GetAllOptions", ref All);
			Assert.Equal(24, All.Count);

			Assert.True(HasOption(100));
			// Buying 202 alone does not give it: its parent 201 has to be unlocked first, and once
			// 201 is bought 202 counts as had.
			Assert.False(HasOption(202));
			SetOption(202, 0, UserOption.s_ProgressPurchased);
			Assert.False(HasOption(202));
			SetOption(201, 0, UserOption.s_ProgressPurchased);
			Assert.True(HasOption(202));
			Assert.True(GetOption(202).IsParentUnlocked());
		}
	}

	[Fact]
	public void SettingOptionsCompletesAtTheAchievementAndCountsPurchasesAndUses()
	{
		using (Api Server = new Api())
		{
			MakeApi(Server.Url);
			Engine.Run(0.5f);
			// Progress below 1 is stored without unlocking; reaching 1.0 unlocks the option and
			// sets its count to 1.
			SetOption(133, 0, 0.5f);
			Assert.Equal(0.5f, GetOption(133).UserValues.Progress);
			Assert.False(GetOption(133).UserValues.Unlocked);
			SetOption(133, 0, 1.0f);
			Assert.True(GetOption(133).UserValues.Unlocked);
			Assert.Equal(1, GetOption(133).UserValues.Count);

			// Buying 200 twice leaves its count at 1, while 210 counts each purchase, and each use
			// takes one away; three uses from 2 stop at 0 instead of going below, and then 210 is
			// no longer had.
			SetOption(200, 0, UserOption.s_ProgressPurchased);
			SetOption(200, 0, UserOption.s_ProgressPurchased);
			Assert.Equal(1, GetOption(200).UserValues.Count);
			SetOption(210, 0, UserOption.s_ProgressPurchased);
			SetOption(210, 0, UserOption.s_ProgressPurchased);
			Assert.Equal(2, GetOption(210).UserValues.Count);
			SetOption(210, 0, UserOption.s_ProgressUsed);
			Assert.Equal(1, GetOption(210).UserValues.Count);
			SetOption(210, 0, UserOption.s_ProgressUsed);
			SetOption(210, 0, UserOption.s_ProgressUsed);
			Assert.Equal(0, GetOption(210).UserValues.Count);
			Assert.False(HasOption(210));

			// Progress given with a parent ID is kept as a child of the parent's user option, here
			// 210, and leaves option 134's own values at 0.
			SetOption(134, 210, 0.25f);
			Assert.Equal(0.25f, GetUserOptions()[210].Children[134].Progress);
			Assert.Equal(0.0f, GetOption(134).UserValues.Progress);
		}
	}

	[Fact]
	public void UserOptionsAreSavedLocallyAndRemotelyAndReadBackOnTheNextStart()
	{
		using (Api Server = new Api())
		{
			// The options are saved both locally and remotely every 2 seconds, so each
			// Engine.Run(2.0f) below covers one save.
			EndGamesAPI First = MakeApi(Server.Url, A => { A.m_SaveUserOptionsLocally = true; A.m_SaveUserOptionsRemotely = true; A.m_SaveUserOptionsInterval = 2.0f; });
			Engine.Run(0.5f);
			long Account = 42;
			Messenger<long>.BroadcastToAllListeners("EndAPI:SetAccountID", ref Account);
			Engine.Run(0.5f);
			UserRecord User = null;
			Messenger<UserRecord>.BroadcastToAllListeners("EndAPI:GetUserInfo", ref User);
			Assert.Equal(42, User.EndAccountID);
			SetOption(200, 0, UserOption.s_ProgressPurchased);
			SetOption(136, 200, 0.75f);
			Assert.True(Heard(First.gameObject, "EndAPI:UserOptionsSaved", () => Engine.Run(2.0f)));
			Assert.Contains("EndApiWebRequest: " + Server.Url + "/account/saveoptions", Printed);
			// A change to a child's progress alone marks its parent for saving, and buying that
			// parent afterwards keeps the child progress of 0.5.
			SetOption(137, 201, 0.5f);
			Assert.True(Heard(First.gameObject, "EndAPI:UserOptionsSaved", () => Engine.Run(2.0f)));
			SetOption(201, 0, UserOption.s_ProgressPurchased);
			Assert.True(Heard(First.gameObject, "EndAPI:UserOptionsSaved", () => Engine.Run(2.0f)));
			Assert.Equal(0.5f, GetUserOptions()[201].Children[137].Progress);
			UnityEngine.Object.DestroyImmediate(First.gameObject);

			// Port 1 on loopback has no server, so option 200's count of 1 here can only come from
			// the local save of the first script.
			EndGamesAPI Local = MakeApi("http://127.0.0.1:1", A => A.m_SaveUserOptionsLocally = true);
			Engine.Run(0.5f);
			Assert.Equal(1, GetOption(200).UserValues.Count);
			UnityEngine.Object.DestroyImmediate(Local.gameObject);

			// When options are only saved remotely, user options are loaded for an account: the
			// count stays 0 until the account ID is set, and then the server returns the count and
			// the child progress.
			MakeApi(Server.Url, A => A.m_SaveUserOptionsRemotely = true);
			Engine.Run(0.5f);
			Assert.Equal(0, GetOption(200).UserValues.Count);
			Messenger<long>.BroadcastToAllListeners("EndAPI:SetAccountID", ref Account);
			Engine.Run(0.5f);
			Assert.Equal(1, GetOption(200).UserValues.Count);
			Assert.Equal(0.75f, GetUserOptions()[200].Children[136].Progress);
		}
	}

	[Fact]
	public void ASaveThatFailsIsPostedAgainWithItsOptionsAndNoMoreThanItsTries()
	{
		// A server that knows the account, refuses the first Refused saves and records each save's method and body.
		List<string> Saves = new List<string>();
		// Refused-- > 0 refuses while the number is positive: starting at 1 the first save gets
		// 500 and the second succeeds; starting at 2 both saves of the second round fail.
		int Refused = 1;
		System.Net.HttpListener Listener = new System.Net.HttpListener();
		string Url = Api.FreeUrl();
		Listener.Prefixes.Add(Url + "/");
		Listener.Start();
		System.Threading.Tasks.Task.Run(() =>
		{
			while (Listener.IsListening)
			{
				System.Net.HttpListenerContext Context = Listener.GetContext();
				string Path = Context.Request.Url.AbsolutePath;
				// The account path answers with account 42 and every path other than the two
				// handled here is answered 500.
				string Answer = "/account" == Path ? "{\"success\":true,\"UserInfo\":{\"EndAccountID\":42}}" : null;
				if ("/account/saveoptions" == Path)
				{
					Saves.Add(Context.Request.HttpMethod + " " + new StreamReader(Context.Request.InputStream).ReadToEnd());
					Answer = Refused-- > 0 ? null : "{\"success\":true,\"UserOptions\":[{\"OptionID\":200,\"Count\":1}]}";
				}
				Context.Response.StatusCode = null == Answer ? 500 : 200;
				byte[] Body = System.Text.Encoding.UTF8.GetBytes(Answer ?? string.Empty);
				Context.Response.OutputStream.Write(Body, 0, Body.Length);
				Context.Response.Close();
			}
		});
		try
		{
			// Two web tries allow one repeat of a failed save, so a single refusal still ends in a
			// saved option that is no longer dirty.
			MakeApi(Url, A => { A.m_NewsLoading = EndGamesAPI.LoadStyle.NONE; A.m_CacheOptions = false; A.m_SaveUserOptionsRemotely = true; A.m_WebTries = 2; });
			Engine.Run(0.5f);
			long Account = 42;
			Messenger<long>.BroadcastToAllListeners("EndAPI:SetAccountID", ref Account);
			Engine.Run(0.5f);
			SetOption(200, 0, UserOption.s_ProgressPurchased);
			EndGamesAPIUtilities.SaveOptions();
			Engine.Run(0.5f);
			Assert.Equal(2, Saves.Count);
			Assert.False(GetUserOptions()[200].Dirty);

			Refused = 2;
			SetOption(200, 0, UserOption.s_ProgressPurchased);
			EndGamesAPIUtilities.SaveOptions();
			Engine.Run(0.5f);
			// Both tries fail this time and no third is made, so the total goes from 2 to 4 and
			// every save is a POST of UserOptions.
			Assert.Equal(4, Saves.Count);
			Assert.All(Saves, Save => Assert.StartsWith("POST UserOptions=", Save));
			Assert.Contains("Error: 500 Internal Server Error", Printed);
		}
		finally
		{
			Listener.Stop();
		}
	}

	[Fact]
	public void NewsStepsForwardAndBackWrappingAround()
	{
		using (Api Server = new Api())
		{
			MakeApi(Server.Url);
			Engine.Run(0.5f);
			// Index is passed by ref, so each step starts where the one before left it: from the
			// first item, previous wraps to the last, NewsID 3, and next wraps back to NewsID 1.
			int Index = 0;
			NewsItem Item = null;
			Messenger<int, NewsItem>.BroadcastToAllListeners("EndAPI:GetCurrentNews", ref Index, ref Item);
			Assert.Equal(1, Item.NewsID);
			Messenger<int, NewsItem>.BroadcastToAllListeners("EndAPI:GetPreviousNews", ref Index, ref Item);
			Assert.Equal(3, Item.NewsID);
			Messenger<int, NewsItem>.BroadcastToAllListeners("EndAPI:GetNextNews", ref Index, ref Item);
			Assert.Equal(1, Item.NewsID);
			List<NewsItem> All = null;
			Messenger<List<NewsItem>>.BroadcastToAllListeners("EndAPI:GetAllNews", ref All);
			Assert.Equal(3, All.Count);

			int Count, NewsID;
			string Subject, Body, Extra;
			// The utility calls step through the same three items: the current one, then the next,
			// whose body is read, then back to NewsID 1.
			EndGamesAPIUtilities.GetNewsCount(out Count);
			Assert.Equal(3, Count);
			EndGamesAPIUtilities.GetCurrentNews(out NewsID, out Subject, out Body, out Extra);
			Assert.Equal("Welcome, Microwarrior!", Subject);
			EndGamesAPIUtilities.GetNextNews(out NewsID, out Subject, out Body, out Extra);
			Assert.Equal("Bombs are on sale in the store.", Body);
			EndGamesAPIUtilities.GetPreviousNews(out NewsID, out Subject, out Body, out Extra);
			Assert.Equal(1, NewsID);
		}
	}

	[Fact]
	public void LeaderboardsReportScoresAndLoadThoseOfTheGivenUsersAtMostOnceAMinute()
	{
		using (Api Server = new Api())
		{
			MakeApi(Server.Url);
			Engine.Run(0.5f);
			int Board = 2;
			float Score = 500.0f;
			string Data = "Mouth";
			string Player = "player-1";
			Messenger<int, float, string, string>.BroadcastToAllListeners("EndAPI:ReportScore", ref Board, ref Score, ref Data, ref Player);
			Engine.Run(0.5f);

			string[] Users = { "player-1", "player-2" };
			List<LeaderboardItem> Scores = null;
			int Loaded = 0;
			Messenger.AddListener(new GameObject("Listener"), "EndAPI:LoadLeaderboardComplete", () => ++Loaded);
			// The first request only starts a load and the second, made before its answer, starts
			// none, so Scores stays null and exactly one load completes.
			Messenger<int, string[], List<LeaderboardItem>>.BroadcastToAllListeners("EndAPI:GetAllLeaderboards", ref Board, ref Users, ref Scores);
			Messenger<int, string[], List<LeaderboardItem>>.BroadcastToAllListeners("EndAPI:GetAllLeaderboards", ref Board, ref Users, ref Scores);
			Assert.Null(Scores);
			Assert.Equal(0, Loaded);
			Engine.Run(0.5f);
			Assert.Equal(1, Loaded);
			Messenger<int, string[], List<LeaderboardItem>>.BroadcastToAllListeners("EndAPI:GetAllLeaderboards", ref Board, ref Users, ref Scores);
			Assert.Equal(500.0f, Scores.Single().score);
			Assert.Equal("player-1", Scores.Single().fbID);

			Player = "player-2";
			Score = 700.0f;
			Messenger<int, float, string, string>.BroadcastToAllListeners("EndAPI:ReportScore", ref Board, ref Score, ref Data, ref Player);
			Engine.Run(0.5f);
			// A new score of 700 is reported, but loads within a minute of the last one are not
			// made, so the list still holds only the earlier entry.
			Messenger<int, string[], List<LeaderboardItem>>.BroadcastToAllListeners("EndAPI:GetAllLeaderboards", ref Board, ref Users, ref Scores);
			Engine.Run(0.5f);
			Messenger<int, string[], List<LeaderboardItem>>.BroadcastToAllListeners("EndAPI:GetAllLeaderboards", ref Board, ref Users, ref Scores);
			Assert.Single(Scores);
			// After a minute a request loads again, and the scores come back highest first.
			Engine.Run(60.0f);
			Messenger<int, string[], List<LeaderboardItem>>.BroadcastToAllListeners("EndAPI:GetAllLeaderboards", ref Board, ref Users, ref Scores);
			Engine.Run(0.5f);
			Messenger<int, string[], List<LeaderboardItem>>.BroadcastToAllListeners("EndAPI:GetAllLeaderboards", ref Board, ref Users, ref Scores);
			Assert.Equal(new[] { 700.0f, 500.0f }, Scores.Select(S => S.score));
		}
	}

	[Fact]
	public void TheServerRefusesAWrongAuthKeyAndRefreshingReloadsWhatHasLoaded()
	{
		using (Api Server = new Api())
		{
			EndGamesAPI Refused = MakeApi(Server.Url, A => { A.m_SecretKey = "wrong"; A.m_NewsLoading = EndGamesAPI.LoadStyle.NONE; A.m_CacheOptions = false; });
			Engine.Run(0.5f);
			Assert.Contains("Error: 401 Unauthorized", Printed);
			Assert.Contains("Warning: Using initial data due to internet issues", Printed);
			UnityEngine.Object.DestroyImmediate(Refused.gameObject);

			MakeApi(Server.Url, A => A.m_NewsLoading = EndGamesAPI.LoadStyle.NONE);
			Engine.Run(0.5f);
			// Splitting by the request text gives one more piece than it appears, so comparing
			// lengths compares the number of web requests made.
			int Requests = Printed.Split("EndApiWebRequest: " + Server.Url + "/options").Length;
			bool Forced = false;
			// A refresh that is not forced reads from the cache instead of the server; a forced
			// one makes exactly one more web request.
			Messenger<bool>.BroadcastToAllListeners("EndAPI:Refresh", ref Forced);
			Engine.Run(0.5f);
			Assert.Equal(Requests, Printed.Split("EndApiWebRequest: " + Server.Url + "/options").Length);
			Assert.Contains("EndApiCacheRequest: " + Server.Url + "/options", Printed);
			Forced = true;
			Messenger<bool>.BroadcastToAllListeners("EndAPI:Refresh", ref Forced);
			Engine.Run(0.5f);
			Assert.Equal(Requests + 1, Printed.Split("EndApiWebRequest: " + Server.Url + "/options").Length);

			using (Api Other = new Api())
			{
				string Host = Other.Url + "/";
				Messenger<string>.BroadcastToAllListeners("EndAPI:SetApiHost", ref Host);
				Engine.Run(0.5f);
				Assert.Equal(Host, EndGamesAPI.GetApiHost());
				Assert.Contains("EndApiWebRequest: " + Other.Url + "/options", Printed);
				// Pausing and resuming reloads the options from the cache kept for the new host.
				Engine.Pause(true);
				Engine.Pause(false);
				Engine.Run(0.5f);
				Assert.Contains("EndApiCacheRequest: " + Other.Url + "/options", Printed);
			}
		}
	}

	[Fact]
	public void EndGamesAPIUtilitiesReadAndChangeOptionsAndDressControls()
	{
		using (Api Server = new Api())
		{
			MakeApi(Server.Url);
			Engine.Run(0.5f);
			List<string> Heard = new List<string>();
			GameObject Listener = new GameObject("Listener");
			// The listeners record each option event in order, and the en-US culture set for every
			// EngineTest prints the progress as 0.5.
			Messenger<int, float>.AddListener(Listener, "OptionProgressSet", (ref int ID, ref float Progress) => Heard.Add("progress " + ID + " " + Progress));
			Messenger<int, int>.AddListener(Listener, "OptionCountIncremented", (ref int ID, ref int Count) => Heard.Add("more " + ID + " " + Count));
			Messenger<int, int>.AddListener(Listener, "OptionCountDecremented", (ref int ID, ref int Count) => Heard.Add("fewer " + ID + " " + Count));

			Option Found;
			Assert.True(EndGamesAPIUtilities.GetOption(210, out Found));
			Assert.False(EndGamesAPIUtilities.GetHasOption(210));
			EndGamesAPIUtilities.IncrementOptionCount(210);
			EndGamesAPIUtilities.IncrementOptionCount(210);
			Assert.True(EndGamesAPIUtilities.GetHasOption(210));
			Assert.True(EndGamesAPIUtilities.GetCanUseOption(210, string.Empty));
			bool Allowed = false;
			// Given a message name, GetCanUseOption asks its listener through a ref bool; with an
			// empty name, having the option is enough.
			Messenger<bool>.AddListener(Listener, "TestCanUse", (ref bool CanUse) => CanUse = Allowed);
			Assert.False(EndGamesAPIUtilities.GetCanUseOption(210, "TestCanUse"));
			Allowed = true;
			Assert.True(EndGamesAPIUtilities.GetCanUseOption(210, "TestCanUse"));
			EndGamesAPIUtilities.DecrementOptionCount(210);
			EndGamesAPIUtilities.SetOptionProgress(140, 0.5f);
			// An unknown option ID raises no progress event, so the recorded list ends with option
			// 140.
			EndGamesAPIUtilities.SetOptionProgress(999, 0.5f);
			Assert.Equal(new[] { "more 210 1", "more 210 2", "fewer 210 1", "progress 140 0.5" }, Heard);
			Assert.Equal(0.5f, GetOption(140).UserValues.Progress);
			EndGamesAPIUtilities.SaveOptions();
			Assert.Contains("EndAPI: Saving User Options", Printed);

			GameObject Control = new GameObject("Control");
			UIButton Button = Control.AddComponent<UIButton>();
			SpriteText Label = new GameObject("Label").AddComponent<SpriteText>();
			Label.transform.parent = Control.transform;
			// Alpha is given on a 0 to 255 scale: 300 gives 1.0 and 51 gives 51/255 = 0.2, and the
			// label shows the call reaches the control's children.
			EndGamesAPIUtilities.SetControlAlpha(Control, 300);
			Assert.Equal(1.0f, Button.Color.a);
			EndGamesAPIUtilities.SetControlAlpha(Control, 51);
			Assert.Equal(0.2f, Label.Color.a);
			// Hiding sets alpha to 0 on the button and its label, and showing again brings the
			// alpha back to 1.
			EndGamesAPIUtilities.HideControl(Control, true);
			Assert.True(Button.IsHidden());
			Assert.True(Label.IsHidden());
			Assert.Equal(0.0f, Label.Color.a);
			EndGamesAPIUtilities.HideControl(Control, false);
			Assert.False(Label.IsHidden());
			Assert.Equal(1.0f, Button.Color.a);
		}
	}
}
