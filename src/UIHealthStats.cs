/*
 * Shows a health ratio in this object's SpriteText whenever a "HealthStatsChanged" message arrives
 * while the object is enabled. The ratio is formatted into the text's original content, which
 * Awake saves as the format string.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(SpriteText))]
public class UIHealthStats : MonoBehaviour
{
	private SpriteText	m_HealthRatioSpriteText;
	
	private string		m_HealthRatioSpriteTextOriginalText;
	
	public void Awake()
	{
		m_HealthRatioSpriteText	= gameObject.GetComponent<SpriteText>();
		
		m_HealthRatioSpriteTextOriginalText	= m_HealthRatioSpriteText.Text;
	}
	
	public void Start()
	{
	}
	
	public void OnEnable()
	{
		Messenger<HealthStats.HealthStatsContainer>.AddListener(gameObject, "HealthStatsChanged", OnHealthStatsChanged);
	}
	
	public void OnDisable()
	{
		Messenger<HealthStats.HealthStatsContainer>.RemoveListener(gameObject, "HealthStatsChanged", OnHealthStatsChanged);
	}
	
	private void OnHealthStatsChanged(ref HealthStats.HealthStatsContainer HealthStats)
	{
		UpdateHealthRatioSpriteText(HealthStats.m_HealthRatio);
	}
	
	private void UpdateHealthRatioSpriteText(float HealthRatio)
	{
		// The saved template keeps its placeholder, so each update replaces the previous value
		// instead of formatting text that was already formatted.
		m_HealthRatioSpriteText.Text	= String.Format(m_HealthRatioSpriteTextOriginalText, HealthRatio);
	}
}
