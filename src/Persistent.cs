using UnityEngine;

// This component causes a GameObject not to be destroyed upon loading
// a new scene. This allows us to use Message.cs for pause events
// without needing to developer-register the message handlers.

public class Persistent : MonoBehaviour
{
    public void Awake()
    {
        DontDestroyOnLoad(gameObject);

        SpriteText[] sTextArray = GetComponentsInChildren<SpriteText>();

        foreach (SpriteText sText in sTextArray)
        {
            sText.Persistent = true;
        }

        // Mark UI controls as persistent.

        UIProgressBar[] uIProgressBarArray = GetComponentsInChildren<UIProgressBar>();

        foreach (UIProgressBar uIProgressBar in uIProgressBarArray)
        {
            uIProgressBar.persistent = true;
        }

        UIButton[] uIButtonArray = GetComponentsInChildren<UIButton>();

        foreach (UIButton uIButton in uIButtonArray)
        {
            uIButton.persistent = true;
        }
    }
}
