/*
 * Shows a bar over one drawing tile that fills as the player's drawn and path percentages approach
 * thresholds chosen by training mode or difficulty. Start places it at the tile's pivot, picks the
 * thresholds and subscribes to the tile's show, compare and clear events. OnPixelCompared rescales
 * the fill and fades the bar in. Every finished fade-in schedules a fade-out two seconds later.
 * Show and Hide share one tween and the shown flag, so repeated calls in the same direction are
 * ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;

public class AccuracyIndicator : MonoBehaviour
{
    public CanvasGroup slider;
    public Image back;
    public Transform fill;

    [HideInInspector]
    public Tile tile;

    private float drawAccuracy;
    private float pathAccuracy;
    private float oldDrawPercent;
    private float oldPathPercent;

    /// <summary>
    /// Starts true so that the Hide(2f) reached from Start through OnClear actually runs; with
    /// false it would return early.
    /// </summary>
    private bool shown = true;
    [HideInInspector]
    public float showFactor = 0f;
    private Tweener showTween;

    private void Start()
    {
        slider.alpha = 0f;
        transform.position = tile.drawTile.indicatorPivot.position;

        // Half the banner height, scaled by a fixed factor, is added to the local Y only while a
        // banner is shown.
        float indicatorHeight = AdsManager.bannerHeight / 2f * 1.041667f;
        transform.localPosition += new Vector3(0, AdsManager.isBannerShown ? indicatorHeight : 0f, 0f);

        if (ProfilesManager.currentProfile.currentLevelInfo.isTraining)
        {
            drawAccuracy = Settings.trainingDrawAccuracy;
            pathAccuracy = Settings.trainingPathAccuracy;
        }
        else
        {
            switch (Settings.difficulty)
            {
                case Difficulty.Easy:
                    drawAccuracy = Settings.easyDrawAccuracy;
                    pathAccuracy = Settings.easyPathAccuracy;
                    break;

                case Difficulty.Normal:
                    drawAccuracy = Settings.normalDrawAccuracy;
                    pathAccuracy = Settings.normalPathAccuracy;
                    break;

                case Difficulty.Hard:
                    drawAccuracy = Settings.hardDrawAccuracy;
                    pathAccuracy = Settings.hardPathAccuracy;
                    break;
            }
        }

        tile.OnShow += OnTileShow;
        tile.drawTile.OnPixelCompared += OnPixelCompared;
        tile.drawTile.OnClear += OnClear;

        // Old percentages are still zero here, so OnPixelCompared returns at once and only
        // Hide(2f) takes effect, flipping shown to false.
        OnClear();

        OnColorSchemeChange();
        Settings.OnColorSchemeChange += OnColorSchemeChange;
    }

    private void OnDestroy()
    {
        Settings.OnColorSchemeChange -= OnColorSchemeChange;

        if (tile != null)
        {
            tile.OnShow -= OnTileShow;
            tile.drawTile.OnPixelCompared -= OnPixelCompared;
            tile.drawTile.OnClear -= OnClear;
            tile = null;
        }

        if (showTween != null) HOTween.Kill(showTween);
    }

    private void OnColorSchemeChange()
    {
        back.color = Settings.frameColor;
        fill.GetComponent<Image>().color = Settings.GetColor("green");
    }

    private void OnTileShow()
    {
        Hide(0f);
    }

    private void OnPixelCompared(float drawPercent, float pathPercent)
    {
        // Identical readings are dropped so a stream of unchanged comparisons doesn't keep
        // re-showing the bar.
        if (oldDrawPercent == drawPercent && oldPathPercent == pathPercent)
        {
            return;
        }

        oldDrawPercent = drawPercent;
        oldPathPercent = pathPercent;

        // Each ratio is capped at 1 and the two are multiplied. For example, drawPercent 0.3
        // against a threshold of 0.6 gives 0.5, and a path at or above its threshold gives 1, so
        // the fill is half width.
        float drawFactor = Mathf.Min(drawPercent / drawAccuracy, 1f);
        float pathFactor = Mathf.Min(pathPercent / pathAccuracy, 1f);
        float fullFactor = drawFactor * pathFactor;
        fill.localScale = new Vector3(fullFactor, 1f, 1f);
        Show();
    }

    private void OnClear()
    {
        OnPixelCompared(0f, 0f);
        // The Show started by the reset above is replaced at once by this call, so the bar keeps
        // its current alpha and fades out two seconds later.
        Hide(2f);
    }

    public void Show(float delay = 0f)
    {
        if (shown)
        {
            return;
        }

        shown = true;
        StartShowTween(1f, delay);
    }

    public void Hide(float delay = 0f)
    {
        if (!shown)
        {
            return;
        }

        shown = false;
        StartShowTween(0f, delay);
    }

    private void StartShowTween(float factor, float delay = 0f)
    {
        // Killing the running tween first keeps a single tween driving showFactor.
        if (showTween != null) HOTween.Kill(showTween);

        TweenParms parms = new TweenParms();
        parms.Prop("showFactor", factor);
        parms.Ease(EaseType.EaseOutCubic);
        parms.Delay(delay);
        // Time-scale independent, so the fade still plays while Time.timeScale is zero.
        parms.UpdateType(UpdateType.TimeScaleIndependentUpdate);
        parms.OnUpdate(ShowTweenUpdate);
        parms.OnComplete(ShowTweenComplete);
        // HOTween finds the public showFactor field by name, so renaming it or making it
        // non-public breaks the fade.
        showTween = HOTween.To(this, 0.4f, parms);
    }

    private void ShowTweenUpdate()
    {
        slider.alpha = showFactor;
    }

    private void ShowTweenComplete()
    {
        showTween = null;

        // After a fade-in the bar schedules its own fade-out; after a fade-out nothing follows
        // until the next reading.
        if (shown)
        {
            Hide(2f);
        }
    }
}
