/*
 * Shows the profile's amount in a text field, reading it from the profile on enable and on start
 * and updating it on each altered broadcast.
 */
using UnityEngine;

public class EndGamesAPIPlayerProfileIgcAmountDisplay : MonoBehaviour
{
    public SpriteText m_IgcAmountText;
    public string m_FormatString = "{0:N0}";

    public void Start()
    {
        UpdateIgcAmountText();
    }

    public void OnEnable()
    {
        Messenger<int>.AddListener(gameObject, "PlayerProfileIgcAmountAltered", OnPlayerProfileIgcAmountAltered);
        UpdateIgcAmountText();
    }

    public void OnDisable()
    {
        Messenger<int>.RemoveListener(gameObject, "PlayerProfileIgcAmountAltered", OnPlayerProfileIgcAmountAltered);
    }

    private void OnPlayerProfileIgcAmountAltered(ref int IgcAmount)
    {
        SetIgcAmountText(IgcAmount);
    }

    private void SetIgcAmountText(int IgcAmount)
    {
        if (null != m_IgcAmountText) {
            // With the default format, 12345 becomes "12,345" under a culture that uses comma
            // group separators.
            m_IgcAmountText.Text = string.Format(m_FormatString, IgcAmount);
        }
    }

    private void UpdateIgcAmountText()
    {
        if (null != m_IgcAmountText) {
            int IgcAmount = 0;

            // Getting the host creates the profile if needed, so the query always has a receiver.
            Messenger<int>.Broadcast(EndGamesAPIPlayerProfile.GetPlayerProfileGameObject(), "PlayerProfileGetIgcAmount", ref IgcAmount);
            SetIgcAmountText(IgcAmount);
        }
    }
}
