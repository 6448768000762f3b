/*
 * Holds one patient's name, birth date, gender, photo URL and Facebook ID, and serializes them
 * through ISerializable under a version tag. The serialization constructor reads each field in its
 * own try block and falls back to the same unknown defaults the parameterless constructor uses.
 * Fields added in a later version are read only when the stored version is high enough, so data
 * saved by an older version still loads.
 */
using System;
using UnityEngine;
using System.Runtime.Serialization;

[Serializable]
public class PatientData : ISerializable
{	
	// Constants
	
	public const string s_PreferencesKey = "PatientData";
	
	/// <summary>
	/// Written by GetObjectData; the deserializing constructor reads the Facebook ID only when the
	/// stored version is at least 1.
	/// </summary>
	private const int s_Version = 1;
	private const string s_VersionTag = "PatientDataVersion";
	private const string s_NameTag = "Name";
	private const string s_DateOfBirthTag = "DateOfBirth";
	private const string s_GenderTag = "Gender";
	private const string s_PhotoURLTag = "PhotoURL";
	private const string s_FacebookFriendIDTag = "FacebookFriendID";
	
	// Serialized variables
	
	public string 	m_Name 			= GameConstants.s_UnknownString;
	public DateTime m_DateOfBirth 	= GameConstants.s_UnknownDate;
	public string 	m_Gender		= GameConstants.s_UnknownString;
	public string	m_PhotoURL		= string.Empty;
	public long		m_FacebookID	= -1L;
	
	// Constructors
	
	public PatientData()
	{
		m_Name 				= GameConstants.s_UnknownString;
		m_DateOfBirth 		= GameConstants.s_UnknownDate;
		m_Gender			= GameConstants.s_UnknownString;
		m_PhotoURL			= string.Empty;
		m_FacebookID		= -1L;
	}
	
	/// <summary>
	/// string.Copy throws on null, so Name, Gender and PhotoURL must all be non-null.
	/// </summary>
	public PatientData(string Name, DateTime DateOfBirth, string Gender, string PhotoURL, long FacebookFriendID)
	{
		m_Name 			= string.Copy(Name);
		m_DateOfBirth 	= DateOfBirth;
		m_Gender		= string.Copy(Gender);
		m_PhotoURL		= string.Copy(PhotoURL);
		m_FacebookID	= FacebookFriendID;
	}
	
	public PatientData(PatientData SourcePatientData)
	{
		m_Name 			= string.Copy(SourcePatientData.m_Name);
		m_DateOfBirth 	= SourcePatientData.m_DateOfBirth;
		m_Gender			= string.Copy(SourcePatientData.m_Gender);
		m_PhotoURL		= string.Copy(SourcePatientData.m_PhotoURL);
		m_FacebookID	= SourcePatientData.m_FacebookID;
	}
	
	public PatientData(SerializationInfo Info, StreamingContext Context)
	{	
		// If the version entry is missing, the error is logged and Version stays 0, so the
		// version-0 fields are still read.
		int	Version = 0;
		try
	   	{
			Version = (int)Info.GetValue(s_VersionTag, typeof(int));
		}
		catch (Exception)
		{
			Debug.LogError("No version found in PatientData!");
		}
		
		// A stored version of 0 or more reads these four fields; a missing entry for any of them
		// leaves its unknown default.
		if (Version >= 0)
		{
			try
		   	{
				m_Name	= Info.GetString(s_NameTag);
			}
			catch (Exception)
			{
				m_Name = GameConstants.s_UnknownString;
			}
		
			try
		   	{
				m_DateOfBirth = Info.GetDateTime(s_DateOfBirthTag);
			}
			catch (Exception)
			{
				m_DateOfBirth = GameConstants.s_UnknownDate;
			}
		
			try
		   	{
				m_Gender = Info.GetString(s_GenderTag);
			}
			catch (Exception)
			{
				m_Gender = GameConstants.s_UnknownString;
			}
			
			try
		   	{
				m_PhotoURL = Info.GetString(s_PhotoURLTag);
			}
			catch (Exception)
			{
				m_PhotoURL = string.Empty;
			}
		}
		
		// For example, data stored with version 0 skips this block, so m_FacebookID keeps its
		// field initializer of -1.
		if (Version >= 1)
		{
			try
		   	{
				m_FacebookID = Info.GetInt64(s_FacebookFriendIDTag);
			}
			catch (Exception)
			{
				m_FacebookID = -1L;
			}
		}
	}

	// ISerializable methods
	
	public void GetObjectData(SerializationInfo Info, StreamingContext Context)
	{
		// Always writes the current version together with every field, so the next load reads all
		// of them.
		Info.AddValue(s_VersionTag, 			s_Version);
		Info.AddValue(s_NameTag, 				m_Name);
		Info.AddValue(s_DateOfBirthTag, 		m_DateOfBirth);
		Info.AddValue(s_GenderTag, 				m_Gender);
		Info.AddValue(s_PhotoURLTag, 			m_PhotoURL);
		Info.AddValue(s_FacebookFriendIDTag, 	m_FacebookID);
	}
	
	// Overriden methods
	
	public override string ToString()
	{
		// The photo URL is left out of this text.
		return string.Format("Name: {0}, DOB: {1}, Gender: {2}, FacebookFriendID: {3}", m_Name, m_DateOfBirth.ToShortDateString(), m_Gender, m_FacebookID);
	}
}
