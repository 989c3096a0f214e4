// Stand-in for the Chartboost ad SDK (ChartboostSDK): caches and shows ads by location; the host acts as the viewer with CloseImpression and ClickImpression.
using System;
using System.Collections.Generic;

namespace ChartboostSDK
{
	public sealed class CBLocation
	{
		readonly string name;

		CBLocation(string name)
		{
			this.name = name;
		}

		public override string ToString() => name;

		public static CBLocation locationFromName(string name) => new CBLocation(name);

		public static readonly CBLocation Default = new CBLocation("Default");
		public static readonly CBLocation Startup = new CBLocation("Startup");
		public static readonly CBLocation HomeScreen = new CBLocation("Home Screen");
		public static readonly CBLocation MainMenu = new CBLocation("Main Menu");
		public static readonly CBLocation GameScreen = new CBLocation("Game Screen");
		public static readonly CBLocation Achievements = new CBLocation("Achievements");
		public static readonly CBLocation Quests = new CBLocation("Quests");
		public static readonly CBLocation Pause = new CBLocation("Pause");
		public static readonly CBLocation LevelStart = new CBLocation("Level Start");
		public static readonly CBLocation LevelComplete = new CBLocation("Level Complete");
		public static readonly CBLocation TurnComplete = new CBLocation("Turn Complete");
		public static readonly CBLocation IAPStore = new CBLocation("IAP Store");
		public static readonly CBLocation ItemStore = new CBLocation("Item Store");
		public static readonly CBLocation GameOver = new CBLocation("Game Over");
		public static readonly CBLocation LeaderBoard = new CBLocation("Leader Board");
		public static readonly CBLocation Settings = new CBLocation("Settings");
		public static readonly CBLocation Quit = new CBLocation("Quit");
	}

	public enum CBImpressionError
	{
		NoAdFound
	}

	public static class Chartboost
	{
		enum Format { Interstitial, MoreApps, RewardedVideo }

		static readonly HashSet<string> cached = new HashSet<string>();
		static Format? shownFormat;
		static CBLocation shownLocation;
		static string customId;

		public static event Action<CBLocation> didDisplayInterstitial, didClickInterstitial, didCloseInterstitial, didDismissInterstitial, didCacheInterstitial;
		public static event Action<CBLocation> didDisplayMoreApps, didClickMoreApps, didCloseMoreApps, didDismissMoreApps, didCacheMoreApps;
		public static event Action<CBLocation> didDisplayRewardedVideo, didClickRewardedVideo, didCloseRewardedVideo, didDismissRewardedVideo;
		public static event Func<CBLocation, bool> shouldDisplayInterstitial, shouldDisplayMoreApps;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial, didFailToLoadMoreApps, didFailToLoadRewardedVideo, didFailToRecordClick;

		public static void setCustomId(string id) => customId = id;
		public static bool isImpressionVisible() => shownFormat != null;

		public static void cacheInterstitial(CBLocation location) => Cache(Format.Interstitial, location, didCacheInterstitial);
		public static bool hasInterstitial(CBLocation location) => cached.Contains(Format.Interstitial + "/" + location);
		public static void showInterstitial(CBLocation location) => Show(Format.Interstitial, location, shouldDisplayInterstitial);
		public static void cacheMoreApps(CBLocation location) => Cache(Format.MoreApps, location, didCacheMoreApps);
		public static bool hasMoreApps(CBLocation location) => cached.Contains(Format.MoreApps + "/" + location);
		public static void showMoreApps(CBLocation location) => Show(Format.MoreApps, location, shouldDisplayMoreApps);
		public static void showRewardedVideo(CBLocation location) => Show(Format.RewardedVideo, location, null);

		static void Cache(Format format, CBLocation location, Action<CBLocation> didCache)
		{
			cached.Add(format + "/" + location);
			didCache?.Invoke(location);
		}

		/// <summary>
		/// Here an uncached location fails with NoAdFound and shows nothing, unlike the Chartboost
		/// SDK, which fetches an ad when a show call finds none cached.
		/// </summary>
		static void Show(Format format, CBLocation location, Func<CBLocation, bool> shouldDisplay)
		{
			if (!cached.Contains(format + "/" + location))
			{
				Pick(format, didFailToLoadInterstitial, didFailToLoadMoreApps, didFailToLoadRewardedVideo)?.Invoke(location, CBImpressionError.NoAdFound);
				return;
			}
			if (shouldDisplay != null && !shouldDisplay(location))
				return;
			shownFormat = format;
			shownLocation = location;
			Console.WriteLine("[chartboost] showing " + format + " at " + location);
			Pick(format, didDisplayInterstitial, didDisplayMoreApps, didDisplayRewardedVideo)?.Invoke(location);
		}

		/// <summary>
		/// The viewer closes the visible ad: didClose, then didDismiss.
		/// </summary>
		public static void CloseImpression()
		{
			if (shownFormat == null)
				return;
			var format = shownFormat.Value;
			var location = shownLocation;
			shownFormat = null;
			Pick(format, didCloseInterstitial, didCloseMoreApps, didCloseRewardedVideo)?.Invoke(location);
			Pick(format, didDismissInterstitial, didDismissMoreApps, didDismissRewardedVideo)?.Invoke(location);
		}

		/// <summary>
		/// The viewer clicks the visible ad: didClick, then it closes.
		/// </summary>
		public static void ClickImpression()
		{
			if (shownFormat == null)
				return;
			Pick(shownFormat.Value, didClickInterstitial, didClickMoreApps, didClickRewardedVideo)?.Invoke(shownLocation);
			CloseImpression();
		}

		/// <summary>
		/// What the viewer sees, or null.
		/// </summary>
		public static string VisibleImpression() => shownFormat == null ? null : shownFormat + " at " + shownLocation;

		static T Pick<T>(Format format, T interstitial, T moreApps, T rewardedVideo)
		{
			return format == Format.Interstitial ? interstitial : format == Format.MoreApps ? moreApps : rewardedVideo;
		}
	}
}
