/*
 * Loads and shows a banner, an interstitial and a rewarded video through the Mobile Ads plugin,
 * with admobConfig deciding which are requested and shown. Start turns the inspector size into an
 * AdSize, requests the banner when bannerShow is set, and when showType is 1 requests an
 * interstitial, tries to show it and requests a video. Each ad object lives in a field, and the
 * Show and Check methods dereference it, so the matching Request method must have run first. Load,
 * open and close events go to handlers that log, and most of them also report to
 * GoogleAnalyticManager.
 */
using UnityEngine;
using System;
using GoogleMobileAds.Api;

public class AdmobManager : Singleton<AdmobManager> {
	public string BANNER_ID,INTERSTITIAL_ID,VIDEO_ID;
	[Space(5)]
	public bool hideBannerLoaded;
	public AdmobConfig admobConfig;
	public GoogleMobileAds.Api.AdPosition admobPosition;
	public AdBannerSize adSizeType;
	private BannerView bannerView;
	private InterstitialAd interstitial;
	private RewardBasedVideoAd videoAds;
	private AdSize adSize;

	int numberView = 0;

	public void Awake()
	{
		// The copy that already persists does not run Awake again, so a copy loaded with a later
		// scene sees two managers and destroys itself.
		DontDestroyOnLoad (gameObject);
		AdmobManager[] managers = FindObjectsOfType<AdmobManager> ();
		if (managers.Length > 1) {
			Destroy (gameObject);
		}
	}

	void Start(){
		
		// This must run before RequestBanner, because the BannerView constructor reads adSize.
		switch (adSizeType) {
		case AdBannerSize.Banner:
			adSize = AdSize.Banner;
			break;
		case AdBannerSize.MediumRectangle:
			adSize = AdSize.MediumRectangle;
			break;
		case AdBannerSize.IABBanner:
			adSize = AdSize.IABBanner;
			break;
		case AdBannerSize.Leaderboard:
			adSize = AdSize.Leaderboard;
			break;
		case AdBannerSize.SmartBanner:
			adSize = AdSize.SmartBanner;
			break;
		}


		if (admobConfig.bannerShow) {
			RequestBanner ();
		}

		if (admobConfig.showType == 1) {
			RequestInterstitial ();
			ShowInterstitial ();
			RequestVideo ();
		}
	}

	public void ShowBanner(){
		// bannerView exists only when Start requested it, which it does only when bannerShow is
		// true, so this guard keeps the call from reaching a null banner.
		if (admobConfig.bannerShow==false)
			return;
		bannerView.Show ();
	}

	/// <summary>
	/// HandleAdLoaded calls this when hideBannerLoaded is set, so the banner loads hidden until
	/// ShowBanner is called.
	/// </summary>
	public void HideBanner(){
		bannerView.Hide ();
	}


	/// <summary>
	/// This is gated by the interShow flag and goes through InterShow, which also schedules a
	/// reload.
	/// </summary>
	public void ShowInterstitial(){
		Debug.Log ("ShowInterstitial()");
		if (admobConfig.interShow==false)
			return;
		
		InterShow();
	}

	/// <summary>
	/// If the video has not finished loading, this does nothing and reports nothing.
	/// </summary>
	public void ShowVideo()
	{
		if (videoAds.IsLoaded())
		{
			videoAds.Show();
		}

	}

	/// <summary>
	/// Lets callers test readiness before calling ShowVideo.
	/// </summary>
	public bool CheckVideo()
	{
		if (videoAds.IsLoaded()) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Skips the interShow flag and schedules no reload, so the shown interstitial is not replaced
	/// automatically.
	/// </summary>
	public void ShowInterstitialDirect()
	{
		if (interstitial.IsLoaded()) {
			interstitial.Show();
		}
		else
		{
			print("Interstitial is not ready yet.");
		}	
	}

	/// <summary>
	/// When Start calls this straight after RequestInterstitial, the ad shows only if IsLoaded
	/// already reports true at that moment; otherwise the method only logs.
	/// </summary>
	private void InterShow(){
		Debug.Log ("InterShow()");
		if (interstitial.IsLoaded()) {
			interstitial.Show();

			if (admobConfig.showType == 1) {
				// Invoke looks the method up by its name string, so renaming RequestInterstitial
				// would stop this reload without any compile error. The 10 second wait delays the
				// next load after each shown interstitial.
				Invoke ("RequestInterstitial", 10f);
			}

		}
		else
		{
			print("Interstitial is not ready yet.");
		}	
	}

	public void RequestBanner()
	{
		string adUnitId = BANNER_ID;
		// Each call builds a new BannerView from the current adSize and admobPosition.
		bannerView = new BannerView(adUnitId, adSize, admobPosition);
		// The handlers are attached before LoadAd, so a quick load still raises HandleAdLoaded.
		bannerView.OnAdLoaded += HandleAdLoaded;
		bannerView.OnAdFailedToLoad += HandleAdFailedToLoad;
		bannerView.OnAdOpening += HandleAdOpened;
		bannerView.OnAdClosed += HandleAdClosed;
		bannerView.LoadAd(createAdRequest());
	}

	public void RequestInterstitial()
	{
		string adUnitId = INTERSTITIAL_ID;
		// The previous interstitial is destroyed before its field is replaced, which releases the
		// old ad object on each reload.
		if (interstitial != null)
			interstitial.Destroy();
		interstitial = new InterstitialAd(adUnitId);
		interstitial.OnAdLoaded += HandleInterstitialLoaded;
		interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
		interstitial.OnAdOpening += HandleInterstitialOpened;
		interstitial.OnAdClosed += HandleInterstitialClosed;
		interstitial.LoadAd(createAdRequest());
	}

	public void RequestVideo()
	{
		string adUnitId = VIDEO_ID;
		videoAds = new RewardBasedVideoAd();
		videoAds.LoadAd(createAdRequest(), adUnitId);
		videoAds.OnAdClosed += HandleVideoClosed;
		videoAds.OnAdFailedToLoad += HandleVideoFailedToLoad;
		videoAds.OnAdLoaded += HandleVideoLoaded;
		videoAds.OnAdOpening += HandleVideoOpened;
	}

	private AdRequest createAdRequest()
	{
		// All three ad types share this request: simulator and listed test devices, a keyword,
		// targeting fields, the child-directed flag set to false, and a background colour extra.
		return new AdRequest.Builder()
			.AddTestDevice(AdRequest.TestDeviceSimulator)
			.AddTestDevice("0123456789ABCDEF0123456789ABCDEF")
			.AddKeyword("game")
			.SetGender(Gender.Male)
			.SetBirthday(new DateTime(1985, 1, 1))
			.TagForChildDirectedTreatment(false)
			.AddExtra("color_bg", "9B30FF")
			.Build();
	}

	#region Banner callback handlers

	public void HandleAdLoaded(object sender, EventArgs args)
	{
		print("HandleAdLoaded event received.");

		// This lets a banner be loaded in advance while staying hidden.
		if (hideBannerLoaded) {

			HideBanner();
		} 
	}

	public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		print("HandleFailedToReceiveAd event received with message: " + args.Message);
	}

