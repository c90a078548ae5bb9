/*
 * Asks the player to confirm leaving the game. The prompt and button labels are localized and the
 * colors refreshed on each show. No closes the window; Yes quits the application.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class ExitWindow : Window {

    [Space]
    public Image back;
    public Text message;
    public GameObject noButton;
    public GameObject yesButton;
    public Text noLabel;
    public Text yesLabel;

    protected override void ShowWindow(bool immediate = false) {

        base.ShowWindow(immediate);

        OnLanguageChange();
        OnColorSchemeChange();

    }

    private void OnLanguageChange() {

        message.text = Strings.Get("ExitMessage");
        noLabel.text = Strings.Get("No");
        yesLabel.text = Strings.Get("Yes");

    }

    private void OnColorSchemeChange() {

        back.color = Settings.windowsBackColor;
        noButton.GetComponent<Image>().color = Settings.GetColor("yellow");
        yesButton.GetComponent<Image>().color = Settings.GetColor("green");
        message.color = Settings.textColor;

    }

    public void OnNoButtonClick() {

        SoundManager.PlaySoundFX(SoundFX.Tap);

        Close();

    }

    /// <summary>
    /// Quits at once, with no tap sound and no Close call. In the editor, Application.Quit has no
    /// effect.
    /// </summary>
    public void OnYesButtonClick() {

        Application.Quit();

    }

}
