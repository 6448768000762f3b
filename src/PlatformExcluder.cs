/*
 * Destroys its own GameObject on Awake when the platform reported by PlatformExtraInfo appears in
 * the configured exclusion list.
 */
using UnityEngine;

/////////////////////////////////////////////////////////////////////////
/////////////////Destroy object while run on unsupport platform /////////
/////////////////////////////////////////////////////////////////////////

public class PlatformExcluder : MonoBehaviour {

    public PlatformExtraInfo.Platform[] m_ExcludeFromPlatforms = null;

    public void Awake()
    {
        // A null list keeps the object everywhere.
        if (m_ExcludeFromPlatforms != null)
        {
            foreach (PlatformExtraInfo.Platform platform in m_ExcludeFromPlatforms)
            {
                // GetPlatform resolves the platform on first call; one match is enough, so the
                // loop breaks.
                if (platform == PlatformExtraInfo.GetPlatform())
                {
                    Destroy(gameObject);
                    break;
                }
            }
        }
    }
}
