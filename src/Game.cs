/*
 * Builds and runs one puzzle board: Start scales it to the screen, creates a Tile per level entry
 * and lays out the back, a guide grid, the dividers and the outer frame. Drags become interpolated
 * brush points sent to every tile that has a DrawTile. On release each unlocked hidden tile is
 * scored, passing tiles lock with staggered delays and notes, and if none failed the lines fade
 * and OnWin fires. Line and grid visibility are HOTween fades on the public factor fields,
 * restarted by show/hide calls and colour-scheme changes.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class Game : MonoBehaviour {

	#region Static
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; the input handlers read the camera through it.
	/// </summary>
	public static Game instance;
	/// <summary>
	/// Pixel length of the longer board side; tile size is this divided by the tile count on that
	/// side, and pixels become world units by dividing by 100.
	/// </summary>
	public static int fieldSize = 660;
	/// <summary>
	/// Frame thickness in pixels; subtracted from back and line lengths and used to offset the
	/// outer lines.
	/// </summary>
	public static int frameWidth = 6;
	#endregion

	#region Public
	public delegate void GameEventHandler();
	public delegate void GameTileDrawnEventHandler(int tileCount);

	public Camera gameCamera;
	public GameObject back;
	public GameObject grid;
	public GameObject frame;

	[HideInInspector] public List<Tile> tiles;
	[HideInInspector] public bool isInitialized;
	[HideInInspector] public bool hintShown;
	[HideInInspector] public bool alreadyComplete;
	/// <summary>
	/// Set true on each release and cleared by any tile that fails; while true, presses are ignored
	/// until Reset.
	/// </summary>
	[HideInInspector] public bool complete;
	/// <summary>
	/// The player's grid choice; gridLinesShown is whether the lines are currently faded in, which
	/// the win hides without touching this choice.
	/// </summary>
	[HideInInspector] public bool gridShown;
	/// <summary>
	/// HOTween animates this field by name from 0 to 1 and LinesTweenUpdate lerps with it, so it
	/// must stay public and keep its name.
	/// </summary>
	[HideInInspector] public float linesFactor;
	/// <summary>
	/// Same role as linesFactor, for the guide-grid fade.
	/// </summary>
	[HideInInspector] public float gridFactor;
	[HideInInspector] public float startTime;
	[HideInInspector] public float finishTime;

	public event GameEventHandler OnWin;
	public event GameEventHandler OnInit;
	public event GameEventHandler OnReset;
	public event GameEventHandler OnClear;
	public event GameEventHandler OnMove;
	public event GameTileDrawnEventHandler OnTileDrawn;
	public event GameEventHandler OnWholeTileDrawn;
	#endregion

	#region Private
	private float gameScale;
	private SpriteRenderer backRenderer;
	private BoxCollider boxCollider;
	/// <summary>
	/// True from a press that hit the board collider until release; a touch beginning over UI
	/// clears it.
	/// </summary>
	private bool drawing;
	private Vector2 prevPos;

	private List<SpriteRenderer> lineRenderers;
	private List<SpriteRenderer> sideLineRenderers;
	private bool linesShown = true;
	private Tweener linesTween;
	private Color linesStartColor;
	private Color linesEndColor;
	private Color linesCurrColor;

	private List<SpriteRenderer> gridRenderers;
	private bool gridLinesShown;
	private Tweener gridTween;
	private Color gridStartColor;
	private Color gridEndColor;
	private Color gridCurrColor;
	private float gridAlpha = 0.35f;
	#endregion

	#region Messages

	void Awake() {
		instance = this;
	}

	// Use this for initialization
	void Start() {
		// Calculate game scale
		float scaleX = ((float)Screen.width) / 1536;
		float scaleY = ((float)Screen.height) / 2048;
		// Width/height ratio against a 1536x2048 reference, rounded to two decimals and doubled:
		// 1536x2048 gives 2, while 1080x1920 gives 0.703/0.9375 = 0.75, then 1.5, then 1.6275
		// after the boost below.
		gameScale = scaleX / scaleY;
		gameScale = Mathf.Round(gameScale * 100) / 100;
		gameScale *= 2;
		// Screens narrower than 0.73 width per height get 8.5 percent more.
		if ((float)Screen.width / (float)Screen.height < 0.73f) {
			gameScale *= 1.085f;
		}
		transform.localScale = new Vector3(gameScale, gameScale, 1);
		// Get level info
		LevelInfo levelInfo = null;
		if (App.currentScene == SceneType.Demo) {
			levelInfo = Info.demoLevel;
		} else {
			levelInfo = ProfilesManager.currentProfile.currentLevelInfo;
		}
		alreadyComplete = ProfilesManager.currentProfile.IsLevelComplete(ProfilesManager.currentProfile.currentLevelId);
		// Draw tiles
		int largeSide = Mathf.Max(levelInfo.width, levelInfo.height);
		// Integer division: 3 tiles give 220 pixels each, 4 give 165, 5 give 132.
		Tile.size = fieldSize / largeSide;
		// Brush values exist only for sides 2 to 5; any other side keeps whatever the statics last
		// held.
		switch (largeSide) {
			case 2:
				Tile.brushSize = 50; Tile.brushDistance = 8; Tile.handBrushDistance = 10;
				break;
			case 3:
				Tile.brushSize = 32; Tile.brushDistance = 5; Tile.handBrushDistance = 6;
				break;
			case 4:
				Tile.brushSize = 24; Tile.brushDistance = 4; Tile.handBrushDistance = 5;
				break;
			case 5:
				Tile.brushSize = 20; Tile.brushDistance = 3; Tile.handBrushDistance = 4;
				break;
		}
		// Centre of the bottom-left tile in pixels; width 3 with size 220 gives -330 + 110 = -220,
		// so columns sit at -2.2, 0 and 2.2 units.
		int x = -levelInfo.width * Tile.size / 2 + Tile.size / 2;
		int y = -levelInfo.height * Tile.size / 2 + Tile.size / 2;
		tiles = new List<Tile>();
		for (int i = 0; i < levelInfo.tiles.Count; i++) {
			GameObject tileObject = Instantiate(Resources.Load<GameObject>("Game/Tile"));
			tileObject.name = "Tile" + i;
			tileObject.transform.SetParent(transform, false);
			// Tiles are taken row by row from the bottom row upward, left to right, so
			// levelInfo.tiles must follow that order.
			int col = i % levelInfo.width;
			int row = i / levelInfo.width;
			tileObject.transform.localPosition = new Vector3((x + Tile.size * col) / 100f, (y + Tile.size * row) / 100f, 0);
			Tile tile = tileObject.GetComponent<Tile>();
			tile.info = levelInfo.tiles[i];
			tiles.Add(tile);
		}
		// Draw back
		float backScaleX = (levelInfo.width * Tile.size - frameWidth) / 100f;
		float backScaleY = (levelInfo.height * Tile.size - frameWidth) / 100f;
		back.transform.localScale = new Vector3(backScaleX, backScaleY, 1);
		backRenderer = back.GetComponent<SpriteRenderer>();
		// Draw grid
		int gridSubCountX = 3;
		int gridSubCountY = 3;
		gridRenderers = new List<SpriteRenderer>();
		// Line lengths are ratios to a full board of fieldSize - frameWidth pixels: a 2-wide level
		// with 220-pixel tiles gets (440 - 6) / 654, about 0.66.
		float gridScaleX = (float)(levelInfo.width * Tile.size - frameWidth) / (float)(fieldSize - frameWidth);
		for (int i = 0; i < levelInfo.height; i++) {
			for (int j = 0; j < gridSubCountX; j++) {
				// Three lines per tile row at quarter steps with integer division; 220-pixel tiles
				// put them 55, 110 and 165 pixels above the row's bottom edge.
				float gridPosY = (-levelInfo.height * Tile.size / 2 + i * Tile.size + Tile.size / (gridSubCountX + 1) * (j + 1)) / 100f;
				GameObject gridLineObject = Instantiate(Resources.Load<GameObject>("Game/FrameLine"));
				gridLineObject.name = "GridLineH" + i;
				gridLineObject.transform.SetParent(grid.transform, false);
				gridLineObject.transform.localPosition = new Vector3(0, gridPosY, 0);
				gridLineObject.transform.localScale = new Vector3(gridScaleX, 0.5f, 1);
				SpriteRenderer gridLine = gridLineObject.GetComponent<SpriteRenderer>();
				gridRenderers.Add(gridLine);
			}
		}
		gridScaleX = (float)(levelInfo.height * Tile.size - frameWidth) / (float)(fieldSize - frameWidth);
		for (int i = 0; i < levelInfo.width; i++) {
			for (int j = 0; j < gridSubCountY; j++) {
				float gridPosX = (-levelInfo.width * Tile.size / 2 + i * Tile.size + Tile.size / (gridSubCountY + 1) * (j + 1)) / 100f;
				GameObject gridLineObject = Instantiate(Resources.Load<GameObject>("Game/FrameLine"));
				gridLineObject.name = "GridLineV" + i;
				gridLineObject.transform.SetParent(grid.transform, false);
				gridLineObject.transform.localEulerAngles = new Vector3(0, 0, 90);
				gridLineObject.transform.localPosition = new Vector3(gridPosX, 0, 0);
				gridLineObject.transform.localScale = new Vector3(gridScaleX, 0.5f, 1);
				SpriteRenderer gridLine = gridLineObject.GetComponent<SpriteRenderer>();
				gridRenderers.Add(gridLine);
			}
		}
		// Draw lines/frames
		lineRenderers = new List<SpriteRenderer>();
		sideLineRenderers = new List<SpriteRenderer>();
		float scaleLineX = (float)(levelInfo.width * Tile.size - frameWidth) / (float)(fieldSize - frameWidth);
		// Starting at 1 makes only interior dividers: height - 1 horizontal and width - 1 vertical
		// lines.
		for (int i = 1; i < levelInfo.height; i++) {
			GameObject lineObject = Instantiate(Resources.Load<GameObject>("Game/FrameLine"));
			lineObject.name = "FrameLineH" + i;
			lineObject.transform.SetParent(frame.transform, false);
			lineObject.transform.localPosition = new Vector3(0, (-levelInfo.height * Tile.size / 2 + i * Tile.size) / 100f, 0);
			lineObject.transform.localScale = new Vector3(scaleLineX, 1, 1);
			SpriteRenderer line = lineObject.GetComponent<SpriteRenderer>();
			lineRenderers.Add(line);
		}
		scaleLineX = (float)(levelInfo.height * Tile.size - frameWidth) / (float)(fieldSize - frameWidth);
		for (int i = 1; i < levelInfo.width; i++) {
			GameObject lineObject = Instantiate(Resources.Load<GameObject>("Game/FrameLine"));
			lineObject.name = "FrameLineV" + i;
			lineObject.transform.SetParent(frame.transform, false);
			lineObject.transform.localEulerAngles = new Vector3(0, 0, 90);
			lineObject.transform.localPosition = new Vector3((-levelInfo.width * Tile.size / 2 + i * Tile.size) / 100f, 0, 0);
			lineObject.transform.localScale = new Vector3(scaleLineX, 1, 1);
			SpriteRenderer line = lineObject.GetComponent<SpriteRenderer>();
			lineRenderers.Add(line);
		}
		// The outer frame runs three frame widths past the board, measured against a full board
		// plus the same margin.
		scaleLineX = (float)(levelInfo.width * Tile.size + frameWidth * 3) / (float)(fieldSize + frameWidth * 3);
		for (int i = 0; i < 2; i++) {
			GameObject lineObject = Instantiate(Resources.Load<GameObject>("Game/FrameSideLine"));
			lineObject.name = "FrameSideLineH" + i;
			lineObject.transform.SetParent(frame.transform, false);
			if (i == 0) {
				lineObject.transform.localPosition = new Vector3(0, (-levelInfo.height * Tile.size / 2 - frameWidth / 2) / 100f, 0);
			} else {
				lineObject.transform.localPosition = new Vector3(0, (levelInfo.height * Tile.size / 2 + frameWidth / 2) / 100f, 0);
			}
			lineObject.transform.localScale = new Vector3(scaleLineX, 1, 1);
			SpriteRenderer line = lineObject.GetComponent<SpriteRenderer>();
			sideLineRenderers.Add(line);
		}
		scaleLineX = (float)(levelInfo.height * Tile.size + frameWidth * 3) / (float)(fieldSize + frameWidth * 3);
		for (int i = 0; i < 2; i++) {
			GameObject lineObject = Instantiate(Resources.Load<GameObject>("Game/FrameSideLine"));
			lineObject.name = "FrameSideLineV" + i;
			lineObject.transform.SetParent(frame.transform, false);
			lineObject.transform.localEulerAngles = new Vector3(0, 0, 90);
			if (i == 0) {
				lineObject.transform.localPosition = new Vector3((-levelInfo.width * Tile.size / 2 - frameWidth / 2) / 100f, 0, 0);
			} else {
				lineObject.transform.localPosition = new Vector3((levelInfo.width * Tile.size / 2 + frameWidth / 2) / 100f, 0, 0);
			}
			lineObject.transform.localScale = new Vector3(scaleLineX, 1, 1);
			SpriteRenderer line = lineObject.GetComponent<SpriteRenderer>();
			sideLineRenderers.Add(line);
		}
		// Get collider
		boxCollider = GetComponent<BoxCollider>();
		float aspect = (float)Screen.width / (float)Screen.height;
		// The collider sits on this scaled object, so dividing by gameScale makes it 20.48 units
		// tall and 20.48 times the aspect wide on any screen.
		boxCollider.size = new Vector3(20.48f * aspect / gameScale, 20.48f / gameScale, 0);
		// Set color scheme
		OnColorSchemeChange();
		// Subscribed after the direct call above, so Start does not wait for a scheme change to
		// colour the board.
		Settings.OnColorSchemeChange += OnColorSchemeChange;
		// Fire event on init
		Invoke("DeferredFireOnInit", 0.5f);
	}

	void CreateGrid() {
	}

	void DeferredFireOnInit() {
		isInitialized = true;
		if (OnInit != null) {
			OnInit();
		}
		startTime = Time.time;
	}

	void OnDestroy() {
		// Settings is static, so the handler must be removed or it would keep calling into this
		// destroyed component.
		Settings.OnColorSchemeChange -= OnColorSchemeChange;
		instance = null;
	}

	void OnColorSchemeChange() {
		// Set back color
		gameCamera.backgroundColor = Settings.backColor;
		backRenderer.color = Settings.fieldColor;
		// Set grid color
		if (gridTween != null) {
			HOTween.Kill(gridTween);
		}
		gridEndColor = Settings.gridColor;
		gridEndColor.a = gridAlpha;
		if (!gridLinesShown) {
			gridEndColor.a = 0;
		}
		// Killing the fade and forcing the factor to 1 applies the new colour at once, with alpha
		// 0 while hidden, since Lerp at 1 returns the end colour.
		gridFactor = 1;
		GridTweenUpdate();
		// Set lines color
		if (linesTween != null) {
			HOTween.Kill(linesTween);
		}
		linesEndColor = Settings.gridColor;
		if (!linesShown) {
			linesEndColor.a = 0;
		}
		linesFactor = 1;
		LinesTweenUpdate();
		// Set side lines color
		foreach (SpriteRenderer line in sideLineRenderers) {
			line.color = Settings.frameColor;
		}
		// Adjust tiles
		LevelInfo levelInfo = App.currentScene == SceneType.Demo ? Info.demoLevel : ProfilesManager.currentProfile.currentLevelInfo;
		Color tileColor = Settings.GetColor(levelInfo.color);
		Color tileBackColor = Settings.GetBackColor(levelInfo.color);
		Tile.shapeColor = tileColor;
		DrawTile.clearColor = tileBackColor;
		DrawTile.nearColor = tileBackColor;
		// Near-miss backs use alpha 0.25 of the tile back colour; successful backs fade to alpha
		// 0.
		DrawTile.nearColor.a = 0.25f;
		DrawTile.successColor = tileBackColor;
		DrawTile.successColor.a = 0;
		foreach (Tile tile in tiles) {
			tile.UpdateColors();
		}
	}

	public void Reset() {
		// Stops a win still pending from a completed stroke from firing after the reset.
		CancelInvoke("DeferredFireWin");
		HideHint();
		HideGridLines(0);
		complete = false;
		ShowLines();
		// The player's grid choice is kept, so its lines come back after the reset.
		if (gridShown) {
			ShowGridLines();
		}
		foreach (Tile tile in tiles) {
			// Only hidden tiles have a DrawTile, and Tile.Reset uses it without a check.
			if (tile.drawTile != null) {
				tile.Reset();
			}
		}
		startTime = Time.time;
		finishTime = 0;
		alreadyComplete = ProfilesManager.currentProfile.IsLevelComplete(ProfilesManager.currentProfile.currentLevelId);
		if (OnReset != null) {
			OnReset();
		}
	}

	public void Clear() {
		foreach (Tile tile in tiles) {
			// Locked tiles keep their drawing; only unlocked hidden tiles are wiped.
			if (!tile.locked && tile.drawTile != null) {
				tile.drawTile.Clear();
			}
		}
		if (OnClear != null) {
			OnClear();
		}
	}

	public void ShowHint() {
		if (hintShown) {
			return;
		}
		hintShown = true;
		foreach (Tile tile in tiles) {
			if (tile.drawTile != null) {
				tile.ShowHint();
			}
		}
	}

	public void HideHint() {
		if (!hintShown) {
			return;
		}
		hintShown = false;
		foreach (Tile tile in tiles) {
			if (tile.drawTile != null) {
				tile.HideHint();
			}
		}
	}

	void OnMouseDown() {
		// Presses over UI or after completion never start a stroke.
		bool touchOnUI = UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject();
		if (complete || touchOnUI) {
			return;
		}
		Ray ray = instance.gameCamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		// A stroke starts only if the press hits the board collider within 100 units, and its hit
		// point seeds prevPos.
		if (boxCollider.Raycast(ray, out hit, 100.0F)) {
			drawing = true;
			prevPos = hit.point;
		}
	}

	void OnMouseUp() {
		if (drawing) {
			drawing = false;
			// Any evaluated tile that fails clears this; tiles locked in earlier strokes are
			// skipped, so the level completes once every hidden tile has passed in some stroke.
			complete = true;
			float delay = 0;
			int tileCount = 0;
			PageInfo pageInfo = ProfilesManager.currentProfile.currentPageInfo;
			int noteIndex = 0;
			foreach (Tile tile in tiles) {
				if (!tile.locked && tile.drawTile != null) {
					float pixelsFactor;
					float pathFactor;
					tile.drawTile.ComparePixels(out pixelsFactor, out pathFactor);
					float minPixelsFactor = 0;
					float minPathFactor = 0;
					// Training levels use their own thresholds, others the current difficulty; a
					// tile passes only if both factors reach their minimum.
					if (ProfilesManager.currentProfile.currentLevelInfo.isTraining) {
						minPixelsFactor = Settings.trainingDrawAccuracy;
						minPathFactor = Settings.trainingPathAccuracy;
					} else {
						switch (Settings.difficulty) {
							case Difficulty.Easy:
								minPixelsFactor = Settings.easyDrawAccuracy;
								minPathFactor = Settings.easyPathAccuracy;
								break;
							case Difficulty.Normal:
								minPixelsFactor = Settings.normalDrawAccuracy;
								minPathFactor = Settings.normalPathAccuracy;
								break;
							case Difficulty.Hard:
								minPixelsFactor = Settings.hardDrawAccuracy;
								minPathFactor = Settings.hardPathAccuracy;
								break;
						}
					}
					if (pixelsFactor >= minPixelsFactor && pathFactor >= minPathFactor) {
						tile.Lock(delay);
						if (tile.drawTile.wasClear) {
							// Counts passed tiles whose wasClear was set at the previous release,
							// for OnTileDrawn.
							tileCount++;
						}
						// Play note
						SoundManager.PlaySoundFX("Note" + pageInfo.notes[noteIndex], delay);
						noteIndex++;
						if (noteIndex == pageInfo.notes.Length) {
							noteIndex = 0;
						}
						delay += 0.2f;
					} else {
						// Failed tiles are tinted by closeness: Color.Lerp clamps t, so factors
						// 0.6 and 0.5 give t = 0.4, and any product of 0.75 or more gives the full
						// near colour.
						Color lerpColor = Color.Lerp(DrawTile.clearColor, DrawTile.nearColor, pixelsFactor * pathFactor / 0.75f);
						tile.drawTile.SetBackColor(lerpColor);
						complete = false;
					}
					// Fire whole drawn event
					if (tile.drawTile.isWholeDrawn && OnWholeTileDrawn != null) {
						OnWholeTileDrawn();
					}
					tile.drawTile.wasClear = !tile.drawTile.wasDrawn;
				}
			}
			// Fire move event
			if (OnMove != null) {
				OnMove();
			}
			// Fire tile drawn event
			if (tileCount > 0 && OnTileDrawn != null) {
				OnTileDrawn(tileCount);
			}
			// If complete -> set win timer
			if (complete) {
				// Lines, grid and win wait 0.4 s past the last lock delay; three passed tiles
				// reach delay 0.6, so the win fires after 1.0 s.
				HideLines(delay + 0.4f);
				HideGridLines(delay + 0.4f);
				Invoke("DeferredFireWin", delay + 0.4f);
			}
		}
	}

	void DeferredFireWin() {
		SoundManager.PlaySoundFX(SoundFX.Open);
		finishTime = Time.time;
		if (OnWin != null) {
			OnWin();
		}
	}

	void Update() {
		if (Input.touchCount > 0) {
			// A touch beginning over UI, checked by its finger id, stops drawing.
			if (Input.GetTouch(0).phase == TouchPhase.Began) {
				if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)) {
					drawing = false;
				}
			}
		}
		if (drawing) {
			Ray ray = instance.gameCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (boxCollider.Raycast(ray, out hit, 100.0F)) {
				Vector2 worldPos = hit.point;
				// Fills the gap since the last frame with points about handBrushDistance pixels
				// apart: a 0.5-unit move with distance 6 gives round(50 / 6) = 8 points, and at
				// least one.
				int points = Mathf.Max((int)Mathf.Round(Vector2.Distance(prevPos, worldPos) * 100 / Tile.handBrushDistance), 1);
				for (int i = 0; i < points; i++) {
					// Steps run from 1/points to 1, so the previous point is not drawn again and
					// the last step lands on the hit.
					Vector2 pos = Vector2.Lerp(prevPos, worldPos, 1f / points * (i + 1));
					foreach (Tile tile in tiles) {
						if (tile.drawTile != null) {
							// Each tile gets every point in its own pixel space: dividing by
							// gameScale undoes the board scale, drawDelta shifts to the tile, and
							// times 100 gives pixels.
							int x = (int)Mathf.Round((pos.x / gameScale + tile.drawTile.drawDelta.x) * 100);
							int y = (int)Mathf.Round((pos.y / gameScale + tile.drawTile.drawDelta.y) * 100);
							Vector2 tilePos = new Vector2(x, y);
							tile.drawTile.DrawPoint(tilePos);
						}
					}
				}
				// Updated only on a hit, so after leaving the collider the next hit joins the last
				// point inside it.
				prevPos = worldPos;
			}
		}
	}
	#endregion

	#region API
	public void ShowLines() {
		// Repeat calls do nothing; a change of direction kills the running fade and starts a 0.4 s
		// fade from the current colour.
		if (linesShown) {
			return;
		}
		linesShown = true;
		if (linesTween != null) {
			HOTween.Kill(linesTween);
		}
		linesStartColor = linesCurrColor;
		linesEndColor = Settings.gridColor;
		linesFactor = 0;
		TweenParms tweenParms = new TweenParms();
		tweenParms.Prop("linesFactor", 1f);
		tweenParms.Ease(EaseType.EaseOutCubic);
		// Time-scale independent, so fades still run while Time.timeScale is 0.
		tweenParms.UpdateType(UpdateType.TimeScaleIndependentUpdate);
		tweenParms.OnUpdate(LinesTweenUpdate);
		tweenParms.OnComplete(LinesTweenComplete);
		linesTween = HOTween.To(this, 0.4f, tweenParms);
	}

	public void HideLines(float delay) {
		if (!linesShown) {
			return;
		}
		linesShown = false;
		if (linesTween != null) {
			HOTween.Kill(linesTween);
		}
		linesStartColor = linesCurrColor;
		linesEndColor = Settings.gridColor;
		linesEndColor.a = 0;
		linesFactor = 0;
		TweenParms tweenParms = new TweenParms();
		tweenParms.Prop("linesFactor", 1f);
		tweenParms.Ease(EaseType.EaseOutCubic);
		tweenParms.Delay(delay);
		tweenParms.UpdateType(UpdateType.TimeScaleIndependentUpdate);
		tweenParms.OnUpdate(LinesTweenUpdate);
		tweenParms.OnComplete(LinesTweenComplete);
		linesTween = HOTween.To(this, 0.4f, tweenParms);
	}

	void LinesTweenUpdate() {
		linesCurrColor = Color.Lerp(linesStartColor, linesEndColor, linesFactor);
		foreach (SpriteRenderer line in lineRenderers) {
			line.color = linesCurrColor;
		}
	}

	void LinesTweenComplete() {
		linesTween = null;
	}

	public void ShowGrid() {
		// ShowGrid and HideGrid change the player's choice; ShowGridLines and HideGridLines only
		// fade the lines, as the win and Reset do.
		if (gridShown) {
			return;
		}
		gridShown = true;
		ShowGridLines();
	}

	public void HideGrid() {
		if (!gridShown) {
			return;
		}
		gridShown = false;
		HideGridLines(0);
	}

	public void ShowGridLines() {
		if (gridLinesShown) {
			return;
		}
		gridLinesShown = true;
		if (gridTween != null) {
			HOTween.Kill(gridTween);
		}
		gridStartColor = gridCurrColor;
		gridEndColor = Settings.gridColor;
		gridEndColor.a = gridAlpha;
		gridFactor = 0;
		TweenParms tweenParms = new TweenParms();
		tweenParms.Prop("gridFactor", 1f);
		tweenParms.Ease(EaseType.EaseOutCubic);
		tweenParms.UpdateType(UpdateType.TimeScaleIndependentUpdate);
		tweenParms.OnUpdate(GridTweenUpdate);
		tweenParms.OnComplete(GridTweenComplete);
		gridTween = HOTween.To(this, 0.4f, tweenParms);
	}

	public void HideGridLines(float delay) {
		if (!gridLinesShown) {
			return;
		}
		gridLinesShown = false;
		if (gridTween != null) {
			HOTween.Kill(gridTween);
		}
		gridStartColor = gridCurrColor;
		gridEndColor = Settings.gridColor;
		gridEndColor.a = 0;
		gridFactor = 0;
		TweenParms tweenParms = new TweenParms();
		tweenParms.Prop("gridFactor", 1f);
		tweenParms.Ease(EaseType.EaseOutCubic);
		tweenParms.Delay(delay);
		tweenParms.UpdateType(UpdateType.TimeScaleIndependentUpdate);
		tweenParms.OnUpdate(GridTweenUpdate);
		tweenParms.OnComplete(GridTweenComplete);
		gridTween = HOTween.To(this, 0.4f, tweenParms);
	}

	void GridTweenUpdate() {
		gridCurrColor = Color.Lerp(gridStartColor, gridEndColor, gridFactor);
		foreach (SpriteRenderer line in gridRenderers) {
			line.color = gridCurrColor;
		}
	}

	void GridTweenComplete() {
		gridTween = null;
	}
	#endregion

}
