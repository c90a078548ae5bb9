/*
 * Provides back navigation shared by several pages. A button click or the Escape key plays a tap
 * and shows the scene stored in sceneType. The button's color and label follow the current
 * settings and language.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackButton:MonoBehaviour
{
	public Text label;
	
	[HideInInspector]
	public SceneType sceneType;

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
		GetComponent<Image>().color = Settings.buttonColor;
		label.color = Settings.buttonColor;
	}
	
	private void OnLanguageChange()
	{
		label.text = Strings.Get("Back");
	}

	public void OnButtonClick()
	{
		SoundManager.PlaySoundFX(SoundFX.Tap);
		App.ShowScene(sceneType);
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape navigates only when no window is shown, so it does not leave the page while a
			// window is open.
			if (WindowsManager.completelyHidden)
			{
				SoundManager.PlaySoundFX(SoundFX.Tap);
				App.ShowScene(sceneType);
			}
		}
	}
}
