/*
 * Loads localized text from the "strings" JSON resource and picks the display language.
 * Localizing.Init creates the language list before calling Strings.Init, which fills that list and
 * builds the key-to-string table. The chosen language comes from PlayerPrefs, else from the system
 * language, and is kept only if the resource lists it. Each LocalizedString resolves its text when
 * converted, against whatever currentLanguage is at that moment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public delegate void LocalizingEventHandler();

/// <summary>
/// In the JSON object, the "key" field is the lookup key and every other field maps a language code
/// to its text.
/// </summary>
public class LocalizedString {
	public string key = string.Empty;
	public Dictionary<string, string> values = new Dictionary<string, string>();

	public LocalizedString() {
	}

	public LocalizedString(JSONNode node) {
		foreach(string str in node.Keys) {
			if (str == "key") {
				this.key = node[str];
			}
			else {
				this.values.Add(str, node[str]);
			}
		}
	}

	public static implicit operator string(LocalizedString str) {
		return str.ToString();
	}

	/// <summary>
	/// Tries the current language, then "en", and returns an empty string if neither has text.
	/// </summary>
	public override string ToString() {
		string res = string.Empty;
		if (this.values.ContainsKey(Localizing.currentLanguage)) {
			res = this.values[Localizing.currentLanguage];
		}
		else if (this.values.ContainsKey(Localizing.defaultLanguage)) {
			res = this.values[Localizing.defaultLanguage];
		}
		return res;
	}
}

public class Localizing {
	public static event LocalizingEventHandler OnLanguageChange;

	private const string LOCALIZING_VAR_NAME = "Language";

	/// <summary>
	/// Null until Localizing.Init runs; Strings.Init appends the languages listed in the resource.
	/// </summary>
	public static List<string> availableLanguages;

	public static string defaultLanguage {
		get {
			return "en";
		}
	}

	/// <summary>
	/// Starts at the default so strings resolve even before Init runs.
	/// </summary>
	private static string mCurrentLanguage = defaultLanguage;
	public static string currentLanguage {
		get {
			return mCurrentLanguage;
		}
		set {
			// Ignores a value that equals the current language or is not in availableLanguages. An
			// accepted change is saved to PlayerPrefs and then announced to listeners.
			if (!mCurrentLanguage.Equals(value) && availableLanguages.Contains(value)) {
				mCurrentLanguage = value;

				PlayerPrefs.SetString(LOCALIZING_VAR_NAME, mCurrentLanguage);

				if (OnLanguageChange != null) {
					OnLanguageChange();
				}
			}
		}
	}

	/// <summary>
	/// Cycles through the list. With ["en","ru","fr"] and current "fr", index 2 becomes 3 and wraps
	/// to 0, giving "en". If the current language is missing, IndexOf gives -1, which moves to the
	/// first entry.
	/// </summary>
	public static string nextLanguage {
		get {
			int index = availableLanguages.IndexOf(mCurrentLanguage);
			index++;
			if (index == availableLanguages.Count) {
				index = 0;
			}
			return availableLanguages[index];
		}
	}

	public static void Init() {
		availableLanguages = new List<string>();

		// The list must exist before this call because Strings.Init adds to it.
		Strings.Init();

		string currentLang = string.Empty;
		if (PlayerPrefs.HasKey(LOCALIZING_VAR_NAME)) {
			currentLang = PlayerPrefs.GetString(LOCALIZING_VAR_NAME);
		}
		// A system language without a mapping leaves the code empty, and the availability check
		// below then rejects it.
		if (string.IsNullOrEmpty(currentLang)) {
			switch (Application.systemLanguage) {
			case SystemLanguage.English:
				currentLang = "en";
				break;
			case SystemLanguage.Russian:
				currentLang = "ru";
				break;
			case SystemLanguage.French:
				currentLang = "fr";
				break;
			case SystemLanguage.German:
				currentLang = "de";
				break;
			case SystemLanguage.Spanish:
				currentLang = "es";
				break;
			case SystemLanguage.Portuguese:
				currentLang = "pt";
				break;
			case SystemLanguage.ChineseSimplified:
			case SystemLanguage.ChineseTraditional:
			case SystemLanguage.Chinese:
				currentLang = "zh";
				break;
			case SystemLanguage.Japanese:
				currentLang = "ja";
				break;
			case SystemLanguage.Korean:
				currentLang = "ko";
				break;
			}
		}

		// Sets the field directly, so Init neither saves the choice nor raises OnLanguageChange.
		if (availableLanguages.Contains(currentLang)) {
			mCurrentLanguage = currentLang;
		}
	}
}

public class Strings {
	private static Dictionary<string, LocalizedString> strings;

	/// <summary>
	/// Requires Localizing.availableLanguages to be created first. An entry with no key is skipped,
	/// and a repeated key makes Dictionary.Add throw.
	/// </summary>
	public static void Init() {
		TextAsset textAsset = Resources.Load<TextAsset>("strings");
		JSONNode node = JSON.Parse(textAsset.ToString());

		for (int i = 0; i < node["languages"].Count; i++) {
			Localizing.availableLanguages.Add(node["languages"][i]);
		}

		strings = new Dictionary<string, LocalizedString>();
		for (int i = 0; i < node["strings"].Count; i++) {
			LocalizedString str = new LocalizedString(node["strings"][i]);
			if (!string.IsNullOrEmpty(str.key)) {
				strings.Add(str.key, str);
			}
		}
	}

	/// <summary>
	/// An unknown key gives a new empty LocalizedString, which converts to an empty string instead
	/// of failing.
	/// </summary>
	public static LocalizedString Get(string key) {
		if (strings.ContainsKey(key)) {
			return strings[key];
		}
		return new LocalizedString();
	}
}
