/*
 * Holds the color schemes for interface elements and the one in use, keyed by element name. Init
 * runs lazily on first use. It turns each scheme's color names into hex strings and restores the
 * saved scheme index from PlayerPrefs. GetColor turns an element key into a Color. SetColorScheme
 * switches schemes, saves the choice and raises OnColorSchemeChanged, which the palette image and
 * text components listen to.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Globalization;

public class UIPalette {

    /// <summary>
    /// Raised only when SetColorScheme actually switches to a different scheme.
    /// </summary>
    public static Action OnColorSchemeChanged;

    public static ColorScheme[] colorSchemes;

    private static ColorScheme mColorScheme;
    private static bool inited;

    public class ColorScheme {

        public string name;
        /// <summary>
        /// Maps color names to six-digit hex RGB strings.
        /// </summary>
        public Dictionary<string, string> dictionary;
        /// <summary>
        /// Maps element keys to color names before Init runs, and to hex strings after it.
        /// </summary>
        public Dictionary<string, string> colors;

    }

    public static ColorScheme colorScheme {

        get {

            return mColorScheme ;

        }

    }

    public static void SetColorScheme(int index) {

        if (!inited) {

            Init();

        }

        // IndexOf gives -1 when no scheme is set yet, so any valid index then counts as a change.
        int currentIndex = new List<ColorScheme>(colorSchemes).IndexOf(mColorScheme);

        // If the index is the current one or out of range, nothing happens: nothing is saved and
        // no event is raised.
        if (currentIndex != index && index >= 0 && index < colorSchemes.Length) {

            PlayerPrefs.SetInt("ColorScheme", index);
            mColorScheme = colorSchemes[index];

            if (OnColorSchemeChanged != null) {

                OnColorSchemeChanged();

            }

        }

    }

    private static void Init() {

        if (inited) {

            return;

        }

        colorSchemes = new ColorScheme[]{

            new ColorScheme{
                name = "Default",
                dictionary = new Dictionary<string, string>{
                    {"Green", "2ABD3D"},
                    {"Cyan", "2DA9D6"},
                    {"Orange", "EB8249"},
                    {"Pink", "F27296"},
                    {"Yellow", "E6C335"},
                    {"Red", "FF615E"},
                    {"Blue", "4F82F7"},
                    {"PlayServices", "65C418"},
                },
                colors = new Dictionary<string, string>{
                    {"Menu_PlayButton", "Green"},
                    {"Menu_PlayServicesButton", "PlayServices"},
                    {"Menu_AchievsButton", "Cyan"},
                    {"Menu_StoreButton", "Orange"},
                    {"Menu_AboutButton", "Pink"},
                    {"Menu_MoreGames", "Yellow"},
                    {"Menu_RateButton", "Red"},
                    {"Menu_ShareButton", "Blue"},
                    {"Episode1", "Blue"},
                    {"Episode2", "Blue"},
                    {"Episode3", "Blue"},
                    {"Episode4", "Blue"},
                    {"Episode5", "Blue"},
                    {"Episode6", "Blue"},
                    {"Episode7", "Blue"},
                    {"Episode8", "Blue"},
                    {"Episode9", "Blue"},
                    {"Episode10", "Blue"}
                }
            }

        };

        // Each value in colors is looked up in dictionary. For example, Menu_PlayButton maps to
        // Green and is replaced by Green's hex. A value that is not a color name is kept as it is
        // and later parsed as hex.
        for (int i = 0; i < colorSchemes.Length; i++) {

            Dictionary<string, string> rgb = new Dictionary<string, string>();

            foreach (KeyValuePair<string, string> item in colorSchemes[i].colors) {

                if (colorSchemes[i].dictionary.ContainsKey(item.Value)) {

                    rgb.Add(item.Key, colorSchemes[i].dictionary[item.Value]);

                } else {

                    rgb.Add(item.Key, item.Value);

                }

            }

            colorSchemes[i].colors = rgb;

        }

        int savedIndex = 0;

        if (PlayerPrefs.HasKey("ColorScheme")) {

            savedIndex = PlayerPrefs.GetInt("ColorScheme");

        }

        // The saved index is used as stored.
        mColorScheme = colorSchemes[savedIndex];

        inited = true;

    }

    public static Color GetColor(string key) {

        if (!inited) {

            Init();

        }

        // Magenta is returned when the key is missing or its value cannot be parsed as hex.
        var color = new Color(1, 0, 1);

        if (!mColorScheme.colors.ContainsKey(key)) {

            return color;

        }

        try {

            color = HexToColor(mColorScheme.colors[key]);

        } catch (Exception) {

        }

        return color;

    }

    /// <summary>
    /// Reads three two-digit hex pairs as R, G and B, each divided by 255, with alpha 1. For
    /// example, FF8000 gives (1, 0.502, 0, 1). Any characters after the sixth are ignored.
    /// </summary>
    public static Color HexToColor(string hex) {

        int r = int.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
        int g = int.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
        int b = int.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);

        Color color = new Color((float)r / 255, (float)g / 255, (float)b / 255, 1);

        return color;

    }

}
