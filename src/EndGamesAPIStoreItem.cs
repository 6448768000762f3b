using UnityEngine;

/// <summary>
/// For displaying and interacting with store options.
/// </summary>
public class EndGamesAPIStoreItem : EndGamesAPIUsuableItem
{
	public bool m_AlwaysAvailable = false;

	public SpriteText m_IapCostSpriteText = null;
	public string m_IapCostText = "{0:C2}";

	public SpriteText m_IgcCostSpriteText = null;
	public string m_IgcCostText = "{0:N0}";

	public SpriteText m_DescriptionSpriteText = null;
	public SpriteText m_TitleSpriteText = null;
	public GameObject[] m_OwnedIndicators = null;
	public GameObject[] m_NotOwnedIndicators = null;
	public SpriteText m_CountSpriteText = null;
	public GameObject m_IapCostIcon = null;
	public GameObject m_IgcCostIcon = null;
	public UIButton m_BuyButton;
	public UIButton m_UseButton = null;
	public EndGamesAPIUtilities.InvalidButtonBehavior m_BuyButtonCantBuyBehavior = EndGamesAPIUtilities.InvalidButtonBehavior.Hide;
	public EndGamesAPIUtilities.InvalidButtonBehavior m_BuyButtonCantBuyAnotherBehavior = EndGamesAPIUtilities.InvalidButtonBehavior.Hide;
	public EndGamesAPIUtilities.InvalidButtonBehavior m_UseButtonCantUseBehavior = EndGamesAPIUtilities.InvalidButtonBehavior.Hide;
	public GameObject m_CantBuyMask = null;
	public int m_EnabledControlAlpha = Constants.s_MaxRGBA;
	public int m_DisabledControlAlpha = Constants.s_MaxRGBA;

	public UIPanel m_PurchasingIapPanel = null;

	public BasicEffect m_BuySuccessEffect = null;
	public BasicEffect m_BuyFailureEffect = null;

	public string m_ConfirmIapBuyMessageBoxName = "MessageBox_ConfirmIapBuy";
	public string m_ConfirmIapBuyMessage = "Buy for {0:C2}?";
	public string m_ConfirmIgcBuyMessageBoxName = "MessageBox_ConfirmIgcBuy";
	public string m_ConfirmIgcBuyMessage = "Buy for {0:N0}?";

	public string m_InsufficientIapFundsMessageBoxName = "MessageBox_InsufficientIapFunds";
	public string m_InsufficientIapFundsMessage = "Insufficient funds!";
	public string m_InsufficientIgcFundsMessageBoxName = "MessageBox_InsufficientIgcFunds";
	public string m_InsufficientIgcFundsMessage = "Insufficient funds!";

	public string m_IapFailureMessageBoxName = "MessageBox_IapBuyFailed";

	public bool m_PostFBAction = false;

	//------------------------------------
	public override void Awake() {
		base.Awake();

		if (null != m_BuyButton) {
			m_BuyButton.scriptWithMethodToInvoke = this;
			m_BuyButton.methodToInvoke = "OnBuyButton";
		}

		if (null != m_UseButton) {
			m_UseButton.scriptWithMethodToInvoke = this;
			m_UseButton.methodToInvoke = "OnUseButton";
		}

		m_EnabledControlAlpha = Mathf.Clamp(m_EnabledControlAlpha, Constants.s_MinRGBA, Constants.s_MaxRGBA);
		m_DisabledControlAlpha = Mathf.Clamp(m_DisabledControlAlpha, Constants.s_MinRGBA, Constants.s_MaxRGBA);
	}

	//------------------------------------
	public override void Start() {
		base.Start();

		UpdateDisplay();
	}

	//------------------------------------
	public override void OnEnable() {
		base.OnEnable();

		Messenger.AddListener(gameObject, "UpdateOptionStoreItems", OnUpdateOptionStoreItems);
		Messenger<int>.AddListener(gameObject, "UpdateOptionStoreItem", OnUpdateOptionStoreItem);

		UpdateDisplay();
	}

	//------------------------------------
	public override void OnDisable() {
		base.OnDisable();

		Messenger.RemoveListener(gameObject, "UpdateOptionStoreItems", OnUpdateOptionStoreItems);
		Messenger<int>.RemoveListener(gameObject, "UpdateOptionStoreItem", OnUpdateOptionStoreItem);
	}

	//------------------------------------
	public virtual void OnBuyButton() {
		HandleBuyButton();
	}

	//------------------------------------
	public virtual void OnUseButton() {
		HandleUseButton();
	}
	
