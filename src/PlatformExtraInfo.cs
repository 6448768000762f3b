using UnityEngine;


public class PlatformExtraInfo : MonoBehaviour {

    public string m_BundleID = string.Empty;
    public bool m_TestMode = false;
    public Platform m_TestPlatform = Platform.EDITOR;
    public bool m_SimulateOffline = false;


    static string s_BundleID = string.Empty;
    static bool s_Init = false;
    static Platform s_Platform = Platform.UNKNOWN;
    static Platform s_TestPlatform = Platform.UNKNOWN;

    static bool s_TestMode = false;
    static bool s_SimulateOffline = false;

    // IDs described by the bundle version format
    public static bool IsAmazonStore() { return s_BundleID.EndsWith(".am"); }
    public static bool IsKongregate() { return s_BundleID.EndsWith(".kong"); }
    public static bool IsFacebook() { return s_BundleID.EndsWith(".fb"); }

    public static string GetBundleID() { return s_BundleID;  }

    public static bool IsTestMode() { return s_TestMode; }

    // This is now the public API for global 
    public static Platform GetPlatform()
    {
        if (s_Platform == Platform.UNKNOWN)
        {
            SetPlatform();
        }
        return s_Platform;
    }

    public enum Platform
    {
        AUTO,
        UNKNOWN,
        EDITOR,
        STANDALONE_OSX, //deprecated, use STANDALONE
        DASHBOARD_WIDGET, //deprecated
        STANDALONE_WIN, //deprecated, use STANDALONE
        WEBPLAYER, //deprecated
        KONGREGATE,
        FACEBOOK,
        WII, //deprecated
        IOS,
        ANDROID,
        AMAZON_ANDROID,
        PS3, //deprecated, use STANDALONE
        XBOX360, //deprecated, use STANDALONE
    }

    // register object on initialize
    void Awake()
    {
        if (!s_Init)
        {
            DontDestroyOnLoad(gameObject);
            s_Init = true;

            // copy this object's serialized settings to statics
            s_BundleID = this.m_BundleID;
            s_TestMode = m_TestMode;
            s_TestPlatform = m_TestPlatform;
            s_SimulateOffline = m_SimulateOffline;
            
            SetPlatform();
        }
        else
        {
            // if an instance exists, it is destroyed on load
            DestroyImmediate(gameObject);
        }
    }

    static void SetPlatform()
    {
        // test setting is overriden by an override setting in the scene
        if (s_TestMode && s_TestPlatform != Platform.AUTO)
        {
            s_Platform = s_TestPlatform;
            return;
        }

        if (IsAmazonStore())
        {
            s_Platform = Platform.AMAZON_ANDROID;
        }
        else
        {
            s_Platform = Platform.ANDROID;
        }
    }

    public static bool IsInternetReachable()
    {
        if (s_SimulateOffline == true)
        {
            return false;
        }
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

}
