/*
 * Loads all static game content once at startup: the page list, then each page's level file, then
 * the achievements file, and finally a built-in demo level. Page and level ids are 1-based and
 * assigned in load order, and the lookups index the lists directly with id minus one.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class Info 
{
	public static List<PageInfo> pages;
	public static LevelInfo demoLevel;
	public static List<LevelInfo> levels;
	public static List<AchievementInfo> achievements;

	public static string playServicesAppId;
	public static string playServicesLeaderboardId;

	public static void Init()
	{
		TextAsset textAsset = Resources.Load<TextAsset>("level-pages");
		JSONNode json = JSON.Parse(textAsset.ToString());

		pages = new List<PageInfo>();
		for (int i = 0; i < json["pgs"].Count; i++)
		{
			PageInfo info = new PageInfo(json["pgs"][i], i+1);
			// Colors cycle through Settings.colorNames starting at index 6, so page i+1 takes
			// colorNames[(i+6) % count]; training pages are then set to colorNames[5].
			info.color = Settings.colorNames[(i + 6) % Settings.colorNames.Count];

			if (info.isTraining)
				info.color = Settings.colorNames[5];
			
			pages.Add(info);
		}
			
		// Level ids run on continuously across pages, so the first level of page 2 follows the
		// last level of page 1. The pages list must already be filled, because LevelInfo looks up
		// its color through GetPageById.
		int levelId = 0;
		levels = new List<LevelInfo>();
		for (int i = 0; i < pages.Count; i++)
		{
			string json_path = pages[i].levels;
			textAsset = Resources.Load<TextAsset>(json_path);
			json = JSON.Parse(textAsset.ToString());
			for (int k = 0; k < json["lvs"].Count; k++)
			{
				levelId++;
				LevelInfo info = new LevelInfo(json["lvs"][k], levelId, i+1);
				info.isTraining = pages[i].isTraining;
				levels.Add(info);
			}
		}

		textAsset = Resources.Load<TextAsset>("achievements");
		json = JSON.Parse(textAsset.ToString());

		playServicesAppId = json["app"]["ps"];
		playServicesLeaderboardId = json["lb"]["ps"];

		achievements = new List<AchievementInfo>();
		for (int i = 0; i < json["ach"].Count; i++)
		{
			string strId = json["ach"][i]["id"];
			// Entries with the ids td4 and td5 are skipped, so achievements can hold fewer items
			// than the file.
			if (strId == "td4" || strId == "td5")
				continue;
			AchievementInfo info = new AchievementInfo(json["ach"][i]);
			achievements.Add(info);
		}

		json = JSON.Parse(GetDemoLevel());
		// The demo level gets id 0 and pageId 0, outside the 1-based ranges used by GetLevelById
		// and GetPageById.
		demoLevel = new LevelInfo(json, 0, 0);
	}

	public static PageInfo GetPageById(int id)
	{
		return pages[id-1];
	}

	public static LevelInfo GetLevelById(int id)
	{
		return levels[id-1];
	}

	public static List<LevelInfo> GetLevelsByPageId(int id)
	{
		List<LevelInfo> result = new List<LevelInfo>();
		for (int i = 0; i < levels.Count; i++)
		{
			if (levels[i].pageId == id)
			{
				result.Add(levels[i]);
			}
		}
		return result;
	}

	static string GetDemoLevel()
	{
		string json = "{\"w\":\"2\",\"h\":\"2\",\"n\":\"0\",\"tls\":[{\"t\":\"hidden\",\"shs\":[{\"s\":\"l\",\"x1\":\"0\",\"y1\":\"1\",\"x2\":\"1\",\"y2\":\"0\"},]},{\"t\":\"hidden\",\"shs\":[{\"s\":\"l\",\"x1\":\"0\",\"y1\":\"0\",\"x2\":\"1\",\"y2\":\"1\"},]},{\"shs\":[{\"s\":\"l\",\"x1\":\"0\",\"y1\":\"0\",\"x2\":\"1\",\"y2\":\"1\"},]},{\"t\":\"hidden\",\"shs\":[{\"s\":\"l\",\"x1\":\"0\",\"y1\":\"1\",\"x2\":\"1\",\"y2\":\"0\"},]},]}";

		return json;
	}
}
