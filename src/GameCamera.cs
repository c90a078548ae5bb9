/*
 * Moves the camera down by a padding computed once from the ad banner height while a banner is
 * shown, and back to zero otherwise, re-adjusting on each banner show or hide event.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour {

	private float padding;

	private void Start() {
		padding = -(float)AdsManager.bannerHeight / 300;
		AdsManager.OnBannerShow += OnBannerShow;
		AdsManager.OnBannerHide += OnBannerHide;
		Adjust();
	}

	private void OnDestroy() {
		AdsManager.OnBannerShow -= OnBannerShow;
		AdsManager.OnBannerHide -= OnBannerHide;
	}

	private void OnBannerShow() {
		Adjust();
	}

	private void OnBannerHide() {
		Adjust();
	}

	private void Adjust() {
		transform.localPosition = new Vector3(0, AdsManager.isBannerShown ? padding : 0, transform.localPosition.z);
	}

}
