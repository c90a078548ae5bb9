/*
 * Runs the page help button. In the demo scene it shows a message window over a background; in any
 * other scene it opens the help window for the profile's current page.
 */
using UnityEngine;

public class PageHelpButton:MonoBehaviour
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
		GetComponent<UnityEngine.UI.Image>().color = Settings.buttonColor;
	}
	
	public void OnButtonClick()
	{
		SoundManager.PlaySoundFX(SoundFX.Tap);

		if (App.currentScene == SceneType.Demo)
		{
			WindowsManager.ShowBackground(true);

			MessageWindow window = (MessageWindow)WindowsManager.ShowWindow(WindowType.MessageWindow, false);
			window.message.text = Strings.Get("DemoMessage");
			window.OnButtonClick += OnMessageWindowButtonClick;
		}
		else
		{
			PageHelpWindow helpWindow = (PageHelpWindow)WindowsManager.ShowWindow(WindowType.PageHelpWindow, false);
			helpWindow.pageId = ProfilesManager.currentProfile.currentPageId;
		}
	}
	
	/// <summary>
	/// Removes itself from the window's event before closing, so each message window handles one
	/// click here.
	/// </summary>
	private void OnMessageWindowButtonClick(Window window, WindowButtonType buttonType = WindowButtonType.Ok)
	{
		window.OnButtonClick -= OnMessageWindowButtonClick;
		window.Close();
	}
}
