/*
 * Walks the pages, map and level scenes with a reset profile. It covers page locking by stars, map
 * items and the level window, winning, hints, replay, clearing, the pause and store windows, and
 * the prompts that follow a win. Fresh and Play prepare the profile and open a level, and Win492
 * finishes training level 492 with one stroke. Open, Opened and Count read button state, open
 * windows and item children. Profile counters such as pureLevelsCount and levelsToReview are set
 * by hand to reach a branch without playing many levels.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Game")]
public class LevelTests
{
	readonly GameFixture game;

	public LevelTests(GameFixture game)
	{
		this.game = game;
	}

	static Profile P { get { return ProfilesManager.currentProfile; } }

	void Fresh()
	{
		// English and Easy are fixed before the reset so texts and accuracy are the same in every
		// test.
		Localizing.currentLanguage = "en";
		Settings.difficulty = Difficulty.Easy;
		P.Reset();
	}

	/// <summary>Opens the level with its page help already seen.</summary>
	void Play(int id)
	{
		P.currentLevelId = id;
		// Marks help as seen for the level's own page, so no help window covers the board.
		P.SetPageHelpShown(P.currentPageId);
		game.Show(SceneType.Level);
	}

	/// <summary>Training level 2 (492): its hidden top-left tile is a line from the centre to the corner.</summary>
	void Win492()
	{
		// Draws from the hidden tile's centre to its top-right corner. The three-second wait
		// covers the lock, the win and the scoring.
		game.Draw(new Vector2(288, 1288), new Vector2(540, 1540));
		game.Wait(3);
	}

	bool Open(string path)
	{
		// A locked page shows as a button that is not interactable.
		return game.Find(path).GetComponent<Button>().interactable;
	}

	static bool Opened(WindowType type)
	{
		return WindowsManager.IsWindowOpened(type);
	}

	int Count<T>(string path)
	{
		Transform parent = game.Find(path).transform;
		int count = 0;
		// Only direct children that carry T are counted, so other children of the content are left
		// out.
		for (int i = 0; i < parent.childCount; i++)
			if (parent.GetChild(i).GetComponent<T>() != null)
				count++;
		return count;
	}

	[Fact]
	public void PagesLockByStarsAndOpenTheMap()
	{
		Fresh();
		game.Show(SceneType.Pages);
		// Eleven pages. On a reset profile only Item10, the 49-level training page, is open; Item,
		// which is page one, and Item1 are locked.
		Assert.Equal(11, Count<PagesItem>("Pages/UiCanvas/Panel/Scroll/Content"));
		Assert.True(Open("Content/Item10"));
		Assert.Equal("0/49", game.Text("Content/Item10/CollectedCount"));
		Assert.False(Open("Content/Item"));
		Assert.False(Open("Content/Item1"));

		// Help still opens from a locked page.
		game.Click("Content/Item/HelpButton");
		Assert.True(Opened(WindowType.PageHelpWindow));
		Assert.Equal("First lines", game.Text("PageHelpWindow/Back/Title"));
		// Escape closes the help and stays on Pages.
		game.Key("Escape");
		game.Wait(1);
		Assert.False(Opened(WindowType.PageHelpWindow));
		Assert.Equal(SceneType.Pages, App.currentScene);

		game.Click("Content/Item10", 2);
		Assert.Equal(SceneType.Map, App.currentScene);
		Assert.Equal(11, P.currentPageId);
		Assert.Equal("Training", game.Text("Map/UiCanvas/Panel/Title"));

		game.Show(SceneType.Pages);
		// A second tap during the fade-out still loads one Menu, once.
		game.Output();
		// The first tap has no wait and the second comes during the fade. Exactly one Menu root
		// and no exception may follow.
		game.Click("BackButton", 0);
		game.Click("BackButton", 2);
		Assert.Single(Engine.Roots(), root => root.name == "Menu");
		Assert.DoesNotContain("Exception", game.Output());
		game.Show(SceneType.Pages);
		// Escape on Pages acts as the back button.
		game.Key("Escape");
		game.Wait(2);
		Assert.NotNull(game.Find("Menu"));
	}

	[Fact]
	public void PageOneOpensByItsOwnLevelOrTheWholeTrainingPage()
	{
		Fresh();
		// Completing 491 to 538, 48 of the 49 training levels, opens Item1 and Item2 but not
		// Item3, and page one stays locked.
		for (int id = 491; id < 539; id++)
			P.SetLevelComplete(id);
		game.Show(SceneType.Pages);
		Assert.False(Open("Content/Item"));
		Assert.True(Open("Content/Item1"));
		Assert.True(Open("Content/Item2"));
		Assert.False(Open("Content/Item3"));

		// Completing 539 finishes the training page, which opens page one and shows the training
		// page's completion text.
		P.SetLevelComplete(539);
		game.Show(SceneType.Pages);
		Assert.True(Open("Content/Item"));
		Assert.Equal((string)Strings.Get("PageComplete_Training"), game.Text("Content/Item10/CompleteText"));

		Fresh();
		// Page one also opens through its own level 1, which counts as 1 of 49, while Item1 stays
		// locked.
		P.SetLevelComplete(1);
		game.Show(SceneType.Pages);
		Assert.True(Open("Content/Item"));
		Assert.Equal("1/49", game.Text("Content/Item/CollectedCount"));
		Assert.False(Open("Content/Item1"));
	}

	[Fact]
	public void MapListsThePageAndLevelWindowPreviewsAndPlays()
	{
		Fresh();
		// One completed training level with a stored time of 12.3 s.
		P.SetLevelComplete(491);
		P.SetLevelTime(491, 12.3f);
		game.Show(SceneType.Map);
		// There is one item per level of the page. The completed 491 shows a star and
		// CompleteTitle; 492 has a plain Title and no star.
		Assert.Equal(49, Count<MapItem>("Map/UiCanvas/Panel/Items"));
		Assert.NotNull(game.Find("Items/Item/StarIcon"));
		Assert.Equal("1", game.Text("Items/Item/CompleteTitle"));
		Assert.Null(game.Find("Items/Item1/StarIcon"));
		Assert.Equal("2", game.Text("Items/Item1/Title"));

		// Items recolour at once with the scheme, as MapItem.Start colours them.
		foreach (ColorScheme scheme in new[] { ColorScheme.Dark, ColorScheme.Light })
		{
			Settings.colorScheme = scheme;
			Color color = Settings.GetColor(Info.GetLevelById(491).color);
			Assert.Equal(color, game.Find("Items/Item").GetComponent<Image>().color);
			Assert.Equal(color, game.Find("Items/Item/CompleteTitle").GetComponent<Text>().color);
			// Item48, the last item, is coloured by level 539.
			Assert.Equal(Settings.GetColor(Info.GetLevelById(539).color), game.Find("Items/Item48").GetComponent<Image>().color);
		}

		game.Click("Items/Item");
		Assert.True(Opened(WindowType.LevelWindow));
		Assert.Contains("12.3", game.Text("LevelWindow/Back/TimeValue"));
		// 477 is the score the window shows for this profile's record.
		Assert.Equal(string.Format(Strings.Get("ScoreValue"), 477), game.Text("LevelWindow/Back/ScoreValue"));
		// The preview is a 160 by 160 texture. Between 1000 drawn pixels and half the area shows
		// it holds lines, neither empty nor filled.
		Color32[] pixels = game.Find("LevelWindow").GetComponent<LevelWindow>().preview.sprite.texture.GetPixels32();
		Assert.Equal(160 * 160, pixels.Length);
		int drawn = 0;
		foreach (Color32 pixel in pixels)
			if (pixel.a > 0)
				drawn++;
		Assert.InRange(drawn, 1000, pixels.Length / 2);
		game.Click("LevelWindow/CancelButton");
		Assert.False(Opened(WindowType.LevelWindow));

		game.Click("Items/Item1");
		// Clicking an item sets currentLevelId before the window shows its title.
		Assert.Equal(492, P.currentLevelId);
		Assert.Equal("Training 2", game.Text("LevelWindow/Back/TitleLabel"));
		game.Click("LevelWindow/PlayButton", 2);
		Assert.Equal(SceneType.Level, App.currentScene);
		Assert.Equal("Training 2", game.Text("Level/UiCanvas/Panel/LevelTitle"));
	}

	[Fact]
	public void WinRecordsStarTimeAndScoreThenNextOpensTheFollowingLevel()
	{
		Fresh();
		Play(492);
		Win492();
		// The stored time is rounded to tenths: a playTime of 3.47 is stored as Round(34.7)/10 =
		// 3.5. The score comes from that rounded time.
		float time = P.GetLevelTime(492);
		Assert.True(P.IsLevelComplete(492));
		Assert.Equal(1, P.starsCount);
		Assert.InRange(time, 0.1f, 10f);
		Assert.Equal(Mathf.Round(Level.instance.playTime * 10) / 10, time);
		Assert.Equal(P.GetScoreByTime(time), P.score);
		Assert.Equal(P.score, Level.instance.score);
		// No hint was used, so this win starts a pure run of 1.
		Assert.Equal(1, P.pureLevelsCount);
		Assert.Equal("1", game.Text("Level/UiCanvas/StatisticLine/Stars"));
		Assert.Equal(P.score.ToString(), game.Text("Level/UiCanvas/StatisticLine/Score"));

		// After the win, tapping the mask opens WinWindow.
		game.Click("Mask");
		Assert.True(Opened(WindowType.WinWindow));
		Assert.Equal((string)Strings.Get("LevelComplete"), game.Text("WinWindow/Back/CompleteLabel"));
		Assert.Equal(string.Format(Strings.Get("TimeSecValue"), Level.instance.playTime), game.Text("WinWindow/Back/Results/TimeValue"));
		Assert.Equal(P.score.ToString(), game.Text("WinWindow/Back/Results/ScoreValue"));
		game.Click("WinWindow/NextButton", 2);
		Assert.Equal(SceneType.Level, App.currentScene);
		// Next opens the following level id, 493.
		Assert.Equal(493, P.currentLevelId);
		Assert.Equal("Training 3", game.Text("Level/UiCanvas/Panel/LevelTitle"));
	}

	[Fact]
	public void HintIsSpentAndEndsThePureRunReplayResetsExitLeaves()
	{
		Fresh();
		Play(492);
		// Set to 3 so that the hint resetting it is visible.
		P.pureLevelsCount = 3;
		game.Click("HintButton");
		game.Click("UseHintWindow/YesButton");
		// Using a hint spends one from the initial count and shows it on the board.
		Assert.Equal(Settings.initHintsCount - 1, P.availableHints);
		Assert.True(Level.instance.game.hintShown);
		Assert.False(Opened(WindowType.UseHintWindow));
		Assert.Equal((Settings.initHintsCount - 1).ToString(), game.Text("HintButton/HintsLabel"));

		Win492();
		Assert.True(P.IsLevelComplete(492));
		// A win with a hint ends the pure run.
		Assert.Equal(0, P.pureLevelsCount);

		game.Click("Mask");
		// Set to 2 again to show that Replay also resets the run, along with the board's lock,
		// hint and complete flags.
		P.pureLevelsCount = 2;
		game.Click("WinWindow/ReplayButton");
		Assert.False(Opened(WindowType.WinWindow));
		Assert.Equal(0, P.pureLevelsCount);
		Assert.False(Level.instance.game.complete);
		Assert.False(Level.instance.game.hintShown);
		Assert.False(Level.instance.game.tiles[2].locked);

		// A replay of over two minutes reads in whole minutes.
		game.Wait(125);
		Win492();
		game.Click("Mask");
		Assert.Equal("> 2 min", game.Text("WinWindow/Back/Results/TimeValue"));

		// WinWindow is reopened directly to test Exit.
		WindowsManager.HideAllWindows(true);
		WindowsManager.ShowWindow(WindowType.WinWindow);
		game.Wait(1);
		P.pureLevelsCount = 2;
		// Exit goes to Map and also ends the pure run.
		game.Click("WinWindow/ExitButton", 2);
		Assert.Equal(SceneType.Map, App.currentScene);
		Assert.Equal(0, P.pureLevelsCount);
	}

	[Fact]
	public void LevelControlsPageHelpClearGridPauseAndStore()
	{
		Fresh();
		Settings.difficulty = Difficulty.Normal;
		P.currentLevelId = 492;
		// Opened without Play, so page help appears and marks page 11 as shown.
		game.Show(SceneType.Level);
		Assert.True(Opened(WindowType.PageHelpWindow));
		Assert.True(P.IsPageHelpShown(11));
		game.Click("PageHelpWindow/Back/CloseButton");
		// A second Show of the same level does not reopen the help.
		game.Show(SceneType.Level);
		Assert.False(Opened(WindowType.PageHelpWindow));

		Game field = Level.instance.game;
		game.Click("GridButton");
		Assert.True(field.gridShown);
		game.Click("GridButton");
		Assert.False(field.gridShown);

		// Clear is disabled while nothing has been drawn.
		Assert.False(Open("LargeClearButton"));
		// A horizontal stroke that does not match tile 2: the tile stays unlocked but counts as
		// drawn.
		game.Draw(new Vector2(100, 1100), new Vector2(480, 1100));
		game.Wait(1);
		Assert.False(field.tiles[2].locked);
		Assert.True(field.tiles[2].drawTile.wasDrawn);
		game.Click("LargeClearButton");
		Assert.False(field.tiles[2].drawTile.wasDrawn);
		Assert.False(Opened(WindowType.DifficultyWindow));
		// One clear has already happened, so this loop brings the total to
		// clearsToReduceDifficulty, and only the last clear makes the offer.
		for (int i = 1; i < Settings.clearsToReduceDifficulty; i++)
			game.Click("LargeClearButton");
		Assert.True(Opened(WindowType.DifficultyWindow));
		Assert.Equal((string)Strings.Get("ReduceDifficulty"), game.Text("DifficultyWindow/Back/Message"));
		Assert.True(P.difficultyReduceShown);

		WindowsManager.HideAllWindows(true);
		game.Wait(1);
		game.Key("Escape");
		game.Wait(1);
		Assert.True(Opened(WindowType.PauseWindow));

		WindowsManager.HideAllWindows(true);
		// With every hint used, the hint button opens the store instead, and the label reads 0.
		P.usedHintsCount = P.hintsCount;
		game.Click("HintButton");
		Assert.True(Opened(WindowType.StoreWindow));
		Assert.False(Opened(WindowType.UseHintWindow));
		Assert.Equal("0", game.Text("HintButton/HintsLabel"));
		// Easy is set back for later tests.
		Settings.difficulty = Difficulty.Easy;
	}

	[Fact]
	public void NextIntoALockedPageShowsTheMessageThenPages()
	{
		Fresh();
		Play(49);
		// WinWindow is shown without a real win. Next leads to a locked level, so its message
		// appears, then Pages, and currentLevelId stays 49.
		WindowsManager.ShowWindow(WindowType.WinWindow);
		game.Wait(1);
		game.Click("WinWindow/NextButton", 2);
		Assert.Equal(SceneType.Level, App.currentScene);
		Assert.Equal((string)Strings.Get("LevelLocked"), game.Text("MessageWindow/Back/Message"));
		game.Click("MessageWindow/OkButton", 2);
		Assert.Equal(SceneType.Pages, App.currentScene);
		Assert.Equal(49, P.currentLevelId);
	}

	/// <summary>After a win Escape acts as the mask tap; the win's board is taken as complete.</summary>
	void Mask()
	{
		WindowsManager.HideAllWindows(true);
		game.Wait(1);
		// complete is forced because no board was actually won.
		Level.instance.game.complete = true;
		game.Key("Escape");
		game.Wait(1);
	}

	[Fact]
	public void MaskTapCountsTowardReviewAndOffersHarderDifficulty()
	{
		Fresh();
		Play(492);
		// The pure run sits at the threshold and the review countdown is one short, so a single
		// mask tap triggers both the review and the offer to raise difficulty.
		P.pureLevelsCount = Settings.pursToIncreaseDifficulty;
		P.levelsToReview = P.levelsCountToReview - 1;
		Mask();
		Assert.True(Opened(WindowType.WinWindow));
		Assert.True(Opened(WindowType.ReviewWindow));
		// Showing the review resets the countdown to 0.
		Assert.Equal(0, P.levelsToReview);
		Assert.True(Opened(WindowType.DifficultyWindow));
		Assert.Equal((string)Strings.Get("IncreaseDifficulty"), game.Text("DifficultyWindow/Back/Message"));
		Assert.True(P.difficultyIncreaseShown);

		// A second tap: the increase flag now blocks the offer, there is no review, and the
		// countdown climbs to 1.
		Mask();
		Assert.True(Opened(WindowType.WinWindow));
		Assert.False(Opened(WindowType.ReviewWindow));
		Assert.False(Opened(WindowType.DifficultyWindow));
		Assert.Equal(1, P.levelsToReview);

		P.difficultyIncreaseShown = false;
		P.reviewNeverShowAgain = true;
		P.levelsToReview = P.levelsCountToReview - 1;
		// On Hard no increase is offered, and reviewNeverShowAgain blocks the review without
		// advancing the countdown.
		Settings.difficulty = Difficulty.Hard;
		Mask();
		Assert.False(Opened(WindowType.DifficultyWindow));
		Assert.False(Opened(WindowType.ReviewWindow));
		Assert.Equal(P.levelsCountToReview - 1, P.levelsToReview);

		Settings.difficulty = Difficulty.Easy;
		// One short of the threshold on Easy: no offer.
		P.pureLevelsCount = Settings.pursToIncreaseDifficulty - 1;
		Mask();
		Assert.False(Opened(WindowType.DifficultyWindow));
	}

	void ShowReview()
	{
		WindowsManager.HideAllWindows(true);
		WindowsManager.ShowWindow(WindowType.ReviewWindow);
		game.Wait(1);
	}

	[Fact]
	public void ReviewWindowLaterNoAndReview()
	{
		Fresh();
		game.Show(SceneType.Menu);
		// Each Later raises levelsCountToReview, first to 10, then to 15, where it stays.
		foreach (int expected in new int[] { 10, 15, 15 })
		{
			ShowReview();
			game.Click("ReviewWindow/LaterButton");
			Assert.Equal(expected, P.levelsCountToReview);
			Assert.False(P.reviewNeverShowAgain);
		}
		// A new Profile's Load reads back the saved value, which shows that Later persists it.
		Profile saved = new Profile();
		saved.Load();
		Assert.Equal(15, saved.levelsCountToReview);

		ShowReview();
		// No sets reviewNeverShowAgain and closes the window.
		game.Click("ReviewWindow/NoButton");
		Assert.True(P.reviewNeverShowAgain);
		Assert.False(Opened(WindowType.ReviewWindow));

		// On a reset profile, Review opens the store URL from Settings and also sets
		// reviewNeverShowAgain.
		Fresh();
		ShowReview();
		game.Output();
		game.Click("ReviewWindow/ReviewButton");
		// The fixture's output records the OpenURL call with its address.
		Assert.Contains("OpenURL: " + Settings.googlePlayUrl, game.Output());
		Assert.True(P.reviewNeverShowAgain);
	}
}
