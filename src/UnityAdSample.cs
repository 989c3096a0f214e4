/*
 * Sample that starts Unity Ads in test mode and, only where Advertisement.isSupported is true,
 * wires the required Button to show the default ad with pausing on and results ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

[RequireComponent (typeof (Button))]
public class UnityAdSample : MonoBehaviour {
    static System.Action<ShowResult> gg;
    
    void Start () {
        if (Advertisement.isSupported)
        {
            bool testMode = true;
            
            Advertisement.allowPrecache = true;
            Advertisement.Initialize(ProjectSettings.UNITY_AD_GAMEID, testMode);
            
            Advertisement.debugLevel = Advertisement.DebugLevel.NONE;
            
            var btn = GetComponent<Button> ();
            btn.onClick.AddListener (ShowAd);
        }
    }

    void ShowAd () {
        ShowOptions options = new ShowOptions {
            pause = true,
            resultCallback = result =>
            {
            }
        };
        
        // Passes null as the zone, the same call that Interstitial.ShowAd makes through
        // showUnityAd.
        Advertisement.Show(null, options);
    }
}
