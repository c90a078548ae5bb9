// Stand-in for the Unity engine: Input, Screen, Application, QualitySettings, SystemInfo, Debug, PlayerPrefs, WWW,
// Social and the Android bridge.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Return = 13, Escape = 27, Space = 32, LeftShift = 304, LeftAlt = 308 }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>Set by the host between frames (the stand-in's own setters); Down/Up compare a frame with the one
	/// before. There are no touches, as in the editor.</summary>
	public static class Input
	{
		static Vector3 mouse;
		static readonly bool[] hostButtons = new bool[3], buttons = new bool[3], lastButtons = new bool[3];
		static readonly HashSet<KeyCode> hostKeys = new HashSet<KeyCode>();
		static HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get { return mouse; } }
		public static bool multiTouchEnabled { get; set; } = true;
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }

		public static bool GetMouseButton(int button) { return buttons[button]; }
		public static bool GetMouseButtonDown(int button) { return buttons[button] && !lastButtons[button]; }
		public static bool GetMouseButtonUp(int button) { return !buttons[button] && lastButtons[button]; }
		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !lastKeys.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !keys.Contains(key) && lastKeys.Contains(key); }

		public static void SetMousePosition(Vector3 p) { mouse = p; }
		public static void SetMouseButton(int button, bool down) { hostButtons[button] = down; }
		public static void SetKey(KeyCode key, bool down) { if (down) hostKeys.Add(key); else hostKeys.Remove(key); }

		internal static void Advance()
		{
			Array.Copy(buttons, lastButtons, 3);
			Array.Copy(hostButtons, buttons, 3);
			lastKeys = keys;
			keys = new HashSet<KeyCode>(hostKeys);
		}
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1080;
		public static int height { get; private set; } = 1920;
		/// <summary>The stand-in's own setter lets a test try another density.</summary>
		public static float dpi { get; set; } = 480f;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			// The new size takes effect at once in this stub, unlike Unity, which applies a
			// resolution change only when the current frame ends.
			Screen.width = width;
			Screen.height = height;
		}
	}

	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxEditor = 16 }

	public enum SystemLanguage { Chinese = 6, English = 10, French = 14, German = 15, Japanese = 22, Korean = 23, Portuguese = 28, Russian = 30, Spanish = 34, ChineseSimplified = 40, ChineseTraditional = 41 }

	public static class Application
	{
		public static int targetFrameRate { get; set; } = -1;
		public static bool isEditor { get { return true; } }
		/// <summary>The editor's platform, so input comes from the mouse.</summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxEditor; } }
		/// <summary>From LANG: ru gives Russian, anything else English.</summary>
		public static SystemLanguage systemLanguage
		{
			get { return (Environment.GetEnvironmentVariable("LANG") ?? "").StartsWith("ru") ? SystemLanguage.Russian : SystemLanguage.English; }
		}

		/// <summary>PERSISTENT_DATA_PATH when set, else a folder under the user's home.</summary>
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "drawtile-standin");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>
		/// This stub only writes the URL to the console, unlike Unity, which opens it.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
		/// <summary>
		/// This stub only sets a flag on the engine, although isEditor is true here. Unity ignores
		/// Application.Quit in the editor.
		/// </summary>
		public static void Quit() { Engine.quitRequested = true; }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}

	public static class SystemInfo
	{
		/// <summary>Stable per machine: a hash of its name.</summary>
		public static string deviceUniqueIdentifier
		{
			get { return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant(); }
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
	}

	/// <summary>Kept in playerprefs.json under persistentDataPath, written on each change.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs;

		static string file { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

		static Dictionary<string, object> Prefs
		{
			get
			{
				if (prefs == null)
				{
					prefs = new Dictionary<string, object>();
					if (File.Exists(file))
						foreach (JsonProperty p in JsonDocument.Parse(File.ReadAllText(file)).RootElement.EnumerateObject())
							prefs[p.Name] = p.Value.ValueKind == JsonValueKind.Number ? (object)p.Value.GetInt32() : p.Value.GetString();
				}
				return prefs;
			}
		}

		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static string GetString(string key, string defaultValue = "") { return Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static int GetInt(string key, int defaultValue = 0) { return Prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static void SetString(string key, string value) { Prefs[key] = value; Save(); }
		public static void SetInt(string key, int value) { Prefs[key] = value; Save(); }
		public static void Save() { File.WriteAllText(file, JsonSerializer.Serialize(Prefs)); }
	}

	/// <summary>A GET on a background task. With WWW_FILE_ROOT set, http(s)://host/path reads the file
	/// WWW_FILE_ROOT/host/path instead, at once, so runs do not hang on the reader's timing (a missing
	/// file is an error).</summary>
	public class WWW : CustomYieldInstruction
	{
		volatile bool done;
		string result, failure;

		public WWW(string url)
		{
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("WWW_FILE_ROOT")))
				Task.Run(() => Fetch(url));
			else
				Fetch(url);
		}

		public bool isDone { get { return done; } }
		public string text { get { return result ?? ""; } }
		public string error { get { return failure; } }
		public override bool keepWaiting { get { return !done; } }

		void Fetch(string url)
		{
			try
			{
				string root = Environment.GetEnvironmentVariable("WWW_FILE_ROOT");
				Uri uri = new Uri(url);
				if (!string.IsNullOrEmpty(root))
				{
					string file = Path.Combine(root, uri.Host, uri.AbsolutePath.TrimStart('/'));
					if (File.Exists(file))
						result = File.ReadAllText(file);
					else
						failure = "404 Not Found";
				}
				else
				{
					using (HttpClient client = new HttpClient())
					using (HttpResponseMessage response = client.GetAsync(uri).Result)
					{
						if (response.IsSuccessStatusCode)
							result = response.Content.ReadAsStringAsync().Result;
						else
							failure = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				failure = e.GetBaseException().Message;
			}
			done = true;
		}
	}

	/// <summary>Forwards to the active platform.</summary>
	public static class Social
	{
		/// <summary>
		/// Active is null until the host sets it in this stub, so every forwarding member below
		/// throws NullReferenceException until then. In the Unity editor, Active defaults to a
		/// local platform.
		/// </summary>
		public static ISocialPlatform Active { get; set; }
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
		public static void LoadAchievements(Action<IAchievement[]> callback) { Active.LoadAchievements(callback); }
		public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
	}

	/// <summary>The Android runtime is a device: the bridge only compiles.</summary>
	public class AndroidJavaObject
	{
		protected AndroidJavaObject() { }
		public AndroidJavaObject(string className, params object[] args) { throw new NotSupportedException("The Android runtime is not available."); }
		public T Call<T>(string methodName, params object[] args) { throw new NotSupportedException(); }
		public void Call(string methodName, params object[] args) { throw new NotSupportedException(); }
		public T CallStatic<T>(string methodName, params object[] args) { throw new NotSupportedException(); }
		public T GetStatic<T>(string fieldName) { throw new NotSupportedException(); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { throw new NotSupportedException("The Android runtime is not available."); }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
		void ReportProgress(string id, double progress, Action<bool> callback);
		void LoadAchievements(Action<IAchievement[]> callback);
		void ShowLeaderboardUI();
	}

	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}

	public interface IAchievement
	{
		string id { get; set; }
		double percentCompleted { get; set; }
		bool completed { get; }
	}
}
