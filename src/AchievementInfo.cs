/*
 * Builds one achievement record from a JSON node with short keys: it maps the kind string onto
 * AchievementKind and copies the numeric parameter, image, color, photo and platform ids into
 * plain fields.
 */
using SimpleJSON;
using System.Collections.Generic;

public class AchievementInfo
{
	public string id;
	public AchievementKind kind;
	public int param;
	public string color;
	public string image;
	public string vkPhoto;
	public string playServicesId;

	public LocalizedString title;
	public LocalizedString description;

	public AchievementInfo(JSONNode node)
	{
		id = node["id"];
		// Only the seven listed strings set kind; any other value, or a missing key, leaves kind
		// at the enum's default.
		switch((string)node["k"])
		{
			case "TileDrawn": kind = AchievementKind.TileDrawn; break;
			case "WholeTileDrawn": kind = AchievementKind.WholeTileDrawn; break;
			case "PureLevels": kind = AchievementKind.PureLevels; break;
			case "LevelsComplete": kind = AchievementKind.LevelsComplete; break;
			case "PageComplete": kind = AchievementKind.PageComplete; break;
			case "AllPagesComplete": kind = AchievementKind.AllPagesComplete; break;
			case "AllAchievsTaken": kind = AchievementKind.AllAchievsTaken; break;
		}
		param = node["p"].AsInt;
		image = node["i"];
		vkPhoto = node["v"];
		color = node["c"];
		playServicesId = node["ps"];
		title = new LocalizedString(node["t"]);
		description = new LocalizedString(node["d"]);
	}
}
