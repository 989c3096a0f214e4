using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on an empty scene, a fresh data folder and new Sec keys.
/// </summary>
public abstract class EngineTest : IDisposable
{
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected EngineTest()
	{
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Player.Reset();
		Application.persistentDataPath = dataPath;
		Security.Initialize();
	}

	public virtual void Dispose()
	{
		Player.Reset();
		if (Directory.Exists(dataPath))
			Directory.Delete(dataPath, true);
	}

	protected static void Frames(int count, float dt = 1f / 30f)
	{
		for (int i = 0; i < count; i++)
			Player.Frame(dt);
	}

	/// <summary>
	/// Runs frames until the condition holds, for at most ten seconds of real time.
	/// </summary>
	protected static void FramesUntil(Func<bool> done)
	{
		var clock = Stopwatch.StartNew();
		while (!done())
		{
			Assert.True(clock.Elapsed.TotalSeconds < 10, "timed out");
			Player.Frame(1f / 30f);
			Thread.Sleep(2);
		}
	}

	protected static T Make<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}

	protected static int FreePort()
	{
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}
}

/// <summary>
/// Runs the stand-in game server on a free port, with BI pointed at it.
/// </summary>
public abstract class ServerTest : EngineTest
{
	protected readonly GameServer.Server server = new GameServer.Server(FreePort());
	protected readonly string http;

	protected ServerTest()
	{
		server.Start();
		http = "http://127.0.0.1:" + server.Port;
		ProjectSettings.BI_URL = http + "/bi";
		Ixvelor.Bi.BI.ForceToLocal(false);
	}

	public override void Dispose()
	{
		server.Stop();
		base.Dispose();
	}
}
