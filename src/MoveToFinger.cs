/*
 * Jumps the object to the world point under each finger press while keeping its distance from the
 * main camera along z. It listens only while enabled.
 */
using UnityEngine;

public class MoveToFinger : MonoBehaviour
{
	void OnEnable()
	{
		FingerGestures.OnFingerDown += OnFingerDown;
	}
	
	void OnDisable()
	{
		FingerGestures.OnFingerDown -= OnFingerDown;
	}
	
	void OnFingerDown( int fingerIndex, Vector2 fingerPos )
	{
		transform.position = GetWorldPos( fingerPos );
	}

	private Vector3 GetWorldPos( Vector2 screenPos )
	{
		Camera mainCamera = Camera.main;

		return mainCamera.ScreenToWorldPoint( new Vector3( screenPos.x, screenPos.y,
				Mathf.Abs( transform.position.z - mainCamera.transform.position.z ) ) );
	}

}
