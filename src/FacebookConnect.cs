/*
 * Drives the Facebook connect flow through panels and messages. A prompt message shows the prompt
 * panel, and its callback variant also stores a script and method name to call on success.
 * Connecting, from the prompt's button or a "FacebookConnect" message, slides in the connecting
 * panel and requests the friend list once it is in. Received friends are stored and Ready is
 * scheduled, which runs the stored callback or returns to the main menu. A login failure cancels
 * that schedule and shows the failure panel, and other objects read the stored friends through
 * "FacebookConnectGetFacebookFriends".
 */
using UnityEngine;
using System.Collections;
using JsonFx.Json;
using EndGamesAPIModels;

public class FacebookConnect : MonoBehaviour
{
	public UIPanelManager 	m_UIPanelManager;
	public UIButton 		m_ConnectButton;
	public UIButton 		m_ConnectCancelButton;
	public UIPanel 			m_MainMenuPanel;
	public UIPanel 			m_PromptPanel;
	public UIPanel 			m_ConnectingPanel;
	public UIPanel 			m_FailurePanel;
	public SpriteText 		m_FailurePanelErrorSpriteText;
	public UIButton 		m_FailurePanelOkayButton;
	
	private UIButton 				m_Button;
	/// <summary>
	/// Set only by the callback variant of the prompt and cleared after Ready invokes it.
	/// </summary>
	private MonoBehaviour 			m_ConnectCallbackScriptWithMethodToInvoke;
	private string 					m_ConnectCallbackMethodToInvoke;
	/// <summary>
	/// The error label's scene text, used as a string.Format pattern for the error message.
	/// </summary>
	private string 					m_FailurePanelErrorSpriteTextOriginalText;
	private SocialNetworkInterface.FacebookFriend[] m_FacebookFriends;

	public void Awake()
	{
		if( null != m_ConnectButton )
		{
			// The buttons call back by method name, so these strings must match the handler
			// methods exactly.
			m_ConnectButton.scriptWithMethodToInvoke = this;
			m_ConnectButton.methodToInvoke = "OnTapConnect";
		}
		
		if( null != m_ConnectCancelButton )
		{
			m_ConnectCancelButton.scriptWithMethodToInvoke = this;
			m_ConnectCancelButton.methodToInvoke = "OnTapConnectCancel";
		}
		
		if( null != m_FailurePanelErrorSpriteText )
		{
			m_FailurePanelErrorSpriteTextOriginalText = m_FailurePanelErrorSpriteText.Text;
		}
		
		if( null != m_FailurePanelOkayButton )
		{
			m_FailurePanelOkayButton.scriptWithMethodToInvoke = this;
			m_FailurePanelOkayButton.methodToInvoke = "OnFailurePanelTapOkay";
		}
	}
	
	public IEnumerator Start()
	{
		yield return null;
	}
	
	public void OnEnable()
	{
		Messenger.AddListener( gameObject, "FacebookPromptConnect", OnFacebookPromptConnect );
		Messenger<MonoBehaviour, string>.AddListener( gameObject, "FacebookPromptConnectWithCallback", OnFacebookPromptConnectWithCallback );
		Messenger.AddListener( gameObject, "FacebookConnect", OnFacebookConnect );
		Messenger.AddListener( gameObject, "FacebookLoggedIn", OnFacebookLoggedIn );
		Messenger<string>.AddListener( gameObject, "FacebookLoginFailed", OnFacebookLoginFailed );
		Messenger<SocialNetworkInterface.FacebookFriend[]>.AddListener( gameObject, "OnFacebookReceivedFriends", OnFacebookReceivedFriends );
		Messenger<SocialNetworkInterface.FacebookFriend[]>.AddListener( gameObject, "FacebookConnectGetFacebookFriends", OnFacebookConnectGetFacebookFriends );
	}
	
	public void OnDisable()
	{
		Messenger.RemoveListener( gameObject, "FacebookPromptConnect", OnFacebookPromptConnect );
		Messenger<MonoBehaviour, string>.RemoveListener( gameObject, "FacebookPromptConnectWithCallback", OnFacebookPromptConnectWithCallback );
		Messenger.RemoveListener( gameObject, "FacebookConnect", OnFacebookConnect );
		Messenger.RemoveListener( gameObject, "FacebookLoggedIn", OnFacebookLoggedIn );
		Messenger<string>.RemoveListener( gameObject, "FacebookLoginFailed", OnFacebookLoginFailed );
		Messenger<SocialNetworkInterface.FacebookFriend[]>.RemoveListener( gameObject, "OnFacebookReceivedFriends", OnFacebookReceivedFriends );
		Messenger<SocialNetworkInterface.FacebookFriend[]>.RemoveListener( gameObject, "FacebookConnectGetFacebookFriends", OnFacebookConnectGetFacebookFriends );
	}
	
	private void OnFacebookPromptConnect()
	{
		BringInPanel( m_PromptPanel );
	}
	
