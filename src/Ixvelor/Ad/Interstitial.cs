/*
 * Shows full-screen ads through Chartboost or Unity Ads and turns provider callbacks into app-wide
 * Event.Ad and Event.AdFail broadcasts. Init has to run before Chartboost events reach this class:
 * it caches a default impression and subscribes the handlers, each of which maps the Chartboost
 * location back to an AdLocation and forwards it through OnAdEvent. ShowAd and ShowRewardedAd
 * write the current time into PlayerPrefs, and CanShowAd compares against that time to throttle
 * ads. Unity Ads results come back through OnUnityAdsResult, which reports failures and turns the
 * outcome into a bool for the caller.
 */
using ChartboostSDK;
using System;
using UnityEngine.Advertisements;
using UnityEngine.Advertisements.Optional;
using PlayerPrefs = UnityEngine.PlayerPrefs;
using Random = UnityEngine.Random;

namespace Ixvelor.Ad
{
	public static class Interstitial
	{
		/// <summary>
		/// PlayerPrefs key for the time of the last ad shown. Both show methods write it and
		/// CanShowAd reads it.
		/// </summary>
		private const string pref_key = "com.brinovan.ad.show";
		private static bool _initialized = false;
		
		internal static void Init()
		{
			// The flag stops repeated Init calls from subscribing the handlers again, which would
			// deliver each Chartboost event more than once.
			if (!_initialized)
			{
				_initialized = true;
				
				//	Cache the impression.
				Chartboost.cacheInterstitial(CBLocation.Default);
				
				//	Set Event Listeners.
				
				/* Interstitial Delegate */
				Chartboost.didDismissInterstitial += OnDismissAd;
				Chartboost.didCloseInterstitial += OnCloseAd;
				Chartboost.didClickInterstitial += OnClickAd;
				Chartboost.didCacheInterstitial += OnCachedAd;
				Chartboost.shouldDisplayInterstitial += shouldDisplay;
				Chartboost.didDisplayInterstitial += OnDisplayAd;
				Chartboost.didFailToLoadInterstitial += OnFailedLoad;
				// This Chartboost event is not limited to interstitials. MoreApps also subscribes
				// to it, so one failure reaches both handlers.
				Chartboost.didFailToRecordClick += OnFailToRecordClick;
			}
		}
		
		public static void Cache(AdLocation loc)
		{
			// Caching is skipped when Chartboost already holds an impression for that location.
			if (!Chartboost.hasInterstitial(ChartBoost.ToCBLocation(loc)))
			{
				Chartboost.cacheInterstitial(ChartBoost.ToCBLocation(loc));
			}
		}
		
		/// <summary>
		/// Allows every interstitial that Chartboost asks about.
		/// </summary>
		static bool shouldDisplay(CBLocation loc) { return true; }
		static void OnAdEvent(AdEvent type, CBLocation loc)
		{
			Event.Ad[type].Send(AdFormat.Interstitial, ChartBoost.ToLocation(loc));
		}
		static void OnBeforeAd(CBLocation loc) { OnAdEvent(AdEvent.Before, loc); }
		static void OnDisplayAd(CBLocation loc) { OnAdEvent(AdEvent.Display, loc); }
		static void OnClickAd(CBLocation loc) { OnAdEvent(AdEvent.Click, loc); }
		static void OnCloseAd(CBLocation loc) { OnAdEvent(AdEvent.Close, loc); }
		static void OnDismissAd(CBLocation loc) { OnAdEvent(AdEvent.Dismiss, loc); }
		static void OnCachedAd(CBLocation loc) { OnAdEvent(AdEvent.Cached, loc); }
		
		static void OnFailedLoad(CBLocation loc, CBImpressionError error)
		{
			// Failures carry AdEvent.None because they are not a step in the display lifecycle.
			// AD.OnFailed is told before the broadcast goes out.
			var info = new AdEventInfo(AdFormat.Interstitial, AdEvent.None, ChartBoost.ToLocation(loc));
			var err = new AdErrorInfo(AdFailedType.LoadFail, ChartBoost.ToError(error));
			
			AD.OnFailed(info, err);
			Event.AdFail[AdFailedType.LoadFail].Send(info, err);
		}
		
