/*
 * Ad events travel through fixed channels. Event builds one AdChannel per AdEvent and one
 * AdFailChannel per AdFailedType the first time it is used, and senders call Send on the channel
 * for whatever happened. An AdChannel stamps its own event into the AdEventInfo it invokes
 * listeners with, so a sender passes only the format and the location. AppEventTrigger, when
 * constructed, listens on the Display and Click channels and passes each format and location on to
 * BI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ChartboostSDK;
using Ixvelor.Bi;

namespace Ixvelor.Ad
{
	public enum AdFormat
	{
		MoreApps,
		Interstitial,
		RewardedVideo
	}

	/// <summary>
	/// In the order of ChartBoost.standardLocation, with the names of its locations.
	/// </summary>
	public enum AdLocation
	{
		Default,
		Startup,
		HomeScreen,
		MainMenu,
		GameScreen,
		Achievements,
		Quests,
		Pause,
		LevelStart,
		LevelComplete,
		TurnComplete,
		IAPStore,
		ItemStore,
		GameOver,
		LeaderBoard,
		Settings,
		Quit
	}

	public enum AdEvent
	{
		None,
		Before,
		Display,
		Click,
		Close,
		Dismiss,
		Cached
	}

	public enum AdFailedType
	{
		LoadFail,
		RecordFail
	}

	public enum AdErrorType
	{
		/// <summary>
		/// Takes the Chartboost error's numeric value, so the two enums convert by cast for this
		/// member; UnityAdsError, left unassigned, is that value plus one.
		/// </summary>
		NoAdFound = CBImpressionError.NoAdFound,
		UnityAdsError
	}

	/// <summary>
	/// One channel per ad event and per failure kind.
	/// </summary>
	public static class Event
	{
		public static readonly Dictionary<AdEvent, AdChannel> Ad =
			Enum.GetValues(typeof(AdEvent)).Cast<AdEvent>().ToDictionary(e => e, e => new AdChannel(e));

		public static readonly Dictionary<AdFailedType, AdFailChannel> AdFail =
			Enum.GetValues(typeof(AdFailedType)).Cast<AdFailedType>().ToDictionary(f => f, f => new AdFailChannel());
	}

	public class AdChannel : AdInfoEvent
	{
		private readonly AdEvent adEvent;

		public AdChannel(AdEvent adEvent)
		{
			this.adEvent = adEvent;
		}

		public void Send(AdFormat format, AdLocation location)
		{
			Invoke(new AdEventInfo(format, adEvent, location));
		}
	}

	public class AdFailChannel : AdErrorEvent
	{
		public void Send(AdEventInfo info, AdErrorInfo err)
		{
			Invoke(info, err);
		}
	}

	/// <summary>
	/// Reports ad displays and clicks to BI.
	/// </summary>
	public class AppEventTrigger : SingletonClass<AppEventTrigger>
	{
		public AppEventTrigger()
		{
			Event.Ad[AdEvent.Display].AddListener(info => BI.reportAdImpression(info.adType, info.adLocation));
			Event.Ad[AdEvent.Click].AddListener(info => BI.reportAdClick(info.adType, info.adLocation));
		}

		public static void CheckInstance()
		{
			var instance = Instance;
		}
	}
}
