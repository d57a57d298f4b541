/*
 * Sets up banner and interstitial ads once in Awake, then rotates interstitials among three
 * networks, keeping the rotation position in PlayerPrefs across sessions. An EU flag is fetched by
 * a coroutine and cached in PlayerPrefs, and it decides whether AdMob requests ask for
 * non-personalized ads. The class also reports leaderboard scores, signs in the local user and
 * opens store pages, and GameScript inherits all of it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using InMobiAds.Api;
using GoogleMobileAds.Api;

public class AdScript : MonoBehaviour {

	string admobAppId = "YOUR_ADMOB_APP_ID";
	string admobBannerKey = "YOUR_ADMOB_BANNER_ID";
	string admobInterstitialKey = "YOUR_ADMOB_INTERSTITIAL_ID";
	private bool isSetupAds;
	private InterstitialAd adMobInterstitial;

	string inmobiAccId = "YOUR_INMOBI_ACCOUNT_ID";
	string inmobiBannerKey = "YOUR_INMOBI_BANNER_PLACEMENT_ID";
	string inmobiInterstitialKey = "YOUR_INMOBI_VIDEO_PLACEMENT_ID";
	private InMobiAds.Api.RewardedVideoAd inmobiVideo;

	private InMobiAds.Api.BannerAd inMobiBanner;

	string leaderboardId = "YOUR_LEADERBOARD_ID";

	string appPackageName = "com.midetec.horseracing";
	string removeAdsPackageName = "com.midetec.horseracingmachine";

	/// <summary>
	/// Rotation position 0..2 that picks the network for the next interstitial: 0 is AdMob, 1
	/// AppLovin and 2 InMobi video.
	/// </summary>
	private int adsValue;
	private int MAX_ADS_NETWORK = 3;

	int isEU;
	IEnumerator CheckEUString()
	{
		using (WWW www = new WWW("http://eu-check.example/checkeu.php"))
		{
			// Until this request finishes, isEU keeps the value loaded from PlayerPrefs, so the
			// first AdMob request made in Awake uses the previous session's result.
			yield return www;
			if (www.text.ToLower().Contains("true"))
			{
				isEU = 1;
			}
			else {
				isEU = 0;
			}
			PlayerPrefs.SetInt ("isEU", isEU);
		}
	}
	void Awake () {
		if (!isSetupAds)
		{
			MobileAds.Initialize(admobAppId);

			// A first run starts from a random network, and later runs resume from the saved
			// position.
			adsValue = PlayerPrefs.GetInt ("adsValue", UnityEngine.Random.Range (0, MAX_ADS_NETWORK));
			isSetupAds = true;
			isEU = PlayerPrefs.GetInt ("isEU", 0);
			StartCoroutine (CheckEUString ());
			RequestBanner ();
			RequestInterstitial ();
		}
	}

	public void RequestBanner () {
		new InMobiAds.Api.InMobiPlugin(inmobiAccId);

		inMobiBanner = new InMobiAds.Api.BannerAd(inmobiBannerKey, 320, 50, 1);
		inMobiBanner.LoadAd();
	}

	public void RequestInterstitial () {
		adMobInterstitial = new InterstitialAd(admobInterstitialKey);
		adMobInterstitial.LoadAd(GetAdRequestByIP());

		inmobiVideo = new InMobiAds.Api.RewardedVideoAd(inmobiInterstitialKey);
		inmobiVideo.LoadAd();

		AppLovin.InitializeSdk ();
		AppLovin.PreloadInterstitial();
	}

	private AdRequest GetAdRequestByIP () {
		// The npa extra set to 1 asks AdMob for non-personalized ads.
		if (isEU == 1)
		{
			return new AdRequest.Builder()
				.AddExtra("npa", "1").Build();
		}
		else {
			return new AdRequest.Builder().Build();
		}
	}

	public void ShowInterstitialAds () {
		// The index advances before showing, and each case preloads the ad that the next case
		// shows. For example, a saved 2 becomes 0: AdMob shows if it is loaded, and AppLovin is
		// preloaded for the following call.
		adsValue = (adsValue + 1) % MAX_ADS_NETWORK;
		PlayerPrefs.SetInt ("adsValue", adsValue);
		switch (adsValue)
		{
		default:
			break;
		case 0:
			if (adMobInterstitial.IsLoaded()) {
				adMobInterstitial.Show();
			}
			AppLovin.PreloadInterstitial();
			break;
		case 1:
			if (AppLovin.HasPreloadedInterstitial()) {
				AppLovin.ShowInterstitial();
			}
			inmobiVideo.LoadAd();
			break;
		case 2:
			if (inmobiVideo.isReady()) {
				inmobiVideo.Show();
			}
			adMobInterstitial.LoadAd(GetAdRequestByIP());
			break;
		}
	}

	//================================GPS
	public void UpdateHighScore (int bestScore) {
		Social.ReportScore (bestScore, leaderboardId, (bool success) => {});
	}

	public void StartPlayGameServices () {
		LogIn();
	}

	private void LogIn () {
		Social.localUser.Authenticate ((bool success) => {});
	}
	//================================GPS

	//=====================Rating=====================
	public void ButtonRateTouch () {
		// The web URL is opened only if opening the market URL throws.
		try{
			Application.OpenURL("market://details?id=" + appPackageName);
		}catch{
			Application.OpenURL("https://play.google.com/store/apps/details?id=" + appPackageName);
		}
	}

	public void ButtonRemoveAdsTouch () {
		try{
			Application.OpenURL("market://details?id=" + removeAdsPackageName);
		}catch{
			Application.OpenURL("https://play.google.com/store/apps/details?id=" + removeAdsPackageName);
		}
	}
}
