using System;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

using Unibill;
using Unibill.Impl;

using TalreRia;

/**
 * DELAY A PURCHASE
 * 
 * Also called SUSPENDING A PURCHASE.
 * 
 * This is where the receipt for a purchase has been delayed pending
 * additional authorisation (i.e. parental permission)
 * @see https://developer.apple.com/in-app-purchase/In_App_Purchase_Guide/Chapters/TransactionHandling/TransactionHandling.html
 * 
 * RESTORE A PURCHASE
 * 
 * This is not needed at the moment, and should be ignored.
 * 
 */

/**
 * A class to simplify some aspects of in-app purchases.
 */
public static class PurchaseDelegate
{

	// CALLBACKS ===============================================================
	
	#region CALLBACKS

    private static event Action successCallback;
    
    private static event Action<ErrorCode> failCallback;
    
    private static event Action cancelledCallback;
    
    private static event Action delayedCallback;

    public static event Action<PaymentTransaction> PurchaseSuccessful;

	#endregion // CALLBACKS

	// INIT ====================================================================
	
	#region INIT

	/**
	 * Initialise this object with the purchasable items.
     */
    public static void InitPurchasableItems()
    {
        //Ensure that we dont attempt to initialize purchasable items if we are not connected to the server.
        if(ConfigFromServer.Instance.platform != null && !Unibiller.Initialised)
        {
            // The Initialised check stops the product list being built again once the biller is
            // up; with no server platform config nothing is set up at all.
            List<SKU> purchasedItems = ConfigFromServer.Instance.platform.commerce.skus;

            // With no SKU list, no handlers are subscribed and the biller is never initialised.
            if (purchasedItems != null)
            {
                List<ProductDefinition> productDefinitions = new List<ProductDefinition>();
                foreach (SKU item in purchasedItems)
                {
                    string googleProductId = item.productid_am_production;
                    // The default id is the Google Play id, while the symbol is the id the game
                    // uses for GetPurchasableItemById and initiatePurchase.
                    ProductDefinition product = new ProductDefinition(item.symbol, googleProductId, PurchaseType.Consumable);

                    Dictionary<string, object> platformsDict = new Dictionary<string, object>();

                    //IOS
                    Dictionary<string, object> innerIOSDict = new Dictionary<string, object>();
                    //GOOGLE
                    Dictionary<string, object> innerGoogleDict = new Dictionary<string, object>();
                    //EDITOR
                    Dictionary<string, object> innerEditorDict = new Dictionary<string, object>();
                    //FACEBOOK
                    Dictionary<string, object> innerFacebookDict = new Dictionary<string, object>();

                    // Each platform entry is keyed "<platform>.Id", e.g. "GooglePlay.Id". The
                    // editor entry uses the symbol, so editor ids match the game's symbols.
                    innerIOSDict.Add(string.Format("{0}.Id", BillingPlatform.AppleAppStore), item.productid_ios_production);
                    innerGoogleDict.Add(string.Format("{0}.Id", BillingPlatform.GooglePlay), item.productid_am_production);
                    innerEditorDict.Add(string.Format("{0}.Id", BillingPlatform.UnityEditor), item.symbol);
                    innerFacebookDict.Add(string.Format("{0}.Id", BillingPlatform.Facebook), item.productid_facebook_production);

                    platformsDict.Add(BillingPlatform.AppleAppStore.ToString(), innerIOSDict);
                    platformsDict.Add(BillingPlatform.GooglePlay.ToString(), innerGoogleDict);
                    platformsDict.Add(BillingPlatform.UnityEditor.ToString(), innerEditorDict);
                    platformsDict.Add(BillingPlatform.Facebook.ToString(), innerFacebookDict);
                    product.Details.Add("platforms", platformsDict);

                    productDefinitions.Add(product);
                }

                // PaymentManager's completion and failure events drive the one-shot success and
                // fail callbacks below.
                PaymentManager.instance.OnPaymentComplete += successfulPurchase;
                PaymentManager.instance.OnPaymentFailed +=failedPurchase;

                //The order of initialisation is important, so we do this in sequence.
                Unibiller.onBillerReady += onBillerReady;
                Unibiller.onTransactionsRestored += onTransactionsRestored;
                Unibiller.onPurchaseFailed += onFailed;
                Unibiller.onPurchaseCompleteEvent += onPurchased;
                Unibiller.onPurchaseDeferred += onDeferred;
                Unibiller.onPurchaseRefunded += onRefunded;

                // Initialise is called only after every handler is subscribed, so onBillerReady
                // and the purchase events already have listeners.
                Unibiller.Initialise(productDefinitions);
            }
        }
    }

