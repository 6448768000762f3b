// Scene-StoreUI: the main menu with the player's coins, the patient list, the store, the audio
// settings, the Facebook panels and friend list; a patient's organ loads its level.
using System.Collections.Generic;
using UnityEngine;

namespace Example
{
	public static partial class Scenes
	{
		/// <summary>
		/// The array is indexed by organ number in PatientDisplayPrefab. Its order must follow
		/// GameConstants.EOrganIndex: organ 0 loads "Level-Mouth" and organ 3 loads "Level-Colon".
		/// It must hold at least s_NumOrgans names.
		/// </summary>
		private static readonly string[] s_LevelNames = { "Level-Mouth", "Level-Stomach", "Level-SmallIntestine", "Level-Colon" };

		/// <summary>
		/// Builds the whole store scene in one pass. The panel manager is made before any panel so
		/// every Panel call can register with it, and Facebook runs last because it needs both the
		/// manager and the finished main menu.
		/// </summary>
		private static void Store()
		{
			UICamera("StoreCamera", 0.0f, true);
			// This one mix object is handed to every organ's load button through
			// PatientDisplayPrefab, as m_LoadingAudioMix.
			AudioMix LevelMix = Add<AudioMix>(Make("LevelMix", null), M => M.m_Music = new AudioClip("LevelMusic", 90.0f));
			Add<MoveToFinger>(Make("FingerMarker", null, 0.0f, 0.0f, -10.0f));

			UIPanelManager Manager = Add<UIPanelManager>(Make("PanelManager", null));
			UIPanel MainMenu = Panel(Manager, "MainMenuPanel");
			// Makes the main menu the panel the manager starts on; every other panel made here is
			// created under the same manager.
			Manager.initialPanel = MainMenu;
			GameObject Menu = MainMenu.gameObject;

			// "{0:N0}" formats the amount with group separators and no decimals. For example,
			// 12345 becomes "12,345 coins"; the separator follows the current culture.
			Add<EndGamesAPIPlayerProfileIgcAmountDisplay>(Menu, D => { D.m_IgcAmountText = Text(Menu, "Coins", string.Empty); D.m_FormatString = "{0:N0} coins"; });

			// The patients, and the buttons that step through them. Tapping a patient's organ plays
			// that organ's level for that patient.
			UIPanel Loading = Panel(Manager, "LoadingPanel");
			// A single loading text is shared: every organ button of every patient row gets this
			// same SpriteText.
			SpriteText LoadingText = Text(Loading.gameObject, "LoadingText", string.Empty);
			UIScrollList PatientList = Add<UIScrollList>(Make("PatientList", Menu, -10.0f, 10.0f), L => L.itemSpacing = 6.0f);
			Add<UIPatientDisplayList>(PatientList.gameObject, L =>
			{
				// One row template is built here, and the list is given it through
				// m_PatientDisplayPrefab.
				L.m_PatientDisplayPrefab = PatientDisplayPrefab(Loading, LoadingText, MainMenu, LevelMix);
				L.m_PatientPhotoSideSize = 4.0f;
				L.m_StockPhotoTexture = new Texture2D(128, 128) { name = "StockPhoto" };
				L.m_LoadingTexture = new Texture2D(64, 64) { name = "LoadingPhoto" };
			});
			// The back and forward buttons drive the same PatientList and differ only in
			// m_Direction.
			Add<UIScrollListButton>(Button(Menu, "PatientsBack").gameObject, B => { B.m_ScrollList = PatientList; B.m_Direction = UIScrollListButton.Direction.Backward; });
			Add<UIScrollListButton>(Button(Menu, "PatientsForward").gameObject, B => { B.m_ScrollList = PatientList; B.m_Direction = UIScrollListButton.Direction.Forward; });

			// The store.
			UIPanel Purchasing = Panel(Manager, "PurchasingPanel");
			BasicEffect BuySuccess = Effect("BuySuccessEffect", 0.5f, s_UILayer);
			BasicEffect BuyFailure = Effect("BuyFailureEffect", 0.5f, s_UILayer);
			// Only option 210 is passed IsUsable true, so it alone gets a use button. The buy
			// success and failure effects are shared by all six items, while each item makes its
			// own "UseEffect".
			foreach (int OptionID in new[] { 200, 201, 202, 210, 211, 220 })
			{
				StoreItem(Menu, "Item" + OptionID, OptionID, 210 == OptionID, Purchasing, BuySuccess, BuyFailure, Effect("UseEffect", 0.5f, s_UILayer));
			}
			MessageBox(Manager, "MessageBox_ConfirmIapBuy", true);
			MessageBox(Manager, "MessageBox_ConfirmIgcBuy", true);
			MessageBox(Manager, "MessageBox_InsufficientIapFunds", true);
			MessageBox(Manager, "MessageBox_InsufficientIgcFunds", true);
			MessageBox(Manager, "MessageBox_IapBuyFailed", false);
			GameObject AppStoreButton = Button(Menu, "AppStoreButton").gameObject;
			Text(AppStoreButton, "AppStoreLabel", "Rate us on the App Store");
			// Android is the only platform in m_DisabledOnPlatforms.
			Add<UIConditionalStoreButton>(AppStoreButton, B => B.m_DisabledOnPlatforms = new[] { RuntimePlatform.Android });

			// The audio settings.
			AudioControlPanel Audio = Add<AudioControlPanel>(Make("AudioControls", Menu));
			// The toggle is given its target, Audio, and a method name as a string. Renaming
			// ToggleAudioMute or ToggleMusicMute on AudioControlPanel therefore breaks the wiring
			// without a compile error.
			Audio.m_MuteAudioToggleButton = Control<UIStateToggleBtn>(Audio.gameObject, "MuteAudio", Audio, "ToggleAudioMute");
			Audio.m_MuteMusicToggleButton = Control<UIStateToggleBtn>(Audio.gameObject, "MuteMusic", Audio, "ToggleMusicMute");
			Audio.m_MuteMusicSpriteText = Text(Audio.gameObject, "MusicLabel", "Music");
			Audio.m_ExtraMusicControl = Add<PackedSprite>(Make("MusicNote", Audio.gameObject));

			Facebook(Manager, MainMenu);
		}

