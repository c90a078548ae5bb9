/*
 * Tests the start menu and its windows through the in-process fixture and through whole
 * example-program runs with their own data folders. Full runs cover what spans program starts: the
 * demo, colours and progress saved by one run must be in place in the next, and the exit prompt
 * must really end the program. In-process tests drive buttons and the back key, then check scene,
 * window state, colours and the values stored in PlayerPrefs. Screens splits a run's output into
 * the blocks printed by each `screen` command.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Game")]
public class StartMenuTests
{
	readonly GameFixture game;

	public StartMenuTests(GameFixture game)
	{
		this.game = game;
	}

	/// <summary>The text printed by each `screen` command, in order.</summary>
	static string[] Screens(string output)
	{
		// Echoed commands start with "\n> ", so each part begins with its command and only the
		// screen dumps are kept.
		return output.Split("\n> ").Where(part => part.StartsWith("screen\n")).ToArray();
	}

	static string Hex(Color c)
	{
		// Each channel is scaled to 0–255, rounded and written as two hex digits; alpha is always
		// written as FF, so white becomes "#FFFFFFFF".
		return string.Format("#{0:X2}{1:X2}{2:X2}FF", (int)Math.Round(c.r * 255), (int)Math.Round(c.g * 255), (int)Math.Round(c.b * 255));
	}

	static Color ColorOf(GameObject obj)
	{
		return obj.GetComponent<Image>().color;
	}

	[Fact]
	public void ExampleSessionPlaysDemoToWinAndSecondStartKeepsDarkColoursAndProgress()
	{
		string data = Path.Combine(Path.GetTempPath(), "drawtile-start-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		// Plays the demo to its win, goes to the pages, opens settings and switches colours; the
		// same data folder is reused below.
		string first = GameFixture.RunExample(data, "click PlayButton\nwait 2\nclick OkButton\nwait 1\n" +
			"draw 40 1033 540 533 1040 1033 540 1537\nwait 3\nclick Mask\nwait 1\nscreen\n" +
			"click NextButton\nwait 2\nclick SettingsButton\nwait 1\nscreen\nclick ColorsLightButton\nwait 1\nquit\n", "WWW_FILE_ROOT=" + data);
		// Fails the run if it printed that a scripted click found no button, or printed any
		// exception.
		Assert.DoesNotContain("no active interactable button", first);
		Assert.DoesNotContain("Exception", first);
		string[] screens = Screens(first);
		Assert.Contains("    WinWindow\n", screens[0]);
		Assert.Contains("\"Well done! Now you know how to play.\"", screens[0]);
		Assert.Contains("    SettingsWindow\n", screens[1]);
		Assert.Contains("\nPages\n", screens[1]);

		// A second program start on the same folder must read back what the first run saved.
		string second = GameFixture.RunExample(data, "screen\nclick PlayButton\nwait 2\nscreen\n", "WWW_FILE_ROOT=" + data);
		screens = Screens(second);
		// The first run's ColorsLightButton click switched to the dark scheme, so the menu must
		// start in dark colours.
		Assert.Contains("PlayButton " + Hex(Settings.darkGreenColor), screens[0]);
		Assert.Contains("SettingsButton " + Hex(Settings.darkButtonColor), screens[0]);
		Assert.Contains("\nPages\n", screens[1]);
		// Play must now go to the pages and not the demo, since the first run finished it.
		Assert.DoesNotContain("\nDemo\n", screens[1]);
		Directory.Delete(data, true);
	}

	[Fact]
	public void PlayLeadsToTheDemoUntilItIsCompleted()
	{
		// Clears the flag on the shared profile, so Play must route to the demo.
		ProfilesManager.currentProfile.demoCompleted = false;
		game.Show(SceneType.Menu);
		game.Click("PlayButton", 2);
		Assert.Equal(SceneType.Demo, App.currentScene);
		Assert.NotNull(game.Find("Demo"));
	}

	[Fact]
	public void MenuButtonsOpenLeaderboardStoreAchievsAndTheExitPrompt()
	{
		game.Show(SceneType.Menu);
		game.Output();
		Assert.True(SocialManager.isAuthenticated);
		game.Click("PlayServicesButton");
		Assert.Contains("Leaderboard ", game.Output());
		// The fixture is signed in, so opening the leaderboard must not offer a retry.
		Assert.False(WindowsManager.IsWindowOpened(WindowType.TryAgainWindow));

		game.Click("StoreButton");
		Assert.True(WindowsManager.IsWindowOpened(WindowType.StoreWindow));

		// Showing the menu again before Escape means the back key is not taken up by the store
		// window.
		game.Show(SceneType.Menu);
		game.Key("Escape");
		game.Wait(1);
		Assert.True(WindowsManager.IsWindowOpened(WindowType.ExitWindow));
		game.Click("ExitWindow/NoButton");
		Assert.Null(game.Find("Windows/ExitWindow"));
		// No on the exit prompt must close it without asking the program to quit.
		Assert.False(Engine.quitRequested);

		game.Click("AchievsButton", 2);
		Assert.Equal(SceneType.Achievs, App.currentScene);
		Assert.NotNull(game.Find("Achievs"));
	}

	[Fact]
	public void OfflinePlayGamesOffersTryAgainWhoseYesRetriesAndExitYesEndsTheProgram()
	{
		string data = Path.Combine(Path.GetTempPath(), "drawtile-offline-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		// Offline sign-in opens the retry window; Yes retries, then a second attempt is dismissed
		// with No, and the run ends by confirming the exit prompt.
		string output = GameFixture.RunExample(data, "click PlayServicesButton\nwait 1\nscreen\n" +
			"click TryAgainWindow/YesButton\nwait 1\nscreen\nclick PlayServicesButton\nwait 1\nclick TryAgainWindow/NoButton\nwait 1\nscreen\n" +
			"key Escape\nwait 1\nclick ExitWindow/YesButton\nwait 1\nclick PlayButton\n", "PLAY_GAMES_OFFLINE=1", "WWW_FILE_ROOT=" + data);
		// Deleted before the assertions, so a failing check does not leave the folder behind.
		Directory.Delete(data, true);
		Assert.DoesNotContain("no active interactable button", output);
		// Offline, the leaderboard must never be reached.
		Assert.DoesNotContain("\nLeaderboard ", output);
		string[] screens = Screens(output);
		Assert.Contains("    TryAgainWindow\n", screens[0]);
		Assert.DoesNotContain("TryAgainWindow", screens[1]);
		Assert.DoesNotContain("TryAgainWindow", screens[2]);
		string retry = output.Substring(output.IndexOf("> click TryAgainWindow/YesButton"));
		// Only the output between the Yes click and the next `screen` is searched, so the failure
		// seen must come from the retry itself.
		Assert.Contains("sign-in failed (offline)", retry.Substring(0, retry.IndexOf("> screen")));
		// Yes quits at once: the commands after it are not read.
		Assert.Contains("> click ExitWindow/YesButton", output);
		Assert.DoesNotContain("> click PlayButton", output);
	}

	[Fact]
	public void SettingsWindowSwitchesColoursLanguageMusicAndSoundAndSavesThem()
	{
		// Fixes the starting state, since other tests may have left a different scheme, language
		// or sound setting.
		Settings.colorScheme = ColorScheme.Light;
		Localizing.currentLanguage = "en";
		SoundManager.musicEnabled = true;
		SoundManager.soundEnabled = true;
		game.Show(SceneType.Menu);
		game.Click("SettingsButton");
		Assert.True(WindowsManager.IsWindowOpened(WindowType.SettingsWindow));

		// Clicking the light-scheme button switches to dark, and the choice is saved as "Dark".
		game.Click("SettingsWindow/ColorsLightButton");
		Assert.Equal(ColorScheme.Dark, Settings.colorScheme);
		Assert.Equal("Dark", PlayerPrefs.GetString("ColorScheme"));
		Assert.Equal(Settings.darkGreenColor, ColorOf(game.Find("Menu/UiCanvas/Panel/PlayButton")));
		Assert.Equal(Settings.darkVioletColor, ColorOf(game.Find("SettingsWindow/ColorsDarkButton")));
		Assert.Equal(Settings.darkCyanColor, ColorOf(game.Find("SettingsWindow/LanguageButton")));
		Color backdrop = ColorOf(game.Find("App/Background"));
		// Alpha is forced to 1 so only the backdrop's RGB is compared with the scheme colour.
		Assert.Equal(Settings.darkBackColor, new Color(backdrop.r, backdrop.g, backdrop.b, 1f));
		game.Click("SettingsWindow/ColorsDarkButton");
		Assert.Equal(ColorScheme.Light, Settings.colorScheme);
		Assert.Equal(Settings.lightGreenColor, ColorOf(game.Find("Menu/UiCanvas/Panel/PlayButton")));

		game.Click("SettingsWindow/LanguageButton");
		game.Click("LanguagesWindow/Item1");
		Assert.Equal("ru", Localizing.currentLanguage);
		Assert.Equal("ru", PlayerPrefs.GetString("Language"));
		Assert.False(WindowsManager.IsWindowOpened(WindowType.LanguagesWindow));
		// The label must match the Russian string for "Play", not the English word.
		Assert.Equal((string)Strings.Get("Play"), game.Text("PlayLabel"));
		Assert.NotEqual("Play", game.Text("PlayLabel"));
		Assert.Equal("Русский", game.Text("SettingsWindow/LanguageButton/LanguageLabel"));
		// Sets English back so later tests that read texts still see English.
		Localizing.currentLanguage = "en";

		// The On button turns music off and stores "Off"; the Off buttons below turn each back on.
		game.Click("SettingsWindow/MusicOnButton");
		Assert.False(SoundManager.musicEnabled);
		Assert.Equal("Off", PlayerPrefs.GetString("Music"));
		game.Click("SettingsWindow/SoundOnButton");
		Assert.False(SoundManager.soundEnabled);
		Assert.Equal("Off", PlayerPrefs.GetString("Sound"));
		game.Click("SettingsWindow/MusicOffButton");
		game.Click("SettingsWindow/SoundOffButton");
		Assert.True(SoundManager.musicEnabled && SoundManager.soundEnabled);
		Assert.Equal("On", PlayerPrefs.GetString("Sound"));
	}

	[Fact]
	public void BackKeyClosesOnlyTheTopWindow()
	{
		Localizing.currentLanguage = "en";
		game.Show(SceneType.Menu);
		game.Click("SettingsButton");
		game.Click("SettingsWindow/LanguageButton");
		// The first Escape must close only the languages window on top and leave settings open.
		game.Key("Escape");
		game.Wait(1);
		Assert.False(WindowsManager.IsWindowOpened(WindowType.LanguagesWindow));
		Assert.True(WindowsManager.IsWindowOpened(WindowType.SettingsWindow));
		game.Key("Escape");
		game.Wait(1);
		// The press that closes the last window does not also ask to exit.
		Assert.Equal(0, WindowsManager.openedWindowsCount);
		Assert.Null(game.Find("Windows/SettingsWindow"));
		Assert.Equal(SceneType.Menu, App.currentScene);
	}

	[Fact]
	public void ResetWindowWipesTheProfileOnlyOnReset()
	{
		// Reset first, so the star and score counts below come only from level 491.
		ProfilesManager.currentProfile.Reset();
		game.Show(SceneType.Menu);
		ProfilesManager.currentProfile.SetLevelComplete(491);
		ProfilesManager.currentProfile.SetLevelTime(491, 15f);
		// Completing one level after the menu is shown must update its statistics line at once.
		Assert.Equal("1", game.Text("StatisticLine/Stars"));

		WindowsManager.ShowWindow(WindowType.ResetWindow);
		game.Wait(1);
		game.Click("ResetWindow/CancelButton");
		Assert.Equal("1", game.Text("StatisticLine/Stars"));
		// Cancel must keep the progress: one star, and 450 for level 491 done in 15 s.
		Assert.Equal("450", game.Text("StatisticLine/Score"));

		WindowsManager.ShowWindow(WindowType.ResetWindow);
		game.Wait(1);
		game.Click("ResetWindow/ResetButton");
		Assert.False(WindowsManager.IsWindowOpened(WindowType.ResetWindow));
		Assert.Equal("0", game.Text("StatisticLine/Stars"));
		Assert.Equal("0", game.Text("StatisticLine/Score"));
		Assert.False(ProfilesManager.currentProfile.IsLevelComplete(491));
	}
}
