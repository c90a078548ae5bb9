/*
 * Shows a preview of the current level together with the best time and score stored for it. On
 * each show it draws every tile's shapes into a new texture and shows it through a SpriteRenderer.
 * It then fills in the texts and colors from the same levelInfo. Play fades the preview out with a
 * tween and asks the app for the level scene.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class LevelWindow : Window {

    [Space]
    public Image back;
    public Text titleLabel;
    public Image previewFrame;
    public Image previewBack;
    public SpriteRenderer preview;
    [Space]
    public GameObject results;
    public Text timeLabel;
    public Text timeValue;
    public Text scoreLabel;
    public Text scoreValue;
    [Space]
    public GameObject playButton;
    public GameObject cancelButton;
    [Space]
    public Text playLabel;
    public Text cancelLabel;

    private LevelInfo levelInfo;
    private SpriteRenderer previewRenderer;

    /// <summary>
    /// Public so the HOTween tween can drive it by name. It runs from 1 down to 0.
    /// </summary>
    [HideInInspector]
    public float previewAlphaFactor;

    protected override void ShowWindow(bool immediate = false) {

        base.ShowWindow(immediate);

        // The level is read when the window is shown, so the profile's current level must be set
        // before showing.
        levelInfo = ProfilesManager.currentProfile.currentLevelInfo;

        // Each tile is 80 pixels square. For example, a level 5 tiles wide and 4 high gives a
        // 400x320 texture.
        int tileSize = 80;
        int width = tileSize * levelInfo.width;
        int height = tileSize * levelInfo.height;

        int brushSize = 12;
        int brushDistance = 2;

        // The texture has no mipmaps and is clamped. The sprite covers the whole texture, with its
        // pivot at the center.
        var texture = new Texture2D(width, height, TextureFormat.ARGB32, false);
        texture.wrapMode = TextureWrapMode.Clamp;

        var sprite = Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
        previewRenderer = preview.GetComponent<SpriteRenderer>();
        previewRenderer.sprite = sprite;

        var drawing = new Drawing();
        drawing.size = tileSize;
        drawing.width = width;
        drawing.height = height;
        drawing.brushSize = brushSize;
        drawing.brushDistance = brushDistance;

        // The brush file name is built from brushSize, here Game/brush_12x12. A different size
        // needs a matching resource.
        var brushTexture = Resources.Load<Texture2D>("Game/brush_" + brushSize + "x" + brushSize);
        drawing.brushPixels = brushTexture.GetPixels32();

        // Every pixel starts as transparent black. Only the drawn shapes are visible, and the
        // renderer's color tints them.
        drawing.pixels = new Color32[width * height];
        for (int i = 0; i < drawing.pixels.Length; i++) {

            drawing.pixels[i] = new Color32(0, 0, 0, 0);

        }

        drawing.path = new List<Vector2>();

        for (int i = 0; i < levelInfo.height; i++) {

            for (int j = 0; j < levelInfo.width; j++) {

                // Tiles are stored row by row. In a level 5 wide, row 2, column 3 is tile 13,
                // drawn with the offset dX = 240, dY = 160.
                int tileId = i * levelInfo.width + j;

                drawing.dX = tileSize * j;
                drawing.dY = tileSize * i;

                foreach (ShapeInfo shape in levelInfo.tiles[tileId].shapes) {

                    drawing.DrawShape(shape);

                }

            }

        }

        // Nothing reaches the texture until both the pixel copy and Apply have run.
        texture.SetPixels32(drawing.pixels);
        texture.Apply();

        OnLanguageChange();
        OnColorSchemeChange();

    }

    private void OnLanguageChange() {

        // Training levels use the LevelTitle_Training string with their num. All other levels use
        // LevelTitle with their id.
        titleLabel.text = string.Format(Strings.Get("LevelTitle" + (levelInfo.isTraining ? "_Training" : string.Empty)), levelInfo.isTraining ? levelInfo.num.ToString() : levelInfo.id.ToString());

        float levelTime = ProfilesManager.currentProfile.GetLevelTime(levelInfo.id);
        int levelScore = ProfilesManager.currentProfile.GetLevelScore(levelInfo.id);

        timeLabel.text = Strings.Get("TimeLabel");

        if (levelTime >= 60) {

            timeValue.text = string.Format(Strings.Get("TimeMinValue"), 1);

        } else {

            timeValue.text = string.Format(Strings.Get("TimeSecValue"), levelTime);

        }

        scoreLabel.text = Strings.Get("ScoreLabel");
        scoreValue.text = string.Format(Strings.Get("ScoreValue"), levelScore); 
        playLabel.text = Strings.Get("Play");
        cancelLabel.text = Strings.Get("Cancel");

    }

    private void OnColorSchemeChange() {

        back.color = Settings.windowsBackColor;
        titleLabel.color = Settings.textColor;
        previewFrame.color = Settings.frameColor;
        previewBack.color = Settings.fieldColor;

        Color color = Settings.GetColor(levelInfo.color);
        previewRenderer.color = color;

        // The time and score captions use the text color at 0.75 alpha, while the values use the
        // score color.
        color = Settings.textColor;
        color.a = 0.75f;

        timeLabel.color = color;
        scoreLabel.color = color;

        timeValue.color = Settings.scoreColor;
        scoreValue.color = Settings.scoreColor;

        cancelButton.GetComponent<Image>().color = Settings.GetColor("yellow");
        playButton.GetComponent<Image>().color = Settings.GetColor("green");

    }

    public void OnCancelButtonClick() {

        SoundManager.PlaySoundFX(SoundFX.Tap);

        Close();

    }

    /// <summary>
    /// The preview fade is started and the level scene is requested at once; the scene switch does
    /// not wait for the fade to finish.
    /// </summary>
    public void OnPlayButtonClick() {

        SoundManager.PlaySoundFX(SoundFX.Tap);

        HidePreview();

        App.ShowScene(SceneType.Level);

    }

    /// <summary>
    /// The fade lasts 0.4 s with a cubic ease-out. It ignores the time scale, so it still runs
    /// while Time.timeScale is 0.
    /// </summary>
    private void HidePreview() {

        previewAlphaFactor = 1;

        var parms = new TweenParms();
        parms.Prop("previewAlphaFactor", 0f);
        parms.Ease(EaseType.EaseOutCubic);
        parms.UpdateType(UpdateType.TimeScaleIndependentUpdate);
        parms.OnUpdate(HidePreviewUpdate);
        parms.OnComplete(HidePreviewComplete);

        HOTween.To(this, 0.4f, parms);

    }

    /// <summary>
    /// The color is rebuilt from the level color on every tween step. Halfway through, the ease-out
    /// gives 1 - 0.5^3 = 0.875 of the progress, so the alpha is about 0.125.
    /// </summary>
    private void HidePreviewUpdate() {

        Color color = Settings.GetColor(levelInfo.color);
        color.a = previewAlphaFactor;

        previewRenderer.color = color;

    }

    private void HidePreviewComplete() {

    }

}
