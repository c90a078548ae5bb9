/*
 * Plays the demo scene through the fixture's simulated strokes, clicks and key presses. It covers
 * hints moving from tile to tile, winning and replaying, clearing and the difficulty offer, and
 * every control in the pause window. StartDemo fixes the settings, resets the profile and
 * dismisses the opening message, so each test starts on the same board. The Active, Tile and
 * NotePlaying helpers read active scene objects, the game's tile list and the private sound pool.
 * Strokes are given in screen coordinates.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[Collection("Game")]
public class DemoTests
{
	// Screen strokes along the demo's hidden tiles (Tile3 top right, Tile0 bottom left, Tile1 bottom right).
	static readonly Vector2[] Tile3Stroke = { new Vector2(540, 1537), new Vector2(1040, 1033) };
	static readonly Vector2[] Tile0Stroke = { new Vector2(40, 1033), new Vector2(540, 533) };
	static readonly Vector2[] Tile1Stroke = { new Vector2(540, 533), new Vector2(1040, 1033) };
	/// <summary>
	/// Runs Tile0Stroke, then Tile1Stroke, then Tile3Stroke backwards, all in one drag, so a single
	/// gesture can lock all three hidden tiles.
	/// </summary>
	static readonly Vector2[] WholeStroke = { new Vector2(40, 1033), new Vector2(540, 533), new Vector2(1040, 1033), new Vector2(540, 1537) };

	readonly GameFixture game;

	public DemoTests(GameFixture game)
	{
		this.game = game;
	}

	/// <summary>A fresh profile on the demo, past its message window.</summary>
	void StartDemo(Difficulty difficulty = Difficulty.Easy)
	{
		// Scheme, language and sound are fixed so texts and note playback compare the same way in
		// every test.
		Settings.colorScheme = ColorScheme.Light;
		Localizing.currentLanguage = "en";
		Settings.difficulty = difficulty;
		SoundManager.soundEnabled = true;
		ProfilesManager.currentProfile.Reset();
		game.Show(SceneType.Demo);
		// The message window opens with the scene. After OK, completelyHidden confirms that no
		// window is left over the board.
		Assert.Equal(Strings.Get("DemoMessage"), game.Text("MessageWindow/Back/Message"));
		game.Click("MessageWindow/OkButton");
		Assert.True(WindowsManager.completelyHidden);
	}

	static bool Active(string name)
	{
		// Matches by object name only, so any active object with that name counts.
		return Host.Active().Any(o => o.name == name);
	}

	static Tile Tile(int i)
	{
		return Game.instance.tiles[i];
	}

	static bool NotePlaying()
	{
		SoundManager sounds = Host.Find("App").GetComponent<SoundManager>();
		// Uses the same reflection read of the private pool as the component tests.
		List<AudioSource> pool = (List<AudioSource>)typeof(SoundManager).GetField("soundAudioSources", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sounds);
		// Notes are recognised by the clip-name prefix, so any note clip counts.
		return pool.Any(s => s.isPlaying && s.clip.name.StartsWith("sound_note_"));
	}

	[Fact]
	public void DemoHintsEachTileInTurnAndItsWinLeadsToPages()
	{
		StartDemo();
		// There is one indicator per hidden tile, 0, 1 and 3. The indices are sorted so the order
		// in which they were spawned does not matter.
		Assert.Equal(3, Host.Active().Count(o => o.name == "AccuracyIndicatorSource(Clone)"));
		Assert.Equal(new[] { 0, 1, 3 }, Host.Active().Select(o => o.GetComponent<AccuracyIndicator>()).Where(a => a != null).Select(a => Game.instance.tiles.IndexOf(a.tile)).OrderBy(i => i));
		// Only one hint object is active at a time: DemoTile4 before the first stroke, then
		// DemoTile1, then DemoTile2.
		Assert.True(Active("DemoTile4") && !Active("DemoTile1"));

		game.Draw(Tile3Stroke);
		// After 0.05 s, tile 3 has locked and played a note while the other hidden tiles are still
		// open.
		game.Wait(0.05f);
		Assert.True(Tile(3).locked && !Tile(0).locked && !Tile(1).locked);
		Assert.True(NotePlaying());
		// A full second gives the hint time to move on.
		game.Wait(1);
		Assert.True(Active("DemoTile1") && !Active("DemoTile4"));
		game.Draw(Tile0Stroke);
		game.Wait(1);
		Assert.True(Tile(0).locked && Active("DemoTile2") && !Active("DemoTile1"));

		Demo demo = game.Find("Demo").GetComponent<Demo>();
		// The positions are captured before the win, so the slide offsets checked below are
		// relative to them.
		Vector3 top = demo.topButtons.transform.localPosition, bottom = demo.bottomButtons.transform.localPosition;
		game.Draw(Tile1Stroke);
		game.Wait(1.5f);
		Assert.True(ProfilesManager.currentProfile.demoCompleted);
		Assert.False(Active("DemoTile2"));
		// The win moves the top buttons up 300 and the bottom buttons down 380 in local units.
		Assert.Equal(top + new Vector3(0, 300, 0), demo.topButtons.transform.localPosition);
		Assert.Equal(bottom + new Vector3(0, -380, 0), demo.bottomButtons.transform.localPosition);
		Assert.NotNull(game.Find("Demo/UiCanvas/Mask"));
		// The continue text starts fully opaque. After 4.5 s it has dimmed below 0.6, and a second
		// later it has brightened again, which shows a blink rather than a one-way fade.
		Assert.Equal(1f, demo.continueText.canvasRenderer.GetAlpha());
		Assert.Equal(1f, demo.continueText.color.a);
		game.Wait(4.5f);
		float faded = demo.continueText.color.a;
		Assert.True(faded < 0.6f, "blink faded to " + faded);
		game.Wait(1);
		Assert.True(demo.continueText.color.a > faded);

		// Tapping the mask opens WinWindow with the demo text and puts the top buttons back where
		// they were.
		game.Click("Mask");
		Assert.Equal(Strings.Get("DemoComplete"), game.Text("WinWindow/Back/CompleteLabel"));
		Assert.Equal(top, demo.topButtons.transform.localPosition);
		game.Click("WinWindow/NextButton", 2);
		Assert.Equal(SceneType.Pages, App.currentScene);
	}

	[Fact]
	public void WinFadesLinesOutReplayFadesThemInAndExitGoesToMenu()
	{
		StartDemo();
		SpriteRenderer line = game.Find("Game/Frame/FrameLineH1").GetComponent<SpriteRenderer>();
		game.Draw(WholeStroke);
		// Three tiles lock 0.2 s apart; 0.4 s after the last one the lines fade over 0.4 s.
		game.Wait(0.95f);
		// The checkpoints at 0.95, 1.2 and 1.5 s fall before, during and after the fade.
		Assert.Equal(1f, line.color.a);
		game.Wait(0.25f);
		Assert.InRange(line.color.a, 0.01f, 0.5f);
		game.Wait(0.3f);
		Assert.Equal(0f, line.color.a);
		// linesFactor stays at 1 through the win; only the line sprites' alpha fades.
		Assert.Equal(1f, Game.instance.linesFactor);

		game.Click("Mask");
		game.Click("WinWindow/ReplayButton", 0);
		Assert.True(Game.instance.tiles.All(t => !t.locked) && !Game.instance.complete);
		// Replay unlocks every tile and restarts linesFactor from 0. The line alpha follows it
		// back up to 1 within 0.5 s, and the first hint returns.
		Assert.Equal(0f, Game.instance.linesFactor);
		game.Wait(0.2f);
		Assert.InRange(Game.instance.linesFactor, 0.7f, 0.99f);
		Assert.InRange(line.color.a, 0.7f, 0.99f);
		game.Wait(0.3f);
		Assert.Equal(1f, Game.instance.linesFactor);
		Assert.Equal(1f, line.color.a);
		Assert.True(Active("DemoTile4") && !Active("WinWindow"));

		game.Draw(WholeStroke);
		game.Wait(1.5f);
		game.Click("Mask");
		game.Click("WinWindow/ExitButton", 2);
		Assert.Equal(SceneType.Menu, App.currentScene);
	}

	[Fact]
	public void ClearWipesUnlockedTilesAndFiveClearsOffEasyOfferDifficultyOnce()
	{
		// Normal difficulty, so that clears count toward the offer to reduce it. The last block
		// shows that Easy never makes the offer.
		StartDemo(Difficulty.Normal);
		game.Draw(Tile0Stroke);
		// Across tile 3 against its line: as many pixels as the shape, in the wrong place.
		game.Draw(new Vector2(560, 1056), new Vector2(1024, 1520));
		game.Wait(0.5f);
		// The wrong stroke leaves tile 3 unlocked and marked needClear, and the hint switches to
		// DemoClear.
		Assert.True(Tile(0).locked && !Tile(3).locked && Tile(3).drawTile.needClear);
		Assert.True(Active("DemoClear") && !Active("DemoTile4"));
		game.Click("LargeClearButton");
		// Clearing wipes only the unlocked tile; tile 0 stays locked.
		Assert.True(Tile(0).locked && !Tile(3).drawTile.wasDrawn && !Tile(3).drawTile.needClear);
		Assert.True(Active("DemoTile4") && !Active("DemoClear"));

		// One clear above plus three here makes four with no offer. The fifth clear, just below,
		// shows DifficultyWindow and sets difficultyReduceShown.
		Assert.Equal(0, ClearsUntilOffer(3));
		game.Draw(new Vector2(700, 1300), new Vector2(760, 1300));
		game.Click("LargeClearButton");
		Assert.Equal(Strings.Get("ReduceDifficulty"), game.Text("DifficultyWindow/Back/Message"));
		Assert.True(ProfilesManager.currentProfile.difficultyReduceShown);

		// A new demo counts afresh, but the offer was already made to this profile.
		game.Show(SceneType.Demo);
		game.Click("MessageWindow/OkButton");
		// Show without StartDemo keeps this profile, so difficultyReduceShown is still set and six
		// more clears bring no offer.
		Assert.Equal(0, ClearsUntilOffer(6));

		// StartDemo gives a reset profile, but on Easy six clears still bring no offer.
		StartDemo(Difficulty.Easy);
		Assert.Equal(0, ClearsUntilOffer(6));
	}

	/// <summary>Draws a scribble and clears, count times; how many clears showed DifficultyWindow.</summary>
	int ClearsUntilOffer(int count)
	{
		// Offers are counted rather than stopping at the first, so a repeated offer shows up as a
		// number above 1.
		int offers = 0;
		for (int i = 0; i < count; i++)
		{
			game.Draw(new Vector2(700, 1300), new Vector2(760, 1300));
			game.Click("LargeClearButton");
			if (Active("DifficultyWindow"))
				offers++;
		}
		return offers;
	}

	[Fact]
	public void PauseWindowContinuesCyclesSettingsRestartsAndExits()
	{
		StartDemo(Difficulty.Easy);
		// Escape opens the pause window; the one-second wait gives it time to open.
		game.Key("Escape");
		game.Wait(1);
		Assert.True(Active("PauseWindow"));
		game.Click("PauseWindow/ContinueButton");
		Assert.True(WindowsManager.completelyHidden);

		// The menu button in the top bar opens the same pause window.
		game.Click("Demo/UiCanvas/Panel/TopButtons/MenuButton");
		Assert.True(Active("PauseWindow"));
		Difficulty[] cycle = new Difficulty[3];
		for (int i = 0; i < 3; i++)
		{
			// Each click moves to the next difficulty, Normal then Hard then back to Easy, and the
			// latest choice is saved in PlayerPrefs.
			game.Click("PauseWindow/DifficultyButton", 0);
			cycle[i] = Settings.difficulty;
		}
		Assert.Equal(new[] { Difficulty.Normal, Difficulty.Hard, Difficulty.Easy }, cycle);
		Assert.Equal("Easy", PlayerPrefs.GetString("Difficulty"));

		// The active scheme button is the one for the current scheme. Clicking it switches the
		// scheme and swaps which button is active.
		game.Click("PauseWindow/ColorsLightButton");
		Assert.Equal(ColorScheme.Dark, Settings.colorScheme);
		Assert.True(Active("ColorsDarkButton") && !Active("ColorsLightButton"));
		game.Click("PauseWindow/ColorsDarkButton");
		Assert.Equal(ColorScheme.Light, Settings.colorScheme);

		// The music and sound On/Off buttons work the same way: the shown button matches the
		// current state, and clicking it toggles that state.
		game.Click("PauseWindow/MusicOnButton");
		Assert.False(SoundManager.musicEnabled);
		game.Click("PauseWindow/MusicOffButton");
		Assert.True(SoundManager.musicEnabled);
		game.Click("PauseWindow/SoundOnButton");
		Assert.False(SoundManager.soundEnabled);
		game.Click("PauseWindow/SoundOffButton");
		Assert.True(SoundManager.soundEnabled);

		game.Click("PauseWindow/LanguageButton");
		int ru = Localizing.availableLanguages.IndexOf("ru");
		// The languages window names its first entry LanguageButton and the rest ItemN, so the
		// path depends on where "ru" sits in availableLanguages.
		game.Click("PauseLanguagesWindow/" + (ru == 0 ? "LanguageButton" : "Item" + ru));
		Assert.Equal("ru", Localizing.currentLanguage);
		Assert.Equal(Strings.Get("DemoTitle"), game.Text("Demo/UiCanvas/Panel/LevelTitle"));
		Assert.Equal(Strings.Get("Restart"), game.Text("PauseWindow/RestartButton/RestartLabel"));
		// Setting currentLanguage directly refreshes texts that are already shown, which the
		// English title confirms.
		Localizing.currentLanguage = "en";
		Assert.Equal("How to play", game.Text("Demo/UiCanvas/Panel/LevelTitle"));
		game.Click("PauseWindow/ContinueButton");

		game.Draw(Tile3Stroke);
		// A scribble in tile 0 that does not lock it, so Restart has both a locked tile and a
		// drawn tile to undo.
		game.Draw(new Vector2(100, 700), new Vector2(200, 700));
		game.Wait(0.5f);
		Assert.True(Tile(3).locked && Tile(0).drawTile.wasDrawn);
		game.Key("Escape");
		game.Wait(1);
		game.Click("PauseWindow/RestartButton");
		Assert.True(WindowsManager.completelyHidden);
		// drawTile can be null, so those tiles are checked only for being unlocked.
		Assert.True(Game.instance.tiles.All(t => !t.locked && (t.drawTile == null || !t.drawTile.wasDrawn)));
		Assert.True(Active("DemoTile4"));

		game.Key("Escape");
		game.Wait(1);
		game.Click("PauseWindow/ExitButton", 2);
		Assert.Equal(SceneType.Menu, App.currentScene);
	}

	[Fact]
	public void DifficultyWindowSetsTheAccuracyALevelLocksTo()
	{
		// Starts on Normal; the window below changes the difficulty.
		Settings.difficulty = Difficulty.Normal;
		ProfilesManager.currentProfile.Reset();
		// Level 2 is not a training level, so the difficulty setting decides its accuracy
		// threshold.
		ProfilesManager.currentProfile.currentLevelId = 2;
		Assert.False(ProfilesManager.currentProfile.currentLevelInfo.isTraining);
		game.Show(SceneType.Level);
		// A reset profile is shown page help first; closing it leaves the board free.
		game.Click("PageHelpWindow/Back/CloseButton");
		Tile hidden = Game.instance.tiles[2];
		// Level 2's hidden top-left tile holds a line from its centre to its top-right corner; this
		// stroke runs back along the top edge and scores about 0.48: over Easy's 0.40, under Normal's and Hard's.
		Vector2[] sloppy = { new Vector2(288, 1288), new Vector2(540, 1540), new Vector2(230, 1540) };

		// DifficultyWindow is opened directly here, not reached through clears.
		WindowsManager.ShowWindow(WindowType.DifficultyWindow);
		game.Wait(1);
		game.Click("DifficultyWindow/DifficultyHardButton");
		Assert.Equal(Difficulty.Hard, Settings.difficulty);
		Assert.Equal("Hard", PlayerPrefs.GetString("Difficulty"));
		game.Draw(sloppy);
		game.Wait(0.5f);
		Assert.False(hidden.locked);
		// Hard rejects the stroke: the tile stays unlocked and waits for a clear.
		Assert.True(hidden.drawTile.needClear);

		// The clear wipes the failed drawing so the same stroke can be tried again on Easy.
		game.Click("LargeClearButton");
		WindowsManager.ShowWindow(WindowType.DifficultyWindow);
		game.Wait(1);
		game.Click("DifficultyWindow/DifficultyEasyButton");
		Assert.Equal(Difficulty.Easy, Settings.difficulty);
		Assert.Equal("Easy", PlayerPrefs.GetString("Difficulty"));
		game.Draw(sloppy);
		game.Wait(0.5f);
		Assert.True(hidden.locked);

		// Training level 492 has the same tiles and keeps its own, looser accuracy whatever the difficulty.
		Settings.difficulty = Difficulty.Hard;
		ProfilesManager.currentProfile.currentLevelId = 492;
		game.Show(SceneType.Level);
		// HideAllWindows(true) dismisses the page help without a click.
		WindowsManager.HideAllWindows(true);
		game.Draw(sloppy);
		game.Wait(0.5f);
		Assert.True(Game.instance.tiles[2].locked);
		// Difficulty is set back to Easy and the menu shown, so later tests do not start inside a
		// level.
		Settings.difficulty = Difficulty.Easy;
		game.Show(SceneType.Menu);
	}
}
