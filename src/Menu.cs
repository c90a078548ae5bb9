/*
 * Runs the main menu scene. On start it adds the shared settings button, statistic line and
 * menu-style social buttons from Resources, then applies the colour scheme and language and keeps
 * both in sync through the Settings and Localizing events until destroyed. Each button handler
 * plays a tap sound and then changes scene or opens a window. Escape opens the exit prompt only
 * while no window is showing.
 */
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;

public class Menu : MonoBehaviour
{
	public Camera menuCamera;
	public GameObject uiCanvas;

	[Space]
	public GameObject playButton;
	public GameObject playServicesButton;
	public GameObject achievsButton;
	public GameObject storeButton;

	[Space]
	public Text playLabel;
	public Text playServicesLabel;
	public Text achievsLabel;
	public Text storeLabel;

	[Space]
	public GameObject social;

	void Start()
	{
		GameObject settingsButton = Instantiate(Resources.Load<GameObject>("UI/Components/SettingsButton"));
		settingsButton.name = "SettingsButton";
		settingsButton.transform.SetParent(uiCanvas.transform, false);

		GameObject statisticLine = Instantiate(Resources.Load<GameObject>("UI/Components/StatisticLine"));
		statisticLine.name = "StatisticLine";
		statisticLine.transform.SetParent(uiCanvas.transform, false);

		GameObject socialButton = Instantiate(Resources.Load<GameObject>("UI/Components/SocialButtons"));
		socialButton.name = "SocialButtons";
		socialButton.transform.SetParent(social.transform, false);
		socialButton.transform.localPosition = Vector3.zero;
		socialButton.GetComponent<SocialButtons>().kind = SocialButtonsKind.Menu;

		// Applied once immediately, then again on every scheme change; OnDestroy removes both
		// handlers so the static events stop calling a destroyed menu.
		OnColorSchemeChange();
		Settings.OnColorSchemeChange += OnColorSchemeChange;

		OnLanguageChange();
		Localizing.OnLanguageChange += OnLanguageChange;

		NewsManager.Init();
	}

	void OnDestroy()
	{
		Settings.OnColorSchemeChange -= OnColorSchemeChange;
		Localizing.OnLanguageChange -= OnLanguageChange;
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (WindowsManager.completelyHidden)
			{
				SoundManager.PlaySoundFX(SoundFX.Tap, 0);

				WindowsManager.ShowWindow(WindowType.ExitWindow);
			}
		}
	}

	private void OnColorSchemeChange()
	{
		menuCamera.backgroundColor = Settings.backColor;

		playButton.GetComponent<Image>().color = Settings.GetColor("green");
		playServicesButton.GetComponent<Image>().color = Settings.GetColor("nefrit");
		achievsButton.GetComponent<Image>().color = Settings.GetColor("cyan");
		storeButton.GetComponent<Image>().color = Settings.GetColor("orange");
	}

	private void OnLanguageChange()
	{
		playLabel.text = Strings.Get("Play");
		playServicesLabel.text = Strings.Get("PlayGames");
		achievsLabel.text = Strings.Get("Achievs");
		storeLabel.text = Strings.Get("Store");
	}

	public void OnPlayButtonClick()
	{
		SoundManager.PlaySoundFX(SoundFX.Tap, 0);

		// Profiles that have not finished the demo are sent to it first; all others go to the page
		// list.
		if (!ProfilesManager.currentProfile.demoCompleted)
		{
			App.ShowScene(SceneType.Demo);
		}
		else
		{
			App.ShowScene(SceneType.Pages);
		}
	}

	public void OnPlayServicesButtonClick()
	{
		SoundManager.PlaySoundFX(SoundFX.Tap, 0);

		if (SocialManager.isAuthenticated)
		{
			// The cast assumes the active social platform is the Play Games platform whenever
			// SocialManager reports authentication.
			PlayGamesPlatform platform = (PlayGamesPlatform)Social.Active;
			platform.SetDefaultLeaderboardForUI("LEADERBOARD_ID_PLACEHOLDER");
			Social.ShowLeaderboardUI();
		}
		else
		{
			// Unauthenticated users get the retry window instead of the leaderboard.
			WindowsManager.ShowWindow(WindowType.TryAgainWindow);
		}
	}

	public void OnAchievsButtonClick()
	{
		SoundManager.PlaySoundFX(SoundFX.Tap, 0);

		App.ShowScene(SceneType.Achievs);
	}

	public void OnStoreButtonClick()
	{
		SoundManager.PlaySoundFX(SoundFX.Tap, 0);

		WindowsManager.ShowWindow(WindowType.StoreWindow);
	}
}
