/*
 * Shows a message with a single OK button. The message text itself comes from whoever opens the
 * window; each show sets only the button label and the colors.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class MessageWindow : Window {

    [Space]
    public Image back;
    public Text message;
    public GameObject okButton;
    public Text okLabel;

    protected override void ShowWindow(bool immediate = false) {

        base.ShowWindow(immediate);

        OnLanguageChange();
        OnColorSchemeChange();

    }

    private void OnLanguageChange() {

        okLabel.text = Strings.Get("OK");

    }

    private void OnColorSchemeChange() {

        back.color = Settings.windowsBackColor;
        message.color = Settings.textColor;
        okButton.GetComponent<Image>().color = Settings.GetColor("green");

    }

    /// <summary>
    /// Does not close the window. It reports Ok to the listeners through DispatchOnButtonClick, and
    /// they decide what happens next.
    /// </summary>
    public void OnOkButtonClick() {

        SoundManager.PlaySoundFX(SoundFX.Tap);

        DispatchOnButtonClick(WindowButtonType.Ok);

    }

}
