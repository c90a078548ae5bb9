/*
 * Displays one product's localized price and a title built from its hint reward, and raises
 * OnClick with itself when the buy button is pressed. The product must be assigned before Start,
 * which reads it immediately.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class StoreItem : MonoBehaviour
{
	public Text cost;
	public Text title;

	[HideInInspector]
	public Product product;

	public delegate void EventHandler(StoreItem item);
	public event StoreItem.EventHandler OnClick;

	void Start()
	{
		ProductReward pr = PurchaseManager.GetReward(product.definition.storeSpecificId);

		cost.text = product.metadata.localizedPriceString;
		title.text = String.Format(Strings.Get("Store_ItemTitle"), pr.hints);

		OnColorSchemeChange();
		Settings.OnColorSchemeChange += OnColorSchemeChange;

		OnLanguageChange();
		Localizing.OnLanguageChange += OnLanguageChange;
	}

	void OnDestroy()
	{
		Settings.OnColorSchemeChange -= OnColorSchemeChange;
		Localizing.OnLanguageChange -= OnLanguageChange;
	}

	private void OnColorSchemeChange()
	{
		// Store tiles always use the green colour, reapplied on each scheme change.
		GetComponent<Image>().color = Settings.GetColor("green");
	}

	private void OnLanguageChange()
	{
	}

	public void OnBuyButtonClick()
	{
		if (OnClick != null) OnClick(this);
	}
}
