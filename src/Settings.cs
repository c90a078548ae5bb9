/*
 * Holds the game's global tunables, the two persisted player choices (difficulty and color
 * scheme), and a palette of colors keyed by scheme. Init restores both choices from PlayerPrefs,
 * and the property setters write any change back and raise OnDifficultyChange or
 * OnColorSchemeChange so listeners can react. Every themed color property returns its dark variant
 * when the scheme is Dark and its light variant otherwise, and GetColor and GetBackColor do the
 * same for the names in colorNames. All static colors are built by HexToColor during type
 * initialization, so one malformed string there makes the whole type fail to initialize.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public delegate void SettingsEventHandler();

public class Settings
{
    /// <summary>
    /// Raised only when a setter actually changes the stored value; assigning the current value is
    /// silent.
    /// </summary>
    public static event SettingsEventHandler OnDifficultyChange;
    public static event SettingsEventHandler OnColorSchemeChange;

    /// <summary>
    /// PlayerPrefs keys; values are saved as enum names via ToString and matched back as strings in
    /// Init, so renaming an enum member orphans saved values, which then fall back to the defaults.
    /// </summary>
    private const string DIFFICULTY_VAR_NAME = "Difficulty";
    private const string COLOR_SCHEME_VAR_NAME = "ColorScheme";

    //URLS
    public static string googlePlayUrl = "https://play.google.com/store/apps/details?id=com.evlerio.games.symmetry.drawing.puzzles";
    public static string moreGamesUrl = "https://play.google.com/store/apps/dev?id=YOUR_DEVELOPER_ID";

    //LEVELS
    public static int levelsToAd = 15;
    /// <summary>
    /// Plain public fields, so any code can change them at runtime; none are saved to PlayerPrefs,
    /// so such changes last only for the session.
    /// </summary>
    public static int hintsForAd = 2;
    public static int levelsToReview = 10;
    public static int levelColumns = 7;
    public static int levelRows = 7;
    /// <summary>
    /// Computed once at type initialization, 7 × 7 = 49; it depends on textual order, since placing
    /// it above levelColumns or levelRows would read them as 0, and later runtime changes to either
    /// field do not update it.
    /// </summary>
    public static int levelsOnPage = levelColumns * levelRows;
    public static int clearsToReduceDifficulty = 5;
    public static int pursToIncreaseDifficulty = 5;

    //HINTS
    public static int initHintsCount = 3;
    public static int addHintPeriod = 10;

    //DIFFICULTY
    public static float trainingDrawAccuracy = 0.25f;
    /// <summary>
    /// Together with trainingDrawAccuracy, the draw thresholds rise with difficulty from 0.25 to
    /// 0.70, while the path thresholds below are 0.96 for training and 0.98 for the rest; all are
    /// fractions between 0 and 1.
    /// </summary>
    public static float easyDrawAccuracy = 0.40f;
    public static float normalDrawAccuracy = 0.55f;
    public static float hardDrawAccuracy = 0.70f;

    public static float trainingPathAccuracy = 0.96f;
    public static float easyPathAccuracy = 0.98f;
    public static float normalPathAccuracy = 0.98f;
    public static float hardPathAccuracy = 0.98f;

    /// <summary>
    /// Defaults used until Init finds a saved value; reading before Init returns Easy and Light
    /// regardless of what is stored.
    /// </summary>
    private static Difficulty mDifficulty = Difficulty.Easy;
    private static ColorScheme mColorScheme = ColorScheme.Light;

    public static void Init()
    {
        // Only the names Easy, Normal and Hard are recognized; a missing key or any other stored
        // string leaves mDifficulty unchanged. The field is assigned directly, so restoring
        // difficulty neither saves it again nor raises OnDifficultyChange.
        if(PlayerPrefs.HasKey(DIFFICULTY_VAR_NAME))
        {
            string val = PlayerPrefs.GetString(DIFFICULTY_VAR_NAME);

            if(val == Difficulty.Easy.ToString())
            {
                mDifficulty = Difficulty.Easy;
            }else if (val == Difficulty.Normal.ToString())
            {
                mDifficulty = Difficulty.Normal;
            }else if (val == Difficulty.Hard.ToString())
            {
                mDifficulty = Difficulty.Hard;
            }
        }

        if (PlayerPrefs.HasKey(COLOR_SCHEME_VAR_NAME))
        {
            string val = PlayerPrefs.GetString(COLOR_SCHEME_VAR_NAME);

            // Unlike difficulty, the scheme is restored through the colorScheme property: a saved
            // Dark over the Light default writes the key again and raises OnColorSchemeChange,
            // while a saved Light changes nothing.
            if (val == ColorScheme.Light.ToString())
            {
                colorScheme = ColorScheme.Light;
            }
            else if (val == ColorScheme.Dark.ToString())
            {
                colorScheme = ColorScheme.Dark;
            }
        }
    }

    public static Difficulty difficulty
    {
        get { return mDifficulty; }
        set
        {
            // The equality check keeps repeated assignments from rewriting PlayerPrefs and from
            // notifying listeners more than once.
            if (mDifficulty != value)
            {
                mDifficulty = value;
                PlayerPrefs.SetString(DIFFICULTY_VAR_NAME, mDifficulty.ToString());
                if (OnDifficultyChange != null)
                {
                    // Handlers run synchronously inside the setter, after the new value is stored,
                    // so they already read it through the getter.
                    OnDifficultyChange();
                }
            }
        }
    }

    /// <summary>
    /// Assigning this property, including from Init, is the only path that raises
    /// OnColorSchemeChange.
    /// </summary>
    public static ColorScheme colorScheme
    {
        get { return mColorScheme; }
        set
        {
            if (mColorScheme != value)
            {
                mColorScheme = value;
                PlayerPrefs.SetString(COLOR_SCHEME_VAR_NAME, mColorScheme.ToString());
                if (OnColorSchemeChange != null)
                {
                    OnColorSchemeChange();
                }
            }
        }
    }

    //COLORS
    public static Color backColor
    {
        get {
            // Any scheme other than Dark falls back to the light variant; each themed property
            // below follows the same rule and reads colorScheme on every call, so it reflects a
            // change immediately.
            if(colorScheme == ColorScheme.Dark)
                return darkBackColor;

            return lightBackColor;
        }
    }

    public static Color itemBackColor
    {
        get
        {
            if (colorScheme == ColorScheme.Dark)
                return darkItemBackColor;

            return lightItemBackColor;
        }
    }

    public static Color disabledColor
    {
        get
        {
            if (colorScheme == ColorScheme.Dark)
                return darkDisabledColor;

            return lightDisabledColor;
        }
    }

    public static Color buttonColor
    {
        get {
            if(colorScheme == ColorScheme.Dark)
                return darkButtonColor;

            return lightButtonColor;
        }
    }

    public static Color selectedButtonColor
    {
        get
        {
            if (colorScheme == ColorScheme.Dark)
                return darkSelectedButtonColor;

            return lightSelectedButtonColor;
        }
    }

    public static Color textColor
    {
        get
        {
            if (colorScheme == ColorScheme.Dark)
                return darkTextColor;

            return lightTextColor;
        }
    }

    public static Color starColor
    {
        get
        {
            if (colorScheme == ColorScheme.Dark)
                return darkStarColor;

            return lightStarColor;
        }
    }

    public static Color scoreColor
    {
        get
        {
            if (colorScheme == ColorScheme.Dark)
                return darkScoreColor;

            return lightScoreColor;
        }
    }

    public static Color hintColor
    {
        get
        {
            if (colorScheme == ColorScheme.Dark)
                return darkHintColor;

            return lightHintColor;
        }
    }

    public static Color fieldColor
    {
        get
        {
            if (colorScheme == ColorScheme.Dark)
                return darkFieldColor;

            return lightFieldColor;
        }
    }

    public static Color gridColor
    {
        get
        {
            if (colorScheme == ColorScheme.Dark)
                return darkGridColor;

            return lightGridColor;
        }
    }

    public static Color frameColor
    {
        get
        {
            if (colorScheme == ColorScheme.Dark)
                return darkFrameColor;

            return lightFrameColor;
        }
    }

    public static Color windowsBackColor
    {
        get
        {
            if (colorScheme == ColorScheme.Dark)
                return darkWindowsBackColor;

            return lightWindowsBackColor;
        }
    }


    /// <summary>
    /// Shared by both schemes rather than switched like the properties above.
    /// </summary>
    public static Color reviewButtonColor = HexToColor("ef3267");


    /// <summary>
    /// Lists the lowercase names that GetColor and GetBackColor recognize, in the same order as the
    /// color groups below; a name outside this list maps to white.
    /// </summary>
    public static List<string> colorNames = new List<string>(new string[] { "red", "orange", "yellow", "green", "nefrit", "cyan", "blue", "violet", "purple", "magenta" });

    //foreground light colors
    public static Color lightRedColor = HexToColor("f34b48");
    /// <summary>
    /// Each foreground color has a dark-scheme counterpart with the same name stem, chosen by
    /// GetColor; the backLight and backDark groups serve GetBackColor the same way.
    /// </summary>
    public static Color lightOrangeColor = HexToColor("e4804a");
    public static Color lightYellowColor = HexToColor("d1b443");
    public static Color lightGreenColor = HexToColor("5ec63b");
    public static Color lightNefritColor = HexToColor("31c774");
    public static Color lightCyanColor = HexToColor("3db7ad");
    public static Color lightBlueColor = HexToColor("51a0d7");
    public static Color lightVioletColor = HexToColor("997dda");
    public static Color lightPurpleColor = HexToColor("c073b6");
    public static Color lightMagentaColor = HexToColor("d66686");

    //foreground dark colors
    public static Color darkRedColor = HexToColor("d33937");
    public static Color darkOrangeColor = HexToColor("c26837");
    public static Color darkYellowColor = HexToColor("ad922c");
    public static Color darkGreenColor = HexToColor("42a023");
    public static Color darkNefritColor = HexToColor("17a054");
    public static Color darkCyanColor = HexToColor("219086");
    public static Color darkBlueColor = HexToColor("3c84b6");
    public static Color darkVioletColor = HexToColor("856cc0");
    public static Color darkPurpleColor = HexToColor("a35e9a");
    public static Color darkMagentaColor = HexToColor("b85370");

    //background light colors
    public static Color backLightRedColor = HexToColor("f79f8c");
    public static Color backLightOrangeColor = HexToColor("edc08d");
    public static Color backLightYellowColor = HexToColor("e1de89");
    public static Color backLightGreenColor = HexToColor("8cdb84");
    public static Color backLightNefritColor = HexToColor("7edcb8");
    public static Color backLightCyanColor = HexToColor("85cad1");
    public static Color backLightBlueColor = HexToColor("92b5e6");
    public static Color backLightVioletColor = HexToColor("c8ade7");
    public static Color backLightPurpleColor = HexToColor("d7a7c9");
    public static Color backLightMagentaColor = HexToColor("e59fa7");

    //background dark colors
    public static Color backDarkRedColor = HexToColor("7f3321");
    public static Color backDarkOrangeColor = HexToColor("744c21");
    public static Color backDarkYellowColor = HexToColor("68661a");
    public static Color backDarkGreenColor = HexToColor("1b6015");
    public static Color backDarkNefritColor = HexToColor("0e6040");
    public static Color backDarkCyanColor = HexToColor("135056");
    public static Color backDarkBlueColor = HexToColor("24436d");
    public static Color backDarkVioletColor = HexToColor("584073");
    public static Color backDarkPurpleColor = HexToColor("623855");
    public static Color backDarkMagentaColor = HexToColor("6e3239");

    //light colors
    public static Color lightBackColor = HexToColor("eae5d3");
    public static Color lightItemBackColor = HexToColor("cec8b4");
    /// <summary>
    /// Given as 0–255 components divided by 255 instead of a hex string; the result has the same
    /// form HexToColor builds, with alpha 1.
    /// </summary>
    public static Color lightDisabledColor = new Color(141.0f / 255.0f, 135.0f / 255.0f, 114.0f / 255.0f, 1.0f);
    public static Color lightButtonColor = new Color(158.0f / 255.0f, 150.0f / 255.0f, 128.0f / 255.0f, 1.0f);
    public static Color lightSelectedButtonColor = HexToColor("6e6754");
    public static Color lightTextColor = HexToColor("122a30");
    public static Color lightStarColor = HexToColor("e4804a");
    public static Color lightScoreColor = HexToColor("3db7ad");
    public static Color lightHintColor = HexToColor("f34b48");
    public static Color lightFieldColor = HexToColor("f2eedf");
    public static Color lightGridColor = HexToColor("9d947d");
    public static Color lightFrameColor = HexToColor("8d846d");
    public static Color lightWindowsBackColor = HexToColor("f9f8f4");

    //dark colors
    public static Color darkBackColor = HexToColor("09161a");
    /// <summary>
    /// darkItemBackColor and darkFrameColor share one hex value, as do darkGridColor and
    /// darkWindowsBackColor, but each is a separate Color value, so changing one of a pair leaves
    /// the other as it was.
    /// </summary>
    public static Color darkItemBackColor = HexToColor("1f3b43");
    public static Color darkDisabledColor = HexToColor("4b5d62");
    public static Color darkButtonColor = HexToColor("697f87");
    public static Color darkSelectedButtonColor = HexToColor("b4bfc3");
    public static Color darkTextColor = HexToColor("eee8d5");
    public static Color darkStarColor = HexToColor("ad922c");
    public static Color darkScoreColor = HexToColor("219086");
    public static Color darkHintColor = HexToColor("c26837");
    public static Color darkFieldColor = HexToColor("070d0f");
    public static Color darkGridColor = HexToColor("152b31");
    public static Color darkFrameColor = HexToColor("1f3b43");
    public static Color darkWindowsBackColor = HexToColor("152b31");

    /// <summary>
    /// Matching is case-insensitive through ToLower, so "Red" and "RED" both resolve; unknown names
    /// return Color.white, and a null name throws before any branch is taken.
    /// </summary>
    public static Color GetColor(string name)
    {
        Color color = Color.white;

        // The scheme is tested once and then the matching switch runs, so one name yields
        // different colors per scheme, e.g. "red" gives darkRedColor under Dark and lightRedColor
        // otherwise.
        if (colorScheme == ColorScheme.Dark)
        {
            switch (name.ToLower())
            {
                case "red":
                    color = darkRedColor;
                    break;
                case "orange":
                    color = darkOrangeColor;
                    break;
                case "yellow":
                    color = darkYellowColor;
                    break;
                case "green":
                    color = darkGreenColor;
                    break;
                case "nefrit":
                    color = darkNefritColor;
                    break;
                case "cyan":
                    color = darkCyanColor;
                    break;
                case "blue":
                    color = darkBlueColor;
                    break;
                case "violet":
                    color = darkVioletColor;
                    break;
                case "purple":
                    color = darkPurpleColor;
                    break;
                case "magenta":
                    color = darkMagentaColor;
                    break;
            }
        }
        else
        {
            switch (name.ToLower())
            {
                case "red":
                    color = lightRedColor;
                    break;
                case "orange":
                    color = lightOrangeColor;
                    break;
                case "yellow":
                    color = lightYellowColor;
                    break;
                case "green":
                    color = lightGreenColor;
                    break;
                case "nefrit":
                    color = lightNefritColor;
                    break;
                case "cyan":
                    color = lightCyanColor;
                    break;
                case "blue":
                    color = lightBlueColor;
                    break;
                case "violet":
                    color = lightVioletColor;
                    break;
                case "purple":
                    color = lightPurpleColor;
                    break;
                case "magenta":
                    color = lightMagentaColor;
                    break;
            }
        }
        return color;
    }
    /// <summary>
    /// Same lookup as GetColor but over the background groups, with the same white fallback for
    /// unknown names.
    /// </summary>
    public static Color GetBackColor(string name)
    {
        Color color = Color.white;

        if (colorScheme == ColorScheme.Dark)
        {
            switch (name.ToLower())
            {
                case "red":
                    color = backDarkRedColor;
                    break;
                case "orange":
                    color = backDarkOrangeColor;
                    break;
                case "yellow":
                    color = backDarkYellowColor;
                    break;
                case "green":
                    color = backDarkGreenColor;
                    break;
                case "nefrit":
                    color = backDarkNefritColor;
                    break;
                case "cyan":
                    color = backDarkCyanColor;
                    break;
                case "blue":
                    color = backDarkBlueColor;
                    break;
                case "violet":
                    color = backDarkVioletColor;
                    break;
                case "purple":
                    color = backDarkPurpleColor;
                    break;
                case "magenta":
                    color = backDarkMagentaColor;
                    break;
            }
        }
        else
        {
            switch (name.ToLower())
            {
                case "red":
                    color = backLightRedColor;
                    break;
                case "orange":
                    color = backLightOrangeColor;
                    break;
                case "yellow":
                    color = backLightYellowColor;
                    break;
                case "green":
                    color = backLightGreenColor;
                    break;
                case "nefrit":
                    color = backLightNefritColor;
                    break;
                case "cyan":
                    color = backLightCyanColor;
                    break;
                case "blue":
                    color = backLightBlueColor;
                    break;
                case "violet":
                    color = backLightVioletColor;
                    break;
                case "purple":
                    color = backLightPurpleColor;
                    break;
                case "magenta":
                    color = backLightMagentaColor;
                    break;
            }
        }
        return color;
    }

    /// <summary>
    /// Reads exactly the first six characters as two-digit hex pairs for red, green and blue, so
    /// the string must have no leading '#'; for example "ff8000" gives r = 255, g = 128, b = 0 and
    /// the color (1, 0.502, 0, 1). Extra characters are ignored, fewer than six throw
    /// ArgumentOutOfRangeException, and non-hex digits throw FormatException.
    /// </summary>
    public static Color HexToColor(string hex)
    {
        int r = int.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        int g = int.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        int b = int.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        // Alpha is always 1; dividing by 255 as float keeps each component in the 0–1 range Color
        // expects.
        Color color = new Color((float)r / 255, (float)g / 255, (float)b / 255, 1.0f);
        return color;
    }
}
