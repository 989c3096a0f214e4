// Stands in for the Unity player: builds the "Puzzle" scene from the game's classes, then runs
// frames and input from commands read on stdin.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ChartboostSDK;
using Ixvelor;
using Ixvelor.Ad;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Builds every object inactive through Make, sets all cross-references, then activates them. After
/// that it reads commands from stdin. Input commands advance the game by whole frames of 1/30 s.
/// Network commands instead run frames at about real-time pace, through RunUntil, until an answer
/// arrives or a limit passes.
/// </summary>
public static class Program
{
	/// <summary>
	/// Each frame advances game time by 1/30 s. "wait 2" runs round(2 * 30) = 60 frames. RunUntil
	/// sleeps 1000 / 30 = 33 ms (integer division) between frames.
	/// </summary>
	const int FramesPerSecond = 30;

	static readonly CultureInfo invariant = CultureInfo.InvariantCulture;
	/// <summary>
	/// Holds every object Make created, in creation order, whether active or not. BuildPuzzleScene
	/// activates from this list, and Show finds Images here, so inactive ones are listed too.
	/// </summary>
	static readonly List<GameObject> scene = new List<GameObject>();

	public static void Main(string[] args)
	{
		string screen = "1080x1920", server = "http://127.0.0.1:8080";
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--screen")
				screen = args[i + 1];
			else if (args[i] == "--server")
				server = args[i + 1];
			else if (args[i] == "--bi")
				ProjectSettings.BI_URL = args[i + 1];
			else
				Console.Error.WriteLine("unknown option " + args[i]);
		}
		// "720x1280" gives width 720 and height 1280. A value without 'x' throws here, outside the
		// command loop's catch, so the program stops at startup.
		var size = screen.Split('x');
		Screen.SetResolution(int.Parse(size[0], invariant), int.Parse(size[1], invariant), false);
		Security.Initialize();
		Application.LoadLevel("Puzzle");
		BuildPuzzleScene(server);

