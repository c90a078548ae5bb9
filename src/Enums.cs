/// <summary>
/// Screens that App.ShowScene loads; each name is also the screen's prefab folder under UI/.
/// </summary>
public enum SceneType {
	Menu,
	Achievs,
	About,
	Demo,
	Pages,
	Map,
	Level,
	BrilaTor,
	Store
}

/// <summary>
/// Each name is the window's prefab under Resources/UI/Windows/.
/// </summary>
public enum WindowType {
	ExitWindow,
	TryAgainWindow,
	StoreWindow,
	MessageWindow,
	PauseWindow,
	DifficultyWindow,
	WinWindow,
	AchievWindow,
	PageHelpWindow,
	NewsWindow,
	SettingsWindow,
	LanguagesWindow,
	PauseLanguagesWindow,
	LevelWindow,
	ResetWindow,
	UseHintWindow,
	ReviewWindow
}

public enum WindowPartsOrder {
	Normal,
	Reverse
}

public enum WindowPartsDirection {
	Left,
	Right,
	Top,
	Bottom
}

public enum WindowButtonType {
	Ok
}

/// <summary>
/// SoundManager maps each name to its clip under Sound/ (Tap plays sound_tap).
/// </summary>
public enum SoundFX {
	Tap,
	Open
}

public enum Difficulty {
	Easy,
	Normal,
	Hard
}

public enum ColorScheme {
	Light,
	Dark
}

public enum TileType {
	Normal,
	Hidden
}

public enum ShapeType {
	Line,
	Arc,
	Bezier
}

public enum AchievementKind {
	TileDrawn,
	WholeTileDrawn,
	PureLevels,
	LevelsComplete,
	PageComplete,
	AllPagesComplete,
	AllAchievsTaken
}

public enum SocialButtonsKind {
	Menu,
	Achiev,
	Win
}
