/*
 * Holds the startup screen until a minimum delay has passed and, when a start scene is set, the
 * "EndAPI:PreloadComplete" message has arrived, then loads that scene. Each path calls Proceed,
 * which acts only once both flags are true, so either may finish first. Start briefly forces
 * landscape when the device reports a portrait or flat orientation.
 */
using UnityEngine;
using System.Collections;

public class QuavaVoStartup : MonoBehaviour
{
	public string 	m_StartScene = string.Empty;
	public int		m_MinimumDelay = 5;
	public bool		m_AllowPortrait = true;
	public bool		m_AllowLandscape = true;
	
	private bool m_Init = false;
	private bool m_DelayElapsed = false;
	private bool m_PreloadComplete = false;
	
	void Awake() 
	{
	}
	
	IEnumerator Start() 
	{
		switch( Input.deviceOrientation )
		{
		case DeviceOrientation.Portrait:
		case DeviceOrientation.PortraitUpsideDown:
		case DeviceOrientation.FaceUp:
		case DeviceOrientation.FaceDown:
			// Landscape is forced for half a second, then rotation is handed back to the device.
			Screen.orientation = ScreenOrientation.LandscapeLeft;
			yield return new WaitForSeconds( 0.5f );
			Screen.orientation = ScreenOrientation.AutoRotation;
			break;
		}
		
		yield return null;
	}

	void OnEnable()
    {
		// The guard runs setup only on the first enable, so re-enabling starts no second delay or
		// listener.
		if( !m_Init )
		{
			if( !string.IsNullOrEmpty( m_StartScene ) )
			{
				Messenger.AddListener( gameObject, "EndAPI:PreloadComplete", OnPreloadComplete );
			}
			else
			{
				// With no start scene there is nothing to preload, so preload counts as done.
				m_PreloadComplete = true;
			}
			StartCoroutine( "StartDelay" );
			m_Init = true;
		}
    }
	
	IEnumerator StartDelay()
	{
		yield return new WaitForSeconds( m_MinimumDelay );
		
		Debug.Log ("delay elapsed");
		
		m_DelayElapsed = true;
		Proceed();
	}
	
	void OnPreloadComplete()
	{
		// Unsubscribing first keeps a repeated message from being handled again.
		Messenger.RemoveListener( gameObject, "EndAPI:PreloadComplete", OnPreloadComplete );
		m_PreloadComplete = true;
		
		Debug.Log ("preload complete");
		Proceed();
	}
	
	void Proceed()
	{
		if( !m_DelayElapsed || !m_PreloadComplete )
		{
			return;
		}
		
		if( !string.IsNullOrEmpty( m_StartScene ) )
		{
			Application.LoadLevel( m_StartScene );
		}
	}
}
