/*
 * Dialog asking the player to write a review, with three answers that update the current profile.
 * No stops future prompts, Later moves the review threshold further out, and Review hides the
 * window first and opens the store page once that hide has finished.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReviewWindow : Window
{
    [Space]
    public Image back;
    public Image[] starIcons;
    public Text message;
    [Space]
    public GameObject noButton;
    public GameObject laterButton;
    public GameObject reviewButton;
    [Space]
    public Text noLabel;
    public Text laterLabel;
    public Text reviewLabel;

    protected override void ShowWindow(bool immediate = false)
    {
        base.ShowWindow(immediate);
        OnLanguageChange();
        OnColorSchemeChange();
    }

    private void OnLanguageChange()
    {
        message.text = Strings.Get("ReviewMessage");
        noLabel.text = Strings.Get("No");
        laterLabel.text = Strings.Get("ReviewLater");
        reviewLabel.text = Strings.Get("ReviewWrite");
    }

    private void OnColorSchemeChange()
    {
        back.color = Settings.windowsBackColor;
        message.color = Settings.textColor;
        // Every star image gets the same Settings.starColor on each show.
        foreach (Image image in starIcons)
        {
            image.color = Settings.starColor;
        }
        noButton.GetComponent<Image>().color = Settings.GetColor("yellow");
        laterButton.GetComponent<Image>().color = Settings.GetColor("nefrit");
        reviewButton.GetComponent<Image>().color = Settings.reviewButtonColor;
    }

    public void OnNoButtonClick()
    {
        SoundManager.PlaySoundFX(SoundFX.Tap);
        ProfilesManager.currentProfile.reviewNeverShowAgain = true;
        Close();
    }

    public void OnLaterButtonClick()
    {
        SoundManager.PlaySoundFX(SoundFX.Tap);
        // The threshold steps from 5 to 10 to 15 and is saved at each step; at 15 or any other
        // value it stays as it is and nothing is saved.
        if (ProfilesManager.currentProfile.levelsCountToReview == 5)
        {
            ProfilesManager.currentProfile.levelsCountToReview = 10;
            ProfilesManager.currentProfile.SaveData();
        }
        else if (ProfilesManager.currentProfile.levelsCountToReview == 10)
        {
            ProfilesManager.currentProfile.levelsCountToReview = 15;
            ProfilesManager.currentProfile.SaveData();
        }
        Close();
    }

    public void OnReviewButtonClick()
    {
        SoundManager.PlaySoundFX(SoundFX.Tap);
        // The handler is attached before the hide starts so it catches this hide's completion. It
        // removes itself on its first call, so the URL opens once.
        OnHideComplete += OnSuccessHideComplete;
        WindowsManager.HideWindow(this, true);
    }

    void OnSuccessHideComplete(Window window)
    {
        OnHideComplete -= OnSuccessHideComplete;
        ProfilesManager.currentProfile.reviewNeverShowAgain = true;
        Application.OpenURL(Settings.googlePlayUrl);
    }
}
