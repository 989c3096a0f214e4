using System.Collections;
using System.IO;
using Ixvelor;
using Ixvelor.Bi;
using UnityEngine;
using Xunit;

public class BiTests : ServerTest
{
	[Fact]
	public void ReportReachesTheEndpointAsOneLine()
	{
		BI.reportEvent("level_up", new Hashtable { { "level", 2 } });
		FramesUntil(() => server.BiEvents().Length == 1);

		var e = server.BiEvents()[0].ToObj<BiEvent>();
		Assert.Equal("level_up", e.eventId);
		Assert.Equal(2L, e.eventValue["level"]);
		Assert.InRange(e.eventTime, Util.unixTime - 5000, Util.unixTime);
	}

	[Fact]
	public void ForcedAndFailedLinesAreWrittenLocallyBeforeQuit()
	{
		// Nothing listens on this port, so the device line fails to send.
		ProjectSettings.BI_URL = "http://127.0.0.1:" + FreePort() + "/bi";
		BI.reportDevice();
		FramesUntil(() => File.Exists(BiLogger.localLogPath));
		BI.ForceToLocal(true);
		for (int i = 0; i < 20; i++)
			BI.reportInstall();
		BI.WaitAndQuit();
		FramesUntil(() => Application.hasQuit);

		var lines = File.ReadAllLines(BiLogger.localLogPath);
		// One failed device_info line plus 20 forced install lines.
		Assert.Equal(21, lines.Length);
		Assert.Equal("device_info", lines[0].ToObj<BiEvent>().eventId);
		Assert.Equal("install", lines[20].ToObj<BiEvent>().eventId);
		Assert.Empty(server.BiEvents());
	}

	[Fact]
	public void BiButtonClickReportsSceneAndId()
	{
		Application.LoadLevel("Puzzle");
		var button = Make<BIButton>("PlayButton");
		button.id = "play";
		Player.Click(button.gameObject);
		FramesUntil(() => server.BiEvents().Length == 1);

		Assert.Equal("Puzzle.play", server.BiEvents()[0].ToObj<BiEvent>().eventId);
	}
}
