/*
 * Runs the end-of-round sequence. On a "BeginEndOfRound" message it pauses the game and pulls the
 * round's health stats from whichever listener answers "GetHealthStats". It then writes them into
 * the score texts and saved option progress, may post a Facebook action, hides the stars and
 * slides in the end-of-round panel. Once that panel's transition completes, the stars whose health
 * threshold is met play in after a short delay. The display, posting and star steps all read the
 * stats field filled by that fetch, so they must run after it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using EndGamesAPIModels;

public class EndOfRoundHandler : MonoBehaviour
{
	/// <summary>
	/// One star tier set in the inspector. Its sprite is shown only when the round's health ratio
	/// is at least m_MinimumHealthRatioToDisplay, by playing m_DisplayBasicEffect on it.
	/// </summary>
	[Serializable]
	public class StarDisplay
	{
		public PackedSprite m_StarPackedSprite;
		public float m_MinimumHealthRatioToDisplay;
		public BasicEffect m_DisplayBasicEffect;
	}
	
	public UIPanelManager m_PanelManager;
	public UIPanel m_InGameHUDPanel;
	public UIPanel m_EndOfRoundPanel;
	public UIButton m_EndOfRoundPanelGoButton;
	public UIPanel m_AdPanel;
	/// <summary>
	/// When true, ending the end-of-round sequence brings the in-game HUD panel back in.
	/// </summary>
	public bool m_RestorePanelsUponExit = false;
	
	/// <summary>
	/// The text these labels have in the scene is captured in Awake and used as a string.Format
	/// pattern for the health ratio and the score.
	/// </summary>
	public SpriteText m_HealthRatioSpriteText;
	public SpriteText m_ScoreSpriteText;
	
	public StarDisplay[] m_StarDisplays;

	public string m_AdURL = "http://www.sponsor.example/";
	
	/// <summary>
	/// Rounds with a health ratio below this value post nothing to Facebook and report no score.
	/// </summary>
	public float m_MinimumHealthRatioForFacebookAction = 0.8f;
	
	private string m_HealthRatioSpriteTextOriginalText;
	private string m_ScoreSpriteTextOriginalText;
	
	/// <summary>
	/// Filled through the "GetHealthStats" broadcast in BeginEndOfRound and null before that, which
	/// UpdateHealthStatsDisplay checks for.
	/// </summary>
	private HealthStats.HealthStatsContainer m_HealthStats;
	
	public void Awake()
	{
		// Capturing the patterns here, before any formatting, lets every round format from the
		// original text rather than from an already filled string.
		if( null != m_HealthRatioSpriteText )
		{
			m_HealthRatioSpriteTextOriginalText = m_HealthRatioSpriteText.Text;
		}
		
		if( null != m_ScoreSpriteText )
		{
			m_ScoreSpriteTextOriginalText = m_ScoreSpriteText.Text;
		}
		
		if( null != m_EndOfRoundPanelGoButton )
		{
			// The button calls back by method name, so this string must match
			// OnTapEndOfRoundPanelGoButton exactly.
			m_EndOfRoundPanelGoButton.scriptWithMethodToInvoke = this;
			m_EndOfRoundPanelGoButton.methodToInvoke = "OnTapEndOfRoundPanelGoButton";
		}
	}
	
	public void Start()
	{
	}
	
	public void OnEnable()
	{
		// Subscriptions follow this object's enabled state, so a disabled handler ignores the
		// round messages.
		Messenger.AddListener( gameObject, "BeginEndOfRound", OnBeginEndOfRound );
		Messenger.AddListener( gameObject, "EndEndOfRound", OnEndEndOfRound );
	}
	
	public void OnDisable()
	{
		Messenger.RemoveListener( gameObject, "BeginEndOfRound", OnBeginEndOfRound );
		Messenger.RemoveListener( gameObject, "EndEndOfRound", OnEndEndOfRound );
	}
	
	public void Update()
	{
	}
	
	public void BeginEndOfRound()
	{
		// Pausing comes first so the world stops before the results are read and shown.
		GlobalSetPause( true );
		
		// The stats are passed by ref so that an answering listener writes them into
		// m_HealthStats.
		Messenger<HealthStats.HealthStatsContainer>.BroadcastToAllListeners( "GetHealthStats", ref m_HealthStats );
		
		UpdateHealthStatsDisplay();
		PostToFacebookIfNecessary();
		// Stars are hidden here and revealed only by DisplayStars, after the panel has finished
		// sliding in.
		HideStars();
		BringInEndOfRoundPanel();
	}
	
	public void EndEndOfRoundWithAd()
	{
		// The game is unpaused before the ad page opens, and an empty URL skips opening it.
		EndEndOfRound();
		if( !string.IsNullOrEmpty( m_AdURL ) )
		{
			Application.OpenURL( m_AdURL );
		}
	}
	
	public void EndEndOfRound()
	{
		GlobalSetPause( false );
		
		if( m_RestorePanelsUponExit )
		{
			BringInPanel( m_InGameHUDPanel );
		}
	}
	
	private void OnBeginEndOfRound()
	{
		BeginEndOfRound();
	}
	
	private void OnEndEndOfRound()
	{
		EndEndOfRound();
	}
	
	/// <summary>
	/// The go button on the end-of-round panel leads to the ad panel.
	/// </summary>
	private void OnTapEndOfRoundPanelGoButton()
	{
		BringInPanel( m_AdPanel );
	}
	
	private void BringInEndOfRoundPanel()
	{
		BringInPanel( m_EndOfRoundPanel, OnEndOfRoundPanelBringInComplete );
	}
	
	/// <summary>
	/// A missing manager or panel makes this do nothing.
	/// </summary>
	private void BringInPanel( UIPanel Panel )
	{
		if( null != m_PanelManager && null != Panel )
		{
			m_PanelManager.BringIn( Panel, UIPanelManager.MENU_DIRECTION.Forwards );
		}
	}

	/// <summary>
	/// The delegate is registered as a temporary transition callback before the transition starts,
	/// so it fires when this bring-in completes.
	/// </summary>
	private void BringInPanel( UIPanel Panel, UIPanelBase.TransitionCompleteDelegate CallWhenIn )
	{
		if( null != Panel )
		{
			Panel.AddTempTransitionDelegate( CallWhenIn );
			BringInPanel( Panel );
		}
	}
	
	private void UpdateHealthStatsDisplay()
	{
		if( null != m_HealthStats )
		{
			if( null != m_HealthRatioSpriteText )
			{
				// For example, a pattern "Health: {0}" with a ratio of 0.85 becomes "Health:
				// 0.85".
				m_HealthRatioSpriteText.Text = string.Format( m_HealthRatioSpriteTextOriginalText, m_HealthStats.m_HealthRatio );
			}
			
			if( null != m_ScoreSpriteText )
			{
				m_ScoreSpriteText.Text = string.Format( m_ScoreSpriteTextOriginalText, m_HealthStats.m_Score );
			}
			
			// Stores the health ratio as progress for the option whose ID comes from a table
			// indexed by patient and organ, then saves all options.
			EndGamesAPIUtilities.SetOptionProgress( GameConstants.s_PatientOrganHealthOptionIDs[ m_HealthStats.m_PatientIndex, (int)m_HealthStats.m_OrganIndex ], m_HealthStats.m_HealthRatio );
			EndGamesAPIUtilities.SaveOptions();
		}
	}
	
	private void PostToFacebookIfNecessary()
	{
		// Only logged-in players who reach the threshold get a posted action and a reported score.
		if( SocialNetworkInterface.IsLoggedInToFacebook )
		{
			if( m_HealthStats.m_HealthRatio >= m_MinimumHealthRatioForFacebookAction )
			{
				int OrganIndex = (int)m_HealthStats.m_OrganIndex;
				string OrganName = GameConstants.s_OrganNames[ OrganIndex ];
				int PatientIndex = m_HealthStats.m_PatientIndex;
				PatientData Patient = null;
				// The patient's data is requested by index from the patient data object and filled
				// in through the ref argument.
				Messenger<int, PatientData>.Broadcast( PatientDatas.GetPatientDatasGameObject(), "GetPatientData", ref PatientIndex, ref Patient );
				
				Dictionary<string, string> actionValues = new Dictionary<string, string>();
				actionValues.Add( "message", "I just cleaned " + Patient.m_Name + "'s " + OrganName + " with a score of " + m_HealthStats.m_Score + " in Microwarriors!" );
				actionValues.Add( "organ", EndGamesAPI.GetApiHost() + "OpenGraph?gID=5&gAct=organ&id=" + m_HealthStats.m_OrganIndex.ToString() );
				actionValues.Add( "organ_name", OrganName );
				// The tags entry is added only when the patient's FacebookID is not -1.
				if( Patient.m_FacebookID != -1 )
				{
					actionValues.Add( "tags", Patient.m_FacebookID.ToString() );
				}
				SocialNetworkInterface.Facebook_PostAction( "microwarriors:clean", actionValues );
				
				// These values are copied into locals because the broadcast takes every argument
				// by ref. The organ index is sent as the first argument.
				float NewScore = m_HealthStats.m_Score;
				string Tag = string.Empty;
				string FBAuth = SocialNetworkInterface.Facebook_GetAuth();
				Messenger<int, float, string, string>.BroadcastToAllListeners( "EndAPI:ReportScore", ref OrganIndex, ref NewScore, ref Tag, ref FBAuth );
			}
		}
	}
	
	private void GlobalSetPause( bool Pause )
	{
		// The pause request is sent only to the pause handler's object, not to all listeners.
		Messenger<bool>.Broadcast( PauseHandler.GetPauseHandlerGameObject(), "GlobalSetPause", ref Pause );
	}
	
	private void HideStars()
	{
		// Scaling to zero hides a star while its object stays active, so the display effect can
		// act on it later.
		foreach( StarDisplay starDisplay in m_StarDisplays )
		{
			if( null != starDisplay.m_StarPackedSprite )
			{
				starDisplay.m_StarPackedSprite.gameObject.transform.localScale = Vector3.zero;
			}
		}
	}
	
	private void DisplayStars()
	{
		for( int i = 0; i < m_StarDisplays.Length; i ++ )
		{
			StarDisplay starDisplay = m_StarDisplays[ i ];
			
			if( null != starDisplay )
			{
				if( null != starDisplay.m_StarPackedSprite )
				{
					// Each star is tested on its own. With thresholds 0.3, 0.6 and 0.9 and a ratio
					// of 0.7, the first two play their effects and the third stays hidden.
					bool NeedsDisplay = m_HealthStats.m_HealthRatio >= starDisplay.m_MinimumHealthRatioToDisplay;
					if( NeedsDisplay )
					{
						BasicEffect.PlayEffect( starDisplay.m_StarPackedSprite.gameObject, starDisplay.m_DisplayBasicEffect );
					}
				}
			}
		}
	}
	
	private void OnEndOfRoundPanelBringInComplete( UIPanelBase Panel, EZTransition Transition )
	{
		// DisplayStars is called by name 0.1 seconds after the panel's transition has completed.
		Invoke( "DisplayStars", 0.1f );
	}
}
