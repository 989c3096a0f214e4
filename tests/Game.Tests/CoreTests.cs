/*
 * Tests small game components against the engine's frame loop. Each test builds objects with Make
 * or AddComponent, runs Frames with a chosen frame time, and checks what the component wrote into
 * a Text, Image or Camera. Other tests check what static helpers return: RichText, the Sec values,
 * ScoreManager, ScoreData and KeyHandler. The cover test sets the resolution back, because Screen
 * is static and shared by later tests.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Ixvelor.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CoreTests : EngineTest
{
	[Fact]
	public void CoverPillarboxesEveryCameraButTheCoverOne()
	{
		// 1440x1920 is 3:4, so a 9:16 view fills 0.75 of the width ((9/16)/(3/4)) and leaves 0.125
		// on each side, while the camera tagged cover keeps the full width.
		Screen.SetResolution(1440, 1920, false);
		var main = Make<Camera>("Main Camera");
		var cover = new GameObject("Cover");
		var coverCam = new GameObject("Cover Camera");
		coverCam.tag = "cover";
		coverCam.AddComponent<Camera>();
		coverCam.transform.SetParent(cover.transform);
		cover.AddComponent<Cover>();
		Frames(1);

		Assert.Equal(9f / 16f, main.aspect);
		Assert.Equal(0.125f, main.rect.x, 4);
		Assert.Equal(0.75f, main.rect.width, 4);
		Assert.Equal(1f, coverCam.GetComponent<Camera>().rect.width);
		Screen.SetResolution(1080, 1920, false);
	}

	[Fact]
	public void ColorAnimationStepsThroughItsColoursAtFrameRate()
	{
		var anim = Make<ColorAnimation>("Anim");
		var image = anim.gameObject.AddComponent<Image>();
		Color red = new Color(1, 0, 0), green = new Color(0, 1, 0);
		anim.colors.AddRange(new[] { red, green });
		var seen = new List<Color>();
		for (int i = 0; i < 6; i++)
		{
			Frames(1, 0.1f);
			seen.Add(image.color);
		}

		// With 0.1 s frames the first read is still white; after that each colour holds for two
		// frames, and the list wraps from green back to red.
		Assert.Equal(new[] { Color.white, red, red, green, green, red }, seen);
	}

	[Fact]
	public void FpsShowsTheFramesOfEachSecond()
	{
		var fps = Make<Text>("FPS");
		fps.gameObject.AddComponent<FPS>();
		// Three 0.25 s frames add up to less than a second, so nothing shows yet; the fourth
		// completes the second with 4 frames counted.
		Frames(3, 0.25f);
		Assert.Equal("", fps.text);
		Frames(1, 0.25f);
		Assert.Equal("4", fps.text);
	}

	[Fact]
	public void ScoreUpdateShowsScoreGroupedOrLevel()
	{
		var record = Make<Record>("Record");
		record.score = 12345;
		record.level = 3;
		var score = Make<Text>("Score");
		score.gameObject.AddComponent<ScoreUpdate>().record = record;
		var level = Make<Text>("Level");
		var update = level.gameObject.AddComponent<ScoreUpdate>();
		update.record = record;
		update.type = RecordType.LEVEL;
		Frames(1);

		// The default type groups thousands with a comma, while LEVEL shows the level as is.
		Assert.Equal("12,345", score.text);
		Assert.Equal("3", level.text);
	}

	[Fact]
	public void UniqueDeviceIdTestShowsIdAndLanguage()
	{
		var text = Make<Text>("Id");
		text.gameObject.AddComponent<UniqueDeviceIdTest>();
		Frames(1);

		Assert.Contains(SystemInfo.deviceUniqueIdentifier, text.text);
		Assert.EndsWith(Application.systemLanguage.ToString(), text.text);
	}

	[Fact]
	public void RichTextTags()
	{
		Assert.Equal("<b>x</b>", RichText.bold("x"));
		Assert.Equal("<size=12>x</size>", RichText.size("x", 12));
		Assert.Equal("<color=red>x</color>", RichText.red("x"));
		// Green 0.5 becomes 0x80 (127.5 rounds to 128) and alpha 0.2 becomes 0x33 (51 of 255).
		Assert.Equal("<color=#ff800033>x</color>", RichText.color("x", new Color(1f, 0.5f, 0f, 0.2f)));
	}

	[Fact]
	public void SecValuesReadBackWhatWasStored()
	{
		SecInt i = -42;
		SecFloat f = 2.5f;
		SecLong l = 1L << 40;

		Assert.Equal(-42, (int)i);
		Assert.Equal(2.5f, (float)f);
		Assert.Equal(1L << 40, (long)l);
		// Casting the SecFloat to int gives 2 for 2.5, and default values read as zero.
		Assert.Equal(2, (int)f);
		Assert.Equal(0f, (float)default(SecFloat));
		Assert.Equal(0L, (long)default(SecLong));
	}

	[Fact]
	public void ScoreManagerKeepsTheBestAcrossInstances()
	{
		Assert.Equal(1, ScoreManager.Instance.GetBestLevel());
		Assert.Equal(0, ScoreManager.Instance.GetBestScore());
		ScoreManager.Instance.UpdateBest(4, 900);
		// Destroying the singleton's object and reading Instance again must still give the stored
		// best.
		Object.Destroy(ScoreManager.Instance.gameObject);

		Assert.Equal(4, ScoreManager.Instance.GetBestLevel());
		Assert.Equal(900, ScoreManager.Instance.GetBestScore());
		// Equalling the best score is not a new best, but a higher level is.
		Assert.False(ScoreManager.Instance.IsBestScore(900));
		Assert.True(ScoreManager.Instance.IsBestLevel(5));
	}

	[Fact]
	public void ScoreDataReadsABareScoreAsLevelOne()
	{
		var data = new ScoreData("250");
		Assert.Equal(1, data.level);
		Assert.Equal("1|250", data.ToString());
		Assert.Equal(7, new ScoreData("7|10").level);
	}

	[Fact]
	public void KeyHandlerRunsInOrderUntilOneTakesTheKey()
	{
		var calls = new List<string>();
		System.Func<bool> late = () => { calls.Add("late"); return false; };
		System.Func<bool> first = () => { calls.Add("first"); return false; };
		System.Func<bool> taker = () => { calls.Add("taker"); return true; };
		KeyHandler.Register(KeyCode.Escape, late, 10);
		KeyHandler.Register(KeyCode.Escape, first, 5);
		// Lower order runs first and equal orders run in registration order; the first handler
		// that returns true stops the rest.
		KeyHandler.Register(KeyCode.Escape, taker, 5);
		Input.PressKey(KeyCode.Escape);
		Frames(1);
		Assert.Equal(new[] { "first", "taker" }, calls);

		calls.Clear();
		KeyHandler.UnRegister(KeyCode.Escape, taker);
		Frames(1);
		Assert.Empty(calls);
		Input.PressKey(KeyCode.Escape);
		Frames(1);
		Assert.Equal(new[] { "first", "late" }, calls);

		// Registering the same handler twice on another thread must finish within 5 s, so a hang
		// fails the assert instead of blocking the test run.
		var twice = Task.Run(() => {
			KeyHandler.Register(KeyCode.Escape, late, 40000);
			KeyHandler.Register(KeyCode.Escape, late, 40000);
		});
		Assert.True(SpinWait.SpinUntil(() => twice.IsCompleted, 5000), "a second handler at a high order never registers");
	}
}
