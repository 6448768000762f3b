/*
 * Shows one patient slot: name, birth date, gender, and a color for each organ based on that
 * slot's organ health ratios. Populate checks the slot index, reads each organ's progress value
 * into m_PatientOrganHealthRatios, and fills the texts. It then maps each ratio to a health level
 * and a color and passes both to the organ displays. The new patient button sends the slot index
 * as an "OnRequestNewPatient" request, prompting a Facebook connection first when the player is
 * not logged in.
 */
using UnityEngine;

public class UIPatientDisplay : MonoBehaviour
{
	public SimpleSprite				m_Photo;
	public SpriteText				m_NameSpriteText;
	public SpriteText				m_DateOfBirthSpriteText;
	public SpriteText				m_GenderSpriteText;
	public PackedSprite				m_MouthPackedSprite;
	public PackedSprite				m_StomachPackedSprite;
	public PackedSprite				m_SmallIntestinePackedSprite;
	public PackedSprite				m_ColonPackedSprite;
	public UIPatientOrganDisplay	m_MouthOrganDisplay;
	public UIPatientOrganDisplay	m_StomachOrganDisplay;
	public UIPatientOrganDisplay	m_SmallIntestineOrganDisplay;
	public UIPatientOrganDisplay	m_ColonOrganDisplay;
	public UIButton					m_NewPatientButton;
	
	public float					m_LowHealthRatio;
	public Color					m_LowHealthColor				= Color.black;
	
	public float					m_MediumHealthRatio;
	public Color					m_MediumHealthColor				= Color.black;
	
	public float					m_HighHealthRatio;
	public Color					m_HighHealthColor				= Color.black;
	
	/// <summary>
	/// Stays -1 until Populate receives a valid index; the organ lookups and the new patient
	/// request use this value.
	/// </summary>
	private int						m_PatientIndex					= -1;
	
	/// <summary>
	/// One ratio per organ, indexed by organ index. It is rebuilt on each Populate before any
	/// health or color lookup reads it.
	/// </summary>
	private float[]					m_PatientOrganHealthRatios;
	
	public void Awake()
	{
		if(null != m_NewPatientButton)
		{
			m_NewPatientButton.scriptWithMethodToInvoke	= this;
			m_NewPatientButton.methodToInvoke			= "OnTapNewPatientButton";
		}
	}
	
	public void Populate(int PatientIndex, PatientData CurrentPatientData)
	{
		// An index outside 0 to s_NumPatients - 1 leaves the display unchanged.
		if((PatientIndex >= 0) &&
		   (PatientIndex < GameConstants.s_NumPatients))
		{
			m_PatientIndex					= PatientIndex;

			GetPatientOrganHealthRatios(out m_PatientOrganHealthRatios);
			
			if(null != CurrentPatientData)
			{
				if(null != m_NameSpriteText)
				{
					if(string.IsNullOrEmpty(CurrentPatientData.m_Name))
					{
						m_NameSpriteText.Text			= GameConstants.s_UnknownString;
					}
					else
					{
						m_NameSpriteText.Text			= CurrentPatientData.m_Name;
					}
				}
				
				if(null != m_DateOfBirthSpriteText)
				{
					// The unknown date, which the Facebook friend list stores when no birthday
					// could be parsed, is shown as the unknown string instead of a date.
					if(GameConstants.s_UnknownDate == CurrentPatientData.m_DateOfBirth)
					{
						m_DateOfBirthSpriteText.Text	= GameConstants.s_UnknownString;
					}
					else
					{
						m_DateOfBirthSpriteText.Text	= CurrentPatientData.m_DateOfBirth.ToShortDateString();
					}
					m_DateOfBirthSpriteText.Unclip();
				}
				
				if(null != m_GenderSpriteText)
				{
					if(string.IsNullOrEmpty(CurrentPatientData.m_Gender))
					{
						m_GenderSpriteText.Text			= GameConstants.s_UnknownString;
					}
					else
					{
						m_GenderSpriteText.Text			= CurrentPatientData.m_Gender;
					}
					m_GenderSpriteText.Unclip();
				}
				// Each color is computed even when its sprite is missing, because the organ
				// displays below also receive it.
				Color mouthColor = GetPatientOrganHealthColor(GameConstants.EOrganIndex.Mouth);
				if(null != m_MouthPackedSprite)
				{
					m_MouthPackedSprite.Color			= mouthColor;
				}
				Color stomachColor = GetPatientOrganHealthColor(GameConstants.EOrganIndex.Stomach);
				if(null != m_StomachPackedSprite)
				{
					m_StomachPackedSprite.Color			= stomachColor;
				}
				Color intestineColor = GetPatientOrganHealthColor(GameConstants.EOrganIndex.SmallIntestine);
				if(null != m_SmallIntestinePackedSprite)
				{
					m_SmallIntestinePackedSprite.Color	= intestineColor;
				}
				Color colonColor = GetPatientOrganHealthColor(GameConstants.EOrganIndex.Colon);
				if(null != m_ColonPackedSprite)
				{
					m_ColonPackedSprite.Color			= colonColor;
				}
				
				if(null != m_MouthOrganDisplay)
				{	
					m_MouthOrganDisplay.Populate(m_PatientIndex, GameConstants.EOrganIndex.Mouth, mouthColor, GetPatientOrganHealth(GameConstants.EOrganIndex.Mouth));
				}
				
				if(null != m_StomachOrganDisplay)
				{	
					m_StomachOrganDisplay.Populate(m_PatientIndex, GameConstants.EOrganIndex.Stomach, stomachColor, GetPatientOrganHealth(GameConstants.EOrganIndex.Stomach));
				}
				
				if(null != m_SmallIntestineOrganDisplay)
				{	
					m_SmallIntestineOrganDisplay.Populate(m_PatientIndex, GameConstants.EOrganIndex.SmallIntestine, intestineColor, GetPatientOrganHealth(GameConstants.EOrganIndex.SmallIntestine));
				}
				
				if(null != m_ColonOrganDisplay)
				{	
					m_ColonOrganDisplay.Populate(m_PatientIndex, GameConstants.EOrganIndex.Colon, colonColor, GetPatientOrganHealth(GameConstants.EOrganIndex.Colon));
				}
			}
		}
	}
	
