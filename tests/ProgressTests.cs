using System.Linq;
using System.Text.RegularExpressions;
using SimpleJSON;
using UnityEngine;
using Xunit;

[Collection("Game")]
public class ProgressTests
{
	readonly GameFixture game;

	public ProgressTests(GameFixture game)
	{
		this.game = game;
		Localizing.currentLanguage = "en";
	}

	[Fact]
	public void ProfileSaveAndLoadKeepProgressAndRebuildStarsAndScore()
	{
		Profile saved = ProfilesManager.currentProfile;
		saved.Reset();
		try
		{
			for (int id = 1; id <= 25; id++)
				saved.SetLevelComplete(id);
			saved.SetLevelTime(1, 12.3f);
			saved.SetLevelTime(30, 30f);
			saved.GetAchievementById("td1").isComplete = true;
			saved.CheckAchievements();
			saved.hintsCount = 10;
			saved.usedHintsCount = 4;
			saved.demoCompleted = true;
			saved.addHintsShown = true;
			saved.difficultyReduceShown = true;
			saved.reviewNeverShowAgain = true;
			saved.SetPageHelpShown(2);
			saved.currentLevelId = 60;

			Profile loaded = new Profile();
			loaded.Load();
			Assert.Equal(saved.levelsComplete, loaded.levelsComplete);
			Assert.Equal(saved.levelsTime, loaded.levelsTime);
			Assert.Equal(saved.pagesHelpShown, loaded.pagesHelpShown);
			Assert.Equal(saved.achievements.Select(a => a.isComplete + ":" + a.count), loaded.achievements.Select(a => a.isComplete + ":" + a.count));
			Assert.True(loaded.GetAchievementById("td1").isComplete);
			Assert.Equal(new object[] { 10, 4, true, true, true, false, true, 60, 2 }, new object[] { loaded.hintsCount, loaded.usedHintsCount, loaded.demoCompleted,
				loaded.addHintsShown, loaded.difficultyReduceShown, loaded.difficultyIncreaseShown, loaded.reviewNeverShowAgain, loaded.currentLevelId, loaded.currentPageId });
			Assert.Equal(25, loaded.starsCount);
			Assert.Equal(477 + 300, loaded.score);

			// A save from before hints were counted: the initial hints and one per addHintPeriod stars.
			PlayerPrefs.SetString("Profile.Data", Regex.Replace(PlayerPrefs.GetString("Profile.Data"), "\"hn\":\\d+,", ""));
			Profile old = new Profile();
			old.Load();
			Assert.Equal(Settings.initHintsCount + 25 / Settings.addHintPeriod, old.hintsCount);
			Assert.Equal(4, old.usedHintsCount);
		}
		finally
		{
			saved.Reset();
		}
	}

	[Fact]
	public void InfoNumbersLevelsAcrossPagesAndColoursPages()
	{
		Assert.Equal(11, Info.pages.Count);
		Assert.Equal(Enumerable.Range(1, 539), Info.levels.Select(l => l.id));
		Assert.All(Info.pages, page => Assert.Equal(Enumerable.Range((page.id - 1) * 49 + 1, 49), Info.GetLevelsByPageId(page.id).Select(l => l.id)));
		Assert.Equal(2, Info.GetLevelById(50).pageId);
		Assert.True(Info.GetLevelById(491).isTraining);
		Assert.False(Info.GetLevelById(490).isTraining);
		Assert.Equal(new[] { 6, 7, 8, 9, 0, 1, 2, 3, 4, 5, 5 }, Info.pages.Select(p => Settings.colorNames.IndexOf(p.color)));
		Assert.Equal(Info.GetPageById(2).color, Info.GetLevelById(98).color);
		Assert.Equal(Info.GetPageById(3).color, Info.GetLevelById(99).color);

		Profile profile = new Profile();
		profile.Init();
		profile.currentLevelId = 99;
		Assert.Equal(3, profile.currentPageId);
		profile.currentLevelId = 491;
		Assert.Equal(11, profile.currentPageId);

		LevelInfo demo = Info.demoLevel;
		Assert.Equal(new[] { 2, 2, 3 }, new[] { demo.width, demo.height, demo.tiles.Count(t => t.type == TileType.Hidden) });
	}

	[Fact]
	public void StringsFallBackToTheDefaultLanguage()
	{
		LocalizedString onlyEnglish = new LocalizedString(JSON.Parse("{\"key\":\"K\",\"en\":\"Hello\"}"));
		Localizing.currentLanguage = "ru";
		try
		{
			Assert.Equal("Играть", (string)Strings.Get("Play"));
			Assert.Equal("Hello", (string)onlyEnglish);
			Assert.Equal("", (string)Strings.Get("NoSuchKey"));
		}
		finally
		{
			Localizing.currentLanguage = "en";
		}
	}

	[Fact]
	public void ATrainingLevelLocksAStrokeThatANormalLevelRefuses()
	{
		Settings.difficulty = Difficulty.Easy;
		// Level 2 and training level 492 have the same tiles; the stroke overdraws the hidden line.
		foreach (int id in new[] { 2, 492 })
		{
			ProfilesManager.currentProfile.Reset();
			ProfilesManager.currentProfile.currentLevelId = id;
			game.Show(SceneType.Level);
			WindowsManager.HideAllWindows(true);
			game.Draw(new Vector2(288, 1288), new Vector2(540, 1540), new Vector2(480, 1540), new Vector2(250, 1310));
			game.Wait(1);
			Assert.Equal(id == 492, Game.instance.tiles[2].locked);
		}
		ProfilesManager.currentProfile.Reset();
		game.Show(SceneType.Menu);
	}
}
