/*
 * Pause menu for a running level or the demo, offering exit, restart and continue plus color
 * scheme, language, music and sound switches. Showing the window fills the labels and follows
 * language changes until the hide completes. Each toggle writes a static value in Settings or
 * SoundManager and then calls UpdateButtons, so the visible button of each pair matches the new
 * value.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseWindow : Window
{
    [Space]
    public Image back;
    public Text titleLabel;
    [Space]
    public GameObject exitButton;
    public GameObject restartButton;
    public GameObject continueButton;
    [Space]
    public Text exitLabel;
    public Text restartLabel;
    public Text continueLabel;
	[Space]
	public GameObject colorsLightButton;
	public GameObject colorsDarkButton;
	public GameObject languageButton;
    public GameObject musicOnButton;
    public GameObject musicOffButton;
    public GameObject soundOnButton;
    public GameObject soundOffButton;
	[Space]
	public Image languageIcon;
	[Space]
	public Text colorsLightLabel;
	public Text colorsDarkLabel;
	public Text languageLabel;
    public Text musicOnLabel;
    public Text musicOffLabel;
    public Text soundOnLabel;
    public Text soundOffLabel;

    /// <summary>
    /// Labels are filled once before subscribing so they are correct on first show. The
    /// subscription is removed in HideWindowComplete, so each show needs a completed hide or the
    /// handler is added again on the next show.
    /// </summary>
    protected override void ShowWindow(bool immediate = false)
    {
        base.ShowWindow(immediate);
		OnLanguageChange();
		Localizing.OnLanguageChange += OnLanguageChange;
        UpdateButtons();
    }

    protected override void HideWindowComplete()
    {
		Localizing.OnLanguageChange -= OnLanguageChange;
		base.HideWindowComplete();
    }

	/// <summary>
	/// The title depends on the scene: the demo uses a fixed string, and otherwise the current
	/// level is formatted into it. For a training level with num 3 the key is LevelTitle_Training,
	/// filled with 3; for any other level the key is LevelTitle, filled with the level's id.
	/// </summary>
	private void OnLanguageChange()
	{
        if (App.currentScene == SceneType.Demo)
        {
            titleLabel.text = Strings.Get("DemoTitle");
        }
        else
        {
			LevelInfo levelInfo = ProfilesManager.currentProfile.currentLevelInfo;
			titleLabel.text = string.Format(Strings.Get("LevelTitle" + (levelInfo.isTraining ? "_Training" : string.Empty)), levelInfo.isTraining ? levelInfo.num.ToString() : levelInfo.id.ToString());
		}
		exitLabel.text = Strings.Get("Exit");
		restartLabel.text = Strings.Get("Restart");
		continueLabel.text = Strings.Get("Continue");
		colorsLightLabel.text = Strings.Get("ColorSchemeLight");
		colorsDarkLabel.text = Strings.Get("ColorSchemeDark");
		// The current language serves as the key for both the icon, loaded from
		// UI/Icons/language_<language>_icon, and the entry in LanguageName's values that the label
		// shows.
		string languageIconName = "language_" + Localizing.currentLanguage + "_icon";
		Sprite languageIconSprite = Resources.Load<Sprite>("UI/Icons/" + languageIconName);
		languageIcon.sprite = languageIconSprite;
		languageLabel.text = Strings.Get("LanguageName").values[Localizing.currentLanguage];
        musicOnLabel.text = Strings.Get("MusicEnabledOn");
        musicOffLabel.text = Strings.Get("MusicEnabledOff");
        soundOnLabel.text = Strings.Get("SoundEnabledOn");
        soundOffLabel.text = Strings.Get("SoundEnabledOff");
	}
    
    private void UpdateButtons()
    {
        back.color = Settings.windowsBackColor;
        titleLabel.color = Settings.textColor;
		exitButton.GetComponent<Image>().color = Settings.GetColor("cyan");
        restartButton.GetComponent<Image>().color = Settings.GetColor("red");
        continueButton.GetComponent<Image>().color = Settings.GetColor("green");
		// Each on/off pair is driven from one value, so for music and sound exactly one button of
		// the pair is active, and the scheme button shown is the one matching
		// Settings.colorScheme.
		colorsLightButton.SetActive(Settings.colorScheme == ColorScheme.Light);
		colorsDarkButton.SetActive(Settings.colorScheme == ColorScheme.Dark);
        musicOnButton.SetActive(SoundManager.musicEnabled);
        musicOffButton.SetActive(!SoundManager.musicEnabled);
        soundOnButton.SetActive(SoundManager.soundEnabled);
        soundOffButton.SetActive(!SoundManager.soundEnabled);
		colorsLightButton.GetComponent<Image>().color = Settings.GetColor("yellow");
		colorsDarkButton.GetComponent<Image>().color = Settings.GetColor("violet");
		languageButton.GetComponent<Image>().color = Settings.GetColor("cyan");
		musicOnButton.GetComponent<Image>().color = Settings.GetColor("magenta");
        musicOffButton.GetComponent<Image>().color = Settings.disabledColor;
        soundOnButton.GetComponent<Image>().color = Settings.GetColor("nefrit");
        soundOffButton.GetComponent<Image>().color = Settings.disabledColor;
    }

    public void OnExitButtonClick()
    {
        SoundManager.PlaySoundFX(SoundFX.Tap);
        if (App.currentScene == SceneType.Demo)
        {
            App.ShowScene(SceneType.Menu);
        }
        else
        {
			// Leaving a real level clears the profile's pureLevelsCount; the demo path goes to the
			// menu and leaves the profile untouched.
			ProfilesManager.currentProfile.pureLevelsCount = 0;
            App.ShowScene(SceneType.Map);
        }
    }

	public void OnRestartButtonClick()
	{
		SoundManager.PlaySoundFX(SoundFX.Tap);
        if (App.currentScene != SceneType.Demo)
        {
			ProfilesManager.currentProfile.pureLevelsCount = 0;
        }
		// The game is reset before Close, so the level has already restarted when the pause window
		// goes away.
		Game.instance.Reset();
		Close();
	}

	public void OnContinueButtonClick()
	{
		SoundManager.PlaySoundFX(SoundFX.Tap);
		Close();
	}

    public void OnDifficultyButtonClick()
    {
        SoundManager.PlaySoundFX(SoundFX.Tap);
        // Cycles Easy to Normal to Hard and back; any value other than Easy or Normal goes to
        // Easy.
        if (Settings.difficulty == Difficulty.Easy)
        {
            Settings.difficulty = Difficulty.Normal;
        }
        else if (Settings.difficulty == Difficulty.Normal)
        {
            Settings.difficulty = Difficulty.Hard;
        }
        else
        {
            Settings.difficulty = Difficulty.Easy;
        }
        UpdateButtons();
    }

	public void OnColorsButtonClick()
	{
		SoundManager.PlaySoundFX(SoundFX.Tap);
		if (Settings.colorScheme == ColorScheme.Light)
		{
			Settings.colorScheme = ColorScheme.Dark;
		}
		else
		{
			Settings.colorScheme = ColorScheme.Light;
		}
		UpdateButtons();
	}

	public void OnLanguageButtonClick()
	{
		SoundManager.PlaySoundFX(SoundFX.Tap);
		// Language selection happens in a separate window; this window's OnLanguageChange
		// subscription relabels it when the language changes.
		WindowsManager.ShowWindow(WindowType.PauseLanguagesWindow);
	}

    public void OnMusicButtonClick()
    {
        SoundManager.PlaySoundFX(SoundFX.Tap);
        SoundManager.musicEnabled = !SoundManager.musicEnabled;
        UpdateButtons();
    }

    public void OnSoundButtonClick()
    {
        // The flag is flipped before the tap is requested, the reverse of the music handler, so
        // the tap is played under the new sound setting.
        SoundManager.soundEnabled = !SoundManager.soundEnabled;
        UpdateButtons();
        SoundManager.PlaySoundFX(SoundFX.Tap);
    }
}
