/*
 * Shows one page tile in the page list: it decides whether the page is unlocked, then sets the
 * icon, colour and text for that state, and raises OnSelect when clicked. The unlock state is
 * computed once in Start and later read by the colour and language handlers, which run immediately
 * and again on every scheme or language change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PagesItem : MonoBehaviour
{
	public Text page;
	public Text title;
	public GameObject lockIcon;
	public GameObject icon;
	public Text collectedCount;
	public GameObject collectedStarIcon;
	public Text required;
	public Text requiredCount;
	public GameObject requiredStarIcon;
	public Text completeText;

	[HideInInspector]
	public int id;

	private bool isUnlocked;

	public event Action<PagesItem> OnSelect;

	void Start()
	{
		PageInfo info = Info.GetPageById(id);

		if (App.instance.isDebug)
		{
			isUnlocked = true;
		}
		else
		{
			// Normally a page unlocks once the profile's total stars reach the page's requirement.
			isUnlocked = ProfilesManager.currentProfile.starsCount >= info.starsRequired;
			// Page 1 has an extra rule: if none of its levels is complete yet, it is unlocked only
			// when every level of page 11 is complete, whatever the star count. An empty page 11
			// counts as complete because the flag starts true.
			if (id == 1)
			{
				List<LevelInfo> levels = Info.GetLevelsByPageId(id);
				bool completed = false;
				for (int i = 0; i < levels.Count; i++)
				{
					if (ProfilesManager.currentProfile.IsLevelComplete(levels[i].id))
					{
						completed = true;
						break;
					}
				}

				if (!completed)
				{
					levels = Info.GetLevelsByPageId(11);

					bool trainingPageCompleted = true;
					for (int i = 0; i < levels.Count; i++)
					{
						if (!ProfilesManager.currentProfile.IsLevelComplete(levels[i].id))
						{
							trainingPageCompleted = false;
							break;
						}
					}
					isUnlocked = trainingPageCompleted;
				}
			}

			if(!isUnlocked)
			{
				requiredCount.gameObject.SetActive(false);
				requiredStarIcon.gameObject.SetActive(false);
				LayoutElement layoutElement = required.GetComponent<LayoutElement>();
				// With the count and star hidden, the requirement label is widened to fill the
				// row.
				layoutElement.preferredWidth = 500;
			}
		}
		icon.SetActive(isUnlocked);
		lockIcon.SetActive(!isUnlocked);

		if (isUnlocked)
		{
			Sprite sprite = Resources.Load<Sprite>("UI/Pages/page_" + id);
			icon.GetComponent<Image>().sprite = sprite;
		}

		OnColorSchemeChange();
		Settings.OnColorSchemeChange += OnColorSchemeChange;

		OnLanguageChange();
		Localizing.OnLanguageChange += OnLanguageChange;
	}

	void OnDestroy()
	{
		Settings.OnColorSchemeChange -= OnColorSchemeChange;
		Localizing.OnLanguageChange -= OnLanguageChange;
	}

	private void OnColorSchemeChange()
	{
		PageInfo info = Info.GetPageById(id);

		Image image = GetComponent<Image>();
		if (isUnlocked)
		{
			image.color = Settings.GetColor(info.color);
		}
		else
		{
			image.color = Settings.disabledColor;
		}
	}

	private void OnLanguageChange()
	{
		PageInfo info = Info.GetPageById(id);

		page.text = String.Format(Strings.Get("PageTitle" + (info.isTraining ? "_Training" : String.Empty)), id);
		title.text = info.title;

		int count = Info.GetLevelsByPageId(id).Count;
		if (isUnlocked)
		{
			lockIcon.SetActive(false);

			// The page counts as fully collected when its star count equals the number of levels
			// on the page.
			bool allCollected = ProfilesManager.currentProfile.GetPageStarsCount(id) == count;
			if (allCollected)
			{
				collectedCount.text = String.Empty;
				collectedStarIcon.SetActive(false);
				completeText.text = Strings.Get("PageComplete" + (info.isTraining ? "_Training" : String.Empty));
			}
			else
			{
				collectedCount.text = String.Format(Strings.Get("StarsCollectedCount" + (info.isTraining ? "_Training" : String.Empty)), ProfilesManager.currentProfile.GetPageStarsCount(id), count);
				collectedStarIcon.SetActive(true);
				completeText.text = String.Empty;
			}
			this.required.text = String.Empty;
			requiredCount.text = String.Empty;
			requiredStarIcon.SetActive(false);
		}
		else
		{
			collectedCount.text = String.Empty;
			collectedStarIcon.SetActive(false);
			completeText.text = String.Empty;

			if (id == 1)
			{
				this.required.text = Strings.Get("StarsRequired_Training");
			}
			else
			{
				this.required.text = Strings.Get("StarsRequired");
			}
			this.requiredCount.text = String.Format(Strings.Get("StarsRequiredCount"), info.starsRequired);

			// Locked tiles are made non-interactive so their button no longer responds.
			GetComponent<Button>().interactable = false;
		}
	}

	public void OnButtonClick()
	{
		SoundManager.PlaySoundFX(SoundFX.Tap, 0);

		if (OnSelect != null) OnSelect(this);
	}


	public void OnHelpButtonClick()
	{
		SoundManager.PlaySoundFX(SoundFX.Tap, 0);

		// The help window needs the page id after it is shown, so it is assigned on the returned
		// window.
		PageHelpWindow window = (PageHelpWindow)WindowsManager.ShowWindow(WindowType.PageHelpWindow);
		window.pageId = id;
	}
}
