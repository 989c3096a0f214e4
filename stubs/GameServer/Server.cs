// Stand-in for the game's server: token auth, BI sink, HTTP echo and websocket channels on one port.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	/// <summary>
	/// Serves one loopback prefix: Accept hands websocket upgrades to Session.Run and other
	/// requests to OnPost, each on its own task, so handlers run concurrently.
	/// </summary>
	public class Server
	{
		readonly HttpListener http = new HttpListener();
		/// <summary>
		/// Appended by concurrent request tasks, so every access holds its lock; BiEvents hands out
		/// copies.
		/// </summary>
		readonly List<string> biLines = new List<string>();
		/// <summary>
		/// Maps each token to the uid given at /auth; the uid may be null, and Issued checks only
		/// the key.
		/// </summary>
		readonly ConcurrentDictionary<string, string> uidByToken = new ConcurrentDictionary<string, string>();
		/// <summary>
		/// A concurrent set of open sessions, whose bool carries nothing: Run adds a session after
		/// its token check and removes it in its finally.
		/// </summary>
		internal readonly ConcurrentDictionary<Session, bool> sessions = new ConcurrentDictionary<Session, bool>();

		public int Port { get; }

		public Server(int port)
		{
			Port = port;
			http.Prefixes.Add("http://127.0.0.1:" + port + "/");
		}

		public void Start()
		{
			http.Start();
			// Start returns at once while Accept loops in the background.
			Task.Run(Accept);
		}

		public void Stop()
		{
			// Stopping the listener ends Accept; aborting each socket makes its Run loop throw and
			// leave, removing the session.
			http.Stop();
			foreach (var session in sessions.Keys)
			{
				session.Abort();
			}
		}

		public string[] BiEvents()
		{
			lock (biLines)
			{
				return biLines.ToArray();
			}
		}

		internal bool Issued(string token)
		{
			// The null check matters because ConcurrentDictionary throws on a null key.
			return token != null && uidByToken.ContainsKey(token);
		}

		/// <summary>
		/// The envelope for every HTTP and websocket answer: status 0 for success, 1 with a message
		/// for errors; null data becomes JSON null.
		/// </summary>
		internal static JObject Reply(string path, string action, JToken data, int status = 0, string message = null, string sender = null)
		{
			return new JObject
			{
				["path"] = path,
				["action"] = action,
				["serverTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
				["status"] = status,
				["message"] = message,
				["sender"] = sender,
				["data"] = data ?? JValue.CreateNull()
			};
		}

		internal static string Text(JToken token)
		{
			// Only string tokens count: {"uid": 5} gives null, as does a missing key.
			return token != null && token.Type == JTokenType.String ? (string)token : null;
		}

		async Task Accept()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = await http.GetContextAsync();
				}
				catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
				{
					return;
				}
				// Not awaited, so a long-lived websocket session does not block the next accept.
				_ = Task.Run(async () =>
				{
					if (context.Request.IsWebSocketRequest)
					{
						await Session.Run(this, context);
					}
					else
					{
						OnPost(context);
					}
				});
			}
		}

		void OnPost(HttpListenerContext e)
		{
			var path = e.Request.Url.AbsolutePath;
			string body;
			using (var reader = new StreamReader(e.Request.InputStream, Encoding.UTF8))
			{
				body = reader.ReadToEnd();
			}
			JObject reply;
			try
			{
				// An empty or blank body becomes null: /auth then stores a null uid and other
				// paths echo null data.
				reply = Answer(path, body.Trim().Length == 0 ? null : JToken.Parse(body));
			}
			catch (JsonReaderException ex)
			{
				// Only bad JSON sets HTTP 400; a /bi body without an event still gets 200, with
				// status 1.
				e.Response.StatusCode = 400;
				reply = Reply(path, "POST", null, 1, "body is not JSON: " + ex.Message);
			}
			var bytes = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
			e.Response.ContentType = "application/json; charset=utf-8";
			e.Response.ContentLength64 = bytes.Length;
			e.Response.OutputStream.Write(bytes, 0, bytes.Length);
			e.Response.Close();
		}

		JObject Answer(string path, JToken body)
		{
			switch (path)
			{
				case "/auth":
					var token = Guid.NewGuid().ToString("N");
					uidByToken[token] = Text((body as JObject)?["uid"]);
					return Reply(path, "POST", token);
				case "/bi":
					var line = Text((body as JObject)?["event"]);
					if (line == null)
					{
						return Reply(path, "POST", null, 1, "body has no \"event\" string");
					}
					Console.WriteLine("bi: " + line);
					lock (biLines)
					{
						biLines.Add(line);
					}
					return Reply(path, "POST", null);
				default:
					// Any other path echoes the body as data.
					return Reply(path, "POST", body);
			}
		}
	}

	class Session
	{
		readonly HashSet<string> channels = new HashSet<string>();
		readonly string id = Guid.NewGuid().ToString("N");
		/// <summary>
		/// Serializes sends: another session's publish can call Deliver while this one replies, and
		/// a WebSocket allows one send at a time.
		/// </summary>
		readonly SemaphoreSlim sending = new SemaphoreSlim(1);
		readonly Server owner;
		readonly WebSocket socket;
		readonly bool gzip;

		Session(Server owner, WebSocket socket, bool gzip)
		{
			this.owner = owner;
			this.socket = socket;
			this.gzip = gzip;
		}

		internal static async Task Run(Server owner, HttpListenerContext context)
		{
			var query = context.Request.QueryString;
			// The upgrade is accepted first so a bad token can be refused with a PolicyViolation
			// close and a reason.
			var socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
			if (!owner.Issued(query["token"]))
			{
				await socket.CloseAsync(WebSocketCloseStatus.PolicyViolation, "bad token", CancellationToken.None);
				return;
			}
			var session = new Session(owner, socket, query["gzip"] == "true");
			owner.sessions[session] = true;
			try
			{
				var buffer = new byte[8192];
				var message = new MemoryStream();
				while (true)
				{
					var got = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
					if (got.MessageType == WebSocketMessageType.Close)
					{
						await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
						break;
					}
					// Fragments gather here until EndOfMessage; a 20000-byte message needs at
					// least three reads of at most 8192 bytes.
					message.Write(buffer, 0, got.Count);
					if (got.EndOfMessage)
					{
						// Awaited, so this session handles its messages one at a time, publish
						// fan-out included.
						await session.OnMessage(Encoding.UTF8.GetString(message.ToArray()));
						message.SetLength(0);
					}
				}
			}
			catch (Exception e) when (e is WebSocketException || e is ObjectDisposedException)
			{
			}
			finally
			{
				owner.sessions.TryRemove(session, out _);
			}
		}

		internal void Abort()
		{
			socket.Abort();
		}

		async Task OnMessage(string text)
		{
			JObject request;
			try
			{
				request = JObject.Parse(text);
			}
			catch (JsonReaderException ex)
			{
				// The error reply has null path and action, since none could be read.
				await Deliver(Server.Reply(null, null, null, 1, "frame is not a JSON object: " + ex.Message));
				return;
			}
			var path = Server.Text(request["path"]);
			var action = Server.Text(request["action"]);
			var data = request["data"];
			switch (action?.ToLowerInvariant())
			{
				case "post":
					await Deliver(Server.Reply(path, action, data));
					break;
				case "join":
					lock (channels)
					{
						channels.Add(path);
					}
					await Deliver(Server.Reply(path, action, data));
					break;
				case "leave":
					lock (channels)
					{
						channels.Remove(path);
					}
					await Deliver(Server.Reply(path, action, data));
					break;
				case "publish":
					// The publisher gets its own echo first; then each session joined to the path,
					// the publisher too if joined, gets a SUBSCRIBE carrying the publisher's id.
					await Deliver(Server.Reply(path, action, data));
					var push = Server.Reply(path, "SUBSCRIBE", data, sender: id);
					foreach (var other in owner.sessions.Keys)
					{
						if (other.Joined(path))
						{
							await other.Deliver(push);
						}
					}
					break;
				default:
					await Deliver(Server.Reply(path, action, null, 1, "unknown action: " + (action ?? "(none)")));
					break;
			}
		}

		bool Joined(string path)
		{
			lock (channels)
			{
				return channels.Contains(path);
			}
		}

		async Task Deliver(JObject reply)
		{
			var bytes = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
			var type = WebSocketMessageType.Text;
			if (gzip)
			{
				using var packed = new MemoryStream();
				// Disposing the GZipStream before ToArray writes out the gzip trailer.
				using (var zip = new GZipStream(packed, CompressionLevel.Optimal))
				{
					zip.Write(bytes, 0, bytes.Length);
				}
				bytes = packed.ToArray();
				type = WebSocketMessageType.Binary;
			}
			await sending.WaitAsync();
			try
			{
				// A failed send to a closed socket is swallowed, so a publish goes on to the other
				// sessions.
				await socket.SendAsync(new ArraySegment<byte>(bytes), type, true, CancellationToken.None);
			}
			catch (Exception e) when (e is WebSocketException || e is ObjectDisposedException)
			{
			}
			finally
			{
				sending.Release();
			}
		}
	}
}
