/*
 * Acts as the persistent root object: it keeps one instance across scene changes, runs the
 * one-time startup of the static managers, and switches screens. ShowScene records the target and
 * fades out. When the fade-out completes, a coroutine clears the old scene, loads the matching
 * prefab from Resources, instantiates it, raises OnSceneLoad and fades back in.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(UIManager))]
[RequireComponent(typeof(WindowsManager))]
[RequireComponent(typeof(ProfilesManager))]
[RequireComponent(typeof(SoundManager))]
[RequireComponent(typeof(PurchaseManager))]
[RequireComponent(typeof(AdsManager))]
[RequireComponent(typeof(SocialManager))]
[RequireComponent(typeof(SponsorsManager))]
[RequireComponent(typeof(NewsManager))]
[RequireComponent(typeof(FirebaseManager))]

public class App : MonoBehaviour
{
	public delegate void	EventHandler();
	public static event EventHandler OnSceneLoad;

	public static App instance = null;

	public static SceneType currentScene { get; private set; }

	static bool	initialized;
	public bool isDebug;
	ResourceRequest sceneRequest;
	int levelStartCounter;

	void Start()
	{
		// The first App becomes the instance and survives scene loads; any later copy is destroyed
		// at once.
		if(instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			DestroyImmediate(gameObject);
		}

		Application.targetFrameRate = 60;
		Input.multiTouchEnabled = false;
		QualitySettings.vSyncCount = 0;

		Holoville.HOTween.HOTween.Init(false,false,true);
		Holoville.HOTween.HOTween.EnableOverwriteManager(true);
		Holoville.HOTween.HOTween.warningLevel = Holoville.HOTween.WarningLevel.None;

		Init();
	}

	void Init()
	{
		// The static flag keeps startup to a single run per process, even if Start runs again.
		if (initialized) return;
		initialized = true;

		// Order matters: Info reads Settings.colorNames while it builds pages and levels, so
		// Settings has to be initialized first.
		Settings.Init();
		Localizing.Init();
		Info.Init();
		ProfilesManager.Init();
		SocialManager.Init();
		FirebaseManager.Init();

		SoundManager.Init();

		SoundManager.PlayNextMusic();

		ShowScene(SceneType.Menu);
	}

	public static void ShowScene(SceneType scene)
	{
		currentScene = scene;

		// Removed before it is added, so a second call before the fade-out completes still leaves
		// one handler, and each fade-out triggers exactly one load.
		WindowsManager.OnFadeOutComplete -= instance.OnWindowsManagerFadeOutComplete;
		WindowsManager.OnFadeOutComplete += instance.OnWindowsManagerFadeOutComplete;
		WindowsManager.FadeOut();
	}

	void OnWindowsManagerFadeOutComplete()
	{
		// Unsubscribing here makes each fade-out start a single load; ShowScene subscribes again
		// for the next switch.
		WindowsManager.OnFadeOutComplete -= OnWindowsManagerFadeOutComplete;

		StartCoroutine("_LoadScene");
	}

	IEnumerator _LoadScene()
	{
		// Switching to the Empty scene first drops the previous screen's objects, so
		// UnloadUnusedAssets can free what they referenced.
		SceneManager.LoadScene("Empty");
		Resources.UnloadUnusedAssets();
		// Without this the allocated GC heap keeps getting bigger, resulting in a crash
		System.GC.Collect(System.GC.MaxGeneration, System.GCCollectionMode.Forced);

		string path = string.Empty;
		string sceneName = string.Empty;
		switch (currentScene)
		{
			case SceneType.Menu: path = "UI/Menu/"; sceneName = "Menu"; break;
			case SceneType.Achievs: path = "UI/Achievs/"; sceneName = "Achievs"; break;
			case SceneType.About: path = "UI/About/"; sceneName = "About"; break;
			case SceneType.Demo: path = "UI/Demo/"; sceneName = "Demo"; break;
			case SceneType.Pages: path = "UI/Pages/"; sceneName = "Pages"; break;
			case SceneType.Map: path = "UI/Map/"; sceneName = "Map"; break;
			case SceneType.Level: path = "UI/Level/"; sceneName = "Level"; break;
			case SceneType.BrilaTor: path = "UI/BrilaTor/"; sceneName = "BrilaTor"; break;
			case SceneType.Store: path = "UI/Store/"; sceneName = "Store"; break;
		}
		// Each screen is a prefab under Resources at path plus name; for example, Menu loads
		// UI/Menu/Menu.
		sceneRequest = Resources.LoadAsync<GameObject>(path+sceneName);

		while (!sceneRequest.isDone)
		{
			yield return null;
		}
		yield return sceneRequest;
		GameObject sceneObject = (GameObject)Instantiate(sceneRequest.asset);
		sceneObject.name = sceneName;
		sceneRequest = null;		

		// Listeners such as AdsManager's scene handler run after the new screen exists but before
		// the fade-in starts.
		if (OnSceneLoad != null)
			OnSceneLoad();

		WindowsManager.FadeIn();
	}
}
