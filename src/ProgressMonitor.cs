/*
 * Broadcasts the iTween on this object's completion percentage as "Progress" to all listeners
 * every m_UpdateInterval seconds. The iTween is looked up lazily, so one added later is still
 * picked up.
 */
using UnityEngine;

public class ProgressMonitor : MonoBehaviour
{
    // serialised member variables
    public float    m_UpdateInterval    = 1;
    // private member variables
    Timer   m_UpdateIntervalTimer;
    iTween  m_Tween;

    // message methods
    public void Awake()
    {
        // The floor keeps the timer from having zero length.
        m_UpdateInterval = Mathf.Max(m_UpdateInterval, Constants.s_SmallDelta);
        m_UpdateIntervalTimer = new Timer(m_UpdateInterval, false);
    }
    public void Update()
    {
        m_UpdateIntervalTimer.Update();
        if (m_UpdateIntervalTimer.GetIsElapsed())
        {
            GetTweenIfNecessary();
            if (null != m_Tween)
            {
                // get percentage
                float   Percentage  = m_Tween.GetPercentage();   
                // Update listeners
                Messenger<float>.BroadcastToAllListeners("Progress",  ref Percentage);
            }
            // restart timer
            m_UpdateIntervalTimer.Reset();
        }
    }
    // private methods
    private void GetTweenIfNecessary()
    {
        if (null == m_Tween)
        {
            // Queried again on every tick until a component is found.
            m_Tween = gameObject.GetComponent<iTween>();
        }
    }
}
