/*
 * Shows an interstitial once on Start and again on each click of the attached Button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvelor.Ad
{
	public class TestInterstitial : MonoBehaviour
	{
		public void Start()
		{
			var b = GetComponent<Button>();
			b.onClick.AddListener(Show);
			
			Show();
		}
		
		public void Show()
		{
			Interstitial.ShowAd(callback: null, colonyShowRate: 100);
		}
	}
}
