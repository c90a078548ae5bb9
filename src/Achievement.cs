/*
 * Models per-profile achievements: each subclass's Check recounts progress from the current
 * profile and decides whether the achievement is complete. Completion reads true when either the
 * stored flag or the runtime flag is set. Counting subclasses return early once complete, recount
 * from zero, and call SocialManager.ReportAchievement whenever the tally moves. PureLevels,
 * TileDrawn and WholeTileDrawn report only when their isComplete setter turns the runtime flag
 * from false to true. Profile builds one object per configured achievement, restores saved state
 * through SetParams, then calls Check.
 */
using UnityEngine;

public class Achievement {
	public AchievementInfo info;
	public int count;
	
	/// <summary>
	/// mIsStoredComplete changes only through isStoredComplete; mIsComplete changes through
	/// SetParams and the isComplete setters. Because isComplete ORs the two, clearing one flag
	/// leaves the achievement complete while the other is still set.
	/// </summary>
	protected bool mIsStoredComplete;
	protected bool mIsComplete;

	public Achievement(AchievementInfo info) {
		this.info = info;
	}

	/// <summary>
	/// Writes the field directly instead of going through isComplete, so restoring saved state from
	/// Profile.Load never reaches the reporting setters of the subclasses.
	/// </summary>
	public void SetParams(bool complete, int count) {
		this.mIsComplete = complete;
		this.count = count;
	}

	public virtual void Check() {
	}

	public virtual bool isStoredComplete {
		get {
			return mIsStoredComplete;
		}
		set {
			this.mIsStoredComplete = value;
		}
	}

	public virtual bool isComplete {
		get {
			return mIsStoredComplete || mIsComplete;
		}
		set {
			this.mIsComplete = value;
		}
	}

	/// <summary>
	/// The base class has no measure of progress; its text is just the raw count, for example "3".
	/// </summary>
	public virtual float progress {
		get {
			return 0;
		}
	}

	public virtual string progressString {
		get {
			return string.Empty + count;
		}
	}
}

public class AllAchievsTakenAchievement: Achievement {
	public AllAchievsTakenAchievement(AchievementInfo info) : base(info) {
	}
	
	public override void Check() {
		// A completed achievement is never recounted, so count stays at the value it had when it
		// completed.
		if (isComplete) {
			return;
		}
		// The previous tally is kept so a report is sent only when the recount differs from it.
		int prevCount = count;
		count = 0;
		// Entry i of Info.achievements is matched to entry i of the profile's list; Profile.Init
		// builds that list in the same order.
		for (int i = 0; i < Info.achievements.Count; i++) {
			if (ProfilesManager.currentProfile.achievements[i].isComplete) {
				count++;
			}
		}
		// The target is one less than the total because the profile's list also contains this
		// achievement, and it cannot be complete while this code runs.
		isComplete = count == (Info.achievements.Count - 1);
		if (prevCount != count) {
			SocialManager.ReportAchievement(info.id);
		}
	}
	
	public override float progress {
		get {
			if (isComplete) {
				return 100;
			}
			// For example, 4 of 9 other achievements gives 4 / 9 * 100 = 44.4, which rounds to 44.
			return Mathf.Round(((float)count / (float)(Info.achievements.Count - 1)) * 100);
		}
	}
	
	public override string progressString {
		get {
			return ((int)progress) + "%";
		}
	}
}

public class AllPagesCompleteAchievement: Achievement {
	public AllPagesCompleteAchievement(AchievementInfo info) : base(info) {
	}
	
	public override void Check() {
		if (isComplete) {
			return;
		}
		int prevCount = count;
		count = 0;
		// Counts the profile's completed PageComplete achievements and compares that number with
		// the number of pages.
		for (int i = 0; i < ProfilesManager.currentProfile.achievements.Count; i++) {
			if (ProfilesManager.currentProfile.achievements[i].info.kind == AchievementKind.PageComplete && ProfilesManager.currentProfile.achievements[i].isComplete) {
				count++;
			}
		}
		isComplete = count == Info.pages.Count;
		if (prevCount != count) {
			SocialManager.ReportAchievement(info.id);
		}
	}
	
	public override float progress {
		get {
			if (isComplete) {
				return 100;
			}
			// For example, 3 of 12 pages gives 25.
			return Mathf.Round(((float)count / (float)Info.pages.Count) * 100);
		}
	}
	
	public override string progressString {
		get {
			return ((int)progress) + "%";
		}
	}
}

public class LevelsCompleteAchievement: Achievement {
	public LevelsCompleteAchievement(AchievementInfo info) : base(info) {
	}
	
