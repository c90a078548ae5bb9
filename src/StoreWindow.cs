/*
 * Store screen that lists purchasable products and reports completed purchases. On show it either
 * builds the list at once, or shows a loading indicator and starts PurchaseManager initialization,
 * then builds the list from the init callback or shows an error with a retry button. Items are
 * clones of a template object wired to OnItemClick, which starts a purchase by store-specific id.
 * A successful purchase closes the store and opens a message window stating the reward.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class StoreWindow : Window
{
    [Space]
	public Image back;
    public Text title;
    public Text message;
    public GameObject item;
    [Space]
    public GameObject loadingIndicator;
    public GameObject loadingError;
    public GameObject tryAgainButton;
    public Text loadingErrorMessage;
    public Text tryAgainButtonLabel;
    
    protected override void ShowWindow(bool immediate = false)
    {
        base.ShowWindow(immediate);
        loadingError.SetActive(false);
        item.SetActive(false);
        if (!PurchaseManager.isInitialized)
        {
            loadingIndicator.SetActive(true);
            PurchaseManager.OnInit += OnPurchaseManagerInit;
            PurchaseManager.OnInitFail += OnPurchaseManagerInitFail;
            PurchaseManager.Init();
        }
        else
        {
            loadingIndicator.SetActive(false);
            Init();
        }
        PurchaseManager.OnPurchase += OnPurchase;
        PurchaseManager.OnPurchaseFail += OnPurchaseFail;
        OnLanguageChange();
        OnColorSchemeChange();
    }

    /// <summary>
    /// The PurchaseManager, Settings and Localizing events are reached through their types, so they
    /// are detached here to stop them calling into a destroyed window.
    /// </summary>
    void OnDestroy()
    {
        PurchaseManager.OnInit -= OnPurchaseManagerInit;
        PurchaseManager.OnInitFail -= OnPurchaseManagerInitFail;
        PurchaseManager.OnPurchase -= OnPurchase;
        PurchaseManager.OnPurchaseFail -= OnPurchaseFail;
        Settings.OnColorSchemeChange -= OnColorSchemeChange;
		Localizing.OnLanguageChange -= OnLanguageChange;
    }

    private void OnLanguageChange()
    {
        title.text = Strings.Get("Store_Title");
        message.text = Strings.Get("Store_Message");
        loadingErrorMessage.text = Strings.Get("Store_LoadingErrorMessage");
        tryAgainButtonLabel.text = Strings.Get("Store_TryAgainButtonLabel");
    }

    private void OnColorSchemeChange()
    {
        back.color = Settings.windowsBackColor;
        title.color = Settings.textColor;
        message.color = Settings.textColor;
        tryAgainButton.GetComponent<Image>().color = Settings.GetColor("nefrit");
    }
    
    public void OnTryAgainButtonClick()
    {
        loadingIndicator.SetActive(true);
        loadingError.SetActive(false);
        PurchaseManager.Init();
    }
    
    /// <summary>
    /// The init handlers stay subscribed on failure, so a retry through OnTryAgainButtonClick
    /// reports back through them again.
    /// </summary>
    private void OnPurchaseManagerInitFail()
    {
        loadingIndicator.SetActive(false);
        loadingError.SetActive(true);
    }

    void OnPurchaseManagerInit()
    {
        // Both init handlers are removed on success, so later init events do not build the list a
        // second time.
        PurchaseManager.OnInit -= OnPurchaseManagerInit;
        PurchaseManager.OnInitFail -= OnPurchaseManagerInitFail;
        loadingIndicator.SetActive(false);
        Init();
    }

    /// <summary>
    /// Clones the template once per product; two products, for example, give Item0 and Item1 under
    /// the template's parent. Passing false to SetParent keeps each clone's local layout. The
    /// template is destroyed afterwards, so with zero products the list stays empty.
    /// </summary>
    void Init()
    {
        for (int i = 0; i < PurchaseManager.products.Length; i++)
        {
            GameObject new_item = Instantiate(item);
            new_item.name = "Item" + i;
            new_item.transform.SetParent(item.transform.parent, false);
            new_item.SetActive(true);
            StoreItem store_item = new_item.GetComponent<StoreItem>();
            store_item.OnClick += OnItemClick;
            store_item.product = PurchaseManager.products[i];
        }
        Destroy(item);
    }

    void OnItemClick(StoreItem item)
    {
        SoundManager.PlaySoundFX(SoundFX.Tap);
        PurchaseManager.BuyProduct(item.product.definition.storeSpecificId);
    }

    void OnPurchase(Product product)
    {
        Close();
        // The reward is looked up by the product's store-specific id, and its hints count fills
        // the PurchaseMessage format.
        ProductReward reward = PurchaseManager.GetReward(product.definition.storeSpecificId);
        MessageWindow window = (MessageWindow)WindowsManager.ShowWindow(WindowType.MessageWindow);
        window.message.text = String.Format(Strings.Get("PurchaseMessage"), reward.hints);
        window.OnButtonClick += OnMessageWindowButtonClick;
    }

    /// <summary>
    /// One-shot handler: it detaches itself before closing the message window, so a later click on
    /// that window does not reach it.
    /// </summary>
    void OnMessageWindowButtonClick(Window window, WindowButtonType buttonType = WindowButtonType.Ok)
    {
        window.OnButtonClick -= OnMessageWindowButtonClick;
        window.Close();
    }

    void OnPurchaseFail(Product product)
    {
        
    }
}
