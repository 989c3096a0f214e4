/*
 * Tests drive the ad layer through the Chartboost plugin by hand. Each test shows an interstitial,
 * a rewarded video or a more-apps wall, then closes or clicks the visible impression. It then
 * checks the results the callbacks add, the background music, the back key, UI walls and the BI
 * events the server logs. Unity Ads calls are checked by the text they print, which the
 * constructor captures into screen. Because xUnit builds a new instance per test, AD is
 * initialised each time, and Dispose closes any open impression and puts back the console and the
 * colony flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ChartboostSDK;
using Ixvelor.Ad;
using Ixvelor.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AdTests : ServerTest
{
	readonly TextWriter console = Console.Out;
	readonly StringWriter screen = new StringWriter();
	readonly List<bool> results = new List<bool>();

	public AdTests()
	{
		Console.SetOut(screen);
		AD.Init();
	}

	public override void Dispose()
	{
		Chartboost.CloseImpression();
		Neneko.Plugin.isColonyInstalled = false;
		Console.SetOut(console);
		base.Dispose();
	}

	/// <summary>
	/// The object stays inactive while Button and T are added and set up, so T's Awake and OnEnable
	/// run only at SetActive(true), after setup has filled its fields; the one frame then runs
	/// Start.
	/// </summary>
	static T Button<T>(string name, Action<T> setup = null) where T : Component
	{
		var go = new GameObject(name);
		go.SetActive(false);
		go.AddComponent<Button>();
		var component = go.AddComponent<T>();
		setup?.Invoke(component);
		go.SetActive(true);
		Frames(1);
		return component;
	}

	[Fact]
	public void InterstitialShowsPausesMusicHoldsBackKeyAndIsReported()
	{
		var bgm = SoundControl.Instance.GetComponent<AudioSource>();
		int backKeys = 0;
		// This handler always takes the key, so the count of 0 below shows that Escape never
		// reached it while the ad was up.
		KeyHandler.Register(KeyCode.Escape, () => ++backKeys > 0, 1000);
		Interstitial.ShowAd(AdLocation.Default, true, results.Add);
		Assert.True(Chartboost.isImpressionVisible());
		Assert.False(bgm.isPlaying);
		Assert.False(Interstitial.CanShowAd());

		Input.PressKey(KeyCode.Escape);
		Frames(1);
		Assert.Equal(0, backKeys);
		FramesUntil(() => server.BiEvents().Any(l => l.Contains("\"ad_impression\"")));

		Chartboost.CloseImpression();
		Assert.Equal(new[] { true }, results);
		Assert.True(bgm.isPlaying);
		// Showing again right after a close fails at once with false.
		Interstitial.ShowAd(AdLocation.GameOver, true, results.Add);
		Assert.Equal(new[] { true, false }, results);

		// Moving the server time 601000 ms (ten minutes and one second) ahead is enough for
		// another show; the real clock is put back afterwards.
		Util.SetServerTime(Util.unixTime + 601000);
		Assert.True(Interstitial.CanShowAd());
		Util.SetServerTime(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
	}

	[Fact]
	public void InterstitialOnUncachedLocationFailsAndCacheCachesOnce()
	{
		Interstitial.ShowAd(AdLocation.GameOver, true, results.Add);
		Assert.Equal(new[] { false }, results);
		Assert.False(Chartboost.isImpressionVisible());

		int cached = 0;
		Action<CBLocation> count = l => cached++;
		Chartboost.didCacheInterstitial += count;
		// The second Cache for the same location caches nothing more, as the count of
		// didCacheInterstitial calls shows.
		Interstitial.Cache(AdLocation.Pause);
		Interstitial.Cache(AdLocation.Pause);
		Chartboost.didCacheInterstitial -= count;
		Assert.Equal(1, cached);
	}

	[Fact]
	public void RewardedAdPlaysAUnityAdsVideo()
	{
		Interstitial.ShowRewardedAd(true, results.Add);
		Assert.Equal(new[] { true }, results);
		Assert.Contains("[unity ads] showing video in zone rewardedVideoZone", screen.ToString());
	}

	[Fact]
	public void MoreAppsShowsTheCachedWall()
	{
		Assert.True(MoreApps.IsCached(AdLocation.Default));
		Assert.False(MoreApps.IsCached(AdLocation.Quit));
		MoreApps.ShowAd(AdLocation.Default, results.Add);
		Assert.Equal("MoreApps at Default", Chartboost.VisibleImpression());
		Chartboost.ClickImpression();
		Assert.Equal(new[] { true }, results);
		FramesUntil(() => server.BiEvents().Any(l => l.Contains("\"ad_click\"")));
	}

	[Fact]
	public void MoreAppsButtonRaisesItsWallUntilTheAdCloses()
	{
		var wall = Make<Image>("TouchWall");
		var button = Button<MoreAppsButton>("MoreApps", b => b.touchWall = wall);
		Assert.False(wall.gameObject.activeSelf);

		Player.Click(button.gameObject);
		Assert.True(wall.gameObject.activeSelf);
		Assert.True(Chartboost.isImpressionVisible());
		Chartboost.CloseImpression();
		Assert.False(wall.gameObject.activeSelf);

		// Pressing Escape while the wall is up closes the ad and drops the wall too.
		Player.Click(button.gameObject);
		Input.PressKey(KeyCode.Escape);
		Frames(1);
		Assert.False(wall.gameObject.activeSelf);
	}

	[Fact]
	public void ButtonsShowTheirAds()
	{
		var shown = new List<CBLocation>();
		var chartboost = Button<ChartBoostButton>("ChartBoost", b => b.adType = AdFormat.Interstitial);
		chartboost.onDisplayAd += shown.Add;
		Player.Click(chartboost.gameObject);
		Assert.Equal(new[] { CBLocation.Default }, shown);
		Chartboost.CloseImpression();

		var adButton = Button<AdButton>("Ad", b => b.adType = AdFormat.Interstitial);
		Player.Click(adButton.gameObject);
		Assert.Equal(2, shown.Count);
		Chartboost.CloseImpression();
		// TestInterstitial shows its ad with no click, during the frame that Button runs.
		Button<TestInterstitial>("TestInterstitial");
		Assert.Equal(3, shown.Count);
		Chartboost.CloseImpression();

		var sample = Button<UnityAdSample>("UnityAdSample");
		Player.Click(sample.gameObject);
		Assert.Contains("[unity ads] showing video", screen.ToString());
		screen.GetStringBuilder().Clear();
		// With the colony flag set, the same AdButton plays a Unity Ads video instead of a
		// Chartboost interstitial, so shown stays at 3.
		Neneko.Plugin.isColonyInstalled = true;
		Player.Click(adButton.gameObject);
		Assert.Equal(3, shown.Count);
		Assert.Contains("[unity ads] showing video", screen.ToString());
	}

	[Fact]
	public void LocationsMapBothWaysAndUnknownNamesFallBackToDefault()
	{
		foreach (AdLocation location in Enum.GetValues(typeof(AdLocation)))
			Assert.Equal(location, location.ToCBLocation().ToLocation());
		Assert.Equal("Home Screen", AdLocation.HomeScreen.ToCBLocation().ToString());
		// A name that matches no standard location maps back to Default.
		Assert.Equal(AdLocation.Default, CBLocation.locationFromName("Bonus Round").ToLocation());
	}
}
