using System;
using UnityEngine;
using GoogleMobileAds.Api;

// Admob 관련 script

public class AdmobScript : MonoBehaviour
{
	private BannerView bannerView;
	private InterstitialAd interstitial;

	// Use this for initialization
	void Start()
	{		
		// Only the banner is requested at start; the interstitial is loaded only when
		// onBtnAdRequest runs.
		this.RequestBanner();
	}	

	void RequestBanner()
	{
		string adUnitId = "ca-app-pub-0000000000000000/0000000000";	//실제 광고 id

		Debug.Log("RequestBanner:" + adUnitId);

		// Create a smart banner at top of the screen
		this.bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Top);

		// Load a banner ad
		this.bannerView.LoadAd(this.createAdRequest());
		this.bannerView.Show();	// 앱 실행시 띄우기		
	}

	private void RequestInterstitial()
	{
		string adUnitId = "ca-app-pub-0000000000000000/1111111111";	//실제 광고 id

		// Destroys the previous interstitial, so its native ad is released before a new one is made.
		if (this.interstitial != null)
		{
			this.interstitial.Destroy();
		}

		// Initialize an InterstitialAd.
		this.interstitial = new InterstitialAd(adUnitId);

		// Called when an ad request has successfully loaded.
		this.interstitial.OnAdLoaded += this.HandleInterstitialLoaded;
		// Called when an ad request failed to load.
		this.interstitial.OnAdFailedToLoad += this.HandleInterstitialFailedToLoad;
		// Called when an ad is shown.
		this.interstitial.OnAdOpening += this.HandleInterstitialOpened;
		// Called when the ad is closed.
		this.interstitial.OnAdClosed += this.HandleInterstitialClosed;
		// Called when the ad click caused the user to leave the application.
		this.interstitial.OnAdLeavingApplication += this.HandleInterstitialLeftApplication;

		// Load an interstitial ad
		this.interstitial.LoadAd(this.createAdRequest());
	}

	// Returns an ad request with custom ad targeting.
	private AdRequest createAdRequest()
	{
		// Every banner and interstitial request shares this builder, so keyword, extra and test
		// device apply to both.
		return new AdRequest.Builder()
				.AddKeyword("game")
				.AddExtra("color_bg", "9B30FF")
				.AddTestDevice("TEST_DEVICE_ID")
				.Build();
	}

	/// <summary>
	/// Does nothing if no interstitial was requested yet or it has not finished loading.
	/// </summary>
	private void ShowInterstitial()
	{
		if (this.interstitial != null)
		{
			if (this.interstitial.IsLoaded())
			{
				this.interstitial.Show();
			}
		}
	}

	public void onBtnAdRequest()
	{
		RequestInterstitial();
	}

	public void onBtnAdShow()
	{		
		ShowInterstitial();
	}

	#region Interstitial callback handlers

	public void HandleInterstitialLoaded(object sender, EventArgs args)
	{
	}

	public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
	}

	public void HandleInterstitialOpened(object sender, EventArgs args)
	{
	}

	void HandleInterstitialClosing(object sender, EventArgs args)
	{
	}

	/// <summary>
	/// Loads a fresh interstitial after each close, so the next onBtnAdShow has one ready; each
	/// call destroys the closed InterstitialAd and builds a new one with its own handlers.
	/// </summary>
	public void HandleInterstitialClosed(object sender, EventArgs args)
	{
		RequestInterstitial();
	}

	public void HandleInterstitialLeftApplication(object sender, EventArgs args)
	{
	}

	#endregion

}
