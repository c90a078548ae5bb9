using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The game booted once per run through the host, as the example starts it (App keeps static
/// state), on a fresh temporary persistentDataPath. Printed lines and errors are collected for Output().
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
		// No news file there: the news request fails without reaching the network.
		Environment.SetEnvironmentVariable("WWW_FILE_ROOT", DataPath);
		Console.SetOut(TextWriter.Synchronized(printed));
		// Exceptions caught by the engine stand-in are logged to standard error.
		Console.SetError(Console.Out);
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

	/// <summary>Closes every window at once and opens the screen, letting its fade and Start run.</summary>
	public void Show(SceneType scene)
	{
		WindowsManager.HideAllWindows(true);
		App.ShowScene(scene);
		Host.Wait(2);
	}

	/// <summary>Runs the start program (the example host) on its own data folder with the commands
	/// as standard input and environment variables given as NAME=VALUE; returns what it printed.</summary>
	public static string RunExample(string dataPath, string commands, params string[] environment)
	{
		ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "example.dll"));
		info.RedirectStandardInput = true;
		info.RedirectStandardOutput = true;
		info.RedirectStandardError = true;
		info.Environment["PERSISTENT_DATA_PATH"] = dataPath;
		foreach (string variable in environment)
			info.Environment[variable.Split('=')[0]] = variable.Substring(variable.IndexOf('=') + 1);
		using (Process process = Process.Start(info))
		{
			process.StandardInput.Write(commands);
			process.StandardInput.Close();
			string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
			process.WaitForExit();
			return output;
		}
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
