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
		WindowsManager.HideAllWindows(true);
		game.Wait(0.5f);
		game.Output();
		ShowAndClose();
		Assert.DoesNotContain("Exception", game.Output());
	}

	void ShowAndClose()
	{
		FieldInfo ends = typeof(Window).GetField("endPositions", BindingFlags.NonPublic | BindingFlags.Instance);
		foreach (WindowType type in Enum.GetValues(typeof(WindowType)))
		{
			Window window = WindowsManager.ShowWindow(type);
			game.Frames(2);
			Vector3[] moving = window.parts.Select(p => p.localPosition).ToArray();
			game.Key("Escape");
			Assert.True(WindowsManager.IsWindowOpened(type), type + " closed before its show completed");
			game.Wait(1);
			Vector3[] end = (Vector3[])ends.GetValue(window);
			Assert.Equal(end, window.parts.Select(p => p.localPosition).ToArray());
			Assert.NotEqual(end, moving);
			game.Click(type + "/Background");
			// The win window ignores its backdrop and the back key.
			if (type == WindowType.WinWindow)
				game.Key("Escape");
			game.Wait(1);
			Assert.Equal(type == WindowType.WinWindow, WindowsManager.IsWindowOpened(type));
			Assert.Equal(type == WindowType.WinWindow, game.Find("Windows/" + type) != null);
			WindowsManager.HideAllWindows(true);
			game.Wait(0.5f);
		}
	}
}
