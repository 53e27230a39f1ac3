// Stand-in for the Google Mobile Ads plug-in (the ad service): no network and nothing shown. It logs each ad; a
// load succeeds at once, and a shown interstitial closes at once, raising the events the game listens to.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public enum AdSize { SmartBanner }

	public enum AdPosition { Top }

	public class AdFailedToLoadEventArgs : EventArgs { }

	public class AdRequest
	{
		private readonly string _Targeting;

		private AdRequest(string targeting)
		{
			_Targeting = targeting;
		}

		public override string ToString() => _Targeting;

		public class Builder
		{
			private readonly List<string> _Parts = new List<string>();

			public Builder AddKeyword(string keyword) => Add("keyword " + keyword);
			public Builder AddExtra(string key, string value) => Add(key + "=" + value);
			public Builder AddTestDevice(string deviceId) => Add("test device " + deviceId);
			public AdRequest Build() => new AdRequest(string.Join(", ", _Parts));

			private Builder Add(string part)
			{
				_Parts.Add(part);
				return this;
			}
		}
	}

	public class BannerView
	{
		private readonly string _AdUnitId;
		private readonly AdPosition _Position;

		/// <summary>
		/// The ad size is ignored here, while the plug-in uses it to size the banner.
		/// </summary>
		public BannerView(string adUnitId, AdSize adSize, AdPosition position)
		{
			_AdUnitId = adUnitId;
			_Position = position;
		}

		public void LoadAd(AdRequest request) => Debug.Log("[ads] banner " + _AdUnitId + " loaded (" + request + ")");

		public void Show() => Debug.Log("[ads] banner " + _AdUnitId + " shown at " + _Position);
	}

	public class InterstitialAd
	{
		private readonly string _AdUnitId;
		private bool _IsLoaded;

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		public InterstitialAd(string adUnitId)
		{
			_AdUnitId = adUnitId;
		}

		public bool IsLoaded() => _IsLoaded;

		public void LoadAd(AdRequest request)
		{
			_IsLoaded = true;
			Debug.Log("[ads] interstitial " + _AdUnitId + " loaded (" + request + ")");
			OnAdLoaded?.Invoke(this, EventArgs.Empty);
		}

		public void Show()
		{
			if (!_IsLoaded) {
				return;
			}
			_IsLoaded = false;
			Debug.Log("[ads] interstitial " + _AdUnitId + " shown");
			OnAdOpening?.Invoke(this, EventArgs.Empty);
			Debug.Log("[ads] interstitial " + _AdUnitId + " closed");
			OnAdClosed?.Invoke(this, EventArgs.Empty);
		}

		public void Destroy()
		{
			_IsLoaded = false;
			Debug.Log("[ads] interstitial " + _AdUnitId + " destroyed");
		}
	}
}
