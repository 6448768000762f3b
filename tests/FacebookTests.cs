/*
 * Checks the Facebook and Twitter features at two levels. FacebookGameTests runs a whole Game with
 * scripts of tap, select, wait and show commands, with or without an Api server and an account
 * file passed through --facebook. FacebookTests drives SocialNetworkInterface and FacebookCheck
 * directly and records Messenger announcements in order. Both take their account from Account, a
 * JSON object keyed by graph path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class FacebookGameTests
{
	/// <summary>
	/// The me/friends list has three friends, and only friend 1002 has its own entry with birthday
	/// and gender, so asking for any other friend's details fails. One friend name holds an HTML
	/// character reference, which the assertions expect to appear decoded.
	/// </summary>
	public const string Account = "{\"access_token\": \"token-1000\", \"me\": {\"id\": \"1000\", \"name\": \"Pat Player\"},"
		+ " \"me/friends\": {\"data\": [{\"id\": \"1003\", \"name\": \"Zoe Zinc\"}, {\"id\": \"1002\", \"name\": \"Andr&#233; Acid\"}, {\"id\": \"1001\", \"name\": \"Gus Gastric\"}]},"
		+ " \"1002\": {\"id\": \"1002\", \"birthday\": \"05/17/1988\", \"gender\": \"male\"}}";

	[Fact]
	public void WithoutAnAccountConnectingFailsWithItsMessage()
	{
		using (Game TheGame = new Game())
		{
			// Shown[i] is the listing of the i-th show command. Without --facebook there is no
			// account, so connecting leads to the failure panel, and its OK returns to the main
			// menu with the connect button still offered.
			string[] Shown = MenuGameTests.Shows(TheGame.Run("wait 6;show;tap FacebookPromptConnect;wait 2;show;tap FacebookFailureOK;wait 1;show"));
			Assert.Contains("panel PanelManager: FacebookPromptPanel", Shown[0]);
			Assert.Contains("panel PanelManager: FacebookFailurePanel", Shown[1]);
			Assert.Contains("text FacebookFailureText: Facebook: No Facebook account on this device.", Shown[1]);
			Assert.Contains("panel PanelManager: MainMenuPanel", Shown[2]);
			Assert.Contains("button ConnectButton: enabled", Shown[2]);
		}
	}

	[Fact]
	public void ConnectingLogsInAndFriendsBecomePatients()
	{
		string AccountFile = Path.GetTempFileName();
		File.WriteAllText(AccountFile, Account);
		using (Api Server = new Api())
		using (Game TheGame = new Game())
		{
			// The script connects, opens slot 2's friend list, picks the first friend and confirms
			// the replacement. It then tries the same for slot 0 with a friend whose details are
			// missing from Account.
			string Output = TheGame.Run("wait 6;tap FacebookPromptConnect;wait 2;show;tap NewPatient#2;wait 2;show;select FriendList 0;show;tap SelectFriend;wait 1;tap MessageBox_ReplacePatientYes;wait 2;show;"
				+ "tap NewPatient#0;wait 2;show;select FriendList 0;tap SelectFriend;wait 1;tap MessageBox_ReplacePatientYes;wait 2;show;tap FriendFailureOK;wait 1;show", "--api", Server.Url, "--facebook", AccountFile);
			Assert.DoesNotContain("Error", Output);
			string[] Shown = MenuGameTests.Shows(Output);
			Assert.Contains("Storing id:1000", Output);
			Assert.Contains("panel PanelManager: MainMenuPanel", Shown[0]);
			Assert.DoesNotContain("ConnectButton", Shown[0]);
			Assert.Contains("button FacebookBadge: enabled", Shown[0]);
			Assert.Contains("button InviteFriends: enabled", Shown[0]);
			Assert.Contains("panel PanelManager: FriendsPanel", Shown[1]);
			// The list is sorted by name, leaves one of Account's friends out, and keeps
			// SelectFriend disabled until an entry is selected.
			Assert.Contains("button SelectFriend: disabled\ntext FriendName: André Acid\ntext FriendName: Zoe Zinc", Shown[1]);
			Assert.DoesNotContain("FriendName: Gus", Shown[1]);
			Assert.Contains("button SelectFriend: enabled", Shown[2]);
			Assert.Contains("panel PanelManager: MainMenuPanel", Shown[3]);
			// The name, birthday and gender from Account's 1002 entry become slot 2's patient.
			Assert.Contains("text PatientName: André Acid\ntext PatientBirth: 5/17/1988\ntext PatientGender: male", Shown[3]);
			Assert.Contains("text FriendName: Zoe Zinc", Shown[4]);
			// A friend who is already a patient no longer appears in the list.
			Assert.DoesNotContain("FriendName: André", Shown[4]);
			// Friend 1003 has no details in Account, so the failure panel appears, and after OK
			// slot 0 keeps its earlier patient.
			Assert.Contains("text FriendFailureText: Sorry: Could not get friend's information!", Shown[5]);
			Assert.Contains("panel PanelManager: MainMenuPanel", Shown[6]);
			Assert.Contains("text PatientName: Polly Plaque", Shown[6]);

			// A second run of the same Game with the account file logs in on its own with no
			// prompt. A run without the file offers the connect button again.
			string Kept = TheGame.Run("wait 9;show;tap NewPatient#1;wait 2;show", "--facebook", AccountFile);
			string[] Again = MenuGameTests.Shows(Kept);
			Assert.Contains("FacebookConnect: Logging in...", Kept);
			Assert.DoesNotContain("FacebookPromptPanel", Kept);
			Assert.Contains("panel PanelManager: MainMenuPanel", Again[0]);
			Assert.Contains("button FacebookBadge: enabled", Again[0]);
			Assert.DoesNotContain("ConnectButton", Again[0]);
			Assert.Contains("panel PanelManager: FriendsPanel", Again[1]);
			Assert.Contains("button ConnectButton: enabled", TheGame.Run("wait 6;show"));
		}
		File.Delete(AccountFile);
	}
}

public class FacebookTests : EngineTest
{
	[Fact]
	public void TheSocialNetworkInterfaceLogsInFetchesFriendsAndPostsToFacebookAndTwitter()
	{
		// Each listener appends to Heard, so the list assertion below checks both which
		// announcements came and their order.
		List<string> Heard = new List<string>();
		GameObject Listener = new GameObject("Listener");
		Messenger.AddListener(Listener, "FacebookLoggedIn", () => Heard.Add("logged in"));
		Messenger<string>.AddListener(Listener, "FacebookLoginFailed", (ref string Error) => Heard.Add("failed: " + Error));
		Messenger<SocialNetworkInterface.FacebookFriend[]>.AddListener(Listener, "OnFacebookReceivedFriends", (ref SocialNetworkInterface.FacebookFriend[] Friends) => Heard.Add("friends: " + string.Join(", ", Friends.Select(F => F.ID + " " + F.Name))));
		Messenger<long, string, string>.AddListener(Listener, "FacebookReceivedFriendExtraInfoSuccess", (ref long ID, ref string Birthday, ref string Gender) => Heard.Add(ID + " " + Birthday + " " + Gender));
		Messenger.AddListener(Listener, "FacebookReceivedFriendExtraInfoFailure", () => Heard.Add("no details"));
		Messenger<bool>.AddListener(Listener, "OnFacebookPost", (ref bool Posted) => Heard.Add("posted"));
		Func<string, TextAsset> Data = Name => new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", Name)));
		Func<SocialNetworkInterface> MakeInterface = () => Make<SocialNetworkInterface>("SocialNetworkInterface", S =>
		{
			S.FacebookAppID = "123";
			S.FacebookDataSource = Data("WallPosts.xml");
			S.TwitterDataSource = Data("Tweets.xml");
			S.m_TwitterKey = "key";
			S.m_TwitterSecret = "secret";
		});
		MakeInterface();
		// The second SocialNetworkInterface is destroyed at once, as the Unity null comparison
		// shows.
		Assert.True(null == MakeInterface());
		Engine.Frame();
		Assert.Contains("Twitter ready", Printed);

		// Logging in with no account announces the failure. Once Account is set,
		// Facebook_GetFriends first logs in and then announces the friends in Account's order,
		// unsorted. Details for 1002 succeed, and details for 1003, which has no entry, fail.
		FacebookAndroid.setAccount(null);
		SocialNetworkInterface.Facebook_Login();
		FacebookAndroid.setAccount(FacebookGameTests.Account);
		SocialNetworkInterface.Facebook_GetFriends();
		Assert.Equal("1000", SocialNetworkInterface.FacebookID);
		Assert.True(SocialNetworkInterface.IsLoggedInToFacebook);
		Assert.Equal("token-1000", SocialNetworkInterface.Facebook_GetAuth());
		SocialNetworkInterface.Facebook_GetFriendExtraInfo(new SocialNetworkInterface.FacebookFriend { ID = 1002 });
		SocialNetworkInterface.Facebook_GetFriendExtraInfo(new SocialNetworkInterface.FacebookFriend { ID = 1003 });
		Assert.Equal(new[] { "failed: No Facebook account on this device.", "logged in", "friends: 1003 Zoe Zinc, 1002 André Acid, 1001 Gus Gastric", "1002 05/17/1988 male", "no details" }, Heard);

		// An action is posted to me/ plus the action name, with its parameters as JSON.
		SocialNetworkInterface.Facebook_PostAction("microwarriors:clean", new Dictionary<string, string> { { "organ_name", "Colon" } });
		Assert.Contains("Facebook: POST me/microwarriors:clean {\"organ_name\":\"Colon\"}", Printed);
		// Wall template 1 from WallPosts.xml uses the four strings as player, friend, organ and
		// score, and posting announces OnFacebookPost.
		SocialNetworkInterface.Facebook_PostToWall(1, new[] { "Pat", "Gus", "Mouth", "3100" });
		Assert.Contains("\"caption\":\"Pat scored 3100 points cleaning germs in Microwarriors.\"", Printed);
		Assert.Contains("\"name\":\"Pat cleaned Gus's Mouth!\"", Printed);
		Assert.Equal("posted", Heard.Last());
		// Friend wall posts and app requests open the feed and apprequests dialogs, addressed to
		// the given friend ID.
		SocialNetworkInterface.Facebook_PostToFriendWall(1002, "http://www.microwarriors.example/", "Come and play");
		Assert.Contains("Facebook: dialog feed {\"method\":\"feed\",\"link\":\"http://www.microwarriors.example/\",\"description\":\"Come and play\",\"to\":\"1002\"}", Printed);
		SocialNetworkInterface.Facebook_SendAppRequest(1003, "Be my patient");
		Assert.Contains("Facebook: dialog apprequests {\"method\":\"apprequests\",\"message\":\"Be my patient\",\"to\":\"1003\"}", Printed);
		Assert.Equal("http://graph.facebook.com/1002/picture?type=large", SocialNetworkInterface.Facebook_GetFriendProfilePictureURL(new SocialNetworkInterface.FacebookFriend { ID = 1002 }));
		SocialNetworkInterface.Facebook_Logout();
		Assert.False(SocialNetworkInterface.IsLoggedInToFacebook);

		// Twitter_Post logs in before posting, and template 1 from Tweets.xml takes friend, organ
		// and score. Removing carriage returns lets the two printed lines match under either line
		// ending.
		SocialNetworkInterface.Twitter_Post(1, new[] { "Gus", "Mouth", "3100" });
		Assert.Contains("Twitter login succesful\nTwitter: I just cleaned Gus's Mouth with a score of 3100 in #Microwarriors!", Printed.Replace("\r", string.Empty));
	}

	[Fact]
	public void FacebookCheckPromptsOnceTheMainMenuShowsWhenLoggedOutForLongAndConnectsWhenLoggedIn()
	{
		// Starts logged out, with the last prompt shown ten days ago, past the five days of
		// m_DaysToCheck.
		FacebookAndroid.logout();
		List<string> Heard = new List<string>();
		GameObject Listener = new GameObject("Listener");
		Messenger.AddListener(Listener, "FacebookPromptConnect", () => Heard.Add("prompt"));
		Messenger.AddListener(Listener, "FacebookConnect", () => Heard.Add("connect"));
		GameObject Profile = EndGamesAPIPlayerProfile.GetPlayerProfileGameObject();
		DateTime LongAgo = DateTime.Now.AddDays(-10);
		Messenger<DateTime>.Broadcast(Profile, "PlayerProfileSetLastFacebookConnectPromptShowtime", ref LongAgo);
		UIPanelManager Panels = new GameObject("Panels").AddComponent<UIPanelManager>();
		UIPanel Main = new GameObject("Main").AddComponent<UIPanel>();
		Main.transform.parent = Panels.transform;
		Func<FacebookCheck> Check = () => Make<FacebookCheck>("FacebookCheck", C => { C.m_PanelManager = Panels; C.m_MainMenuPanel = Main; C.m_DaysToCheck = 5; });

		// Nothing is announced until the main menu panel is brought in. Then the prompt comes
		// once, and the profile's showtime is set to the present.
		Check();
		Engine.Run(1.0f);
		Assert.Empty(Heard);
		Panels.BringIn(Main, UIPanelManager.MENU_DIRECTION.Forwards);
		Engine.Run(1.0f);
		Assert.Equal(new[] { "prompt" }, Heard);
		DateTime Shown = DateTime.MinValue;
		Messenger<DateTime>.Broadcast(Profile, "PlayerProfileGetLastFacebookConnectPromptShowtime", ref Shown);
		Assert.True(DateTime.Now - Shown < TimeSpan.FromMinutes(1));
		// A new check right afterwards finds the prompt recent and announces nothing.
		Check();
		Engine.Run(1.0f);
		Assert.Equal(new[] { "prompt" }, Heard);
		// Once logged in, a new check announces FacebookConnect instead of prompting.
		FacebookAndroid.setAccount("{}");
		FacebookAndroid.showLoginDialog();
		Check();
		Engine.Run(1.0f);
		// Logging out comes before the assert, so the account is logged out again even when the
		// assert fails.
		FacebookAndroid.logout();
		Assert.Equal(new[] { "prompt", "connect" }, Heard);
	}
}