	// ---------------------------
	// ---------------------------
	// ------ update display -----
	// ---------------------------
	// ---------------------------
	//------------------------------------
	protected virtual void UpdateItemBuyButton(EndGamesAPIModels.Option Option, bool HasOption) {
		if (null != m_BuyButton) {
			bool showControl = false;
			EndGamesAPIUtilities.InvalidButtonBehavior cantBuyBehavior = EndGamesAPIUtilities.InvalidButtonBehavior.Hide;
			
			if (null != Option) {
				if ((false == Option.IsPurchasableViaIap()
						&& false == Option.IsPurchasableViaIgc())
						|| false == Option.IsParentUnlocked()) {
					showControl = false;
					cantBuyBehavior = m_BuyButtonCantBuyBehavior;
				} else if (HasOption && !Option.IsRepeatable) {
					showControl = false;
					cantBuyBehavior = m_BuyButtonCantBuyAnotherBehavior;
				} else {
					showControl = true;
				}
			} else {
				showControl = false;
			}
			
			if (showControl) {
				EndGamesAPIUtilities.HideControl(m_BuyButton.gameObject, false);
				if (false == m_BuyButton.controlIsEnabled) {
					m_BuyButton.controlIsEnabled = true;
				}
				EndGamesAPIUtilities.SetControlAlpha(m_BuyButton.gameObject, m_EnabledControlAlpha);
			} else {
				if (EndGamesAPIUtilities.InvalidButtonBehavior.Hide == cantBuyBehavior) {
					EndGamesAPIUtilities.HideControl(m_BuyButton.gameObject, true);
				} else if (EndGamesAPIUtilities.InvalidButtonBehavior.Disable == cantBuyBehavior) {
					if (true == m_BuyButton.controlIsEnabled) {
						m_BuyButton.controlIsEnabled = false;
					}
				}
				EndGamesAPIUtilities.SetControlAlpha(m_BuyButton.gameObject, m_DisabledControlAlpha);
			}
		}
	}
	
	//------------------------------------
	protected virtual void UpdateItemUseButton(EndGamesAPIModels.Option Option, bool HasOption) {
		if (null != m_UseButton) {
			bool showControl = false;
			
			if (HasOption) {
				showControl = true;
			}
			
			if (showControl) {
				EndGamesAPIUtilities.HideControl(m_UseButton.gameObject, false);
				if (false == m_UseButton.controlIsEnabled) {
					m_UseButton.controlIsEnabled = true;
				}
				EndGamesAPIUtilities.SetControlAlpha(m_UseButton.gameObject, m_EnabledControlAlpha);
			} else {
				if (EndGamesAPIUtilities.InvalidButtonBehavior.Hide == m_UseButtonCantUseBehavior) {
					EndGamesAPIUtilities.HideControl(m_UseButton.gameObject, true);
				} else if (EndGamesAPIUtilities.InvalidButtonBehavior.Disable == m_UseButtonCantUseBehavior) {
					if (true == m_UseButton.controlIsEnabled) {
						m_UseButton.controlIsEnabled = false;
					}
				}
				EndGamesAPIUtilities.SetControlAlpha(m_UseButton.gameObject, m_DisabledControlAlpha);
			}
		}
	}
	
	//------------------------------------
	protected virtual void UpdateCantBuyMask(EndGamesAPIModels.Option Option, bool HasOption) {
		if (null != m_CantBuyMask) {
			bool showMask = false;

			if (null != Option) {
				if ((false == Option.IsPurchasableViaIap()
						&& false == Option.IsPurchasableViaIgc())
						|| false == Option.IsParentUnlocked()) {
					showMask = true;
				}
			}
			
			EndGamesAPIUtilities.HideControl(m_CantBuyMask.gameObject, !showMask);
		}
	}
	
	//------------------------------------
	protected virtual void UpdateItemIapCost(EndGamesAPIModels.Option Option, bool HasOption) {
		if (null != m_IapCostSpriteText || null != m_IapCostIcon) {
			string costString = string.Empty;
			bool costAvailable = true;
			
			if (null != Option) {
				costString = string.Format(m_IapCostText, (float)(Option.IapCost));
				if (false == Option.IsParentUnlocked() || (HasOption && !Option.IsRepeatable)) {
					costAvailable = false;
				}
			} else {
				costAvailable = false;
			}
	
			if (null != m_IapCostSpriteText) {
				if (m_IapCostSpriteText.Text != costString) {
					m_IapCostSpriteText.Text = costString;
				}
				EndGamesAPIUtilities.SetControlAlpha(m_IapCostSpriteText.gameObject,
													 ((true == costAvailable) ? m_EnabledControlAlpha : m_DisabledControlAlpha));
			}
			
			if (null != m_IapCostIcon) {
				EndGamesAPIUtilities.SetControlAlpha(m_IapCostIcon.gameObject,
													 ((true == costAvailable) ? m_EnabledControlAlpha : m_DisabledControlAlpha));
			}
		}
	}

