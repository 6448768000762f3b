using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A tutorial manager
/// </summary>
public class TutorialManager : MonoBehaviour
{
   private const string s_HasDoneTutorialPlayerPrefsKey = "HasDoneTutorial"; ///<summary>Key for has-done-tutorial player preferences</summary>

   public UIPanelManager m_PanelManager; ///<summary>The instance's panel manager; managed by editor unserialization; may be null</summary>
   public UIPanel m_TutorialPanel; ///<summary>The instance's tutorial panel; managed by editor unserialization; may be null</summary>
   public UIButton m_TutorialPanelOKButton; ///<summary>The instance's tutorial panel ok button; managed by editor unserialization; may be null</summary>
   public UIPanel m_MainPanel; ///<summary>The instance's main panel; managed by editor unserialization; may be null</summary>

   /// <summary>
   /// <see cref="MonoBehaviour.Awake"/>
   /// </summary>
   public void Awake()
   {
      if(null != m_TutorialPanelOKButton)
      {
         m_TutorialPanelOKButton.scriptWithMethodToInvoke = this;
         m_TutorialPanelOKButton.methodToInvoke = "OnTap";
      }
   }

   /// <summary>
   /// <see cref="MonoBehaviour.Start"/>
   /// </summary>
   public IEnumerator Start()
   {
      yield return null; // in case caching happens in frame N+1
      Invoke("BringInTutorialPanelIfNecessary", Constants.s_SmallDelta); // must be done after extra scenes have loaded
   }

   /// <summary>
   /// Handles OK button tap
   /// </summary>
   private void OnTap()
   {
      BringInPanel(m_MainPanel);
      GlobalSetPause(false);
   }

   /// <summary>
   /// Brings in tutorial panel, if necessary
   /// </summary>
   private void BringInTutorialPanelIfNecessary()
   {
      bool HasDoneTutorial = PlayerPrefs.GetInt(s_HasDoneTutorialPlayerPrefsKey) != 0;
      if(!HasDoneTutorial)
      {
         PlayerPrefs.SetInt(s_HasDoneTutorialPlayerPrefsKey, 1);
         PlayerPrefs.Save();
         GlobalSetPause(true);
         BringInPanel(m_TutorialPanel);
      }
   }

   /// <summary>
   /// Globally sets pause state
   /// </summary>
   private void GlobalSetPause(bool Pause)
   {
      Messenger<bool>.Broadcast(PauseHandler.GetPauseHandlerGameObject(), "GlobalSetPause", ref Pause);
   }

   /// <summary>
   /// Brings in a panel
   /// </summary>
   private void BringInPanel(UIPanel Panel)
   {
      if(null != m_PanelManager &&
         null != Panel)
      {
         m_PanelManager.BringIn(Panel, UIPanelManager.MENU_DIRECTION.Forwards);
      }
   }
}
