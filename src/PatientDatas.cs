/*
 * Keeps GameConstants.s_NumPatients patient records on a single persistent GameObject that is
 * created on first request. Each record is loaded from and saved to its own key, formed from
 * PatientData.s_PreferencesKey plus the index. Other code fetches the object through
 * GetPatientDatasGameObject and broadcasts load, save, get and set messages to it. Handlers are
 * registered before the first load, so requests work as soon as setup returns. m_IsNew reports
 * whether any record had to be created, so a caller can fill in starting data.
 */
using System;
using UnityEngine;

public class PatientDatas : MonoBehaviour
{
	// Constants
	
	private const string	s_GameObjectName	= "PatientDatas";
	
	// Variables
	
	protected bool	m_AreMessageHandlersRegistered = false;
	
	/// <summary>
	/// Set true when any slot fails to load; this class never clears it.
	/// </summary>
	private bool			m_IsNew			= false;
	private PatientData[]	m_PatientDatas	= new PatientData[GameConstants.s_NumPatients];
	
	// Static odds and ends
	
	private static GameObject	s_PatientDatasGameObject	= null;
	
	public static void SetUpPatientDatasGameObject()
	{
		if (null == s_PatientDatasGameObject)
		{
			// Adds Persistent, then this component, then registers handlers and loads, in that
			// order.
			s_PatientDatasGameObject = new GameObject(s_GameObjectName);
			s_PatientDatasGameObject.AddComponent<Persistent>();
			PatientDatas ThisPatientDatas = s_PatientDatasGameObject.AddComponent<PatientDatas>();
			ThisPatientDatas.RegisterMessageHandlers();
			ThisPatientDatas.LoadPatientDatas();
		}
	}
	
	public static GameObject GetPatientDatasGameObject()
	{
		if (null == s_PatientDatasGameObject)
		{
			SetUpPatientDatasGameObject();
		}
		
		return s_PatientDatasGameObject;
	}
	
	// Unity methods
	
	public void OnDestroy()
	{
		// Saves before unregistering, so the last state is written when the object goes away.
		SavePatientDatas();
		UnregisterMessageHandlers();
	}
	
	// Message handler registration
	
	protected virtual void RegisterMessageHandlers()
	{
		if (!m_AreMessageHandlersRegistered)
		{
			Messenger.AddListener(gameObject, "PatientDatasLoad", OnPatientDatasLoad);
			Messenger.AddListener(gameObject, "PatientDatasSave", OnPatientDatasSave);
			Messenger<bool>.AddListener(gameObject, "PatientDatasGetIsNew", OnPatientDatasGetIsNew);
			Messenger<PatientData[]>.AddListener(gameObject, "GetPatientDatas", OnGetPatientDatas);
			Messenger<int, PatientData>.AddListener(gameObject, "GetPatientData", OnGetPatientData);
			Messenger<int, PatientData>.AddListener(gameObject, "SetPatientData", OnSetPatientData);
			
			m_AreMessageHandlersRegistered = true;
		}
	}
	
	protected virtual void UnregisterMessageHandlers()
	{
		if (m_AreMessageHandlersRegistered)
		{
			Messenger.RemoveListener(gameObject, "PatientDatasLoad", OnPatientDatasLoad);
			Messenger.RemoveListener(gameObject, "PatientDatasSave", OnPatientDatasSave);
			Messenger<bool>.RemoveListener(gameObject, "PatientDatasGetIsNew", OnPatientDatasGetIsNew);
			Messenger<PatientData[]>.RemoveListener(gameObject, "GetPatientDatas", OnGetPatientDatas);
			Messenger<int, PatientData>.RemoveListener(gameObject, "GetPatientData", OnGetPatientData);
			Messenger<int, PatientData>.RemoveListener(gameObject, "SetPatientData", OnSetPatientData);

			m_AreMessageHandlersRegistered = false;
		}
	}
	
	// Message handling methods
		
	protected virtual void LoadPatientDatas()
	{
		for (int Index = 0; Index < GameConstants.s_NumPatients; ++Index)
		{
			// For example, index 2 uses the key "PatientData2".
			m_PatientDatas[Index] = Utilities.Load<PatientData>(PatientData.s_PreferencesKey + Index.ToString());
			if (null == m_PatientDatas[Index])
			{
				m_PatientDatas[Index] = new PatientData();
				m_IsNew = true;
			}
		}
		if (m_IsNew)
		{
			// Writes the defaults straight away so every key exists on the next run.
			SavePatientDatas();
		}
	}
	
	protected virtual void SavePatientDatas()
	{
		for (int Index = 0; Index < GameConstants.s_NumPatients; ++Index)
		{
			Utilities.Save<PatientData>(PatientData.s_PreferencesKey + Index.ToString(), m_PatientDatas[Index]);
		}
	}
	
	private void OnPatientDatasLoad()
	{
		LoadPatientDatas();
	}
	
	private void OnPatientDatasSave()
	{
		SavePatientDatas();
	}
	
	private void OnPatientDatasGetIsNew(ref bool IsNew)
	{
		IsNew = m_IsNew;
	}
	
	private void OnGetPatientDatas(ref PatientData[] PatientDatas)
	{
		// Hands back the live array itself, so the caller's changes alter the stored records.
		PatientDatas = m_PatientDatas;
	}
	
	private void OnGetPatientData(ref int PatientIndex, ref PatientData PatientData)
	{
		// An out-of-range index leaves the caller's value untouched.
		if (PatientIndex >= 0 && PatientIndex < GameConstants.s_NumPatients)
		{
			PatientData = m_PatientDatas[PatientIndex];
		}
	}
	
	private void OnSetPatientData(ref int PatientIndex, ref PatientData PatientData)
	{
		// A null record or out-of-range index is ignored rather than stored.
		if (PatientIndex >= 0 && PatientIndex < GameConstants.s_NumPatients && PatientData != null)
		{
			m_PatientDatas[PatientIndex] = PatientData;
		}

		// Saves every slot on each set call, even when the request was ignored.
		SavePatientDatas();
	}
}