	public override void Check() {
		if (isComplete) {
			return;
		}
		int prevCount = count;
		count = 0;
		// Level ids are 1-based, so this checks ids 1 through Info.levels.Count.
		for (int i = 0; i < Info.levels.Count; i++) {
			if (ProfilesManager.currentProfile.IsLevelComplete(i + 1)) {
				count++;
			}
		}
		// The count is capped at the target. With param 50 and 62 levels done, count becomes 50,
		// the achievement completes, and progress never goes above 100.
		count = Mathf.Min(count, info.param);
		isComplete = count == info.param;
		if (prevCount != count) {
			SocialManager.ReportAchievement(info.id);
		}
	}
	
	public override float progress {
		get {
			if (isComplete) {
				return 100;
			}
			return Mathf.Round(((float)count / (float)info.param) * 100);
		}
	}
	
	public override string progressString {
		get {
			return ((int)progress) + "%";
		}
	}
}

public class PageCompleteAchievement: Achievement {
	public PageCompleteAchievement(AchievementInfo info) : base(info) {
	}
	
	public override void Check() {
		if (isComplete) {
			return;
		}
		// Covers the levels on page param. With a levelsOnPage of 10 and param 2, from is 11 and
		// to is 21, so ids 11 to 20 are checked.
		int from = (info.param - 1) * Settings.levelsOnPage + 1;
		int to = from + Settings.levelsOnPage;
		int prevCount = count;
		count = 0;
		for (int i = from; i < to; i++) {
			if (ProfilesManager.currentProfile.IsLevelComplete(i)) {
				count++;
			}
		}
		isComplete = count == Settings.levelsOnPage;
		if (prevCount != count) {
			SocialManager.ReportAchievement(info.id);
		}
	}
	
	public override float progress {
		get {
			if (isComplete) {
				return 100;
			}
			return Mathf.Round(((float)count / (float)Settings.levelsOnPage) * 100);
		}
	}
	
	public override string progressString {
		get {
			return ((int)progress) + "%";
		}
	}
}

public class PureLevelsAchievement: Achievement {
	public PureLevelsAchievement(AchievementInfo info) : base(info) {
	}
	
	public override void Check() {
		if (isComplete) {
			return;
		}
		// The count is updated but not reported; the report comes only from the isComplete setter
		// when the goal is reached.
		count = Mathf.Min(ProfilesManager.currentProfile.pureLevelsCount, info.param);
		isComplete = count == info.param;
	}
	
	public override bool isComplete {
		get {
			return mIsStoredComplete || mIsComplete;
		}
		set {
			// Reports once, when the runtime flag flips from false to true; assigning the same
			// value again does nothing.
			if (mIsComplete != value) {
				mIsComplete = value;
				if (mIsComplete) {
					SocialManager.ReportAchievement(info.id);
				}
			}
		}
	}
	
	public override float progress {
		get {
			// All or nothing: 100 when complete, otherwise 0. That is why progressString below is
			// empty.
			return isComplete ? 100 : 0;
		}
	}
	
	public override string progressString {
		get {
			return string.Empty;
		}
	}
}

/// <summary>
/// No Check override, so this stays incomplete until other code sets isComplete or saved state is
/// restored.
/// </summary>
public class TileDrawnAchievement: Achievement {
	public TileDrawnAchievement(AchievementInfo info) : base(info) {
	}
	
	public override bool isComplete {
		get {
			return mIsStoredComplete || mIsComplete;
		}
		set {
			if (mIsComplete != value) {
				mIsComplete = value;
				if (mIsComplete) {
					SocialManager.ReportAchievement(info.id);
				}
			}
		}
	}
	
	public override float progress {
		get {
			return isComplete ? 100 : 0;
		}
	}
	
	public override string progressString {
		get {
			return string.Empty;
		}
	}
}

/// <summary>
/// Same pattern as TileDrawnAchievement: completion is set from outside and reported once on the
/// false-to-true change.
/// </summary>
public class WholeTileDrawnAchievement: Achievement {
	public WholeTileDrawnAchievement(AchievementInfo info) : base(info) {
	}
	
	public override bool isComplete {
		get {
			return mIsStoredComplete || mIsComplete;
		}
		set {
			if (mIsComplete != value) {
				mIsComplete = value;
				if (mIsComplete) {
					SocialManager.ReportAchievement(info.id);
				}
			}
		}
	}
	
	public override float progress {
		get {
			return isComplete ? 100 : 0;
		}
	}
	
	public override string progressString {
		get {
			return string.Empty;
		}
	}
}
