using UnityEngine;

// Classes that pause or unpause the world invoke methods on this component.
//
// As the amount of little pause-handling messages grows over the course of 
// development, you might want to split up PauseListener into several of 
// these new classes, to reflect the kinds of things you're pausing (Gameplay,
// HUD, animations, audio, physics, etc.).
//
// As the number of MonoBehaviours that are listening for pause-related 
// messages increases, you can improve performance by modifying PauseHandler 
// so that it does the work of some components, eliminating the need for them
// or their message handlers.
//
//
// See PauseHandler class for more thorough precommentation.
//
public class PauseListener : MonoBehaviour
{
    public bool m_BeginPaused = false;
    public UIPanelManager m_PanelManager;
    public UIPanel m_PausePanel;
    public UIPanel m_GameplayPanel;
    public bool m_IsForPausing = true;

    /////////////////////////////////////// Unity stuff ///////////////////////////////////////////

    // This is the MonoBehaviour Start method. It is invoked by Unity after
    // obtaining any necessary resources and before the first frame is updated.

    public void Start()
    {
        if (m_BeginPaused)
        {
            GlobalSetPause(true);
        }
    }

    // Since PauseHandler needs to catch this message even if the relevant UI
    // component is inactive, we put the info in this Monobehaviour.

    public void Pause()
    {
        GlobalSetPause(true);
    }

    public void Resume()
    {
        GlobalSetPause(false);
    }

    public void TogglePause()
    {
        GlobalTogglePause();
    }

    // This function is invoked by Unity when a mobile device may have paused
    // an application (such as an iPhone when a call comes in).
    //
    // In this case, it shows a Pause menu.
    
    public void OnApplicationPause(bool Paused)
    {
        if (Paused == false && m_IsForPausing == true)
        {
            PauseWithPanel(true);
        }
    }

    /////////////////////////////////////////////////////////////////////////

    void PauseWithPanel(bool QueueIfNecessary)
    {
        if (null != m_PanelManager && null != m_PausePanel)
        {
            // If the panel manager is in its initial state AND
            // the gameplay panel is already showing, OR
            // the panel manager is dismissing the HUD panel right away,
            // then we're good: bring in the pause panel!

            if
            (
                    null == m_PanelManager.CurrentPanel
                ||
                (
                        (m_PanelManager.CurrentPanel == m_GameplayPanel)
                    &&
                    (0 == m_PanelManager.TransitioningPanelCount)
                )
            )
            {
                DismissPanel(m_GameplayPanel);
                BringInPanel(m_PausePanel);
                GlobalSetPause(true);
            }

                // Otherwise, if we've been asked to wait while the panel manager
                // is busy transitioning things, then we should queue up a wait
                // for the desired state and try to initiate this action later.

            else if (QueueIfNecessary)
            {
                CancelInvoke("PauseRequested");
                InvokeRepeating("PauseRequested", 0.1f, 0.1f);
            }

            // Otherwise, we just ignore the request.
        }
    }

    void ResumeWithPanel(bool QueueIfNecessary)
    {
        if (null != m_PanelManager && null != m_GameplayPanel)
        {
            // If the panel manager is in its initial state AND
            // the pause panel is already showing, OR
            // the panel manager is dismissing the pause panel right away,
            // then we're good: bring in the gameplay (HUD) panel!

            if
            (
                    null == m_PanelManager.CurrentPanel
                ||
                (
                        (m_PanelManager.CurrentPanel == m_PausePanel)
                    &&
                    (0 == m_PanelManager.TransitioningPanelCount)
                )
            )
            {
                DismissPanel(m_PausePanel);
                BringInPanel(m_GameplayPanel);
                GlobalSetPause(false);
            }

                // Otherwise, if we've been asked to wait while the panel manager
                // is busy transitioning things, then we should queue up a wait
                // for the desired state and try to initiate this action later.

            else if (QueueIfNecessary)
            {
                CancelInvoke("ResumeRequested");
                InvokeRepeating("ResumeRequested", 0.1f, 0.1f);
            }

            // Otherwise, we just ignore the request.
        }
    }

    void PauseRequested()
    {
        if (null != m_PanelManager)
        {
            // If the panel manager is in its initial state AND
            // the gameplay panel is already showing, OR
            // the panel manager is dismissing the HUD panel right away,
            // then we're good: bring in the pause panel!

            if
            (
                    null == m_PanelManager.CurrentPanel
                ||
                (
                        (m_PanelManager.CurrentPanel == m_GameplayPanel)
                    &&
                    (0 == m_PanelManager.TransitioningPanelCount)
                )
            )
            {
                DismissPanel(m_GameplayPanel);
                BringInPanel(m_PausePanel);
                GlobalSetPause(true);

                CancelInvoke("PauseRequested");
            }
        }
    }

    void ResumeRequested()
    {
        if (null != m_PanelManager)
        {
            // If the panel manager is in its initial state AND
            // the pause panel is already showing, OR
            // the panel manager is dismissing the pause panel right away,
            // then we're good: bring in the gameplay (HUD) panel!

            if
            (
                    null == m_PanelManager.CurrentPanel
                ||
                (
                        (m_PanelManager.CurrentPanel == m_PausePanel)
                    &&
                    (0 == m_PanelManager.TransitioningPanelCount)
                )
            )
            {
                DismissPanel(m_PausePanel);
                BringInPanel(m_GameplayPanel);
                GlobalSetPause(false);

                CancelInvoke("ResumeRequested");
            }
        }
    }

    /////////////////////////////////////////////////////////////////////////

    void BringInPanel(UIPanel Panel)
    {
        if (null != m_PanelManager && null != Panel)
        {
            m_PanelManager.BringIn(Panel, UIPanelManager.MENU_DIRECTION.Forwards);
        }
    }

    void DismissPanel(UIPanel Panel)
    {
        if (null != Panel)
        {
            Panel.Dismiss();
        }
    }

    /////////////////////////////////////////////////////////////////////////

    void GlobalSetPause(bool Pause)
    {
        Messenger<bool>.Broadcast(PauseHandler.GetPauseHandlerGameObject(), "GlobalSetPause", ref Pause);
    }

    void GlobalTogglePause()
    {
        Messenger.Broadcast(PauseHandler.GetPauseHandlerGameObject(), "GlobalTogglePause");
    }
}
