/*
 * Tints this image with the button colour and keeps it updated on colour scheme changes until
 * destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class PagePointer : MonoBehaviour
{
	void Start()
	{
		OnColorSchemeChange();
		Settings.OnColorSchemeChange += OnColorSchemeChange;
	}

	void OnDestroy()
	{
		Settings.OnColorSchemeChange -= OnColorSchemeChange;
	}

	private void OnColorSchemeChange()
	{
		GetComponent<Image>().color = Settings.buttonColor;
	}
}
