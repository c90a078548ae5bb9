/*
 * Exercises app-wide components through the shared game fixture: touches emulated from mouse and
 * keyboard, palette and colour-scheme tinting, canvas scaling by screen height, the sound-effect
 * pool, music fading, and bezier drawing into a tile's dot path. Each test sets input or settings,
 * advances frames or seconds on the fixture, and then reads component state, sometimes through
 * reflection on private fields. Tests that change global settings such as resolution, sound or
 * music set them back at the end, so later tests in the same collection start from the usual
 * values.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The "Game" collection makes xUnit run these tests one at a time against one shared GameFixture,
/// which matters because they share static state such as TouchManager.touches and Settings.
/// </summary>
[Collection("Game")]
public class ComponentsTests
{
	readonly GameFixture game;

	public ComponentsTests(GameFixture game)
	{
		this.game = game;
	}

	/// <summary>
	/// Looked up again on every access instead of being cached in a field.
	/// </summary>
	static SoundManager Sounds
	{
		get { return Host.Find("App").GetComponent<SoundManager>(); }
	}

	[Fact]
	public void TouchManagerTurnsTheMouseIntoTouchesEachFrame()
	{
		game.Show(SceneType.Menu);
		Assert.Empty(TouchManager.touches);
		Input.SetMousePosition(new Vector2(100, 200));
		Input.SetMouseButton(0, true);
		// Touches are rebuilt once per frame, so each input change needs a frame before it shows
		// in TouchManager.touches.
		game.Frames(1);
		TouchData touch = Assert.Single(TouchManager.touches);
		Assert.Equal((0, TouchPhase.Began, new Vector3(100, 200, 0)), (touch.fingerId, touch.phase, touch.position));
		Input.SetMousePosition(new Vector2(150, 260));
		game.Frames(1);
		touch = Assert.Single(TouchManager.touches);
		Assert.Equal((TouchPhase.Moved, new Vector3(150, 260, 0)), (touch.phase, touch.position));
		Input.SetMouseButton(0, false);
		game.Frames(1);
		// After release the touch stays for one frame in the Ended phase; only the frame after
		// that empties the list.
		Assert.Equal(TouchPhase.Ended, Assert.Single(TouchManager.touches).phase);
		game.Frames(1);
		Assert.Empty(TouchManager.touches);

		// Left Alt held at a point, then a press: a second finger mirrored through that point.
		Input.SetMousePosition(new Vector2(500, 500));
		Input.SetKey(KeyCode.LeftAlt, true);
		game.Frames(1);
		Input.SetMousePosition(new Vector2(530, 490));
		Input.SetMouseButton(0, true);
		game.Frames(1);
		Input.SetMouseButton(0, false);
		Input.SetKey(KeyCode.LeftAlt, false);
		// Alt was held at (500,500) and the press came at (530,490), so the mirrored finger lands
		// at 2·(500,500) − (530,490) = (470,510) and gets finger id 1.
		Assert.Equal(new[] { new Vector3(530, 490, 0), new Vector3(470, 510, 0) }, TouchManager.touches.Select(t => t.position));
		Assert.Equal(new[] { 0, 1 }, TouchManager.touches.Select(t => t.fingerId));
		game.Frames(1);
		// Both fingers end together on the frame after release.
		Assert.Equal(2, TouchManager.touches.Count(t => t.phase == TouchPhase.Ended));
		// Releasing ends the pinch: the next press is one finger.
		Input.SetMouseButton(0, true);
		game.Frames(1);
		Input.SetMouseButton(0, false);
		// Two frames: one to report Ended, one to clear the list.
		game.Frames(2);
		Assert.Empty(TouchManager.touches);
	}

	[Fact]
	public void PaletteTintsMenuButtonsAtAwakeAndTheSchemeRecoloursThemAtStart()
	{
		// The Light scheme is set first so the scheme colours compared below are known.
		Settings.colorScheme = ColorScheme.Light;
		game.Show(SceneType.Menu);
		Assert.Equal(Settings.GetColor("green"), game.Find("Menu/UiCanvas/Panel/PlayButton").GetComponent<Image>().color);

		// An instantiated active object runs Awake at once but Start only before its next frame,
		// so the palette tint can be read before the scheme recolours it.
		GameObject buttons = Object.Instantiate(Resources.Load<GameObject>("UI/Components/SocialButtons"));
		Image about = buttons.transform.GetChild(0).GetComponent<Image>();
		Assert.Equal(UIPalette.GetColor("Menu_AboutButton"), about.color);
		Assert.Equal(new Color(0xF2 / 255f, 0x72 / 255f, 0x96 / 255f), about.color);
		game.Frames(1);
		Assert.Equal(Settings.GetColor("magenta"), about.color);
		Object.Destroy(buttons);
	}

	[Fact]
	public void UIScalerScalesCanvasesByScreenHeight()
	{
		// Each case gives a screen height, the expected scale mode and the expected factor. The
		// width is height*9/16 in integer maths, so 1000 tall gives 562 wide and expects
		// ConstantPixelSize at 0.5.
		var cases = new[] { (1920, CanvasScaler.ScaleMode.ConstantPixelSize, 1f), (1000, CanvasScaler.ScaleMode.ConstantPixelSize, 0.5f), (700, CanvasScaler.ScaleMode.ScaleWithScreenSize, 3f) };
		try
		{
			foreach (var (height, mode, factor) in cases)
			{
				Screen.SetResolution(height * 9 / 16, height, true);
				GameObject canvas = new GameObject("Canvas");
				CanvasScaler scaler = canvas.AddComponent<CanvasScaler>();
				// ConstantPhysicalSize is a mode that no case expects, so every assert proves that
				// UIScaler rewrote it.
				scaler.uiScaleMode = CanvasScaler.ScaleMode.ConstantPhysicalSize;
				scaler.scaleFactor = 3f;
				canvas.AddComponent<UIScaler>();
				game.Frames(1);
				Assert.Equal((mode, factor), (scaler.uiScaleMode, scaler.scaleFactor));
				Object.Destroy(canvas);
			}
		}
		finally
		{
			// This runs even when a case fails, so later tests get the portrait 1080 by 1920
			// screen back.
			Screen.SetResolution(1080, 1920, true);
		}
	}

	[Fact]
	public void SoundEffectsPlayFromAPoolThatGrowsWhenAllAreBusy()
	{
		SoundManager.soundEnabled = true;
		game.Show(SceneType.Menu);
		// Reads the private soundAudioSources list by reflection. The later check counts playing
		// sources in this same list object.
		List<AudioSource> pool = (List<AudioSource>)typeof(SoundManager).GetField("soundAudioSources", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Sounds);
		for (int i = 0; i < 30; i++)
			SoundManager.PlaySoundFX(SoundFX.Tap);
		game.Frames(2);
		// At least 30 playing taps can only hold if the pool has grown to 30 or more sources.
		Assert.True(pool.Count(s => s.isPlaying && s.clip.name == "sound_tap") >= 30);

		// With sound off, the tap requested below must start nothing, so no source in the pool
		// plays.
		SoundManager.soundEnabled = false;
		game.Wait(0.5f);
		SoundManager.PlaySoundFX(SoundFX.Tap);
		game.Frames(2);
		Assert.DoesNotContain(pool, s => s.isPlaying);
		// Sound is switched back on for later tests.
		SoundManager.soundEnabled = true;
	}

	[Fact]
	public void MusicLoadsAtStartPausesWhenOffAndFadesBackWhenOn()
	{
		// Music plays on the App object's own AudioSource, apart from the effect pool.
		AudioSource music = Host.Find("App").GetComponent<AudioSource>();
		try
		{
			SoundManager.musicEnabled = true;
			game.Wait(0.5f);
			Assert.Equal("music_1", music.clip.name);
			Assert.True(music.isPlaying && music.loop);
			Assert.Equal(1f, music.volume);

			SoundManager.musicEnabled = false;
			// The preference is written as soon as the flag is set, before any frame passes.
			Assert.Equal("Off", PlayerPrefs.GetString("Music"));
			game.Wait(0.15f);
			// The volume is midway at 0.15 s. By 0.4 s it has reached 0 and playback has paused,
			// while the clip stays loaded.
			Assert.InRange(music.volume, 0.2f, 0.8f);
			game.Wait(0.25f);
			Assert.False(music.isPlaying);
			Assert.Equal(0f, music.volume);
			Assert.Equal("music_1", music.clip.name);

			// Turning music back on resumes playback at once and raises the volume back to 1 over
			// a similar span.
			SoundManager.musicEnabled = true;
			Assert.Equal("On", PlayerPrefs.GetString("Music"));
			game.Wait(0.15f);
			Assert.True(music.isPlaying);
			Assert.InRange(music.volume, 0.2f, 0.8f);
			game.Wait(0.25f);
			Assert.Equal(1f, music.volume);
		}
		finally
		{
			SoundManager.musicEnabled = true;
		}
	}

	/// <summary>The dots a drawn bezier leaves on a tile's path, for a curve given in tile units.</summary>
	static List<Vector2> DrawnBezier(string curve)
	{
		// Sets up a 330-pixel square tile with a 10-pixel brush placed every 10 pixels. The pixel
		// and brush buffers are sized to match, and only path is read afterwards. Curve points are
		// in tile units, so 1 maps to 330 px.
		Drawing drawing = new Drawing { size = 330, width = 330, height = 330, brushSize = 10, brushDistance = 10 };
		drawing.pixels = new Color32[330 * 330];
		drawing.brushPixels = new Color32[10 * 10];
		drawing.path = new List<Vector2>();
		drawing.DrawShape(new BezierShapeInfo(JSON.Parse(curve)));
		return drawing.path;
	}

	[Fact]
	public void DrawnBezierDotsAreEvenlySpacedAlongTheCurve()
	{
		// A straight bezier whose control points bunch at its start: 330 px long, 33 dots 10 px apart
		// (the last, at the tile's edge, is left off the path).
		List<Vector2> line = DrawnBezier("{\"x1\":0,\"y1\":0.5,\"x2\":0.05,\"y2\":0.5,\"x3\":0.1,\"y3\":0.5,\"x4\":1,\"y4\":0.5}");
		// 330 px at 10 px gives 33 dots; the one on the edge is dropped, leaving 32. Dot i sits at
		// x = 10(i+1) and y = 0.5·330 = 165. The control points bunched near the start would crowd
		// dots there unless spacing follows the length of the curve.
		Assert.Equal(32, line.Count);
		for (int i = 0; i < line.Count; i++)
		{
			Assert.Equal(10f * (i + 1), line[i].x, 0.05f);
			Assert.Equal(165f, line[i].y, 0.01f);
		}

		// A quarter circle of radius 330 about the tile's corner: length 518.4, so 52 dots 9.97 apart.
		List<Vector2> arc = DrawnBezier("{\"x1\":1,\"y1\":0,\"x2\":1,\"y2\":0.5523,\"x3\":0.5523,\"y3\":1,\"x4\":0,\"y4\":1}");
		// 52 equal steps, with the end point at (0,330) dropped as in the line case, leave 51
		// dots.
		Assert.Equal(51, arc.Count);
		// 330·π/2/52 ≈ 9.97 px per step.
		float step = 330f * Mathf.PI / 2f / 52f;
		// Starting from the curve's first point (330,0) means the first dot's spacing is checked
		// too.
		Vector2 prev = new Vector2(330, 0);
		foreach (Vector2 dot in arc)
		{
			// The radius gets a 0.2 px tolerance because a cubic only approximates a circle.
			Assert.Equal(330f, dot.magnitude, 0.2f);
			Assert.Equal(step, Vector2.Distance(prev, dot), 0.05f);
			prev = dot;
		}
	}
}
