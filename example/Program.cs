// The start: it does Unity's part for the game's scripts and no more. It registers the scenes of
// BuildData.scenes, each built in code as its scene file would be, loads Scene-STARTUP and runs
// the commands read from standard input, one a line, printing each Debug.Log line as it happens.
//   dotnet run --project example -- [--api URL] [--prefs FILE] [--facebook FILE] [--test-mode]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Example
{
	public static class Program
	{
		public static int Main(string[] Arguments)
		{
			// The device's locale.
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("en-US");
			// An unknown argument throws here, before any scene is registered.
			Settings TheSettings = new Settings(Arguments);
			PlayerPrefs.File = TheSettings.PrefsFile;
			// The account text is the whole file when --facebook is given, and null otherwise.
			FacebookAndroid.setAccount(null != TheSettings.FacebookFile ? File.ReadAllText(TheSettings.FacebookFile) : null);
			Scenes.Register(TheSettings);

			// Index 0 is the first scene of BuildData.scenes; one frame runs so the startup scene
			// starts before any command.
			Application.LoadLevel(0);
			Engine.Frame();

			string Line;
			// Commands run until standard input ends or a quit command arrives; Engine.Quit runs
			// in both cases.
			while (null != (Line = Console.ReadLine()))
			{
				if (!Run(Line.Trim()))
				{
					break;
				}
			}
			Engine.Quit();
			return 0;
		}

		private static bool Run(string Line)
		{
			string[] Words = Line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			// Blank lines and lines starting with # are skipped without being echoed.
			if (0 == Words.Length || Line.StartsWith("#"))
			{
				return true;
			}
			// The echo comes before the command runs, so the log lines it causes follow it.
			Console.WriteLine("> " + Line);
			switch (Words[0])
			{
				case "wait":
					Engine.Run(Number(Words, 1));
					break;
				case "tap":
					// Tap takes everything after "tap " as the name, so a name may contain spaces,
					// unlike the word-based commands.
					Tap(Line.Substring(4).Trim());
					Engine.Frame();
					break;
				case "select":
					// The index is parsed as a float and truncated, so "2.7" selects item 2.
					Select(Words[1], (int)Number(Words, 2));
					Engine.Frame();
					break;
				case "click":
					Vector3 Point = new Vector3(Number(Words, 1), Number(Words, 2), 0.0f);
					// Press and release run on separate frames, so a control sees both.
					Input.SetMouse(Point, true);
					Engine.Frame();
					Input.SetMouse(Point, false);
					Engine.Frame();
					break;
				case "touch":
					Vector2 Position = new Vector2(Number(Words, 2), Number(Words, 3));
					if ("down" == Words[1])
					{
						FingerGestures.FingerDown(Position);
					}
					else if ("move" == Words[1])
					{
						FingerGestures.FingerMove(Position);
					}
					else
					{
						// Any word other than down or move counts as up.
						FingerGestures.FingerUp(Position);
					}
					Engine.Frame();
					break;
				case "pause":
					Engine.Pause(true);
					Engine.Frame();
					break;
				case "resume":
					Engine.Pause(false);
					Engine.Frame();
					break;
				case "show":
					Show();
					break;
				case "quit":
					return false;
				default:
					Console.WriteLine("Unknown command: " + Words[0]);
					break;
			}
			return true;
		}

		private static float Number(string[] Words, int Index)
		{
			// The invariant culture makes "1.5" parse the same under any culture; a missing word
			// throws.
			return float.Parse(Words[Index], CultureInfo.InvariantCulture);
		}

		// NAME, or NAME#N for the N-th (from 0) active object of that name.
		private static GameObject Find(string Name)
		{
			int Skip = 0;
			int Hash = Name.LastIndexOf('#');
			// A '#' at index 0 stays part of the name.
			if (Hash > 0)
			{
				Skip = int.Parse(Name.Substring(Hash + 1));
				Name = Name.Substring(0, Hash);
			}
			foreach (GameObject Looper in Engine.Objects)
			{
				// Skip only counts down on matching objects, because && stops first. For "Germ#2":
				// the first match sees 2 and the second sees 1, so the third is returned.
				if (Looper.active && Looper.name == Name && 0 == Skip--)
				{
					return Looper;
				}
			}
			Console.WriteLine("No active object named " + Name);
			return null;
		}

		private static void Tap(string Name)
		{
			GameObject Target = Find(Name);
			if (null == Target)
			{
				return;
			}
			AutoSpriteControlBase Control = Target.GetComponent<AutoSpriteControlBase>();
			TBTap TapComponent = Target.GetComponent<TBTap>();
			// A TBTap answers a finger on its object before the control that a script may require there.
			if (null != TapComponent)
			{
				// The tap position is the object's viewport position times the screen size, or (0,
				// 0) with no main camera.
				Vector3 Viewport = null != Camera.main ? Camera.main.WorldToViewportPoint(Target.transform.position) : Vector3.zero;
				TapComponent.RaiseTap(0, new Vector2(Viewport.x * Screen.width, Viewport.y * Screen.height));
			}
			else if (null != Control)
			{
				Control.Tap();
			}
			else
			{
				Console.WriteLine("Nothing to tap on " + Name);
			}
		}

		/// <summary>
		/// Does nothing when the object is missing or has no scroll list.
		/// </summary>
		private static void Select(string Name, int Index)
		{
			GameObject Target = Find(Name);
			UIScrollList List = null != Target ? Target.GetComponent<UIScrollList>() : null;
			if (null != List)
			{
				List.TapItem(Index);
			}
		}

		// Whether an interface object is on the screen: active, not hidden, in panels that are in.
		private static bool IsShown(GameObject Target)
		{
			if (!Target.active)
			{
				return false;
			}
			// The walk starts at the object itself, so a hidden panel hides itself and everything
			// under it.
			for (Transform Looper = Target.transform; null != Looper; Looper = Looper.parent)
			{
				UIPanelBase Panel = Looper.GetComponent<UIPanelBase>();
				if (null != Panel && !Panel.IsShowing)
				{
					return false;
				}
			}
			return true;
		}

		private static void Show()
		{
			Console.WriteLine("scenes: " + string.Join(", ", Engine.LoadedScenes));
			List<string> World = new List<string>();
			foreach (GameObject Looper in Engine.Objects)
			{
				UIPanelManager Manager = Looper.GetComponent<UIPanelManager>();
				// Panel managers are reported before the shown check, so the current panel is
				// printed even when it is hidden.
				if (null != Manager && Looper.active)
				{
					Console.WriteLine("panel " + Looper.name + ": " + (null != Manager.CurrentPanel ? Manager.CurrentPanel.name : "none"));
				}
				if (!IsShown(Looper))
				{
					continue;
				}
				SpriteText Text = Looper.GetComponent<SpriteText>();
				if (null != Text && !Text.IsHidden())
				{
					Console.WriteLine("text " + Looper.name + ": " + Text.Text);
				}
				AutoSpriteControlBase Control = Looper.GetComponent<AutoSpriteControlBase>();
				if (null != Control && !Control.IsHidden())
				{
					// Progress bars report their value to two decimals; other controls report
					// whether they are enabled.
					string State = Control is UIProgressBar ? ((UIProgressBar)Control).Value.ToString("F2", CultureInfo.InvariantCulture)
						: (Control.controlIsEnabled ? "enabled" : "disabled");
					if (Control is UIStateToggleBtn)
					{
						State += ", state " + ((UIStateToggleBtn)Control).StateNum;
					}
					Console.WriteLine((Control is UIProgressBar ? "bar " : "button ") + Looper.name + ": " + State);
				}
				Renderer TheRenderer = Looper.GetComponent<Renderer>();
				Camera Main = Camera.main;
				// Only objects that have a renderer and are neither text nor control count as
				// world objects; of those, only the ones inside the main camera's viewport are
				// printed, with x and z, since that camera looks down y.
				if (null != TheRenderer && null != Main && null == Control && null == Text)
				{
					Vector3 Viewport = Main.WorldToViewportPoint(Looper.transform.position);
					if (Viewport.x >= 0.0f && Viewport.x <= 1.0f && Viewport.y >= 0.0f && Viewport.y <= 1.0f)
					{
						Vector3 Position = Looper.transform.position;
						World.Add(string.Format(CultureInfo.InvariantCulture, "{0} ({1:F1}, {2:F1})", Looper.name, Position.x, Position.z));
					}
				}
			}
			// Ordinal sorting keeps the world lines in a stable order whatever the order of
			// Engine.Objects.
			World.Sort(StringComparer.Ordinal);
			foreach (string Looper in World)
			{
				Console.WriteLine("world " + Looper);
			}
		}
	}

	public class Settings
	{
		public string ApiUrl = string.Empty;
		public string PrefsFile;
		public string FacebookFile;
		public bool TestMode;

		public Settings(string[] Arguments)
		{
			for (int Index = 0; Index < Arguments.Length; ++Index)
			{
				// The next argument, or null after the last one.
				string Value = Index + 1 < Arguments.Length ? Arguments[Index + 1] : null;
				switch (Arguments[Index])
				{
					case "--api":
						// A URL without a trailing slash gets one.
						ApiUrl = Value.EndsWith("/") ? Value : Value + "/";
						// Skips the value just consumed.
						++Index;
						break;
					case "--prefs":
						PrefsFile = Value;
						++Index;
						break;
					case "--facebook":
						FacebookFile = Value;
						++Index;
						break;
					case "--test-mode":
						TestMode = true;
						break;
					default:
						throw new ArgumentException("Unknown setting " + Arguments[Index]);
				}
			}
		}
	}
}
