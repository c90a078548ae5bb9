/*
 * Signs the player in to Google Play Games and, once signed in, syncs the current profile's score
 * and achievements with the platform. Every reporting method checks isAuthenticated first, so
 * before a successful sign-in they do nothing.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

public delegate void SocialManagerEventHandler();

public class SocialManager
{
	public static event SocialManagerEventHandler OnAuthenticate;
	public static bool isAuthenticated = false;

	public static void Init()
	{
		PlayGamesPlatform.DebugLogEnabled = true;
		PlayGamesPlatform.Activate();
		Social.localUser.Authenticate((bool success) => {
			// isAuthenticated is set before the report calls because each of them returns early
			// while it is false; checking it here also keeps a repeated success from replaying the
			// sync and OnAuthenticate.
			if (!isAuthenticated && success && Social.localUser.authenticated)
            {
				isAuthenticated = true;
                ReportScore();
                for (int i = 0; i < ProfilesManager.currentProfile.achievements.Count; i++)
				{
					ReportAchievement(ProfilesManager.currentProfile.achievements[i].info.id);
                }
				LoadAchievements();
				if(OnAuthenticate != null)
					OnAuthenticate();
			}
		});
	}

    public static void ReportScore()
    {
		if(isAuthenticated)
        	Social.ReportScore(ProfilesManager.currentProfile.score, Info.playServicesLeaderboardId, (bool success) => {
		});
	}

	public static void LoadAchievements()
    {
		if(isAuthenticated)
			Social.LoadAchievements((IAchievement[] achievements) => {
				for (int i = 0; i < achievements.Length; i++) {
					// Platform entries with no matching profile achievement are skipped; matches
					// take only the platform's completed flag.
					Achievement profileAchievement = ProfilesManager.currentProfile.GetAchievementByPlayServicesId(achievements [i].id);
					if(profileAchievement != null)
						profileAchievement.isStoredComplete = achievements [i].completed;
				}
			});
	}

    public static void ReportAchievement(string id)
    {
		if (isAuthenticated)
        {
			Achievement achievement = ProfilesManager.currentProfile.GetAchievementById(id);
			Social.ReportProgress(achievement.info.playServicesId, achievement.progress, (bool success) => {
			});
		}
    }
}
