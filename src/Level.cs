/*
 * Runs one level scene. Start spawns the UI components and the Game prefab and hooks the game's
 * reset, tile-drawn, whole-tile-drawn and win events, plus the language, colour-scheme and
 * hint-count events, which OnDestroy unhooks. While playing, drawing events queue newly completed
 * achievements, and the clear and hint buttons feed a clear count and a hint flag that decide
 * difficulty offers. A win records time, score and the pure-level run, slides both button bars off
 * screen and raises a mask whose continue prompt starts blinking. Tapping the mask, or Escape,
 * slides the bars back, stops the blink and opens the win window with any due windows above it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;

/// <summary>
/// A played level: clear, hint, grid and menu buttons, and after a win the recorded results, a
/// blinking prompt and the windows that follow it.
/// </summary>
public class Level : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it points only at the live level; a second Level
    /// would overwrite it.
    /// </summary>
    public static Level instance;

    public GameObject uiCanvas;
    public GameObject topButtons;
    public GameObject bottomButtons;
    public GameObject mask;
    public GameObject clearButton;
    public GameObject largeClearButton;
    public GameObject menuButton;
    public GameObject hintButton;
    public GameObject gridButton;
    public Text clearLabel;
    public Text largeClearLabel;
    public Text hintsLabel;
    public Text levelTitle;
    public Text continueText;

    public GameObject accuracyIndicatorSource;

    /// <summary>
    /// Created in Start from the Game/Game prefab, so it is null before Start; the handlers below
    /// assume it is set.
    /// </summary>
    [HideInInspector]
    public Game game;
    /// <summary>
    /// Both fields are set only in OnGameWin: playTime is game.finishTime minus game.startTime, and
    /// score is profile.GetScoreByTime(playTime).
    /// </summary>
    [HideInInspector]
    public float playTime;
    [HideInInspector]
    public int score;

    /// <summary>
    /// Captured in Start. The show position is the bar's scene position, and the hide position is
    /// 300 units above it for the top bar and 380 below it for the bottom bar.
    /// </summary>
    private Transform topButtonsTransform;
    private Vector3 topButtonsHidePosition;
    private Vector3 topButtonsShowPosition;

    private Transform bottomButtonsTransform;
    private Vector3 bottomButtonsHidePosition;
    private Vector3 bottomButtonsShowPosition;

    /// <summary>
    /// Clear presses since the last game reset. The reduce-difficulty offer fires when this reaches
    /// Settings.clearsToReduceDifficulty, and together with hintUsed it decides whether a win is
    /// pure.
    /// </summary>
    private int clearsCount;
    private bool hintUsed;

    // Tile achievements complete while drawing; they are shown with the ones found after the win.
    private List<Achievement> newAchievements = new List<Achievement>();

    /// <summary>
    /// Alpha of the continue prompt's colour during the blink. Tweens find it by the name
    /// "continueAlpha", so renaming it means changing those strings too.
    /// </summary>
    [HideInInspector]
    public float continueAlpha = 1f;
    /// <summary>
    /// The blink leg now running, replaced by each leg so StopBlink can kill whichever is active;
    /// it is null when no blink runs.
    /// </summary>
    private Tweener blinkTween;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        topButtonsTransform = topButtons.transform;
        topButtonsShowPosition = topButtonsTransform.localPosition;
        topButtonsHidePosition = topButtonsShowPosition + new Vector3(0f, 300f, 0f);

        bottomButtonsTransform = bottomButtons.transform;
        bottomButtonsShowPosition = bottomButtonsTransform.localPosition;
        bottomButtonsHidePosition = bottomButtonsShowPosition + new Vector3(0f, -380f, 0f);

        mask.SetActive(false);
        // A zero-length fade hides the prompt at once; OnGameWin fades it in.
        continueText.CrossFadeAlpha(0f, 0f, true);

        // Narrow screens get the large clear button, as in the demo.
        if ((float)Screen.width / (float)Screen.height < 0.73f)
        {
            clearButton.SetActive(false);
            largeClearButton.SetActive(true);
        }
        else
        {
            clearButton.SetActive(true);
            largeClearButton.SetActive(false);
        }

        // Parented to the top bar, so it slides away and back with it.
        GameObject pageHelpButton = Instantiate(Resources.Load<GameObject>("UI/Components/PageHelpButton"));
        pageHelpButton.name = "PageHelpButton";
        pageHelpButton.transform.SetParent(topButtonsTransform.transform, false);

        GameObject statisticLine = Instantiate(Resources.Load<GameObject>("UI/Components/StatisticLine"));
        statisticLine.name = "StatisticLine";
        statisticLine.transform.SetParent(uiCanvas.transform, false);

        GameObject gameObject = Instantiate(Resources.Load<GameObject>("Game/Game"));
        gameObject.name = "Game";
        gameObject.transform.SetParent(transform, false);
        game = gameObject.GetComponent<Game>();
        game.OnReset += OnGameReset;
        game.OnTileDrawn += OnGameTileDrawn;
        game.OnWholeTileDrawn += OnGameWholeTileDrawn;
        game.OnWin += OnGameWin;

        float maxAspectRatio = 9f / 16f;
        float screenAspectRatio = (float)Screen.width / (float)Screen.height;
        // The factor is 0 on a 9:16 screen and 1 on a 3:4 screen, since 0.5625 + 0.1875 = 0.75. On
        // a 1536 by 2048 screen the title moves up 120 and the prompt down 120; screens narrower
        // than 9:16 give a negative factor and move them the other way.
        float aspectRatioFactor = (screenAspectRatio - maxAspectRatio) / 0.1875f;

        levelTitle.transform.localPosition += new Vector3(0f, 120f, 0f) * aspectRatioFactor;

        continueText.transform.localPosition += new Vector3(0f, -120f, 0f) * aspectRatioFactor;

        // Each handler runs once now for the current values and is then subscribed for later
        // changes; OnDestroy removes the same three.
        OnLanguageChange();
        Localizing.OnLanguageChange += OnLanguageChange;

        OnColorSchemeChange();
        Settings.OnColorSchemeChange += OnColorSchemeChange;

        OnHintsCountChange();
        ProfilesManager.currentProfile.OnHintsCountChange += OnHintsCountChange;

        Profile profile = ProfilesManager.currentProfile;
        FirebaseManager.FireLevelStarted(profile.currentLevelInfo);

        // Page help is shown once per page, on the first level played there.
        if (!profile.IsPageHelpShown(profile.currentPageId))
        {
            WindowsManager.ShowBackground(true);
            PageHelpWindow window = (PageHelpWindow)WindowsManager.ShowWindow(WindowType.PageHelpWindow, false);
            window.pageId = profile.currentPageId;
            // Marked as shown as soon as the window opens, so leaving the level early does not
            // bring it back.
            profile.SetPageHelpShown(profile.currentPageId);
        }

        UpdateClearButtons();

        // The source is only a hidden template, which CreateAccuracyIndicators clones once per
        // tile that has a drawTile.
        accuracyIndicatorSource.SetActive(false);

        StartCoroutine(CreateAccuracyIndicators());
    }

    private void OnDestroy()
    {
        Localizing.OnLanguageChange -= OnLanguageChange;
        Settings.OnColorSchemeChange -= OnColorSchemeChange;
        ProfilesManager.currentProfile.OnHintsCountChange -= OnHintsCountChange;
        instance = null;
    }

    /// <summary>
    /// Waits two frames so the game's tiles and their draw pivots exist before indicators read
    /// their positions.
    /// </summary>
    private IEnumerator CreateAccuracyIndicators()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        for (int i = 0; i < game.tiles.Count; i++)
        {
            if (game.tiles[i].drawTile != null)
            {
                GameObject indicator = GameObject.Instantiate(accuracyIndicatorSource);
                // Clones share the template's parent, so they sit in the same UI layout.
                indicator.transform.SetParent(accuracyIndicatorSource.transform.parent, false);
                indicator.SetActive(true);
                indicator.GetComponent<AccuracyIndicator>().tile = game.tiles[i];
            }
        }
    }

    private void Update()
    {
        // After a win Escape acts like tapping the mask.
        if (Input.GetKeyDown(KeyCode.Escape) && WindowsManager.completelyHidden)
        {
            // Escape does nothing while any window is open. Before a win it opens the pause
            // window, like the menu button.
            if (game.complete)
            {
                OnMaskClick();
            }
            else
            {
                SoundManager.PlaySoundFX(SoundFX.Tap, 0f);
                WindowsManager.ShowWindow(WindowType.PauseWindow, false);
            }
        }

        // A released touch or click ends a stroke, so the clear buttons are rechecked then rather
        // than every frame.
        if (Input.GetMouseButtonUp(0))
        {
            UpdateClearButtons();
        }
    }

    /// <summary>
    /// A tile counts when it has a drawTile that wasDrawn and is not yet shown. One such tile
    /// enables both clear buttons; none, or an empty tile list, disables them.
    /// </summary>
    private void UpdateClearButtons()
    {
        bool anyDrawn = false;

        for (int i = 0; i < game.tiles.Count; i++)
        {
            if (game.tiles[i].drawTile != null && game.tiles[i].drawTile.wasDrawn && !game.tiles[i].shown)
            {
                anyDrawn = true;
                break;
            }
        }

        clearButton.GetComponent<Button>().interactable = anyDrawn;
        largeClearButton.GetComponent<Button>().interactable = anyDrawn;
    }

    private void OnLanguageChange()
    {
        LevelInfo levelInfo = ProfilesManager.currentProfile.currentLevelInfo;

        clearLabel.text = Strings.Get("Clear");
        largeClearLabel.text = Strings.Get("Clear");
        // Training levels use the "LevelTitle_Training" string with their num; other levels use
        // "LevelTitle" with their id.
        levelTitle.text = string.Format(Strings.Get("LevelTitle" + (levelInfo.isTraining ? "_Training" : string.Empty)), levelInfo.isTraining ? levelInfo.num.ToString() : levelInfo.id.ToString());
        continueText.text = Strings.Get("PressToContinue");
    }

    private void OnColorSchemeChange()
    {
        LevelInfo levelInfo = ProfilesManager.currentProfile.currentLevelInfo;

        // The clear buttons take the level's own colour; the other buttons take the shared scheme
        // colours.
        clearButton.GetComponent<Image>().color = Settings.GetColor(levelInfo.color);
        largeClearButton.GetComponent<Image>().color = Settings.GetColor(levelInfo.color);
        menuButton.GetComponent<Image>().color = Settings.buttonColor;
        hintButton.GetComponent<Image>().color = Settings.buttonColor;
        hintsLabel.color = Settings.hintColor;

        levelTitle.color = Settings.textColor;
        continueText.color = Settings.textColor;

        // The grid button's colour also depends on game.gridShown, so it is repainted along with
        // the scheme.
        UpdateGridButton();
    }

    private void UpdateGridButton()
    {
        gridButton.GetComponent<Image>().color = game.gridShown ? Settings.selectedButtonColor : Settings.buttonColor;
    }

    /// <summary>
    /// The profile argument is never read; its default lets Start call this with no argument, and
    /// the count always comes from the current profile.
    /// </summary>
    private void OnHintsCountChange(Profile profile = null)
    {
        hintsLabel.text = "" + ProfilesManager.currentProfile.availableHints;
    }

    private void OnGameReset()
    {
        // A reset restarts the pure-level tracking, so a level restarted after clears or a hint
        // can still be won pure.
        clearsCount = 0;
        hintUsed = false;
        UpdateGridButton();
    }

    /// <summary>
    /// Completes every tile-count achievement up to the number of tiles locked by one stroke.
    /// </summary>
    private void OnGameTileDrawn(int tilesCount)
    {
        foreach (Achievement achievement in ProfilesManager.currentProfile.achievements)
        {
            // A stroke that locks 5 tiles completes the TileDrawn achievements with param 1, 3 or
            // 5, but not 7.
            if (achievement.info.kind == AchievementKind.TileDrawn && achievement.info.param <= tilesCount)
            {
                CompleteAchievement(achievement);
            }
        }
    }

    private void OnGameWholeTileDrawn()
    {
        foreach (Achievement achievement in ProfilesManager.currentProfile.achievements)
        {
            if (achievement.info.kind == AchievementKind.WholeTileDrawn)
            {
                CompleteAchievement(achievement);
            }
        }
    }

    private void CompleteAchievement(Achievement achievement)
    {
        // Achievements that are already complete are skipped, so repeats are never queued or saved
        // again.
        if (!achievement.isComplete)
        {
            achievement.isComplete = true;
            newAchievements.Add(achievement);
            // Saved at once, so the achievement is kept even if the level is left before the win.
            ProfilesManager.currentProfile.SaveData();
        }
    }

    public void OnClearButtonClick()
    {
        SoundManager.PlaySoundFX(SoundFX.Tap, 0f);
        game.Clear();
        FirebaseManager.FireClearPressed(ProfilesManager.currentProfile.currentLevelInfo);

        clearsCount++;
        // The offer fires only on the exact count. With clearsToReduceDifficulty 3, the third
        // clear offers it and the fourth does not; difficultyReduceShown blocks it in later
        // levels, and it never shows on Easy.
        if (clearsCount == Settings.clearsToReduceDifficulty && !ProfilesManager.currentProfile.difficultyReduceShown && Settings.difficulty != Difficulty.Easy)
        {
            DifficultyWindow w = (DifficultyWindow)WindowsManager.ShowWindow(WindowType.DifficultyWindow, false);
            w.messageKey = "ReduceDifficulty";

            ProfilesManager.currentProfile.difficultyReduceShown = true;
        }
    }

    public void OnHintButtonClick()
    {
        SoundManager.PlaySoundFX(SoundFX.Tap, 0f);

        // While a hint is already shown, the tap only plays the sound.
        if (game.hintShown)
        {
            return;
        }

        if (ProfilesManager.currentProfile.availableHints > 0)
        {
            UseHintWindow window = (UseHintWindow)WindowsManager.ShowWindow(WindowType.UseHintWindow, false);
            // The handler removes itself on the first click, so one confirmation uses one hint.
            window.OnButtonClick += OnUseHintWindowButtonClick;
        }
        else
        {
            WindowsManager.ShowWindow(WindowType.StoreWindow, false);
        }
    }

    /// <summary>
    /// buttonType is not read, so any button the window reports uses the hint.
    /// </summary>
    private void OnUseHintWindowButtonClick(Window window, WindowButtonType buttonType = WindowButtonType.Ok)
    {
        window.OnButtonClick -= OnUseHintWindowButtonClick;

        ProfilesManager.currentProfile.usedHintsCount++;
        hintUsed = true;
        game.ShowHint();
        FirebaseManager.FireHintUsed(ProfilesManager.currentProfile.currentLevelInfo);

        window.Close();
    }

    public void OnGridButtonClick()
    {
        SoundManager.PlaySoundFX(SoundFX.Tap, 0f);

        if (game.gridShown)
        {
            game.HideGrid();
        }
        else
        {
            game.ShowGrid();
        }

        UpdateGridButton();
    }

    public void OnMenuButtonClick()
    {
        SoundManager.PlaySoundFX(SoundFX.Tap, 0f);
        WindowsManager.ShowWindow(WindowType.PauseWindow, false);
    }

    /// <summary>
    /// Records the result before any UI change so it is kept even if the player leaves right away.
    /// </summary>
    private void OnGameWin()
    {
        Profile profile = ProfilesManager.currentProfile;
        LevelInfo levelInfo = profile.currentLevelInfo;

        playTime = game.finishTime - game.startTime;
        score = profile.GetScoreByTime(playTime);

        profile.SetLevelComplete(levelInfo.id);
        profile.SetLevelTime(levelInfo.id, playTime);
        // A level won with no clear and no hint extends the run of pure levels; any other ends it.
        profile.pureLevelsCount = (clearsCount == 0 && !hintUsed) ? profile.pureLevelsCount + 1 : 0;

        FirebaseManager.FireLevelCompleted(levelInfo);
        FirebaseManager.FireLevelDuration(levelInfo, Mathf.RoundToInt(playTime));

        // The hide's completion starts the blink after a further 4 s delay, so the prompt fades in
        // now and starts blinking about 4.2 s after the win.
        HideButtons();

        // The mask covers the board, so the next tap reaches OnMaskClick instead of the game.
        mask.SetActive(true);
        // CrossFadeAlpha sets the renderer's alpha while the blink sets the colour's alpha. Unity
        // multiplies the two, so the prompt is visible only while both are up.
        continueText.CrossFadeAlpha(1f, 0.4f, true);
    }

    /// <summary>
    /// Shows the win window with, above it, the new achievements, the review prompt and the
    /// difficulty offer when each is due; the last shown is on top.
    /// </summary>
    public void OnMaskClick()
    {
        Profile profile = ProfilesManager.currentProfile;

        // ShowButtons stops the blink once the top bar has slid back, 0.2 s later.
        ShowButtons();
        mask.SetActive(false);
        continueText.CrossFadeAlpha(0f, 0.2f, true);
        WindowsManager.ShowWindow(WindowType.WinWindow, false);

        // Achievements completed while drawing are queued ahead of those the profile finds now.
        newAchievements.AddRange(profile.CheckAchievements());
        ShowNextAchievement();

        if (!profile.reviewNeverShowAgain)
        {
            // Counts wins until the player opts out. With levelsCountToReview 5, every fifth win
            // shows the review window and the count restarts from 0.
            profile.levelsToReview++;
            if (profile.levelsToReview >= profile.levelsCountToReview)
            {
                profile.levelsToReview = 0;
                WindowsManager.ShowWindow(WindowType.ReviewWindow, false);
            }
        }

        // Shown once per profile, never on Hard, once the run of pure levels reaches
        // Settings.pursToIncreaseDifficulty.
        if (profile.pureLevelsCount >= Settings.pursToIncreaseDifficulty && !profile.difficultyIncreaseShown && Settings.difficulty != Difficulty.Hard)
        {
            DifficultyWindow w = (DifficultyWindow)WindowsManager.ShowWindow(WindowType.DifficultyWindow, false);
            w.messageKey = "IncreaseDifficulty";

            profile.difficultyIncreaseShown = true;
        }
    }

    /// <summary>
    /// Shows the first waiting achievement; the next follows when its window has closed.
    /// </summary>
    private void ShowNextAchievement(Window closed = null)
    {
        if (newAchievements.Count > 0)
        {
            AchievWindow achievWindow = (AchievWindow)WindowsManager.ShowWindow(WindowType.AchievWindow, false);
            achievWindow.achievement = newAchievements[0];
            // Taken off the queue before the next one is shown, so each achievement is shown once.
            newAchievements.RemoveAt(0);
            // Each window's hide starts the next; with the queue empty the chain stops. The closed
            // argument only matches the event's signature.
            achievWindow.OnHideComplete += ShowNextAchievement;
        }
    }

    private void ShowButtons()
    {
        TweenParms parms = new TweenParms();
        parms.Prop("localPosition", topButtonsShowPosition);
        parms.Ease(EaseType.EaseOutCubic);
        // Unscaled time keeps the bars moving when the time scale is zero.
        parms.UpdateType(UpdateType.TimeScaleIndependentUpdate);
        // The blink stops only after the top bar is back in place.
        parms.OnComplete(StopBlink);
        HOTween.To(topButtonsTransform, 0.2f, parms);

        parms = new TweenParms();
        parms.Prop("localPosition", bottomButtonsShowPosition);
        parms.Ease(EaseType.EaseOutCubic);
        parms.UpdateType(UpdateType.TimeScaleIndependentUpdate);
        HOTween.To(bottomButtonsTransform, 0.2f, parms);
    }

    private void HideButtons()
    {
        TweenParms parms = new TweenParms();
        parms.Prop("localPosition", topButtonsHidePosition);
        parms.Ease(EaseType.EaseInCubic);
        parms.UpdateType(UpdateType.TimeScaleIndependentUpdate);
        // The blink starts from the top bar's completion, with a 4 s delay.
        parms.OnComplete(HideButtonsComplete);
        HOTween.To(topButtonsTransform, 0.2f, parms);

        parms = new TweenParms();
        parms.Prop("localPosition", bottomButtonsHidePosition);
        parms.Ease(EaseType.EaseInCubic);
        parms.UpdateType(UpdateType.TimeScaleIndependentUpdate);
        HOTween.To(bottomButtonsTransform, 0.2f, parms);
    }

    private void HideButtonsComplete()
    {
        StartBlink(4f);
    }

    /// <summary>
    /// One blink cycle as in the demo: fade out over 1 s, back in over 1 s, repeat.
    /// </summary>
    private void StartBlink(float delay = 0f)
    {
        TweenParms parms = new TweenParms();
        parms.Prop("continueAlpha", 0f);
        parms.Ease(EaseType.EaseInCubic);
        // Only the first fade-out waits; BlinkOut restarts the cycle with no delay.
        parms.Delay(delay);
        parms.UpdateType(UpdateType.TimeScaleIndependentUpdate);
        parms.OnUpdate(BlinkUpdate);
        parms.OnComplete(BlinkIn);
        blinkTween = HOTween.To(this, 1f, parms);
    }

    private void BlinkIn()
    {
        // No UpdateType is set here, so the fade-in follows scaled time while the fade-out uses
        // unscaled time.
        TweenParms parms = new TweenParms();
        parms.Prop("continueAlpha", 1f);
        parms.Ease(EaseType.EaseOutCubic);
        parms.OnUpdate(BlinkUpdate);
        parms.OnComplete(BlinkOut);
        blinkTween = HOTween.To(this, 1f, parms);
    }

    private void BlinkOut()
    {
        StartBlink();
    }

    private void BlinkUpdate()
    {
        // The scheme's text colour is reread on every update, so a scheme change during a blink
        // shows on the next step.
        Color newColor = Settings.textColor;
        newColor.a = continueAlpha;
        continueText.color = newColor;
    }

    private void StopBlink()
    {
        if (blinkTween != null)
        {
            HOTween.Kill(blinkTween);
        }

        blinkTween = null;
        // The alpha is reset to 1 and applied, so the colour is opaque again; the prompt stays
        // hidden by the CrossFadeAlpha to 0 in OnMaskClick.
        continueAlpha = 1f;
        BlinkUpdate();
    }
}
