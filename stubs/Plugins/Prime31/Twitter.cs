// Stand-in of Prime31's Twitter plug-in for Android: it is ready on the next frame, logging in
// always succeeds and each update is printed.
using System;
using UnityEngine;

public class TwitterAndroid
{
	private static bool s_IsLoggedIn;

	public static void init(string ConsumerKey, string ConsumerSecret)
	{
		NativeAnswers.Answer(TwitterAndroidManager.twitterInitialized);
	}

	public static bool isLoggedIn()
	{
		return s_IsLoggedIn;
	}

	public static void showLoginDialog()
	{
		s_IsLoggedIn = true;
		TwitterAndroidManager.loginDidSucceed(string.Empty);
	}

	public static void postUpdate(string Update)
	{
		Debug.Log("Twitter: " + Update);
	}
}

public class TwitterAndroidManager
{
	public static event Action twitterInitializedEvent;
	public static event Action<string> loginDidSucceedEvent;
	public static event Action<string> loginDidFailEvent;
	public static event Action<string> requestFailedEvent;

	public static void twitterInitialized()
	{
		if (null != twitterInitializedEvent)
		{
			twitterInitializedEvent();
		}
	}

	public static void loginDidSucceed(string Username)
	{
		if (null != loginDidSucceedEvent)
		{
			loginDidSucceedEvent(Username);
		}
	}
}
