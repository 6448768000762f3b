/*
 * Grants a starting amount once, when the profile reports it has no prior save, and uses the
 * test-mode value when the platform reports test mode.
 */
using UnityEngine;

public class EndGamesAPIPlayerProfileLoader : MonoBehaviour
{
    public int m_InitialIgcAmount = 0;

    public int m_TestModeInitialIgcAmount = 100000;

    public void Start()
    {
        bool IsNew = false;

        Messenger<bool>.Broadcast(EndGamesAPIPlayerProfile.GetPlayerProfileGameObject(),
            "PlayerProfileGetIsNew", ref IsNew);

        if (IsNew) {
            int InitialIgcAmount = 0;

            if (PlatformExtraInfo.IsTestMode()) {
                InitialIgcAmount = m_TestModeInitialIgcAmount;
            } else {
                InitialIgcAmount = m_InitialIgcAmount;
            }

            // Sent as a delta onto the new profile's zero, so the stored amount equals it, unless
            // it is negative, in which case it clamps to 0.
            Messenger<int>.Broadcast(EndGamesAPIPlayerProfile.GetPlayerProfileGameObject(),
                "PlayerProfileAlterIgcAmount", ref InitialIgcAmount);
        }
    }
}
