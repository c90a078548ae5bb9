/*
 * Boots the game through Host, waits, then reads standard input until it ends, a quit line arrives
 * or Engine.quitRequested is set. Each non-blank line is echoed and its first word picks the Host
 * call that gets the rest of the line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>Starts the game and plays the commands read from standard input, one a line.</summary>
public static class Program
{
	public static void Main()
	{
		Host.Boot();
		Host.Wait(2);
		string line;
		while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			Console.WriteLine("> " + line);
			// The text after the command word, trimmed, so "click   A/B " gives "A/B".
			string arg = line.Trim().Substring(words[0].Length).Trim();
			switch (words[0])
			{
				case "wait": Host.Wait(float.Parse(arg, CultureInfo.InvariantCulture)); break;
				case "click":
					if (!Host.Click(arg))
						Console.WriteLine("no active interactable button at " + arg);
					break;
				case "key": Host.Key(arg); break;
				case "draw":
					List<Vector2> points = new List<Vector2>();
					// Numbers are taken in pairs as points, so "draw 1 2 3" gives only (1, 2) and
					// drops the 3.
					for (int i = 1; i + 1 < words.Length; i += 2)
						points.Add(new Vector2(float.Parse(words[i], CultureInfo.InvariantCulture), float.Parse(words[i + 1], CultureInfo.InvariantCulture)));
					Host.Draw(points.ToArray());
					break;
				case "screen": Console.Write(Host.Dump()); break;
				case "quit": return;
				default: Console.WriteLine("commands: wait S, click PATH, key NAME, draw X1 Y1 X2 Y2 ..., screen, quit"); break;
			}
		}
	}
}