		/// <summary>
		/// Builds the Facebook connect flow, the connection check, the main-menu buttons that react
		/// to the connection, and the friend list. The prompt and failure panels are made first
		/// because the connect component's buttons and error text are created inside them.
		/// </summary>
		private static void Facebook(UIPanelManager Manager, UIPanel MainMenu)
		{
			UIPanel Prompt = Panel(Manager, "FacebookPromptPanel");
			UIPanel Failure = Panel(Manager, "FacebookFailurePanel");
			FacebookConnect Connect = Add<FacebookConnect>(Make("FacebookConnect", null), C =>
			{
				C.m_UIPanelManager = Manager;
				C.m_MainMenuPanel = MainMenu;
				C.m_PromptPanel = Prompt;
				C.m_ConnectingPanel = Panel(Manager, "FacebookConnectingPanel");
				C.m_FailurePanel = Failure;
				C.m_ConnectButton = Button(Prompt.gameObject, "FacebookPromptConnect");
				C.m_ConnectCancelButton = Button(Prompt.gameObject, "FacebookPromptCancel");
				// Kept as a format string with a {0} slot.
				C.m_FailurePanelErrorSpriteText = Text(Failure.gameObject, "FacebookFailureText", "Facebook: {0}");
				C.m_FailurePanelOkayButton = Button(Failure.gameObject, "FacebookFailureOK");
			});
			Add<FacebookCheck>(Make("FacebookCheck", null), C => { C.m_PanelManager = Manager; C.m_MainMenuPanel = MainMenu; C.m_DaysToCheck = 5; });

			GameObject Menu = MainMenu.gameObject;
			// ConnectButton both calls Connect.OnTapConnect and hides once connected. The badge
			// shows and the invite button is enabled under the same condition.
			Add<ChangeButtonWhenConnectedToFacebook>(Button(Menu, "ConnectButton", Connect, "OnTapConnect").gameObject, B => B.m_ChangeBehavior = ChangeButtonWhenConnectedToFacebook.ChangeBehavior.Hide);
			Add<ChangeButtonWhenConnectedToFacebook>(Button(Menu, "FacebookBadge").gameObject, B => B.m_ChangeBehavior = ChangeButtonWhenConnectedToFacebook.ChangeBehavior.Show);
			Add<ChangeButtonWhenConnectedToFacebook>(Button(Menu, "InviteFriends").gameObject, B => B.m_ChangeBehavior = ChangeButtonWhenConnectedToFacebook.ChangeBehavior.Enable);

			UIPanel Friends = Panel(Manager, "FriendsPanel");
			UIPanel FriendFailure = Panel(Manager, "FriendFailurePanel");
			// The name must stay identical to m_ConfirmMessageBoxName below, since the friend list
			// is given the box by name only.
			MessageBox(Manager, "MessageBox_ReplacePatient", false);
			Add<UIFacebookFriendsDisplayList>(Add<UIScrollList>(Make("FriendList", Friends.gameObject)).gameObject, L =>
			{
				// Engine.Prefab takes a builder that returns the root object; the friend display
				// component is then taken from what it yields.
				L.m_FacebookFriendDisplayPrefab = Engine.Prefab(() =>
				{
					GameObject Prefab = new GameObject("FriendDisplay");
					Add<UIListItemContainer>(Prefab);
					return Add<UIFacebookFriendDisplay>(Prefab, D => D.m_NameSpriteText = Text(Prefab, "FriendName", string.Empty)).gameObject;
				}).GetComponent<UIFacebookFriendDisplay>();
				L.m_SelectButton = Button(Friends.gameObject, "SelectFriend");
				L.m_ConfirmMessageBoxName = "MessageBox_ReplacePatient";
				L.m_PanelManager = Manager;
				L.m_MainMenuPanel = MainMenu;
				L.m_OwningPanel = Friends;
				L.m_FetchingPanel = Panel(Manager, "FetchingFriendsPanel");
				L.m_FailurePanel = FriendFailure;
				L.m_FailurePanelErrorSpriteText = Text(FriendFailure.gameObject, "FriendFailureText", "Sorry: {0}");
				L.m_FailurePanelOkayButton = Button(FriendFailure.gameObject, "FriendFailureOK");
			});
		}

