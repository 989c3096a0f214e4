using System;
using ChartboostSDK;
using Ixvelor.UI;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Ixvelor.Ad
{
// Easiest way to use Chartboost Ads.
// Use AD class for more settings.
	public static class ChartBoost
	{
		/// <summary>
		/// Entries are indexed by the integer value of AdLocation in ToCBLocation, so their order
		/// must match AdLocation's member order exactly; inserting or reordering one here shifts
		/// every later mapping.
		/// </summary>
		private static CBLocation[] standardLocation =
		{
			CBLocation.Default,

			CBLocation.Startup,

			//Location is currently at the game's home/main screen.
			CBLocation.HomeScreen,

			//Location is currently at the game's main menu.
			CBLocation.MainMenu,

			//Location is currently somewhere within the main mechanic of the game.
			CBLocation.GameScreen,

			//Location is currently showing game achievements.
			CBLocation.Achievements,

			//Location is currently showing game quests.
			CBLocation.Quests,

			//Location is currently paused. This is likely to be a screen too.
			CBLocation.Pause,

			//Location is currently at a point where a new level is about to start.
			//This is likely to just be a screen showing "Level 1" or some variant of that.
			CBLocation.LevelStart,

			//Location is currently at a point where a level is completed.
			//This is the logical place for an interstitial ad.
			CBLocation.LevelComplete,

			//Location is currently at a point where the end of a turn has occurred,
			//which perhaps shows a score or something like that. This is a good place
			//for an interstitial ad.
			CBLocation.TurnComplete,

			CBLocation.IAPStore,

			CBLocation.ItemStore,

			//Location is currently at the point where the game is about to resolve in
			//one direction or another. Maybe the score is calculated, or maybe there's some
			//exit animation. Either way, it's a good spot for an interstitial ad.
			CBLocation.GameOver,

			//Location is currently at the High Scores screen. If you have predetermined the
			//name of the player, this is a good spot to display a rewarded ad.
			//You can also call the Tracking API to register the score of the
			//player at this time. You probably want to load the interstitial right after
			//the user has seen his score, OR right when the user has seen all your game
			//assets
			CBLocation.LeaderBoard,

			CBLocation.Settings,

			CBLocation.Quit,

		};

		/// <summary>
		/// Maps a Chartboost location onto AdLocation by name: spaces are removed before parsing,
		/// so a location named "Home Screen" parses as HomeScreen.
		/// </summary>
		public static AdLocation ToLocation(this CBLocation location)
		{
			var n = location.ToString().Replace(" ", string.Empty);
			// Enum.Parse throws for a name AdLocation lacks, which includes custom locations; any
			// such name falls back to Default rather than failing.
			try
			{
				return (AdLocation) Enum.Parse(typeof(AdLocation), n);
			}
			catch (Exception)
			{
				return AdLocation.Default;
			}
		}

		/// <summary>
		/// A value outside the array's range throws IndexOutOfRangeException; it does not fall back
		/// to Default the way ToLocation does.
		/// </summary>
		public static CBLocation ToCBLocation(this AdLocation location)
		{
			return standardLocation[(int) location];
		}

		/// <summary>
		/// Plain numeric cast, so AdErrorType must keep the same underlying values as
		/// CBImpressionError for each error to keep its meaning.
		/// </summary>
		public static AdErrorType ToError(this CBImpressionError err)
		{
			return (AdErrorType) err;
		}

		/// <summary>
		/// Any other format is silently ignored and shows nothing.
		/// </summary>
		public static void showAd(AdFormat adType, CBLocation adLocation)
		{
			switch (adType)
			{
				case AdFormat.MoreApps:
					Chartboost.showMoreApps(adLocation);
					break;
				case AdFormat.Interstitial:
					Chartboost.showInterstitial(adLocation);
					break;
				case AdFormat.RewardedVideo:
					Chartboost.showRewardedVideo(adLocation);
					break;
			}
		}

		/// <summary>
		/// Event kinds other than the four handled here do nothing; failures go through
		/// registerFailed instead.
		/// </summary>
		public static void registerEvent(AdEvent eventType, AdFormat adType, Action<CBLocation> cb, bool regist)
		{
			if (eventType == AdEvent.Display)
				registerDisplay(adType, cb, regist);
			else if (eventType == AdEvent.Click)
				registerClick(adType, cb, regist);
			else if (eventType == AdEvent.Close)
				registerClose(adType, cb, regist);
			else if (eventType == AdEvent.Dismiss)
				registerDismiss(adType, cb, regist);
		}

		/// <summary>
		/// regist true adds the handler and false removes it; removal only takes effect with the
		/// same delegate instance, and removing one never added does nothing.
		/// </summary>
		public static void registerDisplay(AdFormat type, Action<CBLocation> cb, bool regist)
		{
			if (regist)
			{
				if (type == AdFormat.MoreApps)
				{
					Chartboost.didDisplayMoreApps += cb;
				}
				else if (type == AdFormat.Interstitial)
				{
					Chartboost.didDisplayInterstitial += cb;
				}
				else if (type == AdFormat.RewardedVideo)
				{
					Chartboost.didDisplayRewardedVideo += cb;
				}
			}
			else
			{
				if (type == AdFormat.MoreApps)
				{
					Chartboost.didDisplayMoreApps -= cb;
				}
				else if (type == AdFormat.Interstitial)
				{
					Chartboost.didDisplayInterstitial -= cb;
				}
				else if (type == AdFormat.RewardedVideo)
				{
					Chartboost.didDisplayRewardedVideo -= cb;
				}
			}
		}

		public static void registerClick(AdFormat type, Action<CBLocation> cb, bool regist)
		{
			if (regist)
			{
				if (type == AdFormat.MoreApps)
				{
					Chartboost.didClickMoreApps += cb;
				}
				else if (type == AdFormat.Interstitial)
				{
					Chartboost.didClickInterstitial += cb;
				}
				else if (type == AdFormat.RewardedVideo)
				{
					Chartboost.didClickRewardedVideo += cb;
				}
			}
			else
			{
				if (type == AdFormat.MoreApps)
				{
					Chartboost.didClickMoreApps -= cb;
				}
				else if (type == AdFormat.Interstitial)
				{
					Chartboost.didClickInterstitial -= cb;
				}
				else if (type == AdFormat.RewardedVideo)
				{
					Chartboost.didClickRewardedVideo -= cb;
				}
			}
		}

		public static void registerClose(AdFormat type, Action<CBLocation> cb, bool regist)
		{
			if (regist)
			{
				if (type == AdFormat.MoreApps)
				{
					Chartboost.didCloseMoreApps += cb;
				}
				else if (type == AdFormat.Interstitial)
				{
					Chartboost.didCloseInterstitial += cb;
				}
				else if (type == AdFormat.RewardedVideo)
				{
					Chartboost.didCloseRewardedVideo += cb;
				}
			}
			else
			{
				if (type == AdFormat.MoreApps)
				{
					Chartboost.didCloseMoreApps -= cb;
				}
				else if (type == AdFormat.Interstitial)
				{
					Chartboost.didCloseInterstitial -= cb;
				}
				else if (type == AdFormat.RewardedVideo)
				{
					Chartboost.didCloseRewardedVideo -= cb;
				}
			}
		}

		public static void registerDismiss(AdFormat type, Action<CBLocation> cb, bool regist)
		{
			if (regist)
			{
				if (type == AdFormat.MoreApps)
				{
					Chartboost.didDismissMoreApps += cb;
				}
				else if (type == AdFormat.Interstitial)
				{
					Chartboost.didDismissInterstitial += cb;
				}
				else if (type == AdFormat.RewardedVideo)
				{
					Chartboost.didDismissRewardedVideo += cb;
				}
			}
			else
			{
				if (type == AdFormat.MoreApps)
				{
					Chartboost.didDismissMoreApps -= cb;
				}
				else if (type == AdFormat.Interstitial)
				{
					Chartboost.didDismissInterstitial -= cb;
				}
				else if (type == AdFormat.RewardedVideo)
				{
					Chartboost.didDismissRewardedVideo -= cb;
				}
			}
		}

		/// <summary>
		/// Same add or remove rule as the other register methods, but for load failures, which also
		/// pass the impression error.
		/// </summary>
		public static void registerFailed(AdFormat type, Action<CBLocation, CBImpressionError> cb, bool regist)
		{
			if (regist)
			{
				if (type == AdFormat.MoreApps)
				{
					Chartboost.didFailToLoadMoreApps += cb;
				}
				else if (type == AdFormat.Interstitial)
				{
					Chartboost.didFailToLoadInterstitial += cb;
				}
				else if (type == AdFormat.RewardedVideo)
				{
					Chartboost.didFailToLoadRewardedVideo += cb;
				}
			}
			else
			{
				if (type == AdFormat.MoreApps)
				{
					Chartboost.didFailToLoadMoreApps -= cb;
				}
				else if (type == AdFormat.Interstitial)
				{
					Chartboost.didFailToLoadInterstitial -= cb;
				}
				else if (type == AdFormat.RewardedVideo)
				{
					Chartboost.didFailToLoadRewardedVideo -= cb;
				}
			}
		}
	}

	/// <summary>
	/// Button that shows a Chartboost ad of one format and location, and forwards that format's
	/// Chartboost events through its own events while enabled.
	/// </summary>
	[RequireComponent(typeof(Button))]
	public class ChartBoostButton : MonoBehaviour
	{
		public AdFormat adType;
		public CBLocation adLocation = CBLocation.Default;

		public event Action<CBLocation> onBeforeAd;
		public event Action<CBLocation> onDisplayAd;
		public event Action<CBLocation> onClickAd;
		public event Action<CBLocation> onCloseAd;
		public event Action<CBLocation> onDismissAd;
		public event Action<CBLocation, CBImpressionError> onFailedLoad;
		
		/// <summary>
		/// The click listener is added once in Start, while the SDK handlers follow OnEnable and
		/// OnDisable.
		/// </summary>
		protected virtual void Start()
		{
			var button = GetComponent<Button>();
			button.onClick.AddListener(ShowAd);
		}

		/// <summary>
		/// Subscribes to the global Chartboost events for adType, so every enabled button of that
		/// format receives every such event, whoever showed the ad.
		/// </summary>
		protected virtual void OnEnable()
		{
			ChartBoost.registerDisplay(adType, OnDisplayAd, true);
			ChartBoost.registerClick(adType, OnClickAd, true);
			ChartBoost.registerClose(adType, OnCloseAd, true);
			ChartBoost.registerDismiss(adType, OnDismissAd, true);
			ChartBoost.registerFailed(adType, OnFailedLoad, true);
		}

		/// <summary>
		/// Must unsubscribe with the same format used in OnEnable; changing adType while enabled
		/// leaves the old handlers attached.
		/// </summary>
		protected virtual void OnDisable()
		{
			ChartBoost.registerDisplay(adType, OnDisplayAd, false);
			ChartBoost.registerClick(adType, OnClickAd, false);
			ChartBoost.registerClose(adType, OnCloseAd, false);
			ChartBoost.registerDismiss(adType, OnDismissAd, false);
			ChartBoost.registerFailed(adType, OnFailedLoad, false);
		}
		
		/// <summary>
		/// onBeforeAd fires even when the SDK then shows nothing.
		/// </summary>
		virtual public void ShowAd()
		{
			OnBeforeAd();
			ChartBoost.showAd(adType, adLocation);
		}
		
		protected virtual void OnBeforeAd() { if (onBeforeAd != null) onBeforeAd(adLocation); }
		
		protected virtual void OnDisplayAd(CBLocation location) { if (onDisplayAd != null) onDisplayAd(location); }
		
		protected virtual void OnClickAd(CBLocation location) { if (onClickAd != null) onClickAd(location); }
		
		protected virtual void OnCloseAd(CBLocation location) { if (onCloseAd != null) onCloseAd(location); }
		
		protected virtual void OnDismissAd(CBLocation location) { if (onDismissAd != null) onDismissAd(location); }
		
		protected virtual void OnFailedLoad(CBLocation location, CBImpressionError error) { if (onFailedLoad != null) onFailedLoad(location, error); }
	}
}
