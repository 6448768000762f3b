/*
 * Turns a button into a one-step scroll control for a scroll list, moving forward or backward by
 * one item inside a clamped index range. Awake routes the button's tap to OnTap. Start waits a
 * frame, fills in the default range from the list size, and snaps to the first item. After that,
 * every frame hides the button when the snapped item is already at the end it points toward.
 */
using UnityEngine;
using System.Collections;

////////////////////////////////////////////////////////////////////////
// Classes
////////////////////////////////////////////////////////////////////////

/// <summary>
/// A UI class that can be assigned to a scroll list to allow item snapping in the specified direction.
/// </summary>
[RequireComponent( typeof( UIButton ) )]
public class UIScrollListButton : MonoBehaviour
{
    public enum Direction
    {
        Forward = 0,
        Backward,
    }

    public UIScrollList m_ScrollList    = null;
    public Direction    m_Direction     = Direction.Forward;
    public float        m_ScrollTime    = 0.5f;

    /// <summary>
    /// A value of -1 means "use the list's bounds". Start replaces it with 0 for the minimum and
    /// Count - 1 for the maximum.
    /// </summary>
    public int m_MinScrollListItemIndex = -1;
    public int m_MaxScrollListItemIndex = -1;

    private UIButton    m_Button        = null;
    
    ////////////////////////////////////////////////////////////////////////
    // Functions
    ////////////////////////////////////////////////////////////////////////
    
    public void Awake()
    {
        // Setup the button's tap response programmatically.
        m_Button = gameObject.GetComponent<UIButton>();
        if ( null != m_Button )
        {
            // The button calls OnTap on this script by method name, so renaming OnTap breaks the
            // tap.
            m_Button.scriptWithMethodToInvoke = this;
            m_Button.methodToInvoke = "OnTap";
        }
        
        // Keeps the scroll time above zero, so a zero or negative time set in the editor becomes
        // 0.0001 seconds.
        m_ScrollTime = Mathf.Max( m_ScrollTime, Constants.s_SmallDelta );
    }
    
    public IEnumerator Start()
    {
        // Waits one frame so that the list has its items before Count is read.
        yield return null;

        // Clamp the index ranges to be within the actual scroll list's boundaries.
        if ( null != m_ScrollList )
        {
            if ( m_MinScrollListItemIndex < 0 )
            {
                // Minimums below zero become 0.
                m_MinScrollListItemIndex = 0;
            }

            // Update after the scroll list has compiled after at least 1 update.
            if ( m_MaxScrollListItemIndex < 0 )
            {
                // With five items the maximum becomes 4. With an empty list it would be -1, and
                // the next line raises it to the minimum.
                m_MaxScrollListItemIndex = m_ScrollList.Count - 1;
            }

            // Keeps the range from being inverted: a maximum of 1 with a minimum of 3 becomes 3.
            m_MaxScrollListItemIndex = Mathf.Max( m_MaxScrollListItemIndex, m_MinScrollListItemIndex );
        }

        // Start at the beginning.
        ScrollListToItemIndex( m_MinScrollListItemIndex );

        UpdateButtonState();
    }
    
    public void Update()
    {
        UpdateButtonState();
    }
    
    public void OnTap()
    {
        AttemptToScroll();
    }
    
    private int GetScrollListCurrentItemIndex()
    {
        // Returns 0 when no item is snapped, so an unsnapped list is treated as being at the first
        // item.
        int CurrentItemIndex = 0;

        if ( null != m_ScrollList && null != m_ScrollList.SnappedItem )
        {
            CurrentItemIndex = m_ScrollList.SnappedItem.Index;
        }
        
        return CurrentItemIndex;
    }

    private void ScrollListToItemIndex( int ItemIndex )
    {
        if ( null != m_ScrollList )
        {
            m_ScrollList.ScrollToItem( ItemIndex, m_ScrollTime );
        }
    }
    
    private void AttemptToScroll()
    {
        if ( null != m_ScrollList && m_ScrollList.Count > 0 )
        {
            int TargetItemIndex = 0;
            int CurrentItemIndex = GetScrollListCurrentItemIndex();
            
            switch ( m_Direction )
            {
                case Direction.Forward:
                    // Forward moves up by one but no further than the maximum: current 2 with
                    // maximum 3 gives 3, and current 3 stays at 3.
                    TargetItemIndex = Mathf.Min( CurrentItemIndex + 1, m_MaxScrollListItemIndex );
                    break;
                case Direction.Backward:
                    // Backward moves down by one but no lower than the minimum.
                    TargetItemIndex = Mathf.Max( CurrentItemIndex - 1, m_MinScrollListItemIndex );
                    break;
            }

            ScrollListToItemIndex( TargetItemIndex );
        }
    }
    
    private void UpdateButtonState()
    {
        // Show/Hide.
        if ( null != m_ScrollList )
        {
            int CurrentItemIndex = GetScrollListCurrentItemIndex();

            bool IsShowingButton = true;
            // A Backward button is hidden at the minimum and a Forward button at the maximum. Each
            // button only checks its own end.
            if ( ( ( m_MinScrollListItemIndex == CurrentItemIndex ) && m_Direction == Direction.Backward ) ||
                 ( ( m_MaxScrollListItemIndex == CurrentItemIndex ) && m_Direction == Direction.Forward ) )
            {
                IsShowingButton = false;
            }

            // Hide is only called when the visibility actually needs to change, even though this
            // runs every frame.
            if ( IsShowingButton == m_Button.IsHidden() )
            {
                m_Button.Hide( !IsShowingButton );
            }
        }
    }
}
