/*
 * Shows the achievement at index idx of the current profile, an index the list sets before Start.
 * Completed achievements show their image, take their own color and can be tapped. Locked ones
 * show a lock, use the disabled color and get a non-interactive button. A tap plays a sound and
 * raises OnSelect with this item.
 */
using UnityEngine;
using UnityEngine.UI;

public delegate void AchievsItemEventHandler(AchievsItem item);

public class AchievsItem:MonoBehaviour
{
	public GameObject icon;
	public GameObject lockIcon;
	public Text title;
	public Text description;
	public Text count;

	[HideInInspector]
	public int idx;
	[HideInInspector]
	public Achievement achievement;
	
	public event AchievsItemEventHandler OnSelect;

	private void Start()
	{
		// Indexes the profile list directly, so idx must be in range before Start runs.
		achievement = ProfilesManager.currentProfile.achievements[idx];
		
		icon.SetActive(achievement.isComplete);
		lockIcon.SetActive(!achievement.isComplete);
		
		if (achievement.isComplete)
		{
			Sprite sprite = Resources.Load<Sprite>("UI/Achievs/" + achievement.info.image);
			icon.GetComponent<Image>().sprite = sprite;
		}
		
		GetComponent<Button>().interactable = achievement.isComplete;
		
		OnColorSchemeChange();
		Settings.OnColorSchemeChange += OnColorSchemeChange;
		
		OnLanguageChange();
		Localizing.OnLanguageChange += OnLanguageChange;
	}

	private void OnDestroy()
	{
		Settings.OnColorSchemeChange -= OnColorSchemeChange;
		Localizing.OnLanguageChange -= OnLanguageChange;
	}
	
	private void OnColorSchemeChange()
	{
		Image image = GetComponent<Image>();
		if (achievement.isComplete)
			image.color = Settings.GetColor(achievement.info.color);
		else
			image.color = Settings.disabledColor;
	}
	
	private void OnLanguageChange()
	{
		title.text = achievement.info.title;
		description.text = achievement.info.description;
		
		// The progress text is rebuilt together with the title and description on each language
		// change.
		count.text = achievement.progressString;
	}

	public void OnButtonClick()
	{
		SoundManager.PlaySoundFX(SoundFX.Tap);
		
		if (OnSelect != null)
			OnSelect(this);
	}
}