	#endregion // INIT

	// GETTERS =================================================================
	
	#region GETTERS

	public static PurchasableItem GetPurchasableItemById(string purchaseSymbol)
	{
		return Unibiller.GetPurchasableItemById(purchaseSymbol);
	}

    public static void InitateOfferPurchaseRequest(string listingSymbol, string offerSymbol, Action<string> successAction, Action<string, NetMsg.Response> errorAction)
    {
        InAppPurchaseService inAppPurchaseService = new InAppPurchaseService(Config.GetString("server"));
        inAppPurchaseService.InitiateOfferPurchaseRequest(listingSymbol, offerSymbol, successAction, errorAction);
    }

	#endregion // GETTERS

	// FINISH PURCHASES ========================================================
	
	#region FINISH PURCHASES
	
	/**
	 * Finish a pending purchase.
	 */
	public static void FinishPendingPurchases()
	{
	}
	
	#endregion // FINISH PURCHASES
	
	#region UNIBILL LISTENERS

	/**
	 * Notification that the android biller has successfully initialised and it is
	 * not in an error state.
	 * 
	 * Signature: onBillerReady(state)
	 * 
	 * @param UnibillState state
	 *        The value obtained by calling Unibiller.initialise and passing it a list of products.
	 *        Can not be called when state is CRITICAL_ERROR.                                       */
	public static void onBillerReady(UnibillState state)
	{
		if(state != UnibillState.CRITICAL_ERROR)
		{
			// just work out the currency
			string currency = string.Empty;
			// Only the first available item's currency is kept. For example, items unavailable
			// "EUR", available "USD", available "GBP" give "USD".
			foreach(PurchasableItem item in Unibiller.AllPurchasableItems)
			{
				if(item.AvailableToPurchase && string.IsNullOrEmpty(currency))
				{
					currency = item.isoCurrencySymbol;
				}
			}

			// Lets tell AppsFlyer what our currency is. This makes all our _revenue
			// report data available within the AppsFlyer interface.
			if(AppsFlyerDelegate.initComplete)
			{
				if(string.IsNullOrEmpty(currency))
				{
					Debug.LogWarning("[AppsFlyer] Unable to set currency code.");
				}
				else
				{
					// Exceptions from AppsFlyer are swallowed so that FinishPendingPurchases below
					// still runs.
					try{ AppsFlyer.setCurrencyCode(currency); }
					catch(Exception){}
				}
			}
		}

		// This runs even when the state is CRITICAL_ERROR.
		FinishPendingPurchases();
	}
	

	public static void onTransactionsRestored(bool success)
	{
		//Not needed at present
	}
	

	public static void onRefunded(PurchasableItem item)
	{
		//Not needed at present
	}
	

	/**
	 * A purchase has been successfully made, but requires final confirmation
	 * before it can be closed, call completePurchaseEvent(PurchaseEvent e)
	 * when the purchase has been successfully delivered, until this is done
	 * it may be repeated multiple times.
	 * 
	 * @param PurchaseEvent e
	 *        Data about the purchase made.
	 */
	public static void onPurchased(PurchaseEvent e)
	{
        // The purchase is not settled here. PaymentManager takes the transaction, and its complete
        // or failed event reaches the callbacks.
        PaymentTransaction paymentTransaction = new PaymentTransaction(Account.Instance.dbid.ToString(), e.PurchasedItem.Id, e.Receipt, e.PurchasedItem.priceInLocalCurrency.ToString(), e.PurchasedItem.isoCurrencySymbol, null);

        PaymentManager.instance.Add(paymentTransaction);
    }
    

