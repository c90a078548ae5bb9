/*
 * Colors this button with the settings button color and, on a tap, plays a sound and opens the
 * settings window.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsButton:MonoBehaviour
{
	private void Start()
	{
		OnColorSchemeChange();
		Settings.OnColorSchemeChange += OnColorSchemeChange;
	}
	
	private void OnDestroy()
	{
		Settings.OnColorSchemeChange -= OnColorSchemeChange;
	}
	
	private void OnColorSchemeChange()
	{
		GetComponent<Image>().color = Settings.buttonColor;
	}
	
	public void OnButtonClick()
	{
		SoundManager.PlaySoundFX(SoundFX.Tap);
		WindowsManager.ShowWindow(WindowType.SettingsWindow, false);
	}
}
