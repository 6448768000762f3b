/*
 * Drives a progress bar from "Progress" messages sent to this object, while it is enabled. The bar
 * is set to zero one frame after Start, and each message afterwards writes its value straight to
 * the bar.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// A class that responds to Progress event messages to update a progress bar.
/// </summary>
[RequireComponent(typeof(UIProgressBar))]
public class UIProgressGauge : MonoBehaviour
{
    private UIProgressBar m_ProgressBar = null;
    
    ////////////////////////////////////////////////////////////////////////
    // Functions
    ////////////////////////////////////////////////////////////////////////
    
    public void Awake()
    {
        m_ProgressBar = gameObject.GetComponent<UIProgressBar>();
    }

    public IEnumerator Start()
    {
        // Waits one frame before resetting the bar to zero.
        yield return null;
        
        UpdateProgressBar( 0f );
    }

    public void OnEnable()
    {
        Messenger<float>.AddListener( gameObject, "Progress", OnProgress );
    }

    public void OnDisable()
    {
        Messenger<float>.RemoveListener( gameObject, "Progress", OnProgress );
    }

    /// <summary>
    /// Takes its value by ref to match the Callback&lt;float&gt; signature that Messenger uses.
    /// </summary>
    private void OnProgress( ref float Progress )
    {
        UpdateProgressBar( Progress );
    }

    private void UpdateProgressBar( float Progress )
    {
        // Passed through unchanged, with no clamping in this class.
        m_ProgressBar.Value = Progress;
    }
}
