using UnityEngine;

public class DisableIfLowFPS : MonoBehaviour
{
	public float	m_MinFPSRequired = 15.0f;

	public void Awake()
	{
	}

	// Update is called once per frame
	public void Update()
	{
		// Disable this gameobject/zone if our FPS are too low
		float CurrentFPS = FPSMonitor.GetFPSMonitor().GetFPS();
		if( CurrentFPS < m_MinFPSRequired )
		{
			Utilities.Log( gameObject, "Disabling due to FPS (" + CurrentFPS.ToString( "F2" ) + ") < " + m_MinFPSRequired.ToString( "F2" ) );
			gameObject.SetActiveRecursively( false );
		}
	}
}
