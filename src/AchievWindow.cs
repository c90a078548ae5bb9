/*
 * Shows the achievement that was just earned, with its icon, title, description and a set of share
 * buttons. OnAwake builds the share buttons once. Assigning the achievement property passes the
 * achievement's info to those buttons and fills in the texts and icon. Each time the window is
 * shown, its colors are taken again from the current Settings.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class AchievWindow : Window {

    [Space]
    public Image back;
    public Text titleLabel;
    [Space]
    public Image achievIcon;
    public Text achievTitle;
    public Text achievDescription;
    [Space]
    public GameObject social;

    private Achievement mAchievement;
    private GameObject socialButtons;

    /// <summary>
    /// The setter needs socialButtons, so it only works after OnAwake has run. It is also the only
    /// place that fills in the texts and icon.
    /// </summary>
    public Achievement achievement {

        get {

            return mAchievement;

        }

        set {

            mAchievement = value;
            socialButtons.GetComponent<SocialButtons>().achievement = mAchievement.info;

            OnLanguageChange();

        }

    }

    /// <summary>
    /// Loads the SocialButtons prefab and clones it. The clone is parented to social without
    /// keeping its world position, then pinned at the container's origin.
    /// </summary>
    protected override void OnAwake() {

        socialButtons = Instantiate(Resources.Load<GameObject>("UI/Components/SocialButtons"));
        socialButtons.name = "SocialButtons";
        socialButtons.transform.SetParent(social.transform, false);
        socialButtons.transform.localPosition = Vector3.zero;
        socialButtons.GetComponent<SocialButtons>().kind = SocialButtonsKind.Achiev;

    }

    protected override void ShowWindow(bool immediate = false) {

        base.ShowWindow(immediate);

        OnColorSchemeChange();

    }

    private void OnLanguageChange() {

        titleLabel.text = Strings.Get("AchievReceived");

        // The sprite is loaded from Resources by the achievement's image name. Its tint comes from
        // the achievement's color key.
        var icon = Resources.Load<Sprite>("UI/Achievs/" + achievement.info.image);

        achievIcon.sprite = icon;
        achievIcon.color = Settings.GetColor(achievement.info.color);
        achievTitle.text = achievement.info.title;
        achievDescription.text = achievement.info.description;

    }

    private void OnColorSchemeChange() {

        titleLabel.color = Settings.textColor;
        achievTitle.color = Settings.textColor;
        achievDescription.color = Settings.textColor;
        back.color = Settings.windowsBackColor;

    }

    public void OnCloseButtonClick() {

        SoundManager.PlaySoundFX(SoundFX.Tap);

        Close();

    }

}
