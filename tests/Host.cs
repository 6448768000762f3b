using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using UnityEngine;

// Runs the example, the program's start, as a process: the commands go to its standard input and
// its printed lines come back.
public sealed class Game : IDisposable
{
	public readonly string Prefs = Path.Combine(Path.GetTempPath(), "microwarriors-" + Guid.NewGuid().ToString("N") + ".json");

	public string Run(string Commands, params string[] Settings)
	{
		ProcessStartInfo Start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
		Start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Example.dll"));
		foreach (string Setting in Settings.Concat(new[] { "--prefs", Prefs }))
		{
			Start.ArgumentList.Add(Setting);
		}
		using (Process Example = Process.Start(Start))
		{
			Example.StandardInput.Write(Commands.Replace(";", "\n") + "\nquit\n");
			Example.StandardInput.Close();
			string Output = Example.StandardOutput.ReadToEnd() + Example.StandardError.ReadToEnd();
			Example.WaitForExit();
			return Output;
		}
	}

	public void Dispose()
	{
		File.Delete(Prefs);
	}
}

// The API server stand-in, on a free loopback port, for as long as a test holds it.
public sealed class Api : IDisposable
{
	public readonly string Url;
	private readonly WebApplication m_App;

	public Api(string Secret = ApiServer.s_DefaultSecret)
	{
		Url = FreeUrl();
		m_App = ApiServer.Create(Url, ApiServer.s_DefaultKey, Secret, Path.Combine(AppContext.BaseDirectory, "Data"));
		m_App.StartAsync().Wait();
	}

	public void Dispose()
	{
		m_App.StopAsync().Wait();
	}

	/// An address on a free loopback port.
	public static string FreeUrl()
	{
		TcpListener Probe = new TcpListener(IPAddress.Loopback, 0);
		Probe.Start();
		string Url = "http://127.0.0.1:" + ((IPEndPoint)Probe.LocalEndpoint).Port;
		Probe.Stop();
		return Url;
	}
}

// Scripts made and run in this process, on the engine stand-in: the tests that use it run one at a
// time, and each destroys what it made.
[Xunit.CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection
{
}

[Xunit.Collection("Engine")]
public abstract class EngineTest : IDisposable
{
	static EngineTest()
	{
		UnityEngine.Engine.RegisterScene("Test-First", () => new UnityEngine.GameObject("FirstSceneObject"));
		UnityEngine.Engine.RegisterScene("Test-Second", () => new UnityEngine.GameObject("SecondSceneObject"));
	}

	private readonly System.Collections.Generic.List<UnityEngine.GameObject> m_Before = UnityEngine.Engine.Objects;

	private readonly TextWriter m_Console = Console.Out;
	private readonly StringWriter m_Printed = new StringWriter();

	protected EngineTest()
	{
		Console.SetOut(m_Printed);
		UnityEngine.PlayerPrefs.File = null;
		// The device's locale, as the example has it.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-US");
	}

	/// What the scripts printed since the test began.
	protected string Printed
	{
		get { return m_Printed.ToString(); }
	}

	/// A script added to a new object, set up before it wakes, as the scene would have it.
	protected static T Make<T>(string Name, Action<T> Setup) where T : UnityEngine.Component
	{
		UnityEngine.GameObject Target = new UnityEngine.GameObject(Name);
		Target.active = false;
		T Added = Target.AddComponent<T>();
		Setup(Added);
		Target.active = true;
		return Added;
	}

	/// A prefab of a swarm item, with what Setup adds.
	protected static GameObject Item(string Name, Action<GameObject> Setup = null)
	{
		return Engine.Prefab(() =>
		{
			GameObject Prefab = new GameObject(Name);
			Prefab.AddComponent<EndGamesSwarmItem>();
			if (null != Setup)
			{
				Setup(Prefab);
			}
			return Prefab;
		});
	}

	protected static SwarmItemManager.PrefabItem Pooled(GameObject Prefab, int Max, int Initial)
	{
		return new SwarmItemManager.PrefabItem { prefab = Prefab, maxItemCount = Max, initialInactiveItemCount = Initial };
	}

	protected static EndGamesSwarmItemManager Manager(Action<EndGamesSwarmItemManager> Setup, params SwarmItemManager.PrefabItem[] Items)
	{
		EndGamesSwarmItemManager Made = Make<EndGamesSwarmItemManager>("SwarmItemManager", M =>
		{
			M.itemPrefabs = Items;
			M.m_PopulationGroups = new EndGamesSwarmItemManager.PopulationGroup[0];
			M.m_SceneToLoadOnceSetUp = string.Empty;
			Setup(M);
		});
		Engine.Run(0.6f);
		return Made;
	}

	protected static int Count(string Name, bool Active)
	{
		return Engine.Objects.Count(O => O.name == Name + "(Clone)" && O.active == Active);
	}

	public void Dispose()
	{
		Console.SetOut(m_Console);
		foreach (UnityEngine.GameObject Made in UnityEngine.Engine.Objects.Except(m_Before))
		{
			UnityEngine.Object.DestroyImmediate(Made);
		}
	}
}

// A copy of the engine and the game of their own, for the scripts that keep their first settings
// in statics.
public sealed class FreshGame : System.Runtime.Loader.AssemblyLoadContext
{
	private readonly System.Reflection.Assembly m_Game;

	public FreshGame()
	{
		m_Game = LoadFromAssemblyName(new System.Reflection.AssemblyName("Microwarriors"));
	}

	protected override System.Reflection.Assembly Load(System.Reflection.AssemblyName Name)
	{
		return ("UnityEngine" == Name.Name || "Microwarriors" == Name.Name) ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, Name.Name + ".dll")) : null;
	}

	private Type Find(string TypeName)
	{
		return m_Game.GetType(TypeName) ?? m_Game.GetReferencedAssemblies().Select(Name => LoadFromAssemblyName(Name).GetType(TypeName)).First(Found => null != Found);
	}

	public static void Set(object Target, string Field, object Value)
	{
		System.Reflection.FieldInfo Info = Target.GetType().GetField(Field);
		Info.SetValue(Target, Info.FieldType.IsEnum ? Enum.Parse(Info.FieldType, (string)Value) : Value);
	}

	/// A script added to a new object, set up before it wakes.
	public object Make(string TypeName, Action<object> Setup)
	{
		dynamic Target = Activator.CreateInstance(Find("UnityEngine.GameObject"), TypeName);
		Target.active = false;
		object Added = Target.AddComponent(Find(TypeName));
		Setup(Added);
		Target.active = true;
		return Added;
	}

	public object Call(string TypeName, string Method, params object[] Arguments)
	{
		return Find(TypeName).GetMethod(Method).Invoke(null, Arguments);
	}
}
