/*
 * Wraps Unity IAP for a fixed set of non-consumable products mapped from eStoreProducts to store
 * IDs. Init registers every mapped product and starts initialization, which runs asynchronously;
 * Unity IAP then calls OnInitialized, which stores the controller and extensions in static fields
 * shared by all instances. Buy adds a callback to the static onComplete event and starts a
 * purchase. The result arrives later in ProcessPurchase, which validates the receipt, or in
 * OnPurchaseFailed; either path invokes the pending callbacks once, with the product or with
 * eStoreProducts.None, and then clears them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class StoreMobile : IStoreListener
{
	/// <summary>
	/// Products missing from this map cannot be bought or priced: Buy and GetLocalizedPrice index
	/// it directly, and the indexer throws KeyNotFoundException for keys such as
	/// eStoreProducts.None.
	/// </summary>
	public static readonly Dictionary<eStoreProducts, string> IAP_PRODUCT_ID = new Dictionary<eStoreProducts, string>()
	{
		{eStoreProducts.RemoveAds, "com.norretor.gravityglide.remove_ads"},
        {eStoreProducts.GuitarSkin, "com.norretor.gravityglide.skin_guitar"},
        {eStoreProducts.MummySkin, "com.norretor.gravityglide.skin_mummy"},
        {eStoreProducts.WcSkin, "com.norretor.gravityglide.skin_wc"},
	};

	private static IStoreController  m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;
    /// <summary>
    /// One-shot callback list: after a purchase outcome it is set to null, and a later += on the
    /// null event starts a new list. All callbacks added before an outcome are invoked together.
    /// </summary>
    private static event Action<eStoreProducts> onComplete = delegate { };

    public void Init()
    {
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }
    
    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            Debug.Log("=== IsInitialized = ");
            return;
        }
        
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        IAP_PRODUCT_ID.ForEach(p =>
        {
            Debug.Log("== Product init: " + p.Value);
            // The same ID string is used for both the Apple and Google stores.
            builder.AddProduct(p.Value, ProductType.NonConsumable, new IDs
            {
                { p.Value, AppleAppStore.Name },
                { p.Value, GooglePlay.Name },
            });
        });

        // Initialization is asynchronous; until OnInitialized runs, IsInitialized returns false
        // and BuyProductID only logs.
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogError("=== OnInitializeFailed InitializationFailureReason:" + error);
    }

    
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        if (onComplete != null)
        {
            onComplete(eStoreProducts.None);
            onComplete = null;
        }

        Debug.Log("====" + String.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
    }

   
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Only the map entry whose ID equals the purchased product's ID under ordinal comparison
        // is handled; if no entry matches, no callback is invoked.
        IAP_PRODUCT_ID.ForEach(p =>
        {
            if (String.Equals(args.purchasedProduct.definition.id, p.Value, StringComparison.Ordinal))
            {
                var validPurchase = false;
                var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
               
                try
                {
                    var result = validator.Validate(args.purchasedProduct.receipt);

                    // A receipt may list several purchases. Entries whose product ID is not in the
                    // map are skipped, and the validPurchase guard sends analytics for the
                    // matching product at most once.
                    foreach (IPurchaseReceipt productReceipt in result)
                    {
                        if (!IAP_PRODUCT_ID.ContainsValue(productReceipt.productID))
                        {
                            Debug.LogError("=== User try hack game with product ID = " + productReceipt.productID);
                            continue;
                        }

                        if (!validPurchase && String.Equals(productReceipt.productID, p.Value, StringComparison.Ordinal))
                        {
                            validPurchase = true;
                            var localProduct = m_StoreController.products.WithID(productReceipt.productID);
                            FacebookController.SendAnalitics((float)localProduct.metadata.localizedPrice, localProduct.metadata.isoCurrencyCode, (int)p.Key);
                            NetworkController.Instance.SendPaymentStatistics(localProduct.metadata.isoCurrencyCode,
                                localProduct.metadata.localizedPrice.ToString(), (int)p.Key);
                        }
                    }
                }
                catch (IAPSecurityException)
                {
                    Debug.Log("==== Invalid receipt, not unlocking content");
                    validPurchase = false;
                }

                if(validPurchase)
                {
                    if (onComplete != null)
                    {
                        onComplete(p.Key);
                        onComplete = null;
                    }
                }
                else
                {
                    if (onComplete != null)
                    {
                        onComplete(eStoreProducts.None);
                        onComplete = null;
                    }
                }
            }
        });

        // Complete is returned in every case, including failed validation, so Unity IAP treats the
        // transaction as finished.
        return PurchaseProcessingResult.Complete;
    }

    private void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Debug.Log("== Products count: " + m_StoreController.products.all.Length);
            Debug.Log("== BUY Product ID: " + productId);
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("==== BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log(" ==== BuyProductID FAIL. Not initialized.");
        }
    }

    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    private static eStoreProducts _currProduct = eStoreProducts.None;

    /// <summary>
    /// If the purchase is not started (store not initialized or product unavailable), nothing
    /// invokes the callback here; it stays in onComplete until the next ProcessPurchase or
    /// OnPurchaseFailed.
    /// </summary>
    public void Buy(eStoreProducts id, Action<eStoreProducts> callback)
    {
        _currProduct = id;
        onComplete += callback;
        BuyProductID(IAP_PRODUCT_ID[id]);
    }

    /// <summary>
    /// Returns an empty string until the store is initialized, or when the product is not found.
    /// </summary>
    public string GetLocalizedPrice(eStoreProducts key)
    {       
        if(m_StoreController != null && m_StoreController.products != null)
        {
            var localProduct = m_StoreController.products.WithID(IAP_PRODUCT_ID[key]);
            if (localProduct != null)
            {
                return localProduct.metadata.localizedPriceString;
            }    
        }

        return string.Empty;
    }
}
