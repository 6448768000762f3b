/*
 * Loads a scene when its button is tapped. OnTap may first activate an audio mix. If a loading
 * panel is assigned, it shows a random loading text, dismisses an optional panel, brings in the
 * loading panel, and then loads after m_DelayBeforeLoad seconds. Without a loading panel it only
 * waits out the delay. Each step starts the next one from a transition-complete callback.
 */
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class UILoadLevelButton : MonoBehaviour
{
	public UIPanel					m_LoadingPanel;
	public UIPanel					m_PanelToDismiss;
	public SpriteText				m_LoadingPanelSpriteText;
	public string[]					m_LoadingTexts;
	public string					m_SceneToLoad;
	public float					m_DelayBeforeLoad;
	public AudioMix					m_LoadingAudioMix;
	public MonoBehaviour			m_ScriptWithExtraMethodToInvoke;
	public string					m_ExtraMethodToInvoke;
	
	private	UIButton				m_Button;
	
	/// <summary>
	/// Static, so it survives scene loads and lets a button with no scene set reload the level
	/// loaded most recently.
	/// </summary>
	private static string			s_LastLevelLoaded				= string.Empty;
	
	public void Awake()
	{
		m_Button							= gameObject.GetComponent<UIButton>();
		m_Button.scriptWithMethodToInvoke	= this;
		m_Button.methodToInvoke				= "OnTap";
	}
	
	public void OnTap()
	{
		if(null != m_LoadingAudioMix)
		{
			AudioMix	loadingAudioMix	= m_LoadingAudioMix;
			
			Messenger<AudioMix>.Broadcast(AudioMixer.GetAudioMixerGameObject(), "ActivateAudioMix", ref loadingAudioMix);
		}
		DisplayLoadingPanel();
	}
	
	private void DisplayLoadingPanel()
	{
		if(null != m_LoadingPanel)
		{
			if((null != m_LoadingPanelSpriteText) &&
				(null != m_LoadingTexts) &&
				(m_LoadingTexts.Length > 0))
			{
				// The integer overload of Random.Range excludes its upper bound, so with three
				// texts the index is 0, 1 or 2.
				int loadingTextIndex				= UnityEngine.Random.Range(0, m_LoadingTexts.Length);
				m_LoadingPanelSpriteText.Text	= m_LoadingTexts[loadingTextIndex];
			}
			
			if(null != m_PanelToDismiss)
			{
				m_PanelToDismiss.AddTempTransitionDelegate(OnPanelToDismissDismissalComplete);
				m_PanelToDismiss.Dismiss();
			}
			else
			{
				BringInLoadingPanel();
			}
		}
		else
		{
			Invoke("LoadLevel", m_DelayBeforeLoad);
		}
	}
	
	private void BringInLoadingPanel()
	{
		m_LoadingPanel.AddTempTransitionDelegate(OnLoadingPanelBringInComplete);
		m_LoadingPanel.BringIn();
	}
	
	private void LoadLevel(string LevelName)
	{
		if(string.Empty != LevelName)
		{
			if((null != m_ScriptWithExtraMethodToInvoke) &&
				(string.Empty != m_ExtraMethodToInvoke))
			{
				m_ScriptWithExtraMethodToInvoke.Invoke(m_ExtraMethodToInvoke, 0.0f);
			}
			
			s_LastLevelLoaded	= LevelName;
			
			Utilities.Log(gameObject, "Loading "+LevelName+"...");
			Application.LoadLevel(LevelName);
		}
	}
	
	private void LoadLevel()
	{
		EndGamesSwarmItemManager	swarmItemManager	= EndGamesSwarmItemManager.GetInstance();
		if(null != swarmItemManager)
		{
			swarmItemManager.DeactivateAllActiveItems();
		}
		
		// Falls back from the configured scene to the last level loaded by any such button, then
		// to the current level. If every name is empty, it only logs an error.
		if(string.Empty != m_SceneToLoad)
		{
			LoadLevel(m_SceneToLoad);
		}
		else if(string.Empty != s_LastLevelLoaded)
		{
			LoadLevel(s_LastLevelLoaded);
		}
		else if(string.Empty != Application.loadedLevelName)
		{
			LoadLevel(Application.loadedLevelName);
		}
		else
		{
			Utilities.LogError(gameObject, "No level to load!");
		}
	}
	
	private void OnPanelToDismissDismissalComplete(UIPanelBase Panel, EZTransition Transition)
	{
		BringInLoadingPanel();
	}
	
	private void OnLoadingPanelBringInComplete(UIPanelBase Panel, EZTransition Transition)
	{
		Invoke("LoadLevel", m_DelayBeforeLoad);
	}
}
