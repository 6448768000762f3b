/*
 * Static build settings: the scenes to include, output folders for development and release builds,
 * the app name, and which platforms to build, with web, Android and iPhone on by default.
 */
using UnityEngine;
using UnityEditor;

public class BuildData
{
	public static string[] scenes =
    { 
		"Assets/Scenes/Scene-STARTUP.unity",
		"Assets/Scenes/Scene-StoreUI.unity",
		"Assets/Scenes/Scene-InGameUI.unity",
		"Assets/Scenes/Level-Mouth.unity",
		"Assets/Scenes/Level-Stomach.unity",
		"Assets/Scenes/Level-SmallIntestine.unity",
		"Assets/Scenes/Level-Colon.unity",
	};

    
	public static string outputDirDev = "bin/Debug";
	public static string outputDirRelease = "bin/Release";

	public static string appName = "Microwarriors";

	public static bool buildDevelopment = false;
	public static bool buildWindows = false;
	public static bool buildOSX = false;
	public static bool buildWeb = true;
	public static bool buildAndroid = true;
	public static bool buildiPhone = true;
}
