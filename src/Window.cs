/*
 * Base for animated UI windows: each transform in parts slides between an off-screen offset and
 * its layout position. Awake records, for every part, its layout, start and hide positions and
 * moves it off-screen. Show and Hide guard the shown flag and drive ShowWindow and HideWindow,
 * which either snap the parts or start staggered HOTween tweens. Events report the start and end
 * of showing and hiding, cancel, and button clicks. Hiding also drops the window from
 * WindowsManager's type cache and finally destroys it, so the next request for that type builds a
 * new instance.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class Window : MonoBehaviour
{
    /// <summary>
    /// Normal runs parts from index 0 upward, the other value from the last index down; each part
    /// starts 0.02 s after the previous one in that order.
    /// </summary>
    public WindowPartsOrder showOrder;
    public WindowPartsOrder hideOrder;
    /// <summary>
    /// Directions the parts enter from and leave to; the offsets are computed once in Awake.
    /// </summary>
    public WindowPartsDirection showFrom = WindowPartsDirection.Top;
    public WindowPartsDirection hideTo = WindowPartsDirection.Top;
    public Transform[] parts;

    [HideInInspector]
    public WindowType type;
    /// <summary>
    /// Logical visibility: set as soon as Show or Hide is called, before any animation finishes.
    /// </summary>
    private bool mShown = false;
    /// <summary>
    /// Immediate flag kept for DeferredShowWindow, since Invoke cannot pass arguments.
    /// </summary>
    protected bool showWindowImmediate = false;
    /// <summary>
    /// True only once the entrance has finished, and cleared at the start of a hide; background
    /// clicks are ignored while it is false.
    /// </summary>
    protected bool showComplete = false;

    /// <summary>
    /// Per-part positions indexed like parts: layout plus show offset, layout plus hide offset, and
    /// the layout itself.
    /// </summary>
    protected Vector3[] startPositions;
    protected Vector3[] hidePositions;
    protected Vector3[] endPositions;

    /// <summary>
    /// Last tween started for each part, by index.
    /// </summary>
    private Tweener[] tweens;

    //-----------------------------
    // Events
    //-----------------------------

    public event WindowEventHandler OnCancel;
    public event WindowEventHandler OnShowStart;
    public event WindowEventHandler OnShowComplete;
    public event WindowEventHandler OnHideStart;
    public event WindowEventHandler OnHideComplete;
    public event WindowButtonEventHandler OnButtonClick;

    //-----------------------------
    // Methods
    //-----------------------------

    public bool shown
    {
        get { return mShown; }
        protected set { mShown = value; }
    }

    protected virtual void Awake()
    {
        // Offsets use a 1920-unit-tall space widened by the screen aspect: a 1080x1920 screen
        // gives width 1080, a 2560x1440 screen about 3413, so horizontal offsets scale with the
        // aspect ratio.
        float screenRatio = (float) Screen.width / (float) Screen.height;
        float screenHeight = 1920f;
        float screenWidth = screenHeight * screenRatio;

        Vector3 showOffset = Vector3.zero;
        // A direction outside these four cases leaves a zero offset, so the parts would not move.
        switch (showFrom)
        {
            case WindowPartsDirection.Left:
                showOffset = new Vector3(-screenWidth, 0f, 0f);
                break;
            case WindowPartsDirection.Right:
                showOffset = new Vector3(screenWidth, 0f, 0f);
                break;
            case WindowPartsDirection.Bottom:
                showOffset = new Vector3(0f, -screenHeight, 0f);
                break;
            case WindowPartsDirection.Top:
                showOffset = new Vector3(0f, screenHeight, 0f);
                break;
        }

        Vector3 hideOffset = Vector3.zero;
        switch (hideTo)
        {
            case WindowPartsDirection.Left:
                hideOffset = new Vector3(-screenWidth, 0f, 0f);
                break;
            case WindowPartsDirection.Right:
                hideOffset = new Vector3(screenWidth, 0f, 0f);
                break;
            case WindowPartsDirection.Bottom:
                hideOffset = new Vector3(0f, -screenHeight, 0f);
                break;
            case WindowPartsDirection.Top:
                hideOffset = new Vector3(0f, screenHeight, 0f);
                break;
        }

        tweens = new Tweener[parts.Length];
        startPositions = new Vector3[parts.Length];
        hidePositions = new Vector3[parts.Length];
        endPositions = new Vector3[parts.Length];
        // Parts are placed at their start positions right away, so the window starts off-screen
        // until shown.
        for (int i = 0; i < parts.Length; i++)
        {
            startPositions[i] = parts[i].localPosition + showOffset;
            hidePositions[i] = parts[i].localPosition + hideOffset;
            endPositions[i] = parts[i].localPosition;
            parts[i].localPosition = startPositions[i];
        }

        // Subclass hook runs after the position arrays exist.
        OnAwake();
    }

    protected virtual void Start()
    {
        OnStart();
    }

    protected virtual void OnAwake()
    {
    }

    protected virtual void OnStart()
    {
    }

    public virtual void OnBackgroundClick()
    {
        // Ignored until the entrance tween finishes, so an early click or Escape cannot cancel a
        // window still sliding in; cancel is dispatched before Close.
        if (showComplete)
        {
            DispatchOnCancel();
            Close();
        }
    }

    //-----------------------------
    // Events
    //-----------------------------

    protected void DispatchOnCancel()
    {
        if (OnCancel != null)
        {
            OnCancel(this);
        }
    }

    protected void DispatchOnShowStart()
    {
        if (OnShowStart != null)
        {
            OnShowStart(this);
        }
    }

    protected void DispatchOnShowComplete()
    {
        if (OnShowComplete != null)
        {
            OnShowComplete(this);
        }
    }

    protected void DispatchOnHideStart()
    {
        if (OnHideStart != null)
        {
            OnHideStart(this);
        }
    }

    protected void DispatchOnHideComplete()
    {
        if (OnHideComplete != null)
        {
            OnHideComplete(this);
        }
    }

    protected void DispatchOnButtonClick(WindowButtonType buttonType)
    {
        // Clicks on a window already marked hidden are not reported.
        if (shown && OnButtonClick != null)
        {
            OnButtonClick(this, buttonType);
        }
    }

    //-----------------------------
    // Show/Hide
    //-----------------------------

    public virtual void Close()
    {
        // Goes through WindowsManager, so the window also leaves the opened stack and the next one
        // is brought forward; Hide alone does not touch that stack.
        WindowsManager.HideWindow(this);
    }

    public void Show(bool immediate = false, bool deferred = false)
    {
        // Repeated Show calls return early, so re-raising an already open window does not restart
        // its animation.
        if (shown)
        {
            return;
        }

        shown = true;

        if (deferred)
        {
            showWindowImmediate = immediate;
            // A deferred show waits 0.4 s, but the window counts as shown from this call.
            Invoke("DeferredShowWindow", 0.4f);
        }
        else
        {
            ShowWindow(immediate);
        }
    }

    public void Hide(bool immediate = false)
    {
        if (!shown)
        {
            return;
        }

        shown = false;

        // Cancels a pending deferred show, so a window hidden within those 0.4 s does not
        // reappear.
        CancelInvoke("DeferredShowWindow");
        HideWindow(immediate);
    }

    private void DeferredShowWindow()
    {
        ShowWindow(showWindowImmediate);
    }

    protected virtual void ShowWindow(bool immediate = false)
    {
        DispatchOnShowStart();
        // OnShowStart handlers run before the object is activated.
        gameObject.SetActive(true);

        if (immediate)
        {
            // The immediate path snaps every part into place and reports completion at once.
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                parts[i].localPosition = endPositions[i];
            }
            showComplete = true;
            DispatchOnShowComplete();
        }
        else
        {
            // Each part moves for 0.3 s and starts 0.02 s after the previous: with five parts the
            // last starts at 0.08 s and ends at 0.38 s.
            float spacing = 0.02f;
            float delay = 0f;
            float duration = 0.3f;
            if (showOrder == WindowPartsOrder.Normal)
            {
                for (int i = 0; i < parts.Length; i++)
                {
                    ShowPart(i, duration, delay);
                    delay += spacing;
                }
            }
            else
            {
                for (int i = parts.Length - 1; i >= 0; i--)
                {
                    ShowPart(i, duration, delay);
                    delay += spacing;
                }
            }
        }
    }

    private void ShowPart(int i, float duration, float delay)
    {
        // Reset to the start position, so every show slides in from the same offset.
        parts[i].localPosition = startPositions[i];
        TweenParms parms = new TweenParms();
        parms.Prop("localPosition", endPositions[i]);
        parms.Ease(EaseType.EaseOutCubic);
        parms.Delay(delay);
        // Unscaled update, so the animation plays even when the game's time scale is zero.
        parms.UpdateType(UpdateType.TimeScaleIndependentUpdate);
        // ShowWindowComplete is attached to part 0's tween, whichever order the parts run in.
        if (i == 0)
        {
            parms.OnComplete(ShowWindowComplete);
        }
        tweens[i] = HOTween.To(parts[i], duration, parms);
    }

    protected virtual void ShowWindowComplete()
    {
        showComplete = true;
        DispatchOnShowComplete();
    }

    protected virtual void HideWindow(bool immediate = false)
    {
        // Cleared first, so background clicks stop as soon as hiding begins.
        showComplete = false;
        DispatchOnHideStart();
        // Removed from the type cache now, so showing this type during the hide tween creates a
        // new instance instead of reusing this one.
        WindowsManager.RemoveWindow(this);

        if (immediate)
        {
            // With an immediate hide the parts are not moved; completion and destruction follow at
            // once.
            HideWindowComplete();
        }
        else
        {
            float spacing = 0.02f;
            float delay = 0f;
            float duration = 0.3f;
            if (hideOrder == WindowPartsOrder.Normal)
            {
                for (int i = 0; i < parts.Length; i++)
                {
                    HidePart(i, duration, delay);
                    delay += spacing;
                }
            }
            else
            {
                for (int i = parts.Length - 1; i >= 0; i--)
                {
                    HidePart(i, duration, delay);
                    delay += spacing;
                }
            }
        }
    }

    private void HidePart(int i, float duration, float delay)
    {
        TweenParms parms = new TweenParms();
        parms.Prop("localPosition", hidePositions[i]);
        parms.Ease(EaseType.EaseInCubic);
        parms.Delay(delay);
        parms.UpdateType(UpdateType.TimeScaleIndependentUpdate);
        // Completion, and therefore destruction, is tied to the part that starts last: the last
        // one in Normal order, the first in Reverse order.
        if (i == (hideOrder == WindowPartsOrder.Normal ? parts.Length - 1 : 0))
        {
            parms.OnComplete(HideWindowComplete);
        }
        tweens[i] = HOTween.To(parts[i], duration, parms);
    }

    protected virtual void HideWindowComplete()
    {
        // Hide-complete handlers run before Destroy, so they can still use the window, as
        // WinWindow does to open its message.
        DispatchOnHideComplete();
        WindowsManager.DestroyWindow(this);
    }
}

public delegate void WindowEventHandler(Window window);
/// <summary>
/// Button events carry which button was pressed, defaulting to Ok.
/// </summary>
public delegate void WindowButtonEventHandler(Window window, WindowButtonType buttonType = WindowButtonType.Ok);