	/**
	 * A purchase has been suspended pending external authentication (i.e.
	 * parental permission. It may complete successfully or fail later.
	 	 * A suspended iOS transaction.                                      
	 * http://developer.apple.com/in-app-purchase/In_App_Purchase_Guide/TransactionHandling/TransactionHandling.html
	 * 
	 * @param PurchasableItem item
	 * @return void
	 */
	public static void onDeferred(PurchasableItem item)
	{
	}

	public static void onFailed(PurchaseFailedEvent e)
	{
		// A user cancellation fires only the cancelled callbacks, with no error code and no
		// analytics event.
		if(e.Reason == PurchaseFailureReason.USER_CANCELLED)
		{
			cancelledPurchased();
		}
		else
		{
			// Codes 5, 6 and 666 let callers tell apart a store failure, a null symbol and an
			// unsupported platform.
			ErrorCode errorCode = new ErrorCode(5, GameSystem.GAME_CLIENT);
			failedPurchase(errorCode);

			// Analytics...
			CustomEvent e_fail = new CustomEvent("purchase_failed:"+e.Reason)
				.Category("client_error")
				.Subcategory("billing")
				.Value(e.PurchasedItem.Id);
			// The event name carries the failure reason after "purchase_failed:".
			e_fail.Send();
		} // fi
	} 
	
	#endregion // UNIBILL LISTENERS

    #region PUBLIC METHODS

    /// <summary>
    /// Callbacks are added before any check, so the null-symbol and unsupported-platform paths
    /// report through the fail callback just added. Because these are events, callbacks from
    /// earlier calls that have not fired yet stay attached and fire together with these.
    /// </summary>
    public static void startPurchase(MonoBehaviour owner, String symbol, Action success, Action<ErrorCode> fail, Action cancelled, Action delayed)
    {
        successCallback += success;
        failCallback += fail;
        cancelledCallback += cancelled;
        delayedCallback += delayed;


        //Ensure we dont attempt to initiate a purchase for a null symbol.
        if (symbol == null)
        {
            failedPurchase(new ErrorCode(6, GameSystem.GAME_CLIENT)); 
            return;
        } // fi


        // Only Android, iOS and WebGL reach the store. Every other runtime, including the editor,
        // fails at once.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.WebGLPlayer)
    	{
            // The result arrives later through onPurchased or onFailed.
            Unibiller.initiatePurchase(symbol, string.Empty);
		} // fi
		else 
		{
			ErrorCode UNSUPPORTED = 
			new ErrorCode(666, GameSystem.GAME_CLIENT);
			failedPurchase(UNSUPPORTED);
		} // fi-esle
    } // startPurchase()

   

    /// <summary>
    /// Only the success list is cleared after firing. PurchaseSuccessful stays subscribed and fires
    /// on every completed payment.
    /// </summary>
    private static void successfulPurchase(PaymentTransaction paymentTransaction)
    {
        if (successCallback != null)
        {
            successCallback();
            successCallback = null;
        }

        if (PurchaseSuccessful != null)
        {
            PurchaseSuccessful(paymentTransaction);
        } // fi
    } // successfulPurchase()

    /// <summary>
    /// The transaction argument is not read. Only the fail list is invoked and cleared.
    /// </summary>
    private static void failedPurchase(ErrorCode errorCode, PaymentTransaction paymentTransaction = null)
    {
        if (failCallback != null)
        {
            failCallback(errorCode);
            failCallback = null;
        } // fi
    } // failedPurchase()

    private static void cancelledPurchased()
    {
        if (cancelledCallback != null)
        {
            cancelledCallback();
        }
        cancelledCallback = null;
    } // cancelledPurchased()

    /// <summary>
    /// Clears the success, fail and cancelled lists. delayedCallback and PurchaseSuccessful are
    /// left as they are.
    /// </summary>
    public static void Reset()
    {
        successCallback = null;
        failCallback = null;
        cancelledCallback = null;
    } // reset()

	#endregion // PUBLIC METHODS
} // PurchaseDelegate
