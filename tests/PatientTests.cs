/*
 * Checks the player profile and patient records kept in PlayerPrefs and reached through Messenger
 * broadcasts to their game objects, plus the patient list built from them. Requests pass values by
 * ref: a helper seeds a default, broadcasts, and reads back what a listener wrote. The tests save,
 * destroy the object and get it again, which reloads the saved data, then overwrite the stored
 * JSON with an older format and load to see defaults filled in. The game test runs the whole game
 * to show coins kept across runs and the test-mode flag starting with 100,000.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ProfileGameTests
{
	[Fact]
	public void TheProfileKeepsItsCoinsBetweenRunsAndTheTestModeStartsRich()
	{
		using (Game TheGame = new Game())
		{
			// Buying in one run leaves 900 coins, and the next run on the same Game still shows
			// 900.
			Assert.Contains("text Coins: 900 coins", TheGame.Run(MenuGameTests.ToStore + ";tap Item210Buy;wait 1;tap MessageBox_ConfirmIgcBuyYes;wait 1;show"));
			Assert.Contains("text Coins: 900 coins", TheGame.Run(MenuGameTests.ToStore + ";show"));
		}
		using (Game TheGame = new Game())
		{
			// A new Game started with --test-mode shows 100,000 coins.
			Assert.Contains("text Coins: 100,000 coins", TheGame.Run(MenuGameTests.ToStore + ";show", "--test-mode"));
		}
	}
}

public class PatientTests : EngineTest
{
	private static int Igc()
	{
		// Starts at -1, an amount the profile never holds since it stops at 0 (see the -2000
		// step), so an unanswered request stands out.
		int Amount = -1;
		Messenger<int>.Broadcast(EndGamesAPIPlayerProfile.GetPlayerProfileGameObject(), "PlayerProfileGetIgcAmount", ref Amount);
		return Amount;
	}

	private static T Ask<T>(GameObject Target, string Message, T Value)
	{
		// Value comes back unchanged if nothing handles Message, so callers pass defaults that
		// differ from the expected answer, as the true and false pairs below do.
		Messenger<T>.Broadcast(Target, Message, ref Value);
		return Value;
	}

	[Fact]
	public void ThePlayerProfileIsMadeOnFirstUseAndKeptWithItsCoinsNewsAndPromptTime()
	{
		List<int> Heard = new List<int>();
		GameObject Listener = new GameObject("Listener");
		// Coin amounts are recorded as they are and news counts negated, so one list shows both
		// streams in order.
		Messenger<int>.AddListener(Listener, "PlayerProfileIgcAmountAltered", (ref int Amount) => Heard.Add(Amount));
		Messenger<int>.AddListener(Listener, "PlayerProfileNumReadNewsIDsAltered", (ref int Count) => Heard.Add(-Count));
		SpriteText Shown = Make<SpriteText>("Coins", T => T.Text = string.Empty);
		Make<EndGamesAPIPlayerProfileIgcAmountDisplay>("Display", D => { D.m_IgcAmountText = Shown; D.m_FormatString = "{0:N0} coins"; });
		Make<EndGamesAPIPlayerProfileLoader>("Loader", L => L.m_InitialIgcAmount = 1500);
		GameObject Profile = EndGamesAPIPlayerProfile.GetPlayerProfileGameObject();
		// The profile answers that it is new before the first frame; the loader's 1500 is applied
		// by that frame.
		Assert.True(Ask(Profile, "PlayerProfileGetIsNew", false));
		Engine.Frame();
		Assert.Equal(1500, Igc());
		Assert.Equal("1,500 coins", Shown.Text);
		// Altering by -2000 from 1500 stops at 0 rather than -500.
		Ask(Profile, "PlayerProfileAlterIgcAmount", -2000);
		Assert.Equal(0, Igc());
		// The second add of ID 3 is a duplicate and raises no broadcast, so the counts heard are
		// only -1 and -2, giving 1500, 0, -1, -2.
		Ask(Profile, "PlayerProfileAddReadNewsID", 3);
		Ask(Profile, "PlayerProfileAddReadNewsID", 3);
		Ask(Profile, "PlayerProfileAddReadNewsID", 5);
		Assert.Equal(new[] { 1500, 0, -1, -2 }, Heard);
		Assert.Equal("0 coins", Shown.Text);
		int NewsID = 5;
		bool IsRead = false;
		Messenger<int, bool>.Broadcast(Profile, "PlayerProfileGetIsNewsIDRead", ref NewsID, ref IsRead);
		Assert.True(IsRead);
		DateTime Prompted = new DateTime(2026, 12, 1, 8, 30, 0);
		Ask(Profile, "PlayerProfileSetLastFacebookConnectPromptShowtime", Prompted);
		Ask(Profile, "PlayerProfileAlterIgcAmount", 42);
		// Save writes the prompt time and the 42 coins before the object is destroyed.
		Messenger.Broadcast(Profile, "PlayerProfileSave");

		UnityEngine.Object.DestroyImmediate(Profile);
		// Getting the object after DestroyImmediate makes a new one that loads the saved data: not
		// new, 42 coins, two news IDs, the same prompt time.
		Profile = EndGamesAPIPlayerProfile.GetPlayerProfileGameObject();
		Assert.False(Ask(Profile, "PlayerProfileGetIsNew", true));
		Assert.Equal(42, Igc());
		Assert.Equal(2, Ask(Profile, "PlayerProfileGetNumReadNewsIDs", 0));
		Assert.Equal(Prompted, Ask(Profile, "PlayerProfileGetLastFacebookConnectPromptShowtime", DateTime.Now));

		// The stored JSON is replaced with a version 0 record holding only the coin amount;
		// loading it gives 250 coins, no news IDs (the default of 7 is overwritten with 0) and
		// DateTime.MinValue as the prompt time.
		PlayerPrefs.SetString("EGAPIPPSD", "{\"Version\":0,\"Igca\":250}");
		Messenger.Broadcast(Profile, "PlayerProfileLoad");
		Assert.Equal(250, Igc());
		Assert.Equal(0, Ask(Profile, "PlayerProfileGetNumReadNewsIDs", 7));
		Assert.Equal(DateTime.MinValue, Ask(Profile, "PlayerProfileGetLastFacebookConnectPromptShowtime", DateTime.Now));
	}

	private static PatientData GetPatient(int Index)
	{
		// Stays null when the index has no patient, as index 4 shows below.
		PatientData Found = null;
		Messenger<int, PatientData>.Broadcast(PatientDatas.GetPatientDatasGameObject(), "GetPatientData", ref Index, ref Found);
		return Found;
	}

	private static void SetPatient(int Index, PatientData Patient)
	{
		Messenger<int, PatientData>.Broadcast(PatientDatas.GetPatientDatasGameObject(), "SetPatientData", ref Index, ref Patient);
	}

	[Fact]
	public void FourPatientsAreKeptAndANewSetStartsFromTheInitialData()
	{
		// A device whose locale puts the day first, and a fourth patient left at the default.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-GB");
		// Patient n gets "0n/02/1990"; patient 3's "03/02/1990" must come out as 2 March, so the
		// loader reads the month first even under the en-GB culture.
		Make<PatientDatasLoader>("Loader", L => L.m_InitialPatientDatas = Enumerable.Range(1, 3).Select(Number => new PatientDatasLoader.InitialPatientData { m_Name = "Patient " + Number, m_DateOfBirth = "0" + Number + "/02/1990", m_Gender = "female" }).Append(new PatientDatasLoader.InitialPatientData()).ToArray());
		Engine.Frame();
		// The frame runs the loader under en-GB; en-US is restored so later ToString output writes
		// dates month first.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-US");
		Assert.True(Ask(PatientDatas.GetPatientDatasGameObject(), "PatientDatasGetIsNew", false));
		Assert.Equal("Patient 3", GetPatient(2).m_Name);
		Assert.Equal(new DateTime(1990, 3, 2), GetPatient(2).m_DateOfBirth);
		// The empty fourth entry takes this default name and GameConstants.s_UnknownDate.
		Assert.Equal("Patient McPatient", GetPatient(3).m_Name);
		Assert.Equal(GameConstants.s_UnknownDate, GetPatient(3).m_DateOfBirth);
		SetPatient(1, new PatientData("Gus", new DateTime(1975, 7, 4), "male", "http://pictures.example/gus.png", 1002L));
		// Index 4 is past the four slots: setting it is ignored, getting it returns null and the
		// array stays 4 long.
		SetPatient(4, new PatientData("Nobody", DateTime.Now, "male", string.Empty, 1L));
		Assert.Null(GetPatient(4));
		Assert.Equal(4, Ask<PatientData[]>(PatientDatas.GetPatientDatasGameObject(), "GetPatientDatas", null).Length);

		// Destroying the object and getting it again reloads the patients, showing the record set
		// at index 1 was kept with its photo URL.
		UnityEngine.Object.DestroyImmediate(PatientDatas.GetPatientDatasGameObject());
		Assert.False(Ask(PatientDatas.GetPatientDatasGameObject(), "PatientDatasGetIsNew", true));
		Assert.Equal("Name: Gus, DOB: 7/4/1975, Gender: male, FacebookFriendID: 1002", GetPatient(1).ToString());
		Assert.Equal("http://pictures.example/gus.png", GetPatient(1).m_PhotoURL);
		// The key is s_PreferencesKey followed by the index; a version 0 record with only a name
		// loads with DateTime.MinValue, gender Unknown and friend ID -1.
		PlayerPrefs.SetString(PatientData.s_PreferencesKey + 3, "{\"PatientDataVersion\":0,\"Name\":\"Old\"}");
		Messenger.Broadcast(PatientDatas.GetPatientDatasGameObject(), "PatientDatasLoad");
		Assert.Equal("Name: Old, DOB: 1/1/0001, Gender: Unknown, FacebookFriendID: -1", GetPatient(3).ToString());
	}

	[Fact]
	public void ThePatientListShowsEachPatientsDetailsOrgansAndPhoto()
	{
		FacebookAndroid.setAccount(FacebookGameTests.Account);
		// Options come from the first-install JSON in the Data folder beside the test binaries,
		// loaded up front by PRELOAD, and half a second runs before any option progress is set.
		Make<EndGamesAPI>("EndGamesAPI", A =>
		{
			A.m_ApiUrl = "http://127.0.0.1:1/";
			A.m_OptionsLoading = EndGamesAPI.LoadStyle.PRELOAD;
			A.m_FirstInstallCache = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "FirstInstallOptions.json"));
		});
		Engine.Run(0.5f);
		// The first index of s_PatientOrganHealthOptionIDs is the patient, as the rows below show:
		// patient 0 gets 0.9 on the stomach option and 0.6 on the small-intestine one.
		EndGamesAPIUtilities.SetOptionProgress(GameConstants.s_PatientOrganHealthOptionIDs[0, 1], 0.9f);
		EndGamesAPIUtilities.SetOptionProgress(GameConstants.s_PatientOrganHealthOptionIDs[0, 2], 0.6f);
		// Two patients get picture URLs built from friend IDs, the third none, and the fourth slot
		// is left as it was.
		SetPatient(0, new PatientData("Polly", new DateTime(1990, 3, 14), string.Empty, SocialNetworkInterface.Facebook_GetFriendProfilePictureURL(new SocialNetworkInterface.FacebookFriend { ID = 1002 }), -1L));
		SetPatient(1, new PatientData("Gus", GameConstants.s_UnknownDate, "male", SocialNetworkInterface.Facebook_GetFriendProfilePictureURL(new SocialNetworkInterface.FacebookFriend { ID = 1234 }), -1L));
		SetPatient(2, new PatientData("Ilene", new DateTime(1982, 11, 30), "female", string.Empty, -1L));

		Texture2D Stock = new Texture2D(64, 32);
		Texture2D Loading = new Texture2D(32, 32);
		// The row prefab holds the name, gender, birth date, stomach icon and two organ displays
		// as children, and sets the health bands: 0.5 and up is medium and yellow, 0.8 and up high
		// and green.
		UIPatientDisplay Row = Engine.Prefab(() =>
		{
			GameObject Prefab = new GameObject("Row");
			Prefab.AddComponent<UIListItemContainer>();
			UIPatientDisplay Display = Prefab.AddComponent<UIPatientDisplay>();
			Display.m_Photo = Prefab.AddComponent<SimpleSprite>();
			Display.m_NameSpriteText = new GameObject("Name").AddComponent<SpriteText>();
			Display.m_GenderSpriteText = new GameObject("Gender").AddComponent<SpriteText>();
			Display.m_DateOfBirthSpriteText = new GameObject("Birth").AddComponent<SpriteText>();
			Display.m_StomachPackedSprite = new GameObject("StomachIcon").AddComponent<PackedSprite>();
			Display.m_StomachOrganDisplay = new GameObject("Stomach").AddComponent<UIPatientOrganDisplay>();
			Display.m_StomachOrganDisplay.m_OrganHealthSpriteText = Display.m_StomachOrganDisplay.gameObject.AddComponent<SpriteText>();
			Display.m_SmallIntestineOrganDisplay = new GameObject("SmallIntestine").AddComponent<UIPatientOrganDisplay>();
			Display.m_SmallIntestineOrganDisplay.m_OrganHealthSpriteText = Display.m_SmallIntestineOrganDisplay.gameObject.AddComponent<SpriteText>();
			foreach (Transform Part in new Component[] { Display.m_NameSpriteText, Display.m_GenderSpriteText, Display.m_DateOfBirthSpriteText, Display.m_StomachPackedSprite, Display.m_StomachOrganDisplay, Display.m_SmallIntestineOrganDisplay }.Select(C => C.transform))
			{
				Part.parent = Prefab.transform;
			}
			Display.m_NewPatientButton = Prefab.AddComponent<UIButton>();
			Display.m_MediumHealthRatio = 0.5f;
			Display.m_MediumHealthColor = new Color(1, 1, 0);
			Display.m_HighHealthRatio = 0.8f;
			Display.m_HighHealthColor = new Color(0, 1, 0);
			return Prefab;
		}).GetComponent<UIPatientDisplay>();
		// The list gets the row prefab as it is made; the textures and photo side size are set
		// before the frame that builds the rows.
		UIScrollList List = Make<UIScrollList>("Patients", L => L.gameObject.AddComponent<UIPatientDisplayList>().m_PatientDisplayPrefab = Row);
		UIPatientDisplayList Patients = List.GetComponent<UIPatientDisplayList>();
		Patients.m_StockPhotoTexture = Stock;
		Patients.m_LoadingTexture = Loading;
		Patients.m_PatientPhotoSideSize = 4.0f;

		Engine.Frame();
		// One row per patient slot, four in all.
		Assert.Equal(4, List.Count);
		UIPatientDisplay[] Rows = Enumerable.Range(0, 4).Select(Index => List.GetItem(Index).gameObject.GetComponent<UIPatientDisplay>()).ToArray();
		Assert.Equal("Polly", Rows[0].m_NameSpriteText.Text);
		// An empty gender and the unknown date both show as Unknown.
		Assert.Equal("Unknown", Rows[0].m_GenderSpriteText.Text);
		Assert.Equal("3/14/1990", Rows[0].m_DateOfBirthSpriteText.Text);
		Assert.Equal("Unknown", Rows[1].m_DateOfBirthSpriteText.Text);
		// 0.9 is at least 0.8, so the stomach is Good and its icon green; 0.6 lies between 0.5 and
		// 0.8, so Medium; patient 1's stomach was not set and shows Low.
		Assert.Equal("Good", Rows[0].m_StomachOrganDisplay.m_OrganHealthSpriteText.Text);
		Assert.Equal(new Color(0, 1, 0).ToString(), Rows[0].m_StomachPackedSprite.Color.ToString());
		Assert.Equal("Medium", Rows[0].m_SmallIntestineOrganDisplay.m_OrganHealthSpriteText.Text);
		Assert.Equal("Low", Rows[1].m_StomachOrganDisplay.m_OrganHealthSpriteText.Text);
		// Rows with a photo URL show the loading texture; the row without one shows the stock
		// texture, its 64 by 32 shape scaled to width 4 and height 2.
		Assert.Same(Loading, Rows[0].m_Photo.m_Texture);
		Assert.Same(Stock, Rows[2].m_Photo.m_Texture);
		Assert.Equal(4.0f, Rows[2].m_Photo.width);
		Assert.Equal(2.0f, Rows[2].m_Photo.height);
		// One more frame brings patient 0's photo, 200 pixels wide and sized to height 4, while
		// patient 1's request gets 404, keeps the loading texture and logs an error naming the
		// list.
		Engine.Frame();
		Assert.Equal(200, Rows[0].m_Photo.m_Texture.width);
		Assert.Equal(4.0f, Rows[0].m_Photo.height);
		Assert.Same(Loading, Rows[1].m_Photo.m_Texture);
		Assert.Contains("Error: Patients: 404 Not Found", Printed);

		SetPatient(3, new PatientData("Cole", new DateTime(1960, 1, 1), "male", string.Empty, -1L));
		int Refreshed = 3;
		// Broadcasting index 3 makes the list rebuild that one row from the stored patient.
		Messenger<int>.BroadcastToAllListeners("PatientDisplayListUpdatePatientData", ref Refreshed);
		Assert.Equal("Cole", Rows[3].m_NameSpriteText.Text);

		List<string> Heard = new List<string>();
		GameObject Listener = new GameObject("Listener");
		Messenger<MonoBehaviour, string>.AddListener(Listener, "FacebookPromptConnectWithCallback", (ref MonoBehaviour Script, ref string Method) => Heard.Add(Method));
		Messenger<int>.AddListener(Listener, "OnRequestNewPatient", (ref int Index) => Heard.Add("patient " + Index));
		// Before the login dialog the tap asks to connect, passing RequestNewPatient as the
		// callback method; after login the same tap raises OnRequestNewPatient with the row index
		// 2.
		Rows[2].m_NewPatientButton.Tap();
		Engine.Frame();
		FacebookAndroid.setAccount("{}");
		FacebookAndroid.showLoginDialog();
		Rows[2].m_NewPatientButton.Tap();
		Engine.Frame();
		FacebookAndroid.logout();
		Assert.Equal(new[] { "RequestNewPatient", "patient 2" }, Heard);
	}
}
