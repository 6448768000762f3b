/*
 * Shows the population count as text built from the SpriteText's starting text, which serves as a
 * format template. The text is set once on Start and again each time the base class reports a
 * change in the count.
 */
using UnityEngine;

/// <summary>
/// Responsible for a Population Counter UI element that should update as the population count changes.
/// </summary>
[RequireComponent( typeof( SpriteText ) )]
public class UIPopulationCounter : PopulationCounter
{
    private SpriteText  m_SpriteText                = null;
    private string      m_SpriteTextOriginalText    = null;

    ////////////////////////////////////////////////////////////////////////
    // Functions
    ////////////////////////////////////////////////////////////////////////
    
    public override void Awake()
    {
        base.Awake();
        
        m_SpriteText = gameObject.GetComponent<SpriteText>();
        // Captured once so that each update formats from the template, such as "Cells: {0}",
        // instead of from the last output.
        m_SpriteTextOriginalText = m_SpriteText.Text;
    }

    public override void Start()
    {
        base.Start();
        
        UpdateSpriteText();
    }

    protected override void OnPopulationCountChanged( int CountDelta )
    {
        // The base class is called first so that m_PopulationCount already includes the change
        // when the text is formatted.
        base.OnPopulationCountChanged( CountDelta );
        
        UpdateSpriteText();
    }

    private void UpdateSpriteText()
    {
        // With the template "Cells: {0}" and a count of 12, the text becomes "Cells: 12".
        m_SpriteText.Text = string.Format( m_SpriteTextOriginalText, m_PopulationCount );
    }
}
