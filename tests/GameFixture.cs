using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The game booted once per run through the host, as the example starts it (App keeps static
/// state), on a fresh temporary persistentDataPath. Printed lines are collected for Output().
/// </summary>
public class GameFixture
{
	public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "drawtile-tests-" + Guid.NewGuid().ToString("N"));
	static readonly StringWriter printed = new StringWriter();
	static bool booted;

	public GameFixture()
	{
		if (booted)
			return;
		booted = true;
		Directory.CreateDirectory(DataPath);
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
		Console.SetOut(TextWriter.Synchronized(printed));
		Host.Boot();
		Host.Wait(2);
	}

	public void Wait(float seconds) { Host.Wait(seconds); }
	public void Frames(int count) { Host.Frames(count); }
	public void Key(string name) { Host.Key(name); }
	public void Draw(params Vector2[] points) { Host.Draw(points); }
	public GameObject Find(string path) { return Host.Find(path); }
	public string Text(string path) { return Host.Find(path).GetComponent<Text>().text; }

	/// <summary>Clicks the button (failing when none is there), then lets 1 s of frames run.</summary>
	public void Click(string path, float wait = 1f)
	{
		Assert.True(Host.Click(path), "no active interactable button at " + path);
		Host.Wait(wait);
	}

	/// <summary>Everything printed since the last call.</summary>
	public string Output()
	{
		string text = printed.ToString();
		printed.GetStringBuilder().Clear();
		return text;
	}
}

[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameFixture>
{
}
