/*
 * A Button that triggers an ad when clicked. On Awake it makes sure AD.Init has run. Any format
 * other than MoreApps goes to Unity Ads when either plugin is installed; otherwise it uses the
 * Chartboost path.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Advertisements.Optional;
using UnityEngine.UI;

namespace Ixvelor.Ad
{
	[RequireComponent(typeof(Button))]
	public class AdButton : ChartBoostButton
	{
		static Action<ShowResult> gd;

		protected virtual void Awake()
		{
			AD.Init();
		}

		protected override void Start()
		{
			base.Start();
		}

		public override void ShowAd()
		{
			OnBeforeAd();
			// This repeats the check behind AD.canMonetize instead of reading the cached property.
			if (adType != AdFormat.MoreApps && (Neneko.Plugin.isColonyInstalled || Neneko.Plugin.isMinimeInstalled))
			{
				var options = new ShowOptionsExtended()
				{
					gamerSid = SystemInfo.deviceUniqueIdentifier,
					pause = true,
					resultCallback = result =>
					{
					}
				};

				Advertisement.Show(null, options);
			}
			else
			{
				ChartBoost.showAd(adType, adLocation);
			}
		}
	}
}
