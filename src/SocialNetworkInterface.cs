/*
 * Connects the game to Facebook and Twitter. The first enabled instance copies its inspector
 * settings into statics, loads wall post templates from XML text assets, starts the plugins and
 * subscribes the graph result handlers. All graph calls go through a FIFO queue that allows one
 * request in flight: its callbacks wait in two static slots until a success or failure event
 * clears them and sends the next request. Login runs from Facebook_Login to OnFacebookLogin, then
 * a "me" request, then OnGotMe, which saves the user id to PlayerPrefs, and then PostLogin.
 * Results reach the game as Messenger broadcasts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public partial class SocialNetworkInterface : MonoBehaviour
{
    /// <summary>
    /// A template from the XML data. Title and Caption are string.Format patterns filled from the
    /// values passed to Facebook_PostToWall or Twitter_Post.
    /// </summary>
    public class WallPost
    {
        public int ID;
        public string Title = string.Empty;
        public string Caption = string.Empty;
        public string Link = string.Empty;
        public string Img = string.Empty;
    }
    
    public class FacebookFriend
    {
        /// <summary>
        /// Parsed from the string id in graph results; long.Parse throws if that id is not numeric.
        /// </summary>
        public long ID;
        public string Name = string.Empty;
    }

	/// <summary>
	/// PlayerPrefs key under which the Facebook user id persists between sessions.
	/// </summary>
	private const string s_FacebookIDKey = "fbid";

	public string FacebookAppID;
	/// <summary>
	/// Copied into _DEBUGAUTHTOKEN in Awake. In the editor a non-empty value stands in for a real
	/// login and access token.
	/// </summary>
	public string _DebugAuthToken;

	public string m_TwitterKey;
	public string m_TwitterSecret;
    
    public TextAsset FacebookDataSource;
    /// <summary>
    /// Static copies of the inspector fields; they let the static methods reach the configuration
    /// and show whether setup has run.
    /// </summary>
    public static string s_FacebookAppID = null;
    public static TextAsset s_FacebookDataSource = null;
    public TextAsset TwitterDataSource;
    public static TextAsset s_TwitterDataSource = null;
    
    private static bool m_Init = false;
    /// <summary>
    /// Set when a friends request had to start a login first; PostLogin or OnFacebookLoginFailed
    /// clears it and answers that request.
    /// </summary>
    private static bool m_RequestFriendsAfterLogin = false;
    
    /// <summary>
    /// Templates keyed by their integer ID, as LoadWallPostData stores them.
    /// </summary>
    private static Hashtable s_WallPosts;
    private static Hashtable s_TwitterPosts;
    
    private static int m_StoredTwitterPostID;
    /// <summary>
    /// Holds the one Twitter post waiting for a login; a second Twitter_Post call made before the
    /// login resolves replaces it.
    /// </summary>
    private static string[] m_StoredTwitterValues;
    
    private static string[] s_FacebookPermissions = null;
    
    private static string _DEBUGAUTHTOKEN;
	
	public static string FacebookID
	{
		get
		{
			if(PlayerPrefs.HasKey(s_FacebookIDKey))
			{
				return PlayerPrefs.GetString(s_FacebookIDKey);
			}
			
			return null;
		}
		set
		{
			PlayerPrefs.SetString(s_FacebookIDKey, value);
			PlayerPrefs.Save();
		}
	}
	
	public static bool IsLoggedInToFacebook
	{
		get
		{
			return FacebookInterface.isLoggedIn();
		}
	}
	
	/// <summary>
	/// A queued graph call with its own callbacks, so a request can wait while another is in
	/// flight.
	/// </summary>
	class GraphRequest
	{
		public String graphPath;
		public String httpMethod;
		public Hashtable keyValueHash;
		public Action<object> successCB;
		public Action<string> failureCB;
	}
	
	private static Queue<GraphRequest> m_FacebookGraphRequests = new Queue<GraphRequest>();
	/// <summary>
	/// Callbacks of the request now in flight; completion events carry only the result, so these
	/// slots are the only link back to the caller.
	/// </summary>
	private static Action<object> m_FacebookGraphSuccessCB = null;
	private static Action<string> m_FacebookGraphFailedCB = null;
	private static bool m_FacebookGraphRequestInProgress = false;
    
    #region Events
    /// <summary>
    /// Keeps one persistent instance: the first to wake survives scene loads, and any later copy
    /// destroys itself at once.
    /// </summary>
    void Awake()
    {
        if(!m_Init)
        {
            DontDestroyOnLoad(gameObject);
            m_Init = true;
            _DEBUGAUTHTOKEN = _DebugAuthToken;
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }
	
	/// <summary>
	/// Runs setup once: after the app ID has been stored, any later enable returns at once. Without
	/// this guard the handlers below would be added again, and each graph completion would then
	/// advance the queue twice.
	/// </summary>
	void OnEnable()
	{
        if(SocialNetworkInterface.s_FacebookAppID != null)
        {
            return;
        }
        
        SocialNetworkInterface.s_FacebookAppID = FacebookAppID;
		SocialNetworkInterface.s_FacebookDataSource = FacebookDataSource;
        
        if(SocialNetworkInterface.s_FacebookAppID != null && SocialNetworkInterface.s_FacebookAppID.Length > 0)
        {
            if(null != SocialNetworkInterface.s_FacebookDataSource)
            {
		        s_WallPosts = LoadWallPostData(SocialNetworkInterface.s_FacebookDataSource.text);
            }
            
            // Permissions are set only when an app ID is configured; otherwise they stay null.
            s_FacebookPermissions = new string[] { "publish_actions", "friends_birthday" };
            
			FacebookInterface.init(SocialNetworkInterface.s_FacebookAppID);
			FacebookInterface.extendLogin();
        }
        
        
        SocialNetworkInterface.s_TwitterDataSource = TwitterDataSource;
       
        if(null != SocialNetworkInterface.s_TwitterDataSource)
        {
			// Twitter setup needs both a data asset and a non-empty key.
			if(m_TwitterKey != null && m_TwitterKey.Length > 0)
			{
				s_TwitterPosts = LoadWallPostData(SocialNetworkInterface.s_TwitterDataSource.text);
	            TwitterAndroid.init(m_TwitterKey, m_TwitterSecret);
	            TwitterAndroidManager.requestFailedEvent += OnTwitterPostFail;
				TwitterAndroidManager.twitterInitializedEvent += OnTwitterInit;
			}
        }
		
		// Both platforms' graph events feed the same two handlers, and the shared callback slots
		// make that work.
		SocialNetworkingManager.facebookReceivedCustomRequest += OnFacebookGraphRequestSuccess;
        SocialNetworkingManager.facebookCustomRequestFailed += OnFacebookGraphRequestFailed;
		
		FacebookAndroidManager.graphRequestDidSucceedEvent += OnFacebookGraphRequestSuccess;
		FacebookAndroidManager.graphRequestDidFailEvent += OnFacebookGraphRequestFailed;
	}
	
	/// <summary>
	/// On resume (pause is false) the session is extended again.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if(!pause)
		{
			FacebookInterface.extendLogin();
		}
	}
    #endregion
    
    #region Core
    /// <summary>
    /// An existing session skips the dialog and goes straight to fetching the user. Otherwise the
    /// handlers for both platforms are subscribed before the login starts, so either event finds
    /// them, and OnFacebookLogin or OnFacebookLoginFailed removes them all.
    /// </summary>
    public static void Facebook_Login()
    {
		if(FacebookInterface.isLoggedIn())
		{
			FacebookInterface.extendLogin();
			OnFacebookLogin();
		}
		else
		{
			Debug.Log("FB Logging in");
	        SocialNetworkingManager.facebookLogin += OnFacebookLogin;
	        SocialNetworkingManager.facebookLoginFailed += OnFacebookLoginFailed;
			
			FacebookAndroidManager.authDidSucceedEvent += OnFacebookLogin;
			FacebookAndroidManager.authDidFailEvent += OnFacebookLoginFailed;

			if(!FacebookInterface.loginWithRequestedPermissions(s_FacebookPermissions))
			{
				// On an unsupported platform, the editor with a debug token acts as if the login
				// succeeded; anywhere else it reports failure at once.
				if(Application.isEditor && _DEBUGAUTHTOKEN != null && _DEBUGAUTHTOKEN.Length > 0)
				{
	            	OnFacebookLogin();
				}
				else
				{
					OnFacebookLoginFailed("Facebook Unsupported");
				}
			}
        }
    }

    public static void Facebook_Logout()
    {
        FacebookInterface.logout();
    }

    public static string Facebook_GetAuth()
    {
		// In the editor a debug token wins over the real one.
		if(Application.isEditor && (_DEBUGAUTHTOKEN != null) && (_DEBUGAUTHTOKEN.Length > 0))
		{
			return _DEBUGAUTHTOKEN;
		}
		
		string result = FacebookInterface.getFacebookAccessToken();
		if(result == null) { result = string.Empty; }
		
        return result;
    }
    
    public static void Facebook_PostAction(string action, Dictionary<string, string> values)
    {
		// Posts to "me/" plus the action name; for example, action "likes" gives "me/likes". With
		// null callbacks the result is only logged, and then the queue moves on.
		FacebookGraphRequest("me/" + action, "POST", new Hashtable(values), null, null);
    }
    
    public static void Facebook_PostToWall(int id, string[] values)
    {
        // An unknown template id returns without doing anything or broadcasting.
        if(s_WallPosts == null || (s_WallPosts.ContainsKey(id) == false))
        {
            return;
        }
        
        WallPost post = (WallPost)s_WallPosts[id];
        
		// A post that was canceled or failed still has its handlers on
		SocialNetworkingManager.facebookDialogCompletedWithUrl -= OnFacebookPostSuccess;
		// Removing the handler before adding it leaves exactly one subscription however many times
		// this runs.
		SocialNetworkingManager.facebookDialogCompletedWithUrl += OnFacebookPostSuccess;
		FacebookAndroidManager.dialogDidSucceedEvent -= OnFacebookPostSuccess;
		FacebookAndroidManager.dialogDidSucceedEvent += OnFacebookPostSuccess;

        // values is a string[], so it fills the format's object[] parameter, and each element
        // becomes one placeholder argument. For example, "{0} scored {1}" with ["Ann","10"] gives
        // "Ann scored 10". A placeholder past the end of values throws a FormatException.
        FacebookInterface.showPostMessageDialogWithOptions(post.Link,
                                                     string.Format(post.Title, values),
                                                     post.Img,
                                                     string.Format(post.Caption, values));
    }
    #endregion

    #region Friends
    public static void Facebook_GetFriends()
    {
        if(!FacebookInterface.isLoggedIn())
        {
            // PostLogin sees this flag after the login and calls back here.
            m_RequestFriendsAfterLogin = true;
			Facebook_Login();
        }
        else
        {
			FacebookGraphRequest("me/friends", "GET", new Hashtable(), OnFacebookReceivedFriends, OnFacebookFriendRequestFailed);
        }
    }
    
    /// <summary>
    /// A result without "id" is broadcast as a failure. Missing birthday or gender fields become
    /// empty strings.
    /// </summary>
    private static void OnGetFriendExtraInfoSuccess(object result)
    {
		Hashtable hash = (Hashtable)result;
        
        if(hash.Contains("id") == false)
        {
            Messenger.BroadcastToAllListeners("FacebookReceivedFriendExtraInfoFailure");
            return;
        }
        
        long id = long.Parse(hash["id"] as string);
        
        string birthday = string.Empty;
        
        if(hash.Contains("birthday"))
        {
            birthday = string.Copy(hash["birthday"] as string);
        }
        
        string gender = string.Empty;
        
        if(hash.Contains("gender"))
        {
            gender = string.Copy(hash["gender"] as string);
        }
        
        Messenger<long, string, string>.BroadcastToAllListeners("FacebookReceivedFriendExtraInfoSuccess", ref id, ref birthday, ref gender);
    }
    
    private static void OnGetFriendExtraInfoFailure(string error)
    {
        Messenger.BroadcastToAllListeners("FacebookReceivedFriendExtraInfoFailure");
    }
    
    public static void Facebook_GetFriendExtraInfo(FacebookFriend FriendData)
    {
		FacebookGraphRequest(FriendData.ID.ToString(), "GET", new Hashtable(), OnGetFriendExtraInfoSuccess, OnGetFriendExtraInfoFailure);
    }
    
    /// <summary>
    /// Builds the large picture URL from the friend's numeric ID; a null friend gives an empty
    /// string.
    /// </summary>
    public static string Facebook_GetFriendProfilePictureURL(FacebookFriend FriendData)
    {
        string result = string.Empty;
		
		if(FriendData != null)
		{
            result = "http://graph.facebook.com/" + FriendData.ID.ToString() + "/picture?type=large";
		}
		
		return result;
    }
    
    /// <summary>
    /// Opens the feed dialog aimed at one user; the "method" entry repeats the dialog type.
    /// </summary>
    public static void Facebook_PostToFriendWall(long userID, string link, string description)
    {
		Dictionary<string, string> options = new Dictionary<string, string>();
		options["method"] = "feed";
		options["link"] = link;
		options["description"] = description;
		options["to"] = userID.ToString();
		
		FacebookInterface.showDialog("feed", options);
    }
    
    public static void Facebook_SendAppRequest(long userID, string message)
    {
		Dictionary<string, string> options = new Dictionary<string, string>();
		options["method"] = "apprequests";
		options["message"] = message;
		options["to"] = userID.ToString();
		
		FacebookInterface.showDialog("apprequests", options);
    }
    #endregion
    
#region Twitter
    /// <summary>
    /// If the user is logged out, the post is stored and the login dialog is shown, and
    /// OnTwitterLoginSuccess calls back here with the stored arguments.
    /// </summary>
    public static void Twitter_Post(int id, string[] values)
    {
        if(s_TwitterPosts == null || (s_TwitterPosts.ContainsKey(id) == false))
        {
            return;
        }
		
		bool loggedIn = TwitterAndroid.isLoggedIn();
		
		if(!loggedIn)
		{
			m_StoredTwitterPostID = id;
			m_StoredTwitterValues = values;
			TwitterAndroidManager.loginDidSucceedEvent += OnTwitterLoginSuccess;
			TwitterAndroidManager.loginDidFailEvent += OnTwitterLoginFail;
			TwitterAndroid.showLoginDialog();
			
			return;
		}
        
        WallPost post = (WallPost)s_TwitterPosts[id];
        TwitterAndroid.postUpdate(string.Format(post.Caption, values));
    }
	
	private static void OnTwitterInit()
	{
		Debug.Log("Twitter ready");
	}
	
	private static void OnTwitterPostFail(string error)
	{
		Debug.Log("Twitter post failed:" + error);
	}
	
	private static void OnTwitterLoginFail(string error)
	{
		Debug.Log("Login fail:" + error);
		TwitterAndroidManager.loginDidSucceedEvent -= OnTwitterLoginSuccess;
		TwitterAndroidManager.loginDidFailEvent -= OnTwitterLoginFail;
	}
	
	/// <summary>
	/// The handlers are removed before the retry, so Twitter_Post can subscribe afresh if it finds
	/// the user still logged out.
	/// </summary>
	private static void OnTwitterLoginSuccess(string empty)
	{
		Debug.Log("Twitter login succesful");
		TwitterAndroidManager.loginDidSucceedEvent -= OnTwitterLoginSuccess;
		TwitterAndroidManager.loginDidFailEvent -= OnTwitterLoginFail;
		
		Twitter_Post(m_StoredTwitterPostID, m_StoredTwitterValues);
	}
#endregion
    
#region Facebook Graph Request
	/// <summary>
	/// Sends now if nothing is in flight; otherwise the request waits in FIFO order.
	/// </summary>
	private static void FacebookGraphRequest(string graphPath, string httpMethod, Hashtable keyValueHash, Action<object> successCB, Action<string> failureCB)
	{
		GraphRequest request = new GraphRequest();
		request.graphPath = graphPath;
		request.httpMethod = httpMethod;
		request.keyValueHash = keyValueHash;
		request.successCB = successCB;
		request.failureCB = failureCB;
		
		if(m_FacebookGraphRequestInProgress)
		{
			m_FacebookGraphRequests.Enqueue(request);
		}
		else
		{
			_FacebookGraphRequestImmediate(request);
		}
	}
	
	/// <summary>
	/// The flag is set and the callbacks are stored before the plugin call, so a completion event
	/// that fires during it still finds them.
	/// </summary>
	private static void _FacebookGraphRequestImmediate(GraphRequest r)
	{
		m_FacebookGraphRequestInProgress = true;
		m_FacebookGraphSuccessCB = r.successCB;
		m_FacebookGraphFailedCB = r.failureCB;
		
		FacebookInterface.graphRequest(r.graphPath, r.httpMethod, r.keyValueHash);
	}
	
	/// <summary>
	/// Clears the in-flight flag and then sends the oldest waiting request, if there is one.
	/// </summary>
	private static void _FacebookGraphProcessNextRequest()
	{
		m_FacebookGraphRequestInProgress = false;
		
		GraphRequest next = null;
		
		if(m_FacebookGraphRequests.Count > 0)
		{
			next = m_FacebookGraphRequests.Dequeue();
		}
		
		if(next != null)
		{
			_FacebookGraphRequestImmediate(next);
		}
	}
	
	/// <summary>
	/// The slots are cleared before the callback runs. A callback that issues a request, such as
	/// OnGotMe leading to Facebook_GetFriends, finds the flag still set and enqueues it, and the
	/// call below then sends it.
	/// </summary>
	private static void OnFacebookGraphRequestSuccess(object result)
	{
		Debug.Log("SuccessGraph:" + result.ToString());
		Action<object> cb = m_FacebookGraphSuccessCB;
		m_FacebookGraphSuccessCB = null;
		m_FacebookGraphFailedCB = null;
		
		if(cb != null)
		{
			cb(result);
		}
		
		_FacebookGraphProcessNextRequest();
	}
	
	/// <summary>
	/// Mirrors the success path: the failure callback runs and the queue still advances, so one
	/// failed request does not stall the others.
	/// </summary>
	private static void OnFacebookGraphRequestFailed(string error)
	{
		Debug.Log("FailGraph:" + error);
		Action<string> cb = m_FacebookGraphFailedCB;
		m_FacebookGraphSuccessCB = null;
		m_FacebookGraphFailedCB = null;
		
		if(cb != null)
		{
			cb(error);
		}
		
		_FacebookGraphProcessNextRequest();
	}
#endregion

#region Facebook Login
	/// <summary>
	/// Removes every login handler from both platforms, so repeated logins do not stack them. It is
	/// also reached directly, when a session already exists or a debug token is used.
	/// </summary>
	private static void OnFacebookLogin()
	{
		SocialNetworkingManager.facebookLogin -= OnFacebookLogin;
		SocialNetworkingManager.facebookLoginFailed -= OnFacebookLoginFailed;
		
		FacebookAndroidManager.authDidSucceedEvent -= OnFacebookLogin;
		FacebookAndroidManager.authDidFailEvent -= OnFacebookLoginFailed;
        
		FacebookGraphRequest("me", "GET", new Hashtable(), OnGotMe, OnFailedGotMe);
    }
    
    /// <summary>
    /// Runs after the "me" request, whether it succeeded or failed. A waiting friends request is
    /// retried only if the session is live; otherwise the waiting listener gets the empty-friends
    /// answer.
    /// </summary>
    private static void PostLogin()
    {
        if(m_RequestFriendsAfterLogin)
        {
            m_RequestFriendsAfterLogin = false;
            
            if(IsLoggedInToFacebook)
            {
                SocialNetworkInterface.Facebook_GetFriends();
            }
            else
            {
                SendFacebookFriendsError();
            }
        }
        
        Messenger.BroadcastToAllListeners("FacebookLoggedIn");
    }

    private static void OnFacebookLoginFailed(string error)
    {
        Debug.LogWarning("Facebook FailLogin:" + error);
		SocialNetworkingManager.facebookLogin -= OnFacebookLogin;
		SocialNetworkingManager.facebookLoginFailed -= OnFacebookLoginFailed;
		
		FacebookAndroidManager.authDidSucceedEvent -= OnFacebookLogin;
		FacebookAndroidManager.authDidFailEvent -= OnFacebookLoginFailed;
        
        if(m_RequestFriendsAfterLogin)
        {
            m_RequestFriendsAfterLogin = false;
            SendFacebookFriendsError();
        }
        
        // The error text goes to listeners by ref, as Messenger expects.
        Messenger<string>.BroadcastToAllListeners("FacebookLoginFailed", ref error);
    }
    
    /// <summary>
    /// Web player login: the stored token and flag are what isLoggedIn and getFacebookAccessToken
    /// return there, and then the shared login path runs.
    /// </summary>
    private void OnFacebookWebLogin(string accessToken)
    {
        FacebookInterface.isWebLoggedIn = true;
        FacebookInterface.accessToken = accessToken;

        OnFacebookLogin();
    }
    
    private void OnFacebookWebLoginFailed(string error)
    {
        OnFacebookLoginFailed(error);
    }
    
    private void OnFacebookWebGraphRequestSuccess(string result)
    {
        // Decodes the page's JSON text, so callbacks such as OnGotMe, which cast to Hashtable, get
        // parsed data as on the native platforms.
        System.Object obj = MiniJSON.jsonDecode(result);
        OnFacebookGraphRequestSuccess(obj);
    }
    
    private void OnFacebookWebGraphRequestFailed(string error)
    {
        OnFacebookGraphRequestFailed(error);
    }
    
    /// <summary>
    /// A result without "id" keeps any id saved earlier; PostLogin runs either way.
    /// </summary>
    private static void OnGotMe(object result)
    {
		Hashtable hash = (Hashtable)result;
        
        if(hash.Contains("id"))
        {
            FacebookID = (string)hash["id"];
            Debug.Log("Storing id:" + FacebookID);
        }
        
        PostLogin();
    }
    
    /// <summary>
    /// Its object parameter still fits the Action&lt;string&gt; failure slot, because a string is
    /// an object.
    /// </summary>
    private static void OnFailedGotMe(object result)
    {
        Debug.Log("No userID");
        PostLogin();
    }

    /// <summary>
    /// Only success is broadcast here; the handlers are then removed, and Facebook_PostToWall adds
    /// them again for the next post.
    /// </summary>
    private static void OnFacebookPostSuccess(string querystring)
    {
        bool result = true;
        Messenger<bool>.BroadcastToAllListeners("OnFacebookPost", ref result);
		SocialNetworkingManager.facebookDialogCompletedWithUrl -= OnFacebookPostSuccess;
		
		FacebookAndroidManager.dialogDidSucceedEvent -= OnFacebookPostSuccess;
    }
    
    private static void OnFacebookReceivedFriends(object result)
    {
		Hashtable hash = (Hashtable)result;
		
		ArrayList items;
		
		// A result without "data" gives an empty array.
		if(hash.Contains("data"))
		{
			items = (ArrayList)hash["data"];
		}
		else
		{
			items = new ArrayList();
		}

        FacebookFriend[] resultFriends = new FacebookFriend[items.Count];

        for(int i = 0; i < items.Count; ++i)
        {
            Hashtable item = (items[i] as Hashtable);
            // An entry without id or name is skipped, and its slot in the array stays null, so
            // listeners can receive null elements.
            if(item.Contains("id") == false) { continue; }
            if(item.Contains("name") == false) { continue; }
            
            resultFriends[i] = new FacebookFriend();
            
            resultFriends[i].ID = long.Parse(item["id"] as string);
            resultFriends[i].Name = item["name"] as string;
            resultFriends[i].Name = ParseStringForUnicodeTags(resultFriends[i].Name);
        }
        
        Messenger<FacebookFriend[]>.BroadcastToAllListeners("OnFacebookReceivedFriends", ref resultFriends);
    }
    
    /// <summary>
    /// Replaces numeric character references one tag at a time and recurses until none is left or
    /// one fails to parse. For example, "&amp;#233;" gives sub "233" and char 233, and "&amp;#xE9;"
    /// drops the x, parses "E9" as hex and also gives 233. Replace removes every copy of that tag,
    /// so each pass shortens the text. A tag that cannot be parsed, such as "&amp;#;", stops the
    /// scan, and any later tags are left as they are.
    /// </summary>
    private static string ParseStringForUnicodeTags(string text)
    {
        int tagStart = text.IndexOf("&#", StringComparison.Ordinal);
        
        if(tagStart < 0 || (tagStart >= text.Length - 1) || text[tagStart + 1] != '#')
        {
            return text;
        }
        
        int tagEnd = text.IndexOf(';', tagStart + 1);
        if(tagEnd < 0) { return text; }

        NumberStyles numberStyle = NumberStyles.Number;
        string tag = text.Substring(tagStart, tagEnd - tagStart + 1);
        string sub = tag.Substring(2, tag.Length - 3);
        
        // Check for hexadecimals '&#xxxx;'
        if(sub.Length > 0 && sub.ToLower()[0] == 'x')
        {
            numberStyle = NumberStyles.HexNumber;
            sub = sub.Substring(1);
        }
        
        try
        {
            int num = int.Parse(sub, numberStyle);
            text = text.Replace(tag, "" + (char)num);
        }
        catch(Exception)
        {
            return text;
        }
        
        return ParseStringForUnicodeTags(text);
    }
    
    private static void OnFacebookFriendRequestFailed(string error)
    {
        SendFacebookFriendsError();
    }
    
    /// <summary>
    /// Failures reuse the success message with an empty array, so listeners handle one event.
    /// </summary>
    private static void SendFacebookFriendsError()
    {
        FacebookFriend[] friends = new FacebookFriend[0];
        Messenger<FacebookFriend[]>.BroadcastToAllListeners("OnFacebookReceivedFriends", ref friends);
    }
#endregion
    
#region XML Parser Methods
    /// <summary>
    /// Returns an empty table if the parse gives no root or no WallPost nodes. A duplicate id makes
    /// Hashtable.Add throw an ArgumentException.
    /// </summary>
    private static Hashtable LoadWallPostData(string Text)
    {
        Hashtable Posts = new Hashtable();
        
        XMLParser Parser = new XMLParser();
        XMLNode root = Parser.Parse(Text);
        
        if(root != null)
        {
            XMLNodeList postNodes = root.GetNodeList("xml>0>WallPosts>0>WallPost");
            
            if(postNodes != null)
            {
                for(int i = 0; i < postNodes.Count; i++)
                {
                    XMLNode postNode =(XMLNode)postNodes[i];
            
                    WallPost Post = new WallPost();
                    Post.ID = postNode.GetValueAsInt("id>0>_text");
                    Post.Title = postNode.GetValue("title>0>_text");
                    Post.Caption = postNode.GetValue("caption>0>_text");
                    Post.Link = postNode.GetValue("link>0>_text");
                    Post.Img = postNode.GetValue("img>0>_text");

                    // Keys are boxed ints, which match the int ids passed to ContainsKey in the
                    // post methods.
                    Posts.Add(Post.ID, Post);
                }   
            }
        }
        
        return Posts;
    }
#endregion
}
