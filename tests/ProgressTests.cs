/*
 * Checks that a profile's progress survives a save and reload, and that pages and the current page
 * follow from level numbers. The first test fills the shared current profile, reads it back into a
 * fresh instance and compares every field, then strips the stored hints count to check how an
 * older save rebuilds it. A `finally` resets the profile so later tests in the shared collection
 * start clean.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in the "Game" collection run one at a time and share one GameFixture, so static game state
/// carries over from test to test.
/// </summary>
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
		// Starts from an empty profile so progress left by earlier tests does not change the stars
		// and score below.
		saved.Reset();
		try
		{
			for (int id = 1; id <= 25; id++)
				saved.SetLevelComplete(id);
			saved.SetLevelTime(1, 12.3f);
			// Level 30 gets a time but is never completed, so the reload must keep the time
			// without counting a star for it.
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

			// No save is called: a new instance loading the same stored data can match only if
			// each setter above has already written it through.
			Profile loaded = new Profile();
			loaded.Load();
			Assert.Equal(saved.levelsComplete, loaded.levelsComplete);
			Assert.Equal(saved.levelsTime, loaded.levelsTime);
			Assert.Equal(saved.pagesHelpShown, loaded.pagesHelpShown);
			Assert.Equal(saved.achievements.Select(a => a.isComplete + ":" + a.count), loaded.achievements.Select(a => a.isComplete + ":" + a.count));
			Assert.True(loaded.GetAchievementById("td1").isComplete);
			// The last value is the page, derived from level 60 at 49 levels per page: (60 − 1) /
			// 49 + 1 = 2. difficultyIncreaseShown was never set, so it must load as false.
			Assert.Equal(new object[] { 10, 4, true, true, true, false, true, 60, 2 }, new object[] { loaded.hintsCount, loaded.usedHintsCount, loaded.demoCompleted,
				loaded.addHintsShown, loaded.difficultyReduceShown, loaded.difficultyIncreaseShown, loaded.reviewNeverShowAgain, loaded.currentLevelId, loaded.currentPageId });
			Assert.Equal(25, loaded.starsCount);
			// 477 is level 1 finished in 12.3 s, as in the start run; the other 300 comes from the
			// rest of the saved progress.
			Assert.Equal(477 + 300, loaded.score);

			// A save from before hints were counted: the initial hints and one per addHintPeriod stars.
			PlayerPrefs.SetString("Profile.Data", Regex.Replace(PlayerPrefs.GetString("Profile.Data"), "\"hn\":\\d+,", ""));
			Profile old = new Profile();
			old.Load();
			// Integer division: with 25 stars only whole multiples of addHintPeriod add a hint.
			Assert.Equal(Settings.initHintsCount + 25 / Settings.addHintPeriod, old.hintsCount);
			Assert.Equal(4, old.usedHintsCount);
		}
		finally
		{
			saved.Reset();
		}
	}

	[Fact]
	public void PagesHoldFortyNineLevelsEachAndTheCurrentLevelSetsThePage()
	{
		// Page n must hold exactly levels (n − 1) × 49 + 1 to n × 49; page 3, for example, holds
		// 99 to 147.
		Assert.All(Info.pages, page => Assert.Equal(Enumerable.Range((page.id - 1) * 49 + 1, 49), Info.GetLevelsByPageId(page.id).Select(l => l.id)));

		Profile profile = new Profile();
		profile.Init();
		profile.currentLevelId = 99;
		// (99 − 1) / 49 + 1 = 3, so level 99 is the first level of page 3; likewise (491 − 1) / 49
		// + 1 = 11.
		Assert.Equal(3, profile.currentPageId);
		profile.currentLevelId = 491;
		Assert.Equal(11, profile.currentPageId);
	}
}