		string line;
		// The loop ends at end of input (ReadLine gives null) or on "quit". Lines are trimmed
		// first, so blank lines and lines starting with # are skipped even when indented.
		while ((line = Console.ReadLine()?.Trim()) != null && line != "quit")
		{
			if (line.Length == 0 || line.StartsWith("#"))
				continue;
			Console.WriteLine("> " + line);
			try
			{
				// Only FormatException and IndexOutOfRangeException are caught. A missing argument
				// (such as "tap 10") or a non-number prints "bad command" and the loop goes on.
				// Any other exception ends the program.
				Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries), line);
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
			{
				Console.WriteLine("bad command: " + line);
			}
		}
		Console.WriteLine("> quit");
		Ixvelor.Bi.BI.WaitAndQuit();
		// Frames keep running for up to 10 s of real time, so work started by WaitAndQuit can
		// progress until the application reports it has quit.
		RunUntil(() => Application.hasQuit, 10);
	}

	static void BuildPuzzleScene(string server)
	{
		Make("Main Camera").AddComponent<Camera>();
		var cover = Make("Cover").AddComponent<Cover>();
		var coverCamera = Make("Cover Camera").AddComponent<Camera>();
		coverCamera.transform.SetParent(cover.transform);
		coverCamera.tag = "cover";
		Make("Rule").AddComponent<Rule>();

		// Centres the 7 columns of 90-px blocks, each block centred on its position.
		var board = Make("Board").AddComponent<Board>();
		// On a 1080-px screen, (1080 - 540) / 2 = 270, so column centres run from 270 to 810 and
		// block edges from 225 to 855, centred on 540. 6 * 90 is the span from the first centre to
		// the last. The offset is taken once here, so a later "screen" command does not re-centre
		// the board.
		board.transform.position = new Vector3((Screen.width - 6 * 90) / 2f, 300f, 0f);
		var puzzle = Make("PuzzleManager");
		var record = puzzle.AddComponent<Record>();
		var puzzleScene = puzzle.AddComponent<PuzzleScene>();
		var manager = puzzle.AddComponent<PuzzleManager>();
		// The puzzle states reach the record only through manager.board.record, so this link must
		// be set before the manager wakes.
		board.record = record;
		manager.scene = puzzleScene;
		manager.board = board;
		manager.ready = Label("Ready", "READY");
		manager.go = Label("Go", "GO!");
		manager.timeover = Label("TimeOver", "TIME OVER");
		manager.gameover = Label("GameOver", "GAME OVER");
		// TouchManager uses SendMessage on this object, so its touch messages reach the components
		// added to the PuzzleManager object.
		Make("TouchManager").AddComponent<TouchManager>().target = puzzle;

		var score = Make<Text>("Score").AddComponent<ScoreUpdate>();
		score.type = RecordType.SCORE;
		score.record = record;
		var level = Make<Text>("Level").AddComponent<ScoreUpdate>();
		level.type = RecordType.LEVEL;
		level.record = record;
		Make<Text>("FPS").AddComponent<FPS>();
		Make<Image>("ColorAnimation").AddComponent<ColorAnimation>().colors = new List<Color> { new Color(1f, 0f, 0f), new Color(0f, 1f, 0f), new Color(0f, 0f, 1f) };
		Make<Text>("DeviceId").AddComponent<UniqueDeviceIdTest>();
		Make("PlayButton").AddComponent<BIButton>().id = "play";

		var adButton = Make<Button>("AdButton").AddComponent<AdButton>();
		adButton.adType = AdFormat.Interstitial;
		adButton.adLocation = CBLocation.Default;
		var chartBoostButton = Make<Button>("ChartBoostButton").AddComponent<ChartBoostButton>();
		chartBoostButton.adType = AdFormat.MoreApps;
		chartBoostButton.adLocation = CBLocation.Default;
		var touchWall = Make("TouchWall").AddComponent<Image>();
		Make<Button>("MoreAppsButton").AddComponent<MoreAppsButton>().touchWall = touchWall;
		Make<Button>("TestInterstitial").AddComponent<TestInterstitial>();
		Make<Button>("UnityAdSample").AddComponent<UnityAdSample>();
		Make("RpcService").AddComponent<RpcService>().host = server;

		// As a scene load does, every object gets its fields before any wakes; the banners stay
		// hidden until PuzzleManager.Show.
		var banners = new[] { manager.ready, manager.go, manager.timeover, manager.gameover };
		// Objects are activated in creation order. The four banner objects are left out by
		// reference, which is why Label returns the GameObject.
		foreach (var go in scene.Except(banners))
			go.SetActive(true);
	}

	static GameObject Make(string name)
	{
		var go = new GameObject(name);
		// Starting inactive keeps each object from waking while BuildPuzzleScene is still setting
		// its fields.
		go.SetActive(false);
		scene.Add(go);
		return go;
	}

	static GameObject Label(string name, string text)
	{
		var label = Make(name).AddComponent<Text>();
		label.text = text;
		return label.gameObject;
	}

	/// <summary>
	/// Adds T (such as Text, Image or Button) and returns the object, so the caller can add its own
	/// script beside it.
	/// </summary>
	static GameObject Make<T>(string name) where T : Component => Make(name).AddComponent<T>().gameObject;

	static void Run(string[] w, string line)
	{
		// The RpcService is looked up on every command. If none is found, only the network
		// commands are refused; input and "show" still run.
		var rpc = Object.FindObjectOfType<RpcService>();
		if (rpc == null && new[] { "host", "auth", "request", "join", "publish", "leave" }.Contains(w[0]))
		{
			Console.WriteLine("no RpcService in scene " + Application.loadedLevelName);
			return;
		}
		switch (w[0])
		{
			case "wait":
				// "wait 0.5" runs round(0.5 * 30) = 15 frames. This is game time only; Frames
				// sleeps just 1 ms per frame.
				Frames((int)Math.Round(float.Parse(w[1], invariant) * FramesPerSecond));
				break;
			case "drag":
				// Press, move and release each get their own frame, so TouchManager sees a down
				// frame, a held frame and an up frame. "drag 270 300 360 300" gives a drag of (90,
				// 0) in the held frame.
				Input.PressMouse(Point(w, 1));
				Frames(1);
				Input.mousePosition = Point(w, 3);
				Frames(1);
				Input.ReleaseMouse(Point(w, 3));
				Frames(1);
				break;
			case "tap":
				Input.PressMouse(Point(w, 1));
				Frames(1);
				Input.ReleaseMouse(Point(w, 1));
				Frames(1);
				break;
			// Only "key escape" matches; any other key falls through to "unknown command". The
			// same fall-through applies to "ad" followed by a word other than close or click.
			case "key" when w[1] == "escape":
				Input.PressKey(KeyCode.Escape);
				Frames(1);
				break;
			case "click":
				// Takes the rest of the raw line, so names with spaces such as "Main Camera" work.
				var name = line.Substring(w[0].Length).Trim();
				var target = GameObject.Find(name);
				if (target == null)
					Console.WriteLine("no active object named " + name);
				else
				{
					Player.Click(target);
					Frames(1);
				}
				break;
			case "screen":
				Screen.SetResolution(int.Parse(w[1], invariant), int.Parse(w[2], invariant), false);
				Frames(1);
				break;
			case "ad" when w[1] == "close" || w[1] == "click":
				if (w[1] == "close")
					Chartboost.CloseImpression();
				else
					Chartboost.ClickImpression();
				Frames(1);
				break;
			case "host":
				rpc.host = w[1];
				break;
			case "auth":
				// The old token is kept so the wait ends only on a new token. If the new token
				// equals the old one, the wait lasts the full 5 s before it is printed.
				var old = RpcAuth.Instance.token;
				if (rpc.host.StartsWith("ws://") || rpc.host.StartsWith("wss://"))
					WebsockManager.Instance.Auth(w[1], rpc.host);
				else
					RpcAuth.Instance.getToken(w[1]);
				RunUntil(() => RpcAuth.Instance.token != null && RpcAuth.Instance.token != old, 5);
				Console.WriteLine("token: " + (RpcAuth.Instance.token ?? "none"));
				break;
			case "request":
				var cmd = new Hashtable();
				// Split('=', 2) keeps any further '=' in the value, and every value stays a
				// string: "request user/get id=7" sends {"id":"7"}. An argument without '=' throws
				// at pair[1] and is reported as a bad command.
				foreach (var pair in w.Skip(2).Select(p => p.Split('=', 2)))
					cmd[pair[0]] = pair[1];
				Print(w[1], Answer<object>(w[1], done => rpc.request<object>(w[1], cmd, done)), true);
				break;
			case "join":
				// Prints every message that arrives on the channel after joining, not just the
				// join reply.
				Action<Response<object>> listener = r => Console.WriteLine("message " + w[1] + ": " + r.data.ToJson());
				Print(w[1], Answer<string>(w[1], done => rpc.join(w[1], listener, done)));
				break;
			case "publish":
				// A null result means the host is not a websocket. Otherwise the condition never
				// becomes true, so frames always run for the full second to let the reply callback
				// print any failure.
				if (rpc.publish(w[1], string.Join(" ", w.Skip(2)), r => Print(w[1], r)) == null)
					Console.WriteLine(w[1] + ": channels need a ws:// or wss:// host");
				else
					RunUntil(() => false, 1);
				break;
			case "leave":
				Print(w[1], Answer<string>(w[1], done => rpc.leave(w[1], done)));
				break;
			case "show":
				Show();
				break;
			default:
				Console.WriteLine("unknown command: " + line);
				break;
		}
	}

	/// <summary>
	/// Reads two coordinates starting at index at, with z fixed at 0.
	/// </summary>
	static Vector3 Point(string[] w, int at) => new Vector3(float.Parse(w[at], invariant), float.Parse(w[at + 1], invariant), 0f);

	// Sends, then runs frames until the callback gives the response (at most 5 s); over
	// websocket the callback runs on the socket's thread.
	static Response<T> Answer<T>(string path, Func<Action<Response<T>>, Coroutine> send)
	{
		// The callback may run on another thread, so the reply goes through a
		// TaskCompletionSource. TrySetResult ignores any second reply.
		var answer = new TaskCompletionSource<Response<T>>();
		if (send(r => answer.TrySetResult(r)) == null)
			Console.WriteLine(path + ": channels need a ws:// or wss:// host");
		else if (!RunUntil(() => answer.Task.IsCompleted, 5))
			Console.WriteLine(path + ": no answer within 5 s");
		// Gives null both on timeout and when sending was refused, and Print then prints nothing.
		return answer.Task.IsCompleted ? answer.Task.Result : null;
	}

	static void Print<T>(string path, Response<T> r, bool always = false)
	{
		// Failed replies are always printed with their message. Successful replies are printed
		// only when always is set, as for "request".
		if (r != null && (always || !r.isSuccess))
			Console.WriteLine("reply " + path + " status=" + r.status + " data=" + r.data.ToJson() + (r.isSuccess ? "" : " message=" + r.message));
	}

	static void Show()
	{
		Console.WriteLine("scene " + Application.loadedLevelName);
		foreach (var text in Object.FindObjectsOfType<Text>())
			Console.WriteLine("  text " + text.gameObject.name + ": " + text.text.Replace("\n", "\\n"));
		foreach (var camera in Camera.allCameras)
			Console.WriteLine("  camera " + camera.gameObject.name + " rect " + camera.rect + " aspect " + camera.aspect.ToString("0.####", invariant));
		// Uses the scene list instead of a scene search so inactive images, such as a hidden touch
		// wall, are still listed. Destroyed objects are skipped.
		foreach (var image in scene.Where(go => go != null).Select(go => go.GetComponent<Image>()).Where(i => i != null))
			Console.WriteLine("  image " + image.gameObject.name + " " + image.color + (image.gameObject.activeSelf ? "" : " (inactive)"));

		var board = Object.FindObjectOfType<Board>();
		if (board != null && board.blocks != null)
		{
			var blocks = board.blocks;
			var columns = Enumerable.Range(0, blocks.GetLength(0));
			Console.WriteLine("  board, kinds by row (pixel y), top row first:");
			// Rows run from the highest y index down. Each row starts with the pixel y of its
			// column-0 block, followed by one kind per column. An emptied cell prints as -1.
			for (int y = blocks.GetLength(1) - 1; y >= 0; y--)
				Console.WriteLine(Cell(blocks[0, y].transform.position.y) + ":" + string.Concat(columns.Select(x => Cell(blocks[x, y].kind))));
			Console.WriteLine("    x:" + string.Concat(columns.Select(x => Cell(blocks[x, 0].transform.position.x))));
		}
		Console.WriteLine("  ad " + (Chartboost.VisibleImpression() ?? "none"));

		var manager = Object.FindObjectOfType<PuzzleManager>();
		if (manager != null)
		{
			var record = manager.board.record;
			// Time left is clamped at 0, so after time-out it shows 0.0 rather than a negative
			// number.
			Console.WriteLine("  state " + manager.state + ", score " + (int)record.score + ", level " + (int)record.level
				+ ", time left " + Math.Max(0f, record.TimeLimit - record.playTime).ToString("0.0", invariant));
		}
	}

	/// <summary>
	/// Truncates toward zero and pads to 5 characters: 269.9 gives "  269".
	/// </summary>
	static string Cell(float value) => ((int)value).ToString(invariant).PadLeft(5);

	static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Player.Frame(1f / FramesPerSecond);
			// The 1 ms sleep does not pace frames to real time, so long waits finish much faster
			// than the seconds they simulate.
			Thread.Sleep(1);
		}
	}

	// Runs frames at the pace of real time while waiting for the network.
	static bool RunUntil(Func<bool> done, double seconds)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		// Checks the condition before each frame, and each loop sleeps 33 ms. The seconds limit is
		// measured in real time with a stopwatch.
		while (!done() && clock.Elapsed.TotalSeconds < seconds)
		{
			Frames(1);
			Thread.Sleep(1000 / FramesPerSecond);
		}
		// Checks once more, so a condition met during the last frame still counts as success.
		return done();
	}
}
