/*
 * A scene component that opens the Chartboost more-apps wall from a UI Button and keeps an
 * optional full-screen touchWall image up while the wall shows. It subscribes to Chartboost and
 * the Escape key in OnEnable and removes each of those subscriptions in OnDisable, so only enabled
 * instances react. Provider events are filtered to this component's adLocation and passed to
 * onAdEvent. Dismissals and failures raise onAdClosed, and the listener added in Start hides the
 * wall.
 */
using ChartboostSDK;
using Ixvelor.UI;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvelor.Ad
{
	/// <summary>
	/// Serializable so Unity can show and store this event in the inspector. The bool is true on
	/// dismiss and false on failure.
	/// </summary>
	[Serializable] public class AdCloseEvent : UnityEvent<bool> {}
	
	public class MoreAppsButton : MonoBehaviour
	{
		public AdLocation adLocation;
		
		protected AdInfoEvent onAdEvent;
		protected AdErrorEvent onAdFailed;
		
		[SerializeField] public Image touchWall;
		
		[SerializeField] public UnityEvent onAdShow;
		[SerializeField] public AdCloseEvent onAdClosed;
		
		void Awake()
		{
			AD.Init();
			
			//	Cache the impression if not already.
			if (!Chartboost.hasMoreApps(ChartBoost.ToCBLocation(adLocation)))
			{
				Chartboost.cacheMoreApps(ChartBoost.ToCBLocation(adLocation));
			}
		}
		
		void Start()
		{
			var btn = GetComponent<Button>();
			if (btn != null)
			{
				btn.onClick.AddListener(ShowAd);
			}
			
			HideWall();
			// Closing always hides the wall, whether the close came from a dismiss (true) or a
			// failure (false).
			onAdClosed.AddListener(x =>
			{
				HideWall();
			});
		}
		
		public void ShowWall()
		{
			if (touchWall != null)
			{
				touchWall.gameObject.SetActive(true);
			}
		}
		
		public void HideWall()
		{
			if (touchWall != null)
			{
				touchWall.gameObject.SetActive(false);
			}
		}
		
		/// <summary>
		/// Returns true after hiding the wall when the wall is active or a Chartboost impression is
		/// visible. With no touchWall assigned it returns false, even while an ad shows.
		/// </summary>
		protected bool OnBackKey()
		{
			if (touchWall == null)
			{
				return false;
			}
			
			if (touchWall.gameObject.activeSelf || Chartboost.isImpressionVisible())
			{
				HideWall();
				return true;
			}
			
			return false;
		}
		
		public void ShowAd()
		{
			// Registers with no callback of its own. Results reach listeners through onAdClosed
			// and onAdEvent.
			AD.OneTimeCallback(AdFormat.MoreApps);
			
			ShowWall();
			onAdShow.Invoke();
			
			// chartboost's interaction stuff
			var cbLoc = ChartBoost.ToCBLocation(adLocation);
			OnBeforeAd(cbLoc);
			
			Chartboost.showMoreApps(cbLoc);
		}
		
		void OnAdEvent(AdEvent type, CBLocation loc)
		{
			AdLocation adLoc = ChartBoost.ToLocation(loc);
			if (adLoc != adLocation)
			{
				return;
			}
			
			if (onAdEvent != null)
			{
				onAdEvent.Invoke(new AdEventInfo(AdFormat.MoreApps, type, adLoc));
			}
		}
		
		void OnBeforeAd(CBLocation loc) { OnAdEvent(AdEvent.Before, loc); }
		void OnDisplayAd(CBLocation loc) { OnAdEvent(AdEvent.Display, loc); }
		void OnClickAd(CBLocation loc) { OnAdEvent(AdEvent.Click, loc); }
		void OnCloseAd(CBLocation loc) { OnAdEvent(AdEvent.Close, loc); }
		
		void OnDismissAd(CBLocation loc)
		{
			// onAdClosed fires for every dismiss, before OnAdEvent's location filter runs.
			onAdClosed.Invoke(true);
			OnAdEvent(AdEvent.Dismiss, loc);
		}
		
		void OnCachedAd(CBLocation loc) { OnAdEvent(AdEvent.Cached, loc); }
		
		void OnAdFailed(AdEventInfo info, AdErrorInfo err)
		{
			AD.OnFailed(info, err);
			if (onAdClosed != null)
			{
				onAdClosed.Invoke(false);
			}
			if (onAdFailed != null)
			{
				onAdFailed.Invoke(info, err);
			}
		}
		
		void OnFailedLoad(CBLocation loc, CBImpressionError error)
		{
			var info = new AdEventInfo(AdFormat.MoreApps, AdEvent.None, ChartBoost.ToLocation(loc));
			var err = new AdErrorInfo(AdFailedType.LoadFail, ChartBoost.ToError(error));
			
			OnAdFailed(info, err);
			Event.AdFail[AdFailedType.LoadFail].Send(info, err);
		}
		
		void OnFailToRecordClick(CBLocation loc, CBImpressionError error)
		{
			var info = new AdEventInfo(AdFormat.MoreApps, AdEvent.None, ChartBoost.ToLocation(loc));
			var err = new AdErrorInfo(AdFailedType.RecordFail, ChartBoost.ToError(error));
			
			OnAdFailed(info, err);
			Event.AdFail[AdFailedType.RecordFail].Send(info, err);
		}
		
		/// <summary>
		/// Virtual so subclasses can refuse a more-apps display; the base allows every one.
		/// </summary>
		protected virtual bool shouldDisplay(CBLocation loc)
		{
			return true;
		}
		
		public static bool IsCached(AdLocation loc)
		{
			return Chartboost.hasMoreApps(ChartBoost.ToCBLocation(loc));
		}
		
		void OnEnable()
		{
			// Handlers are added here and removed in OnDisable with the same delegates, so
			// toggling the component does not stack duplicate subscriptions.
			KeyHandler.Register(KeyCode.Escape, OnBackKey);
			
			/* More App Delegate */
			Chartboost.didDismissMoreApps += OnDismissAd;
			Chartboost.didCloseMoreApps += OnCloseAd;
			Chartboost.didClickMoreApps += OnClickAd;
			Chartboost.didCacheMoreApps += OnCachedAd;
			Chartboost.shouldDisplayMoreApps += shouldDisplay;
			Chartboost.didDisplayMoreApps += OnDisplayAd;
			Chartboost.didFailToLoadMoreApps += OnFailedLoad;
			Chartboost.didFailToRecordClick += OnFailToRecordClick;
		}
		
		void OnDisable()
		{
			KeyHandler.UnRegister(KeyCode.Escape, OnBackKey);
			
			/* More App Delegate */
			Chartboost.didDismissMoreApps -= OnDismissAd;
			Chartboost.didCloseMoreApps -= OnCloseAd;
			Chartboost.didClickMoreApps -= OnClickAd;
			Chartboost.didCacheMoreApps -= OnCachedAd;
			Chartboost.shouldDisplayMoreApps -= shouldDisplay;
			Chartboost.didDisplayMoreApps -= OnDisplayAd;
			Chartboost.didFailToLoadMoreApps -= OnFailedLoad;
			Chartboost.didFailToRecordClick -= OnFailToRecordClick;
		}
	}
}