	public void HandleAdOpened(object sender, EventArgs args)
	{
		print("HandleAdOpened event received");
	}

	void HandleAdClosing(object sender, EventArgs args)
	{
		print("HandleAdClosing event received");
	}

	public void HandleAdClosed(object sender, EventArgs args)
	{
		print("HandleAdClosed event received");
	}

	public void HandleAdLeftApplication(object sender, EventArgs args)
	{
		print("HandleAdLeftApplication event received");
	}

	#endregion

	#region Interstitial callback handlers

	public void HandleInterstitialLoaded(object sender, EventArgs args)
	{
		print("HandleInterstitialLoaded event received.");
        // Analytics events are reported by category, so the four interstitial handlers wired in
        // RequestInterstitial each log a separate stage.
        GoogleAnalyticManager.Instance.ReportEvent(EventCategory.AdmobInterRequestSuccess, "Admob Interstitial Loaded");
    }

	public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		print("HandleInterstitialFailedToLoad event received with message: " + args.Message);
        GoogleAnalyticManager.Instance.ReportEvent(EventCategory.AdmobInterRequestFailed, "Admob Interstitial failed Loaded");
    }

    public void HandleInterstitialOpened(object sender, EventArgs args)
	{
		print("HandleInterstitialOpened event received");
        GoogleAnalyticManager.Instance.ReportEvent(EventCategory.AdmobInterOpen, "Admob Interstitial Show");
    }

	void HandleInterstitialClosing(object sender, EventArgs args)
	{
		print("HandleInterstitialClosing event received");
        GoogleAnalyticManager.Instance.ReportEvent(EventCategory.AdmobInterClosing, "Admob Interstitial Closing");
    }

	public void HandleInterstitialClosed(object sender, EventArgs args)
	{
		print("HandleInterstitialClosed event received");
        GoogleAnalyticManager.Instance.ReportEvent(EventCategory.AdmobInterClosed, "Admob Interstitial Closed");
    }

	public void HandleInterstitialLeftApplication(object sender, EventArgs args)
	{
		print("HandleInterstitialLeftApplication event received");
	}
	#endregion

	#region Video callback handlers

	public void HandleVideoLoaded(object sender, EventArgs args)
	{
		print("HandleInterstitialLoaded event received.");
        // The video handlers report under the Video categories, so the analytics keep video loads
        // apart from interstitial loads.
        GoogleAnalyticManager.Instance.ReportEvent(EventCategory.AdmobVideoSuccess, "Admob Interstitial Loaded");
    }

	public void HandleVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		print("HandleInterstitialFailedToLoad event received with message: " + args.Message);
        GoogleAnalyticManager.Instance.ReportEvent(EventCategory.AdmobVideoFailed, "Admob Interstitial failed Loaded");
    }

    public void HandleVideoOpened(object sender, EventArgs args)
	{
		print("HandleInterstitialOpened event received");
        GoogleAnalyticManager.Instance.ReportEvent(EventCategory.AdmobVideoOpen, "Admob Interstitial Show");
    }

	void HandleVideoClosing(object sender, EventArgs args)
	{
		print("HandleInterstitialClosing event received");
        GoogleAnalyticManager.Instance.ReportEvent(EventCategory.AdmobInterClosing, "Admob Interstitial Closing");
    }

	public void HandleVideoClosed(object sender, EventArgs args)
	{
		print("HandleInterstitialClosed event received");
        GoogleAnalyticManager.Instance.ReportEvent(EventCategory.AdmobVideoClose, "Admob Interstitial Closed");
    }

	public void HandleVideoLeftApplication(object sender, EventArgs args)
	{
		print("HandleInterstitialLeftApplication event received");
	}
	#endregion
}
