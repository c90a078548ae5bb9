/*
 * Tests the about screen, social buttons, news, analytics and sign-in reporting, partly on the
 * live fixture and partly on the printed output of whole example-program runs. `Runs` starts each
 * of those runs at most once, on first use, and shares its output between tests. The start run
 * begins from a saved profile and an empty web root, so no news is served. The news run uses the
 * stub web folder and Russian, so the news window and the end of ads can be checked in order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

/// <summary>Start program runs shared by the tests that read them.</summary>
static class Runs
{
	/// <summary>
	/// Lazy, so the program is launched once, on first read, and never for tests that do not read
	/// it.
	/// </summary>
	static readonly Lazy<string> start = new Lazy<string>(() =>
	{
		// A saved profile with level 1 done in 12.3 s (score 477), and a web root without the news file.
		string data = NewFolder();
		// "tms" holds 123 for 12.3 s, so times are stored in tenths of a second.
		string save = "{\"lvs\":[1],\"tms\":[123],\"cl\":1}";
		File.WriteAllText(Path.Combine(data, "playerprefs.json"), JsonSerializer.Serialize(new Dictionary<string, string> { { "Profile.Data", save } }));
		// The web root is a fresh empty folder, so the news file is missing at startup.
		return GameFixture.RunExample(data, "wait 1\nscreen\nclick PlayServicesButton\nquit\n", "WWW_FILE_ROOT=" + NewFolder(), "LANG=en_US.UTF-8");
	});

	static readonly Lazy<string> news = new Lazy<string>(() =>
	{
		// Walks up from the test binary's folder until it reaches the folder that holds "stubs".
		string root = AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(root, "stubs")))
			root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
		// The 181 s wait comes after OK closes the news, so any ad that turns up later in the
		// output would break the checks on the news run.
		return GameFixture.RunExample(NewFolder(), "wait 1\nscreen\nclick OkButton\nwait 1\nscreen\nwait 181\nclick AchievsButton\nwait 2\nquit\n",
			"WWW_FILE_ROOT=" + Path.Combine(root, "stubs", "web"), "LANG=ru_RU.UTF-8");
	});

	/// <summary>A fresh start on a saved profile, signed in, without news.</summary>
	public static string Start { get { return start.Value; } }

	/// <summary>A start in Russian with the news file served.</summary>
	public static string News { get { return news.Value; } }

	static string NewFolder()
	{
		// A GUID in the name gives every run its own empty folder.
		string path = Path.Combine(Path.GetTempPath(), "drawtile-run-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(path);
		return path;
	}
}

[Collection("Game")]
public class ServicesTests
{
	readonly GameFixture game;

	public ServicesTests(GameFixture game)
	{
		this.game = game;
		Localizing.currentLanguage = "en";
	}

	[Fact]
	public void InfoOpensAboutWhoseCopyRowOpensTheStudioAddress()
	{
		game.Show(SceneType.Menu);
		game.Click("SocialButtons/AboutButton", 2);
		Assert.Equal(SceneType.About, App.currentScene);
		Assert.Equal("Idea and design", game.Text("About/UiCanvas/Panel/Scroll/Content/RoleString0"));
		Assert.Equal("The studio team", game.Text("About/UiCanvas/Panel/Scroll/Content/NameString5"));
		Assert.Equal("© studio.example", game.Text("CopyString"));
		// Drains the earlier output so the next check sees only what the click printed.
		game.Output();
		game.Click("CopyString");
		Assert.Contains("OpenURL: http://studio.example/", game.Output());
	}

	[Fact]
	public void SocialButtonsOpenAddressesAndShareWritesAPng()
	{
		game.Show(SceneType.Menu);
		// Removes older images so Assert.Single below sees only the one that the share click
		// writes.
		foreach (string file in Directory.GetFiles(GameFixture.DataPath, "*.png"))
			File.Delete(file);
		game.Output();
		game.Click("SocialButtons/MoreGamesButton");
		game.Click("SocialButtons/RateButton");
		string output = game.Output();
		Assert.Contains("OpenURL: " + Settings.moreGamesUrl, output);
		Assert.Contains("OpenURL: " + Settings.googlePlayUrl, output);
		game.Click("SocialButtons/ShareButton");
		string png = Assert.Single(Directory.GetFiles(GameFixture.DataPath, "*.png"));
		// The first four bytes must be the PNG signature.
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(png).Take(4));
	}

	[Fact]
	public void NewsShowsInTheCurrentLanguageClosesOnOkAndTurnsAdsOff()
	{
		// Part 0 is the output before the first `screen`, so parts 1 and 2 are the screens before
		// and after OK.
		string[] screens = Regex.Split(Runs.News.Replace("\r", ""), "> screen\n");
		Assert.Contains("NewsWindow", screens[1]);
		Assert.Contains("\"Скоро новые уровни!\"", screens[1]);
		Assert.DoesNotContain("NewsWindow", screens[2]);
		// Everything printed from the banner hide onward must be free of ad shows and caching.
		string afterNews = Runs.News.Substring(Runs.News.IndexOf("Ads: hide BANNER"));
		Assert.DoesNotContain("Ads: show", afterNews);
		Assert.DoesNotContain("Ads: cache", afterNews);

		string start = Runs.Start;
		Assert.DoesNotContain("NewsWindow", start);
		// Without the news file the start run never hides the banner.
		Assert.DoesNotContain("Ads: hide", start);
		bool failed = false;
		// Removed again right after the menu is shown, so later tests do not set this local.
		NewsManager.EventHandler onError = () => failed = true;
		NewsManager.OnLoadError += onError;
		game.Show(SceneType.Menu);
		NewsManager.OnLoadError -= onError;
		Assert.True(failed);
		Assert.False(NewsManager.isLoaded);
		Assert.False(WindowsManager.IsWindowOpened(WindowType.NewsWindow));
	}

	[Fact]
	public void AnalyticsReportLoginAndALevelsEvents()
	{
		Assert.Contains("Analytics: event login", Runs.Start);
		Settings.difficulty = Difficulty.Easy;
		Profile profile = ProfilesManager.currentProfile;
		profile.Reset();
		profile.currentLevelId = 2;
		game.Output();
		game.Show(SceneType.Level);
		WindowsManager.HideAllWindows(true);
		// Windows are hidden first so the strokes reach the field; between two strokes the test
		// clears the field and takes a hint, so each of those events is logged.
		game.Draw(new Vector2(60, 1100), new Vector2(200, 1100));
		game.Click("LargeClearButton");
		game.Click("HintButton");
		game.Click("UseHintWindow/YesButton");
		game.Draw(new Vector2(288, 1288), new Vector2(540, 1540));
		game.Wait(2);
		string output = game.Output();
		// The expected duration is the level's own play time rounded to whole seconds.
		int seconds = Mathf.RoundToInt(Level.instance.playTime);
		Assert.True(seconds > 0);
		foreach (string line in new[] { "level_started level_id=2", "clear_pressed level_id=2", "hint_used level_id=2", "level_completed level_id=2", "level_duration level_id=2 seconds=" + seconds })
			Assert.Contains("Analytics: event " + line + "\n", output.Replace("\r", ""));
		// Returns to the menu so later tests do not start inside the level.
		game.Show(SceneType.Menu);
	}

	[Fact]
	public void SigningInReportsScoreAndAchievements()
	{
		// The score line must come first, then any number of lines (matched lazily), then a
		// leaderboard report of the same 477.
		Assert.Matches(@"Score ""477""[^\n]*\n(.*\n)*?Leaderboard \S+: 477\n", Runs.Start.Replace("\r", ""));
		IAchievement[] reported = null;
		// The assertions below read `reported` at once, so they rely on the callback running
		// before LoadAchievements returns.
		Social.LoadAchievements(a => reported = a);
		foreach (Achievement achievement in ProfilesManager.currentProfile.achievements)
			Assert.Contains(reported, a => a.id == achievement.info.playServicesId);
	}
}