	/// <summary>
	/// Both arguments are by ref to fit the messenger's signature, and only their values are kept.
	/// The prompt is then shown the same way as without a callback.
	/// </summary>
	private void OnFacebookPromptConnectWithCallback( ref MonoBehaviour ConnectCallbackScriptWithMethodToInvoke, ref string ConnectCallbackMethodToInvoke )
	{
		m_ConnectCallbackScriptWithMethodToInvoke = ConnectCallbackScriptWithMethodToInvoke;
		m_ConnectCallbackMethodToInvoke = ConnectCallbackMethodToInvoke;
		
		BringInPanel( m_PromptPanel );
	}
	
	private void OnFacebookConnect()
	{
		Connect();
	}
	
	private void OnFacebookLoggedIn()
	{
		Utilities.Log( gameObject, "Facebook logged in!" );
	}
	
	private void OnFacebookLoginFailed( ref string ErrorMessage )
	{
		Utilities.LogError( gameObject, "Facebook login failed!" );
		if( !string.IsNullOrEmpty( ErrorMessage ) )
		{
			Utilities.LogError( gameObject, "Login error message:  " + ErrorMessage );	
		}
		else
		{
			Utilities.LogError( gameObject, "Unknown error!" );
		}
		// Cancelling a pending Ready stops a failure that arrives after the friend list from also
		// sending the player on to the menu or the callback.
		CancelInvoke( "Ready" );
		// A null or empty message falls back to a generic text, so the label always gets a value.
		if( null != m_FailurePanelErrorSpriteText && !string.IsNullOrEmpty( ErrorMessage ) )
		{
			m_FailurePanelErrorSpriteText.Text = string.Format( m_FailurePanelErrorSpriteTextOriginalText, ErrorMessage );
		}
		else if( null != m_FailurePanelErrorSpriteText )
		{
			m_FailurePanelErrorSpriteText.Text = string.Format( m_FailurePanelErrorSpriteTextOriginalText, "Unable to connect!" );
		}
		BringInPanel( m_FailurePanel );
	}
	
	private void OnFacebookReceivedFriends( ref SocialNetworkInterface.FacebookFriend[] FacebookFriends )
	{
		// The array reference is kept, and Ready runs 0.1 seconds later unless a login failure
		// cancels it.
		Utilities.Log( gameObject, "Facebook friends received!  Count:  " + FacebookFriends.Length );
		m_FacebookFriends = FacebookFriends;
		Invoke( "Ready", 0.1f );
	}
	
	private void OnFacebookConnectGetFacebookFriends( ref SocialNetworkInterface.FacebookFriend[] FacebookFriends )
	{
		// Answers a query by writing the stored friends into the caller's ref argument. The value
		// is null until friends have been received.
		FacebookFriends = m_FacebookFriends;
	}
	
	private void OnTapConnect()
	{
		Connect();
	}
		
	private void OnTapConnectCancel()
	{
		BringInPanel( m_MainMenuPanel );
	}
	
	private void OnFailurePanelTapOkay()
	{
		BringInPanel( m_MainMenuPanel );
	}
	
	private void Connect()
	{
		Utilities.Log( gameObject, "Logging in..." );
		
		// The friend list is requested only after the connecting panel finishes sliding in,
		// through the temporary transition delegate.
		BringInPanel( m_ConnectingPanel, FetchFacebookFriends );
	}

	private void FetchFacebookFriends( UIPanelBase panel, EZTransition transition )
	{
		Utilities.Log( gameObject, "Fetching Facebook friends..." );
		SocialNetworkInterface.Facebook_GetFriends();
	}
	
	private void Ready()
	{
		// The callback needs both a script and a non-empty method name, and it is invoked by name
		// with no delay.
		if( null != m_ConnectCallbackScriptWithMethodToInvoke && null != m_ConnectCallbackMethodToInvoke && string.Empty != m_ConnectCallbackMethodToInvoke )
		{
			m_ConnectCallbackScriptWithMethodToInvoke.Invoke( m_ConnectCallbackMethodToInvoke, 0.0f );
			// Only the script is cleared, which is enough to make later Ready calls take the
			// main-menu branch.
			m_ConnectCallbackScriptWithMethodToInvoke = null;
		}
		else
		{
			BringInPanel( m_MainMenuPanel );
		}
	}
	
	private void BringInPanel( UIPanel Panel )
	{
		if( null != m_UIPanelManager && null != Panel )
		{
			m_UIPanelManager.BringIn( Panel, UIPanelManager.MENU_DIRECTION.Forwards );
		}
	}
	
	/// <summary>
	/// The delegate is added before the transition starts, so it fires when this bring-in
	/// completes.
	/// </summary>
	private void BringInPanel( UIPanel Panel, UIPanelBase.TransitionCompleteDelegate CallWhenIn )
	{
		if( null != Panel )
		{
			Panel.AddTempTransitionDelegate( CallWhenIn );
			BringInPanel( Panel );
		}
	}
}
