/*
 * Wraps in-app purchasing on Android, using either the IABAndroid plugin or the Amazon plugin
 * depending on PlatformExtraInfo.IsAmazonStore(). Awake and the "EndAPI:LoadOptionsComplete"
 * message start a billing check, and the static flags _BillingEnabled and _CheckingStatus record
 * its outcome for canMakePayments. purchaseProduct checks those flags, attaches the caller's
 * callbacks to the store's events and starts the purchase; clearListeners detaches them. On
 * platforms other than Android, each purchase is settled by a random success or failure.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class IAPInterface : MonoBehaviour {

public string m_Key;
static bool _BillingEnabled = false;


/// <summary>
/// True while an availability or item-data request is pending; on the non-Amazon path it keeps
/// canMakePayments from starting a second check.
/// </summary>
static bool _CheckingStatus = false;
/// <summary>
/// Set once any paid option yields a SKU; after that QueryIAPItems returns at once, so the item
/// query succeeds at most once per run.
/// </summary>
static bool _IAPItemsFound = false;

/// <summary>
/// Pending Amazon purchase callbacks; the Amazon result handlers invoke each one at most once and
/// then clear it.
/// </summary>
private static event Action<string> _purchaseSucceededEvent;
private static event Action<string> _purchaseFailedEvent;

	void Awake()
	{
		//m_Key is set in the inspector
		if(Application.platform == RuntimePlatform.Android && !PlatformExtraInfo.IsAmazonStore())
		{
			IABAndroidManager.billingSupportedEvent += OnBillingSupported;
			IABAndroid.init(m_Key);
			_CheckingStatus = true;
		}
		else if( PlatformExtraInfo.IsAmazonStore() )
		{
			QueryIAPItems();
		}
	}

	void OnEnable()
	{
		Messenger.AddListener(gameObject, "EndAPI:LoadOptionsComplete", OnOptionsFinished);
	}

	void OnDisable()
	{
		Messenger.RemoveListener(gameObject, "EndAPI:LoadOptionsComplete", OnOptionsFinished);
	}

	void OnOptionsFinished()
	{
		QueryIAPItems();
	}

	static void QueryIAPItems()
	{
		if( _IAPItemsFound)
			return;
		
		Dictionary<int, EndGamesAPIModels.Option> options = null;
		// Listeners fill options through the ref argument; if none answers, it stays null, nothing
		// is queried, and a later call can retry.
		Messenger<Dictionary<int, EndGamesAPIModels.Option>>.BroadcastToAllListeners("EndAPI:GetAllOptions", ref options);
		if(options != null && options.Count > 0)
		{
			List<string> SKUs = new List<string>();
			foreach(EndGamesAPIModels.Option x in options.Values)
			{
				if(x.IapCost > 0)
				{
					// Only options with IapCost above zero become SKUs, for example OptionID 7
					// becomes GetIAPPrefix() + "7".
					SKUs.Add(EndGamesAPI.GetIAPPrefix() + x.OptionID);
				}
			}
			
			if(SKUs.Count > 0)
			{
				_IAPItemsFound = true;
				_CheckingStatus = true;
				if(PlatformExtraInfo.IsAmazonStore() )
				{
					AmazonIAPManager.itemDataRequestFailedEvent += itemDataRequestFailedEvent;
					AmazonIAPManager.itemDataRequestFinishedEvent += itemDataRequestFinishedEvent;
					AmazonIAP.initiateItemDataRequest(SKUs.ToArray());
				}
			}
		}		
	}

	void OnBillingSupported (bool enabled)
	{
		_BillingEnabled = enabled;
		_CheckingStatus = false;
	}


	static void itemDataRequestFailedEvent()
	{
		Debug.LogWarning ("itemDataRequestFailedEvent");
		_CheckingStatus = false;
	}

	static void itemDataRequestFinishedEvent(List<string> unavailableSkus, List<AmazonItem> availableItems)
	{
		Debug.Log ("itemDataRequestFinishedEvent. unavailable skus: " + unavailableSkus.Count + ", avaiable items: " + availableItems.Count);
		_CheckingStatus = false;
		_BillingEnabled = true;
	}

	/// <summary>
	/// Returns true only once billing is known to be enabled; otherwise it may start a check (an
	/// availability request, or the Amazon item query) and returns false, so callers must ask again
	/// later.
	/// </summary>
	public static bool canMakePayments()
	{
		if( !_BillingEnabled && !_CheckingStatus && !PlatformExtraInfo.IsAmazonStore() )
        {
            IABAndroid.startCheckBillingAvailableRequest(); 
            _CheckingStatus = true;
        }
		else if( !_BillingEnabled && PlatformExtraInfo.IsAmazonStore() )
			QueryIAPItems();
		else
			return _BillingEnabled;
		
		return false;
	}

	/// <summary>
	/// On the non-Amazon path, purchase callbacks stay subscribed until this is called, so pass the
	/// same delegates given to purchaseProduct; on Amazon it detaches the internal handlers and
	/// drops pending callbacks.
	/// </summary>
	public static void clearListeners(Action<string> OnSuccess,
	                            Action<string> OnFail,
	                            Action<string> OnCancelled,
	                            Action<List<StoreKitProduct>> OnProductData)
	{
		if( !PlatformExtraInfo.IsAmazonStore() )
		{
			if(OnSuccess != null)
				IABAndroidManager.purchaseSucceededEvent -= OnSuccess;
			if(OnFail != null)
				IABAndroidManager.purchaseFailedEvent -= OnFail;
			if(OnCancelled != null)
				IABAndroidManager.purchaseCancelledEvent -= OnCancelled;
		}
		else
		{
			AmazonIAPManager.purchaseSuccessfulEvent -= OnAmazonPurchaseSuccess;
			AmazonIAPManager.purchaseFailedEvent -= OnAmazonPurchaseFail;
			
			_purchaseSucceededEvent = null;
			_purchaseFailedEvent = null;
		}
	}

	public static void requestProductData(string ID, Action<List<StoreKitProduct>> Callback)
	{
		Debug.LogWarning("Unsupported: requestProductData");
	}

	public static void purchaseProduct(string ID, Action<string> OnSuccess, Action<string> OnFail, Action<string> OnCancelled)
	{
		// In the editor the availability check is skipped and the purchase falls through to the
		// random result below.
		if(!Application.isEditor && !canMakePayments())
		{
			OnFail("Billing is not available.");
			return;
		}
		
		if( Application.platform == RuntimePlatform.Android)
		{
			if( !PlatformExtraInfo.IsAmazonStore() )
			{
				IABAndroidManager.purchaseSucceededEvent += OnSuccess;
				IABAndroidManager.purchaseFailedEvent += OnFail;
				IABAndroidManager.purchaseCancelledEvent += OnCancelled;
				IABAndroid.purchaseProduct( ID );
			}
			else
			{
				_purchaseSucceededEvent += OnSuccess;
				_purchaseFailedEvent += OnCancelled;
				AmazonIAPManager.purchaseSuccessfulEvent += OnAmazonPurchaseSuccess;
				AmazonIAPManager.purchaseFailedEvent += OnAmazonPurchaseFail;
				AmazonIAP.initiatePurchaseRequest(ID);
			}
		}
		else
		{
			//DEBUG RANDOM
			if(UnityEngine.Random.value > 0.5f)
				OnSuccess(ID);
			else
				OnFail("Random debug test fail:" + ID);
		}
	}

	static void OnStoreKitPurchaseSuccess(StoreKitTransaction trans)
	{
		if(_purchaseSucceededEvent != null)
		{
			_purchaseSucceededEvent(trans.productIdentifier);
			_purchaseSucceededEvent = null;
		}
	}
	
	/// <summary>
	/// Passes the receipt's SKU to the pending success callback, then clears it so each purchase is
	/// reported once.
	/// </summary>
	static void OnAmazonPurchaseSuccess(AmazonReceipt receipt)
	{
		if(_purchaseSucceededEvent != null)
		{
			_purchaseSucceededEvent(receipt.sku);
			_purchaseSucceededEvent = null;
		}
	}
	
	static void OnAmazonPurchaseFail()
	{
		if(_purchaseFailedEvent != null)
		{
			_purchaseFailedEvent("unknown");
			_purchaseFailedEvent = null;
		}

	}

	/// <summary>
	/// Rebuilds each entry of the source's invocation list as delegate type T with the same target
	/// and method, then recombines them; null gives null, and CreateDelegate throws if T's
	/// signature does not match an entry.
	/// </summary>
	public static T CastDelegate<T> (Delegate source) where T : class 
	{
        if (source == null)
	            return null;

        Delegate[] delegats = source.GetInvocationList();
        if (delegats.Length == 1)
            return Delegate.CreateDelegate (typeof (T), delegats[0].Target, delegats[0].Method) as T;

        for (int i = 0; i < delegats.Length; i++)
            delegats[i] = Delegate.CreateDelegate (typeof (T), delegats[i].Target, delegats[i].Method);

        return Delegate.Combine (delegats) as T;
    }
	
}
