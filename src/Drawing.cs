/*
 * Renders a reference drawing into a Color32 buffer by stamping brushPixels along lines, arcs and
 * cubic Bezier curves. Shape coordinates are fractions scaled by size, and stamps are spaced about
 * brushDistance pixels apart. Points that land inside the size square are also appended to path,
 * which DrawTile.ComparePixels uses for its path percentage.
 */
using UnityEngine;
using System.Collections.Generic;

public class Drawing
{
	public int size = 512; // final texture size
	public int width = 512; // texture to calc size
	public int height = 512; // texture to calc size
	/// <summary>
	/// dX and dY shift the size-square drawing area inside a buffer whose rows are width pixels
	/// long; DrawPoint adds them to every index.
	/// </summary>
	public int dX;
	public int dY;
	public Color32[] pixels;
	public Color32[] brushPixels;
	public List<Vector2> path;
	public int brushSize = 100;
	public int brushDistance = 10; // paint every N px

	public void DrawPoint(Vector2 pt)
	{
		int sX = (int)pt.x - brushSize / 2;
		int sY = (int)pt.y - brushSize / 2;
		for(int y = 0; y < brushSize; ++y)
		{
			for(int x = 0; x < brushSize; ++x)
			{
				if (sX + x >= 0 && sX + x < size && sY + y >= 0 && sY + y < size)
				{
					Color32 dC = pixels[(dY +  sY + y) * width + dX + sX + x];
					Color32 sC = brushPixels[y * brushSize + x];
					
					// больший цвет
					// bigger color
						Color32 c = dC.a > sC.a ? dC : sC;
						// Unlike DrawTile, overlapping stamps add their alphas, capped at 255, so
						// opacity builds up; e.g. 200 + 100 gives 255, while RGB comes from the
						// more opaque pixel.
						int alpha = dC.a + sC.a;
						if(alpha > 255)
						{
							alpha = 255;
						}
						c.a = (byte)alpha;

					pixels[(dY +  sY + y) * width + dX + sX + x] = c;
				}
			}
		}
	}

	public void DrawShape(ShapeInfo shapeInfo)
	{
		// A type with no case leaves the drawing unchanged.
		switch(shapeInfo.type)
		{
		case ShapeType.Line:
			DrawLine((LineShapeInfo)shapeInfo);
			break;
		case ShapeType.Arc:
			DrawArc((ArcShapeInfo)shapeInfo);
			break;
		case ShapeType.Bezier:
			DrawBezier((BezierShapeInfo)shapeInfo);
			break;
		}
	}

	public void DrawLine(LineShapeInfo shapeInfo)
	{
		Vector2 pos1 = new Vector2(shapeInfo.pos1.x * size, shapeInfo.pos1.y * size);
		Vector2 pos2 = new Vector2(shapeInfo.pos2.x * size, shapeInfo.pos2.y * size);
		// E.g. a 100 px line with brushDistance 10 gives 10 stamps at t = 0.1 to 1.0 after the
		// start stamp. The start is stamped but not added to path.
		int dotsCount = (int)Mathf.Round(Vector2.Distance(pos1, pos2) / brushDistance);
		dotsCount = Mathf.Max(1, dotsCount);

		DrawPoint(pos1);
		for(int dotI = 0; dotI < dotsCount; ++dotI)
		{
			Vector2 dot = Vector2.Lerp(pos1, pos2, 1f / dotsCount * (dotI + 1));
			DrawPoint(dot);
			if (dot.x >= 0 && dot.x < size && dot.y >= 0 && dot.y < size)
			{
				path.Add(dot);
			}
		}
	}

	public void DrawArc(ArcShapeInfo shapeInfo)
	{
		Vector2 pos = new Vector2(shapeInfo.center.x * size, shapeInfo.center.y * size);
		float R1 = shapeInfo.radius.x * size;
		float R2 = shapeInfo.radius.y * size;
		// The length is approximated with the larger radius, and angles are in degrees. E.g. 0 to
		// 90 with radius 100 px gives L ≈ 157 and 16 steps; because the loop is inclusive, that
		// makes 17 stamps covering both ends.
		float L = (shapeInfo.toAngle - shapeInfo.fromAngle) * Mathf.Deg2Rad * Mathf.Max (R1, R2);
		int dotsCount = (int)Mathf.Round(L / brushDistance);
		float angleStep = (shapeInfo.toAngle - shapeInfo.fromAngle) / dotsCount;
		float angle = shapeInfo.fromAngle;
		for(int dotI = 0; dotI <= dotsCount; ++dotI)
		{
			Vector2 dot = new Vector2(pos.x + R1 * Mathf.Cos(angle * Mathf.Deg2Rad), pos.y + R2 * Mathf.Sin(angle * Mathf.Deg2Rad));
			DrawPoint(dot);
			angle += angleStep;
			if (dot.x >= 0 && dot.x < size && dot.y >= 0 && dot.y < size)
			{
				path.Add(dot);
			}
		}
	}

	public void DrawBezier(BezierShapeInfo shapeInfo)
	{
		Vector2 pos1 = new Vector2(shapeInfo.pos1.x * size, shapeInfo.pos1.y * size);
		Vector2 pos2 = new Vector2(shapeInfo.pos2.x * size, shapeInfo.pos2.y * size);
		Vector2 pos3 = new Vector2(shapeInfo.pos3.x * size, shapeInfo.pos3.y * size);
		Vector2 pos4 = new Vector2(shapeInfo.pos4.x * size, shapeInfo.pos4.y * size);

		Bezier bz = new Bezier(new Vector2[]{pos1, pos2, pos3, pos4});
		float L = bz.GetLength();
		int dotsCount = (int)Mathf.Round(L / brushDistance);
		dotsCount = Mathf.Max(1, dotsCount);

		DrawPoint(pos1);
		for(int dotI = 0; dotI < dotsCount; ++dotI)
		{
			// Sampling by length rather than by curve parameter keeps the stamps evenly spaced
			// along the curve.
			Vector2 dot = bz.GetPointByLength(L * (1f / dotsCount) * (dotI + 1));
			DrawPoint(dot);
			if (dot.x >= 0 && dot.x < size && dot.y >= 0 && dot.y < size)
			{
				path.Add(dot);
			}
		}
	}

	/// <summary>
	/// Only pixels are reset; path keeps its points.
	/// </summary>
	public void Clear()
	{
		for(int i = 0; i < pixels.Length; ++i)
		{
			pixels[i] = new Color32(0, 0, 0, 0);
		}
	}
}
