// Stand-ins for the ad networks (Google Mobile Ads, Chartboost and the older AdMob, AdBuddiz and
// Chartboost objects) and Google Analytics. No ad is ever ready; requests are counted and nothing
// is shown.
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class InterstitialAd
	{
		/// <summary>
		/// The real InterstitialAd has no such counter; here LoadAd only raises it and loads
		/// nothing.
		/// </summary>
		public static int requests;
		public InterstitialAd(string adUnitId) { }
		public void LoadAd(AdRequest request) { requests++; }
		/// <summary>
		/// Always false in this stub, whereas the real ad reports true once an ad has loaded, so
		/// Show is never reached after an IsLoaded check.
		/// </summary>
		public bool IsLoaded() { return false; }
		public void Show() { }
		public void Destroy() { }
	}
}

namespace ChartboostSDK
{
	public class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation();
	}

	public class Chartboost : MonoBehaviour
	{
		public static int requests;
		public static void cacheInterstitial(CBLocation location) { requests++; }
		public static bool hasInterstitial(CBLocation location) { return false; }
		public static void showInterstitial(CBLocation location) { }
	}
}

public class AdMobObject
{
	public static readonly AdMobObject instance = new AdMobObject();
	public int requests;
	public void RequestInterstitial() { requests++; }
	public bool isReady() { return false; }
	public void ShowInterstitial() { }
}

public class AdBuddizObject
{
	public static readonly AdBuddizObject instance = new AdBuddizObject();
	public int requests;
	public void CashAds() { requests++; }
	public void TryToCahAgain() { requests++; }
	public bool isReady() { return false; }
	public void ShowAd() { }
}

public class ChartboostObject
{
	public static readonly ChartboostObject instance = new ChartboostObject();
	public int requests;
	public void CashInterstitial() { requests++; }
	public bool isReady() { return false; }
	public void ShowInterstitial() { }
}

public class EventHitBuilder
{
	public string category, action;
	public EventHitBuilder SetEventCategory(string value) { category = value; return this; }
	public EventHitBuilder SetEventAction(string value) { action = value; return this; }
}

public class GoogleAnalyticsV3 : MonoBehaviour
{
	public void LogScreen(string title) { }
	public void LogEvent(EventHitBuilder builder) { }
	public void LogEvent(string category, string action, string label, long value) { }
}
