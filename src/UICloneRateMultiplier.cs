using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Represents UI clone rate multiplier handler
/// </summary>
[RequireComponent(typeof(SpriteText))]
public class UICloneRateMultiplier : MonoBehaviour
{
   private SpriteText m_SpriteText; ///<summary>The instance's initial <see cref="SpriteText"/> component</summary>
   private string m_SpriteTextOriginalText; ///<summary>The instance's initial <see cref="SpriteText"/>'s original text</summary>

   /// <summary>
   /// <see cref="MonoBehaviour.Awake"/>
   /// </summary>
   public void Awake()
   {
      #region first usage
      m_SpriteText = gameObject.GetComponent<SpriteText>();
      m_SpriteTextOriginalText = m_SpriteText.Text;
      #endregion
   }

   /// <summary>
   /// <see cref="MonoBehaviour.Start"/>
   /// </summary>
   public void Start()
   {
   }

   /// <summary>
   /// <see cref="MonoBehaviour.OnEnable"/>
   /// </summary>
   public void OnEnable()
   {
      Messenger<List<Spawnable>, float>.AddListener(gameObject, "CloneRateMultiplierSet", OnCloneRateMultiplierSet);
   }

   /// <summary>
   /// <see cref="MonoBehaviour.OnDisable"/>
   /// </summary>
   public void OnDisable()
   {
      Messenger<List<Spawnable>, float>.RemoveListener(gameObject, "CloneRateMultiplierSet", OnCloneRateMultiplierSet);
   }

   /// <summary>
   /// Handles clone rate multiplier set messages
   /// </summary>
   private void OnCloneRateMultiplierSet(ref List<Spawnable> PrefabSpawnables, ref float CloneRateMultiplier)
   {
      UpdateSpriteText(CloneRateMultiplier);
   }

   /// <summary>
   /// Updates the sprite text
   /// </summary>
   private void UpdateSpriteText(float CloneRateMultiplier)
   {
      m_SpriteText.Text = string.Format(m_SpriteTextOriginalText, CloneRateMultiplier);
   }
}
