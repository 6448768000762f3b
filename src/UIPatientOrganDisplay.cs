/*
 * Shows one organ's health for one patient as coloured text and, when tapped, makes that patient
 * and organ the current selection. Populate stores the indices and sets the text. OnTap later
 * passes the stored indices to HealthStats.
 */
using UnityEngine;

/// <summary>
/// A class that displays a patient's organ in the Organ Box UI.
/// </summary>
public class UIPatientOrganDisplay : MonoBehaviour
{
    public SpriteText m_OrganHealthSpriteText   = null;
    
    /// <summary>
    /// Text shown for each organ health level, chosen in GetPatientOrganHealthString.
    /// </summary>
    public string m_LowHealthString     = "Low";
    public string m_MediumHealthString  = "Medium";
    public string m_HighHealthString    = "Good";
    
    /// <summary>
    /// Stays -1, and the organ index stays Count, until Populate receives a valid value, so a tap
    /// before then passes these defaults on.
    /// </summary>
    private int m_PatientIndex          = -1;
    private GameConstants.EOrganIndex m_OrganIndex = GameConstants.EOrganIndex.Count;

    ////////////////////////////////////////////////////////////////////////
    // Functions
    ////////////////////////////////////////////////////////////////////////
    
    public void Awake()
    {
    }

    public void Populate( int PatientIndex, GameConstants.EOrganIndex OrganIndex, Color OrganHealthColor, GameConstants.EOrganHealth PatientOrganHealth )
    {
        // An out-of-range index keeps the value from the previous Populate call instead of
        // overwriting it.
        if ( PatientIndex >= 0 && PatientIndex < GameConstants.s_NumPatients )
        {
            m_PatientIndex = PatientIndex;
        }
        
        if ( OrganIndex < GameConstants.EOrganIndex.Count )
        {
            m_OrganIndex = OrganIndex;
        }
        
        if ( null != m_OrganHealthSpriteText )
        {
            m_OrganHealthSpriteText.Color   = OrganHealthColor;
            m_OrganHealthSpriteText.Text    = GetPatientOrganHealthString( PatientOrganHealth );
            // Runs after the text and colour are set, so the newly set text is affected.
            m_OrganHealthSpriteText.Unclip();
        }
    }
    
    public void OnTap()
    {
        // Tapping selects this patient and organ in HealthStats, using whatever Populate last
        // stored.
        HealthStats.SetCurrentPatientIndex( m_PatientIndex );
        HealthStats.SetCurrentOrganIndex( m_OrganIndex );
    }

    private string GetPatientOrganHealthString( GameConstants.EOrganHealth PatientOrganHealth )
    {
        string PatientOrganHealthString = string.Empty;

        switch ( PatientOrganHealth )
        {
            case GameConstants.EOrganHealth.Low:
                PatientOrganHealthString = m_LowHealthString;
                break;
            case GameConstants.EOrganHealth.Medium:
                PatientOrganHealthString = m_MediumHealthString;
                break;
            case GameConstants.EOrganHealth.Good:
                PatientOrganHealthString = m_HighHealthString;
                break;
            // Any health value without a case gives an empty string, so the label becomes blank.
            default:
                break;
        }

        return PatientOrganHealthString;
    }
}
