using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;

#pragma warning disable 0414

public class AdsManager : MonoBehaviour, IBannerAdListener, IInterstitialAdListener
{
	public static System.Action	OnBannerShow;
	public static System.Action	OnBannerHide;

    public static System.Action OnInterstitialFailed;
    public static System.Action OnInterstitialShow;
	public static System.Action OnInterstitialHide;

	const string prefsKey = "HasPurchases";
	static bool mHasPurchases;

	static bool inited;

	float				lastInterstitialTime;
	bool				loadingInterstitial;
	bool				interstitialLoaded;
	bool				interstitialShown;

	static bool			mIsBannerLoaded;
	static bool			mIsBannerShown;
	static int			mBannerHeight;

#if UNITY_ANDROID
	static string		appKey = "YOUR_APPODEAL_APP_KEY";
	static float		interval = 180;
#elif UNITY_IOS
	static string		appKey = "YOUR_APPODEAL_APP_KEY";
	static float		interval = 180;
#endif

	void Start()
	{
		if (inited) return;
		inited = true;

		mHasPurchases = false;
		if (PlayerPrefs.HasKey(prefsKey))
			mHasPurchases = PlayerPrefs.GetInt(prefsKey) == 1;
		
		if (NewsManager.isLoaded)
			mHasPurchases = true;
		else
			NewsManager.OnLoadComplete += OnNewsLoadComplete;

		if (mHasPurchases) return;

		lastInterstitialTime = Time.unscaledTime;

		App.OnSceneLoad += OnSceneLoad;
		PurchaseManager.OnPurchase += OnPurchase;

		string[] networks = new string[]
		{
			"inmobi",
			"startapp",
			"openx",
			"adcolony",
			"vungle",
			"yandex",
			"chartboost",
			"applovin",
			"mmedia",
			"ogury",
			"avocarrot",
			"appnext",
			"flurry",
			"ironsource",
			"mailru",
			"pubnative",
			"tapjoy"
		};
		for (int i = 0; i < networks.Length; i++)// Отключение выбранных вами рекламных сетей 
			Appodeal.disableNetwork(networks[i]);
		// Отключение обязательного запроса разрешений
		Appodeal.disableLocationPermissionCheck(); // Вызвать перед Appodeal.initialize
		Appodeal.disableWriteExternalStoragePermissionCheck(); // Вызвать перед Appodeal.initialize
		Appodeal.setBannerCallbacks(this);
		Appodeal.setInterstitialCallbacks(this);
		Appodeal.setAutoCache(Appodeal.INTERSTITIAL, false); // Кэширование Interstitial вручную

		Appodeal.initialize(appKey, Appodeal.INTERSTITIAL | Appodeal.BANNER); // инициализация
	}

	void OnDestroy()
	{
		App.OnSceneLoad -= OnSceneLoad;
		PurchaseManager.OnPurchase -= OnPurchase;
		NewsManager.OnLoadComplete -= OnNewsLoadComplete;
	}

	void OnNewsLoadComplete()
	{
		mHasPurchases = true;
		mIsBannerShown = false;
		Appodeal.hide(Appodeal.BANNER);
		if (OnBannerHide != null)
			OnBannerHide();
	}

	public void onBannerLoaded(bool precache)
	{
		mIsBannerLoaded = true;
		if (!mHasPurchases && !mIsBannerShown)
		{
			Appodeal.show(Appodeal.BANNER_BOTTOM);
		}
	}
	public void onBannerFailedToLoad()
	{
	}
	public void onBannerShown()
	{
		mIsBannerShown = true;
		if (OnBannerShow != null)
			OnBannerShow();
	}
	public void onBannerClicked()
	{
	}

	public static bool isBannerLoaded
	{
		get{return mIsBannerLoaded;}
	}

	public static bool isBannerShown
	{
		get{return mIsBannerShown;}
	}

	public static int bannerHeight
	{
		get
		{
			mBannerHeight = Mathf.RoundToInt(50*Screen.dpi/160f);
			return mBannerHeight;
		}
	}

	void OnPurchase(Product product)
	{
		App.OnSceneLoad -= OnSceneLoad;
		PurchaseManager.OnPurchase -= OnPurchase;

		mHasPurchases = true;
		PlayerPrefs.SetInt(prefsKey, 1);
		mIsBannerShown = false;
		Appodeal.hide(Appodeal.BANNER);
		if (OnBannerHide != null)
			OnBannerHide();
	}
		
	void FixedUpdate()
	{
		if (mHasPurchases) return;

		float curTime = Time.unscaledTime;
		if (!loadingInterstitial && !interstitialLoaded && !interstitialShown && curTime - lastInterstitialTime >= interval)
		{
			loadingInterstitial = true;
			Appodeal.cache(Appodeal.INTERSTITIAL); // Кэширование Interstitial
		}
	}

	void OnSceneLoad()
	{
		if (mHasPurchases) return;

		float curTime = Time.unscaledTime;
		if (interstitialLoaded && !interstitialShown && curTime - lastInterstitialTime >= interval)
		{
			interstitialLoaded = false;
			interstitialShown = true;
			Appodeal.show(Appodeal.INTERSTITIAL);
		}
	}

	public void onInterstitialLoaded(bool isPrecache)
	{
		loadingInterstitial = false;
		interstitialLoaded = true;
	}

	public void onInterstitialFailedToLoad()
	{
		loadingInterstitial = false;
		interstitialLoaded = false;
		lastInterstitialTime = Time.unscaledTime;

		if (OnInterstitialFailed != null)
			OnInterstitialFailed();
	}

	public void onInterstitialShown()
	{
		if (OnInterstitialShow != null)
			OnInterstitialShow();
	}

	public void onInterstitialClosed()
	{
		interstitialShown = false;
		lastInterstitialTime = Time.unscaledTime;

		if (OnInterstitialHide != null)
			OnInterstitialHide();
	}

	public void onInterstitialClicked()
	{
		interstitialShown = false;
		lastInterstitialTime = Time.unscaledTime;

		if (OnInterstitialHide != null)
			OnInterstitialHide();
	}
}
