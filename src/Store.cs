/*
 * Runs the store scene. It waits for PurchaseManager to initialise, showing a loading indicator or
 * an error with a retry button, and then builds one StoreItem per product by cloning a hidden
 * template. Clicking an item starts a purchase by store id. A successful purchase opens a message
 * window showing the hint reward, and that window is closed by a handler that unsubscribes on the
 * first click.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class Store : MonoBehaviour
{
	public Camera uiCamera;
	public GameObject uiCanvas;

	public GameObject loadingIndicator;
	public GameObject loadingError;
	public Text loadingErrorMessage;
	public Text tryAgainButtonLabel;

	public Text message;
	public GameObject item;

	void Start()
	{
		GameObject backButton = Instantiate(Resources.Load<GameObject>("UI/Components/BackButton"));
		backButton.name = "BackButton";
		backButton.transform.SetParent(uiCanvas.transform, false);
		backButton.GetComponent<BackButton>().sceneType = SceneType.Menu;

		GameObject settingsButton = Instantiate(Resources.Load<GameObject>("UI/Components/SettingsButton"));
		settingsButton.name = "SettingsButton";
		settingsButton.transform.SetParent(uiCanvas.transform, false);

		GameObject statisticLine = Instantiate(Resources.Load<GameObject>("UI/Components/StatisticLine"));
		statisticLine.name = "StatisticLine";
		statisticLine.transform.SetParent(uiCanvas.transform, false);

		loadingError.SetActive(false);
		item.SetActive(false);
		// Init success and failure handlers are attached only when initialisation is still
		// pending; otherwise the products are available and the list is built right away.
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
		loadingErrorMessage.text = Strings.Get("Store_LoadingErrorMessage");
		tryAgainButtonLabel.text = Strings.Get("Store_TryAgainButtonLabel");

		// Purchase events stay subscribed for the whole scene and are removed in OnDestroy
		// together with the others.
		PurchaseManager.OnPurchase += OnPurchase;
		PurchaseManager.OnPurchaseFail += OnPurchaseFail;

		OnColorSchemeChange();
		Settings.OnColorSchemeChange += OnColorSchemeChange;

		OnLanguageChange();
		Localizing.OnLanguageChange += OnLanguageChange;
	}

	void OnDestroy()
	{
		// Removing handlers that were never added, or were already removed on success, does
		// nothing.
		PurchaseManager.OnInit -= OnPurchaseManagerInit;
		PurchaseManager.OnInitFail -= OnPurchaseManagerInitFail;

		PurchaseManager.OnPurchase -= OnPurchase;
		PurchaseManager.OnPurchaseFail -= OnPurchaseFail;

		Settings.OnColorSchemeChange -= OnColorSchemeChange;
		Localizing.OnLanguageChange -= OnLanguageChange;
	}

	private void OnColorSchemeChange()
	{
		uiCamera.backgroundColor = Settings.backColor;

		message.color = Settings.textColor;
	}

	private void OnLanguageChange()
	{
		message.text = Strings.Get("StoreMessage");
	}

	public void OnTryAgainButtonClick()
	{
		loadingIndicator.SetActive(true);
		loadingError.SetActive(false);

		PurchaseManager.Init();
	}

	/// <summary>
	/// Init handlers stay attached after a failure, so the retry button's new Init call is still
	/// reported here.
	/// </summary>
	private void OnPurchaseManagerInitFail()
	{
		loadingIndicator.SetActive(false);
		loadingError.SetActive(true);
	}

	private void OnPurchaseManagerInit()
	{
		// Detaching first means a second OnInit cannot run Init again.
		PurchaseManager.OnInit -= OnPurchaseManagerInit;
		PurchaseManager.OnInitFail -= OnPurchaseManagerInitFail;

		loadingIndicator.SetActive(false);

		Init();
	}

	private void Init()
	{
		for (int i = 0; i < PurchaseManager.products.Length; i++)
		{
			GameObject newItem = Instantiate(item);
			newItem.name = "Item" + i;
			newItem.transform.SetParent(item.transform.parent, false);
			newItem.SetActive(true);

			StoreItem storeItem = newItem.GetComponent<StoreItem>();
			storeItem.OnClick += OnItemClick;
			storeItem.product = PurchaseManager.products[i];
		}
		// The template is destroyed after cloning, so Init can build the list only once per scene.
		Destroy(item);
	}

	private void OnItemClick(StoreItem item)
	{
		SoundManager.PlaySoundFX(SoundFX.Tap, 0);

		PurchaseManager.BuyProduct(item.product.definition.storeSpecificId);
	}

	private void OnPurchase(Product product)
	{
		MessageWindow window = (MessageWindow)WindowsManager.ShowWindow(WindowType.MessageWindow);
		window.message.text = string.Format(Strings.Get("PurchaseMessage"), PurchaseManager.GetReward(product.definition.storeSpecificId).hints);
		window.OnButtonClick += OnMessageWindowButtonClick;
	}

	private void OnMessageWindowButtonClick(Window window, WindowButtonType buttonType = WindowButtonType.Ok)
	{
		window.OnButtonClick -= OnMessageWindowButtonClick;
		window.Close();
	}

	private void OnPurchaseFail(Product product)
	{

	}
}
