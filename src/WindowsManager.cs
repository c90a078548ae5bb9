/*
 * Single manager, kept across scene loads, that creates, stacks, shows and hides windows and
 * animates a shared dimming background and a full-screen fade overlay. Static methods forward to
 * the instance chosen in Awake. Windows are cached by type in a dictionary, and the shown ones sit
 * in a list used as a stack whose last entry is the top window, which is the one Escape reaches.
 * The background fades in whenever a window is shown and out when the stack empties. FadeOut
 * covers the screen and then hides all windows at once before OnFadeOutComplete; FadeIn uncovers
 * it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;

public class WindowsManager : MonoBehaviour
{
    /// <summary>
    /// First manager to run Awake; later copies destroy themselves.
    /// </summary>
    private static WindowsManager instance = null;

    public Image background;
    public Transform windowsLayer;
    public Image fade;

    /// <summary>
    /// Live instance per type, reused by _ShowWindow until that window's hide removes it.
    /// </summary>
    private Dictionary<WindowType, Window> windows;
    /// <summary>
    /// Shown windows in show order; the last one is the top and receives Escape.
    /// </summary>
    private List<Window> openedWindows;

    //-----------------------------
    // Background
    //-----------------------------

    private GameObject backgroundObject;
    private bool backgroundShown = false;
    private Tweener backgroundTween = null;
    /// <summary>
    /// Peak opacity of the background: alpha is factor times 0.95, so a factor of 0.5 gives 0.475.
    /// </summary>
    private float backgroundAlpha = 0.95f;
    /// <summary>
    /// Factor between 0 and 1 that HOTween animates; the background color is rebuilt from it on
    /// each update.
    /// </summary>
    private TweenValue backgroundValue = new TweenValue();

    //-----------------------------
    // Fade
    //-----------------------------

    private GameObject fadeObject;
    /// <summary>
    /// Overlay opacity equals this factor directly, 1 meaning fully covered.
    /// </summary>
    private TweenValue fadeValue = new TweenValue();
    private Tweener fadeTween = null;
    /// <summary>
    /// Set true only when a FadeIn finishes; together with backgroundCompletelyHidden it backs
    /// completelyHidden.
    /// </summary>
    private bool fadeCompletelyHidden = false;
    private bool backgroundCompletelyHidden = false;

    //-----------------------------
    // Events
    //-----------------------------

    public static event WindowsManagerEventHandler OnFadeInComplete;
    public static event WindowsManagerEventHandler OnFadeOutComplete;

    //-----------------------------
    // Methods
    //-----------------------------

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            // Kept across scene loads, so the window stack and overlays survive scene changes.
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // The return skips setup, so the duplicate never subscribes to color scheme changes.
            DestroyImmediate(gameObject);
            return;
        }

        backgroundObject = background.gameObject;
        backgroundObject.SetActive(false);
        fadeObject = fade.gameObject;
        fadeObject.SetActive(false);
        windows = new Dictionary<WindowType, Window>();
        openedWindows = new List<Window>();
        // Colors are applied now and again on every scheme change, keeping the current alpha of
        // each overlay.
        OnColorSchemeChange();

        Settings.OnColorSchemeChange += OnColorSchemeChange;
    }

    private void OnDestroy()
    {
        // A duplicate destroying itself in Awake leaves the first manager in place.
        if (instance == this)
        {
            instance = null;
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (openedWindows.Count > 0)
            {
                // Only the top window reacts; the base window treats this like a background click
                // and cancels only once fully shown.
                openedWindows[openedWindows.Count - 1].OnBackgroundClick();
            }
        }
    }

    //-----------------------------
    // Color Scheme
    //-----------------------------

    private void OnColorSchemeChange()
    {
        Color backgroundColor = Settings.backColor;
        backgroundColor.a = backgroundValue.factor * backgroundAlpha;
        background.color = backgroundColor;

        Color fadeColor = Settings.backColor;
        fadeColor.a = fadeValue.factor;
        fade.color = fadeColor;
    }

    //-----------------------------
    // Windows
    //-----------------------------

    public static bool IsWindowOpened(WindowType type)
    {
        return instance._IsWindowOpened(type);
    }

    public static int openedWindowsCount
    {
        get { return instance._openedWindowsCount; }
    }

    public static bool completelyHidden
    {
        // True only after both a FadeIn and a background hide have completed and neither has been
        // restarted since.
        get { return (instance.fadeCompletelyHidden && instance.backgroundCompletelyHidden); }
    }

    public static Window CreateWindow(WindowType type)
    {
        return instance._CreateWindow(type);
    }

    public static void RemoveWindow(Window window)
    {
        instance._RemoveWindow(window);
    }

    public static void DestroyWindow(Window window)
    {
        instance._DestroyWindow(window);
    }

    public static Window ShowWindow(WindowType type, bool immediate = false)
    {
        return instance._ShowWindow(type, immediate);
    }

    public static Window ShowWindowSolo(WindowType type, bool immediate = false)
    {
        return instance._ShowWindowSolo(type, immediate);
    }

    public static void HideWindow(Window window, bool immediate = false)
    {
        instance._HideWindow(window, immediate);
    }

    public static void HideAllWindows(bool immediate = false)
    {
        instance._HideAllWindows(immediate);
    }

    private bool _IsWindowOpened(WindowType type)
    {
        bool result = false;
        foreach(Window window in openedWindows){
            if(window.type == type){
                result = true;
                break;
            }
        }

        return result;
    }

    private int _openedWindowsCount
    {
        get { return openedWindows.Count; }
    }

    private Window _CreateWindow(WindowType type)
    {
        if (windows.ContainsKey(type))
        {
            return windows[type];
        }

        // The prefab is loaded from Resources by the enum name, e.g. UI/Windows/MessageWindow for
        // MessageWindow.
        string windowName = type.ToString();
        GameObject windowPrefab = Resources.Load<GameObject>("UI/Windows/" + windowName);
        GameObject windowObject = Instantiate<GameObject>(windowPrefab);
        windowObject.name = windowName;
        // Parented with worldPositionStays false, so its prefab-local layout is kept inside the
        // windows layer.
        windowObject.transform.SetParent(windowsLayer, false);
        Window window = windowObject.GetComponent<Window>();
        window.type = type;
        windows.Add(type, window);

        return window;
    }

    private void _RemoveWindow(Window window)
    {
        windows.Remove(window.type);
    }

    private void _DestroyWindow(Window window)
    {
        GameObject.Destroy(window.gameObject);
    }

    private Window _ShowWindow(WindowType type, bool immediate = false)
    {
        // The background is started for every show, even when the window is already open.
        _ShowBackground(immediate);

        // Shows started here are never deferred.
        bool deferred = false;
        Window window = null;
        if (windows.ContainsKey(type))
        {
            window = windows[type];
        }
        else
        {
            window = _CreateWindow(type);
        }
        // A type that is already open moves to the top of the stack instead of being added twice,
        // and Show then returns early because it is already shown.
        openedWindows.Remove(window);
        openedWindows.Add(window);
        // Last sibling draws on top of the other windows in the layer.
        window.transform.SetAsLastSibling();
        window.Show(immediate, deferred);
        return window;
    }

    private Window _ShowWindowSolo(WindowType type, bool immediate = false)
    {
        Window window = _ShowWindow(type, immediate);
        // Every other window is hidden before the stack is cleared, so only this one stays.
        foreach (Window openedWindow in openedWindows)
        {
            if (openedWindow != window)
            {
                openedWindow.Hide(immediate);
            }
        }
        // The list is cleared after the loop because changing it inside the foreach would throw;
        // Hide itself leaves the list alone.
        openedWindows.Clear();
        openedWindows.Add(window);
        return window;
    }

    private void _HideWindow(Window window, bool immediate = false)
    {
        // The window starts its own hide; removal from the stack follows here.
        window.Hide(immediate);
        openedWindows.Remove(window);
        if (openedWindows.Count == 0)
        {
            _HideBackground(immediate);
        }
        else
        {
            // The next window becomes topmost; if it is not currently shown it animates in after
            // 0.4 s when this hide is animated, while a window still shown ignores the call.
            openedWindows[openedWindows.Count - 1].transform.SetAsLastSibling();
            openedWindows[openedWindows.Count - 1].Show(immediate, !immediate);
        }
    }

    private void _HideAllWindows(bool immediate = false)
    {
        // Hide changes only the window's own state and the type cache, not this list, so iterating
        // it here is allowed.
        foreach (Window window in openedWindows)
        {
            window.Hide(immediate);
        }
        openedWindows.Clear();
        _HideBackground(immediate);
    }

    //-----------------------------
    // Background
    //-----------------------------

    public static void ShowBackground(bool immediate = false)
    {
        instance._ShowBackground(immediate);
    }

    public static void HideBackground(bool immediate = false)
    {
        instance._HideBackground(immediate);
    }

    private void _ShowBackground(bool immediate = false)
    {
        // A show request marks the background visible at once, so a pending hide completion will
        // not deactivate it.
        backgroundCompletelyHidden = false;
        backgroundShown = true;
        if (backgroundTween != null)
        {
            // The running tween is killed so show and hide never animate the factor together; the
            // new tween starts from the current factor.
            HOTween.Kill(backgroundTween);
        }
        backgroundObject.SetActive(true);
        BackgroundTweenUpdate();

        if (immediate)
        {
            backgroundValue.factor = 1f;
            BackgroundTweenUpdate();
            ShowBackgroundComplete();
        }
        else
        {
            TweenParms parms = new TweenParms();
            parms.Prop("factor", 1f);
            parms.Ease(EaseType.EaseOutCubic);
            parms.UpdateType(UpdateType.TimeScaleIndependentUpdate);
            parms.OnUpdate(BackgroundTweenUpdate);
            parms.OnComplete(ShowBackgroundComplete);
            // A 0.4 s tween on unscaled time, calling BackgroundTweenUpdate on each step.
            backgroundTween = HOTween.To(backgroundValue, 0.4f, parms);
        }
    }

    private void _HideBackground(bool immediate = false)
    {
        backgroundShown = false;
        if (backgroundTween != null)
        {
            HOTween.Kill(backgroundTween);
        }

        if (immediate)
        {
            backgroundValue.factor = 0f;
            BackgroundTweenUpdate();
            HideBackgroundComplete();
        }
        else
        {
            TweenParms parms = new TweenParms();
            parms.Prop("factor", 0f);
            parms.Ease(EaseType.EaseInCubic);
            parms.UpdateType(UpdateType.TimeScaleIndependentUpdate);
            parms.OnUpdate(BackgroundTweenUpdate);
            parms.OnComplete(HideBackgroundComplete);
            backgroundTween = HOTween.To(backgroundValue, 0.4f, parms);
        }
    }

    private void BackgroundTweenUpdate()
    {
        Color backgroundColor = Settings.backColor;
        backgroundColor.a = backgroundValue.factor * backgroundAlpha;
        background.color = backgroundColor;
    }

    private void ShowBackgroundComplete()
    {
        backgroundTween = null;
    }

    private void HideBackgroundComplete()
    {
        // Completion is ignored if a show was requested after this hide began.
        if (backgroundShown)
        {
            return;
        }
        backgroundCompletelyHidden = true;

        backgroundTween = null;
        backgroundObject.SetActive(false);
    }

    //-----------------------------
    // Fade
    //-----------------------------

    public static void FadeIn()
    {
        instance._FadeIn();
    }

    public static void FadeOut()
    {
        instance._FadeOut();
    }

    /// <summary>
    /// Uncovers the screen: after a 0.1 s delay the overlay tweens to transparent, then is
    /// deactivated and OnFadeInComplete is raised.
    /// </summary>
    private void _FadeIn()
    {
        if (fadeTween != null)
        {
            HOTween.Kill(fadeTween);
        }

        TweenParms parms = new TweenParms();
        parms.Prop("factor", 0f);
        parms.Ease(EaseType.EaseInCubic);
        parms.Delay(0.1f);
        parms.UpdateType(UpdateType.TimeScaleIndependentUpdate);
        parms.OnUpdate(FadeTweenUpdate);
        parms.OnComplete(FadeInComplete);
        fadeTween = HOTween.To(fadeValue, 0.4f, parms);
    }

    /// <summary>
    /// Covers the screen: the overlay is activated at its current opacity and tweened to fully
    /// opaque in 0.4 s.
    /// </summary>
    private void _FadeOut()
    {
        if (fadeTween != null)
        {
            HOTween.Kill(fadeTween);
        }
        fadeObject.SetActive(true);
        FadeTweenUpdate();

        TweenParms parms = new TweenParms();
        parms.Prop("factor", 1f);
        parms.Ease(EaseType.EaseOutCubic);
        parms.UpdateType(UpdateType.TimeScaleIndependentUpdate);
        parms.OnUpdate(FadeTweenUpdate);
        parms.OnComplete(FadeOutComplete);
        fadeTween = HOTween.To(fadeValue, 0.4f, parms);
        // Cleared as soon as a cover starts, so completelyHidden turns false.
        fadeCompletelyHidden = false;
    }

    private void FadeTweenUpdate()
    {
        Color fadeColor = Settings.backColor;
        fadeColor.a = fadeValue.factor;
        fade.color = fadeColor;
    }

    private void FadeInComplete()
    {
        fadeTween = null;
        fadeObject.SetActive(false);
        if (OnFadeInComplete != null)
        {
            OnFadeInComplete();
        }
        // Set only after the event handlers have run.
        fadeCompletelyHidden = true;
    }

    private void FadeOutComplete()
    {
        fadeTween = null;
        // Windows are removed 0.1 s after the screen is fully covered.
        Invoke("DeferredFadeOutComplete", 0.1f);
    }

    private void DeferredFadeOutComplete()
    {
        // An immediate hide removes every window and the background without animation while the
        // overlay covers them, before handlers run.
        _HideAllWindows(true);
        if (OnFadeOutComplete != null)
        {
            OnFadeOutComplete();
        }
    }
}

public delegate void WindowsManagerEventHandler();
