/*
 * Handles animation events by playing a BasicEffect only while this object's renderer is on
 * screen. Unity's OnBecameVisible and OnBecameInvisible flip m_IsVisible. PlayBasicEffect checks
 * that flag, then checks that its argument is a GameObject carrying a BasicEffect, and passes this
 * object and the effect to BasicEffect.PlayEffect. Any failed check returns with no effect and no
 * error.
 */
using UnityEngine;

/// <summary>
/// Animation event handler.
/// This code holds generic animation event callback methods (as opposed to specific construction code)
/// </summary>
public class AnimationEventHandler : MonoBehaviour
{
  // Flag to track the parent object is onscreen.  
  private bool m_IsVisible;
  /// <summary>
  /// Raises the became visible event.
  /// See Remarks in PlayBasicEffect for details
  /// </summary>
  public void OnBecameVisible()
  {
    m_IsVisible = true;
  }

  /// <summary>
  /// Raises the became invisible event.
  /// See Remarks in PlayBasicEffect for details
  /// </summary>
  public void OnBecameInvisible()
  {
    m_IsVisible = false;
  }

  /// <summary>
  /// Plays the basic effect.
  /// This version of the method instantiates a GameObject derives from BasicEffects
  /// 
  /// Remarks:  
  /// NEVER put a method here that instantiates a GameObject and places it in the Active Scene at this position 
  /// (ie. "AddExplosionToActiveScene() { GameObject newGO = (GameObject)Object.Instantiate(go, transform.position, Quaternion.identity);}  
  /// The reason is that this may result in the object being added to the *WRONG SCENE*
  /// Instead, BasicEffect.cs has special code to add objects created on the onscreen parents properly.
  /// </summary>
  /// <param name="TargetObject">Target object.</param>
  public void PlayBasicEffect(Object TargetObject)
  {
    // Off-screen events are dropped, not queued.
    if (m_IsVisible == false)
      return;
    
    // The as operator gives null for any Object that is not a GameObject, such as a component,
    // which the next check turns into a quiet return.
    GameObject go = TargetObject as GameObject;
    
    if (null == go)  
      return;
    
    BasicEffect effect = go.GetComponent<BasicEffect>();
    
    if (null == effect)  
      return;
    
    // This gameObject is passed as the parent for placing the effect.
    BasicEffect.PlayEffect(gameObject, effect);
  }
}
