/*
 * Runs the demo level screen. It loads the Game prefab, a help button and the statistic line from
 * Resources, adjusts the layout to the screen's aspect ratio, and opens an intro message window.
 * Every game event ends in UpdateAnimations, which enables at most one hint animation depending on
 * which tiles need clearing or are unlocked. Accuracy indicators are cloned from a disabled
 * template after two end-of-frame waits. Winning slides the button bars away and shows a mask with
 * blinking continue text. Tapping the mask, or pressing Escape, brings the bars back and opens the
 * win window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;

public class Demo : MonoBehaviour
{
    public GameObject uiCanvas;
    public GameObject topButtons;
    public GameObject bottomButtons;
    /// <summary>
    /// Active only between a win and OnMaskClick; it covers the screen so a tap reaches
    /// OnMaskClick.
    /// </summary>
    public GameObject mask;
    public GameObject clearButton;
    public GameObject largeClearButton;
    public GameObject menuButton;
    public Text clearLabel;
    public Text largeClearLabel;
    public Text levelTitle;
    public Text continueText;

    public GameObject accuracyIndicatorSource;

    [HideInInspector]
    public Game game;

    private Transform topButtonsTransform;
    private Vector3 topButtonsHidePosition;
    private Vector3 topButtonsShowPosition;

    private Transform bottomButtonsTransform;
    private Vector3 bottomButtonsHidePosition;
    private Vector3 bottomButtonsShowPosition;

    /// <summary>
    /// Counts every clear in this scene so the difficulty offer can fire on one exact count.
    /// </summary>
    private int clearsCount;

    private GameObject tile1Animation;
    private GameObject tile2Animation;
    private GameObject tile4Animation;
    private GameObject clearAnimation;

    /// <summary>
    /// Public so HOTween can tween it by name; BlinkUpdate copies it into the continue text's color
    /// alpha.
    /// </summary>
    [HideInInspector]
    public float continueAlpha = 1f;
    private Tweener blinkTween;

    private void Start()
    {
        topButtonsTransform = topButtons.transform;
        topButtonsShowPosition = topButtonsTransform.localPosition;
        // Hide positions are offsets from the layout positions captured here: the top bar moves
        // 300 up and the bottom bar 380 down. ShowButtons and HideButtons tween between these
        // pairs.
        topButtonsHidePosition = topButtonsShowPosition + new Vector3(0f, 300f, 0f);

        bottomButtonsTransform = bottomButtons.transform;
        bottomButtonsShowPosition = bottomButtonsTransform.localPosition;
        bottomButtonsHidePosition = bottomButtonsShowPosition + new Vector3(0f, -380f, 0f);

        mask.SetActive(false);
        // A zero-length cross-fade hides the text at once. CrossFadeAlpha works on the canvas
        // renderer alpha, which multiplies with the color alpha set later by BlinkUpdate.
        continueText.CrossFadeAlpha(0f, 0f, true);

        // Screens narrower than 0.73 width over height get the large clear button. For example,
        // 1080x1920 gives 0.5625, so the large button is used. The same cut-off enlarges the
        // animations in OnColorSchemeChange.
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

        GameObject pageHelpButton = Instantiate(Resources.Load<GameObject>("UI/Components/PageHelpButton"));
        pageHelpButton.name = "PageHelpButton";
        pageHelpButton.transform.SetParent(topButtonsTransform.transform, false);

        GameObject statisticLine = Instantiate(Resources.Load<GameObject>("UI/Components/StatisticLine"));
        statisticLine.name = "StatisticLine";
        statisticLine.transform.SetParent(uiCanvas.transform, false);

        GameObject gameObject = Instantiate(Resources.Load<GameObject>("Game/Game"));
        gameObject.name = "Game";
        gameObject.transform.SetParent(transform, false);
        // Update reads game every frame, and Start runs before the first Update, so it is set in
        // time.
        game = gameObject.GetComponent<Game>();
        game.OnInit += OnGameInit;
        game.OnReset += OnGameReset;
        game.OnClear += OnGameClear;
        game.OnMove += OnGameMove;
        game.OnTileDrawn += OnGameTileDrawn;
        game.OnWin += OnGameWin;

        // Adjust levelTitle and continueText offsets for screens with the larger aspect ratio
        float maxAspectRatio = 9f / 16f;
        float screenAspectRatio = (float)Screen.width / (float)Screen.height;
        // The factor is 0 at 9:16 and 1 at 3:4, since 0.5625 + 0.1875 = 0.75. A 2:3 screen gives
        // (0.667 - 0.5625) / 0.1875 ≈ 0.556, moving the title up and the continue text down by
        // about 67. Screens narrower than 9:16 give a negative factor and move both the other way.
        float aspectRatioFactor = (screenAspectRatio - maxAspectRatio) / 0.1875f;

        levelTitle.transform.localPosition += new Vector3(0f, 120f, 0f) * aspectRatioFactor;

        continueText.transform.localPosition += new Vector3(0f, -120f, 0f) * aspectRatioFactor;
        
        OnLanguageChange();
        Localizing.OnLanguageChange += OnLanguageChange;

        OnColorSchemeChange();
        Settings.OnColorSchemeChange += OnColorSchemeChange;

        WindowsManager.ShowBackground(true);
        // Closed through OnMessageWindowButtonClick, which also drops this subscription.
        MessageWindow window = (MessageWindow)WindowsManager.ShowWindow(WindowType.MessageWindow, false);
        window.message.text = Strings.Get("DemoMessage");
        window.OnButtonClick += OnMessageWindowButtonClick;

        // Sets the starting interactable state; after that it is refreshed on every mouse-button
        // release in Update.
        UpdateClearButtons();

        // The template stays disabled; each clone is enabled on its own in
        // CreateAccuracyIndicator.
        accuracyIndicatorSource.SetActive(false);

        StartCoroutine(CreateAccuracyIndicators());
    }

    private void OnDestroy()
    {
        Localizing.OnLanguageChange -= OnLanguageChange;
        Settings.OnColorSchemeChange -= OnColorSchemeChange;
    }

    private IEnumerator CreateAccuracyIndicators()
    {
        // game.tiles is read only after two end-of-frame waits. Tiles without a drawTile get no
        // indicator.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        for (int i = 0; i < game.tiles.Count; i++)
        {
            if (game.tiles[i].drawTile != null)
            {
                CreateAccuracyIndicator(game.tiles[i]);
            }
        }
    }

    private void CreateAccuracyIndicator(Tile tile)
    {
        GameObject indicator = GameObject.Instantiate(accuracyIndicatorSource);
        indicator.transform.SetParent(accuracyIndicatorSource.transform.parent, false);
        indicator.SetActive(true);
        AccuracyIndicator ai = indicator.GetComponent<AccuracyIndicator>();
        // Setting tile after SetActive(true) still works because Unity runs the clone's Start
        // later, before its first Update, and AccuracyIndicator.Start reads tile.
        ai.tile = tile;
    }

    private void Update()
    {
        // Escape does nothing while any window is visible. After a win it acts like tapping the
        // mask; otherwise it opens the pause window.
        if (Input.GetKeyDown(KeyCode.Escape) && WindowsManager.completelyHidden)
        {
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

        if (Input.GetMouseButtonUp(0))
        {
            UpdateClearButtons();
        }
    }

    private void UpdateClearButtons()
    {
        bool anyDrawn = false;

        for (int i = 0; i < game.tiles.Count; i++)
        {
            // The clear buttons are enabled only while some tile has a drawing on it and is not
            // yet shown.
            if (game.tiles[i].drawTile != null && game.tiles[i].drawTile.wasDrawn && !game.tiles[i].shown)
            {
                anyDrawn = true;
                break;
            }
        }

        clearButton.GetComponent<Button>().interactable = anyDrawn;
        largeClearButton.GetComponent<Button>().interactable = anyDrawn;
    }

    private void OnMessageWindowButtonClick(Window window, WindowButtonType buttonType = WindowButtonType.Ok)
    {
        // Unsubscribing before Close keeps a second click on the same window from reaching this
        // handler.
        window.OnButtonClick -= OnMessageWindowButtonClick;
        window.Close();
    }

    private void OnLanguageChange()
    {
        clearLabel.text = Strings.Get("Clear");
        largeClearLabel.text = Strings.Get("Clear");
        levelTitle.text = Strings.Get("DemoTitle");
        continueText.text = Strings.Get("PressToContinue");
    }

    private void OnColorSchemeChange()
    {
        LevelInfo levelInfo = ProfilesManager.currentProfile.currentLevelInfo;

        clearButton.GetComponent<Image>().color = Settings.GetColor(levelInfo.color);
        largeClearButton.GetComponent<Image>().color = Settings.GetColor(levelInfo.color);
        menuButton.GetComponent<Image>().color = Settings.buttonColor;

        levelTitle.color = Settings.textColor;
        continueText.color = Settings.textColor;

        // The scale is width over height divided by 0.75. A 0.5625 screen gives 0.75, and screens
        // narrower than 0.73 multiply that by 1.085, giving about 0.814.
        float animationScale = (float)Screen.width / (float)Screen.height / 0.75f;
        if ((float)Screen.width / (float)Screen.height < 0.73f) animationScale = animationScale * 1.085f;
        // The four animations are rebuilt from prefabs named by a base name plus the colour
        // scheme's enum name. Old instances are destroyed first so a scheme change leaves no
        // duplicates.
        if (tile1Animation != null) Destroy(tile1Animation);
        tile1Animation = Instantiate(Resources.Load<GameObject>("UI/Demo/DemoTile1" + Settings.colorScheme.ToString()));
        tile1Animation.name = "DemoTile1";
        tile1Animation.transform.SetParent(transform, false);
        tile1Animation.SetActive(false);
        if (tile2Animation != null) Destroy(tile2Animation);
        tile2Animation = Instantiate(Resources.Load<GameObject>("UI/Demo/DemoTile2" + Settings.colorScheme.ToString()));
        tile2Animation.name = "DemoTile2";
        tile2Animation.transform.SetParent(transform, false);
        tile2Animation.SetActive(false);
        if (tile4Animation != null) Destroy(tile4Animation);
        tile4Animation = Instantiate(Resources.Load<GameObject>("UI/Demo/DemoTile4" + Settings.colorScheme.ToString()));
        tile4Animation.name = "DemoTile4";
        tile4Animation.transform.SetParent(transform, false);
        tile4Animation.SetActive(false);
        if (clearAnimation != null) Destroy(clearAnimation);
        clearAnimation = Instantiate(Resources.Load<GameObject>("UI/Demo/DemoClear" + Settings.colorScheme.ToString()));
        clearAnimation.name = "DemoClear";
        clearAnimation.transform.SetParent(transform, false);
        // Placed in world units relative to the small clear button's position.
        clearAnimation.transform.position = clearButton.transform.position + new Vector3(-1.25f, 1.5f, 0f);
        clearAnimation.SetActive(false);

        tile1Animation.transform.localScale = Vector3.one * animationScale;
        tile2Animation.transform.localScale = Vector3.one * animationScale;
        tile4Animation.transform.localScale = Vector3.one * animationScale;
        clearAnimation.transform.localScale = Vector3.one * animationScale;

        // The fresh instances all start inactive; this call turns the right one back on.
        UpdateAnimations();
    }

    private void UpdateAnimations()
    {
        // Priority order: if tile 0, 1 or 3 needs a clear, the clear hint is shown. Otherwise the
        // first unlocked tile among indexes 3, 0 and 1 gets its animation, named 4, 1 and 2. If
        // all three are locked, nothing is shown. The indexes require at least four tiles.
        if (game.isInitialized)
        {
            if (game.tiles[0].drawTile.needClear || game.tiles[1].drawTile.needClear || game.tiles[3].drawTile.needClear)
            {
                tile1Animation.SetActive(false);
                tile2Animation.SetActive(false);
                tile4Animation.SetActive(false);
                clearAnimation.SetActive(true);
            }
            else
            {
                if (!game.tiles[3].locked)
                {
                    tile1Animation.SetActive(false);
                    tile2Animation.SetActive(false);
                    tile4Animation.SetActive(true);
                    clearAnimation.SetActive(false);
                }
                else
                {
                    if (!game.tiles[0].locked)
                    {
                        tile1Animation.SetActive(true);
                        tile2Animation.SetActive(false);
                        tile4Animation.SetActive(false);
                        clearAnimation.SetActive(false);
                    }
                    else
                    {
                        if (!game.tiles[1].locked)
                        {
                            tile1Animation.SetActive(false);
                            tile2Animation.SetActive(true);
                            tile4Animation.SetActive(false);
                            clearAnimation.SetActive(false);
                        }
                        else
                        {
                            tile1Animation.SetActive(false);
                            tile2Animation.SetActive(false);
                            tile4Animation.SetActive(false);
                            clearAnimation.SetActive(false);
                        }
                    }
                }
            }
        }
        else
        {
            tile1Animation.SetActive(false);
            tile2Animation.SetActive(false);
            tile4Animation.SetActive(false);
            clearAnimation.SetActive(false);
        }
    }

    private void OnGameInit()
    {
        // The hint is requested on each game init, before the animations are chosen.
        game.ShowHint();
        UpdateAnimations();
    }

    private void OnGameReset()
    {
        UpdateAnimations();
    }

    private void OnGameClear()
    {
        UpdateAnimations();
    }

    private void OnGameMove()
    {
        UpdateAnimations();
    }

    private void OnGameTileDrawn(int tilesCount)
    {
        UpdateAnimations();
    }

    public void OnClearButtonClick()
    {
        SoundManager.PlaySoundFX(SoundFX.Tap, 0f);
        game.Clear();

        clearsCount++;
        // The reduce-difficulty window appears only when the count equals the setting exactly,
        // once per profile, and never on Easy.
        if (clearsCount == Settings.clearsToReduceDifficulty && !ProfilesManager.currentProfile.difficultyReduceShown && Settings.difficulty != Difficulty.Easy)
        {
            DifficultyWindow w = (DifficultyWindow)WindowsManager.ShowWindow(WindowType.DifficultyWindow, false);
            w.messageKey = "ReduceDifficulty";

            ProfilesManager.currentProfile.difficultyReduceShown = true;
        }
    }

    public void OnMenuButtonClick()
    {
        SoundManager.PlaySoundFX(SoundFX.Tap, 0f);
        WindowsManager.ShowWindow(WindowType.PauseWindow, false);
    }

    private void OnGameWin()
    {
        // Marked on the profile before any win UI runs.
        ProfilesManager.currentProfile.demoCompleted = true;

        UpdateAnimations();
        HideButtons();

        mask.SetActive(true);
        // Fades in over 0.4 s. Blinking begins four seconds after the hide tween completes,
        // through HideButtonsComplete.
        continueText.CrossFadeAlpha(1f, 0.4f, true);
    }

    public void OnMaskClick()
    {
        ShowButtons();
        mask.SetActive(false);
        continueText.CrossFadeAlpha(0f, 0.2f, true);
        // The show tween's completion calls StopBlink, so the text stops blinking once the bars
        // are back.
        WindowsManager.ShowWindow(WindowType.WinWindow, false);
    }

    private void ShowButtons()
    {
        TweenParms parms = new TweenParms();
        parms.Prop("localPosition", topButtonsShowPosition);
        parms.Ease(EaseType.EaseOutCubic);
        parms.UpdateType(UpdateType.TimeScaleIndependentUpdate);
        parms.OnComplete(ShowButtonsComplete);
        HOTween.To(topButtonsTransform, 0.2f, parms);

        parms = new TweenParms();
        parms.Prop("localPosition", bottomButtonsShowPosition);
        parms.Ease(EaseType.EaseOutCubic);
        parms.UpdateType(UpdateType.TimeScaleIndependentUpdate);
        HOTween.To(bottomButtonsTransform, 0.2f, parms);
    }

    private void ShowButtonsComplete()
    {
        StopBlink();
    }

    private void HideButtons()
    {
        TweenParms parms = new TweenParms();
        parms.Prop("localPosition", topButtonsHidePosition);
        parms.Ease(EaseType.EaseInCubic);
        parms.UpdateType(UpdateType.TimeScaleIndependentUpdate);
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
    /// Blink loop: this fades continueAlpha to 0 over 1 s, BlinkIn brings it back to 1 over 1 s,
    /// and BlinkOut restarts this method with no delay. It repeats until StopBlink. blinkTween
    /// always holds the current step so it can be killed.
    /// </summary>
    private void StartBlink(float delay = 0f)
    {
        TweenParms parms = new TweenParms();
        parms.Prop("continueAlpha", 0f);
        parms.Ease(EaseType.EaseInCubic);
        parms.Delay(delay);
        parms.UpdateType(UpdateType.TimeScaleIndependentUpdate);
        parms.OnUpdate(BlinkUpdate);
        parms.OnComplete(BlinkIn);
        blinkTween = HOTween.To(this, 1f, parms);
    }

    private void BlinkIn()
    {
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
        // The scheme's text color is read on every update, so a scheme change during blinking
        // takes effect at once.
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
        // Restores full alpha and applies it right away, so the text isn't left partly faded.
        continueAlpha = 1f;
        BlinkUpdate();
    }
}
