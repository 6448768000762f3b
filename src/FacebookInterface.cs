/*
 * Routes Facebook calls to the native plugin for the running Unity platform: iPhone calls go to
 * FacebookBinding, Android calls go to FacebookAndroid, and web player calls go to page script
 * through Application.ExternalCall or to two static fields. Every method tests
 * Application.platform and forwards the call. On a platform it does not name, such as the editor,
 * nothing is sent and queries return false or an empty string. No method returns a server result;
 * results arrive later through the plugins' events, which the enclosing SocialNetworkInterface
 * subscribes to.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

partial class SocialNetworkInterface : MonoBehaviour
{
    /// <summary>
    /// Nested private and static, so only SocialNetworkInterface can reach it, and it reads and
    /// writes the outer class's statics such as FacebookID directly.
    /// </summary>
    private static class FacebookInterface
    {
        /// <summary>
        /// Web player login state. OnFacebookWebLogin in the outer class sets it, and isLoggedIn
        /// and getFacebookAccessToken read it only on the web player.
        /// </summary>
        public static bool isWebLoggedIn;
        public static string accessToken = string.Empty;
        
        /// <summary>
        /// Only iPhone and Android get an init call; the web player needs none here, and any other
        /// platform is left uninitialised.
        /// </summary>
        public static void init(string applicationId)
        {
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                FacebookBinding.init(applicationId);
            }

            if(Application.platform == RuntimePlatform.Android)
            {
                FacebookAndroid.init(applicationId);
            }
        }
        
        /// <summary>
        /// Each platform has its own source of truth. Every other platform, the editor included,
        /// reports false, which sends Facebook_Login down its login path.
        /// </summary>
        public static bool isLoggedIn()
        {
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return FacebookBinding.isLoggedIn();
            }

            if(Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer)
            {
                return isWebLoggedIn;
            }
			
            if(Application.platform == RuntimePlatform.Android)
            {
				return FacebookAndroid.isSessionValid();
            }
            
            return false;
        }
		
		/// <summary>
		/// Runs once per extendLogin on iPhone because it removes itself first. If no user id has
		/// been stored yet, it fetches "me" through the outer queue, and OnGotMe then saves the id
		/// to PlayerPrefs.
		/// </summary>
		private static void didExtend(DateTime time)
		{
			Debug.Log("Facebook session extended successfully");
			SocialNetworkingManager.facebookDidExtendTokenEvent -= didExtend;
			
			if(FacebookID == null || FacebookID.Length == 0)
			{
				FacebookGraphRequest("me", "GET", new Hashtable(), OnGotMe, OnFailedGotMe);
			}
		}
		
		/// <summary>
		/// Called on enable, on resume and when Facebook_Login finds a live session. Only the
		/// iPhone branch hooks a completion event, so the follow-up id fetch in didExtend never
		/// happens on Android.
		/// </summary>
		public static void extendLogin()
		{
			Debug.Log("Extending facebook session");
			if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                FacebookBinding.extendAccessToken();
				// Subscribed after the extension starts, and once per call. didExtend removes one
				// subscription each time it fires.
				SocialNetworkingManager.facebookDidExtendTokenEvent += didExtend;
            }

            if(Application.platform == RuntimePlatform.Android)
            {
				FacebookAndroid.extendAccessToken();
            }
		}

        /// <summary>
        /// In the editor this returns an empty string; Facebook_GetAuth puts the debug token ahead
        /// of this call.
        /// </summary>
        public static string getFacebookAccessToken()
        {
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return FacebookBinding.getFacebookAccessToken();
            }

            if(Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer)
            {
                return accessToken;
            }

            if(Application.platform == RuntimePlatform.Android)
            {
				return FacebookAndroid.getSessionToken();
            }

			return string.Empty;
        }

        /// <summary>
        /// True means a login was started on a supported platform, not that it succeeded; the
        /// outcome arrives through the login events.
        /// </summary>
        public static bool login()
        {
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                FacebookBinding.login();
                return true;
            }

            if(Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer)
            {
                Application.ExternalCall("Facebook.Login", new object[] {  });
                return true;
            }

            if(Application.platform == RuntimePlatform.Android)
            {
                FacebookAndroid.showLoginDialog();
                return true;
            }
			
			return false;
        }

        /// <summary>
        /// False tells Facebook_Login that the platform is unsupported, so it can fall back to the
        /// editor debug token or report failure.
        /// </summary>
        public static bool loginWithRequestedPermissions(string[] permissions)
        {
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                FacebookBinding.loginWithRequestedPermissions(permissions);
                return true;
            }

            if(Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer)
            {
                // The web page gets the permissions as one comma-joined string; for example,
                // {"publish_actions","friends_birthday"} becomes
                // "publish_actions,friends_birthday".
                Application.ExternalCall("Facebook.Login", new object[] { string.Join(",", permissions) });
                return true;
            }

            if(Application.platform == RuntimePlatform.Android)
            {
                FacebookAndroid.showLoginDialog(permissions);
                return true;
            }
			
			return false;
        }

        /// <summary>
        /// Acts only on iPhone and Android; the web player fields are left as they are.
        /// </summary>
        public static void logout()
        {
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                FacebookBinding.logout();
            }

            if(Application.platform == RuntimePlatform.Android)
            {
                FacebookAndroid.logout();
            }
        }
        
        /// <summary>
        /// Every platform but iPhone logs a warning, Android included.
        /// </summary>
        public static void getLoggedinUsersName()
        {
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                FacebookBinding.getLoggedinUsersName();
            }
            else
            {
                Debug.LogWarning("Unsupported getLoggedinUsersName");
            }
        }

        /// <summary>
        /// Android has no direct post, so this opens the options dialog with the message in the
        /// fourth, caption slot. The argument order is link, linkName, linkToImage, caption.
        /// </summary>
        public static void postMessage(string message)
        {
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                FacebookBinding.postMessage(message);
            }

            if(Application.platform == RuntimePlatform.Android)
            {
                FacebookAndroid.showPostMessageDialogWithOptions(string.Empty, string.Empty, string.Empty, message);
            }
        }

        public static void postMessageWithLink(string message, string link, string linkName)
        {
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                FacebookBinding.postMessageWithLink(message, link, linkName);
            }

            if(Application.platform == RuntimePlatform.Android)
            {
                // The message takes the caption slot, and the image slot stays empty.
                FacebookAndroid.showPostMessageDialogWithOptions(link, linkName, string.Empty, message);
            }
        }

        public static void postMessageWithLinkAndLinkToImage(string message, string link, string linkName, string linkToImage, string caption)
        {
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                FacebookBinding.postMessageWithLinkAndLinkToImage(message, link, linkName, linkToImage, caption);
            }

            if(Application.platform == RuntimePlatform.Android)
            {
                // The caption argument is not passed on Android; the message fills the caption
                // slot instead.
                FacebookAndroid.showPostMessageDialogWithOptions(link, linkName, linkToImage, message);
            }
        }
        
        /// <summary>
        /// iPhone takes the file path. Android needs the image bytes, so the file is read here, and
        /// File.OpenRead throws if the path does not exist.
        /// </summary>
        public static void postImage(string pathToImage, string caption)
        {
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                FacebookBinding.postImage(pathToImage, caption);
            }
            
            if(Application.platform == RuntimePlatform.Android)
            {
                // open the file and dump the data into the byte array
                System.IO.FileStream fs = System.IO.File.OpenRead(pathToImage);
                byte[] imageData = new byte[fs.Length];
                // Convert.ToInt32 throws an OverflowException for a file longer than int.MaxValue
                // bytes.
                fs.Read(imageData, 0, System.Convert.ToInt32(fs.Length));
                fs.Close();

                FacebookAndroid.postImage(imageData, caption);
            }
        }
        
        /// <summary>
        /// Works only on iPhone. The outer class fetches friends through the "me/friends" graph
        /// request instead, which works on every supported platform.
        /// </summary>
        public static void getFriends()
        {
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                FacebookBinding.getFriends();
            }
            else
            {
                Debug.LogWarning("Unsupported getFriends");
            }
        }
        
        public static void showPostMessageDialog()
        {
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                FacebookBinding.showPostMessageDialog();
            }

            if(Application.platform == RuntimePlatform.Android)
            {
                FacebookAndroid.showPostMessageDialog();
            }
        }

        /// <summary>
        /// Both platforms open the options dialog with only the caption slot filled.
        /// </summary>
        public static void showPostMessageDialogWithMessage(string message)
        {
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                FacebookBinding.showPostMessageDialogWithOptions(string.Empty, string.Empty, string.Empty, message);
            }

            if(Application.platform == RuntimePlatform.Android)
            {
                FacebookAndroid.showPostMessageDialogWithOptions(string.Empty, string.Empty, string.Empty, message);
            }
        }

        public static void showPostMessageDialogWithOptions(string link, string linkName, string linkToImage, string caption)
        {
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                FacebookBinding.showPostMessageDialogWithOptions(link, linkName, linkToImage, caption);
            }

            if(Application.platform == RuntimePlatform.Android)
            {
                FacebookAndroid.showPostMessageDialogWithOptions(link, linkName, linkToImage, caption);
            }
        }
		
		/// <summary>
		/// The options go straight to the plugin, and the outer class also repeats dialogType under
		/// a "method" key.
		/// </summary>
		public static void showDialog(string dialogType, Dictionary<string, string> options)
		{
			if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				FacebookBinding.showDialog(dialogType, options);
			}

			if(Application.platform == RuntimePlatform.Android)
			{
				FacebookAndroid.showDialog(dialogType, options);
			}
		}

		/// <summary>
		/// Fire and forget: the result comes back through success or failure events, and the outer
		/// class matches them to the one request it allows in flight. On any other platform nothing
		/// is sent, so no completion event arrives to release that queue.
		/// </summary>
		public static void graphRequest(string graphPath, string httpMethod, Hashtable keyValueHash)
		{
			if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				FacebookBinding.graphRequest(graphPath, httpMethod, keyValueHash);
			}
			else if(Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer)
			{
				// The page script takes a JSON string, so the Hashtable is encoded with MiniJSON.
				string jsonDict = MiniJSON.jsonEncode(keyValueHash);
				Application.ExternalCall("Facebook.GraphRequest", new object[] { graphPath, httpMethod, jsonDict });
			}else if(Application.platform == RuntimePlatform.Android) {
				Dictionary<string, string> dictionary = new Dictionary<string, string>();
				
				// The Android plugin takes string pairs, so each key and value is cast with "as
				// string", and any value that is not a string arrives as null.
				foreach(DictionaryEntry kvp in keyValueHash)
				{
					dictionary.Add(kvp.Key as string, kvp.Value as string);
				}
				
				FacebookAndroid.graphRequest(graphPath, httpMethod, dictionary);
			}
		}
    }
}