		/// <summary>
		/// Builds one store item. Child objects are prefixed with Name so the six items stay
		/// distinct; for example, option 210 gets "Item210Title" and "Item210Buy".
		/// </summary>
		private static void StoreItem(GameObject Parent, string Name, int OptionID, bool IsUsable, UIPanel Purchasing, BasicEffect BuySuccess, BasicEffect BuyFailure, BasicEffect Use)
		{
			GameObject Item = Make(Name, Parent);
			Add<EndGamesAPIStoreItem>(Item, S =>
			{
				S.m_OptionID = OptionID;
				S.m_TitleSpriteText = Text(Item, Name + "Title", string.Empty);
				S.m_DescriptionSpriteText = Text(Item, Name + "Description", string.Empty);
				S.m_IgcCostSpriteText = Text(Item, Name + "IgcCost", string.Empty);
				S.m_IapCostSpriteText = Text(Item, Name + "IapCost", string.Empty);
				S.m_CountSpriteText = Text(Item, Name + "Count", string.Empty);
				S.m_OwnedIndicators = new[] { Text(Item, Name + "Owned", "Owned").gameObject };
				S.m_NotOwnedIndicators = new[] { Text(Item, Name + "NotOwned", "Not owned").gameObject };
				S.m_BuyButton = Button(Item, Name + "Buy");
				// Items that cannot be used get no use button at all; the field is left null.
				S.m_UseButton = IsUsable ? Button(Item, Name + "Use") : null;
				S.m_BuyButtonCantBuyBehavior = EndGamesAPIUtilities.InvalidButtonBehavior.Disable;
				S.m_PurchasingIapPanel = Purchasing;
				S.m_BuySuccessEffect = BuySuccess;
				S.m_BuyFailureEffect = BuyFailure;
				S.m_UseBasicEffect = Use;
				S.m_UseMessage = "StoreItemUsed";
				// With this flag set, the option id goes along with "StoreItemUsed".
				S.m_SendOptionIDWithUseMessage = true;
				S.m_UseFailMessage = "StoreItemUseFailed";
			});
		}

