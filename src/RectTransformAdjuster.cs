/*
 * Lifts the bottom edge of this RectTransform by the ad banner height while a banner is shown and
 * resets it to 0 when hidden. It rechecks on start and on each banner show or hide event, using
 * the height read once in Start.
 */
using UnityEngine;
using UnityEngine.Events;

public class RectTransformAdjuster : MonoBehaviour
{
	private RectTransform rectTransform;
	private int padding;

	void Start()
	{
		rectTransform = GetComponent<RectTransform>();

		padding = AdsManager.bannerHeight;

		AdsManager.OnBannerShow += OnBannerShow;
		AdsManager.OnBannerHide += OnBannerHide;

		Adjust();
	}

	void OnDestroy()
	{
		AdsManager.OnBannerShow -= OnBannerShow;
		AdsManager.OnBannerHide -= OnBannerHide;
	}

	private void OnBannerShow()
	{
		Adjust();
	}

	private void OnBannerHide()
	{
		Adjust();
	}

	private void Adjust()
	{
		rectTransform.offsetMin = new Vector2(0, AdsManager.isBannerShown ? padding : 0);
	}
}