	//------------------------------------
	protected virtual void UpdateItemIgcCost(EndGamesAPIModels.Option Option, bool HasOption) {
		if (null != m_IgcCostSpriteText || null != m_IgcCostIcon) {
			string costString = string.Empty;
			bool costAvailable = true;
			
			if (null != Option) {
				costString = string.Format(m_IgcCostText, Mathf.RoundToInt((float)Option.IgcCost));
				if (false == Option.IsParentUnlocked() || (HasOption && !Option.IsRepeatable)) {
					costAvailable = false;
				}
			} else {
				costAvailable = false;
			}
			
			if (null != m_IgcCostSpriteText) {
				if (m_IgcCostSpriteText.Text != costString) {
					m_IgcCostSpriteText.Text = costString;
				}
				EndGamesAPIUtilities.SetControlAlpha(m_IgcCostSpriteText.gameObject,
													 ((true == costAvailable) ? m_EnabledControlAlpha : m_DisabledControlAlpha));
			}
			
			if (null != m_IgcCostIcon) {
				EndGamesAPIUtilities.SetControlAlpha(m_IgcCostIcon.gameObject,
													 ((true == costAvailable) ? m_EnabledControlAlpha : m_DisabledControlAlpha));
			}
		}
	}

	//------------------------------------
	protected virtual void UpdateItemOwnedIndicators(EndGamesAPIModels.Option Option, bool HasOption) {
		foreach (GameObject ownedIndicator in m_OwnedIndicators) {
			if (null != ownedIndicator) {
				bool doShow = (true == HasOption);
				EndGamesAPIUtilities.HideControl(ownedIndicator, !doShow);
			}
		}
	}

	//------------------------------------
	protected virtual void UpdateItemNotOwnedIndicators(EndGamesAPIModels.Option Option, bool HasOption) {
		foreach (GameObject notOwnedIndicator in m_NotOwnedIndicators) {
			if (null != notOwnedIndicator) {
				bool doShow = (false == HasOption);
				EndGamesAPIUtilities.HideControl(notOwnedIndicator, !doShow);
			}
		}
	}

	//------------------------------------
	protected virtual void UpdateItemCountText(EndGamesAPIModels.Option Option, bool HasOption) {
		if (null != m_CountSpriteText) {
			bool showText = false;

			if (HasOption) {
				int numOwned = Option.UserValues.Count;

				if (numOwned > 0) {
					string countString = "x" + numOwned.ToString();

					if (m_CountSpriteText.Text != countString) {
						m_CountSpriteText.Text = countString;
					}
					
					showText = true; 
				}
			}

			EndGamesAPIUtilities.HideControl(m_CountSpriteText.gameObject, !showText);
		}
	}

	//------------------------------------
	protected virtual void UpdateItemTitleText(EndGamesAPIModels.Option Option, bool HasOption) {
		if (null != m_TitleSpriteText) {
			if (null != Option && m_TitleSpriteText.Text != Option.Name) {
				m_TitleSpriteText.Text = Option.Name;
			} else if (null == Option) {
				if (false == m_AlwaysAvailable) {
					m_TitleSpriteText.Text = "Unavailable";
				} else {
					m_TitleSpriteText.Text = string.Empty;
				}
			}
		}
	}

	//------------------------------------
	protected virtual void UpdateItemDescriptionText(EndGamesAPIModels.Option Option, bool HasOption) {
		if (null != m_DescriptionSpriteText) {
			if (null != Option && m_DescriptionSpriteText.Text != Option.Description) {
				m_DescriptionSpriteText.Text = Option.Description;
			} else if (null == Option) {
				m_DescriptionSpriteText.Text = string.Empty;
			}
		}
	}

	//------------------------------------
	protected virtual void UpdateItemOtherControls(EndGamesAPIModels.Option Option, bool HasOption) {
	}

