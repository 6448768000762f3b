/*
 * Lets the player pick a Facebook friend to fill a patient slot. An "OnRequestNewPatient" message
 * records the slot index and brings in a fetching panel. Once that panel is in, BuildList fetches
 * and name-sorts the friends once, then fills or updates the scroll list with every friend who is
 * not already a patient. Selecting an item enables the select button, which may ask for
 * confirmation and then requests that friend's extra info. A matching reply builds a PatientData
 * for the recorded slot, resets its organ health and returns to the main menu; failures show the
 * failure panel.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(UIScrollList))]
public class UIFacebookFriendsDisplayList : MonoBehaviour
{
	public UIFacebookFriendDisplay	m_FacebookFriendDisplayPrefab;
	public UIButton					m_SelectButton;
	
	public string					m_ConfirmMessageBoxName;
	
	public UIPanelManager			m_PanelManager;
	public UIPanel					m_MainMenuPanel;
	public UIPanel					m_OwningPanel;
	public UIPanel					m_FetchingPanel;
	public UIPanel					m_FailurePanel;
	
	public SpriteText				m_FailurePanelErrorSpriteText;
	public UIButton					m_FailurePanelOkayButton;
	
	private UIScrollList						m_ScrollList;
	
	/// <summary>
	/// Friends cached on the first successful fetch and kept sorted by name. It stays null after a
	/// failed fetch, so the next request tries again.
	/// </summary>
	private List<SocialNetworkInterface.FacebookFriend>	m_FacebookFriends;
	/// <summary>
	/// Friend behind the current scroll list selection. It is cleared whenever the list is rebuilt
	/// and is read again when the friend's extra info arrives.
	/// </summary>
	private SocialNetworkInterface.FacebookFriend		m_SelectedFacebookFriendData;
	
	/// <summary>
	/// Failure panel text as authored, used as a format string so that each error message fills the
	/// template's placeholder instead of replacing the previous message.
	/// </summary>
	private string				m_FailurePanelErrorSpriteTextOriginalText;
		
	/// <summary>
	/// Patient slot to fill, set by OnRequestNewPatient; it stays -1 until the first request
	/// arrives.
	/// </summary>
	private int					m_NewPatientIndex				= -1;
	
	public void Awake()
	{
		m_ScrollList = gameObject.GetComponent<UIScrollList>();
		if(null != m_ScrollList)
		{
			// The scroll list and buttons call back by method name, so renaming any of these
			// handlers means changing these strings as well.
			m_ScrollList.scriptWithMethodToInvoke	= this;
			m_ScrollList.methodToInvokeOnSelect		= "OnScrollListItemSelected";
		}
		
		if(null != m_SelectButton)
		{
			m_SelectButton.scriptWithMethodToInvoke	= this;
			m_SelectButton.methodToInvoke			= "OnTapSelectButton";
		}
		
		if(null != m_FailurePanelErrorSpriteText)
		{
			m_FailurePanelErrorSpriteTextOriginalText	= m_FailurePanelErrorSpriteText.Text;
		}
		
		if(null != m_FailurePanelOkayButton)
		{
			m_FailurePanelOkayButton.scriptWithMethodToInvoke	= this;
			m_FailurePanelOkayButton.methodToInvoke				= "OnFailurePanelTapOkay";
		}
	}
	
	public IEnumerator Start()
	{
		// Waits one frame before disabling the select button, so the button starts disabled until
		// an item is selected.
		yield return(null);
		
		EnableSelectButton(false);
	}
	
	public void OnEnable()
	{
		// Listeners are tied to enablement, so requests and Facebook replies are only handled
		// while this object is active.
		Messenger<int>.AddListener(gameObject, "OnRequestNewPatient", OnRequestNewPatient);
		Messenger<long, string, string>.AddListener(gameObject, "FacebookReceivedFriendExtraInfoSuccess", OnFacebookReceivedFriendExtraInfoSuccess);
		Messenger.AddListener(gameObject, "FacebookReceivedFriendExtraInfoFailure", OnFacebookReceivedFriendExtraInfoFailure);
	}
	
	public void OnDisable()
	{
		Messenger<int>.RemoveListener(gameObject, "OnRequestNewPatient", OnRequestNewPatient);
		Messenger<long, string, string>.RemoveListener(gameObject, "FacebookReceivedFriendExtraInfoSuccess", OnFacebookReceivedFriendExtraInfoSuccess);
		Messenger.RemoveListener(gameObject, "FacebookReceivedFriendExtraInfoFailure", OnFacebookReceivedFriendExtraInfoFailure);
	}
	
	/// <summary>
	/// The slot index is stored before anything else because AssignFriendAsNewPatient reads it
	/// later, once the friend info reply has arrived.
	/// </summary>
	private void OnRequestNewPatient(ref int PatientIndex)
	{
		m_NewPatientIndex = PatientIndex;
		
		BringInFetchingPanel(RequestNewPatient);
	}
	
	private void RequestNewPatient(UIPanelBase panel, EZTransition transition)
	{
		if(null != m_FacebookFriendDisplayPrefab)
		{
			StartCoroutine("BuildList");
		}
	}
	
	private void EnableSelectButton(bool DoEnable)
	{
		if(null != m_SelectButton)
		{
			m_SelectButton.controlIsEnabled	= DoEnable;
		}
	}
	
	/// <summary>
	/// Null entries sort before all others; any other pair is ordered by Name using
	/// string.CompareTo, which is culture-sensitive.
	/// </summary>
	private static int FacebookFriendComparer(SocialNetworkInterface.FacebookFriend A, SocialNetworkInterface.FacebookFriend B)
	{
		if(null == A)
		{
			if(null == B)
			{
				return 0;
			}
			return -1;
		}
		
		if(null == B)
		{
			return 1;
		}
		
		return A.Name.CompareTo(B.Name);
	}
	
	private void GetFacebookFriendsIfNecessary()
	{
		if(null == m_FacebookFriends)
		{
			SocialNetworkInterface.FacebookFriend[] facebookFriends	= null;
			
			// Asks whichever listener answers this message to fill the array through the ref
			// argument. If no listener fills it, the cache stays null and BuildList shows the
			// failure panel.
			Messenger<SocialNetworkInterface.FacebookFriend[]>.BroadcastToAllListeners("FacebookConnectGetFacebookFriends", ref facebookFriends);
			
			if(null != facebookFriends)
			{
				// Copies the array into a list and sorts it once, so its order is the one the
				// incremental merge in BuildList relies on.
				m_FacebookFriends	= new List<SocialNetworkInterface.FacebookFriend>(facebookFriends);
				m_FacebookFriends.Sort(FacebookFriendComparer);
			}
		}
	}
	
	private void GetCurrentPatientDatas(ref PatientData[] CurrentPatientDatas)
	{
		Messenger<PatientData[]>.Broadcast(PatientDatas.GetPatientDatasGameObject(), "GetPatientDatas", ref CurrentPatientDatas);
	}
	
	/// <summary>
	/// Matches by exact, case-sensitive name equality against every current patient.
	/// </summary>
	private bool GetIsFacebookFriendAPatient(PatientData[] CurrentPatientDatas, SocialNetworkInterface.FacebookFriend FacebookFriend)
	{
		bool	isAPatient	= false;
		
		foreach(PatientData CurrentPatientData in CurrentPatientDatas)
		{
			if(CurrentPatientData.m_Name.Equals(FacebookFriend.Name))
			{
				isAPatient	= true;
				break;
			}
		}
		
		return(isAPatient);
	}
	
	private UIFacebookFriendDisplay AddFacebookFriendDisplay(int ListIndex)
	{
		return m_ScrollList.CreateItem(m_FacebookFriendDisplayPrefab.gameObject, ListIndex).gameObject.GetComponent<UIFacebookFriendDisplay>();
	}
	
	private void AddAndPopulateFacebookFriendDisplay(int ListIndex, SocialNetworkInterface.FacebookFriend TargetFacebookFriend)
	{
		UIFacebookFriendDisplay newFacebookFriendDisplay	= AddFacebookFriendDisplay(ListIndex);
		
		if(null != newFacebookFriendDisplay)
		{
			newFacebookFriendDisplay.Populate(TargetFacebookFriend);
		}
	}

	/// <summary>
	/// Clears the list and adds one item for each non-patient friend in sorted order, yielding now
	/// and then so that a long friend list is spread over several frames.
	/// </summary>
	private IEnumerator BuildListFromScratch(PatientData[] CurrentPatientDatas)
	{
		m_ScrollList.ClearList(true);
		
		int	ListItemIndex			= 0;
		int	FacebookFriendIndex		= 0;
		while(FacebookFriendIndex < m_FacebookFriends.Count)
		{
			SocialNetworkInterface.FacebookFriend CurrentFacebookFriend	= m_FacebookFriends[FacebookFriendIndex]; 
			
			if(GetIsFacebookFriendAPatient(CurrentPatientDatas, CurrentFacebookFriend) == false)
			{
				AddAndPopulateFacebookFriendDisplay(ListItemIndex, CurrentFacebookFriend);
				++ListItemIndex;
				
				// The test uses the friend index rather than the number of items added. A frame is
				// yielded only when a friend at index 0, 4, 8 and so on is added; patients skipped
				// at those indices cause no yield.
				if((FacebookFriendIndex % 4) == 0)
				{
					yield return(null);
				}
			}
			
			++FacebookFriendIndex;
		}
		
		// Everything is built by this point, so the owning panel replaces the fetching panel only
		// after all items exist.
		EnableSelectButton(false);
		BringInOwningPanel();
	}
	
	/// <summary>
	/// Returns the friend shown by the item at that index. It returns null when there is no item
	/// there, or the item has no display or no data; a null past the end makes BuildList append the
	/// remaining friends.
	/// </summary>
	private SocialNetworkInterface.FacebookFriend GetListItemFacebookFriend(int ListItemIndex)
	{
		IUIListObject currentListItem	= m_ScrollList.GetItem(ListItemIndex);
		
		if(null != currentListItem)
		{
			UIFacebookFriendDisplay currentFacebookFriendDisplay	= currentListItem.gameObject.GetComponent<UIFacebookFriendDisplay>();
			
			if(null != currentFacebookFriendDisplay)
			{
				SocialNetworkInterface.FacebookFriend currentListItemFacebookFriendData	= currentFacebookFriendDisplay.GetSourceFacebookFriendData();
				
				if(null != currentListItemFacebookFriendData)
				{
					return(currentListItemFacebookFriendData);
				}
			}
		}
		
		return(null);
	}

	/// <summary>
	/// Runs once the fetching panel is in. It resets the selection and scroll position and makes
	/// sure the friend cache is loaded. It then rebuilds an empty list from scratch, or merges
	/// changes into the items already present.
	/// </summary>
	private IEnumerator BuildList()
	{
		m_ScrollList.SetSelectedItem(-1);
		m_SelectedFacebookFriendData	= null;
		m_ScrollList.ScrollListTo(0.0f);
		
		GetFacebookFriendsIfNecessary();
		if(null == m_FacebookFriends)
		{
			BringInFailurePanel("Could not get friends!");
		}
		else
		{
			PatientData[]	CurrentPatientDatas	= null;
			GetCurrentPatientDatas(ref CurrentPatientDatas);
			
			// An empty list takes the from-scratch path, which brings in the owning panel itself
			// when it finishes.
			if(m_ScrollList.Count <= 0)
			{
				StartCoroutine("BuildListFromScratch", CurrentPatientDatas);
			}
			else
			{
				// Walks the sorted friends and the list items in step. Because both are in the
				// same order, a friend either matches the item at ListItemIndex or is missing from
				// the list.
				int	FacebookFriendIndex	= 0;
				int	ListItemIndex		= 0;
				
				while(FacebookFriendIndex < m_FacebookFriends.Count)
				{
					SocialNetworkInterface.FacebookFriend	CurrentFacebookFriend				= m_FacebookFriends[FacebookFriendIndex]; 
					SocialNetworkInterface.FacebookFriend	CurrentListItemFacebookFriend		= GetListItemFacebookFriend(ListItemIndex);
					
					// Example: the list shows A and C, the friends are A, B and C, and C has since
					// become a patient. A matches and is kept. B differs from C, so B is inserted
					// at index 1. C then matches item 2 and is removed.
					if(CurrentFacebookFriend == CurrentListItemFacebookFriend)
					{
						if(GetIsFacebookFriendAPatient(CurrentPatientDatas, CurrentFacebookFriend))
						{
							// Removing leaves ListItemIndex unchanged, because the next item
							// slides into this index.
							m_ScrollList.RemoveItem(ListItemIndex, true);
						}
						else
						{
							++ListItemIndex;
						}
					}
					else if(GetIsFacebookFriendAPatient(CurrentPatientDatas, CurrentFacebookFriend) == false)
					{
						// Inserting before the mismatched item keeps that item in place for
						// comparison with the next friend.
						AddAndPopulateFacebookFriendDisplay(ListItemIndex, CurrentFacebookFriend);
						++ListItemIndex;
					}
						
					++FacebookFriendIndex;
					
					// Yields a frame after every tenth friend processed, whether or not the list
					// changed.
					if((FacebookFriendIndex % 10) == 0)
					{
						yield return(null);
					}
				}
				
				EnableSelectButton(false);
				BringInOwningPanel();
			}
		}
	}
	
	private void OnScrollListItemSelected()
	{
		if(null != m_ScrollList.SelectedItem)
		{
			UIFacebookFriendDisplay currentFacebookFriendDisplay	= m_ScrollList.SelectedItem.gameObject.GetComponent<UIFacebookFriendDisplay>();
			m_SelectedFacebookFriendData							= currentFacebookFriendDisplay.GetSourceFacebookFriendData();
			EnableSelectButton(true);
		}
	}
	
	private void OnReplaceConfirm()
	{
		BringInFetchingPanel(FetchFriendExtraInfo);
	}
	
	private void OnReplaceCancel()
	{
		BringInOwningPanel();
	}
	
	/// <summary>
	/// Returns false when the message box name is empty, so OnTapSelectButton skips confirmation
	/// and fetches directly. Otherwise the box calls OnReplaceConfirm or OnReplaceCancel on this
	/// script by name.
	/// </summary>
	private bool DisplayConfirmMessageBox()
	{
		if(string.Empty == m_ConfirmMessageBoxName)
		{
			return(false);
		}
		
		MonoBehaviour	scriptWithMethodToInvoke		= this;
		string			messageBoxName					= m_ConfirmMessageBoxName;
		string			methodToInvokeOnConfirmTap		= "OnReplaceConfirm";
		string			methodToInvokeOnCancelTap		= "OnReplaceCancel";
		
		Messenger<string, MonoBehaviour, string, string>.BroadcastToAllListeners("MessageBox", ref messageBoxName, ref scriptWithMethodToInvoke, ref methodToInvokeOnConfirmTap, ref methodToInvokeOnCancelTap);
		
		return(true);
	}
	
	private void OnTapSelectButton()
	{
		if(null != m_SelectedFacebookFriendData)
		{
			if(false == DisplayConfirmMessageBox())
			{
				BringInFetchingPanel(FetchFriendExtraInfo);
			}
		}
	}
	
	private void FetchFriendExtraInfo(UIPanelBase panel, EZTransition transition)
	{
		// The reply arrives later as one of the two Facebook messages registered in OnEnable.
		SocialNetworkInterface.Facebook_GetFriendExtraInfo(m_SelectedFacebookFriendData);
	}
	
	private void OnFacebookReceivedFriendExtraInfoSuccess(ref long FriendID, ref string FriendBirthday, ref string FriendGender)
	{
		// Replies whose ID does not match the current selection are ignored, so info for a
		// previously selected friend cannot be assigned to the slot.
		if((null != m_SelectedFacebookFriendData) &&
			(FriendID == m_SelectedFacebookFriendData.ID))
		{
			AssignFriendAsNewPatient(FriendBirthday, FriendGender);
		}
	}
	
	private void OnFacebookReceivedFriendExtraInfoFailure()
	{
		BringInFailurePanel("Could not get friend's information!");
	}
	
	private void AssignFriendAsNewPatient(string FriendBirthday, string FriendGender)
	{
		PatientData newPatientData	= new PatientData();
		
		// Missing fields fall back to the unknown string or the unknown date rather than being
		// left empty.
		newPatientData.m_Name			= (String.IsNullOrEmpty(m_SelectedFacebookFriendData.Name)) ? (GameConstants.s_UnknownString) : (m_SelectedFacebookFriendData.Name);
		
		// TryParse writes its out argument even when it fails, so the unknown date is assigned
		// afterwards for both empty and unparsable birthdays. The invariant culture keeps the
		// device locale from changing how the date text is read.
		if((String.IsNullOrEmpty(FriendBirthday)) ||
			(DateTime.TryParse(FriendBirthday, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out newPatientData.m_DateOfBirth) == false))
		{
			newPatientData.m_DateOfBirth	= GameConstants.s_UnknownDate;
		}
		
		newPatientData.m_Gender			= (String.IsNullOrEmpty(FriendGender)) ? (GameConstants.s_UnknownString) : (FriendGender);
		newPatientData.m_PhotoURL		= SocialNetworkInterface.Facebook_GetFriendProfilePictureURL(m_SelectedFacebookFriendData);
		newPatientData.m_FacebookID		= m_SelectedFacebookFriendData.ID;
		
		// Copied into a local because the broadcast takes it by ref, and the organ loop below
		// needs the slot index.
		int	patientIndex	= m_NewPatientIndex;
		
		Messenger<int, PatientData>.Broadcast(PatientDatas.GetPatientDatasGameObject(), "SetPatientData", ref patientIndex, ref newPatientData);
		
		// Set the organs to start with the worst health stat.
		for(int organIndex = 0; organIndex < GameConstants.s_NumOrgans; ++organIndex)
		{
			// A progress of 0 is the ratio UIPatientDisplay later reads back for each organ of
			// this slot.
			EndGamesAPIUtilities.SetOptionProgress(GameConstants.s_PatientOrganHealthOptionIDs[patientIndex, organIndex], 0.0f);
		}
		
		Messenger<int>.BroadcastToAllListeners("PatientDisplayListUpdatePatientData", ref patientIndex);

		BringInMainMenuPanel();
	}
	
	private void OnFailurePanelTapOkay()
	{
		BringInMainMenuPanel();
	}
	
	/// <summary>
	/// Clears the selection and disables the select button before leaving, so coming back to this
	/// list starts with nothing selected. Returns false when the manager or the panel is
	/// unassigned.
	/// </summary>
	private bool BringInMainMenuPanel()
	{
		m_ScrollList.SetSelectedItem(-1);
		EnableSelectButton(false);
	
		if((null != m_PanelManager) &&
			(null != m_MainMenuPanel))
		{
			m_PanelManager.BringIn(m_MainMenuPanel, UIPanelManager.MENU_DIRECTION.Forwards);
			return(true);
		}
		
		return(false);
	}
	
	private bool BringInOwningPanel()
	{
		if((null != m_PanelManager) &&
			(null != m_OwningPanel))
		{
			m_PanelManager.BringIn(m_OwningPanel, UIPanelManager.MENU_DIRECTION.Forwards);
			return(true);
		}
		
		Utilities.LogError(gameObject, "Failed to bring in Owning panel!");
		
		return(false);
	}
	
	/// <summary>
	/// Runs CallWhenIn once the fetching panel is showing. If that panel is already current, the
	/// callback runs immediately with a null transition. Otherwise it runs through a temporary
	/// delegate after the panel's bring-in transition. Returns false, without calling CallWhenIn,
	/// when the manager or the panel is missing.
	/// </summary>
	private bool BringInFetchingPanel(UIPanelBase.TransitionCompleteDelegate CallWhenIn)
	{
		if((null != m_PanelManager) &&
			(null != m_FetchingPanel))
		{
			if(m_PanelManager.CurrentPanel == m_FetchingPanel)
			{
				CallWhenIn(m_FetchingPanel, null);
			}
			else
			{
				m_FetchingPanel.AddTempTransitionDelegate(CallWhenIn);
				m_PanelManager.BringIn(m_FetchingPanel, UIPanelManager.MENU_DIRECTION.Forwards);
			}
			return(true);
		}
		
		Utilities.LogError(gameObject, "Failed to bring in Fetching panel!");
		
		return(false);
	}
	
	private bool BringInFailurePanel(string ErrorMessage)
	{
		if(null != m_FailurePanelErrorSpriteText)
		{
			if(String.IsNullOrEmpty(ErrorMessage) == false)
			{
				// Formats the saved template, so a template such as "Error: {0}" shows the given
				// message, or "Unknown error!" when the message is empty.
				m_FailurePanelErrorSpriteText.Text	= String.Format(m_FailurePanelErrorSpriteTextOriginalText, ErrorMessage);
			}
			else
			{
				m_FailurePanelErrorSpriteText.Text	= String.Format(m_FailurePanelErrorSpriteTextOriginalText, "Unknown error!");
			}
		}
			
		if((null != m_PanelManager) &&
				(null != m_FailurePanel))
		{
			m_PanelManager.BringIn(m_FailurePanel, UIPanelManager.MENU_DIRECTION.Forwards);
			return(true);
		}
		
		Utilities.LogError(gameObject, "Failed to bring in Failure panel!");
		
		return(false);
	}
}
