using UnityEngine;

/// <summary>
/// Represents a UI Facebook friend display instance
/// </summary>
public class UIFacebookFriendDisplay : MonoBehaviour
{
   public SpriteText m_NameSpriteText; ///<summary>The instance's name <see cref="SpriteText"/>; managed by editor unserialization</summary>

   private SocialNetworkInterface.FacebookFriend m_SourceFacebookFriendData; ///<summary>The instance's source Facebook friend data</summary>

   /// <summary>
   /// <see cref="Awake"/>
   /// </summary>
   public void Awake()
   {
   }

   /// <summary>
   /// Populates this instance from corresponding Facebook friend data instance
   /// </summary>
   /// <param name="CurrentFacebookFriendData">corresponding Facebook friend data instance</param>
   public void Populate(SocialNetworkInterface.FacebookFriend CurrentFacebookFriendData)
   {
      if(null != CurrentFacebookFriendData)
      {
         m_SourceFacebookFriendData = CurrentFacebookFriendData;
         if(null != m_NameSpriteText)
         {
            m_NameSpriteText.Text = CurrentFacebookFriendData.Name;
         }
      }
   }

   /// <summary>
   /// Gets the instance's source Facebook friend data
   /// </summary>
   /// <returns>the instance's source Facebook friend data</returns>
   public SocialNetworkInterface.FacebookFriend GetSourceFacebookFriendData()
   {
      return m_SourceFacebookFriendData;
   }
}
