/*
 * Yes/No dialog that sets its message and button texts on show and tints its buttons from
 * Settings. No only closes, while Yes calls SocialManager.Init and then closes the window.
 */
using UnityEngine;
using UnityEngine.UI;

public class TryAgainWindow : Window
{
    [Space]
    public Image back;
    public Text message;
    public GameObject noButton;
    public GameObject yesButton;
    public Text noLabel;
    public Text yesLabel;

    protected override void ShowWindow(bool immediate = false)
    {
        base.ShowWindow(immediate);
        OnLanguageChange();
        OnColorSchemeChange();
    }

    private void OnLanguageChange()
    {
        message.text = Strings.Get("TryAgainMessage");
        noLabel.text = Strings.Get("No");
        yesLabel.text = Strings.Get("BrilaTor_TryAgainButtonLabel");
    }

    private void OnColorSchemeChange()
    {
        back.color = Settings.windowsBackColor;
        noButton.GetComponent<Image>().color = Settings.GetColor("yellow");
        yesButton.GetComponent<Image>().color = Settings.GetColor("green");
        message.color = Settings.textColor;
    }
        
    public void OnNoButtonClick()
    {
        SoundManager.PlaySoundFX(SoundFX.Tap);
        Close();
    }

    public void OnYesButtonClick()
    {
        SoundManager.PlaySoundFX(SoundFX.Tap);
        // Init is requested before Close, so it has already started by the time the dialog goes
        // away.
        SocialManager.Init();
        Close();
    }
}