	//------------------------------------
	protected virtual void UpdateDisplay() {
		EndGamesAPIModels.Option option = null;
		bool hasOption = EndGamesAPIUtilities.GetHasOption(m_OptionID, out option);
		
		if (null != option) {
			UpdateItemBuyButton(option, hasOption);
			UpdateItemUseButton(option, hasOption);
			UpdateCantBuyMask(option, hasOption);
			UpdateItemIapCost(option, hasOption);
			UpdateItemIgcCost(option, hasOption);
			UpdateItemOwnedIndicators(option, hasOption);
			UpdateItemNotOwnedIndicators(option, hasOption);
			UpdateItemCountText(option, hasOption);
			UpdateItemTitleText(option, hasOption);
			UpdateItemDescriptionText(option, hasOption);
		} else {
			UpdateItemIgcCost(null, hasOption);
			UpdateItemIapCost(null, hasOption);
			UpdateItemDescriptionText(null, hasOption);
			UpdateItemTitleText(null, hasOption);
			UpdateItemUseButton(null, m_AlwaysAvailable);
			UpdateItemBuyButton(null, m_AlwaysAvailable);
			UpdateCantBuyMask(null, hasOption);
			UpdateItemOwnedIndicators(null, false);
			UpdateItemNotOwnedIndicators(null, false);
		}
	}

	// display update stuff -------------------

	// -----------------------
	// -----------------------
	// --- handle buy/use ----
	// -----------------------
	// -----------------------
	//------------------------------------
	protected virtual bool GetCanBuyWithIap(EndGamesAPIModels.Option Option, bool HasOption) {
		if (Option.IsPurchasableViaIap()) {
			return true;
		}
		
		return false;
	}

	//------------------------------------
	protected virtual bool GetCanBuyWithIgc(EndGamesAPIModels.Option Option, bool HasOption) {
		if (Option.IsPurchasableViaIgc()) {
			int igcValue = 0;
			Messenger<int>.Broadcast(EndGamesAPIPlayerProfile.GetPlayerProfileGameObject(), "PlayerProfileGetIgcAmount", ref igcValue);
			
			if (igcValue >= Option.IgcCost) {
				return true;
			}
		}
		
		return false;
	}

	//------------------------------------
	protected virtual void DisplayIapBuyConfirmationMessageBox(EndGamesAPIModels.Option Option, bool HasOption) {
		MonoBehaviour fromScript = this;
		string handleWith = m_ConfirmIapBuyMessageBoxName;
		string yesCall = "OnIapBuyConfirmed";
		string noCall = "OnIapBuyCanceled";
		string message = string.Format(m_ConfirmIapBuyMessage, (float)(Option.IapCost));
		
		Messenger<string, MonoBehaviour, string, string, string>.BroadcastToAllListeners("MessageBoxCustom", ref handleWith, ref fromScript, ref yesCall, ref noCall, ref message);
	}

	//------------------------------------
	protected virtual void DisplayIgcBuyConfirmationMessageBox(EndGamesAPIModels.Option Option, bool HasOption) {
		MonoBehaviour fromScript = this;
		string handleWith = m_ConfirmIgcBuyMessageBoxName;
		string yesCall = "OnIgcBuyConfirmed";
		string noCall = "OnIgcBuyCanceled";
		string message = string.Format(m_ConfirmIgcBuyMessage, Mathf.RoundToInt((float)(Option.IgcCost)));
		
		Messenger<string, MonoBehaviour, string, string, string>.BroadcastToAllListeners("MessageBoxCustom", ref handleWith, ref fromScript, ref yesCall, ref noCall, ref message);
	}

	//------------------------------------
	protected virtual void DisplayInsufficientIapMessageBox(EndGamesAPIModels.Option Option, bool HasOption) {
		BasicEffect.PlayEffect(gameObject, m_BuyFailureEffect);

		MonoBehaviour fromScript = this;
		string handleWith = m_InsufficientIapFundsMessageBoxName;
		string yesCall = "OnInsufficientIapFundsConfirmed";
		string noCall = string.Empty;
		string message = m_InsufficientIapFundsMessage;
		
		Messenger<string, MonoBehaviour, string, string, string>.BroadcastToAllListeners("MessageBoxCustom", ref handleWith, ref fromScript, ref yesCall, ref noCall, ref message);

	}

	//------------------------------------
	protected virtual void DisplayInsufficientIgcMessageBox(EndGamesAPIModels.Option Option, bool HasOption) {
		BasicEffect.PlayEffect(gameObject, m_BuyFailureEffect);

		MonoBehaviour fromScript = this;
		string handleWith = m_InsufficientIgcFundsMessageBoxName;
		string yesCall = "OnInsufficientIgcFundsConfirmed";
		string noCall = string.Empty;
		string message = m_InsufficientIgcFundsMessage;
		
		Messenger<string, MonoBehaviour, string, string, string>.BroadcastToAllListeners("MessageBoxCustom", ref handleWith, ref fromScript, ref yesCall, ref noCall, ref message);
	}

