/*
 * Wraps Unity IAP for a fixed catalog of five consumable gold packs and twelve non-consumable
 * avatars, each mapped to a short index. Init creates the singleton; NonconsumablesFromServer
 * records the avatars the user already owns and then calls InitStoreController, which either
 * starts store initialization with every catalog id or, once the static controller exists, replays
 * pending transactions. A purchase runs BuyProduct, then the store's InitiatePurchase, then
 * ProcessPurchase, which validates the receipt, parks the product in PendingProductTransactions,
 * raises OnIAPPurchaseCompleted and returns Pending. A listener then calls ConfirmPendingProduct
 * to record avatar ownership, finish the store transaction and drop the pending entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;


/// <summary>
/// Holds its own static id-to-index tables; its private Init fills the gold table with the same ids
/// and indices as IAPManager.ConsumableProducts_Gold and leaves the non-consumable table untouched.
/// </summary>
internal class IAPHolder
{
    static Dictionary<string, short> ConsumableProducts = new Dictionary<string, short>();
    static Dictionary<string, short> NonconsumableProducts = new Dictionary<string, short>();
    static bool is_initialized = false;

    private static void Init()
    {
        if (is_initialized)
            return;

        // Indexer assignment rather than Add, so a repeated call rewrites the same five entries
        // instead of throwing on duplicate keys.
        ConsumableProducts["gold100"] = 0;
        ConsumableProducts["gold250"] = 1;
        ConsumableProducts["gold1000"] = 2;
        ConsumableProducts["gold2500"] = 3;
        ConsumableProducts["gold7500"] = 4;
    }
}

public class IAPManager : IStoreListener
{
    public static IAPManager Instance;

    /// <summary>
    /// Avatar ids the user owns, filled from the server list and from confirmed purchases;
    /// ProcessPurchase checks it to skip products that are already owned.
    /// </summary>
    List<string> UserNonconsumableIAPs;

    /// <summary>
    /// Static, so the store connection outlives an IAPManager that a later Init replaces; both
    /// fields are set only in OnInitialized.
    /// </summary>
    private static IStoreController m_StoreController;  
    private static IExtensionProvider m_StoreExtensionProvider;  

    public delegate void IAPNonConsumablePurchaseValidated(string product_id);
    public event IAPNonConsumablePurchaseValidated OnIAPNonConsumablePurchaseValidated;
    public delegate void IAPPurchaseCompleted(string product_id, string transaction_id, ProductType type);
    public event IAPPurchaseCompleted OnIAPPurchaseCompleted;

    /// <summary>
    /// Every key here is registered with the store as NonConsumable, so the ids must match the
    /// store's product ids; the short values are what the Convert methods translate to and from.
    /// </summary>
    public static Dictionary<string, short> NonConsumableProducts = new Dictionary<string, short>
    {
        {"avatar_31", 0},
        {"avatar_32", 1},
        {"avatar_33", 2},
        {"avatar_34", 3},
        {"avatar_35", 4},
        {"avatar_36", 5},
        {"avatar_37", 6},
        {"avatar_38", 7},
        {"avatar_39", 8},
        {"avatar_40", 9},
        {"avatar_41", 10},
        {"avatar_42", 11}
    };

    /// <summary>
    /// Every key is registered as Consumable; ConvertConsumableProduct("gold250") returns 1 from
    /// this table.
    /// </summary>
    public static Dictionary<string, short> ConsumableProducts_Gold = new Dictionary<string, short>
    {
        {"gold100", 0},
        {"gold250", 1},
        {"gold1000", 2},
        {"gold2500", 3},
        {"gold7500", 4}
    };

    /// <summary>
    /// Products whose ProcessPurchase returned Pending and that still wait for
    /// ConfirmPendingProduct; ProcessPendingTransactions raises the completion event again for each
    /// of them.
    /// </summary>
    public static List<Product> PendingProductTransactions = new List<Product>();

    public static IAPManager GetInstance()
    {
        return Instance;
    }

    /// <summary>
    /// A second call replaces Instance, losing the old owned list and event subscribers, while the
    /// static store references stay.
    /// </summary>
    public static void Init()
    {
        Instance = new IAPManager();
        Instance.InitInstance();
    }

    private void InitInstance()
    {
        // Paired with SubsystemInitEnd, which InitStoreController calls on both of its branches.
        UserManager.GetInstance().SubsystemInitStart();

        UserNonconsumableIAPs = new List<string>();
    }

    /// <summary>
    /// With no controller yet this only starts the asynchronous initialization; with one, it
    /// re-raises completion events for the transactions still pending.
    /// </summary>
    public void InitStoreController()
    {
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
        else
        {
            ProcessPendingTransactions();
        }
        UserManager.GetInstance().SubsystemInitEnd();
    }

    public string ConvertConsumableProductString(short product_id)
    {
        string product_id_str = string.Empty;
        // Reverse lookup by linear scan: 2 yields "gold1000", and an index with no entry yields an
        // empty string.
        foreach (KeyValuePair<string,short> entry in ConsumableProducts_Gold)
        {
            if(entry.Value == product_id)
            {
                product_id_str = entry.Key;
                break;
            }
        }

        return product_id_str;
    }

    public short ConvertConsumableProduct(string product_id)
    {
        if (ConsumableProducts_Gold.ContainsKey(product_id))
            return ConsumableProducts_Gold[product_id];

        // short.MaxValue (32767) marks an unknown id, since no catalog index comes near it.
        return short.MaxValue;
    }

    public string ConvertNonConsumableProductString(short product_id)
    {
        string product_id_str = string.Empty;
        // Same reverse scan over the avatar table: 0 yields "avatar_31".
        foreach (KeyValuePair<string, short> entry in NonConsumableProducts)
        {
            if (entry.Value == product_id)
            {
                product_id_str = entry.Key;
                break;
            }
        }

        return product_id_str;
    }

    public short ConvertNonConsumableProduct(string product_id)
    {
        if (NonConsumableProducts.ContainsKey(product_id))
            return NonConsumableProducts[product_id];

        // Same sentinel as the consumable converter for ids outside the avatar table.
        return short.MaxValue;
    }

    public void InitializePurchasing()
    {
        UnityEngine.Debug.Log("IAP:InitializePurchasing ");
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // The product list sent to the store is exactly the keys of the two tables, so a product
        // missing from them cannot be bought or priced.
        foreach (KeyValuePair<string, short> entry in ConsumableProducts_Gold)
        {
            builder.AddProduct(entry.Key, ProductType.Consumable);
        }

        foreach (KeyValuePair<string, short> entry in NonConsumableProducts)
        {
            builder.AddProduct(entry.Key, ProductType.NonConsumable);
        }

        // Asynchronous: the outcome arrives later in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public string GetProductPrice(string product_id)
    {
        if (IsInitialized())
        {
            // Returns an empty string both before initialization and for a product the store does
            // not offer, so callers cannot tell these cases apart.
            Product p = m_StoreController.products.WithID(product_id);
            if (p != null && p.availableToPurchase)
            {
                UnityEngine.Debug.Log("IAP:GetProductPrice " + product_id + " " + p.metadata.localizedPriceString);
                return p.metadata.localizedPriceString;
            }
            else
            {
                UnityEngine.Debug.Log("IAP:GetProductPrice " + product_id + " No metadata");
                return string.Empty;
            }
        }
        else
        {
            UnityEngine.Debug.Log("IAP:NOT INITIALIZED  GetProductPrice");
            return string.Empty;
        }
    }

    public void BuyProduct(string product_id)
    {
        Debug.Log("OnPurchaseStart");
        // The flag is cleared again in ProcessPurchase and in OnPurchaseFailed.
        Dispatcher.instance.isIAPShown = true;

        BuyProductID(product_id);
    }

    private void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // The outcome arrives later through ProcessPurchase or OnPurchaseFailed.
                m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                // This branch only logs; the user is shown a message only in the uninitialized
                // branch below.
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            string header_text = LocalizationManager.GetInstance().GetText("IAP_ERR_HEADER");
            string message_text = LocalizationManager.GetInstance().GetText("IAP_ERR_PURCHASING_UNAVAILABLE");
            UserManager.GetInstance().ShowMessage(header_text, message_text, false, true, false, string.Empty, string.Empty, string.Empty, null, null, null, "Hangar", true);
		}
    }

    /// <summary>
    /// IsInitialized needs both references, so purchases and prices work only after this callback
    /// has run.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("IAP: OnInitialized: PASS");
        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }

    /// <summary>
    /// The references stay null, so IsInitialized stays false and the next InitStoreController call
    /// starts initialization again.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check InitializationFailureReason for reason.
        Debug.Log("IAP: OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Accepts the receipt only if the validator does not throw and every product id it contains
    /// appears in one of the two catalog tables. A receipt that yields no entries stays valid.
    /// </summary>
    bool IsPurchaseValid(Product purchased_product)
    {
        bool is_valid = true;

        // The validator checks the receipt's store signature against the bundled tangle data and
        // the app identifier, and throws IAPSecurityException when the check fails.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(),
                Application.identifier);
        string product_id_to_check = string.Empty;
        string transaction_id = string.Empty;
        try
        {
            // On Google Play, result has a single product ID.
            // On Apple stores, receipts contain multiple products.
            IPurchaseReceipt[] result = validator.Validate(purchased_product.receipt);
            // For informational purposes, we list the receipt(s)
            Debug.Log("IAP::Receipt is valid. Contents:");
            // An Apple receipt may list several products, and any unknown id among them rejects
            // the whole purchase.
            foreach (IPurchaseReceipt productReceipt in result)
            {
                GooglePlayReceipt google = productReceipt as GooglePlayReceipt;
                if (google != null)
                    Debug.Log("IAP::GoogleRecipt " + google.purchaseState);
                Debug.Log(productReceipt.productID);
                // Overwritten on each pass, so after the loop it holds only the last receipt's id,
                // as transaction_id does below.
                product_id_to_check = productReceipt.productID;
                Debug.Log(productReceipt.purchaseDate);
                Debug.Log(productReceipt.transactionID);
                transaction_id = productReceipt.transactionID;
                
                if(!NonConsumableProducts.ContainsKey(product_id_to_check) && !ConsumableProducts_Gold.ContainsKey(product_id_to_check))
                {
                    Debug.Log("IAPRecieptValidation: product id incorrect " + product_id_to_check);
                    is_valid = false;
                }                
            }
        }
        catch (IAPSecurityException)
        {
            Debug.Log("IAP::Invalid receipt, not unlocking content");
            is_valid = false;
        }

        return is_valid;
    }

    /// <summary>
    /// The store calls this once the payment succeeds. Invalid or already owned products end with
    /// Complete and nothing granted; everything else is queued as pending, announced through
    /// OnIAPPurchaseCompleted and left open for ConfirmPendingProduct.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Dispatcher.instance.isIAPShown = false;
        Debug.Log("IAP: ProcessPurchase " + args.purchasedProduct.definition.id);

        bool is_valid = IsPurchaseValid(args.purchasedProduct);

		Debug.Log("IAP: ProcessPurchase: is_valid " + is_valid);

		if (!is_valid)
		{
			string header_text = LocalizationManager.GetInstance().GetText("IAP_ERR_HEADER");
            string message_text = LocalizationManager.GetInstance().GetText("IAP_ERR_MESSAGE");
            UserManager.GetInstance().ShowMessage(header_text, message_text, false, true, false, string.Empty, string.Empty, string.Empty, null, null, null, "Hangar", true);
			// Complete tells the store the transaction is finished, so a rejected receipt is not
			// delivered again.
			return PurchaseProcessingResult.Complete;
		}

        // An avatar the user already owns is finished without a new event, which stops the store
        // from delivering it again.
        if (UserNonconsumableIAPs.Contains(args.purchasedProduct.definition.id))
        {
            Debug.Log("IAP: ProcessPurchase Product already bought (on server)" + args.purchasedProduct.definition.id);
            return PurchaseProcessingResult.Complete;
        }

        // The decimal localized price is cast to int, dropping the fraction: 4.99 is reported as
        // 4.
        GameAnalyticsSDK.GameAnalytics.NewBusinessEventGooglePlay(args.purchasedProduct.metadata.isoCurrencyCode,
            (int)args.purchasedProduct.metadata.localizedPrice,
            args.purchasedProduct.definition.storeSpecificId,
            args.purchasedProduct.definition.storeSpecificId,
            string.Empty,
            args.purchasedProduct.receipt,
            args.purchasedProduct.transactionID);

        if (is_valid)
        {
            // Kept here until ConfirmPendingProduct removes it by product id.
            PendingProductTransactions.Add(args.purchasedProduct);

            Debug.Log("IAP::ProcessPurchase " + args.purchasedProduct.definition.id + " transaction " + args.purchasedProduct.transactionID);            

            if (NonConsumableProducts.ContainsKey(args.purchasedProduct.definition.id))
            {
                Dispatcher.instance.InvokeOnMainThread(delegate ()
                {
                    if (OnIAPPurchaseCompleted != null)
                        OnIAPPurchaseCompleted(args.purchasedProduct.definition.id, args.purchasedProduct.transactionID, ProductType.NonConsumable);
                });
            }
            else if(ConsumableProducts_Gold.ContainsKey(args.purchasedProduct.definition.id))
            {
                Dispatcher.instance.InvokeOnMainThread(() =>
                {
                    if (OnIAPPurchaseCompleted != null)
                        OnIAPPurchaseCompleted(args.purchasedProduct.definition.id, args.purchasedProduct.transactionID, ProductType.Consumable);
                });
            }

            // Pending keeps the store transaction open until ConfirmPendingPurchase; Unity IAP
            // delivers unfinished transactions to ProcessPurchase again on a later start.
            return PurchaseProcessingResult.Pending;
        }

        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Maps each listed failure reason to a localized message key; any other reason gets an empty
    /// string.
    /// </summary>
    string GetPurchaseFailureText(PurchaseFailureReason reason)
    {
        switch (reason)
        {
            case PurchaseFailureReason.PurchasingUnavailable:
                return LocalizationManager.GetInstance().GetText("IAP_ERR_PURCHASING_UNAVAILABLE");

            case PurchaseFailureReason.ExistingPurchasePending:
                return LocalizationManager.GetInstance().GetText("IAP_ERR_EXISTING_PENDING");

            case PurchaseFailureReason.ProductUnavailable:
                return LocalizationManager.GetInstance().GetText("IAP_ERR_PRODUCT_UNAVAILABLE");

            case PurchaseFailureReason.SignatureInvalid:
                return LocalizationManager.GetInstance().GetText("IAP_ERR_SIGNATURE_INVALID");

            case PurchaseFailureReason.UserCancelled:
                return LocalizationManager.GetInstance().GetText("IAP_ERR_USER_CANCELLED");

            case PurchaseFailureReason.PaymentDeclined:
                return LocalizationManager.GetInstance().GetText("IAP_ERR_PAYMENT_DECLINED");

            case PurchaseFailureReason.DuplicateTransaction:
                return LocalizationManager.GetInstance().GetText("IAP_ERR_DUPLICATE_TRANSACTION");

            case PurchaseFailureReason.Unknown:
                return LocalizationManager.GetInstance().GetText("IAP_ERR_UNKNOWN");
        }
        return string.Empty;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.

		Dispatcher.instance.isIAPShown = false;

        // A cancellation resets the flag above but shows no message.
        if (failureReason == PurchaseFailureReason.UserCancelled)
            return;

        string header_text = LocalizationManager.GetInstance().GetText("IAP_ERR_HEADER");
        string message_text = GetPurchaseFailureText(failureReason);
        UserManager.GetInstance().ShowMessage(header_text, message_text, false, true, false, string.Empty, string.Empty, string.Empty, null, null, null, "Hangar", true);

		Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
    }

    /// <summary>
    /// Uses m_StoreController without a check, so it must run only after OnInitialized. An id the
    /// store does not know is ignored.
    /// </summary>
    public void ConfirmPendingProduct(string product_id)
    {
        Product prod = m_StoreController.products.WithID(product_id);
        if (prod != null)
        {

            UnityEngine.Debug.Log("IAP:ConfirmPendingProduct " + product_id);

            if (NonConsumableProducts.ContainsKey(product_id))
            {
                // Adds the avatar to the owned list, which raises the validated event only if it
                // is new, before the event is raised again below.
                NewNonconsumableIap(product_id);              

                Dispatcher.instance.InvokeOnMainThread(delegate ()
                {
                    if (OnIAPNonConsumablePurchaseValidated != null)
                        OnIAPNonConsumablePurchaseValidated(product_id);
                });
            }

            // Then confirm the pending purchase.
            m_StoreController.ConfirmPendingPurchase(prod);

            //clear pending transaction
            int index = PendingProductTransactions.FindIndex(x => x.definition.id == product_id);

            // Only the first pending entry with this id is removed, so two pending purchases of
            // the same pack need two calls.
            if (index != -1)
                PendingProductTransactions.RemoveAt(index);
        }
    }

    /// <summary>
    /// Entries are not removed here, so each call raises the completion event again for every
    /// pending product until ConfirmPendingProduct clears it.
    /// </summary>
    public void ProcessPendingTransactions()
    {
        foreach (var prod in PendingProductTransactions)
        {
            UnityEngine.Debug.Log("IAP:ProcessPendingTransactions. Transaction: " + prod.transactionID + " product " + prod.definition.id);

            // Products without a receipt are skipped because IsPurchaseValid validates the
            // receipt.
            if (prod.hasReceipt)
            {
                if (IsPurchaseValid(prod))
                {

                    if (ConsumableProducts_Gold.ContainsKey(prod.definition.id))
                    {
                        Dispatcher.instance.InvokeOnMainThread(() =>
                        {
                            if (OnIAPPurchaseCompleted != null)
                                OnIAPPurchaseCompleted(prod.definition.id, prod.transactionID, ProductType.Consumable);
                        });
                    }
                    else if (NonConsumableProducts.ContainsKey(prod.definition.id))
                    {
                        Dispatcher.instance.InvokeOnMainThread(() =>
                        {
                            if (OnIAPPurchaseCompleted != null)
                                OnIAPPurchaseCompleted(prod.definition.id, prod.transactionID, ProductType.NonConsumable);
                        });
                    }
                }
            }
        }
    }

    /// <summary>
    /// Owned avatars are recorded before the store is initialized, so ProcessPurchase can already
    /// skip them when the store delivers old transactions.
    /// </summary>
    public void NonconsumablesFromServer(HashSet<string> products_owned)
    {
        foreach(string entry in products_owned)
        {
            NewNonconsumableIap(entry);
        }

        InitStoreController();        
    }

    void NewNonconsumableIap(string product_id)
    {
        // The Contains check prevents duplicate ids and a repeated validated event for an avatar
        // that is already recorded.
        if (!UserNonconsumableIAPs.Contains(product_id))
        {
            UserNonconsumableIAPs.Add(product_id);

            Dispatcher.instance.InvokeOnMainThread(delegate ()
            {
                if (OnIAPNonConsumablePurchaseValidated != null)
                    OnIAPNonConsumablePurchaseValidated(product_id);
            });
        }
    }

    public bool IsNonconsumableAlreadyBought(string product_id)
    {
        return UserNonconsumableIAPs.Contains(product_id);
    }
}
