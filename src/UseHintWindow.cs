/*
 * Yes/No dialog confirming use of a hint; on show it takes its texts from Strings and its colors
 * from Settings.
 */
using UnityEngine;
using UnityEngine.UI;

public class UseHintWindow : Window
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
        message.text = Strings.Get("UseHintMessage");
        noLabel.text = Strings.Get("No");
        yesLabel.text = Strings.Get("Yes");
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

    /// <summary>
    /// Yes does not close the window. It dispatches Ok to whoever listens on the window's button
    /// event and leaves the close and any follow-up to that listener, while No just closes.
    /// </summary>
    public void OnYesButtonClick()
    {
        SoundManager.PlaySoundFX(SoundFX.Tap);
        DispatchOnButtonClick(WindowButtonType.Ok);
    }
}