		static void OnFailToRecordClick(CBLocation loc, CBImpressionError error)
		{
			var info = new AdEventInfo(AdFormat.Interstitial, AdEvent.None, ChartBoost.ToLocation(loc));
			var err = new AdErrorInfo(AdFailedType.RecordFail, ChartBoost.ToError(error));
			
			AD.OnFailed(info, err);
			Event.AdFail[AdFailedType.RecordFail].Send(info, err);
		}
		
		public static bool CanShowAd(int time = 600)
		{
			// A missing key reads as 0, so the first check passes. Example: last stamp 1000 and
			// now 1700 gives 700 > 600, so the result is true.
			int lastTime = PlayerPrefs.GetInt(pref_key, 0);
			int now = (int)(Util.unixTime / 1000);
			
			return now - lastTime > time;// allow ad if more than `time` seconds since the last one.
		}
		
		public static void ShowAd(AdLocation loc = AdLocation.Default, bool usePause = true, Action<bool> callback = null, int colonyShowRate = 100)
		{
			// The stamp is written before the ad is shown, so the cooldown starts even if the ad
			// later fails.
			int nowTime = (int)(Util.unixTime / 1000);
			PlayerPrefs.SetInt(pref_key, nowTime);
			
			var cbLoc = ChartBoost.ToCBLocation(loc);
			OnBeforeAd(cbLoc);
			
			// Random.Range with int bounds returns 0 to 99, so when canMonetize is false,
			// colonyShowRate is the percentage of ads sent to Chartboost. At 70, draws 71 to 99
			// (29 in 100) go to Unity Ads; at 100, none do. When canMonetize is true, Unity Ads is
			// used every time.
			if (AD.canMonetize || Random.Range(0, 100) > colonyShowRate)
			{
				showUnityAd(null, usePause, callback);
			}
			else
			{
				// The callback is registered before the show call, so it is in place when
				// Chartboost reports the outcome.
				AD.OneTimeCallback(AdFormat.Interstitial, callback);
				ChartBoost.showAd(AdFormat.Interstitial, cbLoc);
			}
		}
		
		public static void ShowRewardedAd(bool usePause = true, Action<bool> callback = null)
		{
			int nowTime = (int)(Util.unixTime / 1000);
			PlayerPrefs.SetInt(pref_key, nowTime);
			
			var cbLoc = ChartBoost.ToCBLocation(AdLocation.Default);
			OnBeforeAd(cbLoc);
			
			// Unlike ShowAd, this always goes to Unity Ads. It still fires the Before event with
			// the default Chartboost location and resets the cooldown stamp.
			showUnityAd("rewardedVideoZone", usePause, callback);
		}
		
		static void OnUnityAdsResult(ShowResult result, AdLocation loc, Action<bool> callback)
		{
			// Only Failed is broadcast. Unlike the Chartboost failure handlers, it does not call
			// AD.OnFailed.
			switch (result)
			{
			case ShowResult.Failed:     // Ad is fail to show.
				var info = new AdEventInfo(AdFormat.Interstitial, AdEvent.None, loc);
				var err = new AdErrorInfo(AdFailedType.LoadFail, AdErrorType.UnityAdsError);
				
				Event.AdFail[AdFailedType.LoadFail].Send(info, err);
				break;
			
			case ShowResult.Finished:   // Ad is shown and the player watched fully.
			case ShowResult.Skipped:    // Ad is shown but the player skipped it.
				break;
			}
			
			if (callback != null)
			{
				// The caller gets true for both Finished and Skipped, so a skipped rewarded ad
				// still reports success.
				callback(result != ShowResult.Failed);
			}
		}
		
		static void showUnityAd(string zoneId, bool usePause, Action<bool> callback)
		{
			var op = new ShowOptionsExtended()
			{
				gamerSid = Globals.DEVICE_ID,
				pause = usePause,
				resultCallback = result => OnUnityAdsResult(result, AdLocation.Default, callback),
			};
			
			Advertisement.Show(zoneId, op);
		}
	}
}
