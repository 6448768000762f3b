/*
 * Keeps one persistent client for a remote game service: it fetches option definitions, news,
 * account data, per-user option progress and leaderboard scores, caches them in memory and device
 * storage, and answers game code through Messenger events with ref parameters. Setting the API
 * host starts the flow: Init preloads or lazily loads each data type, and each Async coroutine
 * guards itself with m_IsLoading. Every request goes through ApiGet or ApiPost, which sign the
 * query and retry in DoWebRequest. Each load ends in LoadFinished, which stamps m_HasLoaded,
 * broadcasts a completion event and counts down the preload set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Only the first instance to Awake is kept and survives scene loads; every getter handler reads
/// shared in-memory state filled by the load coroutines, so callers get null or defaults until the
/// matching Load...Complete event has fired.
/// </summary>
public class EndGamesAPI : MonoBehaviour
{
	#region "inner classes"
	/// <summary>
	/// NONE never loads the type automatically, PRELOAD counts it toward the PreloadComplete event,
	/// and LAZYLOAD loads it after PreloadComplete has already been broadcast.
	/// </summary>
	public enum LoadStyle
	{
		NONE,
		PRELOAD,
		LAZYLOAD,
	}
	/// <summary>
	/// Keys for m_HasLoaded and m_IsLoading; SAVE_USER_OPTIONS only guards against overlapping
	/// saves and never reaches LoadFinished.
	/// </summary>
	public enum LoadType
	{
		OPTIONS,
		NEWS,
		USER_INFO,
		USER_OPTIONS,
		SAVE_USER_OPTIONS,
		LEADERBOARD
	}
	
	#endregion

	#region "Members Exposed to Unity Editor"
	
	// API location paths 
	public string m_ApiUrl = "https://api.studio.example/";
	/// <summary>
	/// Chosen over m_ApiUrl in Start when m_UseSandbox is set.
	/// </summary>
	public string m_DevApiUrl = "https://apid.studio.example/";
	
	// API Authorization info
	public string m_ApiKey = string.Empty;
	/// <summary>
	/// Never sent in the request; AddAuthParam uses it only as the signing key for GetAuthKey.
	/// </summary>
	public string m_SecretKey = string.Empty;
	
	// testing info
	public bool m_UseSandbox;
	
	// Configuration options
	public LoadStyle m_OptionsLoading;
	/// <summary>
	/// Also decides whether OnRefresh may reload news; NONE blocks both the automatic load and the
	/// refresh.
	/// </summary>
	public LoadStyle m_NewsLoading;
	/// <summary>
	/// Passed as the request's UseCache flag, which lets ApiGet skip the web inside the
	/// m_CacheMaxSeconds window and store the response for offline use.
	/// </summary>
	public bool m_CacheOptions = true;
	public bool m_CacheNews;
	/// <summary>
	/// Age limit, in real seconds, of m_LastUpdates entries; within it, cached requests are served
	/// from device storage instead of the web.
	/// </summary>
	public float m_CacheMaxSeconds = 3600.0f;
	/// <summary>
	/// Per-attempt limit in DoWebRequest; with the defaults of 3 tries, a dead request can wait
	/// about 90 seconds before giving up.
	/// </summary>
	public float m_WebTimeoutSeconds = 30.0f;
	public int m_WebTries = 3;
	/// <summary>
	/// Account used by Init only when PlatformExtraInfo reports test mode.
	/// </summary>
	public int m_TestEndAccountID;
	
	// web player options
	public bool m_WaitForExternalSettings;
	
	// first install options
	public string m_FirstInstallCache;
	
	// options to automatically save the player's progress
	public bool m_SaveUserOptionsLocally;		// save user progress locally (will use the user device to save)
	/// <summary>
	/// Together with m_SaveUserOptionsLocally, enables the repeating SaveUserOptions timer started
	/// in Init.
	/// </summary>
	public bool m_SaveUserOptionsRemotely;		// save user progress remotely (will use the endgames servers to save)
	/// <summary>
	/// Seconds between automatic saves; used both as the first delay and the repeat rate of
	/// InvokeRepeating.
	/// </summary>
	public float m_SaveUserOptionsInterval = 10.0f;		// if the savings are too frequemt try to relly on networks more

	// IAP PREFIX
	public string m_IapIdPrefix;
	
	// stuff to do with loading
	private Dictionary<LoadType, float> m_HasLoaded = new Dictionary<LoadType, float>();
	/// <summary>
	/// Types still owed to the preload; LoadFinished removes each one and fires PreloadComplete
	/// when the list empties.
	/// </summary>
	private List<LoadType> m_Preloading = new List<LoadType> ();
	/// <summary>
	/// In-flight guard: a load request for a type already listed here is silently dropped, with no
	/// completion event for the dropped call.
	/// </summary>
	private List<LoadType> m_IsLoading = new List<LoadType> ();
	#endregion
	
	#region "Members Not Exposed To Unity Editor"
	/// <summary>
	/// Compared with null in Awake to decide whether a new copy of this component should be
	/// destroyed.
	/// </summary>
	private static EndGamesAPI s_Instance;		// the one that runs; a destroyed one compares equal to null
	/// <summary>
	/// Prevents OnEnable from registering the Messenger listeners twice and OnDisable from removing
	/// them twice.
	/// </summary>
	private bool m_Enabled;
	
	/// <summary>
	/// Keyed by the request URL without its query string, so different parameters to the same
	/// function share one timestamp; cleared by a forced refresh.
	/// </summary>
	private Dictionary<string, float> m_LastUpdates = new Dictionary<string, float>(); // delays non-critical api calls to once per app session
	/// <summary>
	/// Base address prepended to every request function; empty until OnSetApiHost runs.
	/// </summary>
	private string m_Url;
	//options available
	private Dictionary<int, EndGamesAPIModels.Option> m_Options;
	
	// account info
	private EndGamesAPIModels.UserRecord m_UserInfo = new EndGamesAPIModels.UserRecord();
	
	// user options only available/assigned after fetching user info
	private Dictionary<int, EndGamesAPIModels.UserOption> m_UserOptions;
	
	// news stuff
	private List<EndGamesAPIModels.NewsItem> m_News;		// all the cached news
	
	// leaderboard stuff
	private List<EndGamesAPIModels.LeaderboardItem> m_Leaderboards;
	#endregion

	#region "API address static variables"
	/// <summary>
	/// Static copy of the host so other code can read it through GetApiHost without a reference to
	/// the instance.
	/// </summary>
	public static string sURLAPI;
	
	/// <summary>
	/// Copied from m_IapIdPrefix in Start, so it is null before the first Start runs.
	/// </summary>
	public static string sIAPPrefix;
	
	public static string GetIAPPrefix ()
	{
		return sIAPPrefix;
	}
	#endregion
	
	#region "unity events"
	/// <summary>
	/// The first instance is kept across scene loads; any later copy destroys its whole GameObject
	/// at once, so nothing else on that object survives.
	/// </summary>
	void Awake ()
	{
		if (null == s_Instance)
		{
			MonoBehaviour.DontDestroyOnLoad(gameObject);
			s_Instance = this;
		}
		else
		{
			MonoBehaviour.DestroyImmediate(gameObject);
		}
	}
	
	/// <summary>
	/// In a web player that waits for external settings, the host arrives later through the
	/// EndAPI:SetApiHost message, and nothing loads until then.
	/// </summary>
	void Start()
	{
		sIAPPrefix = m_IapIdPrefix;
		
		if (!(Application.isWebPlayer && m_WaitForExternalSettings))
		{
			string url = m_UseSandbox ? m_DevApiUrl : m_ApiUrl;
			// Sets the host and runs Init, which begins every load.
			OnSetApiHost(ref url);
		}
	}
	
	/// <summary>
	/// On resume, re-fetches the data types that have already loaded once.
	/// </summary>
	void OnApplicationPause (bool paused)
	{
		if (paused == false)
		{
			Refresh();
		}
	}
	
	/// <summary>
	/// The listeners are tied to this GameObject; each handler receives its arguments by ref, and
	/// the getters answer by writing into them.
	/// </summary>
	void OnEnable()
	{
		if (!m_Enabled)
		{
			Messenger<bool>.AddListener(gameObject, "EndAPI:Refresh", OnRefresh);
			Messenger<long>.AddListener(gameObject, "EndAPI:SetAccountID", SetAccountID);
			Messenger<EndGamesAPIModels.UserRecord>.AddListener(gameObject, "EndAPI:GetUserInfo", OnGetUserInfo);
			Messenger<int, EndGamesAPIModels.Option>.AddListener(gameObject, "EndAPI:GetOption", OnGetOption);
			Messenger<string, Dictionary<int, EndGamesAPIModels.Option>>.AddListener(gameObject, "EndAPI:GetOptionsByType", OnGetOptionsByType);
			Messenger<Dictionary<int, EndGamesAPIModels.Option>>.AddListener(gameObject, "EndAPI:GetAllOptions", OnGetAllOptions);
			Messenger<int, float, string, string>.AddListener(gameObject, "EndAPI:ReportScore", OnReportScore);
			Messenger<int, int, float>.AddListener(gameObject, "EndAPI:SetOption", OnSetOption);
			Messenger<int, bool>.AddListener(gameObject, "EndAPI:HasOption", OnHasOption);
			Messenger<Dictionary<int, EndGamesAPIModels.UserOption>>.AddListener(gameObject, "EndAPI:GetUserOptions", OnGetUserOptions);
			Messenger.AddListener(gameObject, "EndAPI:SaveUserOptions", SaveUserOptions);
			Messenger<int, EndGamesAPIModels.NewsItem>.AddListener(gameObject, "EndAPI:GetCurrentNews", OnGetCurrentNews);
			Messenger<int, EndGamesAPIModels.NewsItem>.AddListener(gameObject, "EndAPI:GetNextNews", OnGetNextNews);
			Messenger<int, EndGamesAPIModels.NewsItem>.AddListener(gameObject, "EndAPI:GetPreviousNews", OnGetPreviousNews);
			Messenger<List<EndGamesAPIModels.NewsItem>>.AddListener(gameObject, "EndAPI:GetAllNews", OnGetAllNews);
			Messenger<int, string[], List<EndGamesAPIModels.LeaderboardItem>>.AddListener(gameObject, "EndAPI:GetAllLeaderboards", OnGetAllLeaderboards);
			Messenger<string>.AddListener(gameObject, "EndAPI:SetApiHost", OnSetApiHost);
			m_Enabled = true;
		}
		// Runs on every enable, but on the first enable nothing has loaded yet, so OnRefresh does
		// nothing.
		Refresh();
	}
	
	void OnDisable()
	{
		if (m_Enabled)
		{
			Messenger<bool>.RemoveListener(gameObject, "EndAPI:Refresh", OnRefresh);
			Messenger<long>.RemoveListener(gameObject, "EndAPI:SetAccountID", SetAccountID);
			Messenger<EndGamesAPIModels.UserRecord>.RemoveListener(gameObject, "EndAPI:GetUserInfo", OnGetUserInfo);
			Messenger<int, EndGamesAPIModels.Option>.RemoveListener(gameObject, "EndAPI:GetOption", OnGetOption);
			Messenger<string, Dictionary<int, EndGamesAPIModels.Option>>.RemoveListener(gameObject, "EndAPI:GetOptionsByType", OnGetOptionsByType);
			Messenger<Dictionary<int, EndGamesAPIModels.Option>>.RemoveListener(gameObject, "EndAPI:GetAllOptions", OnGetAllOptions);
			Messenger<int, float, string, string>.RemoveListener(gameObject, "EndAPI:ReportScore", OnReportScore);
			Messenger<int, int, float>.RemoveListener(gameObject, "EndAPI:SetOption", OnSetOption);
			Messenger<int, bool>.RemoveListener(gameObject, "EndAPI:HasOption", OnHasOption);
			Messenger<Dictionary<int, EndGamesAPIModels.UserOption>>.RemoveListener(gameObject, "EndAPI:GetUserOptions", OnGetUserOptions);
			Messenger.RemoveListener(gameObject, "EndAPI:SaveUserOptions", SaveUserOptions);
			Messenger<int, EndGamesAPIModels.NewsItem>.RemoveListener(gameObject, "EndAPI:GetCurrentNews", OnGetCurrentNews);
			Messenger<int, EndGamesAPIModels.NewsItem>.RemoveListener(gameObject, "EndAPI:GetNextNews", OnGetNextNews);
			Messenger<int, EndGamesAPIModels.NewsItem>.RemoveListener(gameObject, "EndAPI:GetPreviousNews", OnGetPreviousNews);
			Messenger<List<EndGamesAPIModels.NewsItem>>.RemoveListener(gameObject, "EndAPI:GetAllNews", OnGetAllNews);
			Messenger<int, string[], List<EndGamesAPIModels.LeaderboardItem>>.RemoveListener(gameObject, "EndAPI:GetAllLeaderboards", OnGetAllLeaderboards);
			Messenger<string>.RemoveListener(gameObject, "EndAPI:SetApiHost", OnSetApiHost);
			m_Enabled = false;
		}
	}
	
	/// <summary>
	/// Called on each host change. Because of CancelInvoke, calling it again does not stack a
	/// second auto-save timer.
	/// </summary>
	private void Init()
	{
		Preload();
		
		// use test end account if in test mode
		if (PlatformExtraInfo.IsTestMode())
		{
			long id = m_TestEndAccountID;
			// Starts an account load that also pulls the user's options.
			SetAccountID(ref id);
		}
		
		// start auto saving user options
		if (m_SaveUserOptionsRemotely || m_SaveUserOptionsLocally)
		{
			CancelInvoke("SaveUserOptions");
			InvokeRepeating("SaveUserOptions", m_SaveUserOptionsInterval, m_SaveUserOptionsInterval);
		}
	}
	
	// allows for the cache to be cleared and forces a reload
	private void Refresh(bool forceWebLoad)
	{
		OnRefresh(ref forceWebLoad);
	}
	
	private void Refresh()
	{
		Refresh(false);
	}
	
	/// <summary>
	/// Reloads only types already present in m_HasLoaded, so a refresh never starts a first load;
	/// forceWebLoad empties m_LastUpdates so cached GETs go to the web again.
	/// </summary>
	private void OnRefresh(ref bool forceWebLoad)
	{
		// clear the expire timers on existing items
		if (forceWebLoad)	m_LastUpdates.Clear();
		
		if (m_OptionsLoading != LoadStyle.NONE && m_HasLoaded.ContainsKey(LoadType.OPTIONS))
		{
			LoadOptions();
		}
		
		
		if (m_NewsLoading != LoadStyle.NONE && m_HasLoaded.ContainsKey(LoadType.NEWS))
		{
			LoadNews();
		}
	}
	
	/// <summary>
	/// With any PRELOAD type, the listed types must all finish before PreloadComplete fires.
	/// Otherwise PreloadComplete fires at once and the LAZYLOAD types load afterwards. User options
	/// load in both branches.
	/// </summary>
	private void Preload()
	{
		if (m_OptionsLoading == LoadStyle.PRELOAD || m_NewsLoading == LoadStyle.PRELOAD)
		{
			// first load any preloaded data
			if (m_OptionsLoading == LoadStyle.PRELOAD && !m_Preloading.Contains(LoadType.OPTIONS)) 	m_Preloading.Add(LoadType.OPTIONS);
			if (m_NewsLoading == LoadStyle.PRELOAD && !m_Preloading.Contains(LoadType.NEWS)) 	m_Preloading.Add(LoadType.NEWS);
			// User options join the preload set only when local saving is on; otherwise their
			// completion does not gate PreloadComplete.
			if (m_SaveUserOptionsLocally && !m_Preloading.Contains(LoadType.USER_OPTIONS)) 				m_Preloading.Add(LoadType.USER_OPTIONS);
			
			if (m_OptionsLoading != LoadStyle.NONE) LoadOptions();
			if (m_NewsLoading != LoadStyle.NONE) LoadNews();
			LoadUserOptions();
		}
		else
		{
			Messenger.BroadcastToAllListeners("EndAPI:PreloadComplete");
			
			// now load the lazyload items
			if (m_OptionsLoading == LoadStyle.LAZYLOAD) LoadOptions();
			if (m_NewsLoading == LoadStyle.LAZYLOAD) LoadNews();
			LoadUserOptions();
		}
	}
	
	/// <summary>
	/// Called after a load whether it succeeded or failed, so the completion event and the
	/// timestamp are set even when an error event was broadcast earlier.
	/// </summary>
	private void LoadFinished(LoadType type)
	{
		m_IsLoading.Remove(type);
		
		if (!m_HasLoaded.ContainsKey(type))
		{
			m_HasLoaded.Add(type, Time.realtimeSinceStartup);
		}
		else
		{
			m_HasLoaded[type] = Time.realtimeSinceStartup;
		}
		
		// let listeners know
		if (type == LoadType.NEWS) 					Messenger.BroadcastToAllListeners("EndAPI:LoadNewsComplete");
		else if (type == LoadType.OPTIONS) 			Messenger.BroadcastToAllListeners("EndAPI:LoadOptionsComplete");
		else if (type == LoadType.USER_INFO) 		Messenger.BroadcastToAllListeners("EndAPI:LoadUserInfoComplete");
		else if (type == LoadType.USER_OPTIONS)		Messenger.BroadcastToAllListeners("EndAPI:LoadUserOptionsComplete");
		else if (type == LoadType.LEADERBOARD)		Messenger.BroadcastToAllListeners("EndAPI:LoadLeaderboardComplete");
		
		// lastly alert any preload watchers
		if (m_Preloading.Count > 0) {
			Debug.Log ("API: PreloadComplete");
			m_Preloading.Remove(type);
			if (m_Preloading.Count == 0) Messenger.BroadcastToAllListeners("EndAPI:PreloadComplete");
		}
	}
	#endregion

	#region "api root stuff"
	
	/// <summary>
	/// Takes the host by ref to match the Messenger&lt;string&gt; signature; it replaces the base
	/// URL for all later requests and re-runs Init.
	/// </summary>
	void OnSetApiHost (ref string host) 
	{
		m_Url = host;
		sURLAPI = host;
		Init();
	}
	
	public static string GetApiHost() 
	{
		return sURLAPI;
	}
	
	private void RegisterAccount(string identifier)
	{
		
	}
	#endregion

	#region "account crud"
	/// <summary>
	/// Fire-and-forget wrapper; any result or error arrives through Messenger events.
	/// </summary>
	private void LoadAccount(bool getOptions)
	{
		StartCoroutine(LoadAccountAsync(getOptions));
	}
	private void LoadAccount()
	{
		LoadAccount(false);
	}
	
	/// <summary>
	/// Exits without LoadFinished when no account ID is set, so no LoadUserInfoComplete is sent in
	/// that case.
	/// </summary>
	private IEnumerator LoadAccountAsync(bool getOptions)
	{
		// check empty
		if (m_UserInfo.EndAccountID <=0)
		{
			yield break;
		}
		
		// skip if we are already loading
		if (!m_IsLoading.Contains(LoadType.USER_INFO))
		{
			m_IsLoading.Add(LoadType.USER_INFO);
			
			// init params
			Hashtable parameters = new Hashtable();
			parameters.Add("ID", m_UserInfo.EndAccountID.ToString());
			// The bool becomes "True" or "False" in the query string through ToString in
			// AssembleQueryString.
			parameters.Add("GetOptions", getOptions);
			
			// init the request
			EndGamesAPIModels.EndApiRequest apiReq = new EndGamesAPIModels.EndApiRequest("account", parameters);
			yield return StartCoroutine(ApiGet(apiReq));
			
			try {
				// When the fetch failed, ApiGet has already placed an error JSON here, so
				// response.success is false and the catch reports it.
				EndGamesAPIModels.UserInfoResponse response = apiReq.Deserialize<EndGamesAPIModels.UserInfoResponse>();
				if (!response.success) {
					throw new Exception(response.error_description);
				}
				if (response.UserInfo == null) {
					throw new Exception("No User Info returned");
				}
				
				// Replaces the whole record, including the EndAccountID that SetAccountID wrote.
				m_UserInfo = response.UserInfo;
				
				if (getOptions)
				{
					SetUserOptions(response.UserOptions);
					
					// first time so add it with current time
					if (!m_HasLoaded.ContainsKey(LoadType.USER_OPTIONS)) 
					{
						// Marks user options as loaded without calling LoadFinished, so no
						// LoadUserOptionsComplete is broadcast on this path.
						m_HasLoaded.Add(LoadType.USER_OPTIONS, Time.realtimeSinceStartup);
					}
				}
				Debug.Log ("EndAPI: User Info Load");
			}
			catch (Exception e)
			{
				string err = e.Message;
				Debug.LogWarning("EndAPI:LoadUserInfoError: " + err);
				Messenger<string>.Broadcast(gameObject, "EndAPI:LoadUserInfoError", ref err);
			}
			LoadFinished (LoadType.USER_INFO);
		}
	}
	
	private IEnumerator LoadAccountAsync()
	{
		return LoadAccountAsync(false);
	}
	
	/// <summary>
	/// Every call reloads the account with options, even when the ID is unchanged.
	/// </summary>
	private void SetAccountID (ref long endAccountID)
	{
		m_UserInfo.EndAccountID = endAccountID;
		LoadAccount(true);
	}

	private void OnGetUserInfo(ref EndGamesAPIModels.UserRecord userInfo)
	{
		userInfo = m_UserInfo;
	}
	#endregion

	#region "user options crud"
	
	// allow for an external user to load their options
	public void LoadUserOptions()
	{
		StartCoroutine(LoadUserOptionsAsync());
	}

	/// <summary>
	/// Local data is applied first and the remote result is merged over it, so server values win
	/// where both have an entry.
	/// </summary>
	private IEnumerator LoadUserOptionsAsync()
	{
		if (!m_IsLoading.Contains(LoadType.USER_OPTIONS))
		{
			m_IsLoading.Add(LoadType.USER_OPTIONS);
			
			// try to load user options locally on device
			LoadUserOptionsLocally();
			
			// now load online
			yield return StartCoroutine(LoadUserOptionsRemotely());
		
			LoadFinished(LoadType.USER_OPTIONS);
		}
		
		// Also reached when a load was already running, giving the coroutine one frame before it
		// ends.
		yield return null;
	}
	
	/// <summary>
	/// Errors from reading or parsing the stored list are reported as LoadUserOptionsError and
	/// leave m_UserOptions as it was.
	/// </summary>
	private void LoadUserOptionsLocally()
	{
		try {
			if (!m_SaveUserOptionsLocally) return;
        	if (!PlayerPrefs.HasKey("EndAPI:UserOptions")) return;
			
			List<EndGamesAPIModels.UserOption> localUserOptions = Utilities.DeserializeList<EndGamesAPIModels.UserOption>(Utilities.Load<string>("EndAPI:UserOptions"));
			Debug.Log ("===== loaded options: "+localUserOptions.Count);
			SetUserOptions(localUserOptions);
		}
		catch (Exception e)
		{
			string err = e.Message;
			UnityEngine.Debug.LogWarning("EndAPI:LoadUserOptionsError: " + err);
			Messenger<string>.Broadcast(gameObject, "EndAPI:LoadUserOptionsError", ref err);
		}
	}
	
	private IEnumerator LoadUserOptionsRemotely()
	{
		// Requires remote saving to be enabled and a positive account ID.
		if (!m_SaveUserOptionsRemotely || m_UserInfo.EndAccountID <= 0) yield break;
		
		// build request
		Hashtable parameters = new Hashtable();
		parameters.Add("ID", m_UserInfo.EndAccountID.ToString());
		EndGamesAPIModels.EndApiRequest apiReq = new EndGamesAPIModels.EndApiRequest("account/options", parameters);
		yield return StartCoroutine(ApiGet(apiReq));
				
		try {
			// process request and check for errors
			EndGamesAPIModels.UserOptionList response = apiReq.Deserialize<EndGamesAPIModels.UserOptionList>();
			if (!response.success) {
				throw new Exception(response.error_description);
			}
			// An empty list is treated as an error, so an account with no saved options always
			// raises LoadUserOptionsError.
			if (response.UserOptions == null || response.UserOptions.Count == 0) {
				throw new Exception("No User Options returned");
			}
			
			// add to local options
			SetUserOptions(response.UserOptions);
		}
		catch (Exception e)
		{
			string err = e.Message;
			Debug.LogWarning("EndAPI:LoadUserOptionsError: " + err);
			Messenger<string>.Broadcast(gameObject, "EndAPI:LoadUserOptionsError", ref err);
		}
	}

	/// <summary>
	/// Target of the InvokeRepeating timer and of the EndAPI:SaveUserOptions message.
	/// </summary>
	public void SaveUserOptions()
	{
		StartCoroutine(SaveUserOptionsAsync());
	}
	
	/// <summary>
	/// A save already in progress makes this call a no-op; UserOptionsSaved is broadcast after each
	/// save that ran, even if both the local and remote steps skipped.
	/// </summary>
	private IEnumerator SaveUserOptionsAsync()
	{
		Debug.Log ("EndAPI: Saving User Options");
		if (!m_IsLoading.Contains(LoadType.SAVE_USER_OPTIONS))
		{
			m_IsLoading.Add(LoadType.SAVE_USER_OPTIONS);
			
			// save locally
			SaveUserOptionsLocally();
			
			// save remotely
			yield return StartCoroutine(SaveUserOptionsRemotely());
			
			m_IsLoading.Remove(LoadType.SAVE_USER_OPTIONS);
			Messenger.Broadcast(gameObject, "EndAPI:UserOptionsSaved");
		}
	}
	
	/// <summary>
	/// Writes every top-level user option, dirty or not, and skips the write when there are none,
	/// leaving any earlier stored list in place.
	/// </summary>
	private void SaveUserOptionsLocally()
	{
		try {
			
			// check quick stuff
			if (!m_SaveUserOptionsLocally) return;
			if (m_UserOptions != null && m_UserOptions.Count > 0)
			{
				Utilities.Save("EndAPI:UserOptions", Utilities.SerializeList(new List<EndGamesAPIModels.UserOption>(m_UserOptions.Values)));
			}
		}
		catch (Exception e)
		{
			string err = e.Message;
			UnityEngine.Debug.LogWarning("EndAPI:SaveUserOptionsError: " + err);
			Messenger<string>.Broadcast(gameObject, "EndAPI:SaveUserOptionsError", ref err);
		}
	}
	
	private IEnumerator SaveUserOptionsRemotely()
	{
		// Sends only options flagged Dirty, and nothing when none are.
		if (!m_SaveUserOptionsRemotely || m_UserInfo.EndAccountID <= 0) yield break;
		
		List<EndGamesAPIModels.UserOption> dirtyOptions = null;
		if (!GetDirtyUserOptions(ref dirtyOptions)) yield break;
		
		// build request
		Hashtable parameters = new Hashtable();
		parameters.Add("ID", m_UserInfo.EndAccountID.ToString());
		
		// build request body
		Hashtable postData = new Hashtable();
		// The dirty list goes as one JSON string in a single form field, while the account ID
		// travels in the signed query string.
		postData.Add("UserOptions", JsonFx.Json.JsonWriter.Serialize(dirtyOptions));
		
		//create request from end point
		EndGamesAPIModels.EndApiRequest apiReq = new EndGamesAPIModels.EndApiRequest("account/saveoptions", parameters, postData);
		yield return StartCoroutine(ApiPost(apiReq));
		
		try {
			// process request and check for errors
			EndGamesAPIModels.UserOptionList response = apiReq.Deserialize<EndGamesAPIModels.UserOptionList>();
			if (!response.success) {
				throw new Exception(response.error_description);
			}
			if (response.UserOptions == null || response.UserOptions.Count == 0) {
				throw new Exception("No User Options returned");
			}
			
			// add options to the local pool
			SetUserOptions(response.UserOptions);
		}
		catch (Exception e)
		{
			string err = e.Message;
			Debug.LogWarning("EndAPI:SaveUserOptionsError: " + err);
			Messenger<string>.Broadcast(gameObject, "EndAPI:SaveUserOptionsError", ref err);
		}
	}
	
	/// <summary>
	/// Merges incoming user options into the tree in m_UserOptions: options with a parent go into
	/// that parent's Children, and a placeholder parent is created if it is missing. An existing
	/// entry is replaced, but its Children are kept when the new one has none.
	/// </summary>
	private void SetUserOptions(List<EndGamesAPIModels.UserOption> userOptions)
	{
		if (userOptions == null) return;
		if (m_UserOptions == null) m_UserOptions = new Dictionary<int, EndGamesAPIModels.UserOption>();
		
		foreach (EndGamesAPIModels.UserOption userOpt in userOptions)
		{
			Dictionary<int, EndGamesAPIModels.UserOption> checkList = null;
			if (userOpt.ParentOptionID > 0)
			{
				checkList = GetUserOptionChildren(userOpt.ParentOptionID, ref m_UserOptions);
			}
			else
			{
				checkList = m_UserOptions;
			}
			
			// merge with existing user options
			if (checkList.ContainsKey(userOpt.OptionID))
			{
				if (userOpt.Children == null) userOpt.Children = checkList[userOpt.OptionID].Children;
				checkList[userOpt.OptionID] = userOpt;
			}
			else
			{
				checkList.Add(userOpt.OptionID, userOpt);
			}
			
			// merge with options
			
			if (m_Options != null && m_Options.ContainsKey(userOpt.OptionID))
		    {
			    EndGamesAPIModels.Option opt = m_Options[userOpt.OptionID];
			    // Keeps the option definition pointing at the newest user record, which
			    // OnHasOption reads.
			    opt.UserValues = userOpt;
			}
			
			// now merge parends and children (DO LAST)
			if (userOpt.ParentOptionID > 0 && m_UserOptions.ContainsKey(userOpt.ParentOptionID))
			{
				// merge parent
				userOpt.Parent = m_UserOptions[userOpt.ParentOptionID]; 
			}
			// Values from storage or the server count as already saved, so Dirty is cleared.
			userOpt.Dirty = false;
		}
	}
	
	/// <summary>
	/// Returns true only when at least one dirty option was found; the list is created even when
	/// nothing is dirty.
	/// </summary>
	private bool GetDirtyUserOptions(ref List<EndGamesAPIModels.UserOption> options)
	{
		if (m_UserOptions != null)
		{
			GetDirtyUserOptions(ref options, ref m_UserOptions);
		}
		return (options != null && options.Count > 0);
	}
	
	/// <summary>
	/// Walks the whole tree depth first, appending a parent before its dirty children.
	/// </summary>
	private void GetDirtyUserOptions(ref List<EndGamesAPIModels.UserOption> dirtyList, ref Dictionary<int, EndGamesAPIModels.UserOption> checkList)
	{
		if (checkList == null || checkList.Count < 0) return;
		if (dirtyList == null) dirtyList = new List<EndGamesAPIModels.UserOption>();
		
		foreach (EndGamesAPIModels.UserOption uo in checkList.Values)
		{
			if (uo.Dirty)
			{
				dirtyList.Add(uo);
			}
			if (uo.Children != null) {
				GetDirtyUserOptions(ref dirtyList, ref uo.Children);
			}
		}
	}
	
	private void OnGetUserOptions(ref Dictionary<int, EndGamesAPIModels.UserOption> userOptions)
	{
		userOptions = m_UserOptions;
	}
	
	/// <summary>
	/// An option counts as unlocked when it exists, and when, unless AutoSet, its user record is
	/// Unlocked with Count of at least 1. Each ancestor in the Parent chain must pass the same
	/// test.
	/// </summary>
	private void OnHasOption(ref int optionID, ref bool unlocked)
	{
		unlocked = false;
		if (m_Options == null || !m_Options.ContainsKey(optionID)) return;
		EndGamesAPIModels.Option opt = m_Options[optionID];
		
		if (!opt.AutoSet)
		{
			// Example: a consumable used down to Count 0 reads as locked even though Unlocked
			// stays true.
			if (!opt.UserValues.Unlocked || opt.UserValues.Count < 1) return;
		}
		
		// get gate parents
		if (opt.Parent != null)
		{
			OnHasOption(ref opt.Parent.OptionID, ref unlocked);
			if (!unlocked) return;
		}
		
		unlocked = true;
	}
	
	// helper to return child option container, creating the parent entry if missing
	public static Dictionary<int, EndGamesAPIModels.UserOption> GetUserOptionChildren(int parentOptionID, ref Dictionary<int, EndGamesAPIModels.UserOption> userOptions)
	{
		if (userOptions.ContainsKey(parentOptionID))
		{
			EndGamesAPIModels.UserOption pOption = userOptions[parentOptionID];
			
			// verify children dictionary
			if (pOption.Children == null)
			{
				pOption.Children = new Dictionary<int, EndGamesAPIModels.UserOption>();
			}
			return pOption.Children;
		}
		else
		{
			// does not exist, create and set children
			EndGamesAPIModels.UserOption pOption = new EndGamesAPIModels.UserOption(parentOptionID);
			userOptions.Add (parentOptionID, pOption);
			pOption.Children = new Dictionary<int, EndGamesAPIModels.UserOption>();
			
			return pOption.Children;
		}
	}
	#endregion

	#region "options crud"
	public void LoadOptions()
	{
		StartCoroutine(LoadOptionsAsync());
	}
	
	/// <summary>
	/// Rebuilds m_Options from scratch on every successful load, pairs each option with a user
	/// record and links parents, then triggers the first account load.
	/// </summary>
	private IEnumerator LoadOptionsAsync()
	{
		if (!m_IsLoading.Contains(LoadType.OPTIONS))
		{
			m_IsLoading.Add(LoadType.OPTIONS);
			
			EndGamesAPIModels.EndApiRequest apiReq = new EndGamesAPIModels.EndApiRequest("options", null, null, m_CacheOptions);
			yield return StartCoroutine(ApiGet(apiReq));
			try {
				// ApiGet's fallback error JSON contains this text when both web and cache failed;
				// the configured first-install JSON is then parsed in its place.
				if (apiReq.Response.Contains ("Response empty"))
				{
					Debug.LogWarning("Using initial data due to internet issues");
					apiReq.Response = m_FirstInstallCache;
				}
				
				EndGamesAPIModels.OptionList response = apiReq.Deserialize<EndGamesAPIModels.OptionList>();
				
				if (!response.success) {
					throw new Exception(response.error_description);
				}
				if (response.Options == null || response.Options.Count == 0) {
					throw new Exception("No options returned");
				}
				
				//convert list to dict
				m_Options = new Dictionary<int, EndGamesAPIModels.Option>();
				if (m_UserOptions == null) m_UserOptions = new Dictionary<int, EndGamesAPIModels.UserOption>();
				
				foreach (EndGamesAPIModels.Option op in response.Options)
				{
					// merge user option with (if exists)
					if (m_UserOptions != null && m_UserOptions.ContainsKey(op.OptionID))
					{
						// Reuses the existing record so progress already loaded survives an
						// options reload.
						op.UserValues = m_UserOptions[op.OptionID];
					}
					else
					{
						op.UserValues = new EndGamesAPIModels.UserOption(op.OptionID);
						// Ensures every defined option has a top-level user record, so OnHasOption
						// can read UserValues without a null check.
						m_UserOptions.Add(op.OptionID, op.UserValues);
					}
					
					// add to options
					m_Options.Add(op.OptionID, op);
					
					// generate parents and children
					if (op.ParentOptionID > 0 && m_Options.ContainsKey(op.ParentOptionID))
					{
						op.Parent = m_Options[op.ParentOptionID];
						if (m_Options[op.ParentOptionID].Children == null)
							m_Options[op.ParentOptionID].Children = new Dictionary<int, EndGamesAPIModels.Option>();
						m_Options[op.ParentOptionID].Children.Add(op.OptionID, op);
					}
				}
				
				// now fetch userinfo
				if (m_UserInfo.EndAccountID > 0 && !m_HasLoaded.ContainsKey(LoadType.USER_INFO)) 
				{
					// Runs only before the first account load; later options reloads leave the
					// account alone.
					LoadAccount(true);
				}
			}
			catch (Exception e)
			{
				string err = e.Message;
				Debug.LogWarning("EndAPI:LoadOptionsError: " + err);
				Messenger<string>.Broadcast(gameObject, "EndAPI:LoadOptionsError", ref err);
			}
			// Runs after failures too, so a failed load still counts as loaded for OnRefresh.
			LoadFinished(LoadType.OPTIONS);
		}
	}
	
	/// <summary>
	/// Leaves option untouched when options have not loaded; otherwise TryGetValue writes null for
	/// an unknown ID.
	/// </summary>
	private void OnGetOption(ref int optionID, ref EndGamesAPIModels.Option option)
	{
		if (m_Options != null)
		{
			m_Options.TryGetValue(optionID, out option);
		}
	}
	
	/// <summary>
	/// Adds matches to the caller's dictionary, creating it if null; the match on type ignores
	/// case, and a key already in the caller's dictionary makes Add throw.
	/// </summary>
	private void OnGetOptionsByType(ref string type, ref Dictionary<int, EndGamesAPIModels.Option> options)
	{
		if (m_Options != null)
		{
			if (options == null)
			{
				options = new Dictionary<int, EndGamesAPIModels.Option>();
			}
			
			foreach (EndGamesAPIModels.Option o in m_Options.Values)
			{
				if (o.Type.Equals(type, StringComparison.InvariantCultureIgnoreCase))
				{
					options.Add(o.OptionID, o);
				}
			}
		}
	}
	
	private void OnGetAllOptions(ref Dictionary<int, EndGamesAPIModels.Option> options)
	{
		options = m_Options;
	}
	
	/// <summary>
	/// Records progress toward an option. Special progress markers either use up one consumable or
	/// mark a purchase; other values are capped at AchievementAmount. The record is flagged Dirty
	/// so the next remote save sends it.
	/// </summary>
	private void OnSetOption(ref int optionID, ref int parentOptionID, ref float progress)
	{
		// find base option
		EndGamesAPIModels.Option opt = null;
		if (m_Options != null) m_Options.TryGetValue(optionID, out opt);
		if (opt == null)	return;		// failure to find option
		
		Dictionary<int, EndGamesAPIModels.UserOption> checkList = null;
		// Child records live inside the parent's Children, created on demand, matching the layout
		// SetUserOptions builds.
		if (parentOptionID > 0)
		{
			checkList = GetUserOptionChildren(parentOptionID, ref m_UserOptions);
		}
		else
		{
			checkList = m_UserOptions;
		}
		
		EndGamesAPIModels.UserOption userOpt = null;
		checkList.TryGetValue(optionID, out userOpt);
		
		// handle consumables
		if (progress == EndGamesAPIModels.UserOption.s_ProgressUsed)
		{
			if (userOpt != null) 
			{
				// Example: Count 2 becomes 1; Count 0 stays 0. A missing record is not created.
				userOpt.Count = Math.Max (userOpt.Count - 1, 0);
				userOpt.Dirty = true;
			}
			return;
		}
		
		// handle purchases / set completed
		if (progress == EndGamesAPIModels.UserOption.s_ProgressPurchased)
		{
			progress = EndGamesAPIModels.UserOption.s_ProgressCompleted;
		}
		else if (progress >= opt.AchievementAmount)
		{
			progress = EndGamesAPIModels.UserOption.s_ProgressCompleted;
		}
		
		// add user option if not existing
		if (userOpt == null)
		{
			userOpt = new EndGamesAPIModels.UserOption(optionID);
			checkList.Add(optionID, userOpt);
		}
		
		// set stuff
		userOpt.Progress = Math.Min(progress, opt.AchievementAmount);
		// Unlocked only if the capped progress still equals the completed marker.
		userOpt.Unlocked = (userOpt.Progress == EndGamesAPIModels.UserOption.s_ProgressCompleted);
		userOpt.ParentOptionID = parentOptionID;
		
		// if completed give user count inc (this is how completed items can be repeated. ie complete level 1 and "repeat" it, level progress would not change)
		if (userOpt.Unlocked) {
			// Example: a non-repeatable option with Count 1 stays at 1 when completed again, while
			// a repeatable one goes to 2.
			if (opt.IsRepeatable || userOpt.Count == 0) userOpt.Count += 1;
		}
		
		userOpt.Dirty = true;
	}
	#endregion

	#region "news crud"
	public void LoadNews()
	{
        StartCoroutine(LoadNewsAsync());
	}
	
	/// <summary>
	/// On failure the earlier m_News list is kept, so readers keep the last good news.
	/// </summary>
	private IEnumerator LoadNewsAsync()
	{
		if (!m_IsLoading.Contains(LoadType.NEWS))
		{
			m_IsLoading.Add(LoadType.NEWS);
			
			// attempt to get news from API
			EndGamesAPIModels.EndApiRequest apiReq = new EndGamesAPIModels.EndApiRequest("news", null, null, m_CacheNews);
			yield return StartCoroutine(ApiGet(apiReq));
			
			try {
				EndGamesAPIModels.NewsList response = apiReq.Deserialize<EndGamesAPIModels.NewsList>();
				if (!response.success) {
					throw new Exception(response.error_description);
				}
				if (response.NewsItems == null || response.NewsItems.Count == 0) {
					throw new Exception("No News Items returned");
				}
				m_News = response.NewsItems;
			}
			catch (Exception e)
			{
				string err = e.Message;
				Debug.LogWarning("EndAPI:LoadNewsError: " + err);
				Messenger<string>.Broadcast(gameObject, "EndAPI:LoadNewsError", ref err);
			}
			
			LoadFinished(LoadType.NEWS);
		}
	}
	
	/// <summary>
	/// Clamps and writes the index back, so the caller learns which item it got. Example: index 7
	/// with 3 items becomes 2.
	/// </summary>
	private void OnGetCurrentNews(ref int index, ref EndGamesAPIModels.NewsItem news)
	{
		if (m_News != null && m_News.Count > 0)
		{
			index = Mathf.Clamp (index, 0, m_News.Count-1);
			news = m_News[index];
		}
	}
	
	/// <summary>
	/// Wraps around: with 3 items, index 2 moves to 0.
	/// </summary>
	private void OnGetNextNews(ref int index, ref EndGamesAPIModels.NewsItem news)
	{
		if (m_News != null && m_News.Count > 0)
		{
			index = index+1;
			if (index >= m_News.Count)
			{
				index = 0;
			}
			
			OnGetCurrentNews(ref index,ref news);
		}
	}
	
	/// <summary>
	/// Wraps around: with 3 items, index 0 moves to 2.
	/// </summary>
	private void OnGetPreviousNews(ref int index, ref EndGamesAPIModels.NewsItem news)
	{
		if (m_News != null && m_News.Count > 0)
		{
			index = index-1;
			if (index < 0)
			{
				index = m_News.Count-1;
			}
			
			OnGetCurrentNews(ref index,ref news);
		}
	}
	
	private void OnGetAllNews(ref List<EndGamesAPIModels.NewsItem> news)
	{
		news = m_News;
	}
	#endregion
	
	#region "report scores"
	/// <summary>
	/// Copies the ref arguments into a coroutine; the reply is never read and no completion event
	/// is sent.
	/// </summary>
	void OnReportScore (ref int id, ref float score, ref string data, ref string facebookToken)
	{
		StartCoroutine(ReportScore(id, score, data, facebookToken));
	}
	
	IEnumerator ReportScore(int id, float score, string data, string facebookToken)
	{
		Hashtable parameters = new Hashtable();
		parameters.Add("lID", id);
		parameters.Add("score", score);
		parameters.Add("fbTok", facebookToken);
		parameters.Add("data", data);
		// Caching is off, so a score report is never answered from stored data.
		EndGamesAPIModels.EndApiRequest apiReq = new EndGamesAPIModels.EndApiRequest("Leaderboard/ReportScoreFB", parameters, null, false);
		yield return StartCoroutine(ApiGet(apiReq));
	}
	#endregion	
	
	#region "leaderboard"
	public void LoadLeaderboard(int id, string[] users)
	{
		StartCoroutine(LoadLeaderboardAsync(id, users));
	}
	
	/// <summary>
	/// A second request while one is running is dropped, even for a different leaderboard ID or
	/// user list.
	/// </summary>
	private IEnumerator LoadLeaderboardAsync(int id, string[] users)
	{
		if (!m_IsLoading.Contains(LoadType.LEADERBOARD))
		{
			m_IsLoading.Add(LoadType.LEADERBOARD);
			
			// attempt to get leaderboard scores from API
			Hashtable parameters = new Hashtable();
			parameters.Add("lID", id);
			parameters.Add("users", new List<string>(users));
			EndGamesAPIModels.EndApiRequest apiReq = new EndGamesAPIModels.EndApiRequest("Leaderboard/GetScoresFB", null, parameters, false);
			yield return StartCoroutine(ApiGet(apiReq));
			
			try {

				// We need to ghet rid of double array 
				EndGamesAPIModels.LeaderboardList responseList = new EndGamesAPIModels.LeaderboardList ();
				responseList.LeaderboardItems = new List<EndGamesAPIModels.LeaderboardItem>();
				
				// The response is parsed by hand instead of Deserialize; any missing field or
				// wrong type throws and is reported as LoadLeaderboardError, keeping the old list.
				Hashtable response = (Hashtable)MiniJSON.jsonDecode(apiReq.Response);
				ArrayList items = (ArrayList)response["LeaderboardItems"];
				foreach(Hashtable content in items)
				{
					EndGamesAPIModels.LeaderboardItem theItem = new EndGamesAPIModels.LeaderboardItem();
					theItem.data = (string)content["data"];
					theItem.date = Convert.ToDateTime((string)content["date"]);
					theItem.fbID = (string)content["fbID"];
					theItem.handle = (string)content["handle"];
					// Numbers arrive boxed as double and must be unboxed as double before
					// narrowing to float.
					theItem.score = (float)(double)content["score"];
					responseList.LeaderboardItems.Add(theItem);
				}
				
				m_Leaderboards = responseList.LeaderboardItems;
			}
			catch (Exception e)
			{
				string err = e.Message;
				Debug.LogWarning("EndAPI:LoadLeaderboardError: " + err);
				Messenger<string>.Broadcast(gameObject, "EndAPI:LoadLeaderboardError", ref err);
			}
			LoadFinished(LoadType.LEADERBOARD);
		}
	}
	
	/// <summary>
	/// Returns the cached list at once and refreshes it in the background when it was never loaded
	/// or is more than 60 seconds old; new data arrives with LoadLeaderboardComplete. With no user
	/// array, no refresh starts.
	/// </summary>
	private void OnGetAllLeaderboards(ref int id, ref string[] users, ref List<EndGamesAPIModels.LeaderboardItem> items)
	{
		items = m_Leaderboards;
		
		float lastTime = 0.0f;
		if (!m_HasLoaded.TryGetValue(LoadType.LEADERBOARD, out lastTime) 
			|| Time.realtimeSinceStartup - lastTime > 60.0f)
		{
			if (users != null) LoadLeaderboard(id, users);
		}
	}
	#endregion
	
	#region "Web requests"
	/// <summary>
	/// Always leaves a non-empty Response: first the web, when reachable and the cache window
	/// allows, then the stored copy, then a synthetic error JSON with code -1000.
	/// </summary>
	IEnumerator ApiGet(EndGamesAPIModels.EndApiRequest request)
	{
		string queryString = "?" + AssembleQueryString(request.Parameters);
		string url = m_Url + request.Function;
		// Cleared so the emptiness checks below see only this call's result.
		request.Response = string.Empty;
		
		//check for internet
		if (PlatformExtraInfo.IsInternetReachable())
		{
			// load from web
			if (!request.UseCache || !m_LastUpdates.ContainsKey(url) || Time.realtimeSinceStartup - m_LastUpdates[url] > m_CacheMaxSeconds)
			{
				yield return StartCoroutine(DoWebRequest(url + AddAuthParam(queryString), request));
				if (!String.IsNullOrEmpty(request.Response))
				{
					// sucessful response, cache and store update time
					if (!m_LastUpdates.ContainsKey(url)) {
						// Stamped only after a non-empty response, so failed requests are retried
						// on the next call.
						m_LastUpdates.Add(url, Time.realtimeSinceStartup);
					} else {
						m_LastUpdates[url] = Time.realtimeSinceStartup;
					}
					
					if (request.UseCache)
					{
						// The storage key includes the query string but not the auth part, which
						// matches the key DoCacheRequest reads.
						Utilities.Save("EndAPI:" + url + queryString, request.Response);
					}
				}
			}
		}
		
		if (String.IsNullOrEmpty(request.Response))
		{
			// load from cache
			request.Response = DoCacheRequest (url + queryString);
		}
		
		// Give an empty response to web and local cache failure 
		if (String.IsNullOrEmpty(request.Response))
		{
			request.Response = new EndGamesAPIModels.EndApiResponse(-1000, "Response empty").ToJsonString();
		}
	}
	
	/// <summary>
	/// Never reads or writes the cache, and with no network it returns an error JSON without
	/// trying.
	/// </summary>
	IEnumerator ApiPost(EndGamesAPIModels.EndApiRequest request)
	{
		// load from web
		if (PlatformExtraInfo.IsInternetReachable()) 
		{
			string queryString = "?" + AssembleQueryString(request.Parameters);
			string url = m_Url + request.Function;
			
			yield return StartCoroutine(DoWebRequest(url + AddAuthParam(queryString), request));
		}
		else
		{
			// no internets dude, just fail everything
			request.Response = new EndGamesAPIModels.EndApiResponse(-1000, "No internets").ToJsonString();
		}
		
		if (String.IsNullOrEmpty(request.Response))
		{
			request.Response = new EndGamesAPIModels.EndApiResponse(-1000, "Response empty").ToJsonString();
		}
	}
	
	
	// doesn't use coroutines, simply load from disk
	private string DoCacheRequest (string url)
	{
		Debug.Log ("EndApiCacheRequest: " + url.Split('?')[0]);
		if (PlayerPrefs.HasKey("EndAPI:" + url))
		{
			return Utilities.Load<string>("EndAPI:" + url);
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// Up to m_WebTries attempts, each polled every half second until done or until
	/// m_WebTimeoutSeconds passes; a timed-out or erroring attempt is replaced by a fresh request.
	/// Whatever text the last attempt holds becomes the response.
	/// </summary>
	private IEnumerator DoWebRequest (string url, EndGamesAPIModels.EndApiRequest request)
	{
		Debug.Log ("EndApiWebRequest: " + url.Split('?')[0]);
		WWW www;
		// The form is built once and reused for retries; it is null for GETs.
		WWWForm form = GetPostForm(request.PostData);
		if (request.PostData != null)
		{
			www = new WWW(url, form.data, form.headers);
		}
		else
		{
			www = new WWW (url);
		}
		
		int tries = 0;
		while (tries < m_WebTries) {
			float start = Time.realtimeSinceStartup;
			bool fail = false;
			
			while (!www.isDone) {
				fail = Time.realtimeSinceStartup - start > m_WebTimeoutSeconds;
				if (!fail) {
					//still in timeout
					yield return new WaitForSeconds(0.5f);
				} else {
					//fail, try again
					break;
				}
			}
			
			// Success needs both completion within the timeout and no error.
			if (www.error == null && fail == false) {
				break;
			}
			
			tries++;
			if (tries < m_WebTries) {
				www = (request.PostData != null) ? new WWW(url, form.data, form.headers) : new WWW (url);
			}
		}
		
		if (www.error != null)
		{
			Debug.LogError (www.error);
		}
		
		try {
			// Read even after an error, so an error body from the server reaches the caller's
			// Deserialize.
			request.Response = www.text;
		} catch (Exception e) 
		{
			Debug.LogError ("Failure DoWebRequest:" + e.Message);
		}
	}
	
	// adds the auth key to query string
	private string AddAuthParam (string queryString)
	{
		// The signed message is the API key plus the lowercased query string, so the signature
		// does not depend on letter case. The value sent is the key and the signature joined by a
		// colon.
		return queryString + "&auth=" + m_ApiKey + ":" + GetAuthKey(m_ApiKey + queryString.ToLower(), m_SecretKey); 
	}
	
	public static string GetAuthKey (string message, string key)
	{
		// Example: for a 42-character message, "42" is inserted after the fifth character of the
		// hash.
		string hash = Utilities.HMACMD5(key, message);
		return hash.Insert(5, message.Length.ToString());
	}
	
	// helper for building a querystring
	private static string AssembleQueryString (Hashtable paramList)
	{
		// Adds PlatformKey into the caller's hashtable, so a request's Parameters gain it on first
		// use. List values become repeated pairs, e.g. users a and b give "users=a&users=b". The
		// pair order follows the hashtable's enumeration.
		string retString = string.Empty;
		
		if (paramList == null)
		{
			paramList = new Hashtable();
		}
		
		// always add this
		if (!paramList.ContainsKey("PlatformKey")) 
		{
			paramList.Add("PlatformKey", PlatformExtraInfo.GetPlatform().ToString());
		}
		
		foreach (string key in paramList.Keys)
		{
			if (paramList[key] is IList) {
				IList values = (IList) paramList[key];
				string arrString = string.Empty;
				
				foreach (object value in values) {
					if (value == null) {
						continue;
					} else if (arrString.Length == 0) {
						arrString = string.Format("{0}={1}", key, WWW.EscapeURL(value.ToString()));
					} else {
						arrString += string.Format("&{0}={1}", key, WWW.EscapeURL(value.ToString()));
					}
				}
				
				retString += arrString + "&";
			} else {
				retString += string.Format("{0}={1}&", key, WWW.EscapeURL(paramList[key].ToString()));
			}
		}
		// rip off the last ampersand
		if (retString.Length > 0)
		{
			// Removes the trailing separator each pair leaves behind.
			retString = retString.Remove(retString.Length-1, 1);
		}

		return retString;
	}
	
	// helper for building a post form
	private static WWWForm GetPostForm (Hashtable postData)
	{
		// Returns null for GET requests; DoWebRequest uses the form only when PostData is set.
		if (postData == null) return null;
		
		WWWForm retForm = new WWWForm();
		foreach (string key in postData.Keys)
		{
			if (postData[key] is IList) {
				IList values = (IList) postData[key];

				foreach (object value in values) {
					if (value == null) {
						continue;
					} else {
						// Each list element becomes its own field under the same key, and null
						// elements are skipped.
						retForm.AddField(key, value.ToString());
					}
				}
			} else {
				retForm.AddField(key, postData[key].ToString());
			}
		}
		return retForm;
	}
	#endregion
}
