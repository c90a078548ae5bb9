/*
 * Confirmation dialog for wiping the current profile: Cancel only closes, and Reset calls the
 * profile's Reset before closing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResetWindow : Window
{
    [Space]
	public Image back;
	public Text message;
    public GameObject cancelButton;
    public GameObject resetButton;
	public Text cancelLabel;
	public Text resetLabel;

    /// <summary>
    /// Texts and colors are read only at show time; no change events are subscribed, so they stay
    /// as set until the next show.
    /// </summary>
    protected override void ShowWindow(bool immediate = false)
    {
        base.ShowWindow(immediate);
        OnLanguageChange();
        OnColorSchemeChange();
    }

    private void OnLanguageChange()
	{
        message.text = Strings.Get("ResetMessage");
		cancelLabel.text = Strings.Get("Cancel");
		resetLabel.text = Strings.Get("Reset");
	}

	private void OnColorSchemeChange()
	{
		back.color = Settings.windowsBackColor;
		cancelButton.GetComponent<Image>().color = Settings.GetColor("yellow");
		resetButton.GetComponent<Image>().color = Settings.GetColor("red");
		message.color = Settings.textColor;
	}
        
    public void OnCancelButtonClick()
    {
        SoundManager.PlaySoundFX(SoundFX.Tap);
        Close();
    }

    public void OnResetButtonClick()
    {
        SoundManager.PlaySoundFX(SoundFX.Tap);
        ProfilesManager.currentProfile.Reset();
        Close();
    }
}
