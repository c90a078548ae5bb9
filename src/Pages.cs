/*
 * Builds the page selection scene: one PagesItem per page of levels, made by cloning the item
 * already in the scene, with a selection highlight placed on the profile's current page. Choosing
 * an item stores its id as the current page, moves and recolours the highlight, and opens the map
 * scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Pages : MonoBehaviour
{
	public Camera pagesCamera;
	public GameObject uiCanvas;

	public ScrollRect scroll;
	public GameObject content;
	public GameObject selection;
	public GameObject item;

	private int pagesCount;
	private List<PagesItem> pages;

	void Start()
	{
		GameObject backButton = Instantiate(Resources.Load<GameObject>("UI/Components/BackButton"));
		backButton.name = "BackButton";
		backButton.transform.SetParent(uiCanvas.transform, false);
		backButton.GetComponent<BackButton>().sceneType = SceneType.Menu;

		GameObject settingsButton = Instantiate(Resources.Load<GameObject>("UI/Components/SettingsButton"));
		settingsButton.name = "SettingsButton";
		settingsButton.transform.SetParent(uiCanvas.transform, false);

		GameObject statisticLine = Instantiate(Resources.Load<GameObject>("UI/Components/StatisticLine"));
		statisticLine.name = "StatisticLine";
		statisticLine.transform.SetParent(uiCanvas.transform, false);

		// Ceiling division of the level count by page size, e.g. 25 levels at 10 per page gives 24
		// / 10 + 1 = 3 pages.
		pagesCount = (Info.levels.Count - 1) / Settings.levelsOnPage + 1;
		pages = new List<PagesItem>();

		// The scene's own item serves as page 1 and as the template for the clones.
		PagesItem pagesItem = item.GetComponent<PagesItem>();
		pagesItem.id = 1;
		pagesItem.OnSelect += OnItemSelect;
		pages.Add(pagesItem);

		for (int i = 1; i < pagesCount; i++)
		{
			GameObject newItem = Instantiate(item);
			newItem.name = "Item" + i;
			newItem.transform.SetParent(item.transform.parent, false);

			if (i == pagesCount - 1)
			{
				newItem.transform.SetSiblingIndex(1);
			}

			pagesItem = newItem.GetComponent<PagesItem>();
			pagesItem.id = i + 1;
			pagesItem.OnSelect += OnItemSelect;
			pages.Add(pagesItem);
		}

		OnColorSchemeChange();
		Settings.OnColorSchemeChange += OnColorSchemeChange;

		OnLanguageChange();
		Localizing.OnLanguageChange += OnLanguageChange;

		StartCoroutine(SetScrollPosition());
	}

    IEnumerator SetScrollPosition()
    {
			// Waiting two frames gives the layout time to position the cloned items before their
			// local positions are read.
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();

			selection.transform.localPosition = pages[ProfilesManager.currentProfile.currentPageId - 1].transform.localPosition;

			// Maps the current page to a scroll position from 1 for page 1 down to 0 for the last
			// page, e.g. page 2 of 3 gives 1 - 1/2 = 0.5.
			float pos = 1f - (float)(ProfilesManager.currentProfile.currentPageId - 1) / (pagesCount - 1);
			scroll.horizontalNormalizedPosition = pos;
    }

    void OnDestroy()
	{
		Settings.OnColorSchemeChange -= OnColorSchemeChange;
		Localizing.OnLanguageChange -= OnLanguageChange;
	}

	private void OnColorSchemeChange()
	{
		pagesCamera.backgroundColor = Settings.backColor;

		UpdateSelectionColor();
	}

	private void OnLanguageChange()
	{
	}

	private void UpdateSelectionColor()
	{
		PageInfo info = Info.GetPageById(ProfilesManager.currentProfile.currentPageId);
		Color color = Settings.GetColor(info.color);
		// The highlight uses the current page's colour at half opacity.
		color.a = 0.5f;
		selection.GetComponent<Image>().color = color;
	}

	private void OnItemSelect(PagesItem item)
	{
		ProfilesManager.currentProfile.currentPageId = item.id;

		selection.transform.localPosition = item.transform.localPosition;

		UpdateSelectionColor();

		App.ShowScene(SceneType.Map);
	}
}
