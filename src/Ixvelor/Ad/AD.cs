/*
 * Sets up the ad SDKs and coordinates full-screen Chartboost ads with the rest of the game. The
 * static constructor runs Init once, and the _init flag keeps later calls, such as the one from
 * AdButton.Awake, from repeating setup. OneTimeCallback and OnCloseAd work as a pair: the first
 * captures Escape and pauses background music, and the second, run from whichever one-shot handler
 * fires, undoes both. The structs and UnityEvent types carry ad event and error details to
 * listeners.
 */
using Ixvelor.UI;
using ChartboostSDK;
using System;
using UnityEngine.Advertisements;
using UnityEngine;
using UnityEngine.Advertisements.Optional;

namespace Ixvelor.Ad
{
	public static class AD
	{
		private static bool _init;
		private static bool _canMonetize;

		static AD()
		{
			AppEventTrigger.CheckInstance();
			Init();
		}

		public static bool canMonetize
		{
			get
			{
				// Only a true result is cached; while false, the plugin flags are checked again on
				// every read, so once true it stays true.
				if (!_canMonetize)
				{
					_canMonetize = Neneko.Plugin.isColonyInstalled || Neneko.Plugin.isMinimeInstalled;
				}

				return _canMonetize;
			}
		}

		public static void Init()
		{
			if (!_init)
			{
				_init = true;
				MoreApps.Init();
				Interstitial.Init();
				Chartboost.setCustomId(Globals.DEVICE_ID);
				// Unity Ads is set up only when it is not already initialized and the platform
				// supports it.
				if (!Advertisement.isInitialized && Advertisement.isSupported)
				{
					// debug
					var isTestMode = false;
					// Production builds turn Unity Ads logging off; every other ENV value logs at
					// DEBUG level.
					if (Globals.ENV == ENV_TYPE.PRODUCTION)
						Advertisement.debugLevel = Advertisement.DebugLevel.NONE;
					else
						Advertisement.debugLevel = Advertisement.DebugLevel.DEBUG;

					Advertisement.allowPrecache = true;
					Advertisement.Initialize(ProjectSettings.UNITY_AD_GAMEID, isTestMode);
				}
			}
		}

		private static bool OnBackKey()
		{
			// While a Chartboost impression is visible, Escape is consumed and this handler
			// removes itself; otherwise it returns false and stays registered.
			if (Chartboost.isImpressionVisible())
			{
				KeyHandler.UnRegister(KeyCode.Escape, OnBackKey);
				return true;
			}

			return false;
		}

		public static void OnCloseAd(AdFormat type)
		{
			// The type argument is unused; this only reverses the Escape registration and music
			// pause made in OneTimeCallback.
			KeyHandler.UnRegister(KeyCode.Escape, OnBackKey);
			SoundControl.ResumeBgm(true);
		}

		/// <summary>
		/// Each call registers one dismiss and one failure handler for type; whichever fires
		/// removes both.
		/// </summary>
		public static void OneTimeCallback(AdFormat type, Action<bool> onClosed = null)
		{
			KeyHandler.Register(KeyCode.Escape, OnBackKey, 1);
			SoundControl.PauseBgm(true);
			Action<CBLocation> success = null;
			Action<CBLocation, CBImpressionError> failed = null;
			// The handlers are declared first and assigned afterwards so each lambda can refer to
			// both to unregister.
			success = (CBLocation loc) =>
			{
				// onClosed receives true after a dismiss and false after a load failure.
				if (onClosed != null)
					onClosed(true);

				ChartBoost.registerDismiss(type, success, false);
				ChartBoost.registerFailed(type, failed, false);
				OnCloseAd(type);
			};

			ChartBoost.registerDismiss(type, success, true);

			failed = (CBLocation ev, CBImpressionError err) =>
			{
				if (onClosed != null)
					onClosed(false);

				ChartBoost.registerDismiss(type, success, false);
				ChartBoost.registerFailed(type, failed, false);
				OnCloseAd(type);
			};

			ChartBoost.registerFailed(type, failed, true);
		}

		public static void OnFailed(AdEventInfo info, AdErrorInfo err)
		{
			// Logs both structs as JSON on one line.
			UnityEngine.Debug.Log(String.Format("AD.OnFailed.{0}.{1}", info.ToJson(false), err.ToJson(false)));
		}
	}

	[Serializable]
	public struct AdEventInfo
	{
		public AdFormat adType;
		public AdEvent adEventType;
		public AdLocation adLocation;

		public AdEventInfo(AdFormat type, AdEvent ev, AdLocation loc)
		{
			adType = type;
			adEventType = ev;
			adLocation = loc;
		}
	}

	[Serializable]
	public struct AdErrorInfo
	{
		public AdFailedType failType;
		public AdErrorType errType;

		public AdErrorInfo(AdFailedType f, AdErrorType err)
		{
			failType = f;
			errType = err;
		}
	}

	[Serializable]
	public class AdInfoEvent : UnityEngine.Events.UnityEvent<AdEventInfo>
	{
	}

	public class AdErrorEvent : UnityEngine.Events.UnityEvent<AdEventInfo, AdErrorInfo>
	{
	}
}
