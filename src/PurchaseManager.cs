/*
 * Sets up Unity IAP for a fixed list of consumable hint packs and credits the current profile with
 * hints when a purchase is processed. Store state lives in static fields filled by the
 * OnInitialized callback, so the static helpers work from anywhere once initialization succeeds.
 * The scene object's Start stores itself as the listener before calling Init, and results are
 * reported through static events.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class ProductReward
{
    public string id;
    public int hints;
    public float cost;
}

public class PurchaseManager : MonoBehaviour, IStoreListener
{
    public delegate void EventHandler();
    public static event EventHandler OnInit;
    public static event EventHandler OnInitFail;

    public delegate void ProductEventHandler(Product product);
    public static event ProductEventHandler OnPurchase;
    public static event ProductEventHandler OnPurchaseFail;

    private static PurchaseManager instance;
    private static IStoreController mStoreController;
    private static IExtensionProvider mStoreExtensionProvider;
    private static bool initInProgress = false;

    /// <summary>
    /// Each entry ties a store product id to the number of hints it grants; Init registers every id
    /// as a consumable, and ProcessPurchase and GetReward look entries up by exact ordinal id.
    /// </summary>
    public static ProductReward[] consumableRewards = new ProductReward[]
    {
        new ProductReward() { id = "com.evlerio.games.symmetry.drawing.puzzles.iap.5hints", cost = 1, hints = 5 },
        new ProductReward() { id = "com.evlerio.games.symmetry.drawing.puzzles.iap.25hints", cost = 4, hints = 25 },
        new ProductReward() { id = "com.evlerio.games.symmetry.drawing.puzzles.iap.75hints", cost = 10, hints = 75 }
    };


    private void Start()
    {
        instance = this;

        if (mStoreController == null)
            Init();
    }

    public static void Init()
    {
        if (initInProgress || isInitialized)
            return;

        initInProgress = true;
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach(ProductReward reward in consumableRewards)
        {
            builder.AddProduct(reward.id, ProductType.Consumable);
        }

        // The static instance is passed as the store listener, so this relies on Start having set
        // it first; a call made earlier passes a null listener.
        UnityPurchasing.Initialize(instance, builder);
    }

    public static bool isInitialized
    {
        get
        {
            return mStoreController != null && mStoreExtensionProvider != null;
        }
    }

    public static Product[] products
    {
        get
        {
            // Returns an empty array rather than null before initialization, so callers can
            // iterate without checking.
            if (!isInitialized)
                return new Product[0];

            return mStoreController.products.all;
        }
    }

    public static ProductReward GetReward(string id)
    {
        foreach(ProductReward reward in consumableRewards)
        {
            if(string.Equals(id, reward.id, StringComparison.Ordinal))
            {
                return reward;
            }
        }
        // No match, including a null id, yields null.
        return null;
    }

    public static void BuyProduct(string productId)
    {
        if (isInitialized)
        {
            Product product = mStoreController.products.WithID(productId);
            // Unknown ids and products the store marks unavailable are dropped silently; no
            // failure event is raised for them, nor when the store is not initialized.
            if (product != null && product.availableToPurchase)
            {
                mStoreController.InitiatePurchase(product);
            }
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        initInProgress = false;
        mStoreController = controller;
        mStoreExtensionProvider = extensions;
        if (OnInit != null)
            OnInit();
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        initInProgress = false;
        if (OnInitFail != null)
            OnInitFail();
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // An id missing from consumableRewards grants nothing and raises no event, yet still
        // returns Complete, which tells the store the transaction is finished.
        foreach (ProductReward reward in consumableRewards)
        {
            if (string.Equals(args.purchasedProduct.definition.id, reward.id, StringComparison.Ordinal))
            {
                ProfilesManager.currentProfile.hintsCount += reward.hints;
                if (OnPurchase != null)
                    OnPurchase(args.purchasedProduct);
                break;
            }
        }
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        if (OnPurchaseFail != null)
            OnPurchaseFail(product);
    }
}
