/*
 * Picks the CanvasScaler mode once, from the screen height at Start. Screens 1536 pixels high or
 * more use scale 1. Screens from 768 to 1535 pixels high use 0.5, so a 1080 screen gets 0.5.
 * Smaller screens scale with screen size.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class UIScaler : MonoBehaviour {

    private void Start() {

        var canvasScaler = GetComponent<CanvasScaler>();

        if (Screen.height >= 1536) {

            canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ConstantPixelSize;
            canvasScaler.scaleFactor = 1;

        } else if (Screen.height >= 768) {

            canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ConstantPixelSize;
            canvasScaler.scaleFactor = 0.5f;

        } else {

            // Below 768 pixels, scaling follows the reference resolution already set on the
            // CanvasScaler; no scale factor is set here.
            canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;

        }

    }

}
