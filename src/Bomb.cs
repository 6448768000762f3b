/*
 * Kills every Victim within m_Radius on the chosen layers when the message named by m_FireMessage
 * reaches its object. With no message name it never listens and so never fires.
 */
using UnityEngine;
using System;

public class Bomb : MonoBehaviour
{
	public float 	m_Radius		= 10.0f;
	public		  	LayerMask		m_AffectedLayers;
	public	  	  	string 			m_FireMessage;
	public		  	BasicEffect		m_UseBasicEffect;

	private Transform m_Transform;
	
	public void Awake()
	{
		m_Transform = gameObject.transform;
	}

	public void Start()
	{
	}
	
	public void OnEnable()
	{
		if( !String.IsNullOrEmpty( m_FireMessage ) )
		{
			Messenger.AddListener( gameObject, m_FireMessage, OnFire );
		}
	}
	
	public void OnDisable()
	{
		if( !String.IsNullOrEmpty( m_FireMessage ) )
		{
			Messenger.RemoveListener( gameObject, m_FireMessage, OnFire );
		}
	}
	
	public void Update()
	{
	}
	
	private void OnFire()
	{
		Fire();
	}
	
	private void Fire()
	{
		BasicEffect.PlayEffect( gameObject, m_UseBasicEffect );
		// The effect plays even when the radius is zero or negative, but then nothing is hit.
		if( m_Radius > 0.0f )
		{
			Collider[] overlapColliders = Physics.OverlapSphere( m_Transform.position, m_Radius, m_AffectedLayers );
			foreach( Collider affectedCollider in overlapColliders )
			{
				if( null != affectedCollider )
				{
					Victim victim = affectedCollider.gameObject.GetComponent<Victim>();
					if( null != victim )
					{
						HitPoints hitPoints = victim.GetHitPoints();
						if( null != hitPoints )
						{
							// Colliders without a Victim or hit points are skipped. Matching
							// victims are finished outright rather than damaged.
							hitPoints.Deathblow();
						}
					}
				}
			}
		}
	}
}
