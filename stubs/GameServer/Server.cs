// Stand-in for the game's server: token auth, BI sink, HTTP echo and websocket channels on one port.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace GameServer
{
	public class Server
	{
		readonly HttpServer http;
		readonly List<string> biLines = new List<string>();
		readonly ConcurrentDictionary<string, string> uidByToken = new ConcurrentDictionary<string, string>();

		public int Port { get; }

		public Server(int port)
		{
			Port = port;
			http = new HttpServer(IPAddress.Loopback, port);
			http.Log.Output = (data, file) => { };
			http.OnPost += OnPost;
			http.AddWebSocketService<Session>("/", session => session.Owner = this);
		}

		public void Start()
		{
			http.Start();
		}

		public void Stop()
		{
			http.Stop();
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
			return token != null && uidByToken.ContainsKey(token);
		}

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
			return token != null && token.Type == JTokenType.String ? (string)token : null;
		}

		void OnPost(object sender, HttpRequestEventArgs e)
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
				reply = Answer(path, body.Trim().Length == 0 ? null : JToken.Parse(body));
			}
			catch (JsonReaderException ex)
			{
				e.Response.StatusCode = 400;
				reply = Reply(path, "POST", null, 1, "body is not JSON: " + ex.Message);
			}
			var bytes = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
			e.Response.KeepAlive = false;
			e.Response.ContentType = "application/json; charset=utf-8";
			e.Response.ContentLength64 = bytes.Length;
			e.Response.OutputStream.Write(bytes, 0, bytes.Length);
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
					return Reply(path, "POST", body);
			}
		}
	}

	class Session : WebSocketBehavior
	{
		readonly HashSet<string> channels = new HashSet<string>();
		bool gzip;

		internal Server Owner { get; set; }

		protected override void OnOpen()
		{
			gzip = Context.QueryString["gzip"] == "true";
			if (!Owner.Issued(Context.QueryString["token"]))
			{
				Context.WebSocket.Close(CloseStatusCode.PolicyViolation, "bad token");
			}
		}

		protected override void OnMessage(MessageEventArgs e)
		{
			JObject request;
			try
			{
				request = JObject.Parse(e.IsText ? e.Data : Encoding.UTF8.GetString(e.RawData));
			}
			catch (JsonReaderException ex)
			{
				Deliver(Server.Reply(null, null, null, 1, "frame is not a JSON object: " + ex.Message));
				return;
			}
			var path = Server.Text(request["path"]);
			var action = Server.Text(request["action"]);
			var data = request["data"];
			switch (action?.ToLowerInvariant())
			{
				case "post":
					Deliver(Server.Reply(path, action, data));
					break;
				case "join":
					lock (channels)
					{
						channels.Add(path);
					}
					Deliver(Server.Reply(path, action, data));
					break;
				case "leave":
					lock (channels)
					{
						channels.Remove(path);
					}
					Deliver(Server.Reply(path, action, data));
					break;
				case "publish":
					Deliver(Server.Reply(path, action, data));
					var push = Server.Reply(path, "SUBSCRIBE", data, sender: ID);
					foreach (var session in Sessions.Sessions)
					{
						if (session is Session other && other.State == WebSocketState.Open && other.Joined(path))
						{
							other.Deliver(push);
						}
					}
					break;
				default:
					Deliver(Server.Reply(path, action, null, 1, "unknown action: " + (action ?? "(none)")));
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

		void Deliver(JObject reply)
		{
			var text = reply.ToString(Formatting.None);
			if (!gzip)
			{
				Send(text);
				return;
			}
			using var packed = new MemoryStream();
			using (var zip = new GZipStream(packed, CompressionLevel.Optimal))
			{
				var raw = Encoding.UTF8.GetBytes(text);
				zip.Write(raw, 0, raw.Length);
			}
			Send(packed.ToArray());
		}
	}
}
