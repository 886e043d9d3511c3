/*
 * Keeps one persistent ad host that takes turns between Chartboost and AdMob interstitials.
 * Initialize must run first: it builds the host with a Chartboost child, caches a Chartboost ad
 * and starts an AdMob load. ShowInterstitial tries each network in turn and stops at the first
 * with an ad ready. A network with no ad ready is asked to fetch one. DisableAds tears down both
 * networks and the host.
 */
using UnityEngine;
using ChartboostSDK;
using GoogleMobileAds.Api;

public class  AdsManager : MonoBehaviour
{	
	private const int adNetworksCount = 2;

	private static AdsManager _instance = null;

	private int currentAdNetworkIndex = 0;


	public static void Initialize()
	{
		GameObject obj = new GameObject("AdsManager");
		_instance = obj.AddComponent<AdsManager> ();
		DontDestroyOnLoad (_instance);

		_instance.chartboostObject = new GameObject ("Chartboost");
		_instance.chartboostObject.AddComponent<ChartboostSDK.Chartboost> ();

		_instance.chartboostObject.transform.parent = obj.transform;

		ChartboostSDK.Chartboost.cacheInterstitial (CBLocation.Default);

		_instance.interstitial = new InterstitialAd(_instance.adUnitId);
		_instance.interstitial.LoadAd(new AdRequest.Builder().Build());
	}

	public static void DisableAds ()
	{
		Destroy (_instance.chartboostObject);

		_instance.interstitial.Destroy ();

		Destroy (_instance.gameObject);
	}

	private GameObject chartboostObject;


	private InterstitialAd interstitial;
	private string adUnitId = "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID"; 


	private bool TryToShowInterrestial()
	{
		Debug.Log ("Try to show ad network " + currentAdNetworkIndex);

		//try to show Chartboost ad
		if (currentAdNetworkIndex == 0) 
		{
			// The index advances before the readiness check, so the next attempt goes to AdMob
			// whether or not Chartboost showed.
			currentAdNetworkIndex++;

			if (ChartboostSDK.Chartboost.hasInterstitial (CBLocation.Default)) {
				ChartboostSDK.Chartboost.showInterstitial (CBLocation.Default);
				return true;
			}
			else {
				ChartboostSDK.Chartboost.cacheInterstitial (CBLocation.Default);
				return false;
			}
		} 
		else if (currentAdNetworkIndex == 1) 
		{
			currentAdNetworkIndex = 0;

			if (interstitial.IsLoaded ()) {
				interstitial.Show ();
				return true;
			}
			else {
				interstitial.LoadAd(new AdRequest.Builder().Build());
				return false;
			}
		}

		return false;
	}

	public static void ShowInterstitial()
	{
		if (_instance != null) {
			// One call tries each network at most once; with the index at 1 it tries AdMob, then
			// Chartboost.
			for (int i = 0; i < adNetworksCount; i++) {
				if (_instance.TryToShowInterrestial ())
					break;
			}
		}
	}

	public static void ShowReardedVideo()
	{
	}
}
