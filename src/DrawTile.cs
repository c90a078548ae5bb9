/*
 * Lets the player paint into a Tile.size square texture and scores the result against a reference
 * drawing. DrawPoint puts input points in a queue. Update stamps up to 20 of them per frame into
 * pixels with the brush loaded in Start, then uploads the texture once. ComparePixels measures the
 * overlap with sampleTile.drawing, sets needClear from the difficulty thresholds and raises
 * OnPixelCompared. Clear resets pixels, flags and queue and raises OnClear, while two HOTween
 * tweens fade the back sprite's color and the stroke's visibility.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class DrawTile : MonoBehaviour
{
	/// <summary>
	/// Raised at the end of every ComparePixels call with the draw and path percentages it
	/// computed.
	/// </summary>
	public Action<float, float> OnPixelCompared;
	public Action OnClear;

	public GameObject back;
	public Transform indicatorPivot;

	[HideInInspector]
	public Tile sampleTile;

	[HideInInspector]
	public Color32[] pixels;

	[HideInInspector]
	public Vector2 drawDelta;

	[HideInInspector]
	public bool wasDrawn;

	[HideInInspector]
	public bool isWholeDrawn;

	[HideInInspector]
	public bool wasClear = true;

	[HideInInspector]
	public bool needClear = false;

	/// <summary>
	/// The three static colors share RGB and differ only in alpha; Clear fades the back to
	/// clearColor.
	/// </summary>
	public static Color clearColor = new Color(1f, 0.5f, 0.5f, 1f);
	public static Color nearColor = new Color(1f, 0.5f, 0.5f, 0.25f);
	public static Color successColor = new Color(1f, 0.5f, 0.5f, 0f);

	private SpriteRenderer spriteRenderer;
	private Texture2D texture;
	private Color32[] brushPixels;
	/// <summary>
	/// Set by DrawBrush so that ApplyDraws uploads the texture only when pixels changed since the
	/// last upload.
	/// </summary>
	private bool needApply;

	private SpriteRenderer backSpriteRenderer;
	private Tweener backTween;
	private Color backStartColor;
	private Color backEndColor;

	/// <summary>
	/// HOTween animates this from 0 to 1 by finding it through the string "backFactor" in
	/// SetBackColor, so renaming the field breaks the fade; showFactor works the same way.
	/// </summary>
	[HideInInspector]
	public float backFactor;

	private Tweener showTween;
	private Color showStartColor;
	private Color showEndColor;
	private bool shown = true;

	[HideInInspector]
	public float showFactor;

	/// <summary>
	/// Points waiting to be stamped; DrawPoint appends to the end and Update drains from the front.
	/// </summary>
	private List<Vector2> pointsQueue = new List<Vector2>();

	void Awake()
	{
		backSpriteRenderer = back.GetComponent<SpriteRenderer>();
		// Sprite.Create keeps its default of 100 pixels per unit, which is why Start divides
		// Tile.size by 100 to get the tile's size in world units.
		texture = new Texture2D(Tile.size, Tile.size, TextureFormat.ARGB32, false);
		texture.wrapMode = TextureWrapMode.Clamp;
		Sprite sp = Sprite.Create(texture, new Rect(0, 0, Tile.size, Tile.size), new Vector2(0.5f, 0.5f));
		spriteRenderer = GetComponent<SpriteRenderer>();
		spriteRenderer.sprite = sp;
	}

	void Start()
	{
		float scale = Tile.size / 100f;
		back.transform.localScale = new Vector3(scale, scale, 1f);
		// Equals half the tile's world size minus the sample tile's position; e.g. Tile.size 512
		// gives 5.12 units, and a sample at (1, 0) yields (1.56, 2.56). sampleTile must be
		// assigned before Start.
		drawDelta = new Vector2(-(sampleTile.transform.localPosition.x - Tile.size / 100f / 2f), -(sampleTile.transform.localPosition.y - Tile.size / 100f / 2f));

		// The brush is read as Tile.brushSize by Tile.brushSize pixels. pixels is only allocated
		// here, so Clear cannot run before Start.
		Texture2D brushTex = Resources.Load<Texture2D>("Game/hand_brush_" + Tile.brushSize + "x" + Tile.brushSize);
		brushPixels = brushTex.GetPixels32();
		pixels = new Color32[Tile.size * Tile.size];
		Clear();
	}

	public void UpdateColors()
	{
		// Only the back's RGB is switched to clearColor and its current alpha is kept; the stroke
		// snaps to Tile.shapeColor at full or zero alpha according to shown.
		float curAlpha = backSpriteRenderer.color.a;
		Color bc = clearColor;
		bc.a = curAlpha;
		backSpriteRenderer.color = bc;
		// ShowTweenUpdate reads showEndColor on every step, so a running show tween heads toward
		// this new color.
		showEndColor =  Tile.shapeColor;
		showEndColor.a = shown ? 1f : 0f;
		spriteRenderer.color = showEndColor;
	}

	public void Clear()
	{
		// Dropping queued points first keeps Update from stamping strokes made before the clear.
		pointsQueue.Clear();
		wasClear = true;
		wasDrawn = false;
		isWholeDrawn = false;
		needClear = false;
		for(int i = 0; i < pixels.Length; ++i)
		{
			pixels[i] = new Color32(0, 0, 0, 0);
		}
		texture.SetPixels32(pixels);
		texture.Apply();
		SetBackColor(clearColor);
		if (OnClear != null)
		{
			OnClear();
		}
	}

	public void DrawPoint(Vector2 pt)
	{
		// Points up to half a brush outside the tile are accepted so that their stamp still
		// reaches the edge pixels; e.g. brushSize 20 allows x strictly between -10 and size + 10.
		if (pt.x > -Tile.brushSize / 2 && pt.x < Tile.size + Tile.brushSize / 2 && pt.y > -Tile.brushSize / 2 && pt.y < Tile.size + Tile.brushSize / 2)
		{
			pointsQueue.Add(pt);
		}
	}

	private void DrawBrush(Vector2 pt)
	{
		int dx = (int)pt.x - Tile.brushSize / 2;
		int dy = (int)pt.y - Tile.brushSize / 2;
		for(int x = 0; x < Tile.brushSize; ++x)
		{
			for(int y = 0; y < Tile.brushSize; ++y)
			{
				if (dx + x >= 0 && dx + x < Tile.size && dy + y >= 0 && dy + y < Tile.size)
				{
					// Keeping the whole color with the higher alpha means overlapping stamps never
					// build up opacity; on a tie the brush pixel wins.
					Color32 dC = pixels[(dy + y) * Tile.size + dx + x];
					Color32 bC = brushPixels[y * Tile.brushSize + x];

					// больший цвет
					// bigger color
					Color32 c = dC.a > bC.a ? dC : bC;

					pixels[(dy + y) * Tile.size + dx + x] = c;
				}
			}
		}

		// Set even when every pixel of the stamp fell outside the tile.
		wasDrawn = true;
		needApply = true;
	}
		
	private void ApplyDraws()
	{
		if (needApply)
		{
			texture.SetPixels32(pixels);
			texture.Apply();
			needApply = false;
		}
	}

	void Update()
	{
		if (pointsQueue.Count > 0)
		{
			// At most 20 stamps per frame spreads a long stroke over several frames, and the
			// texture is still uploaded only once per frame.
			for(int i = 0; i < 20 && pointsQueue.Count > 0; ++i)
			{
				Vector2 p = pointsQueue[0];
				DrawBrush(p);
				pointsQueue.RemoveAt(0);
			}
			ApplyDraws();
		}
	}

	/// <summary>
	/// Возвращает процент нарисованных пикселей
	/// </summary>
	public void ComparePixels(out float drawPercent, out float pathPercent)
	{
		// Expects sampleTile.drawing.pixels to have the same length and row layout as pixels,
		// since both are read with the same index.
		int same = 0, drawnCount = 0, totalCount = 0;
		for(int i = 0; i < sampleTile.drawing.pixels.Length; ++i)
		{
			if (sampleTile.drawing.pixels[i].a > 0 && pixels[i].a > 0)
			{
				same++;
			}
			if (pixels[i].a > 0)
			{
				drawnCount++;
			}
			if (sampleTile.drawing.pixels[i].a > 0)
			{
				totalCount++;
			}
		}

		drawPercent = 0;
		if (drawnCount > 0 && totalCount > 0)
		{
			// The coverage ratio is folded into 0..1 and squared, which penalizes both too little
			// and too much paint. E.g. 120 drawn against 100 expected gives 1/1.2 ≈ 0.833, squared
			// 0.694; with 90 overlapping, direct is 90/120 = 0.75, so drawPercent ≈ 0.52.
			float k = (float)drawnCount / (float)totalCount;
			if (k > 1f)
			{
				k = 1 / k; // на случай, когда зарисовали больше
			}
			k *= k;
			float direct = (float)same / drawnCount;
			drawPercent = direct * k;
		}

		isWholeDrawn = drawnCount == sampleTile.drawing.pixels.Length;

		int samePath = 0;
		foreach(Vector2 p in sampleTile.drawing.path)
		{
			// Path points are truncated to whole pixel coordinates before indexing.
			int index = (int)p.y * Tile.size + (int)p.x;
			if (pixels[index].a > 0)
			{
				samePath++;
			}
		}

		pathPercent = 0;
		if (sampleTile.drawing.path.Count > 0)
		{
			pathPercent = (float)samePath / sampleTile.drawing.path.Count;
		}

		// нужно ли стирать
		// check clear need
		needClear = false;
		// Thresholds are checked only once at least as many pixels are drawn as the reference has,
		// so a drawing with fewer painted pixels is not flagged. If the difficulty matches no
		// case, both thresholds stay 0 and needClear stays false.
		if (drawnCount >= totalCount)
		{
			float drawAccuracy = 0f;
			float pathAccuracy = 0f;

			if (ProfilesManager.currentProfile.currentLevelInfo.isTraining)
			{
				drawAccuracy = Settings.trainingDrawAccuracy;
				pathAccuracy = Settings.trainingPathAccuracy;
			}
			else
			{
				switch(Settings.difficulty)
				{
				case Difficulty.Easy:
					drawAccuracy = Settings.easyDrawAccuracy;
					pathAccuracy = Settings.easyPathAccuracy;
					break;
				case Difficulty.Normal:
					drawAccuracy = Settings.normalDrawAccuracy;
					pathAccuracy = Settings.normalPathAccuracy;
					break;
				case Difficulty.Hard:
					drawAccuracy = Settings.hardDrawAccuracy;
					pathAccuracy = Settings.hardPathAccuracy;
					break;
				}
			}
			if (drawPercent < drawAccuracy || pathPercent < pathAccuracy)
			{
				needClear = true;
			}
		}
		if (OnPixelCompared != null)
		{
			OnPixelCompared(drawPercent, pathPercent);
		}
	}

	/// <summary>
	/// Kills any running back fade and starts a new one from the current color, so a change made
	/// mid-fade continues smoothly. The 0.4 s tween ignores the time scale.
	/// </summary>
	public void SetBackColor(Color color, float delay = 0f)
	{
		if (backTween != null)
		{
			HOTween.Kill(backTween);
		}
		backStartColor = backSpriteRenderer.color;
		backEndColor = color;
		backFactor = 0f;

		TweenParms tp = new TweenParms();
		tp.Prop("backFactor", 1f);
		tp.Ease(EaseType.EaseOutCubic);
		tp.Delay(delay);
		tp.UpdateType(UpdateType.TimeScaleIndependentUpdate);
		tp.OnUpdate(new TweenDelegate.TweenCallback(BackTweenUpdate));
		tp.OnComplete(new TweenDelegate.TweenCallback(BackTweenComplete));
		backTween = HOTween.To(this, 0.4f, tp);
	}

	private void BackTweenUpdate()
	{
		Color c = Color.Lerp(backStartColor, backEndColor, backFactor);
		backSpriteRenderer.color = c;
	}

	private void BackTweenComplete()
	{
		backTween = null;
	}

	public void Show(float delay = 0f)
	{
		// Show and Hide return early when already in the requested state, so a repeated call does
		// not restart the fade.
		if (shown)
		{
			return;
		}
		shown = true;
		StartShowTween(delay);
	}

	public void Hide(float delay = 0f)
	{
		if (!shown)
		{
			return;
		}
		shown = false;
		StartShowTween(delay);
	}

	private void StartShowTween(float delay = 0f)
	{
		if (showTween != null)
		{
			HOTween.Kill(showTween);
		}
		showStartColor = spriteRenderer.color;
		showEndColor = Tile.shapeColor;
		showEndColor.a = shown ? 1f : 0f;
		showFactor = 0f;

		TweenParms tp = new TweenParms();
		tp.Prop("showFactor", 1f);
		tp.Ease(EaseType.EaseOutCubic);
		tp.Delay(delay);
		tp.UpdateType(UpdateType.TimeScaleIndependentUpdate);
		tp.OnUpdate(new TweenDelegate.TweenCallback(ShowTweenUpdate));
		tp.OnComplete(new TweenDelegate.TweenCallback(ShowTweenComplete));
		showTween = HOTween.To(this, 0.4f, tp);
	}

	private void ShowTweenUpdate()
	{
		Color c = Color.Lerp(showStartColor, showEndColor, showFactor);
		spriteRenderer.color = c;
	}

	private void ShowTweenComplete()
	{
		showTween = null;
	}
}
