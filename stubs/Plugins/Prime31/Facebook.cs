// Stand-in of Prime31's Facebook plug-ins: FacebookAndroid and FacebookAndroidManager on Android,
// and the iOS ones that the game names (FacebookBinding, SocialNetworkingManager), which do nothing
// here. There is no Facebook to reach: the host hands in an account (the example's --facebook
// file), a JSON object that maps the graph paths the game asks for ("me", "me/friends", a friend's
// id) to their answers, with an optional "access_token". Logging in succeeds only with an account;
// the session is kept in PlayerPrefs, as the device's SDK keeps it, and holds while that account is
// there; graph GETs answer from it; posts and dialogs are printed and succeed. Facebook's picture
// server answers in place of the network: a friend's picture is a blank placeholder picture.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FacebookAndroid
{
	private const string s_SessionKey = "FacebookSession";

	// A blank 200 by 200 GIF: the placeholder of a friend's picture.
	private static readonly byte[] s_Picture = { 0x47, 0x49, 0x46, 0x38, 0x39, 0x61, 200, 0, 200, 0, 0x80, 0, 0, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF,
		0x2C, 0, 0, 0, 0, 1, 0, 1, 0, 0, 0x02, 0x02, 0x44, 0x01, 0, 0x3B };

	private static Hashtable s_Account;

	/// The host's Facebook account: the JSON text of its graph answers, or null for none.
	public static void setAccount(string AccountJson)
	{
		s_Account = (null != AccountJson) ? MiniJSON.jsonDecode(AccountJson) as Hashtable : null;
		WWW.Serve("graph.facebook.com", GetPicture);
	}

	// http://graph.facebook.com/ID/picture: the placeholder for a friend of the account, else nothing.
	private static byte[] GetPicture(Uri Address)
	{
		string ID = Address.Segments.Length > 1 ? Address.Segments[1].TrimEnd('/') : string.Empty;
		Hashtable Friends = null != s_Account ? s_Account["me/friends"] as Hashtable : null;
		if (null != Friends && Friends["data"] is ArrayList)
		{
			foreach (Hashtable Friend in (ArrayList)Friends["data"])
			{
				if (ID == (string)Friend["id"])
				{
					return s_Picture;
				}
			}
		}
		return null;
	}

	private static string GetAccountToken()
	{
		return s_Account.ContainsKey("access_token") ? (string)s_Account["access_token"] : string.Empty;
	}

	public static void init(string AppID)
	{
		Debug.Log("Facebook: init " + AppID);
	}

	public static bool isSessionValid()
	{
		return null != s_Account && PlayerPrefs.HasKey(s_SessionKey) && PlayerPrefs.GetString(s_SessionKey) == GetAccountToken();
	}

	public static void extendAccessToken()
	{
	}

	public static string getSessionToken()
	{
		return isSessionValid() ? GetAccountToken() : string.Empty;
	}

	public static void showLoginDialog()
	{
		showLoginDialog(new string[0]);
	}

	public static void showLoginDialog(string[] Permissions)
	{
		if (null == s_Account)
		{
			FacebookAndroidManager.authDidFail("No Facebook account on this device.");
			return;
		}
		PlayerPrefs.SetString(s_SessionKey, GetAccountToken());
		PlayerPrefs.Save();
		FacebookAndroidManager.authDidSucceed();
	}

	public static void logout()
	{
		PlayerPrefs.DeleteKey(s_SessionKey);
		PlayerPrefs.Save();
	}

	public static void graphRequest(string GraphPath, string HttpMethod, Dictionary<string, string> Parameters)
	{
		if (!isSessionValid())
		{
			FacebookAndroidManager.graphRequestDidFail("Not logged in.");
		}
		else if ("POST" == HttpMethod)
		{
			Debug.Log("Facebook: POST " + GraphPath + " " + MiniJSON.jsonEncode(Parameters));
			Hashtable Answer = new Hashtable();
			Answer["id"] = Guid.NewGuid().ToString("N");
			FacebookAndroidManager.graphRequestDidSucceed(Answer);
		}
		else if (s_Account.ContainsKey(GraphPath))
		{
			FacebookAndroidManager.graphRequestDidSucceed(s_Account[GraphPath]);
		}
		else
		{
			FacebookAndroidManager.graphRequestDidFail("Unknown path " + GraphPath);
		}
	}

	public static void showPostMessageDialog()
	{
		showDialog("feed", new Dictionary<string, string>());
	}

	public static void showPostMessageDialogWithOptions(string Link, string LinkName, string LinkToImage, string Caption)
	{
		Dictionary<string, string> Options = new Dictionary<string, string>();
		Options["link"] = Link;
		Options["name"] = LinkName;
		Options["picture"] = LinkToImage;
		Options["caption"] = Caption;
		showDialog("feed", Options);
	}

	public static void postImage(byte[] Image, string Caption)
	{
		Debug.Log("Facebook: image " + Caption);
	}

	public static void showDialog(string DialogType, Dictionary<string, string> Options)
	{
		Debug.Log("Facebook: dialog " + DialogType + " " + MiniJSON.jsonEncode(Options));
		FacebookAndroidManager.dialogDidSucceed("post_id=" + Guid.NewGuid().ToString("N"));
	}
}

