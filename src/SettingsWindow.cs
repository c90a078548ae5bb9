/*
 * Settings screen for color scheme, language, music and sound, using the same button logic as the
 * pause menu but without the level controls. Labels follow the current language while the window
 * is shown. Each toggle writes a static setting and then calls UpdateButtons so the active button
 * of each pair matches it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsWindow : Window
{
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
    /// OnLanguageChange runs once before subscribing so the labels are right on first show;
    /// HideWindowComplete removes the subscription again.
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
    
	private void OnLanguageChange()
	{
		colorsLightLabel.text = Strings.Get("ColorSchemeLight");
		colorsDarkLabel.text = Strings.Get("ColorSchemeDark");
		// The current language is the key for both the icon, loaded from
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
		// Each on/off pair is set from one value, so exactly one of musicOn/musicOff and one of
		// soundOn/soundOff is active after every call.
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

	public void OnColorsButtonClick()
	{
		SoundManager.PlaySoundFX(SoundFX.Tap);
		// Two-way toggle: Light becomes Dark, and any other scheme becomes Light.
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
		WindowsManager.ShowWindow(WindowType.LanguagesWindow, false);
	}

    public void OnMusicButtonClick()
    {
        // Here the tap is requested before the flip, while the sound handler below flips first.
        SoundManager.PlaySoundFX(SoundFX.Tap);
        SoundManager.musicEnabled = !SoundManager.musicEnabled;
        UpdateButtons();
    }

    public void OnSoundButtonClick()
    {
        // Sound is flipped first and the tap requested afterwards, so the tap follows the new
        // sound setting.
        SoundManager.soundEnabled = !SoundManager.soundEnabled;
        UpdateButtons();
        SoundManager.PlaySoundFX(SoundFX.Tap);
    }
}
