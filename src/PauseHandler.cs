using UnityEngine;


// This class does all the actual work of handling pauses for you.
// Putting it on the prefab or into the scene views is not necessary.

public class PauseHandler : MonoBehaviour
{
    static GameObject s_PauseHandlerGameObject = null;
    const string s_GameObjectName = "PauseHandler";

    bool m_AreMessageHandlersRegistered = false;
    bool m_IsPaused = false;

    /////////////////////////////////////////////////////////////////////////
    /////////////// Singleton GameObject setup functions ////////////////////
    /////////////////////////////////////////////////////////////////////////

    public static void SetUpPauseHandlerGameObject()
    {
        // Check for an existing one 

        if (null == s_PauseHandlerGameObject)
        {
            // Create our PauseHandler GameObject and its components.

            s_PauseHandlerGameObject = new GameObject(s_GameObjectName);
            s_PauseHandlerGameObject.AddComponent<Persistent>();
            PauseHandler PauseHandlerComponent = s_PauseHandlerGameObject.AddComponent<PauseHandler>();


            // As this PauseHandler GameObject is created in code, Unity may not call its MonoBehaviours' Awake and
            // OnEnable functions until some frames later than normal. Consequently, the PauseHandler instance's
            // RegisterMessageHandlers might not be called as normal, so we're doing it manually.

            PauseHandlerComponent.RegisterMessageHandlers();
        }
    }

    public static GameObject GetPauseHandlerGameObject()
    {
        // Check for an existing one

        if (null == s_PauseHandlerGameObject)
        {
            SetUpPauseHandlerGameObject();
        }

        return s_PauseHandlerGameObject;
    }


    /////////////////////////////////////////////////////////////////////////
    ///////////////////Message registration start/stop functions ////////////
    /////////////////////////////////////////////////////////////////////////

    public void OnDestroy()
    {
        UnregisterMessageHandlers();
    }

    // Register for all the messages that drive this PauseHandler

    void RegisterMessageHandlers()
    {
        if (m_AreMessageHandlersRegistered == false)
        {
            Messenger<bool>.AddListener(gameObject, "GlobalSetPause", OnGlobalSetPause);
            Messenger.AddListener(gameObject, "GlobalTogglePause", OnGlobalTogglePause);

            m_AreMessageHandlersRegistered = true;
        }
    }

    void UnregisterMessageHandlers()
    {
        if (m_AreMessageHandlersRegistered == true)
        {
            Messenger<bool>.RemoveListener(gameObject, "GlobalSetPause", OnGlobalSetPause);
            Messenger.RemoveListener(gameObject, "GlobalTogglePause", OnGlobalTogglePause);

            m_AreMessageHandlersRegistered = false;
        }
    }


    /////////////////////////////////////////////////////////////////////////
    ///////////// Pause Notification Handler Functions //////////////////////
    /////////////////////////////////////////////////////////////////////////

    void OnGlobalSetPause(ref bool IsPaused)
    {
        SetIsPaused(IsPaused);
    }

    void OnGlobalTogglePause()
    {
        SetIsPaused(!m_IsPaused);
    }

    // Utility function: Let other components know that the world is paused or unpaused.

    void SetIsPaused(bool IsPaused)
    {
        if (m_IsPaused != IsPaused)
        {
            m_IsPaused = IsPaused;

            // Pause our game.

			Messenger<bool>.BroadcastToAllListeners("PauseWorld", ref IsPaused);
            // Pause any spinning iTweens.

            PauseTweens();
        }
    }

    void PauseTweens()
    {
        if (m_IsPaused)
            iTween.Pause();
        else
            iTween.Resume();
    }
}
