/*
 * Shows one help page: its title, its description and an animated example built from a prefab.
 * Setting pageId rebuilds everything for that page. A show builds it only if nothing has been
 * built yet, and the animation is destroyed when the window finishes hiding.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageHelpWindow : Window {

    [Space]
    public Image back;
    public Text page;
    public Text title;
    public Text description;
    [Space]
    public GameObject camera3D;
    public Transform animationContainer;

    private PageInfo info;
    private GameObject animationObject;

    /// <summary>
    /// Page 1 is used if pageId is never set.
    /// </summary>
    private int mPageId = 1;

    public int pageId {
        get {

            return mPageId;

        }

        set {

            mPageId = value;

            UpdateComponents();

        }

    }

    /// <summary>
    /// If pageId was set before showing, the page is already built, so a second build is skipped.
    /// </summary>
    protected override void ShowWindow(bool immediate = false) {

        base.ShowWindow(immediate);

        if (animationObject == null) {

            UpdateComponents();

        }

    }

    /// <summary>
    /// The animation is dropped after hiding, so the next show builds it again with the current
    /// color scheme.
    /// </summary>
    protected override void HideWindowComplete() {

        if (animationObject != null) {

            Destroy(animationObject);

        }

        base.HideWindowComplete();

    }

    private void UpdateComponents() {

        info = Info.GetPageById(mPageId);

        // In the Demo scene, the demo title replaces the page number.
        if (App.currentScene == SceneType.Demo) {

            page.text = Strings.Get("DemoTitle");

        } else {

            page.text = string.Format(Strings.Get("PageTitle" + (info.isTraining ? "_Training" : string.Empty)), info.id);

        }

        title.text = info.title;
        description.text = info.description;

        page.color = Settings.textColor;
        title.color = Settings.textColor;
        description.color = Settings.textColor;

        if (animationObject != null) {

            Destroy(animationObject);

        }

        // Each animation prefab name ends with the name of the color scheme. For example, the
        // scheme needs a "UI/Help/<animation><scheme>" resource.
        string file = info.animation + Settings.colorScheme.ToString();

        animationObject = Instantiate(Resources.Load<GameObject>("UI/Help/" + file));
        animationObject.name = "HelpAnimation";
        animationObject.transform.SetParent(animationContainer, false);
        // The animation is scaled up 100 times inside the container.
        animationObject.transform.localScale = Vector3.one * 100;

        back.color = Settings.windowsBackColor;

    }

    public void OnCloseButtonClick() {

        SoundManager.PlaySoundFX(SoundFX.Tap);

        Close();

    }

}