	//------------------------------------
	protected virtual void HandleBuyButton() {
		EndGamesAPIModels.Option option = null;
		bool hasOption = EndGamesAPIUtilities.GetHasOption(m_OptionID, out option);
		if (null == option || (hasOption && false == option.IsRepeatable)) {
			return;
		}
		
		bool canBuyWithIap = GetCanBuyWithIap(option, hasOption);
		bool canBuyWithIgc = GetCanBuyWithIgc(option, hasOption);
		
		if (option.IsPurchasableViaIap()) {
			if (canBuyWithIap) {
				if (string.Empty != m_ConfirmIapBuyMessageBoxName) {
					DisplayIapBuyConfirmationMessageBox(option, hasOption);
				} else {
					OnIapBuyConfirmed();
				}
			} else {
				if (string.Empty != m_InsufficientIapFundsMessageBoxName) {
					DisplayInsufficientIapMessageBox(option, hasOption);
				} else {
					OnInsufficientIapFundsConfirmed();
				}
			}
		} else if (option.IsPurchasableViaIgc()) {
			if (canBuyWithIgc) {
				if (string.Empty != m_ConfirmIgcBuyMessageBoxName) {
					DisplayIgcBuyConfirmationMessageBox(option, hasOption);
				} else {
					OnIgcBuyConfirmed();
				}
			} else {
				if (string.Empty != m_InsufficientIgcFundsMessageBoxName) {
					DisplayInsufficientIgcMessageBox(option, hasOption);
				} else {
					OnInsufficientIgcFundsConfirmed();
				}
			}
		}
	}

	//------------------------------------
	protected virtual void OnBought(EndGamesAPIModels.Option Option) {
		BasicEffect.PlayEffect(gameObject, m_BuySuccessEffect);

		EndGamesAPIUtilities.IncrementOptionCount(m_OptionID);
		EndGamesAPIUtilities.SaveOptions();

		int optionID = m_OptionID;
		Messenger<int>.BroadcastToAllListeners("OptionStoreItemBought", ref optionID);

		Messenger.BroadcastToAllListeners("UpdateOptionStoreItems");
	}

	//------------------------------------
	protected virtual void OnIapBuyAttemptBegin() {
		if (null != m_PurchasingIapPanel) {
			m_PurchasingIapPanel.BringIn();
		}
	}

	//------------------------------------
	protected virtual void OnIapBuyAttemptDone() {
		IAPInterface.clearListeners(OnIapBought, OnIapBuyFailed, OnIapBuyCancelled, null);
		if (null != m_PurchasingIapPanel) {
			m_PurchasingIapPanel.Dismiss();
		}
	}

	//------------------------------------
	protected virtual void DisplayIapFailureMessageBox() {
		BasicEffect.PlayEffect(gameObject, m_BuyFailureEffect);

		MonoBehaviour fromScript = this;
		string handleWith = m_IapFailureMessageBoxName;
		string yesCall = string.Empty;
		string message = string.Empty;
		
		Messenger<string, MonoBehaviour, string, string>.BroadcastToAllListeners("MessageBox", ref handleWith, ref fromScript, ref yesCall, ref message);
	}

	//------------------------------------
	protected virtual void OnIapBuyFailed(string Error) {
		OnIapBuyAttemptDone();

#if !UNITY_EDITOR
		// iap failed message
		Debug.LogError("====== IAP FAILED: " + Error);

		if (string.Empty != m_IapFailureMessageBoxName) {
			// the message box plays the failure effect
			DisplayIapFailureMessageBox();
			return;
		}
#endif
		BasicEffect.PlayEffect(gameObject, m_BuyFailureEffect);
	}

	//------------------------------------
	protected virtual void OnIapBuyCancelled(string Error) {
		// don't need to do anything
		OnIapBuyAttemptDone();
	}

