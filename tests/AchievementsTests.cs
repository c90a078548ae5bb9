/*
 * Drives the running game through the fixture to test achievements: stroke achievements completed
 * by drawing on a training level, counting achievements completed by level totals, and the
 * achievements screen with its items. Every test starts with Fresh, because the profile is static
 * state that all tests of the "Game" collection use. Results are checked three ways: on the live
 * profile, on a new Profile read back with Load, and through Social.LoadAchievements.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Xunit;

[Collection("Game")]
public class AchievementsTests
{
	readonly GameFixture game;

	public AchievementsTests(GameFixture game)
	{
		this.game = game;
	}

	static Profile P { get { return ProfilesManager.currentProfile; } }

	/// <summary>
	/// Besides resetting the profile, this fixes the language to "en", on which the asserted window
	/// titles depend, and the difficulty to Easy.
	/// </summary>
	void Fresh()
	{
		Localizing.currentLanguage = "en";
		Settings.difficulty = Difficulty.Easy;
		P.Reset();
	}

	static bool Complete(string id)
	{
		return P.GetAchievementById(id).isComplete;
	}

	/// <summary>Whether the sign-in service answers the achievement as completed.</summary>
	static bool Reported(string id)
	{
		bool completed = false;
		// The callback must run before LoadAchievements returns; if it ran later, completed would
		// still be false when returned.
		Social.LoadAchievements((IAchievement[] list) => {
			foreach (IAchievement a in list)
				if (a.id == P.GetAchievementById(id).info.playServicesId)
					completed = a.completed;
		});
		return completed;
	}

	[Fact]
	public void StrokeAchievementsCompleteAndShowAfterTheWin()
	{
		Fresh();
		// Training level 21 (511): the right column is hidden, a "<" from (540,785) over (1044,1036) to (540,1288).
		P.currentLevelId = 511;
		P.SetPageHelpShown(11);
		P.pureLevelsCount = 3;
		game.Show(SceneType.Level);

		// Eleven rows, y = 540, 590, … 1040. Rows where y % 100 == 40 (540, 640, …) run from x 530
		// to 1054, and the others run back, so the 22 points form one zigzag stroke.
		List<Vector2> scribble = new List<Vector2>();
		for (int y = 540; y <= 1040; y += 50)
		{
			scribble.Add(new Vector2(y % 100 == 40 ? 530 : 1054, y));
			scribble.Add(new Vector2(y % 100 == 40 ? 1054 : 530, y));
		}
		game.Draw(scribble.ToArray());
		game.Wait(1);
		Assert.True(Complete("wtd"));
		Assert.False(Complete("td1"));
		Assert.False(Level.instance.game.tiles[1].locked);

		game.Click("LargeClearButton");
		game.Draw(new Vector2(540, 785), new Vector2(1044, 1036), new Vector2(540, 1288));
		game.Wait(3);
		Assert.True(Level.instance.game.tiles[1].locked && Level.instance.game.tiles[3].locked);
		Assert.True(Complete("td1") && Complete("td2"));
		Assert.False(Complete("td3"));
		Assert.True(P.IsLevelComplete(511));
		Assert.Equal(0, P.pureLevelsCount);
		Assert.True(Reported("td2") && Reported("wtd"));

		game.Click("Mask");
		Assert.True(WindowsManager.IsWindowOpened(WindowType.AchievWindow));
		Assert.Equal("Full tile", game.Text("AchievWindow/Back/AchievTitle"));
		// The others of the level follow, each when the one before has closed.
		game.Click("AchievWindow/Back/CloseButton");
		Assert.Equal("One stroke", game.Text("AchievWindow/Back/AchievTitle"));
		game.Click("AchievWindow/Back/CloseButton");
		Assert.Equal("2 in one stroke", game.Text("AchievWindow/Back/AchievTitle"));
		game.Click("AchievWindow/Back/CloseButton");
		Assert.False(WindowsManager.IsWindowOpened(WindowType.AchievWindow));
		Assert.True(WindowsManager.IsWindowOpened(WindowType.WinWindow));
		// A new Profile filled by Load shows what was saved: td2 reached storage, and td3 did not.
		Profile saved = new Profile();
		saved.Load();
		Assert.True(saved.GetAchievementById("td2").isComplete);
		Assert.False(saved.GetAchievementById("td3").isComplete);
	}

	[Fact]
	public void CountingKindsCompleteByTheirRulesAndAreSavedAndReported()
	{
		Fresh();
		P.pureLevelsCount = 9;
		for (int id = 1; id < 100; id++)
			P.SetLevelComplete(id);
		// Returns only the achievements that this call completes, in list order; the later checks
		// here no longer list pc1 or pc2.
		List<string> done = P.CheckAchievements().ConvertAll(a => a.info.id);
		Assert.Equal(new List<string> { "pc1", "pc2" }, done);
		Assert.False(Complete("pc3"));
		Assert.Equal("99%", P.GetAchievementById("lc").progressString);
		Assert.Equal("18%", P.GetAchievementById("apc").progressString);

		P.pureLevelsCount = 10;
		P.SetLevelComplete(100);
		done = P.CheckAchievements().ConvertAll(a => a.info.id);
		Assert.Equal(new List<string> { "pl", "lc" }, done);
		Assert.True(Reported("lc"));

		for (int id = 101; id <= Info.levels.Count; id++)
			P.SetLevelComplete(id);
		done = P.CheckAchievements().ConvertAll(a => a.info.id);
		Assert.Contains("pc11", done);
		Assert.Contains("apc", done);
		Assert.DoesNotContain("aat", done);
		Assert.True(Reported("apc"));

		// Setting these four flags directly is enough for the next check to complete aat, and it
		// must be the only achievement that this check completes.
		foreach (string id in new[] { "td1", "td2", "td3", "wtd" })
			P.GetAchievementById(id).isComplete = true;
		Assert.Equal("aat", Assert.Single(P.CheckAchievements()).info.id);

		Profile saved = new Profile();
		saved.Load();
		Assert.True(saved.GetAchievementById("aat").isComplete);
		Assert.True(saved.GetAchievementById("pc2").isComplete);
	}

	[Fact]
	public void AchievsScreenListsAllWithProgressAndOpensComplete()
	{
		Fresh();
		for (int id = 1; id <= 50; id++)
			P.SetLevelComplete(id);
		P.CheckAchievements();
		game.Show(SceneType.Achievs);
		// Only children with an AchievsItem are counted, and there must be one for each entry in
		// Info.achievements.
		Transform content = game.Find("Achievs/UiCanvas/Panel/Scroll/Content").transform;
		int items = 0;
		for (int i = 0; i < content.childCount; i++)
			if (content.GetChild(i).GetComponent<AchievsItem>() != null)
				items++;
		Assert.Equal(Info.achievements.Count, items);

		// Rows are named after the achievement's index in the profile's list, so "Item" plus that
		// index finds its row.
		int lc = P.achievements.IndexOf(P.GetAchievementById("lc"));
		Assert.Equal("50%", game.Text("Content/Item" + lc + "/Count"));
		// lc is still incomplete at 50%, so its row's button cannot be clicked; pc1's row can be
		// clicked, and it opens the achievement window.
		Assert.False(game.Find("Content/Item" + lc).GetComponent<Button>().interactable);
		int pc1 = P.achievements.IndexOf(P.GetAchievementById("pc1"));
		game.Click("Content/Item" + pc1);
		Assert.True(WindowsManager.IsWindowOpened(WindowType.AchievWindow));
		Assert.Equal("Page 1", game.Text("AchievWindow/Back/AchievTitle"));
	}
}
