/*
 * Tests window behaviour through WindowsManager. One test opens every window type in turn, checks
 * the slide-in timing against the private end positions, and checks how each window closes. The
 * other checks that a second manager leaves the first in charge and that the open-window stack
 * never holds the same window twice. Each window is hidden and given time to settle before the
 * next one is opened.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[Collection("Game")]
public class WindowsTests
{
	readonly GameFixture game;

	public WindowsTests(GameFixture game)
	{
		this.game = game;
	}

	[Fact]
	public void EveryWindowSlidesInAndClosesByItsBackdropOnceShown()
	{
		game.Show(SceneType.Demo);
		// Clears the windows the demo opens, then drains the output, so only exceptions raised by
		// the loop below can fail the check.
		WindowsManager.HideAllWindows(true);
		game.Wait(0.5f);
		game.Output();
		ShowAndClose();
		Assert.DoesNotContain("Exception", game.Output());
	}

	[Fact]
	public void ADuplicateManagerLeavesTheFirstAndTheStackHoldsEachShownWindowOnce()
	{
		game.Show(SceneType.Menu);
		new GameObject("Duplicate").AddComponent<WindowsManager>();
		// The added second manager must leave the first one in place with no windows open.
		Assert.Equal(0, WindowsManager.openedWindowsCount);

		WindowsManager.ShowWindow(WindowType.ExitWindow);
		// Showing the same window twice must leave one entry, so a single Escape closes it.
		WindowsManager.ShowWindow(WindowType.ExitWindow);
		game.Wait(1);
		game.Key("Escape");
		game.Wait(1);
		Assert.Equal(0, WindowsManager.openedWindowsCount);
		Assert.Null(game.Find("Windows/ExitWindow"));

		WindowsManager.ShowWindow(WindowType.SettingsWindow);
		// The solo show must close settings, so one Escape leaves nothing open.
		WindowsManager.ShowWindowSolo(WindowType.MessageWindow);
		game.Wait(1);
		Assert.Null(game.Find("Windows/SettingsWindow"));
		game.Key("Escape");
		game.Wait(1);
		Assert.Equal(0, WindowsManager.openedWindowsCount);
	}

	void ShowAndClose()
	{
		// The private end positions that each part slides to.
		FieldInfo ends = typeof(Window).GetField("endPositions", BindingFlags.NonPublic | BindingFlags.Instance);
		foreach (WindowType type in Enum.GetValues(typeof(WindowType)))
		{
			Window window = WindowsManager.ShowWindow(type);
			Vector3[] start = window.parts.Select(p => p.localPosition).ToArray();
			// Sampled 0.15 s into the 0.3 s slide, halfway through.
			game.Wait(0.15f);
			Vector3[] middle = window.parts.Select(p => p.localPosition).ToArray();
			game.Key("Escape");
			// Escape during the slide-in must not close the window.
			Assert.True(WindowsManager.IsWindowOpened(type), type + " closed before its show completed");
			game.Wait(1);
			Vector3[] end = (Vector3[])ends.GetValue(window);
			Assert.Equal(end, window.parts.Select(p => p.localPosition).ToArray());
			for (int i = 0; i < start.Length; i++)
			{
				// Each part comes from off the screen's edge, EaseOutCubic over 0.3 s, starting 0.02 s after the one before it.
				Assert.Contains(Mathf.RoundToInt((start[i] - end[i]).magnitude), new[] { 1080, 1920 });
				// Reverse order delays the last part least. In normal order, part 2 at 0.15 s
				// gives t = (0.15 − 0.04) / 0.3 ≈ 0.367, eased ≈ 1 − 0.633³ ≈ 0.746, checked
				// within ±0.1.
				float t = Mathf.Clamp01((0.15f - 0.02f * (window.showOrder == WindowPartsOrder.Normal ? i : start.Length - 1 - i)) / 0.3f);
				float eased = 1f - (1f - t) * (1f - t) * (1f - t);
				Assert.InRange((start[i] - middle[i]).magnitude / (start[i] - end[i]).magnitude, eased - 0.1f, eased + 0.1f);
			}
			// Any window but the win window must close on a backdrop click.
			game.Click(type + "/Background");
			// The win window ignores its backdrop and the back key.
			if (type == WindowType.WinWindow)
				game.Key("Escape");
			game.Wait(1);
			Assert.Equal(type == WindowType.WinWindow, WindowsManager.IsWindowOpened(type));
			Assert.Equal(type == WindowType.WinWindow, game.Find("Windows/" + type) != null);
			// Hides everything and waits, so the next type opens on an empty stack.
			WindowsManager.HideAllWindows(true);
			game.Wait(0.5f);
		}
	}
}