	//------------------------------------
	protected virtual void OnIapBought(string ProductID) {
		OnIapBuyAttemptDone();

		if (ProductID == GetProductID()) {
			EndGamesAPIModels.Option option = null;
			EndGamesAPIUtilities.GetOption(m_OptionID, out option);
			
			if (null != option) {
				int igcReward = Mathf.RoundToInt((float)(option.IgcReward));
				if (option.IgcReward > 0) {
					Messenger<int>.Broadcast(EndGamesAPIPlayerProfile.GetPlayerProfileGameObject(), "PlayerProfileAlterIgcAmount", ref igcReward);
				}
				
				OnBought(option);

				System.Collections.Generic.Dictionary<string,string> vars = new System.Collections.Generic.Dictionary<string, string>();
				vars.Add("IapCost", option.IapCost.ToString());
				vars.Add("OptionID", m_OptionID.ToString());
				vars.Add("Option", option.Name);
				//log a metric
				MetricsInterface.logEventWithParameters("BuyItem", vars);
			}				
		}
	}

	//------------------------------------
	protected virtual void OnIgcBought(EndGamesAPIModels.Option Option) {
		int igcToTake = -Mathf.RoundToInt((float)(Option.IgcCost));
		Messenger<int>.Broadcast(EndGamesAPIPlayerProfile.GetPlayerProfileGameObject(), "PlayerProfileAlterIgcAmount", ref igcToTake);
		
		OnBought(Option);
		System.Collections.Generic.Dictionary<string,string> vars = new System.Collections.Generic.Dictionary<string, string>();
		vars.Add("IgcCost", Option.IgcCost.ToString());
		vars.Add("OptionID", m_OptionID.ToString());
		vars.Add("Option", Option.Name);
		//log a metric
		MetricsInterface.logEventWithParameters("BuyItem", vars);
	}

	//------------------------------------
	protected virtual void OnIapBuyConfirmed() {
		EndGamesAPIModels.Option option = null;
		EndGamesAPIUtilities.GetOption(m_OptionID, out option);
		
		if (null != option) {
			OnIapBuyAttemptBegin();

			if (false == PlatformExtraInfo.IsInternetReachable()) {
				OnIapBuyFailed("Internet is not reachable.");
			} else if (Application.platform == RuntimePlatform.IPhonePlayer
					|| Application.platform == RuntimePlatform.Android) {
				IAPInterface.purchaseProduct( GetProductID(), OnIapBought, OnIapBuyFailed, OnIapBuyCancelled ); 
			} else {
				OnIapBought(GetProductID());
			}
		}
	}

	//------------------------------------
	protected virtual void OnIapBuyCanceled() {
		// don't need to do anything
	}

	//------------------------------------
	protected virtual void OnIgcBuyConfirmed() {
		EndGamesAPIModels.Option option = null;
		EndGamesAPIUtilities.GetOption(m_OptionID, out option);
		
		if (null != option) {
			OnIgcBought(option);
		}
	}

	//------------------------------------
	protected virtual void OnIgcBuyCanceled() {
		// don't need to do anything
	}

	//------------------------------------
	protected virtual void OnInsufficientIapFundsConfirmed() {
		// don't need to do anything
	}

	//------------------------------------
	protected virtual void OnInsufficientIgcFundsConfirmed() {
		// don't need to do anything
	}

	//------------------------------------
	protected virtual void OnUsed(EndGamesAPIModels.Option Option) {
		Messenger.BroadcastToAllListeners("UpdateOptionStoreItems");
		System.Collections.Generic.Dictionary<string,string> vars = new System.Collections.Generic.Dictionary<string, string>();
		vars.Add("Type", Option.Type);
		vars.Add("OptionID", m_OptionID.ToString());
		vars.Add("Option", Option.Name);
		//log a metric
		MetricsInterface.logEventWithParameters("UseItem", vars);
	}

	//------------------------------------
	protected virtual void HandleUseButton() {
		EndGamesAPIModels.Option option = null;
		bool hasOption = EndGamesAPIUtilities.GetHasOption(m_OptionID, out option);
		if (null == option || false == hasOption) {
			return;
		}
		
		if (AttemptToUse()) {
			OnUsed(option);
		}
	}	
	// handle buy/use stuff ------------------------


	// ------------------------
	// ------------------------
	// --- message handling ---
	// ------------------------
	// ------------------------
	//------------------------------------
	private void OnUpdateOptionStoreItems() {
		UpdateDisplay();
	}

	//------------------------------------
	private void OnUpdateOptionStoreItem(ref int OptionID) {
		if (m_OptionID == OptionID) {
			UpdateDisplay();
		}
	}

	// info -----------------------
	//------------------------------------
	private string GetProductID() {
		return EndGamesAPI.GetIAPPrefix() + m_OptionID.ToString();
	}
	// message handling stuff -------------------------
}
