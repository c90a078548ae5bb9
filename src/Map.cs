/*
 * Builds the level map for the current page. Start adds back, settings and statistics components,
 * places one MapItem per level in a grid using the scene's own item as the template, and wires
 * each item's selection. Colours and titles are set once and then refreshed on scheme and language
 * changes until OnDestroy unhooks them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Map : MonoBehaviour
{
	public Camera mapCamera;
	public GameObject uiCanvas;

	public Text pageTitle;
	public Text title;
	public GameObject item;

	// Distance between neighbouring items, in canvas units, across and down.
	private const float ITEM_STEP = 140f;

	/// <summary>
	/// Every placed item, including the scene's own, kept so OnColorSchemeChange can recolour them.
	/// </summary>
	private List<MapItem> items = new List<MapItem>();

	void Start()
	{
		GameObject backButton = Instantiate(Resources.Load<GameObject>("UI/Components/BackButton"));
		backButton.name = "BackButton";
		backButton.transform.SetParent(uiCanvas.transform, false);
		backButton.GetComponent<BackButton>().sceneType = SceneType.Pages;

		GameObject settingsButton = Instantiate(Resources.Load<GameObject>("UI/Components/SettingsButton"));
		settingsButton.name = "SettingsButton";
		settingsButton.transform.SetParent(uiCanvas.transform, false);

		GameObject statisticLine = Instantiate(Resources.Load<GameObject>("UI/Components/StatisticLine"));
		statisticLine.name = "StatisticLine";
		statisticLine.transform.SetParent(uiCanvas.transform, false);

		// The scene's own item is the first level and the template for the rest, laid out
		// levelColumns to a row from its position.
		List<LevelInfo> levels = Info.GetLevelsByPageId(ProfilesManager.currentProfile.currentPageId);
		Vector3 origin = item.transform.localPosition;
		for (int i = 0; i < levels.Count; i++)
		{
			GameObject levelItem = item;
			// Item 0 reuses the scene's item; with no levels on the page that item keeps its scene
			// state and no id.
			if (i > 0)
			{
				levelItem = Instantiate(item);
				levelItem.name = "Item" + i;
				levelItem.transform.SetParent(item.transform.parent, false);
			}
			// Column is i % levelColumns and row is i / levelColumns. With 4 columns, i = 5 lands
			// at column 1, row 1, which is origin + (140, -140).
			levelItem.transform.localPosition = origin + new Vector3(i % Settings.levelColumns * ITEM_STEP, -(i / Settings.levelColumns) * ITEM_STEP, 0f);

			MapItem mapItem = levelItem.GetComponent<MapItem>();
			mapItem.id = levels[i].id;
			mapItem.OnSelect += OnItemSelect;
			items.Add(mapItem);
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
		mapCamera.backgroundColor = Settings.backColor;
		pageTitle.color = Settings.textColor;
		title.color = Settings.textColor;

		// The colours MapItem.Start gives its items.
		foreach (MapItem mapItem in items)
		{
			Color color = Settings.GetColor(Info.GetLevelById(mapItem.id).color);
			mapItem.GetComponent<Image>().color = color;
			mapItem.completeTitle.color = color;
		}
	}

	private void OnLanguageChange()
	{
		PageInfo info = ProfilesManager.currentProfile.currentPageInfo;

		// Training pages use the "PageTitle_Training" string; both kinds are formatted with the
		// page id.
		pageTitle.text = string.Format(Strings.Get("PageTitle" + (info.isTraining ? "_Training" : string.Empty)), info.id);
		title.text = info.title;
	}

	/// <summary>
	/// The chosen level becomes current before LevelWindow reads it for its preview.
	/// </summary>
	private void OnItemSelect(MapItem item)
	{
		ProfilesManager.currentProfile.currentLevelId = item.id;

		WindowsManager.ShowWindow(WindowType.LevelWindow, false);
	}
}
