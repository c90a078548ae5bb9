/*
 * Shows the end-of-level result panel. Each time it is shown, it fills its labels with localized
 * text and the current color scheme. Outside the demo scene it also sets the play time and score
 * just reached beside the values stored in the current profile for this level. Social buttons are
 * loaded from a prefab once in OnStart, and their level is refreshed on every show. The exit,
 * replay and next buttons choose what follows; when the next level's page is still locked, the
 * window first closes, and its hide-complete event then opens a message window whose OK and cancel
 * both lead to the pages scene.
 */
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class WinWindow : Window
{
    //-----------------------------
    // Fields
    //-----------------------------

    [Space]
    public Image back;
    public Text titleLabel;
    public Text completeLabel;
    public Image starIcon;

    [Space]
    public GameObject exitButton;
    public GameObject replayButton;
    public GameObject nextButton;

    [Space]
    public Text exitLabel;
    public Text replayLabel;
    public Text nextLabel;

    [Space]
    public GameObject results;
    public Text timeLabel;
    public Text timeValue;
    public Text oldTimeValue;
    public Text scoreLabel;
    public Text scoreValue;
    public Text oldScoreValue;

    [Space]
    public GameObject addHint;
    public Text hintLabel;
    public Image hintIcon;

    [Space]
    public GameObject social;

    /// <summary>
    /// Instance created in OnStart; it stays null until Start has run, which is why ShowWindow
    /// checks it before use.
    /// </summary>
    private GameObject socialButtons;

    //-----------------------------
    // Methods
    //-----------------------------

    protected override void OnStart()
    {
        // Loaded from Resources and parented with worldPositionStays false, so it keeps its
        // prefab-local layout inside the social container, then centered at its origin.
        socialButtons = Instantiate<GameObject>(Resources.Load<GameObject>("UI/Components/SocialButtons"));
        socialButtons.name = "SocialButtons";
        socialButtons.transform.SetParent(social.transform, false);
        socialButtons.transform.localPosition = Vector3.zero;
        // Kind and level tell the buttons which result they belong to; level is set here and again
        // in ShowWindow because the window can be shown before Start runs.
        socialButtons.GetComponent<SocialButtons>().kind = SocialButtonsKind.Win;
        socialButtons.GetComponent<SocialButtons>().level = ProfilesManager.currentProfile.currentLevelInfo;
    }

    /// <summary>
    /// Left empty, so neither a background click nor Escape (which WindowsManager routes to the top
    /// window's OnBackgroundClick) dismisses the result; only the three buttons leave it.
    /// </summary>
    public override void OnBackgroundClick()
    {
    }

    protected override void ShowWindow(bool immediate = false)
    {
        // Base call raises OnShowStart, activates the object and starts the entrance tweens before
        // the content is refilled.
        base.ShowWindow(immediate);

        // On the first show Start may not have run yet, so socialButtons can still be null;
        // OnStart then sets the level itself.
        if (socialButtons != null)
        {
            socialButtons.GetComponent<SocialButtons>().level = ProfilesManager.currentProfile.currentLevelInfo;
        }

        // Text and colors are rebuilt on every show, so each result reflects the current level,
        // language and color scheme.
        OnLanguageChange();
        OnColorSchemeChange();
    }

    //-----------------------------
    // Language
    //-----------------------------

    private void OnLanguageChange()
    {
        if (App.currentScene == SceneType.Demo)
        {
            titleLabel.text = Strings.Get("DemoTitle");
            completeLabel.text = Strings.Get("DemoComplete");
        }
        else
        {
            LevelInfo level = ProfilesManager.currentProfile.currentLevelInfo;
            // Training levels use the key with the _Training suffix and show their num; other
            // levels use the plain key and show their id.
            titleLabel.text = string.Format(Strings.Get("LevelTitle" + (level.isTraining ? "_Training" : string.Empty)), level.isTraining ? level.num.ToString() : level.id.ToString());
            completeLabel.text = Strings.Get("LevelComplete");
        }

        // The demo shows neither the results block nor the hint.
        if (App.currentScene == SceneType.Demo)
        {
            results.SetActive(false);
            addHint.SetActive(false);
        }
        else
        {
            results.SetActive(true);

            // Previous time and score come from the profile, keyed by the current level's id.
            float oldPlayTime = ProfilesManager.currentProfile.GetLevelTime(ProfilesManager.currentProfile.currentLevelInfo.id);
            int oldScore = ProfilesManager.currentProfile.GetLevelScore(ProfilesManager.currentProfile.currentLevelInfo.id);
            timeLabel.text = Strings.Get("TimeLabel");
            // At 60 seconds or more the time reads in whole minutes instead of a second count.
            if (Level.instance.playTime >= 60f)
            {
                // Minutes are truncated by the int cast: 135.4 seconds gives 2.
                timeValue.text = string.Format(Strings.Get("TimeMinValue"), (int)(Level.instance.playTime / 60f));
            }
            else
            {
                // Below a minute the raw float goes to the format string, so rounding depends on
                // the TimeSecValue format.
                timeValue.text = string.Format(Strings.Get("TimeSecValue"), Level.instance.playTime);
            }
            if (oldPlayTime >= 60f)
            {
                oldTimeValue.text = string.Format(Strings.Get("TimeOldLabel"), string.Format(Strings.Get("TimeMinValue"), 1));
            }
            else
            {
                oldTimeValue.text = string.Format(Strings.Get("TimeOldLabel"), string.Format(Strings.Get("TimeSecValue"), oldPlayTime));
            }
            scoreLabel.text = Strings.Get("ScoreLabel");
            scoreValue.text = string.Format(Strings.Get("ScoreValue"), Level.instance.score);
            oldScoreValue.text = string.Format(Strings.Get("ScoreOldLabel"), string.Format(Strings.Get("ScoreValue"), oldScore));
        }
        // The hint block ends up hidden in every scene, whatever the branch above did.
        addHint.SetActive(false);

        exitLabel.text = Strings.Get("Exit");
        replayLabel.text = Strings.Get("Replay");
        nextLabel.text = Strings.Get("Next");
    }

    //-----------------------------
    // Color Scheme
    //-----------------------------

    private void OnColorSchemeChange()
    {
        back.color = Settings.windowsBackColor;
        titleLabel.color = Settings.textColor;
        completeLabel.color = Settings.textColor;
        starIcon.color = Settings.starColor;

        // Secondary labels and previous values use the text color at 75% opacity, so the current
        // values in scoreColor stand out.
        Color labelColor = Settings.textColor;
        labelColor.a = 0.75f;
        timeLabel.color = labelColor;
        scoreLabel.color = labelColor;
        oldTimeValue.color = labelColor;
        oldScoreValue.color = labelColor;

        timeValue.color = Settings.scoreColor;
        scoreValue.color = Settings.scoreColor;

        hintLabel.color = Settings.hintColor;
        hintIcon.color = Settings.hintColor;

        exitButton.GetComponent<Image>().color = Settings.GetColor("cyan");
        replayButton.GetComponent<Image>().color = Settings.GetColor("red");
        nextButton.GetComponent<Image>().color = Settings.GetColor("green");
    }

    //-----------------------------
    // Buttons
    //-----------------------------

    public void OnExitButtonClick()
    {
        SoundManager.PlaySoundFX(SoundFX.Tap, 0f);

        if (App.currentScene == SceneType.Demo)
        {
            App.ShowScene(SceneType.Menu);
        }
        else
        {
            // Leaving for the map resets the profile's pureLevelsCount, as replay does; the Next
            // path keeps it.
            ProfilesManager.currentProfile.pureLevelsCount = 0;
            App.ShowScene(SceneType.Map);
        }
    }

    public void OnReplayButtonClick()
    {
        SoundManager.PlaySoundFX(SoundFX.Tap, 0f);

        if (App.currentScene != SceneType.Demo)
        {
            ProfilesManager.currentProfile.pureLevelsCount = 0;
        }

        // Game is reset before Close, so the level restarts while this window animates out.
        Game.instance.Reset();
        Close();
    }

    public void OnNextButtonClick()
    {
        SoundManager.PlaySoundFX(SoundFX.Tap, 0f);

        if (App.currentScene == SceneType.Demo)
        {
            App.ShowScene(SceneType.Pages);
        }
        else
        {
            // Integer division maps a 1-based level id to its 1-based page: with 20 levels per
            // page, id 20 gives 19/20+1 = 1 and id 21 gives 20/20+1 = 2.
            int nextLevelPage = (ProfilesManager.currentProfile.nextLevelId - 1) / Settings.levelsOnPage + 1;
            if (ProfilesManager.currentProfile.IsPageUnlocked(nextLevelPage))
            {
                // Set before the scene loads so the level scene sees the continuous-play flag and
                // the new current level id.
                ProfilesManager.currentProfile.isContinuousPlaying = true;
                ProfilesManager.currentProfile.currentLevelId = ProfilesManager.currentProfile.nextLevelId;
                App.ShowScene(SceneType.Level);
            }
            else
            {
                // The message window is opened only after this window has finished hiding, through
                // OnHideComplete.
                OnHideComplete += OnWindowHideComplete;
                Close();
            }
        }
    }

    private void OnWindowHideComplete(Window window)
    {
        // Unsubscribed first so the handler runs once for this hide.
        OnHideComplete -= OnWindowHideComplete;

        MessageWindow messageWindow = (MessageWindow) WindowsManager.ShowWindow(WindowType.MessageWindow);
        messageWindow.message.text = Strings.Get("LevelLocked");
        // Both outcomes of the message lead to the pages scene; each handler unhooks both, so
        // neither fires again for that window.
        messageWindow.OnButtonClick += OnMessageWindowButtonClick;
        messageWindow.OnCancel += OnMessageWindowCancel;
    }

    private void OnMessageWindowButtonClick(Window window, WindowButtonType buttonType = WindowButtonType.Ok)
    {
        window.OnButtonClick -= OnMessageWindowButtonClick;
        window.OnCancel -= OnMessageWindowCancel;
        App.ShowScene(SceneType.Pages);
    }

    /// <summary>
    /// Reached when the message window is cancelled by a background click or Escape after its
    /// entrance ends; it behaves like the OK button.
    /// </summary>
    private void OnMessageWindowCancel(Window window)
    {
        window.OnButtonClick -= OnMessageWindowButtonClick;
        window.OnCancel -= OnMessageWindowCancel;
        App.ShowScene(SceneType.Pages);
    }
}
