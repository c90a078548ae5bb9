/*
 * Paints one tile's shapes into a square pixel buffer and shows it as a sprite; hidden tiles also
 * get a DrawTile child and start transparent. Visibility fades the sprite alpha over 0.4 s toward
 * 1 when shown, 0.2 with only a hint on, or 0 otherwise. Game drives Lock, Reset and the hints.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class Tile : MonoBehaviour {

	#region Static

	public static Color shapeColor  = new Color(1, 1, 1, 1);
	public static int size          = 512;
	public static int brushSize     = 100;
	public static int brushDistance = 10;
	public static int handBrushDistance = 10;

	#endregion

	#region Public
	public System.Action OnShow;

	[HideInInspector] public TileInfo info;
	[HideInInspector] public Drawing drawing;
	[HideInInspector] public bool locked;
	[HideInInspector] public bool shown = true;

	[HideInInspector] public DrawTile drawTile;

	/// <summary>
	/// HOTween writes this field by name from 0 to 1 and ShowTweenUpdate reads it, so renaming it
	/// breaks the fade.
	/// </summary>
	[HideInInspector] public float showFactor;
	#endregion

	#region Private

	private SpriteRenderer spriteRenderer;
	private Texture2D texture;
	private bool hintShown;

	private Tweener showTween;
	private Color showStartColor;
	private Color showEndColor;
	#endregion

	#region Messages

	/// <summary>
	/// Size and brush statics are read once here, when Game has set them for this level; Start fills
	/// the pixel buffer and brush with these same values.
	/// </summary>
	void Awake() {
		drawing = new Drawing();
		drawing.size = size;
		drawing.width = size;
		drawing.height = size;
		drawing.brushSize = brushSize;
		drawing.brushDistance = brushDistance;
		texture = new Texture2D(size, size, TextureFormat.ARGB32, false);
		texture.wrapMode = TextureWrapMode.Clamp;
		Sprite sprite = Sprite.Create(texture, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f));
		spriteRenderer = GetComponent<SpriteRenderer>();
		spriteRenderer.sprite = sprite;
	}

	// Use this for initialization
	void Start() {
		// Draw
		Texture2D brush = Resources.Load<Texture2D>("Game/brush_" + drawing.brushSize + "x" + drawing.brushSize);
		// The brush is loaded by a name built from brushSize, so a brush_NxN resource must exist
		// for every size Game sets, such as brush_32x32 for a three-tile side.
		drawing.brushPixels = brush.GetPixels32();
		drawing.pixels = new Color32[drawing.size * drawing.size];
		for (int i = 0; i < drawing.pixels.Length; i++) {
			drawing.pixels[i] = new Color32(0, 0, 0, 0);
		}
		drawing.path = new List<Vector2>();
		foreach (ShapeInfo shape in info.shapes) {
			drawing.DrawShape(shape);
		}
		texture.SetPixels32(drawing.pixels);
		texture.Apply();
		// Instantiate draw tile
		if (info.type == TileType.Hidden) {
			GameObject drawTileObject = Instantiate(Resources.Load<GameObject>("Game/DrawTile"));
			drawTileObject.name = "DrawTile";
			drawTileObject.transform.SetParent(transform, false);
			drawTile = drawTileObject.GetComponent<DrawTile>();
			drawTile.sampleTile = this;
			spriteRenderer.color = new Color(shapeColor.r, shapeColor.g, shapeColor.b, 0);
			shown = false;
		}
		// Set color
		UpdateColors();
	}

	public void UpdateColors() {
		showEndColor = shapeColor;
		// Same alpha rule as StartShowTween: shown outranks hint, hint gives 0.2, otherwise 0.
		showEndColor.a = shown ? 1 : (hintShown ? 0.2f : 0);
		spriteRenderer.color = showEndColor;
		if (drawTile != null) {
			drawTile.UpdateColors();
		}
	}
	#endregion

	#region API

	public void Reset() {
		locked = false;
		drawTile.Clear();
		Hide();
		drawTile.Show();
	}

	public void Lock(float delay = 0) {
		locked = true;
		// Back colour, shape fade-in and DrawTile fade-out all get the same delay, which Game
		// staggers by 0.2 s per tile passed in one stroke.
		drawTile.SetBackColor(DrawTile.successColor, delay);
		Show(delay);
		drawTile.Hide(delay);
	}

	public void Clear() {
		drawing.Clear();
		texture.SetPixels32(drawing.pixels);
		texture.Apply();
	}

	public void Show(float delay = 0) {
		if (shown) {
			return;
		}
		shown = true;
		// OnShow fires at once, even when the fade itself is delayed.
		if (OnShow != null) {
			OnShow();
		}
		StartShowTween(delay);
	}

	public void Hide(float delay = 0) {
		if (!shown) {
			return;
		}
		shown = false;
		StartShowTween(delay);
	}

	public void ShowHint(float delay = 0) {
		if (hintShown) {
			return;
		}
		hintShown = true;
		// While the shape is shown the hint changes nothing visible, but the flag is kept so a
		// later Hide fades to 0.2 instead of 0.
		if (!shown) {
			StartShowTween(delay);
		}
	}

	public void HideHint(float delay = 0) {
		if (!hintShown) {
			return;
		}
		hintShown = false;
		if (!shown) {
			StartShowTween(delay);
		}
	}

	private void StartShowTween(float delay = 0) {
		if (showTween != null) {
			HOTween.Kill(showTween);
		}
		// Starting from the current sprite colour lets a reversed fade continue from where the
		// previous one stopped.
		showStartColor = spriteRenderer.color;
		showEndColor = shapeColor;
		showEndColor.a = shown ? 1 : (hintShown ? 0.2f : 0);
		showFactor = 0;
		TweenParms tweenParms = new TweenParms();
		tweenParms.Prop("showFactor", 1f);
		tweenParms.Ease(EaseType.EaseOutCubic);
		tweenParms.Delay(delay);
		tweenParms.UpdateType(UpdateType.TimeScaleIndependentUpdate);
		tweenParms.OnUpdate(ShowTweenUpdate);
		tweenParms.OnComplete(ShowTweenComplete);
		showTween = HOTween.To(this, 0.4f, tweenParms);
	}

	private void ShowTweenUpdate() {
		Color color = Color.Lerp(showStartColor, showEndColor, showFactor);
		spriteRenderer.color = color;
	}

	private void ShowTweenComplete() {
		showTween = null;
	}

	#endregion

}
