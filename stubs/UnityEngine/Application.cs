// Stand-in of Unity's Application (an Android device: the game's target), Time (a fixed frame of
// 1/30 s), Screen, Input (fed by the host), Debug (printed to standard output), PlayerPrefs (kept
// in the JSON file that the host names), Network, Gizmos (drawing nothing), the enums the game
// reads and the script attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor,
		OSXPlayer,
		WindowsPlayer,
		OSXWebPlayer,
		OSXDashboardPlayer,
		WindowsWebPlayer,
		WindowsEditor,
		IPhonePlayer,
		Android,
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork,
	}

	public enum DeviceOrientation
	{
		Unknown,
		Portrait,
		PortraitUpsideDown,
		LandscapeLeft,
		LandscapeRight,
		FaceUp,
		FaceDown,
	}

	public enum ScreenOrientation
	{
		Unknown,
		Portrait,
		PortraitUpsideDown,
		LandscapeLeft,
		LandscapeRight,
		AutoRotation,
	}

	public static class Application
	{
		public static RuntimePlatform platform
		{
			// Always Android in this stub; Unity reports the platform the player is actually
			// running on.
			get { return RuntimePlatform.Android; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static bool isWebPlayer
		{
			get { return false; }
		}

		public static NetworkReachability internetReachability
		{
			// Fixed here; Unity reports the device's current network state.
			get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		public static int loadedLevel
		{
			get { return Engine.s_LoadedLevel; }
		}

		public static string loadedLevelName
		{
			get { return Engine.LevelName(Engine.s_LoadedLevel); }
		}

		public static int levelCount
		{
			get { return Engine.LevelCount; }
		}

		public static void LoadLevel(string Name)
		{
			Engine.RequestLoad(Name, false);
		}

		public static void LoadLevel(int Index)
		{
			Engine.RequestLoad(Index, false);
		}

		public static AsyncOperation LoadLevelAsync(string Name)
		{
			return Engine.RequestLoad(Name, false);
		}

		public static AsyncOperation LoadLevelAsync(int Index)
		{
			return Engine.RequestLoad(Index, false);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string Name)
		{
			return Engine.RequestLoad(Name, true);
		}

		public static void OpenURL(string Url)
		{
			Console.WriteLine("OpenURL: " + Url);
		}

		public static void ExternalCall(string FunctionName, params object[] Arguments)
		{
			// Only prints the function's name and ignores the arguments; Unity calls that
			// JavaScript function in the web page hosting a web player.
			Console.WriteLine("ExternalCall: " + FunctionName);
		}
	}

	public static class Time
	{
		internal static float s_Time;

		public static float deltaTime
		{
			// A fixed 1/30 s here, unlike Unity, where it is the measured duration of the last
			// frame.
			get { return 1.0f / 30.0f; }
		}

		public static float time
		{
			get { return s_Time; }
		}

		public static float realtimeSinceStartup
		{
			// Game time here, unlike Unity, where it is real time that keeps running regardless of
			// timeScale.
			get { return s_Time; }
		}

		public static float timeScale
		{
			get { return 1.0f; }
		}
	}

	public static class Screen
	{
		public static int width = 1024;
		public static int height = 768;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
	}

	public static class Input
	{
		private static bool s_MouseHeld;
		private static bool s_MousePressed;

		public static Vector3 mousePosition;

		public static DeviceOrientation deviceOrientation
		{
			get { return DeviceOrientation.LandscapeLeft; }
		}

		/// The host presses or releases the mouse button 0 at a screen point.
		public static void SetMouse(Vector3 Position, bool Held)
		{
			mousePosition = Position;
			s_MousePressed = Held && !s_MouseHeld;
			s_MouseHeld = Held;
		}

		public static bool GetMouseButtonDown(int Button)
		{
			// Only button 0 is ever reported in this stub; Unity reports each mouse button.
			return 0 == Button && s_MousePressed;
		}

		public static bool GetMouseButton(int Button)
		{
			return 0 == Button && s_MouseHeld;
		}

		internal static void EndFrame()
		{
			s_MousePressed = false;
		}
	}

	public static class Debug
	{
		public static void Log(object Message)
		{
			Console.WriteLine(Message);
		}

		public static void Log(object Message, Object Context)
		{
			Console.WriteLine(Message);
		}

		public static void LogWarning(object Message)
		{
			Console.WriteLine("Warning: " + Message);
		}

		public static void LogError(object Message)
		{
			Console.WriteLine("Error: " + Message);
		}

		public static void LogError(object Message, Object Context)
		{
			LogError(Message);
		}
	}

	public static class PlayerPrefs
	{
		private static string s_File;
		private static Dictionary<string, JsonElement> s_Values = new Dictionary<string, JsonElement>();

		/// The JSON file that keeps the preferences between runs; the host names it.
		public static string File
		{
			get { return s_File; }
			set
			{
				s_File = value;
				s_Values = new Dictionary<string, JsonElement>();
				if (null != s_File && System.IO.File.Exists(s_File))
				{
					s_Values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(System.IO.File.ReadAllText(s_File));
				}
			}
		}

		public static bool HasKey(string Key)
		{
			return s_Values.ContainsKey(Key);
		}

		public static string GetString(string Key)
		{
			JsonElement Value;
			return s_Values.TryGetValue(Key, out Value) && JsonValueKind.String == Value.ValueKind ? Value.GetString() : string.Empty;
		}

		public static void SetString(string Key, string Value)
		{
			s_Values[Key] = JsonSerializer.SerializeToElement(Value);
		}

		public static void DeleteKey(string Key)
		{
			s_Values.Remove(Key);
		}

		public static int GetInt(string Key)
		{
			JsonElement Value;
			return s_Values.TryGetValue(Key, out Value) && JsonValueKind.Number == Value.ValueKind ? Value.GetInt32() : 0;
		}

		public static void SetInt(string Key, int Value)
		{
			s_Values[Key] = JsonSerializer.SerializeToElement(Value);
		}

		public static void Save()
		{
			// Only Save writes the file here; Unity also saves the preferences when the
			// application quits.
			if (null != s_File)
			{
				System.IO.File.WriteAllText(s_File, JsonSerializer.Serialize(s_Values, new JsonSerializerOptions { WriteIndented = true }));
			}
		}
	}

	public static class Network
	{
		public static bool isServer
		{
			get { return false; }
		}
	}

	public static class Gizmos
	{
		public static Color color;

		public static void DrawLine(Vector3 From, Vector3 To)
		{
		}

		public static void DrawWireSphere(Vector3 Center, float Radius)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type m_Type0;
		internal Type m_Type1;

		public RequireComponent(Type Requirement)
		{
			m_Type0 = Requirement;
		}

		public RequireComponent(Type Requirement, Type Requirement2)
		{
			m_Type0 = Requirement;
			m_Type1 = Requirement2;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string MenuName)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}
