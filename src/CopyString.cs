using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class CopyString:MonoBehaviour
{
	public Text textComponent;
	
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
		textComponent.color = Settings.GetColor("blue");
	}
	
	private void OnLanguageChange()
	{
		// value stays null until Init, so a language change before then leaves the text as it is.
		if (value != null)
			textComponent.text = value;
	}

	public void Init(JSONNode node)
	{
		value = new LocalizedString(node["value"]);
		// Also sets the text right away, since Init can run before Start.
		textComponent.text = value;
	}
	
	public void OnButtonClick()
	{
		SoundManager.PlaySoundFX(SoundFX.Tap);
		
		string url = "http://studio.example/";
		
		Application.OpenURL(url);
	}
}
