/*
 * Base behaviour for an item tied to one option, looked up by m_OptionID. Its lifecycle hooks are
 * empty virtuals that subclasses override and chain to, as the store item does. AttemptToUse asks
 * the utilities whether the option may be used. If not, it broadcasts the fail message and returns
 * false. If so, it consumes one count for repeatable options, plays the use effect, broadcasts the
 * use message and returns true, leaving the caller to react.
 */
using UnityEngine;

/// <summary>
/// Base object for using options/option bundles that may or may not have
/// a cost.
/// </summary>
public class EndGamesAPIUsuableItem : MonoBehaviour {
	/// <summary>
	/// Passed to GetCanUseOption as part of deciding whether using is allowed.
	/// </summary>
	public string m_UseConditionCheckMessage;
	public string m_UseMessage;
	public bool m_SendOptionIDWithUseMessage = false;
	public string m_UseFailMessage;
	public bool m_SendOptionIDWithUseFailMessage = false;
	public BasicEffect m_UseBasicEffect = null;

	/// <summary>
	/// Option lookups, count changes and broadcast payloads all use this ID.
	/// </summary>
	public int m_OptionID = -1;
	
	// -------------------------
	// -------------------------
	// --- init / update juju --
	// -------------------------
	// -------------------------
	//------------------------------------
	public virtual void Awake() {
	}

	//------------------------------------
	public virtual void Start() {
	}

	//------------------------------------
	public virtual void OnEnable() {
	}

	//------------------------------------
	public virtual void OnDisable() {
	}
	
	//------------------------------------
	public virtual void Update() {
	}
	// -------------------------
	// init / update juju -------------

	// ------------------------
	// ------------------------
	// ------- using ----------
	// ------------------------
	// ------------------------
	//------------------------------------
	protected virtual bool AttemptToUse() {
		EndGamesAPIModels.Option option = null;
		if (false == EndGamesAPIUtilities.GetCanUseOption(m_OptionID, m_UseConditionCheckMessage, out option)) {
			if (m_SendOptionIDWithUseFailMessage) {
				int optionID = m_OptionID;
				Messenger<int>.BroadcastToAllListeners(m_UseFailMessage, ref optionID);
			} else {
				Messenger.BroadcastToAllListeners(m_UseFailMessage);
			}
			return false;
		}
	
		// Only repeatable options are consumed on use, with the new count saved at once;
		// non-repeatable options stay owned.
		if (option.IsRepeatable) {
			EndGamesAPIUtilities.DecrementOptionCount(m_OptionID);
			EndGamesAPIUtilities.SaveOptions();
		}
		
		BasicEffect.PlayEffect(gameObject, m_UseBasicEffect);
		
		// An empty use message skips the broadcast, but the effect has already played.
		if (string.Empty != m_UseMessage) {
			if (m_SendOptionIDWithUseMessage) {
				int optionID = m_OptionID;
				Messenger<int>.BroadcastToAllListeners(m_UseMessage, ref optionID);
			} else {
				Messenger.BroadcastToAllListeners(m_UseMessage);
			}
		}
		
		return true;
	}
	// using stuff -------------------------
}
