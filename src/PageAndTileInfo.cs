/*
 * Parses compact JSON nodes into page and tile descriptions. A page keeps its star requirement,
 * training flag, raw levels and animation strings, localized title and description, and
 * comma-split notes. A tile reads an optional type and a list of shapes, creating a line, arc or
 * Bezier shape from each entry's one-letter kind and skipping any other kind.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class PageInfo {
	public int id;
	public int starsRequired;
	public bool isTraining;
	public string color;
	public string levels;
	public string animation;
	public LocalizedString title;
	public LocalizedString description;
	public string[] notes;

	/// <summary>
	/// The id is supplied by the caller, not read from the node.
	/// </summary>
	public PageInfo(JSONNode node, int id) {
		this.id = id;
		this.starsRequired = node["s"].AsInt;
		this.isTraining = node["tr"].AsBool;
		this.levels = node["l"];
		this.animation = node["a"];
		this.title = new LocalizedString(node["t"]);
		this.description = new LocalizedString(node["d"]);

		string notesString = node["m"];
		// For example, "a,b" becomes ["a","b"]; an empty string becomes a single empty entry.
		this.notes = notesString.Split(new char[]{ ',' });
	}
}

public class ArcShapeInfo: ShapeInfo {
	public Vector2 center;
	public Vector2 radius;
	public float fromAngle;
	public float toAngle;
	
	public ArcShapeInfo(JSONNode node) {
		this.type = ShapeType.Arc;
		this.center = new Vector2(node["x"].AsFloat, node["y"].AsFloat);
		this.radius = new Vector2(node["rx"].AsFloat, node["ry"].AsFloat);
		this.fromAngle = node["fr"].AsFloat;
		this.toAngle = node["to"].AsFloat;
	}
}

public class BezierShapeInfo: ShapeInfo {
	public Vector2 pos1;
	public Vector2 pos2;
	public Vector2 pos3;
	public Vector2 pos4;

	public BezierShapeInfo(JSONNode node) {
		this.type = ShapeType.Bezier;
		this.pos1 = new Vector2(node["x1"].AsFloat, node["y1"].AsFloat);
		this.pos2 = new Vector2(node["x2"].AsFloat, node["y2"].AsFloat);
		this.pos3 = new Vector2(node["x3"].AsFloat, node["y3"].AsFloat);
		this.pos4 = new Vector2(node["x4"].AsFloat, node["y4"].AsFloat);
	}
}

public class LineShapeInfo: ShapeInfo {
	public Vector2 pos1;
	public Vector2 pos2;
	
	public LineShapeInfo(JSONNode node) {
		this.type = ShapeType.Line;
		this.pos1 = new Vector2(node["x1"].AsFloat, node["y1"].AsFloat);
		this.pos2 = new Vector2(node["x2"].AsFloat, node["y2"].AsFloat);
	}
}

/// <summary>
/// Each subclass constructor sets type; a plain ShapeInfo keeps the enum's default value.
/// </summary>
public class ShapeInfo {
	public ShapeType type;

	public ShapeInfo() {
	}
}

public class TileInfo {
	public TileType type;
	public List<ShapeInfo> shapes;
	
	public TileInfo(JSONNode node) {
		// Only "hidden", in any letter case, is recognized; anything else leaves type at the
		// enum's default.
		if (!string.IsNullOrEmpty(node["t"])) {
			string tileTypeString = node["t"];
			switch (tileTypeString.ToLower()) {
			case "hidden": 
                this.type = TileType.Hidden; 
                break;
			}
		}

		this.shapes = new List<ShapeInfo>();
		
		for (int i = 0; i < node["shs"].Count; i++) {
			string kind = node["shs"][i]["s"];
			ShapeInfo shape = null;
			// Kinds are matched without regard to case; an unrecognized kind leaves shape null,
			// and it is not added.
			switch (kind.ToLower()) {
			case "l": shape = new LineShapeInfo(node["shs"][i]); break;
			case "a": shape = new ArcShapeInfo(node["shs"][i]); break;
			case "b": shape = new BezierShapeInfo(node["shs"][i]); break;
			}
			if (shape != null) {
				this.shapes.Add(shape);
			}
		}
	}
}
