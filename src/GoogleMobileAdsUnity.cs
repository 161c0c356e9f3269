/*
 * Wraps Google Mobile Ads in static state: RequestBanner and RequestInterstitial create the ad
 * objects, attach a handler to each of their events and start a load. ShowBanner, HideBanner,
 * DestroyBanner and ShowInterstitial then act on those stored objects, so the matching request
 * call must run first. Every handler only writes a message into logValue.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System;

public static class GoogleMobileAdsUnity {
	/// <summary>
	/// Stays null until RequestBanner runs, so ShowBanner, HideBanner or DestroyBanner called
	/// earlier throws NullReferenceException.
	/// </summary>
	public static BannerView bannerView;
	/// <summary>
	/// Null until RequestInterstitial runs; ShowInterstitial dereferences it without a check.
	/// </summary>
	public static InterstitialAd interstitial;
	/// <summary>
	/// Each ad event overwrites this value, so only the most recent message is kept. A reader
	/// polling it can miss events that fire in between polls.
	/// </summary>
	public static String logValue = string.Empty;
	public static void RequestBanner()
	{
		string adUnitId = "INSERT_ANDROID_BANNER_AD_UNIT_ID_HERE";
		// Create a banner at the bottom of the screen.
		bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.BottomCenter);
		// Register for ad events.
		bannerView.AdLoaded += HandleAdLoaded;
		bannerView.AdFailedToLoad += HandleAdFailedToLoad;
		bannerView.AdOpened += HandleAdOpened;
		bannerView.AdClosing += HandleAdClosing;
		bannerView.AdClosed += HandleAdClosed;
		bannerView.AdLeftApplication += HandleAdLeftApplication;
		// Load a banner ad.
		bannerView.LoadAd(createAdRequest());
	}

	public static void ShowBanner()
	{
		bannerView.Show();
	}

	public static void HideBanner()
	{
		bannerView.Hide();
	}
	
	public static void DestroyBanner()
	{
		bannerView.Destroy();
	}
	
	public static void RequestInterstitial()
	{
		string adUnitId = "INSERT_ANDROID_INTERSTITIAL_AD_UNIT_ID_HERE";
		// Create an interstitial.
		interstitial = new InterstitialAd(adUnitId);
		// Register for ad events.
		interstitial.AdLoaded += HandleInterstitialLoaded;
		interstitial.AdFailedToLoad += HandleInterstitialFailedToLoad;
		interstitial.AdOpened += HandleInterstitialOpened;
		interstitial.AdClosing += HandleInterstitialClosing;
		interstitial.AdClosed += HandleInterstitialClosed;
		interstitial.AdLeftApplication += HandleInterstitialLeftApplication;
		// Load an interstitial ad.
		interstitial.LoadAd(createAdRequest());
	}
	
	/// <summary>
	/// Builds the single request shape used for both ad kinds: a game keyword, fixed gender and
	/// birthday targeting, and no child-directed treatment.
	/// </summary>
	private static AdRequest createAdRequest(){
		return new AdRequest.Builder()
				.AddKeyword("game")
				.SetGender(Gender.Male)
				.SetBirthday(new DateTime(1985,1,1))
				.TagForChildDirectedTreatment(false)
				.Build();
	}

	public static void ShowInterstitial()
	{
		// IsLoaded stays false until the load finishes, so an early call only records a message
		// and the caller has to try again later.
		if (interstitial.IsLoaded()) {
			interstitial.Show(); 
		} else {
			logValue ="Interstitial is not ready yet.";
		}
	}

	public static void HandleAdLoaded(object sender, EventArgs args)
	{
		logValue ="HandleAdLoaded event received.";
	}
	
	public static void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		// args.Message carries the failure reason reported by the ads SDK.
		logValue ="HandleFailedToReceiveAd event received with message: " + args.Message;
	}
	
	public static void HandleAdOpened(object sender, EventArgs args)
	{
		logValue ="HandleAdOpened event received";
	}
	
	public static void HandleAdClosing(object sender, EventArgs args)
	{
		logValue ="HandleAdClosing event received";
	}
	
	public static void HandleAdClosed(object sender, EventArgs args)
	{
		logValue ="HandleAdClosed event received";
	}
	
	public static void HandleAdLeftApplication(object sender, EventArgs args)
	{
		logValue ="HandleAdLeftApplication event received";
	}
	
	public static void HandleInterstitialLoaded(object sender, EventArgs args)
	{
		logValue ="HandleInterstitialLoaded event received.";
	}
	
	public static void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		logValue ="HandleInterstitialFailedToLoad event received with message: " + args.Message;
	}
	
	public static void HandleInterstitialOpened(object sender, EventArgs args)
	{
		logValue ="HandleInterstitialOpened event received";
	}
	
	public static void HandleInterstitialClosing(object sender, EventArgs args)
	{
		logValue ="HandleInterstitialClosing event received";
	}
	
	public static void HandleInterstitialClosed(object sender, EventArgs args)
	{
		logValue ="HandleInterstitialClosed event received";
	}
	
	public static void HandleInterstitialLeftApplication(object sender, EventArgs args)
	{
		logValue ="HandleInterstitialLeftApplication event received";
	}

}
