/*
 * Pins the object's height to m_Y every frame, keeping its x and z.
 */
using UnityEngine;

public class LockPositionToY : MonoBehaviour
{
	public float m_Y;

	private Transform m_Transform;

	public void Awake()
	{
		m_Transform = gameObject.transform;
	}

	public void Update()
	{
		m_Transform.position = new Vector3(m_Transform.position.x, m_Y, m_Transform.position.z);
	}
}
