/*
 * Builds the about page. It first adds the shared back, settings and statistic components to the
 * canvas, then reads the page-about JSON resource and turns each entry of its strings array into a
 * text row. Role and name entries are cloned from template rows, while a copy entry fills the
 * single existing copy row, which is then moved to the end. Colors follow the settings event, and
 * a delayed call checks the laid-out heights to decide whether the page scrolls at all.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class About:MonoBehaviour
{
	public Camera aboutCamera;
	public GameObject uiCanvas;
	public ScrollRect scroll;
	public GameObject content;

	public Image logo;
	/// <summary>
	/// Template row for role entries; its parent also receives every cloned name row, so roles and
	/// names share one list.
	/// </summary>
	public GameObject roleString;
	/// <summary>
	/// Template for name entries, cloned under the role template's parent so roles and names keep
	/// their JSON order.
	/// </summary>
	public GameObject nameString;
	/// <summary>
	/// Single row that is filled in place, not cloned.
	/// </summary>
	public GameObject copyString;
	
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
		
		TextAsset textAsset = Resources.Load<TextAsset>("page-about");
		var root = JSON.Parse(textAsset.ToString());
		
		// Entries are handled in array order, so clones are appended in JSON order; an entry whose
		// type matches no case is skipped.
		for (int i = 0; i < root["strings"].Count; i++)
		{
			string type = root["strings"][i]["type"];
			
			switch (type)
			{
				case "role":
				{
					GameObject role = Instantiate(roleString);
					// The suffix is the entry's array index, not a count of roles, so numbers
					// alternate between kinds, e.g. RoleString0, NameString1, RoleString2.
					role.name = "RoleString" + i;
					role.transform.SetParent(roleString.transform.parent, false);
					
					AboutString aboutString = role.GetComponent<AboutString>();
					// Init runs before the clone's Start, so AboutString knows its type when Start
					// first applies colors.
					aboutString.Init(root["strings"][i]);
				}
				break;
				
				case "name":
				{
					GameObject name = Instantiate(nameString);
					name.name = "NameString" + i;
					name.transform.SetParent(roleString.transform.parent, false);
					
					AboutString aboutString = name.GetComponent<AboutString>();
					aboutString.Init(root["strings"][i]);
				}
				break;
				
				case "copy":
				{
					// Every copy entry re-initializes the same object, so with several entries the
					// last one wins.
					CopyString copy = copyString.GetComponent<CopyString>();
					copy.Init(root["strings"][i]);
				}
				break;
			}
		}
		
		// Templates are hidden only after all cloning, so clones made from the active templates
		// stay visible.
		roleString.SetActive(false);
		nameString.SetActive(false);
		
		// Last in sibling order puts the copy row after all cloned rows.
		copyString.transform.SetAsLastSibling();
		
		OnColorSchemeChange();
		Settings.OnColorSchemeChange += OnColorSchemeChange;
		
		OnLanguageChange();
		Localizing.OnLanguageChange += OnLanguageChange;
		
		// Deferred so the content has its laid-out height before the heights are compared.
		Invoke("ArrangeSlider", 0.1f);
	}
	
	private void OnDestroy()
	{
		Settings.OnColorSchemeChange -= OnColorSchemeChange;
		Localizing.OnLanguageChange -= OnLanguageChange;
	}
	
	private void ArrangeSlider()
	{
		float scrollHeight = RectTransformUtils.GetHeight(scroll.gameObject.transform as RectTransform);
		float contentHeight = RectTransformUtils.GetHeight(content.transform as RectTransform);

		// Scrolling is enabled only when content is taller than the viewport; e.g. content 900 in
		// a 1200 viewport leaves it disabled.
		scroll.enabled = contentHeight > scrollHeight;
		// The slider is hidden in both cases.
		slider.gameObject.SetActive(false);
	}
	
	private void OnColorSchemeChange()
	{
		aboutCamera.backgroundColor = Settings.backColor;
		
		logo.color = Settings.GetColor("magenta");

		sliderPoint.GetComponent<Image>().color = Settings.buttonColor;
		Color sliderColor = Settings.disabledColor;
		// The slider line uses the disabled color at half opacity.
		sliderColor.a = 0.5f;
		sliderLine.GetComponent<Image>().color = sliderColor;
	}
	
	private void OnLanguageChange()
	{
		
	}

	public void OnScrollValueChanged()
	{
		// Mirrors the scroll view's 0..1 vertical position, where 1 is the top, onto the slider.
		slider.normalizedValue = scroll.verticalNormalizedPosition;
	}
}
