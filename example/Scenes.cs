// The game's scenes, built in code as their scene files would be: GameObjects, the game's
// components with their inspector values, and prefabs. Missing art (textures, sounds, animation
// clips) is blank placeholders. This file registers the scenes of BuildData.scenes and holds the
// builders' helpers and Scene-STARTUP.
using System;
using System.IO;
using UnityEngine;

namespace Example
{
	public static partial class Scenes
	{
		/// <summary>
		/// Each layer number is also shifted into masks as 1 &lt;&lt; layer, so the interface layer
		/// 5 gives 32.
		/// </summary>
		public const int s_UILayer = 5;
		public const int s_GroundLayer = 8;
		public const int s_WarriorLayer = 9;
		public const int s_GermLayer = 10;
		public const int s_CoatingLayer = 11;

		public const string s_ApiKey = "microwarriors";
		public const string s_ApiSecret = "stand-in-secret";

		/// <summary>
		/// Set by Register and read by Startup, so Register must run before any scene is built.
		/// </summary>
		private static Settings s_Settings;

		public static void Register(Settings TheSettings)
		{
			s_Settings = TheSettings;
			foreach (string ScenePath in BuildData.scenes)
			{
				// The switch works on the bare file name, without folder or extension.
				string Name = Path.GetFileNameWithoutExtension(ScenePath);
				Action Build;
				switch (Name)
				{
					case "Scene-STARTUP": Build = Startup; break;
					case "Scene-StoreUI": Build = Store; break;
					case "Scene-InGameUI": Build = InGameUI; break;
					default:
						// Any other name must be "Level-" followed by an organ name; Enum.Parse
						// throws otherwise.
						GameConstants.EOrganIndex Organ = (GameConstants.EOrganIndex)Enum.Parse(typeof(GameConstants.EOrganIndex), Name.Substring("Level-".Length));
						// Organ is declared inside the loop, so each level builder keeps its own
						// organ.
						Build = () => Level(Organ);
						break;
				}
				Engine.RegisterScene(Name, Build);
			}
		}

		public static string Data(string FileName)
		{
			// Files are read from the Data folder beside the built program.
			return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", FileName));
		}

		////////////////////////////////////////////////////////////////////////
		// Helpers
		////////////////////////////////////////////////////////////////////////

		private static GameObject Make(string Name, GameObject Parent, float X = 0.0f, float Y = 0.0f, float Z = 0.0f)
		{
			GameObject NewGameObject = new GameObject(Name);
			if (null != Parent)
			{
				NewGameObject.transform.parent = Parent.transform;
				// A child takes its parent's layer.
				NewGameObject.layer = Parent.layer;
			}
			// The position is set after parenting, so it is local to the parent.
			NewGameObject.transform.localPosition = new Vector3(X, Y, Z);
			return NewGameObject;
		}

		private static T Add<T>(GameObject Target, Action<T> Setup = null) where T : Component
		{
			// An existing component of that type is reused instead of adding a second, and Setup
			// runs on whichever is returned; two Add calls for one type configure one component.
			T NewComponent = Target.GetComponent<T>() ?? Target.AddComponent<T>();
			if (null != Setup)
			{
				Setup(NewComponent);
			}
			return NewComponent;
		}

		private static SpriteText Text(GameObject Parent, string Name, string Text)
		{
			return Add<SpriteText>(Make(Name, Parent), T => T.Text = Text);
		}

		private static T Control<T>(GameObject Parent, string Name, MonoBehaviour Script = null, string Method = "") where T : AutoSpriteControlBase
		{
			// With no method given, the method name is empty.
			return Add<T>(Make(Name, Parent), C => { C.scriptWithMethodToInvoke = Script; C.methodToInvoke = Method; });
		}

		private static UIButton Button(GameObject Parent, string Name, MonoBehaviour Script = null, string Method = "")
		{
			return Control<UIButton>(Parent, Name, Script, Method);
		}

		private static UIPanel Panel(UIPanelManager Manager, string Name)
		{
			// Every panel is a child of its manager's object.
			return Add<UIPanel>(Make(Name, Manager.gameObject));
		}

		// A message box: a panel named as its callers name it, with its yes and no buttons.
		private static UIPanel MessageBox(UIPanelManager Manager, string Name, bool HasCustomText)
		{
			UIPanel Box = Panel(Manager, Name);
			Add<MessageBoxListener>(Box.gameObject, L =>
			{
				L._buttonAccept = Button(Box.gameObject, Name + "Yes");
				L._buttonCancel = Button(Box.gameObject, Name + "No");
				// With no custom text the field is null.
				L._customMessageText = HasCustomText ? Text(Box.gameObject, Name + "Text", string.Empty) : null;
			});
			return Box;
		}

		// An interface camera looks along z at its controls, laid out on the x and y plane around X.
		private static Camera UICamera(string Name, float X, bool IsMain)
		{
			// At z -50 the camera looks along z at the x-y plane; only the interface layer is
			// drawn.
			GameObject CameraGameObject = Make(Name, null, X, 0.0f, -50.0f);
			CameraGameObject.tag = IsMain ? "MainCamera" : "Untagged";
			Camera TheCamera = Add<Camera>(CameraGameObject, C => { C.orthographicSize = 20.0f; C.cullingMask = 1 << s_UILayer; });
			// The UIManager's rays hit only the interface layer, which Box gives to each control.
			UIManager Manager = Add<UIManager>(Make("UIManager", null), M => { M.uiCamera = TheCamera; M.rayMask = 1 << s_UILayer; });
			return TheCamera;
		}

