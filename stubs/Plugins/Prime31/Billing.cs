// Stand-in of Prime31's in-app billing plug-ins (Google Play: IABAndroid, IABAndroidManager;
// Amazon: AmazonIAP, AmazonIAPManager, AmazonItem, AmazonReceipt; and the StoreKit types that
// IAPInterface names). Billing is there, but no purchase is ever paid: every purchase request is
// answered with a failure, on the next frame as the store's app answers. The managers' answers
// are the callbacks that the store's app would call; only test code calls the success ones.
using System;
using System.Collections.Generic;
using UnityEngine;

public class IABAndroid
{
	public static void init(string PublicKey)
	{
		Debug.Log("IABAndroid: init");
		IABAndroidManager.billingSupported("true");
	}

	public static void startCheckBillingAvailableRequest()
	{
		IABAndroidManager.billingSupported("true");
	}

	public static void purchaseProduct(string ProductID)
	{
		Debug.Log("IABAndroid: purchase " + ProductID);
		NativeAnswers.Answer(() => IABAndroidManager.purchaseFailed("The purchase of " + ProductID + " was not paid."));
	}
}

public class IABAndroidManager
{
	public static event Action<bool> billingSupportedEvent;
	public static event Action<string> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<string> purchaseCancelledEvent;

	public static void billingSupported(string IsSupported)
	{
		if (null != billingSupportedEvent)
		{
			billingSupportedEvent("true" == IsSupported);
		}
	}

	public static void purchaseSucceeded(string ProductID)
	{
		if (null != purchaseSucceededEvent)
		{
			purchaseSucceededEvent(ProductID);
		}
	}

	public static void purchaseFailed(string Error)
	{
		if (null != purchaseFailedEvent)
		{
			purchaseFailedEvent(Error);
		}
	}
}

public class AmazonItem
{
	public string sku;

	public AmazonItem(string Sku)
	{
		sku = Sku;
	}
}

public class AmazonReceipt
{
	public string sku;
}

public class AmazonIAP
{
	public static void initiateItemDataRequest(string[] Skus)
	{
		List<AmazonItem> Items = new List<AmazonItem>();
		foreach (string Sku in Skus)
		{
			Items.Add(new AmazonItem(Sku));
		}
		AmazonIAPManager.itemDataRequestFinished(new List<string>(), Items);
	}

	public static void initiatePurchaseRequest(string Sku)
	{
		Debug.Log("AmazonIAP: purchase " + Sku);
		NativeAnswers.Answer(AmazonIAPManager.purchaseFailed);
	}
}

public class AmazonIAPManager
{
	public static event Action itemDataRequestFailedEvent;
	public static event Action<List<string>, List<AmazonItem>> itemDataRequestFinishedEvent;
	public static event Action<AmazonReceipt> purchaseSuccessfulEvent;
	public static event Action purchaseFailedEvent;

	public static void itemDataRequestFinished(List<string> UnavailableSkus, List<AmazonItem> AvailableItems)
	{
		if (null != itemDataRequestFinishedEvent)
		{
			itemDataRequestFinishedEvent(UnavailableSkus, AvailableItems);
		}
	}

	public static void purchaseFailed()
	{
		if (null != purchaseFailedEvent)
		{
			purchaseFailedEvent();
		}
	}
}

public class StoreKitProduct
{
}

public class StoreKitTransaction
{
	public string productIdentifier;
}
