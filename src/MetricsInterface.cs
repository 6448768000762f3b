/*
 * Thin static wrapper that forwards event logging and session start and end to FlurryAndroid.
 */
using UnityEngine;
using System.Collections.Generic;

public class MetricsInterface : MonoBehaviour {
	public static void logEventWithParameters(string metricEvent, Dictionary<string, string> parameters){//multi parameter event
		FlurryAndroid.logEvent(metricEvent, parameters);
	}
	
	public static void logEvent(string metricEvent){
		FlurryAndroid.logEvent(metricEvent);
	}
	
	/// <summary>
	/// Starts the analytics session with the given key; save ends it.
	/// </summary>
	public static void init(string key){
		FlurryAndroid.onStartSession(key);
	}
	
	public static void save(){
		FlurryAndroid.onEndSession();
	}
}
