/*
 * Shows the current profile's star count and score next to their icons. Start fills in both values
 * and colors, then subscribes to the profile's change events and to colour scheme changes.
 * OnDestroy removes all three subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatisticLine : MonoBehaviour
{
    public Text stars;
    public Image starIcon;

    public Text score;
    public Image scoreIcon;

    private void Start()
    {
        OnStarsCountChange();
        OnScoreChange();
        ProfilesManager.currentProfile.OnStarsCountChange += OnStarsCountChange;
        ProfilesManager.currentProfile.OnScoreChange += OnScoreChange;

        OnColorSchemeChange();
        Settings.OnColorSchemeChange += OnColorSchemeChange;
    }

    private void OnDestroy()
    {
        ProfilesManager.currentProfile.OnStarsCountChange -= OnStarsCountChange;
        ProfilesManager.currentProfile.OnScoreChange -= OnScoreChange;
        Settings.OnColorSchemeChange -= OnColorSchemeChange;
    }

    /// <summary>
    /// The profile argument is ignored; the value is always read from
    /// ProfilesManager.currentProfile. The null default lets Start call this without an argument.
    /// </summary>
    private void OnStarsCountChange(Profile profile = null)
    {
        stars.text = "" + ProfilesManager.currentProfile.starsCount;
    }

    private void OnScoreChange(Profile profile = null)
    {
        // N0 adds group separators and no decimals using the current culture, so 12345 becomes
        // "12,345" under en-US.
        score.text = string.Format("{0:N0}", ProfilesManager.currentProfile.score);
    }

    private void OnColorSchemeChange()
    {
        stars.color = Settings.textColor;
        starIcon.color = Settings.starColor;

        score.color = Settings.textColor;
        scoreIcon.color = Settings.scoreColor;
    }
}