		// The collider by which rays from the interface camera find a control, as EZ GUI has it.
		private static BoxCollider Box(GameObject Target, float Width, float Height)
		{
			// Moves the target onto the interface layer so the UIManager's rays can find it.
			Target.layer = s_UILayer;
			return Add<BoxCollider>(Target, B => B.size = new Vector3(Width, Height, 1.0f));
		}

		private static BasicEffect Effect(string Name, float Seconds, int Layer = 0)
		{
			return Engine.Prefab(() =>
			{
				GameObject Prefab = new GameObject(Name);
				Prefab.layer = Layer;
				// Min and max energy are both Seconds, so every particle has the same lifetime,
				// and the sound clip has that length too.
				Add<ParticleEmitter>(Prefab, P => { P.minEnergy = Seconds; P.maxEnergy = Seconds; });
				Add<AudioSource>(Prefab, A => A.clip = new AudioClip(Name + "Sound", Seconds));
				return Add<BasicEffect>(Prefab).gameObject;
			}).GetComponent<BasicEffect>();
		}

		////////////////////////////////////////////////////////////////////////
		// Scene-STARTUP
		////////////////////////////////////////////////////////////////////////

		private static void Startup()
		{
			Add<PlatformExtraInfo>(Make("PlatformExtraInfo", null), P =>
			{
				P.m_BundleID = "com.studio.microwarriors";
				// Test mode comes from --test-mode.
				P.m_TestMode = s_Settings.TestMode;
				P.m_TestPlatform = PlatformExtraInfo.Platform.AUTO;
				P.m_SimulateOffline = false;
			});

			Add<EndGamesAPI>(Make("EndGamesAPI", null), A =>
			{
				// Both the live and the dev URL are the --api value.
				A.m_ApiUrl = s_Settings.ApiUrl;
				A.m_DevApiUrl = s_Settings.ApiUrl;
				A.m_ApiKey = s_ApiKey;
				A.m_SecretKey = s_ApiSecret;
				A.m_OptionsLoading = EndGamesAPI.LoadStyle.PRELOAD;
				A.m_NewsLoading = EndGamesAPI.LoadStyle.PRELOAD;
				A.m_CacheOptions = true;
				A.m_CacheNews = true;
				A.m_WebTries = 1;
				A.m_SaveUserOptionsLocally = true;
				A.m_SaveUserOptionsRemotely = true;
				A.m_SaveUserOptionsInterval = 10.0f;
				// The first-install cache is read from a Data file when Startup builds.
				A.m_FirstInstallCache = Data("FirstInstallOptions.json");
				A.m_TestEndAccountID = 1001;
				A.m_IapIdPrefix = "com.studio.microwarriors.option";
			});
			Add<ApiTester>(Make("ApiTester", null));

			GameObject Services = Make("Services", null);
			// The services object holds the singleton behaviour and the purchase interface
			// together.
			Add<MakeSingleton>(Services);
			Add<IAPInterface>(Services, I => I.m_Key = "stand-in-billing-key");

			Add<SocialNetworkInterface>(Make("SocialNetworkInterface", null), S =>
			{
				S.FacebookAppID = "000000000000000";
				S.FacebookDataSource = new TextAsset(Data("WallPosts.xml"));
				S.TwitterDataSource = new TextAsset(Data("Tweets.xml"));
				S.m_TwitterKey = "stand-in-twitter-key";
				S.m_TwitterSecret = "stand-in-twitter-secret";
			});

			GameObject Loaders = Make("Loaders", null);
			// Starting in-game currency is 1000, or 100000 in test mode.
			Add<EndGamesAPIPlayerProfileLoader>(Loaders, L => { L.m_InitialIgcAmount = 1000; L.m_TestModeInitialIgcAmount = 100000; });
			Add<PatientDatasLoader>(Loaders, L => L.m_InitialPatientDatas = new[]
			{
				Patient("Polly Plaque", "03/14/1990", "female"),
				Patient("Gus Gastric", "07/04/1975", "male"),
				Patient("Ilene Ileum", "11/30/1982", "female"),
				Patient("Cole Colon", "01/01/1960", "male"),
			});

			GameObject Splash = Make("Splash", null);
			Add<iTween>(Splash, T => T.time = 5.0f);
			Add<ProgressMonitor>(Splash, M => M.m_UpdateInterval = 1.0f);
			Add<UIProgressGauge>(Make("SplashProgress", Splash));

			// After startup the store scene loads, with a minimum delay of 5.
			Add<QuavaVoStartup>(Make("Startup", null), S => { S.m_StartScene = "Scene-StoreUI"; S.m_MinimumDelay = 5; });
		}

		/// <summary>
		/// The name, date of birth and gender are kept as the text given, with no parsing.
		/// </summary>
		private static PatientDatasLoader.InitialPatientData Patient(string Name, string DateOfBirth, string Gender)
		{
			PatientDatasLoader.InitialPatientData Data = new PatientDatasLoader.InitialPatientData();
			Data.m_Name = Name;
			Data.m_DateOfBirth = DateOfBirth;
			Data.m_Gender = Gender;
			return Data;
		}
	}
}
