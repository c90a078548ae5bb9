/*
 * Holds one player's progress and saves it as a hand-built JSON string under a single PlayerPrefs
 * key. Load first calls Init to reset fields and size the per-level, per-page and achievement
 * lists from Info. It then overwrites them from the saved JSON and rebuilds stars and score from
 * the level flags and times instead of reading them. Most setters save immediately when their
 * value changes, and some also raise change events. Stars and score raise events but are saved
 * only through the level data they are derived from. Level and page ids are 1-based, and list
 * entry id - 1 belongs to id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public delegate void ProfileEventHandler(Profile profile);

public class Profile {
	public event ProfileEventHandler OnStarsCountChange;
	public event ProfileEventHandler OnScoreChange;
	public event ProfileEventHandler OnHintsCountChange;

	private const string PREFIX = "Profile";
	private const string DATA_VAR_NAME = "Data";

	/// <summary>
	/// Only mDemoCompleted and the fields restored in Load survive a restart. pureLevelsCount,
	/// levelsToAds, levelsToReview and reviewShown are not written by SaveData, so they return to
	/// their defaults on every Load.
	/// </summary>
	private bool mDemoCompleted;

	public List<bool> pagesHelpShown;
	public List<bool> levelsComplete;
	public List<float> levelsTime;
	public List<Achievement> achievements;

	/// <summary>
	/// Init resets this to 0, and Load runs Init first, so the starting 1 only applies to a profile
	/// that is never initialized.
	/// </summary>
	private int mStarsCount = 1;
	public bool demoCompleted {
		get {
			return mDemoCompleted;
		}
		set {
			if (mDemoCompleted != value) {
				mDemoCompleted = value;

				SaveData();
			}
		}
	}

	public int starsCount {
		get {
			return mStarsCount;
		}
		// Not saved here: stars are rebuilt in Load from the completed-level flags.
		private set {
			if (mStarsCount != value) {
				mStarsCount = value;

				if (OnStarsCountChange != null) {
					OnStarsCountChange(this);
				}
			}
		}
	}

	private int mScore = 0;
	public int score {
		get {
			return mScore;
		}
		// Reported to SocialManager and announced on every change. It is rebuilt in Load from the
		// stored times, so it is not saved itself.
		private set {
			if (mScore != value) {
				mScore = value;
				SocialManager.ReportScore();
				
				if (OnScoreChange != null) {
					OnScoreChange(this);
				}
			}
		}
	}

	private int mHintsCount = Settings.initHintsCount;
	public int hintsCount {
		get {
			return mHintsCount;
		}
		set {
			if (mHintsCount != value) {
				mHintsCount = value;
				
				SaveData();
				
				if (OnHintsCountChange != null) {
					OnHintsCountChange(this);
				}
			}
		}
	}

	private int mUsedHintsCount = 0;
	public int usedHintsCount {
		get {
			return mUsedHintsCount;
		}
		set {
			if (mUsedHintsCount != value) {
				mUsedHintsCount = value;
				
				SaveData();
				
				if (OnHintsCountChange != null) {
					OnHintsCountChange(this);
				}
			}
		}
	}
	
	/// <summary>
	/// Hints granted minus hints used.
	/// </summary>
	public int availableHints {
		get {
			return (mHintsCount - mUsedHintsCount);
		}
	}

	private bool mAddHintsShown = false;
	public bool addHintsShown {
		get {
			return mAddHintsShown;
		}
		set {
			if (mAddHintsShown != value) {
				mAddHintsShown = value;
				SaveData();
			}
		}
	}

	public int currentPageId = 11;
	public PageInfo currentPageInfo {
		get {
			return Info.GetPageById(currentPageId);
		}
	}

	private int mCurrentLevelId = 491;
	public int currentLevelId {
		get {
			return mCurrentLevelId;
		}
		set {
			if (mCurrentLevelId != value) {
				mCurrentLevelId = value;
                
                // Keeps the page in step with the level. With a levelsOnPage of 10, level 25 gives
                // 24 / 10 + 1 = 3.
                currentPageId = (mCurrentLevelId - 1) / Settings.levelsOnPage + 1;
                
				SaveData();
			}
		}
	}

	public LevelInfo currentLevelInfo {
		get {
			return Info.GetLevelById(currentLevelId);
		}
	}

	/// <summary>
	/// Returns the id after the current level in Info.levels and wraps from the last level to the
	/// first. If the current level is not found, IndexOf gives -1, which becomes the first level.
	/// </summary>
	public int nextLevelId {
		get {
			int index = Info.levels.IndexOf(Info.GetLevelById(currentLevelId));
			index++;
			if (index == Info.levels.Count) {
				index = 0;
			}
			return Info.levels[index].id;
		}
	}

	public bool isContinuousPlaying;

	private bool mDifficultyReduceShown = false;
	public bool difficultyReduceShown {
		get {
			return mDifficultyReduceShown;
		}
		set {
			if (mDifficultyReduceShown != value) {
				mDifficultyReduceShown = value;
				SaveData();
			}
		}
	}

	private bool mDifficultyIncreaseShown = false;
	public bool difficultyIncreaseShown {
		get {
			return mDifficultyIncreaseShown;
		}
		set {
			if (mDifficultyIncreaseShown != value) {
				mDifficultyIncreaseShown = value;
				SaveData();
			}
		}
	}

	private int mPureLevelsCount = 0;
	public int pureLevelsCount {
		get {
			return mPureLevelsCount;
		}
		set {
			if (mPureLevelsCount != value) {
				mPureLevelsCount = value;
			}
		}
	}

	private int mLevelsToAds = 0;
	public int levelsToAds {
		get {
			return mLevelsToAds;
		}
		set {
			if (mLevelsToAds != value) {
				mLevelsToAds = value;
			}
		}
	}

	private int mLevelsToReview = 0;
	public int levelsToReview {
		get {
			return mLevelsToReview;
		}
		set {
			if (mLevelsToReview != value) {
				mLevelsToReview = value;
			}
		}
	}

	private int mLevelsCountToReview = 5;
	public int levelsCountToReview {
		get {
			return mLevelsCountToReview;
		}
		set {
			if (mLevelsCountToReview != value) {
				mLevelsCountToReview = value;
			}
		}
	}

	private bool mReviewShown = false;
	public bool reviewShown {
		get {
			return mReviewShown;
		}
		set {
			if (mReviewShown != value) {
				mReviewShown = value;
			}
		}
	}

	private bool mReviewNeverShowAgain = false;
	public bool reviewNeverShowAgain {
		get {
			return mReviewNeverShowAgain;
		}
		set {
			if (mReviewNeverShowAgain != value) {
				mReviewNeverShowAgain = value;
				SaveData();
			}
		}
	}

	public Profile() {
		pagesHelpShown = new List<bool>();
		levelsComplete = new List<bool>();
		levelsTime = new List<float>();
		achievements = new List<Achievement>();
	}

	/// <summary>
	/// Assigns the backing fields directly, so resetting neither saves nor raises events. The lists
	/// are sized from Info: one flag per page, one flag and one time per level, and one object per
	/// achievement in Info order. An achievement kind not listed in the switch gets no object.
	/// </summary>
	public void Init() {
		mDemoCompleted = false;
		mCurrentLevelId = 491;
		currentPageId = 11;
		mStarsCount = 0;
		mScore = 0;
		mPureLevelsCount = 0;
		mLevelsToReview = 0;
		mLevelsCountToReview = 5;
		mReviewNeverShowAgain = false;
		mUsedHintsCount = 0;
		mHintsCount = Settings.initHintsCount;
		mAddHintsShown = false;
		mDifficultyReduceShown = false;
		mDifficultyIncreaseShown = false;

		pagesHelpShown.Clear();
		for (int i = 0; i < Info.pages.Count; i++) {
			pagesHelpShown.Add(false);
		}

		levelsComplete.Clear();
		for (int i = 0; i < Info.levels.Count; i++) {
			levelsComplete.Add(false);
		}

		levelsTime.Clear();
		for (int i = 0; i < Info.levels.Count; i++) {
			levelsTime.Add(0);
		}

		achievements.Clear();
		for (int i = 0; i < Info.achievements.Count; i++) {
			switch (Info.achievements[i].kind) {
			case AchievementKind.TileDrawn:
				achievements.Add(new TileDrawnAchievement(Info.achievements[i]));
				break;
			case AchievementKind.WholeTileDrawn:
				achievements.Add(new WholeTileDrawnAchievement(Info.achievements[i]));
				break;
			case AchievementKind.PureLevels:
				achievements.Add(new PureLevelsAchievement(Info.achievements[i]));
				break;
			case AchievementKind.LevelsComplete:
				achievements.Add(new LevelsCompleteAchievement(Info.achievements[i]));
				break;
			case AchievementKind.PageComplete:
				achievements.Add(new PageCompleteAchievement(Info.achievements[i]));
				break;
			case AchievementKind.AllPagesComplete:
				achievements.Add(new AllPagesCompleteAchievement(Info.achievements[i]));
				break;
			case AchievementKind.AllAchievsTaken:
				achievements.Add(new AllAchievsTakenAchievement(Info.achievements[i]));
				break;
			}
		}
	}

	/// <summary>
	/// Init bypasses the setters, so this saves the reset state and then reports the score and
	/// raises all three events itself.
	/// </summary>
	public void Reset() {
		Init();
		SaveData();

		SocialManager.ReportScore();

		if (OnStarsCountChange != null) {
			OnStarsCountChange(this);
		}
		if (OnScoreChange != null) {
			OnScoreChange(this);
		}
		if (OnHintsCountChange != null) {
			OnHintsCountChange(this);
		}
	}

	public string GetPrefix() {
		return PREFIX + ".";
	}

	/// <summary>
	/// Starts from Init defaults, so any missing field keeps its default and lists match the
	/// current Info size. Saved arrays longer than a list are cut to that list's length.
	/// </summary>
	public void Load() {
		Init();

		string key = GetPrefix() + DATA_VAR_NAME;
		if (PlayerPrefs.HasKey(key)) {
			string str = PlayerPrefs.GetString(key);
			JSONNode node = JSON.Parse(str);

			mCurrentLevelId = node["cl"].AsInt;
			mDemoCompleted = (node["dc"].AsInt == 1);
			mUsedHintsCount = node["uh"].AsInt;
			mAddHintsShown = (node["ah"].AsInt == 1);
			mDifficultyReduceShown = (node["dr"].AsInt == 1);
			mDifficultyIncreaseShown = (node["di"].AsInt == 1);
			mReviewNeverShowAgain = (node["rv"].AsInt == 1);
			mLevelsCountToReview = node["rc"].AsInt;
			if (mLevelsCountToReview < 5) {
				mLevelsCountToReview = 5;
			}
			// A 1 in the saved array means true; any other value means false.
			for (int i = 0; i < Mathf.Min(pagesHelpShown.Count, node["pgh"].Count); i++) {
				pagesHelpShown[i] = (node["pgh"][i].AsInt == 1);
			}
			for (int i = 0; i < Mathf.Min(levelsComplete.Count, node["lvs"].Count); i++) {
				levelsComplete[i] = (node["lvs"][i].AsInt == 1);
				if (levelsComplete[i]) {
					// Stars are counted from the completion flags rather than stored.
					mStarsCount++;
				}
			}
			if (node["tms"] != null) {
				for (int i = 0; i < Mathf.Min(levelsTime.Count, node["tms"].Count); i++) {
					// Times are stored in tenths of a second, so 123 becomes 12.3. Each level's
					// score is added to rebuild the total.
					levelsTime[i] = (node["tms"][i].AsFloat / 10);
					mScore += GetLevelScore(i + 1);
				}
			}

			// Saved entries with an id that no longer exists are ignored.
			for (int i = 0; i < node["ach"].Count; i++) {
				Achievement achievement = GetAchievementById(node["ach"][i]["id"]);
				if (achievement != null) {
					achievement.SetParams((node["ach"][i]["c"].AsInt == 1), node["ach"][i]["n"].AsInt);
				}
			}
			// Check runs after every saved state is restored, because some achievements count the
			// completion of others. Check reads ProfilesManager.currentProfile, so this profile
			// must already be published there.
			for (int i = 0; i < achievements.Count; i++) {
				achievements[i].Check();
			}

			if (node["hn"] != null) {
				mHintsCount = node["hn"].AsInt;
			}
			else {
				// Older saves without "hn" get hints based on stars. For example, 5 initial hints,
				// 23 stars and a period of 10 give 5 + 2 = 7.
				mHintsCount = Settings.initHintsCount + mStarsCount / Settings.addHintPeriod;
			}
		}
		
		// A zero level id, including one from a missing "cl" field, falls back to the default
		// level.
		if (mCurrentLevelId == 0) {
			mCurrentLevelId = 491;
		}

        currentPageId = (mCurrentLevelId - 1) / Settings.levelsOnPage + 1;
	}

	/// <summary>
	/// Writes the same keys that Load reads. Times are stored as whole tenths, so 12.34 becomes 123
	/// and decimals beyond the first are dropped. An achievement's "c" flag uses isComplete, which
	/// includes the stored flag.
	/// </summary>
	public void SaveData() {
		string data = "{";
		data += "\"pgh\":[";
		for (int i = 0; i < pagesHelpShown.Count; i++) {
			data += pagesHelpShown[i] ? "1" : "0";
			if (i < pagesHelpShown.Count - 1) {
				data += ",";
			}
		}
		data += "],";
		data += "\"lvs\":[";
		for (int i = 0; i < levelsComplete.Count; i++) {
			data += levelsComplete[i] ? "1" : "0";
			if (i < levelsComplete.Count - 1) {
				data += ",";
			}
		}
		data += "],";
		data += "\"tms\":[";
		for (int i = 0; i < levelsTime.Count; i++) {
			data += "" + (int)(levelsTime[i] * 10);
			if (i < levelsTime.Count - 1) {
				data += ",";
			}
		}
		data += "],";
		data += "\"ach\":[";
		for (int i = 0; i < achievements.Count; i++) {
			data += "{";
			data += "\"id\":\"" + achievements[i].info.id + "\",";
			data += "\"c\":" + (achievements[i].isComplete ? "1" : "0") + ",";
			data += "\"n\":" + achievements[i].count;
			data += "}";
			if (i < achievements.Count - 1) {
				data += ",";
			}
		}
		data += "],";
		data += "\"cl\":" + mCurrentLevelId + ",";
		data += "\"dc\":" + (mDemoCompleted ? 1 : 0) + ",";
		data += "\"hn\":" + mHintsCount + ",";
		data += "\"uh\":" + mUsedHintsCount + ",";
		data += "\"ah\":" + (mAddHintsShown ? 1 : 0) + ",";
		data += "\"dr\":" + (mDifficultyReduceShown ? 1 : 0) + ",";
		data += "\"di\":" + (mDifficultyIncreaseShown ? 1 : 0) + ",";
		data += "\"rv\":" + (mReviewNeverShowAgain ? 1 : 0) + ",";
		data += "\"rc\":" + mLevelsCountToReview;
		data += "}";

		string key = GetPrefix() + DATA_VAR_NAME;
		PlayerPrefs.SetString(key, data);
	}

	/// <summary>
	/// Page ids are 1-based, and page id starts at level index (id - 1) * levelsOnPage. Indexes
	/// past the end of levelsComplete are skipped rather than read.
	/// </summary>
	public int GetPageStarsCount(int id) {
		int pageLevelsCount = Info.GetLevelsByPageId(id).Count;
		int pageStarsCount = 0;
		int from = (id - 1) * Settings.levelsOnPage;
		for (int i = from; i < from + pageLevelsCount; i++) {
			if (i < levelsComplete.Count && levelsComplete[i]) {
				pageStarsCount++;
			}
		}
		return pageStarsCount;
	}

	public bool IsPageUnlocked(int id) {
		PageInfo pageInfo = Info.GetPageById(id);
		return (starsCount >= pageInfo.starsRequired);
	}

	public bool IsPageHelpShown(int id) {
		return pagesHelpShown[id - 1];
	}

	public void SetPageHelpShown(int id) {
		if (!pagesHelpShown[id - 1]) {
			pagesHelpShown[id - 1] = true;
			SaveData();
		}
	}

	/// <summary>
	/// Takes a 1-based id, so id 0 or an id beyond the level count falls outside the list.
	/// </summary>
	public bool IsLevelComplete(int id) {
		return levelsComplete[id - 1];
	}

	public void SetLevelComplete(int id) {
		// Only the first completion adds a star and saves, so repeating a level changes nothing.
		if (!levelsComplete[id - 1]) {
			levelsComplete[id - 1] = true;
			starsCount++;
			
			SaveData();
		}
	}

	public float GetLevelTime(int id) {
		return levelsTime[id - 1];
	}

	/// <summary>
	/// A time of 0 means the level was never timed and scores 0. Otherwise the score falls linearly
	/// from 600 to 0 over 60 seconds. For example, 15.04 rounds to 15.0, giving 600 * 45 / 60 =
	/// 450; any time of 60 or more gives 0.
	/// </summary>
	public int GetScoreByTime(float time) {
		int score = 0;
		time = Mathf.Round(time * 10) / 10;
		if (time > 0) {
			score = (int)Mathf.Round(600.0f * Mathf.Max(60 - time, 0) / 60);
		}
		return score;
	}

	public int GetLevelScore(int id) {
		return GetScoreByTime(levelsTime[id - 1]);
	}

	/// <summary>
	/// The time is rounded to tenths and capped at 60. It is stored only on the first record or
	/// when it beats the old one. The score changes by the difference: going from 20 s (400) to 15
	/// s (450) adds 50.
	/// </summary>
	public void SetLevelTime(int id, float time) {
		float roundedTime = Mathf.Round(time * 10) / 10;
		if (roundedTime > 60) {
			roundedTime = 60;
		}
		if ((levelsTime[id - 1] == 0) || (roundedTime < levelsTime[id - 1])) {
			int prevLevelScore = GetLevelScore(id);
			levelsTime[id - 1] = roundedTime;
			int newLevelScore = GetLevelScore(id);
			score += (newLevelScore - prevLevelScore);

			SaveData();
		}
	}

	/// <summary>
	/// Returns only the achievements that became complete during this call, and saves if there are
	/// any. Achievements are checked in list order, so one that counts others sees only the
	/// completions made before it in this pass.
	/// </summary>
	public List<Achievement> CheckAchievements() {
		List<Achievement> completedAchievs = new List<Achievement>();
		foreach (Achievement achievement in achievements) {
			if (!achievement.isComplete) {
				achievement.Check();
				if (achievement.isComplete) {
					completedAchievs.Add(achievement);
				}
			}
		}
		if (completedAchievs.Count > 0) {
			SaveData();
		}
		return completedAchievs;
	}

	/// <summary>
	/// Returns the first match, or null when no achievement has that id.
	/// </summary>
	public Achievement GetAchievementById(string id) {
		foreach (Achievement achievement in achievements) {
			if (achievement.info.id == id) {
				return achievement;
			}
		}
		return null;
	}

	public Achievement GetAchievementByPlayServicesId(string id) {
		foreach (Achievement achievement in achievements) {
			if (achievement.info.playServicesId == id) {
				return achievement;
			}
		}
		return null;
	}

	/// <summary>
	/// Matches both kind and param; null if none does.
	/// </summary>
	public Achievement GetAchievement(AchievementKind kind, int param) {
		foreach (Achievement achievement in achievements) {
			if (achievement.info.kind == kind && achievement.info.param == param) {
				return achievement;
			}
		}
		return null;
	}
}