		// A row of the patient list: photo, details, the organs (tapping one picks that patient's
		// organ and loads its level) and the new-patient button.
		private static UIPatientDisplay PatientDisplayPrefab(UIPanel Loading, SpriteText LoadingText, UIPanel MainMenu, AudioMix LevelMix)
		{
			// Builds the template for one patient row.
			return Engine.Prefab(() =>
			{
				GameObject Prefab = new GameObject("PatientDisplay");
				Add<UIListItemContainer>(Prefab);
				UIPatientDisplay Display = Add<UIPatientDisplay>(Prefab);
				Display.m_Photo = Add<SimpleSprite>(Make("Photo", Prefab));
				Display.m_NameSpriteText = Text(Prefab, "PatientName", string.Empty);
				Display.m_DateOfBirthSpriteText = Text(Prefab, "PatientBirth", string.Empty);
				Display.m_GenderSpriteText = Text(Prefab, "PatientGender", string.Empty);
				Display.m_MouthPackedSprite = Add<PackedSprite>(Make("MouthIcon", Prefab));
				Display.m_StomachPackedSprite = Add<PackedSprite>(Make("StomachIcon", Prefab));
				Display.m_SmallIntestinePackedSprite = Add<PackedSprite>(Make("SmallIntestineIcon", Prefab));
				Display.m_ColonPackedSprite = Add<PackedSprite>(Make("ColonIcon", Prefab));
				// One organ display is made per organ, up to s_NumOrgans.
				UIPatientOrganDisplay[] Organs = new UIPatientOrganDisplay[GameConstants.s_NumOrgans];
				for (int Organ = 0; Organ < Organs.Length; ++Organ)
				{
					// Each organ object is named after its EOrganIndex member. Its third Make
					// argument is 6 + 5 × Organ, giving 6, 11, 16 and 21, so the 4-by-4 boxes step
					// 5 apart.
					GameObject OrganGameObject = Make(((GameConstants.EOrganIndex)Organ).ToString(), Prefab, 6.0f + 5.0f * Organ);
					Box(OrganGameObject, 4.0f, 4.0f);
					Add<TBTap>(OrganGameObject);
					Organs[Organ] = Add<UIPatientOrganDisplay>(OrganGameObject, D => D.m_OrganHealthSpriteText = Add<SpriteText>(OrganGameObject));
					// The name is copied into a local so the lambda holds this organ's level
					// rather than the loop counter shared by all iterations.
					string Level = s_LevelNames[Organ];
					Add<UILoadLevelButton>(OrganGameObject, B =>
					{
						B.m_LoadingPanel = Loading;
						B.m_PanelToDismiss = MainMenu;
						B.m_LoadingPanelSpriteText = LoadingText;
						B.m_LoadingTexts = new[] { "Scrubbing in...", "Sharpening flagella...", "Counting germs..." };
						B.m_SceneToLoad = Level;
						B.m_DelayBeforeLoad = 1.0f;
						B.m_LoadingAudioMix = LevelMix;
					});
				}
				// These fixed indices assume the organ order Mouth, Stomach, SmallIntestine,
				// Colon, which is the same order s_LevelNames uses.
				Display.m_MouthOrganDisplay = Organs[0];
				Display.m_StomachOrganDisplay = Organs[1];
				Display.m_SmallIntestineOrganDisplay = Organs[2];
				Display.m_ColonOrganDisplay = Organs[3];
				Display.m_NewPatientButton = Button(Prefab, "NewPatient");
				// The three ratios rise 0.0, 0.5 and 0.8, paired with red, yellow and green.
				Display.m_LowHealthRatio = 0.0f;
				Display.m_LowHealthColor = new Color(1.0f, 0.0f, 0.0f);
				Display.m_MediumHealthRatio = 0.5f;
				Display.m_MediumHealthColor = new Color(1.0f, 1.0f, 0.0f);
				Display.m_HighHealthRatio = 0.8f;
				Display.m_HighHealthColor = new Color(0.0f, 1.0f, 0.0f);
				return Prefab;
			}).GetComponent<UIPatientDisplay>();
		}
	}
}
