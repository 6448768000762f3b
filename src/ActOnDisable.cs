/*
 * A base behaviour for objects that must run cleanup when they are disabled: subclasses override
 * OnDisableAction, and OnDisable calls it only while neither the quitting flag nor the
 * scene-loaded flag is set. OnApplicationQuit sets the first flag, and a "PostSceneLoad" message,
 * listened for while enabled, sets the second. Subclasses that override OnEnable or OnDisable must
 * call the base versions to keep the listener and this guard working.
 */
using UnityEngine;

/// <summary>
/// Act on disable.
/// Some objects fundamentally *MUST* act when they go boom!  And so that code goes somewhere...
///   Consider a spawning object - when that spawner is destroyed - its going to need to remove the objects it spawned as well (These are children of the Spawner)
///  So while we may not want this for EVERY object, it can be valuable to set up a standard interface ...
/// But not our default behavior. So this doesn't default to TRUE.
/// </summary>
public class ActOnDisable : MonoBehaviour  // This is our generic script for handling elements that should go delete when they are disabled. 
{
  #region Properties
  /// <summary>
  /// Set once in OnApplicationQuit and never cleared.
  /// </summary>
  private bool m_IsApplicationQuitting;
  /// <summary>
  /// Set by OnPostSceneLoad and never cleared here, so after one scene-load message this instance
  /// skips OnDisableAction for good.
  /// </summary>
  private bool m_IsNewSceneLoaded;  
  #endregion /Properties

  #region Unity Methods
  /// <summary>
  /// Awake event callback.
  /// </summary>
  public virtual void Awake()
  {
  }

  /// <summary>
  /// Start event callback.
  /// </summary>
  public virtual void Start()
  {
  }

  /// <summary>
  /// On enable.
  /// Only certain game objects are going to want to
  /// be *Deleted* when they are disabled (specifically, those that we want to go away )
  /// </summary>
  public virtual void OnEnable()
  {
    Messenger<string>.AddListener (gameObject, "PostSceneLoad", OnPostSceneLoad);
  }

  /// <summary>
  /// On disable.
  /// Only certain game objects are going to want to
  /// be *Deleted* when they are disabled (specifically, those that we want to go away )
  /// </summary>
  public virtual void OnDisable()
  {
    // Both flags must be false. During quit or after a scene load, Unity is already tearing
    // objects down.
    if (!m_IsNewSceneLoaded && !m_IsApplicationQuitting)
      OnDisableAction ();

    Messenger<string>.RemoveListener (gameObject, "PostSceneLoad", OnPostSceneLoad);
  }

  /// <summary>
  /// Sets our quitting flag to true keeps us from destroying things that are already destroyed when 
  /// Unity is cleaning up for us
  /// </summary>
  public void OnApplicationQuit()
  {
    m_IsApplicationQuitting = true;
  }
  #endregion /Unity Methods

  /// <summary>
  /// On Disable Action.
  /// </summary>
  protected virtual void OnDisableAction()
  {
  }

  #region Event Callbacks

  /// <summary>
  /// Raises the post scene load event.
  /// </summary>
  private void OnPostSceneLoad(ref string LoadingSceneName)
  {
    // The scene name is ignored. Any PostSceneLoad message sets the flag.
    m_IsNewSceneLoaded = true;
  }
  #endregion /Event Callbacks
}
