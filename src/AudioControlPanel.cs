/*
 * Drives two EZ GUI toggle buttons, one muting all audio and one muting music, while keeping no
 * mute state of its own. Each toggle broadcasts to the global settings object, and RefreshControls
 * then reads both mute flags back through ref broadcasts and sets the buttons to match. The panel
 * therefore always shows what the settings object holds. Awake creates the settings object before
 * Start's first refresh reads it. While audio is muted, the music controls are hidden.
 */
using UnityEngine;

/// <summary>
/// Summary: Callbacks associated with the control panel for changing audio levels.
/// 
/// Detailed Description:  This version doesn't keep track of the state for whether things are 
/// muted in the code. Instead, it communicates this work with a messenger call into the 
/// GlobalSettingsGameObject.  Since the scene code is created to match the scene, the 
/// GlobalSettingsGameObject is indestructible and created based on this actual class (code), 
/// we know that the variables in the code stay correct.  It also splits apart the calls to 
/// turn off the Music vs. the calls to turn off audio. This keeps us flexible to options to 
/// create more specific audio settings. The values are passed and returned from 
/// AudioController.cs through GlobalSettings.  In a server environment, such as in WoW, 
/// the client would request the settings from the server and then perform work 
/// through it.  
/// </summary>
public class AudioControlPanel : MonoBehaviour
{
  // Added two buttons + sprite text for toggling audio levels. Switch Uses Numbering: 0 = On; 1 = Off.
  /// <summary>
  /// Turns off/on Audio <br /> 
  /// </summary>
  public UIStateToggleBtn m_MuteAudioToggleButton;

  /// <summary>
  /// Turns off/on Music ONLY <br /> 
  /// </summary>
  public UIStateToggleBtn m_MuteMusicToggleButton;

  /// <summary>
  ///  Just to display Text - no interactivity <br /> 
  /// </summary>
  public SpriteText m_MuteMusicSpriteText;

  /// <summary>
  /// Broken art piece
  /// </summary>
  public SpriteBase   m_ExtraMusicControl;  

  /// <summary>
  /// Awake this instance.
  /// </summary>
  public void Awake()
  {
    // Must run before any broadcast below, and Awake is called before Start.
    GlobalSettings.SetUpGlobalGameSettingsGameObject ();
  } 

  /// <summary>
  /// Start this instance.
  /// Specifically, we are keeping track of the state of the Audio Controls here.
  /// We need to *REFRESH* the menu controls from whatever were set in the Gamesettings GO as we shutdown
  /// (or switched scenes) so that we don't change back to something we aren't expecting 
  /// - turning the audiocontrolpanel back to default values
  /// </summary>
  public void Start()
  {
    // Syncs the buttons to the stored settings so a new scene doesn't show the default states.
    RefreshControls ();
  }

  /// <summary>
  /// Toggle Audio Mute<br />
  /// </summary>
  private void ToggleAudioMute()
  {
    // Nothing local changes. The refresh that follows reads back the new state.
    Messenger.Broadcast (GlobalSettings.GetGlobalSettingsGameObject(), "ToggleIsAudioMuted");
    RefreshControls ();
  }

  /// <summary>
  /// Toggle Music Mute<br />
  /// </summary>
  private void ToggleMusicMute()
  {
    Messenger.Broadcast (GlobalSettings.GetGlobalSettingsGameObject(), "ToggleIsMusicMuted");
    RefreshControls ();
  }

  /// <summary>
  ///  Refresh Controls will update the state of the controls each time the UI is shown.
  ///  This synchronizes the menu shown with the actual state of the app. 
  ///   This is  a problem, but a common one, in that we need the UI to stop Mode A on the case 
  /// App starts UI up -> audio is zero  The user clicks audio, audio goes to Mode A
  /// App starts up UI is up and says "Audio Mode A" - but the app really is on a diff setting!)
  /// </summary>
  private void RefreshControls()
  {
    bool IsAudioMuted = false;
    // If nothing writes the ref, it stays false and audio is treated as unmuted.
    Messenger<bool>.Broadcast(GlobalSettings.GetGlobalSettingsGameObject(), "GetIsAudioMuted", ref IsAudioMuted);

    if (null != m_MuteAudioToggleButton)
    {
      // Per the field note, 1 is Off (muted) and 0 is On. For example, IsAudioMuted true gives
      // state 1.
      m_MuteAudioToggleButton.SetToggleState(IsAudioMuted ? 1 : 0);
    }

    // Runs even when the audio button is unassigned. Muted audio hides the music controls, and
    // unmuted audio shows them again.
    HideMusicControls(IsAudioMuted);

    if (null != m_MuteMusicToggleButton)
    {
      bool IsMusicMuted = false;
      // Queried only when a music button exists to show the result.
      Messenger<bool>.Broadcast(GlobalSettings.GetGlobalSettingsGameObject(), "GetIsMusicMuted", ref IsMusicMuted);
      m_MuteMusicToggleButton.SetToggleState(IsMusicMuted ? 1 : 0);
    }
  }

  /// <summary>
  /// Hides the music controls.
  /// If using HideMesh, perform a HideChildGameObjects on first Click so lower level mesh UVs are updated
  /// (Not necessary if doing a Toggle.)
  /// </summary>
  /// <param name="DoHide">If set to <c>true</c> do hide.</param>
  private void HideMusicControls(bool DoHide)
  {
    // Each inspector field is checked for null on its own, so any unassigned control is simply
    // skipped.
    if (null != m_MuteMusicToggleButton)
    {
      m_MuteMusicToggleButton.Hide(DoHide);
    }

    if (null != m_MuteMusicSpriteText)
    {
      m_MuteMusicSpriteText.Hide(DoHide);
    }

    if (null != m_ExtraMusicControl)
    {
      m_ExtraMusicControl.Hide(DoHide);
    }
  }
}
