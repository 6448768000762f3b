/*
 * Hides, shows, enables or disables the UIButton on this object according to whether the player is
 * logged in to Facebook. It rechecks when enabled and whenever the FacebookLoggedIn message
 * arrives.
 */
using UnityEngine;

[RequireComponent( typeof ( UIButton ) )]
public class ChangeButtonWhenConnectedToFacebook : MonoBehaviour
{
	public enum ChangeBehavior
	{
		Hide,
		Show,
		Enable,
		Disable,
	}

	public ChangeBehavior m_ChangeBehavior = ChangeBehavior.Hide;
	private UIButton      m_Button         = null;

	public void Awake()
	{
		m_Button = GetComponent<UIButton>();
	}

	public void OnEnable()
	{
		Messenger.AddListener( gameObject, "FacebookLoggedIn", OnFacebookLoggedIn );
		// Checking on enable picks up a login that happened while the component was disabled and
		// not listening.
		UpdateButton();
	}

	public void OnDisable()
	{
		Messenger.RemoveListener( gameObject, "FacebookLoggedIn", OnFacebookLoggedIn );
	}

	private void OnFacebookLoggedIn()
	{
		UpdateButton();
	}

	private void UpdateButton()
	{
		if( null != m_Button )
		{
			switch( m_ChangeBehavior )
			{
				case ( ChangeBehavior.Hide ):
				{
					HideButton( SocialNetworkInterface.IsLoggedInToFacebook );
					break;
				}
				
				case ( ChangeBehavior.Show ):
				{
					// Show hides the button while logged out, so it appears only after login.
					// Disable likewise keeps the button usable only while logged out.
					HideButton( !SocialNetworkInterface.IsLoggedInToFacebook );
					break;
				}
				
				case ( ChangeBehavior.Enable ):
				{
					EnableButton( SocialNetworkInterface.IsLoggedInToFacebook );
					break;
				}

				case ( ChangeBehavior.Disable ):
				{
					EnableButton( !SocialNetworkInterface.IsLoggedInToFacebook );
					break;
				}
			}
		}
	}

	private void HideButton( bool DoHide )
	{
		m_Button.Hide( DoHide );
	}

	private void EnableButton( bool DoEnable )
	{
		m_Button.controlIsEnabled = DoEnable;
	}
}
