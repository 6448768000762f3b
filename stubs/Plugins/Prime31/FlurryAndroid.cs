// Stand-in of Prime31's Flurry metrics plug-in for Android: prints each session and event, with
// its parameters.
using System.Collections.Generic;
using UnityEngine;

public class FlurryAndroid
{
	public static void onStartSession(string ApiKey)
	{
		Debug.Log("Flurry: start session");
	}

	public static void onEndSession()
	{
		Debug.Log("Flurry: end session");
	}

	public static void logEvent(string EventName)
	{
		Debug.Log("Flurry: " + EventName);
	}

	public static void logEvent(string EventName, Dictionary<string, string> Parameters)
	{
		List<string> Pairs = new List<string>();
		foreach (KeyValuePair<string, string> Pair in Parameters)
		{
			Pairs.Add(Pair.Key + "=" + Pair.Value);
		}
		Debug.Log("Flurry: " + EventName + " " + string.Join(", ", Pairs.ToArray()));
	}
}
