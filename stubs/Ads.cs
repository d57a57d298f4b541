// Stand-ins for the three ad networks' plug-ins (AdMob's GoogleMobileAds.Api, InMobi's
// InMobiAds.Api, AppLovin): loading sets a ready flag, showing prints one line naming the network
// and clears it. No ad is fetched.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GoogleMobileAds.Api {
	public static class MobileAds {
		public static void Initialize (string appId) {
		}
	}

	public class AdRequest {
		internal Dictionary<string, string> extras = new Dictionary<string, string>();

		public class Builder {
			AdRequest request = new AdRequest();

			public Builder AddExtra (string key, string value) {
				request.extras[key] = value;
				return this;
			}

			public AdRequest Build () {
				return request;
			}
		}
	}

	public class InterstitialAd {
		bool loaded;

		public InterstitialAd (string adUnitId) {
		}

		/// <summary>
		/// In this stub loading succeeds at once and fetches nothing. The AdMob plug-in instead
		/// requests an ad over the network and reports it loaded only later.
		/// </summary>
		public void LoadAd (AdRequest request) {
			loaded = true;
			Console.WriteLine("AdMob: interstitial loaded, extras: " + string.Join(" ", request.extras.Select(extra => extra.Key + "=" + extra.Value)));
		}

		public bool IsLoaded () {
			return loaded;
		}

		public void Show () {
			loaded = false;
			Console.WriteLine("AdMob: interstitial shown");
		}
	}
}

namespace InMobiAds.Api {
	public class InMobiPlugin {
		public InMobiPlugin (string accountId) {
		}
	}

	public class BannerAd {
		public BannerAd (string placementId, int width, int height, int position) {
		}

		public void LoadAd () {
			Console.WriteLine("InMobi: banner shown");
		}
	}

	public class RewardedVideoAd {
		bool ready;

		public RewardedVideoAd (string placementId) {
		}

		public void LoadAd () {
			ready = true;
		}

		public bool isReady () {
			return ready;
		}

		public void Show () {
			ready = false;
			Console.WriteLine("InMobi: video shown");
		}
	}
}

public static class AppLovin {
	static bool preloaded;

	public static void InitializeSdk () {
	}

	public static void PreloadInterstitial () {
		preloaded = true;
	}

	public static bool HasPreloadedInterstitial () {
		return preloaded;
	}

	public static void ShowInterstitial () {
		preloaded = false;
		Console.WriteLine("AppLovin: interstitial shown");
	}
}