	private void OnTapNewPatientButton()
	{
		if(SocialNetworkInterface.IsLoggedInToFacebook)
		{
			RequestNewPatient();
		}
		else
		{
			MonoBehaviour	scriptWithMethodToInvoke		= this;
			string			methodToInvokeWhenConnected		= "RequestNewPatient";
			
			// Passes this script and a method name, so the connect prompt's listener can call
			// RequestNewPatient back once connected.
			Messenger<MonoBehaviour, string>.BroadcastToAllListeners("FacebookPromptConnectWithCallback", ref scriptWithMethodToInvoke, ref methodToInvokeWhenConnected);
		}
	}

	private void RequestNewPatient()
	{
		int patientIndex	= m_PatientIndex;
		
		// Copied into a local because the broadcast takes its argument by ref.
		Messenger<int>.BroadcastToAllListeners("OnRequestNewPatient", ref patientIndex);
	}
	
	/// <summary>
	/// Any organ whose option is not found keeps a ratio of 0, because the new array starts zeroed.
	/// </summary>
	private void GetPatientOrganHealthRatios(out float[] PatientOrganHealthRatios)
	{
		PatientOrganHealthRatios	= new float[GameConstants.s_NumOrgans];
		
		for(int organIndex = 0; organIndex < GameConstants.s_NumOrgans; ++organIndex)
		{
			EndGamesAPIModels.Option	currentPatientOrganHealthOption;
			
			EndGamesAPIUtilities.GetOption(GameConstants.s_PatientOrganHealthOptionIDs[m_PatientIndex, organIndex], out currentPatientOrganHealthOption);
			if(null != currentPatientOrganHealthOption)
			{
				PatientOrganHealthRatios[organIndex]	= currentPatientOrganHealthOption.UserValues.Progress;
			}
		}
	}

	/// <summary>
	/// Thresholds are tested from high to low. Example with low 0.2, medium 0.5 and high 0.8: a
	/// ratio of 0.9 is Good, 0.6 is Medium, 0.3 is Low and 0.1 is Unknown.
	/// </summary>
	private GameConstants.EOrganHealth GetPatientOrganHealth(GameConstants.EOrganIndex OrganIndex)
	{
		float	patientOrganHealthRatio	= m_PatientOrganHealthRatios[(int)OrganIndex];
		
		if(patientOrganHealthRatio >= m_HighHealthRatio)
		{
			return(GameConstants.EOrganHealth.Good);
		}
		else if(patientOrganHealthRatio >= m_MediumHealthRatio)
		{
			return(GameConstants.EOrganHealth.Medium);
		}
		else if(patientOrganHealthRatio >= m_LowHealthRatio)
		{
			return(GameConstants.EOrganHealth.Low);
		}
		else
		{
			return(GameConstants.EOrganHealth.Unknown);
		}
	}
	
	/// <summary>
	/// Organ indices at or beyond s_NumOrgans, and the Unknown level, both give black.
	/// </summary>
	private Color GetPatientOrganHealthColor(GameConstants.EOrganIndex OrganIndex)
	{
		if((int)OrganIndex < GameConstants.s_NumOrgans)
		{
			GameConstants.EOrganHealth	patientOrganHealth		= GetPatientOrganHealth(OrganIndex);
		
			switch(patientOrganHealth)
			{
			case GameConstants.EOrganHealth.Low:
				{
					return(m_LowHealthColor);
				}
			
			case GameConstants.EOrganHealth.Medium:
				{
					return(m_MediumHealthColor);
				}
			
			case GameConstants.EOrganHealth.Good:
				{
					return(m_HighHealthColor);
				}
			
			default:
				{
					break;
				}
			}
		}
		
		return(Color.black);
	}
}
