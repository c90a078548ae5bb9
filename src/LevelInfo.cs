/*
 * Holds one level's grid size and row-major tile list parsed from JSON, and takes its color from
 * the page that its id falls on.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

public class LevelInfo
{
	public int id;
	public int num;
	public int pageId;
	public bool isTraining;
	public int width;
	public int height;
	public string color;
	public List<TileInfo> tiles;

	public LevelInfo(JSONNode node, int id, int pageId)
	{
		this.id = id;
		this.pageId = pageId;
		num = node["n"].AsInt;
		width = node["w"].AsInt;
		height = node["h"].AsInt;
		tiles = new List<TileInfo>();
		for (int j = 0; j < node["tls"].Count; j++)
		{
			TileInfo ti = new TileInfo(node["tls"][j]);
			tiles.Add(ti);
		}

		CalcColor();
	}

	public TileInfo GetTile(int x, int y)
	{
		// Tiles are stored row by row, so with width 2 the cell (1,1) is index 3.
		return tiles[y*width+x];
	}

	void CalcColor()
	{
		// The page is computed from id rather than pageId; with levelsOnPage 20, id 21 gives
		// 20/20+1 = page 2.
		int i = (id-1)/Settings.levelsOnPage+1;
		PageInfo info = Info.GetPageById(i);
		color = info.color;
	}

	string GetHorizontalColor(string startColor, int x, int y)
	{
		// Each color helper shifts the start color's index by an offset and wraps it modulo the
		// palette size. The back-diagonal helper measures from the mirrored column using
		// Settings.levelColumns rather than width.
		int colorIndex = Settings.colorNames.IndexOf(startColor)+x;
		return Settings.colorNames[colorIndex % Settings.colorNames.Count];
	}

	string GetDiagonalColor(string startColor, int x, int y)
	{
		int colorIndex = Settings.colorNames.IndexOf(startColor)+Mathf.Abs(y-x);
		return Settings.colorNames[colorIndex % Settings.colorNames.Count];
	}

	string GetBackDiagonalColor(string startColor, int x, int y)
	{
		int colorIndex = Settings.colorNames.IndexOf(startColor)+Mathf.Abs(y-(Settings.levelColumns-x-1));
		return Settings.colorNames[colorIndex % Settings.colorNames.Count];
	}
}
