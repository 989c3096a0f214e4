/*
 * Drives Chartboost's more-apps wall as a static service. Init caches an impression at adLocation
 * and subscribes the handlers once, and ShowAd registers the caller's one-time callback before
 * opening the wall. OnAdEvent drops provider events for other locations. The failure handlers send
 * to AD.OnFailed and the Event.AdFail channel for any location.
 */
using ChartboostSDK;
using System;

namespace Ixvelor.Ad
{
	public static class MoreApps
	{
		/// <summary>
		/// Only events whose Chartboost location maps to this value are forwarded, and Init caches
		/// at this location.
		/// </summary>
		static AdLocation adLocation;
		private static bool _initialized = false;
		
		internal static void Init()
		{
			if (!_initialized)
			{
				_initialized = true;
				
				//	Cache the impression.
				Chartboost.cacheMoreApps(ChartBoost.ToCBLocation(adLocation));
				//	Set Event Listeners.
				
				/* More App Delegate */
				Chartboost.didDismissMoreApps += OnDismissAd;
				Chartboost.didCloseMoreApps += OnCloseAd;
				Chartboost.didClickMoreApps += OnClickAd;
				Chartboost.didCacheMoreApps += OnCachedAd;
				Chartboost.didDisplayMoreApps += OnDisplayAd;
				Chartboost.didFailToLoadMoreApps += OnFailedLoad;
				Chartboost.didFailToRecordClick += OnFailToRecordClick;
			}
		}
		
		public static void ShowAd(AdLocation loc = AdLocation.Default, Action<bool> callback = null)
		{
			// chartboost's interaction stuff
			var cbLoc = ChartBoost.ToCBLocation(loc);
			// The Before event is sent right away for loc, without passing through the location
			// filter that provider callbacks go through.
			Event.Ad[AdEvent.Before].Send(AdFormat.MoreApps, loc);
			
			AD.OneTimeCallback(AdFormat.MoreApps, callback);
			Chartboost.showMoreApps(cbLoc);
		}
		
		static void OnAdEvent(AdEvent type, CBLocation loc)
		{
			AdLocation adLoc = ChartBoost.ToLocation(loc);
			// Example: with adLocation at Default, a click reported for any other location returns
			// here and nothing is broadcast.
			if (adLoc != adLocation)
			{
				return;
			}
			Event.Ad[type].Send(AdFormat.MoreApps, ChartBoost.ToLocation(loc));
		}
		static void OnDisplayAd(CBLocation loc) { OnAdEvent(AdEvent.Display, loc); }
		static void OnClickAd(CBLocation loc) { OnAdEvent(AdEvent.Click, loc); }
		static void OnCloseAd(CBLocation loc) { OnAdEvent(AdEvent.Close, loc); }
		static void OnDismissAd(CBLocation loc) { OnAdEvent(AdEvent.Dismiss, loc); }
		static void OnCachedAd(CBLocation loc) { OnAdEvent(AdEvent.Cached, loc); }
		
		static void OnFailedLoad(CBLocation loc, CBImpressionError error)
		{
			var info = new AdEventInfo(AdFormat.MoreApps, AdEvent.None, ChartBoost.ToLocation(loc));
			var err = new AdErrorInfo(AdFailedType.LoadFail, ChartBoost.ToError(error));
			
			AD.OnFailed(info, err);
			Event.AdFail[AdFailedType.LoadFail].Send(info, err);
		}
		
		static void OnFailToRecordClick(CBLocation loc, CBImpressionError error)
		{
			var info = new AdEventInfo(AdFormat.MoreApps, AdEvent.None, ChartBoost.ToLocation(loc));
			var err = new AdErrorInfo(AdFailedType.RecordFail, ChartBoost.ToError(error));
			
			AD.OnFailed(info, err);
			Event.AdFail[AdFailedType.RecordFail].Send(info, err);
		}
		
		/// <summary>
		/// Reports whether Chartboost already holds a more-apps impression for loc.
		/// </summary>
		public static bool IsCached(AdLocation loc)
		{
			return Chartboost.hasMoreApps(ChartBoost.ToCBLocation(loc));
		}
	}
}
