/*
 * Stops every clip on the Animation while a "PauseWorld" true message is in effect and resumes it
 * on false; the listener is attached only while enabled.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class PausableAnimation : MonoBehaviour
{
	// Variables
	
	private Animation	m_Animation;
	
	// Methods
	
	public void Awake()
	{
		m_Animation = gameObject.GetComponent<Animation>();
	}
	
	public void OnEnable() 
	{
		Messenger<bool>.AddListener(gameObject, "PauseWorld", OnPauseWorld);
	}
	
	public void OnDisable() 
	{
		Messenger<bool>.RemoveListener(gameObject, "PauseWorld", OnPauseWorld);
	}
	
	public void Update()
	{
	}
	
	private void OnPauseWorld(ref bool IsPaused)
	{
		// Resuming sets speed 1, so any custom speed a state had before the pause is replaced.
		float NormalizedSpeed = IsPaused ? 0.0f : 1.0f;

		foreach (AnimationState AnimStateLooper in m_Animation)
		{
			AnimStateLooper.speed = NormalizedSpeed;
		}
	}
}
