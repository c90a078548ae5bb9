/*
 * Tints the Text on its own object with the palette color for colorKey. It applies the color at
 * Awake and again each time the scheme changes, unsubscribing when destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPaletteText : MonoBehaviour {

    public string colorKey;

    private void Awake() {

        UIPalette.OnColorSchemeChanged += OnColorSchemeChanged;

        OnColorSchemeChanged();

    }

    private void OnDestroy() {

        // Unsubscribing stops the static event from calling into destroyed components.
        UIPalette.OnColorSchemeChanged -= OnColorSchemeChanged;

    }

    private void OnColorSchemeChanged() {

        Text text = GetComponent<Text>();

        if (text != null) {

            var color = UIPalette.GetColor(colorKey);

            // Only the RGB channels change; the text's own alpha is kept.
            color.a = text.color.a;

            text.color = color;

        }

    }

}
