/*
 * Shows up to four patients in a scroll list, each with details and a photo. Start fills the list
 * once from patient data that is fetched by broadcasting a request to the patient data object. A
 * "PatientDisplayListUpdatePatientData" message received while enabled refreshes a single row by
 * index. Photos start with the loading texture, are downloaded by a coroutine, and are swapped in
 * when the download succeeds; a patient with no photo URL gets the stock texture instead. Row
 * position in the list always equals patient index, which is how later updates find their row.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A UI wrapper around our UIScrollList that scrollable displays the player's
/// list of patients for them to select from.
/// </summary>
[RequireComponent(typeof(UIScrollList))]
public class UIPatientDisplayList : MonoBehaviour
{
    public UIPatientDisplay    m_PatientDisplayPrefab  = null;
    /// <summary>
    /// Length of the photo sprite's longer side; the shorter side is scaled from this to keep the
    /// texture's aspect ratio.
    /// </summary>
    public float               m_PatientPhotoSideSize  = 1f;
    public Texture2D           m_StockPhotoTexture     = null;
    public Texture2D           m_LoadingTexture        = null;

    private UIScrollList       m_ScrollList = null;
    private PatientData[]      m_PhotoPatientDatas = new PatientData[GameConstants.s_NumPatients];   // whose photo each row shows or awaits

    ////////////////////////////////////////////////////////////////////////
    // Functions
    ////////////////////////////////////////////////////////////////////////
    
    public void Awake()
    {
        // Cached here so Start, message handlers and coroutines can all use it.
        m_ScrollList = gameObject.GetComponent<UIScrollList>();
    }

    public void Start()
    {
        BuildList();
    }

    public void OnEnable()
    {
        // Registered per enable so that refresh messages are only handled while the list is
        // active; OnDisable removes the same handler.
        Messenger<int>.AddListener( gameObject, "PatientDisplayListUpdatePatientData", OnPatientDisplayListUpdatePatientData );
    }

    public void OnDisable()
    {
        Messenger<int>.RemoveListener( gameObject, "PatientDisplayListUpdatePatientData", OnPatientDisplayListUpdatePatientData );
    }

    public void OnPatientDisplayListUpdatePatientData( ref int PatientIndex )
    {
        // Only indices 0 to 3 have rows, matching the cap in BuildList, so other indices are
        // ignored.
        if ( PatientIndex >= 0 && PatientIndex < GameConstants.s_NumPatients )
        {
            PatientData TargetPatientData = null;
            // The patient data comes back through the ref argument and stays null if no listener
            // fills it in.
            GetPatientData( PatientIndex, ref TargetPatientData );

            UIPatientDisplay TargetPatientDisplay = GetPatientDisplay( PatientIndex );
            if ( null != TargetPatientDisplay )
            {
                TargetPatientDisplay.Populate( PatientIndex, TargetPatientData );
                PopulatePatientPhoto( PatientIndex, TargetPatientData );
            }
        }
    }

    private UIPatientDisplay GetPatientDisplay( int PatientIndex )
    {
        // Works only because BuildList adds rows in patient order, so list item N shows patient N.
        return ( PatientIndex >= 0 && PatientIndex < GameConstants.s_NumPatients ) ? m_ScrollList.GetItem( PatientIndex ).gameObject.GetComponent<UIPatientDisplay>() : null;
    }

    private void GetPatientData( int PatientIndex, ref PatientData RetrievedPatientData )
    {
        // The request goes to the patient data object, and the answer is written into
        // RetrievedPatientData by the listener through the ref parameter.
        Messenger<int, PatientData>.Broadcast( PatientDatas.GetPatientDatasGameObject(), "GetPatientData", ref PatientIndex, ref RetrievedPatientData );
    }

    private void GetPatientDatas( ref List<PatientData> RetrievedPatientDatas )
    {
        PatientData[] PatientDatasArray = null;

        Messenger<PatientData[]>.Broadcast( PatientDatas.GetPatientDatasGameObject(), "GetPatientDatas", ref PatientDatasArray );

        // The array is copied into a new list, so changes to the list do not affect the array that
        // was returned; no answer leaves no list.
        RetrievedPatientDatas = ( null != PatientDatasArray ) ? new List<PatientData>( PatientDatasArray ) : null;
    }
    
    private UIPatientDisplay AddPatientDisplay()
    {
        // The scroll list creates a new row from the prefab and owns it; the row's
        // UIPatientDisplay component is returned for filling in.
        IUIListObject TheNewListItem = m_ScrollList.CreateItem( m_PatientDisplayPrefab.gameObject );
        return TheNewListItem.gameObject.GetComponent<UIPatientDisplay>();
    }
    
    private void ApplyPatientPhotoTexture( int PatientIndex, Texture2D PhotoTexture )
    {
        if ( PatientIndex >= 0 && PatientIndex < GameConstants.s_NumPatients )
        {
            UIPatientDisplay TargetPatientDisplay = GetPatientDisplay( PatientIndex );
	        // A missing texture leaves the current photo unchanged.
	        if ( null != TargetPatientDisplay.m_Photo && null != PhotoTexture )
	        {
	            SimpleSprite Sprite = TargetPatientDisplay.m_Photo;
	            if ( null != Sprite )
	            {
	                Sprite.SetTexture( PhotoTexture );

	                // Shows the whole texture, whatever UVs the sprite had before.
	                Sprite.SetUVs( new Rect( 0, 0, 1, 1 ) );
	                
	                float SpriteWidth   = 0;
	                float SpriteHeight  = 0;
	                
	                // The longer side gets m_PatientPhotoSideSize. For example, a 200x100 texture
	                // with side size 1 gives width 1 and height 0.5. A square texture takes the
	                // else branch and becomes 1 by 1.
	                if ( PhotoTexture.width > PhotoTexture.height )
	                {
	                    SpriteWidth = m_PatientPhotoSideSize;
	                    SpriteHeight = m_PatientPhotoSideSize * ( ( float )PhotoTexture.height / PhotoTexture.width );
	                }
	                else
	                {
	                    SpriteWidth = m_PatientPhotoSideSize * ( ( float )PhotoTexture.width / PhotoTexture.height );
	                    SpriteHeight = m_PatientPhotoSideSize;
	                }
	                
	                Sprite.SetSize( SpriteWidth, SpriteHeight );
	            }
	        }
	    }
    }
    
    private IEnumerator LoadPatientPhotoTexture( int PatientIndex, PatientData TargetPatientData )
    {
        if ( TargetPatientData != null )
        {
            WWW PhotoURL = new WWW( TargetPatientData.m_PhotoURL );
            // Yielding the WWW suspends the coroutine until the download finishes or fails.
            yield return PhotoURL;
            
            // check for errors
            if ( !string.IsNullOrEmpty( PhotoURL.error ) )
            {
                // On failure the loading texture stays on the photo.
                Utilities.LogError( gameObject, PhotoURL.error );
            }
            else if ( TargetPatientData == m_PhotoPatientDatas[ PatientIndex ] )
            {
                // Let's load and apply this texture, unless the row has shown another patient since.
                ApplyPatientPhotoTexture( PatientIndex, PhotoURL.texture );
            }
            
            // Cleanup NOW
            PhotoURL.Dispose();
        }
    }
    
    private void PopulatePatientPhoto( int PatientIndex, PatientData TargetPatientData )
    {
        m_PhotoPatientDatas[ PatientIndex ] = TargetPatientData;
        if ( null != TargetPatientData && !string.IsNullOrEmpty( TargetPatientData.m_PhotoURL ) )
        {
            // Set our loading texture, load the texture over the net, then swap to it.
            ApplyPatientPhotoTexture( PatientIndex, m_LoadingTexture );
            
            // The download runs over later frames, so this method returns while the loading
            // texture is still showing.
            StartCoroutine( LoadPatientPhotoTexture( PatientIndex, TargetPatientData ) );
        }
        else
        {
            // No patient, or an empty or null URL, means there is nothing to download, so the stock
            // photo is used.
            ApplyPatientPhotoTexture( PatientIndex, m_StockPhotoTexture );
        }
    }
    
    private void BuildList()
    {
        m_ScrollList.ClearList( true );
        
        // Get the current patient data.
        List<PatientData> PatientDatas = null;
        // Filled by the broadcast reply.
        GetPatientDatas( ref PatientDatas );

        // Build the list of patient displays.
        if ( PatientDatas != null &&
             null != m_PatientDisplayPrefab )
        {
            // At most four rows are built: seven patients give rows 0 to 3, and two patients give
            // rows 0 and 1.
            int NumDisplaysToShow = Mathf.Min( PatientDatas.Count, GameConstants.s_NumPatients );
            for ( int DisplayIndex = 0 ; DisplayIndex < NumDisplaysToShow ; ++ DisplayIndex )
            {
                UIPatientDisplay NewPatientDisplay = AddPatientDisplay();
                if ( null != NewPatientDisplay )
                {
                    // The loop index is both the row position and the patient index, which keeps
                    // GetPatientDisplay's lookup valid.
                    NewPatientDisplay.Populate( DisplayIndex, PatientDatas[ DisplayIndex ] );
                    PopulatePatientPhoto( DisplayIndex, PatientDatas[ DisplayIndex ] );
                }
            }
        }
    }
}
