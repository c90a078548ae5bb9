/*
 * Builds the achievements list. After adding the shared back, settings and statistic components,
 * it sizes the scroll content for the current profile's achievements and lays out one item per
 * achievement from a single template, 340 units apart. Each item raises its select event on a tap,
 * which opens the achievement window for that item. After a short delay the list is scrolled to
 * the top, and scroll movement is mirrored onto a slider.
 */
using UnityEngine;
using UnityEngine.UI;

public class Achievs:MonoBehaviour
{
	public Camera uiCamera;
	public GameObject uiCanvas;
	public ScrollRect scroll;
	public GameObject content;
	public GameObject item;

	public Slider slider;
	public GameObject sliderPoint;
	public GameObject sliderLine;
	
	private void Start()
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

		// Each row takes 340 units and the trailing 40 is dropped; e.g. 5 achievements give
		// 340*5-40 = 1660.
		float height = 340f * ProfilesManager.currentProfile.achievements.Count - 40f;
		RectTransformUtils.SetHeight(content.transform as RectTransform, height);
		
		// The template itself becomes the item at index 0, so the list relies on at least one
		// achievement.
		item.transform.localPosition = new Vector3(0f, 0f, 0f);
		
		AchievsItem achievsItem = item.GetComponent<AchievsItem>();
		achievsItem.idx = 0;
		achievsItem.OnSelect += OnItemSelect;
		
		// Starts at 1 because index 0 is the template; item i sits at y = -i*340, e.g. index 2 at
		// -680.
		for (int i = 1; i < ProfilesManager.currentProfile.achievements.Count; i++)
		{
			GameObject achievItem = Instantiate(item);
			achievItem.name = "Item" + i;
			achievItem.transform.SetParent(item.transform.parent, false);
			achievItem.transform.localPosition = new Vector3(0f, -i * 340f, 0f);
			
			achievsItem = achievItem.GetComponent<AchievsItem>();
			// idx is set before the clone's Start, which is where AchievsItem looks up its
			// achievement.
			achievsItem.idx = i;
			achievsItem.OnSelect += OnItemSelect;
		}
		
		OnColorSchemeChange();
		Settings.OnColorSchemeChange += OnColorSchemeChange;
		
		OnLanguageChange();
		Localizing.OnLanguageChange += OnLanguageChange;

		// Deferred so the new content height is laid out first; a value of 1 puts the view at the
		// top.
		Invoke("DeferredSetScrollPosition", 0.01f);
	}

	private void DeferredSetScrollPosition()
	{
		scroll.verticalNormalizedPosition = 1f;
	}
	
	private void OnDestroy()
	{
		Settings.OnColorSchemeChange -= OnColorSchemeChange;
		Localizing.OnLanguageChange -= OnLanguageChange;
	}
	
	private void OnColorSchemeChange()
	{
		uiCamera.backgroundColor = Settings.backColor;
		
		sliderPoint.GetComponent<Image>().color = Settings.buttonColor;
		Color sliderColor = Settings.disabledColor;
		sliderColor.a = 0.5f;
		sliderLine.GetComponent<Image>().color = sliderColor;
	}
	
	private void OnLanguageChange()
	{
		
	}
	
	public void OnScrollValueChanged()
	{
		slider.normalizedValue = scroll.verticalNormalizedPosition;
	}
	
	private void OnItemSelect(AchievsItem item)
	{
		// Passes the achievement that the item loaded in its own Start.
		AchievWindow achievWindow = (AchievWindow)WindowsManager.ShowWindow(WindowType.AchievWindow, false);
		achievWindow.achievement = item.achievement;
	}
}
