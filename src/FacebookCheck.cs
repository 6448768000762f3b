/*
 * Waits until the main menu is the current panel and no panel is transitioning, then picks a
 * Facebook step. A logged-out player is prompted to connect only when more than m_DaysToCheck
 * whole days have passed since the last prompt time stored on the player profile. A logged-in
 * player has that time refreshed and a connect started.
 */
using UnityEngine;
using System;
using System.Collections;
using EndGamesAPIModels;

public class FacebookCheck : MonoBehaviour
{
	public UIPanelManager	m_PanelManager;
	public UIPanel 			m_MainMenuPanel;
	public int 				m_DaysToCheck = 5;
	
	public void Awake()
	{
	}
	
	public IEnumerator Start()
	{
		// Waiting one frame lets other objects finish their setup before the check begins.
		yield return null;
		StartCoroutine( "CheckAndPromptWhenPossible" );
	}
	
	private IEnumerator CheckAndPromptWhenPossible()
	{
		// Without a manager or menu panel the wait is skipped and the check runs at once.
		if( null != m_PanelManager && null != m_MainMenuPanel )
		{
			while( m_PanelManager.CurrentPanel != m_MainMenuPanel ||
				   m_PanelManager.TransitioningPanelCount != 0 )
			{
				yield return new WaitForSeconds( 0.1f );
			}
		}
		
		if( !SocialNetworkInterface.IsLoggedInToFacebook )
		{
			DateTime LastFacebookConnectPromptShowtime = default( DateTime );
			Messenger<DateTime>.Broadcast( EndGamesAPIPlayerProfile.GetPlayerProfileGameObject(), "PlayerProfileGetLastFacebookConnectPromptShowtime", ref LastFacebookConnectPromptShowtime );
			// TimeSpan.Days counts whole days, so with the default of 5, a prompt last shown 5
			// days and 23 hours ago is not repeated. The stored time is updated before the prompt
			// goes out.
			if( ( DateTime.Now - LastFacebookConnectPromptShowtime ).Days > m_DaysToCheck )
			{
				DateTime Now = DateTime.Now;
				Messenger<DateTime>.Broadcast( EndGamesAPIPlayerProfile.GetPlayerProfileGameObject(), "PlayerProfileSetLastFacebookConnectPromptShowtime", ref Now );
				Messenger.BroadcastToAllListeners( "FacebookPromptConnect" );
			}
		}
		else
		{
			DateTime Now = DateTime.Now;
			Messenger<DateTime>.Broadcast( EndGamesAPIPlayerProfile.GetPlayerProfileGameObject(), "PlayerProfileSetLastFacebookConnectPromptShowtime", ref Now );
			Messenger.BroadcastToAllListeners( "FacebookConnect" );
		}
	}
}
