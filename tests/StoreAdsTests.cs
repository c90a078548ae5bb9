/*
 * Tests the store and ads against the test billing and ad services, which report what they do in
 * the fixture's output. The store tests check the pack list, declined purchases and a retry after
 * a failed billing start-up. The ads test runs one fixed sequence: banner layout, a timed
 * interstitial, then an approved purchase that must hide the banner and stop all ads. Private
 * static fields are set through reflection to put billing and ads back into a known state.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[Collection("Game")]
public class StoreAdsTests
{
	/// <summary>
	/// The id of the first consumable pack, the one sold as 5 hints.
	/// </summary>
	static readonly string Pack5 = PurchaseManager.consumableRewards[0].id;
	readonly GameFixture game;

	public StoreAdsTests(GameFixture game)
	{
		this.game = game;
		Localizing.currentLanguage = "en";
	}

	/// <summary>Billing as before its first answer: the store starts its init again on the next open.</summary>
	static void ForgetBilling()
	{
		// Clears the private static store controller through reflection.
		typeof(PurchaseManager).GetField("mStoreController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	[Fact]
	public void StoreListsThePacksAndPurchasesAreDeclined()
	{
		game.Show(SceneType.Menu);
		Profile profile = ProfilesManager.currentProfile;
		profile.Reset();
		game.Click("StoreButton");
		Assert.Equal("5 hints", game.Text("StoreWindow/Back/Item0/Title"));
		Assert.Equal("25 hints", game.Text("StoreWindow/Back/Item1/Title"));
		Assert.Equal("75 hints", game.Text("StoreWindow/Back/Item2/Title"));
		game.Output();
		game.Click("StoreWindow/Back/Item0");
		// A declined payment must keep the store open and show no message.
		Assert.Contains("Store: purchase " + Pack5 + ": payment declined", game.Output());
		Assert.True(WindowsManager.IsWindowOpened(WindowType.StoreWindow));
		Assert.False(WindowsManager.IsWindowOpened(WindowType.MessageWindow));

		game.Show(SceneType.Store);
		Assert.Equal("75 hints", game.Text("Store/UiCanvas/Panel/Item2/Title"));
		game.Click("Store/UiCanvas/Panel/Item2");
		Assert.Contains("75hints: payment declined", game.Output());
		Assert.False(WindowsManager.IsWindowOpened(WindowType.MessageWindow));
		// After the declined purchases the profile still has only its initial hints.
		Assert.Equal(Settings.initHintsCount, profile.availableHints);
	}

	[Fact]
	public void StoreTriesAgainAfterAFailedInitAndListsOnTheFirstOpen()
	{
		ForgetBilling();
		// Makes the next store start-up fail, so the store scene must show the loading error with
		// no items.
		UnityPurchasing.FailNextInitialize();
		game.Show(SceneType.Store);
		Assert.Contains("Store: initialize 3 products: unavailable", game.Output());
		Assert.NotNull(game.Find("Store/UiCanvas/Panel/LoadingError"));
		Assert.Null(game.Find("Store/UiCanvas/Panel/LoadingIndicator"));
		Assert.Null(game.Find("Store/UiCanvas/Panel/Item0"));
		// Try again must start billing again and list all three items.
		game.Click("TryAgainButton");
		Assert.Null(game.Find("Store/UiCanvas/Panel/LoadingError"));
		Assert.NotNull(game.Find("Store/UiCanvas/Panel/Item2"));

		game.Show(SceneType.Menu);
		// Clears billing once more, so the store window starts billing itself and must list the
		// items on the first open.
		ForgetBilling();
		game.Click("StoreButton");
		Assert.Null(game.Find("StoreWindow/Back/LoadingError"));
		Assert.NotNull(game.Find("StoreWindow/Back/Item2"));
	}

	/// <summary>One ordered run: the approved purchase turns ads off for the rest of the run, so the
	/// banner is put back at the end, as other tests' strokes expect the field where it leaves it.</summary>
	[Fact]
	public void AdsMakeRoomForTheBannerShowInterstitialsAndStopAfterAPurchase()
	{
		try
		{
			BannerThenPurchase();
		}
		finally
		{
			// Clears the purchase flag and reports the banner again, then waits so the layout
			// settles back.
			typeof(AdsManager).GetField("mHasPurchases", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
			game.Find("App").GetComponent<AdsManager>().onBannerLoaded(false);
			game.Wait(1);
		}
	}

	void BannerThenPurchase()
	{
		string start = Runs.Start;
		// Ads must be initialized before the bottom banner is shown.
		Assert.True(start.IndexOf("Ads: initialize INTERSTITIAL|BANNER") < start.IndexOf("Ads: show BANNER_BOTTOM"));
		game.Show(SceneType.Menu);
		int height = AdsManager.bannerHeight;
		// The density is scaled before rounding: 1.5 gives 75.
		Screen.dpi = 240;
		int height240 = AdsManager.bannerHeight;
		// The dpi is set back before the assertions, so a failing check does not leave it at 240.
		Screen.dpi = 480;
		Assert.Equal(75, height240);
		Assert.True(AdsManager.isBannerShown);
		// The menu panel's bottom edge is raised by the banner height, to keep the UI clear of the
		// banner.
		Assert.Equal(new Vector2(0, height), game.Find("Menu/UiCanvas/Panel").GetComponent<RectTransform>().offsetMin);

		game.Output();
		// After 181 s the next menu show must show an interstitial; the show right after it must
		// not.
		game.Wait(181);
		game.Show(SceneType.Menu);
		Assert.Contains("Ads: show INTERSTITIAL", game.Output());
		game.Show(SceneType.Menu);
		Assert.DoesNotContain("INTERSTITIAL", game.Output());

		Profile profile = ProfilesManager.currentProfile;
		profile.Reset();
		// With every hint used, the hint button opens the store window.
		profile.usedHintsCount = profile.hintsCount;
		profile.currentLevelId = 2;
		game.Show(SceneType.Level);
		WindowsManager.HideAllWindows(true);
		Transform camera = game.Find("Game/Camera").transform;
		// The game camera is lowered by height / 300 to make room for the banner: a 150-pixel
		// banner moves it down by 0.5.
		Assert.Equal(-height / 300f, camera.localPosition.y, 4);
		AccuracyIndicator indicator = game.Find("AccuracyIndicatorSource(Clone)").GetComponent<AccuracyIndicator>();
		Assert.Equal(height / 2f * 1.041667f, indicator.transform.position.y - indicator.tile.drawTile.indicatorPivot.position.y, 2);

		// Only the next purchase is approved, so the 5-hint pack is bought.
		UnityPurchasing.ApproveNextPurchase();
		game.Click("HintButton");
		game.Output();
		game.Click("StoreWindow/Back/Item0");
		string output = game.Output();
		Assert.Contains("Store: purchase " + Pack5 + ": approved", output);
		Assert.Contains("Ads: hide BANNER", output);
		// After the reset used every hint, the 5 bought hints are all that is available.
		Assert.Equal(5, profile.availableHints);
		Assert.Contains("5", game.Text("MessageWindow/Back/Message"));
		Assert.False(AdsManager.isBannerShown);
		// With the banner hidden, the camera returns to 0.
		Assert.Equal(0f, camera.localPosition.y);

		game.Show(SceneType.Menu);
		Assert.Equal(Vector2.zero, game.Find("Menu/UiCanvas/Panel").GetComponent<RectTransform>().offsetMin);
		game.Wait(181);
		game.Show(SceneType.Menu);
		// With purchases made, no ad output appears even once the interstitial interval has
		// passed.
		Assert.DoesNotContain("Ads:", game.Output());
	}
}
