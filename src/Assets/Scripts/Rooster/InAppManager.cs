/*
 * Sets up OpenIAB billing against the Google store and passes purchase results to one stored
 * callback. Store events are hooked while the component is enabled. Start maps the Android SKUs
 * and initialises the library, PurchaseProduct records the callback, and the purchase events
 * report success or failure to it. Each successful purchase is then consumed.
 */
using UnityEngine;
using OnePF;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace Rooster {
public class PurchaseCallBack 
{
	public bool success;
}

public class InAppManager : Singleton<InAppManager> {	
 
    private bool _isInitialized = false;
	
	private System.Action<PurchaseCallBack> inAppCallback;

	public string lincenseKey;
    public List<string> skuListAndroid;
    public List<string> skuListIOS;
    public List<string> skuListWP;

    /// <summary>
    /// Handlers are attached only while enabled, and OnDisable detaches the same set, so a disabled
    /// manager receives no store events.
    /// </summary>
    void OnEnable()
    {
		// Subscribe to billing events
		OpenIABEventManager.billingSupportedEvent += billingSupportedEvent;
		OpenIABEventManager.billingNotSupportedEvent += billingNotSupportedEvent;
		OpenIABEventManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		OpenIABEventManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		OpenIABEventManager.purchaseSucceededEvent += purchaseSucceededEvent;
		OpenIABEventManager.purchaseFailedEvent += purchaseFailedEvent;
		OpenIABEventManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		OpenIABEventManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
    }

    void OnDisable()
    {
        // Remove all event handlers
		OpenIABEventManager.billingSupportedEvent -= billingSupportedEvent;
		OpenIABEventManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		OpenIABEventManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		OpenIABEventManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		OpenIABEventManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		OpenIABEventManager.purchaseFailedEvent -= purchaseFailedEvent;
		OpenIABEventManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		OpenIABEventManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
    }

	// Use this for initialization
	void Start () {
		// Add all SKUs you use in the app

        foreach (string s in skuListAndroid)
        {
            // Each Android SKU is mapped to the Google store under its own id.
            OpenIAB.mapSku(s, OpenIAB_Android.STORE_GOOGLE, s);
        }

        OptionsVerifyMode _verifyMode = OptionsVerifyMode.VERIFY_EVERYTHING;
     
		Options options = new Options();
		options.verifyMode = _verifyMode;

		// Sets preferred stores to show in the recommended store dialog
		options.prefferedStoreNames = new[] { OpenIAB_Android.STORE_GOOGLE };
		options.availableStoreNames = new[] { OpenIAB_Android.STORE_GOOGLE };
		// The inspector's license key is the only store key given to the library.
		options.storeKeys = new Dictionary<string, string>{{OpenIAB_Android.STORE_GOOGLE, lincenseKey}};
 		options.storeSearchStrategy = SearchStrategy.INSTALLER_THEN_BEST_FIT;

        OpenIAB.init(options);
	}

	public void QueryInventory(string[] skus)
	{
		OpenIAB.queryInventory(skus);
	}

	/// <summary>
	/// Only one callback is held. A later purchase replaces it, and a null argument leaves the
	/// earlier callback in place to receive this purchase's result.
	/// </summary>
	public void PurchaseProduct(string sku, System.Action<PurchaseCallBack> callback)
	{
		if(callback != null)
		{
			inAppCallback = callback;
		}	

		OpenIAB.purchaseProduct(sku, string.Empty);
	}

	public void ConsumeProduct(Purchase purchase)
	{
		OpenIAB.consumeProduct(purchase);
	}

	// This version of consumeProduct method takes the name of product you want to consume, instead of the full Purchase object
	public void ConsumeProduct(string sku)
	{
		OpenIAB.consumeProduct(Purchase.CreateFromSku(sku));
	}

#region Event handlers
	void billingSupportedEvent ()
	{
		// Set here but not read anywhere in this class.
		_isInitialized = true;
		Debug.Log("billingSupportedEvent");
	}

	void billingNotSupportedEvent (string error)
	{
		Debug.Log("billingNotSupportedEvent: " + error );
	}

	void queryInventorySucceededEvent (OnePF.Inventory inventory)
	{
		 Debug.Log( "queryInventorySucceededEvent: " + inventory);
	}

	void queryInventoryFailedEvent (string error)
	{
		Debug.Log( "queryInventoryFailedEvent: " + error );
	}
	
	void purchaseSucceededEvent (Purchase purchase)
	{
		Debug.Log("purchaseSucceededEvent: " + purchase);

		if(inAppCallback != null)
		{
			PurchaseCallBack call = new PurchaseCallBack();
			call.success = true;
			inAppCallback(call);
		}	
		// The purchase is consumed right after the callback runs, so the same SKU can be bought
		// again.
		ConsumeProduct(purchase);

	}
	
	void purchaseFailedEvent (int errorCode, string errorMessage)
	{
		Debug.Log( "purchaseFailedEvent: " + errorMessage);
		if(inAppCallback != null)
		{
			PurchaseCallBack call = new PurchaseCallBack();
			call.success = false;
			inAppCallback(call);
		} 
	}
	
	void consumePurchaseSucceededEvent (Purchase purchase)
	{
		Debug.Log("consumePurchaseSucceededEvent: " + purchase);
	}
	
	void consumePurchaseFailedEvent (string error)
	{
		Debug.Log( "consumePurchaseFailedEvent: " + error);
	}
#endregion


}
}
