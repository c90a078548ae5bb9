using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Boots the game as its first scene would and drives it: frames, clicks, keys, strokes and a
/// text dump of what is on screen.
/// </summary>
public static class Host
{
	public const int FramesPerSecond = 60;
	/// <summary>Pixels the pointer moves each frame of a stroke.</summary>
	public const float StrokeStep = 12f;

	/// <summary>The boot object: App (its required managers follow) and TouchManager, with the
	/// WindowsManager's backdrop, windows layer and fade as children, built inactive, then activated.</summary>
	public static GameObject Boot()
	{
		GameObject app = new GameObject("App");
		app.SetActive(false);
		app.AddComponent<App>();
		app.AddComponent<TouchManager>();
		WindowsManager windows = app.GetComponent<WindowsManager>();
		windows.background = Child(app, "Background").AddComponent<Image>();
		windows.windowsLayer = Child(app, "Windows").transform;
		windows.fade = Child(app, "Fade").AddComponent<Image>();
		app.SetActive(true);
		return app;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count && !Engine.quitRequested; i++)
			Engine.Frame();
	}

	public static void Wait(float seconds)
	{
		Frames((int)Math.Round(seconds * FramesPerSecond));
	}

	/// <summary>Invokes the onClick of the first active, interactable Button whose path ends with
	/// path; false when there is none.</summary>
	public static bool Click(string path)
	{
		foreach (GameObject obj in Active())
		{
			Button button = obj.GetComponent<Button>();
			if (button != null && button.enabled && button.interactable && Matches(obj, path))
			{
				button.onClick.Invoke();
				return true;
			}
		}
		return false;
	}

	/// <summary>The key is held for one frame, then released for one.</summary>
	public static void Key(KeyCode key)
	{
		Input.SetKey(key, true);
		Frames(1);
		Input.SetKey(key, false);
		Frames(1);
	}

	public static void Key(string name)
	{
		Key((KeyCode)Enum.Parse(typeof(KeyCode), name, true));
	}

	/// <summary>Presses at the first screen point, moves through the others a few pixels a frame,
	/// holds a few frames and releases.</summary>
	public static void Draw(params Vector2[] points)
	{
		Input.SetMousePosition(points[0]);
		Input.SetMouseButton(0, true);
		Frames(1);
		for (int i = 1; i < points.Length; i++)
		{
			Vector2 from = points[i - 1];
			int steps = Math.Max(1, (int)Math.Ceiling(Vector2.Distance(from, points[i]) / StrokeStep));
			for (int s = 1; s <= steps; s++)
			{
				Input.SetMousePosition(Vector2.Lerp(from, points[i], (float)s / steps));
				Frames(1);
			}
		}
		Frames(3);
		Input.SetMouseButton(0, false);
		Frames(1);
	}

	/// <summary>The first active object whose path ends with path, or null.</summary>
	public static GameObject Find(string path)
	{
		foreach (GameObject obj in Active())
			if (Matches(obj, path))
				return obj;
		return null;
	}

	/// <summary>Every active object in hierarchy order, roots first.</summary>
	public static List<GameObject> Active()
	{
		List<GameObject> list = new List<GameObject>();
		foreach (GameObject root in Engine.Roots())
			Collect(root.transform, list);
		return list;
	}

	static void Collect(Transform t, List<GameObject> list)
	{
		if (!t.gameObject.activeSelf)
			return;
		list.Add(t.gameObject);
		for (int i = 0; i < t.childCount; i++)
			Collect(t.GetChild(i), list);
	}

	public static string PathOf(GameObject obj)
	{
		string path = obj.name;
		for (Transform t = obj.transform.parent; t != null; t = t.parent)
			path = t.gameObject.name + "/" + path;
		return path;
	}

	static bool Matches(GameObject obj, string path)
	{
		string full = PathOf(obj);
		return full == path || full.EndsWith("/" + path);
	}

	/// <summary>Every active object, indented by depth, with its text, colour, button state and,
	/// for sprites, the screen position through the camera that renders them.</summary>
	public static string Dump()
	{
		StringBuilder sb = new StringBuilder();
		foreach (GameObject obj in Active())
		{
			int depth = 0;
			for (Transform t = obj.transform.parent; t != null; t = t.parent)
				depth++;
			sb.Append(' ', depth * 2).Append(obj.name);
			Text text = obj.GetComponent<Text>();
			if (text != null)
				sb.Append(" \"").Append(text.text).Append('"');
			Graphic graphic = obj.GetComponent<Graphic>();
			if (graphic != null)
				sb.Append(' ').Append(Hex(graphic.color));
			Button button = obj.GetComponent<Button>();
			if (button != null)
				sb.Append(button.interactable ? " [button]" : " [button, not interactable]");
			SpriteRenderer sprite = obj.GetComponent<SpriteRenderer>();
			if (sprite != null)
			{
				sb.Append(' ').Append(Hex(sprite.color));
				Camera camera = CameraOf(obj.transform);
				if (camera != null)
				{
					Vector3 p = camera.WorldToScreenPoint(obj.transform.position);
					sb.Append(string.Format(CultureInfo.InvariantCulture, " at ({0:0},{1:0})", p.x, p.y));
					if (obj.GetComponent<Tile>() != null)
					{
						// A tile is Tile.size hundredths of a unit wide, before the field's scale.
						Vector3 edge = camera.WorldToScreenPoint(obj.transform.position + new Vector3(Tile.size / 200f * obj.transform.lossyScale.x, 0f, 0f));
						sb.Append(string.Format(CultureInfo.InvariantCulture, " size {0:0}", 2 * (edge.x - p.x)));
					}
				}
			}
			Tile tile = obj.GetComponent<Tile>();
			if (tile != null)
				sb.Append(tile.info.type == TileType.Hidden ? " hidden" : "").Append(tile.locked ? " locked" : "");
			sb.Append('\n');
		}
		return sb.ToString();
	}

	static string Hex(Color c)
	{
		return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", Byte(c.r), Byte(c.g), Byte(c.b), Byte(c.a));
	}

	static int Byte(float f)
	{
		return (int)Math.Round(Math.Clamp(f, 0f, 1f) * 255);
	}

	/// <summary>The active camera nearest in the hierarchy: under the closest ancestor that holds one.</summary>
	static Camera CameraOf(Transform t)
	{
		for (; t != null; t = t.parent)
		{
			Camera camera = FindCamera(t);
			if (camera != null)
				return camera;
		}
		return null;
	}

	static Camera FindCamera(Transform t)
	{
		if (!t.gameObject.activeSelf)
			return null;
		Camera camera = t.GetComponent<Camera>();
		if (camera != null && camera.enabled)
			return camera;
		for (int i = 0; i < t.childCount; i++)
		{
			camera = FindCamera(t.GetChild(i));
			if (camera != null)
				return camera;
		}
		return null;
	}
}
