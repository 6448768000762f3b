using UnityEngine;

/// <summary>
/// Represents a UI conditional store button instance
/// </summary>
public class UIConditionalStoreButton : MonoBehaviour
{
  public RuntimePlatform[] m_DisabledOnPlatforms; ///<summary>The instance's disabled-on platforms; managed by editor unserialization</summary>

  private bool m_ShouldDisable;
   /// <summary>
   /// <see cref="MonoBehaviour.Awake"/>
   /// </summary>
   public void Awake()
   {
      foreach(RuntimePlatform platform in m_DisabledOnPlatforms)
      {
        if(Application.platform == platform)
        {
           m_ShouldDisable = true;
           break;
        }
      }
   }

   /// <summary>
   /// <see cref="MonoBehaviour.Start"/>
   /// </summary>
   public void Start()
   {
      SpriteRoot[] spriteRoots = gameObject.GetComponentsInChildren<SpriteRoot>();
      foreach(SpriteRoot root in spriteRoots)
      {
        root.Hide(m_ShouldDisable);
      }

      SpriteText[] spriteTexts = gameObject.GetComponentsInChildren<SpriteText>();
      foreach(SpriteText spriteText in spriteTexts)
      {
        spriteText.Hide(m_ShouldDisable);
      }
   }
}
