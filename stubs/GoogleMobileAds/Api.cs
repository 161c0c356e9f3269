// Stand-in for the Google Mobile Ads Unity plug-in (GoogleMobileAds.Api). There is no ad network
// here: every LoadAd fails through AdFailedToLoad with a message; the views keep their shown,
// hidden and destroyed state so the game's banner handling can run.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public enum AdPosition { BottomCenter }
	public enum Gender { Male }

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize();
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class AdRequest
	{
		public class Builder
		{
			public Builder AddKeyword(string keyword) { return this; }
			public Builder SetGender(Gender gender) { return this; }
			public Builder SetBirthday(DateTime birthday) { return this; }
			public Builder TagForChildDirectedTreatment(bool tag) { return this; }
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	/// <summary>The ad views: loads fail (no network); the state of each view is kept.</summary>
	public abstract class AdView
	{
		internal const string NoNetwork = "No ad network is reachable from this build.";
		public event EventHandler<EventArgs> AdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;
		public event EventHandler<EventArgs> AdOpened;
		public event EventHandler<EventArgs> AdClosing;
		public event EventHandler<EventArgs> AdClosed;
		public event EventHandler<EventArgs> AdLeftApplication;
		internal bool destroyed;

		public void LoadAd(AdRequest request)
		{
			Debug.Log(GetType().Name + ": ad load failed: " + NoNetwork);
			if (AdFailedToLoad != null)
				AdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = NoNetwork });
		}
	}

	public class BannerView : AdView
	{
		internal bool shown;
		public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }
		public void Show() { shown = !destroyed; }
		public void Hide() { shown = false; }
		public void Destroy() { destroyed = true; shown = false; }
	}

	public class InterstitialAd : AdView
	{
		public InterstitialAd(string adUnitId) { }
		/// <summary>Never loaded: no ad could be fetched, so there is nothing to show.</summary>
		public bool IsLoaded() { return false; }
		public void Show() { }
	}
}
