/*
 * Lets the player pick Easy, Normal or Hard. The choice is written to Settings.difficulty, and a
 * half-transparent selection marker is moved under the chosen button. Awake places the marker for
 * the stored difficulty. Each show refreshes the labels and colors. Every difficulty button stores
 * its value, moves the marker and then closes the window.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class DifficultyWindow : Window {

    [Space]
    public Image back;
    public GameObject difficultyEasyButton;
    public GameObject difficultyNormalButton;
    public GameObject difficultyHardButton;
    public GameObject selection;
    public Text message;
    public Text difficultyEasyLabel;
    public Text difficultyNormalLabel;
    public Text difficultyHardLabel;

    private string mMessageKey = string.Empty;

    /// <summary>
    /// The text is looked up once, when the key is set. OnLanguageChange refreshes only the three
    /// button labels, so this message is not looked up again.
    /// </summary>
    public string messageKey {

        get {

            return mMessageKey;

        }

        set {

            mMessageKey = value;
            message.text = Strings.Get(mMessageKey);

        }

    }
        
    /// <summary>
    /// The marker is placed for the saved difficulty before the base Awake runs.
    /// </summary>
    protected override void Awake() {

        UpdateButtons();

        base.Awake();

    }

    protected override void ShowWindow(bool immediate = false) {

        base.ShowWindow(immediate);

        OnLanguageChange();
        OnColorSchemeChange();

    }

    private void OnLanguageChange() {

        difficultyEasyLabel.text = Strings.Get("DifficultyEasy");
        difficultyNormalLabel.text = Strings.Get("DifficultyNormal");
        difficultyHardLabel.text = Strings.Get("DifficultyHard");

    }

    private void OnColorSchemeChange() {

        difficultyEasyButton.GetComponent<Image>().color = Settings.GetColor("green");
        difficultyNormalButton.GetComponent<Image>().color = Settings.GetColor("blue");
        difficultyHardButton.GetComponent<Image>().color = Settings.GetColor("red");
        back.color = Settings.windowsBackColor;
        message.color = Settings.textColor;

    }

    /// <summary>
    /// For Easy, Normal and Hard the marker's x is set to -246, 0 or 246, its y is kept, and it
    /// takes that button's color. Any other difficulty leaves the marker where it is and tints it
    /// white.
    /// </summary>
    private void UpdateButtons() {

        Color color = Color.white;

        switch (Settings.difficulty) {

            case Difficulty.Easy:

                selection.transform.localPosition = new Vector3(-246, selection.transform.localPosition.y, 0);
                color = Settings.GetColor("green");
                break;

            case Difficulty.Normal:

                selection.transform.localPosition = new Vector3(0, selection.transform.localPosition.y, 0);
                color = Settings.GetColor("blue");
                break;

            case Difficulty.Hard:

                selection.transform.localPosition = new Vector3(246, selection.transform.localPosition.y, 0);
                color = Settings.GetColor("red");
                break;

        }

        // The alpha is always halved, so the chosen button shows through the marker.
        color.a = 0.5f;
        selection.GetComponent<Image>().color = color;

    }

    public void OnCloseButtonClick() {

        SoundManager.PlaySoundFX(SoundFX.Tap);

        Close();

    }

    /// <summary>
    /// The order is: store the choice, move the marker, then close. Reopening the window then shows
    /// the new choice.
    /// </summary>
    public void OnDifficultyEasyButtonClick() {

        SoundManager.PlaySoundFX(SoundFX.Tap);

        Settings.difficulty = Difficulty.Easy;
        UpdateButtons();

        Close();

    }

    public void OnDifficultyNormalButtonClick() {

        SoundManager.PlaySoundFX(SoundFX.Tap);

        Settings.difficulty = Difficulty.Normal;
        UpdateButtons();

        Close();

    }

    public void OnDifficultyHardButtonClick() {

        SoundManager.PlaySoundFX(SoundFX.Tap);

        Settings.difficulty = Difficulty.Hard;
        UpdateButtons();

        Close();

    }

}
