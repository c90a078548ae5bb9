/*
 * Gets height from the rect and sets it through sizeDelta's y, keeping x.
 */
using UnityEngine;

public static class RectTransformUtils {
	public static float GetHeight(RectTransform rt) {
		return rt.rect.height;
	}

	public static void SetHeight(RectTransform rt, float height) {
		rt.sizeDelta = new Vector2(rt.sizeDelta.x, height);
	}
}
