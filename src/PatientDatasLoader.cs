/*
 * Seeds the patient store when it reports new records. On Start it asks whether any slot was just
 * created. If so, it overwrites every slot with the inspector-set name, birth date and gender,
 * using an empty photo URL and a Facebook ID of -1.
 */
using UnityEngine;

public class PatientDatasLoader : MonoBehaviour
{
	[System.Serializable]
	public class InitialPatientData
	{
		public string m_Name		= "Patient McPatient";
		public string m_DateOfBirth	= "MM/DD/YYYY";
		public string m_Gender		= "male";
	}	
	
	/// <summary>
	/// Each entry is read by index up to s_NumPatients, so the array needs at least that many
	/// filled entries.
	/// </summary>
	public InitialPatientData[]	m_InitialPatientDatas = new InitialPatientData[GameConstants.s_NumPatients];
	
	// Methods
	
	public void Start()
	{
		GameObject	PatientDatasGameObject = PatientDatas.GetPatientDatasGameObject();
		bool		IsNew = false;
		Messenger<bool>.Broadcast(PatientDatasGameObject, "PatientDatasGetIsNew", ref IsNew);
			
		if (IsNew)
		{
			for (int Index = 0; Index < GameConstants.s_NumPatients; ++Index)
			{
				AddInitialPatientData(Index, m_InitialPatientDatas[Index]);
			}
		}	
	}
	
	private void AddInitialPatientData(int Index, InitialPatientData NewInitialPatientData)
	{
		// The birth date is written month first, whatever the device's locale
		System.DateTime DateOfBirth;
		if (!System.DateTime.TryParse(NewInitialPatientData.m_DateOfBirth, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateOfBirth))
		{
			// An unparsable string, such as the default "MM/DD/YYYY", becomes the unknown date.
			DateOfBirth = GameConstants.s_UnknownDate;
		}
		PatientData NewPatientData = new PatientData(NewInitialPatientData.m_Name, DateOfBirth, NewInitialPatientData.m_Gender, string.Empty, -1L);
		// Each broadcast makes the store save all slots.
		Messenger<int, PatientData>.Broadcast(PatientDatas.GetPatientDatasGameObject(), "SetPatientData", ref	Index, ref NewPatientData);
	}
}
