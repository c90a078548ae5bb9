/*
 * Shows one role or name line of the about page: Init stores the entry's type and localized value
 * and writes the text, and later language and color events rewrite it. Role lines use the text
 * color at 75% opacity; every other type uses it fully opaque.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class AboutString:MonoBehaviour
{
	public Text textComponent;
	
	private string type;
	private LocalizedString value;
	
	private void Start()
	{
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
		Color color = Settings.textColor;
		if (type == "role")
			color.a = 0.75f;
		
		textComponent.color = color;
	}
	
	private void OnLanguageChange()
	{
		// value is null until Init, so a language change before then leaves the text as it is.
		if (value != null)
			textComponent.text = value;
	}

	public void Init(JSONNode node)
	{
		type = node["type"];
		value = new LocalizedString(node["value"]);
		
		textComponent.text = value;
	}
}
