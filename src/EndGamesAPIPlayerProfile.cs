/*
 * Keeps one player profile per process on a GameObject that is created on first use, and stores it
 * through Utilities.Save and Utilities.Load under a fixed key. Other code never calls the profile
 * directly: it broadcasts named messages to that GameObject. The handlers either fill ref
 * arguments or change the saved data, and each change is saved at once. The nested saved-data
 * class holds the stored fields plus a version number, so older saves still load, with defaults
 * for the fields they lack. Setup registers handlers before loading, and destruction saves before
 * unregistering.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

/// <summary>
/// API Player Profile.
/// </summary>
public class EndGamesAPIPlayerProfile : MonoBehaviour
{
    #region EndGamesAPIPlayerProfileSavedData
    /// <summary>
    /// The data in this class is the part that gets saved and loaded from disk.
    /// On load, it is first loaded as this class, and then stored in 
    /// memory as an EndGamesAPIPlayerProfile.
    /// </summary>
    [System.Serializable]
    protected class EndGamesAPIPlayerProfileSavedData: ISerializable
        {
    /// <summary>
    /// Utilities.Save and Utilities.Load both take this key, so they must use the same value for a
    /// saved profile to be found again.
    /// </summary>
    public const string s_PreferencesKey = "EGAPIPPSD";
    /// <summary>
    /// Every save writes this value. A field added later needs this number raised and a matching
    /// Version &gt;= N block in the deserializing constructor, or older saves can't be told apart
    /// from newer ones.
    /// </summary>
    private const int s_Version = 2;
    private const string s_VersionTag = "Version";
    private const string s_IgcAmountTag = "Igca";
    private const string s_ReadNewsIDsTag = "ReadNewsIDs";
    private const string s_LastFacebookConnectPromptShowtimeTag = "LastFacebookConnectPromptShowtime";

    public int m_IgcAmount;
    public List<int> m_ReadNewsIDs = new List<int>();
    /// <summary>
    /// DateTime.MinValue means no time is recorded; the default constructor and any absent or
    /// failed read both use it.
    /// </summary>
    public DateTime m_LastFacebookConnectPromptShowtime;

    public EndGamesAPIPlayerProfileSavedData()
    {
        m_IgcAmount = 0;
        m_ReadNewsIDs = new List<int>();
        m_LastFacebookConnectPromptShowtime = DateTime.MinValue;
    }

    /// <summary>
    /// Gives the copy its own read-news list, so later adds to one list don't show in the other.
    /// </summary>
    public EndGamesAPIPlayerProfileSavedData(
        EndGamesAPIPlayerProfileSavedData SourcePlayerProfileSavedData)
    {
        m_IgcAmount = SourcePlayerProfileSavedData.m_IgcAmount;
        m_ReadNewsIDs = new List<int>(SourcePlayerProfileSavedData.m_ReadNewsIDs);
        m_LastFacebookConnectPromptShowtime
            = SourcePlayerProfileSavedData.m_LastFacebookConnectPromptShowtime;
    }

    #region Serialization
    /// <summary>
    /// The formatter calls this on load. Each field is read only when the stored version is at
    /// least the one that introduced it, and any failed read falls back to a default. Example: a
    /// version 1 save fills the amount and the read-news list, while the showtime keeps
    /// default(DateTime), which equals DateTime.MinValue.
    /// </summary>
    public EndGamesAPIPlayerProfileSavedData(SerializationInfo Info, StreamingContext Context)
    {
        // Version
        int Version = 0;

        // A missing version tag leaves Version at 0, so only the version 0 field is read.
        try {
            Version = (int)Info.GetValue(s_VersionTag, typeof(int));
        } catch (Exception) {
            Debug.LogError("No version found in PlayerProfileSavedData!");
        }

        // Holds for any non-negative version; a negative stored version skips every block and
        // keeps the defaults.
        if (Version >= 0) {
            ////// version 0 values
            try {
                m_IgcAmount = (int)Info.GetValue(s_IgcAmountTag, typeof(int));
            } catch (Exception) {
                m_IgcAmount = 0;
            }
        }

        if (Version >= 1) {
            ////// version 1 values
            try {
                // The list is stored as one string made by Utilities.SerializeList, so it must be
                // read back through the matching DeserializeList.
                m_ReadNewsIDs = Utilities.DeserializeList<int>(
                    (string)Info.GetValue(s_ReadNewsIDsTag, typeof(string)));
Debug.Log("==== read news: " + m_ReadNewsIDs.Count);
            } catch (Exception) {
                m_ReadNewsIDs = new List<int>();
            }
        }

        if (Version >= 2) {
            ////// version 2 values
            try {
                m_LastFacebookConnectPromptShowtime = Info.GetDateTime(s_LastFacebookConnectPromptShowtimeTag);
            } catch (Exception) {
                m_LastFacebookConnectPromptShowtime = DateTime.MinValue;
            }
        }
    }

    /// <summary>
    /// Always writes the current version and every field, so a profile saved now reads back through
    /// all three version blocks.
    /// </summary>
    public void GetObjectData(SerializationInfo Info, StreamingContext Context)
    {
         Info.AddValue(s_VersionTag, s_Version);
         Info.AddValue(s_IgcAmountTag, m_IgcAmount);
         Info.AddValue(s_ReadNewsIDsTag, Utilities.SerializeList<int>(m_ReadNewsIDs));
         Info.AddValue(s_LastFacebookConnectPromptShowtimeTag, m_LastFacebookConnectPromptShowtime);
    }
    #endregion // Serialization
}
#endregion // EndGamesAPIPlayerProfileSavedData

    #region Statics
    /// <summary>
    /// Setup builds a new host only when this is null, which includes a destroyed Unity object,
    /// since those compare equal to null.
    /// </summary>
    private static GameObject s_PlayerProfileGameObject = null;

    /// <summary>
    /// Handlers are registered before loading, so the object can answer messages as soon as it
    /// exists. Loading a new profile also writes it to storage at once.
    /// </summary>
    public static void SetUpPlayerProfileGameObject()
    {
        if (null == s_PlayerProfileGameObject) {
            s_PlayerProfileGameObject = new GameObject(s_GameObjectName);
            s_PlayerProfileGameObject.AddComponent<Persistent>();
            EndGamesAPIPlayerProfile PlayerProfile = s_PlayerProfileGameObject.AddComponent<EndGamesAPIPlayerProfile>();
            PlayerProfile.RegisterMessageHandlers();
            PlayerProfile.LoadPlayerProfileSavedData();
        }
    }

    /// <summary>
    /// Creates the host on demand, so any caller can broadcast to the returned object without
    /// running setup first.
    /// </summary>
    public static GameObject GetPlayerProfileGameObject()
    {
        if (null == s_PlayerProfileGameObject) {
            SetUpPlayerProfileGameObject();
        }

        return s_PlayerProfileGameObject;
    }
    #endregion // Statics

    #region Member Data

    private const string s_GameObjectName = "EndGamesAPIPlayerProfile";

    /// <summary>
    /// Stops repeated registration from adding duplicate listeners, and makes unregistering remove
    /// only what was added.
    /// </summary>
    protected bool m_AreMessageHandlersRegistered = false;

    /// <summary>
    /// Set true only when loading finds no saved data. Nothing here sets it back to false, so it
    /// stays true for this component's lifetime.
    /// </summary>
    private bool m_IsNew = false;

    private EndGamesAPIPlayerProfileSavedData m_PlayerProfileSavedData;

#endregion //Member Data

#region Callbacks

/// <summary>
/// Saving comes first, so the in-memory state reaches storage even if no save message was ever
/// sent.
/// </summary>
public void OnDestroy()
{
    SavePlayerProfileSavedData();
    UnregisterMessageHandlers();
}

#endregion //Callbacks

#region Message Handling

/// <summary>
/// Registers for messages for the base game.
/// </summary>
protected virtual void RegisterMessageHandlers()
{
    if (!m_AreMessageHandlersRegistered) {
        Messenger.AddListener(gameObject, "PlayerProfileLoad", OnPlayerProfileLoad);
        Messenger.AddListener(gameObject, "PlayerProfileSave", OnPlayerProfileSave);
        Messenger<bool>.AddListener(gameObject, "PlayerProfileGetIsNew", OnPlayerProfileGetIsNew);
        Messenger<int>.AddListener(gameObject, "PlayerProfileGetIgcAmount", OnPlayerProfileGetIgcAmount);
        Messenger<int>.AddListener(gameObject, "PlayerProfileAlterIgcAmount", OnPlayerProfileAlterIgcAmount);
        Messenger<int>.AddListener(gameObject, "PlayerProfileGetNumReadNewsIDs", OnPlayerProfileGetNumReadNewsIDs);
        Messenger<int>.AddListener(gameObject, "PlayerProfileAddReadNewsID", OnPlayerProfileAddReadNewsID);
        Messenger<int, bool>.AddListener(gameObject, "PlayerProfileGetIsNewsIDRead", OnPlayerProfileGetIsNewsIDRead);
        Messenger<DateTime>.AddListener(gameObject, "PlayerProfileGetLastFacebookConnectPromptShowtime", OnPlayerProfileGetLastFacebookConnectPromptShowtime);
        Messenger<DateTime>.AddListener(gameObject, "PlayerProfileSetLastFacebookConnectPromptShowtime", OnPlayerProfileSetLastFacebookConnectPromptShowtime);
        m_AreMessageHandlersRegistered = true;
    }
}

protected virtual void UnregisterMessageHandlers()
{
    if (m_AreMessageHandlersRegistered) {
        Messenger.RemoveListener(gameObject, "PlayerProfileLoad", OnPlayerProfileLoad);
        Messenger.RemoveListener(gameObject, "PlayerProfileSave", OnPlayerProfileSave);
        Messenger<bool>.RemoveListener(gameObject, "PlayerProfileGetIsNew", OnPlayerProfileGetIsNew);
        Messenger<int>.RemoveListener(gameObject, "PlayerProfileGetIgcAmount", OnPlayerProfileGetIgcAmount);
        Messenger<int>.RemoveListener(gameObject, "PlayerProfileAlterIgcAmount", OnPlayerProfileAlterIgcAmount);
        Messenger<int>.RemoveListener(gameObject, "PlayerProfileGetNumReadNewsIDs", OnPlayerProfileGetNumReadNewsIDs);
        Messenger<int>.RemoveListener(gameObject, "PlayerProfileAddReadNewsID", OnPlayerProfileAddReadNewsID);
        Messenger<int, bool>.RemoveListener(gameObject, "PlayerProfileGetIsNewsIDRead", OnPlayerProfileGetIsNewsIDRead);
        Messenger<DateTime>.RemoveListener(gameObject, "PlayerProfileGetLastFacebookConnectPromptShowtime", OnPlayerProfileGetLastFacebookConnectPromptShowtime);
        Messenger<DateTime>.RemoveListener(gameObject, "PlayerProfileSetLastFacebookConnectPromptShowtime", OnPlayerProfileSetLastFacebookConnectPromptShowtime);
        m_AreMessageHandlersRegistered = false;
    }
}
#endregion // Message Handling

#region Profile Handling

/// <summary>
/// Loads a Player's Profile.
/// </summary>
protected virtual void LoadPlayerProfileSavedData()
{
    EndGamesAPIPlayerProfileSavedData PlayerProfileSavedData
        = Utilities.Load<EndGamesAPIPlayerProfileSavedData>(EndGamesAPIPlayerProfileSavedData.s_PreferencesKey);
    // A null result counts as no saved profile. The fresh profile is saved right away, so the next
    // load finds data and the profile is no longer new.
    if (null == PlayerProfileSavedData) {
        // PlayerProfileSavedData doesn't exist, so it must be a new player profile!
        PlayerProfileSavedData = new EndGamesAPIPlayerProfileSavedData();
        m_IsNew = true;
    }

    m_PlayerProfileSavedData = PlayerProfileSavedData;

    if (m_IsNew) {
        SavePlayerProfileSavedData();
    }
}

/// <summary>
/// Saves the current profile.
/// </summary>
protected virtual void SavePlayerProfileSavedData()
{
    Utilities.Save<EndGamesAPIPlayerProfileSavedData>(EndGamesAPIPlayerProfileSavedData.s_PreferencesKey, m_PlayerProfileSavedData);
}
#endregion // Profile Handling

#region Message Handlers

/// <summary>
/// Loads the player profile, creating a new one if the player profile isn't found.
/// </summary>
private void OnPlayerProfileLoad()
{
    LoadPlayerProfileSavedData();
}

/// <summary>
/// Saves the current player profile.
/// </summary>
private void OnPlayerProfileSave()
{
    SavePlayerProfileSavedData();
}

/// <summary>
/// Query handlers answer through their ref parameters, because a broadcast passes the caller's
/// variable by reference.
/// </summary>
private void OnPlayerProfileGetIsNew(ref bool IsNew)
{
    IsNew = m_IsNew;
}

private void OnPlayerProfileGetIgcAmount(ref int IgcAmount)
{
    IgcAmount = m_PlayerProfileSavedData.m_IgcAmount;
}

private void OnPlayerProfileAlterIgcAmount(ref int IgcAmountDelta)
{
    // Clamps at zero: an amount of 30 with a delta of -50 gives Max(-20, 0) = 0.
    m_PlayerProfileSavedData.m_IgcAmount = Mathf.Max(m_PlayerProfileSavedData.m_IgcAmount + IgcAmountDelta, 0);
    SavePlayerProfileSavedData();

    int IgcAmount = m_PlayerProfileSavedData.m_IgcAmount;
    // Listeners get the resulting total, not the delta, and only after the save.
    Messenger<int>.BroadcastToAllListeners("PlayerProfileIgcAmountAltered", ref IgcAmount);
}

private void OnPlayerProfileGetNumReadNewsIDs(ref int NumReadNewsIDs)
{
    NumReadNewsIDs = m_PlayerProfileSavedData.m_ReadNewsIDs.Count;
}

private void OnPlayerProfileAddReadNewsID(ref int ReadNewsID)
{
    // A duplicate ID is ignored with no save or broadcast, so each ID appears once and the count
    // only grows.
    if (!m_PlayerProfileSavedData.m_ReadNewsIDs.Contains(ReadNewsID)) {
        m_PlayerProfileSavedData.m_ReadNewsIDs.Add(ReadNewsID);
        SavePlayerProfileSavedData();

        int NumReadNewsIDs = m_PlayerProfileSavedData.m_ReadNewsIDs.Count;
        Messenger<int>.BroadcastToAllListeners("PlayerProfileNumReadNewsIDsAltered", ref NumReadNewsIDs);
    }
}

private void OnPlayerProfileGetIsNewsIDRead(ref int NewsID, ref bool IsNewsIDRead)
{
    IsNewsIDRead = m_PlayerProfileSavedData.m_ReadNewsIDs.Contains(NewsID);
}

private void OnPlayerProfileGetLastFacebookConnectPromptShowtime(ref DateTime LastFacebookConnectPromptShowtime)
{
    LastFacebookConnectPromptShowtime = m_PlayerProfileSavedData.m_LastFacebookConnectPromptShowtime;
}

private void OnPlayerProfileSetLastFacebookConnectPromptShowtime(ref DateTime LastFacebookConnectPromptShowtime)
{
    // Stored and saved at once; unlike the amount and read-news changes, no broadcast follows.
    m_PlayerProfileSavedData.m_LastFacebookConnectPromptShowtime = LastFacebookConnectPromptShowtime;
    SavePlayerProfileSavedData();
}
    #endregion // Message Handlers
}