public class FacebookAndroidManager
{
	public static event Action authDidSucceedEvent;
	public static event Action<string> authDidFailEvent;
	public static event Action<object> graphRequestDidSucceedEvent;
	public static event Action<string> graphRequestDidFailEvent;
	public static event Action<string> dialogDidSucceedEvent;

	public static void authDidSucceed()
	{
		if (null != authDidSucceedEvent)
		{
			authDidSucceedEvent();
		}
	}

	public static void authDidFail(string Error)
	{
		if (null != authDidFailEvent)
		{
			authDidFailEvent(Error);
		}
	}

	public static void graphRequestDidSucceed(object Result)
	{
		if (null != graphRequestDidSucceedEvent)
		{
			graphRequestDidSucceedEvent(Result);
		}
	}

	public static void graphRequestDidFail(string Error)
	{
		if (null != graphRequestDidFailEvent)
		{
			graphRequestDidFailEvent(Error);
		}
	}

	public static void dialogDidSucceed(string Url)
	{
		if (null != dialogDidSucceedEvent)
		{
			dialogDidSucceedEvent(Url);
		}
	}
}

public class SocialNetworkingManager
{
	public static event Action facebookLogin;
	public static event Action<string> facebookLoginFailed;
	public static event Action<object> facebookReceivedCustomRequest;
	public static event Action<string> facebookCustomRequestFailed;
	public static event Action<string> facebookDialogCompletedWithUrl;
	public static event Action<DateTime> facebookDidExtendTokenEvent;
}

public class FacebookBinding
{
	public static void init(string AppID) { }
	public static bool isLoggedIn() { return false; }
	public static void extendAccessToken() { }
	public static string getFacebookAccessToken() { return string.Empty; }
	public static void login() { }
	public static void loginWithRequestedPermissions(string[] Permissions) { }
	public static void logout() { }
	public static void getLoggedinUsersName() { }
	public static void postMessage(string Message) { }
	public static void postMessageWithLink(string Message, string Link, string LinkName) { }
	public static void postMessageWithLinkAndLinkToImage(string Message, string Link, string LinkName, string LinkToImage, string Caption) { }
	public static void postImage(string PathToImage, string Caption) { }
	public static void getFriends() { }
	public static void showPostMessageDialog() { }
	public static void showPostMessageDialogWithOptions(string Link, string LinkName, string LinkToImage, string Caption) { }
	public static void showDialog(string DialogType, Dictionary<string, string> Options) { }
	public static void graphRequest(string GraphPath, string HttpMethod, Hashtable Parameters) { }
}
