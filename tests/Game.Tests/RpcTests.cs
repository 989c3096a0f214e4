/*
 * Tests the RPC client against the test server at http and server.Port. It also uses local
 * listeners that fail on purpose: an unused port, a reply that is not JSON, and a socket that
 * accepts but never answers. Replies come back through callbacks, so each test runs frames until
 * its callback has set reply or filled the queue, then checks status, data or RpcAuth's token. The
 * last test also feeds raw bytes straight to WebsockManager.parseResponse.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Ixvelor;
using Xunit;

public class RpcTests : ServerTest
{
	static RpcService Service(string host)
	{
		var service = Make<RpcService>("RpcService");
		service.host = host;
		return service;
	}

	static byte[] Gzipped(string text)
	{
		var packed = new MemoryStream();
		using (var zip = new GZipStream(packed, CompressionLevel.Fastest))
			zip.Write(Encoding.UTF8.GetBytes(text));
		// The using block has closed the gzip stream before ToArray, so the gzip trailer is
		// already in packed; MemoryStream.ToArray still works after close.
		return packed.ToArray();
	}

	[Fact]
	public void GetTokenKeepsTheTokenTheServerGives()
	{
		Response<string> reply = null;
		RpcAuth.Instance.getToken(http + "/auth", r => reply = r);
		FramesUntil(() => reply != null);

		Assert.True(reply.isSuccess);
		Assert.Equal(32, reply.data.Length);
		Assert.Equal(reply.data, RpcAuth.Instance.token);

		var token = reply.data;
		reply = null;
		// A failed token request leaves the earlier token in place.
		RpcAuth.Instance.getToken("http://127.0.0.1:" + FreePort() + "/auth", r => reply = r);
		FramesUntil(() => reply != null);
		Assert.False(reply.isSuccess);
		Assert.Equal(token, RpcAuth.Instance.token);
	}

	[Fact]
	public void HttpRequestGetsTheReplyAndTheServerClock()
	{
		// The clock is set to 0 first, so a server time within 5 s of the local clock afterwards
		// must have come from the reply.
		Util.SetServerTime(0);
		Response<Dictionary<string, string>> reply = null;
		Service(http).request<Dictionary<string, string>>("/echo", new Hashtable { { "a", "1" } }, r => reply = r);
		FramesUntil(() => reply != null);

		Assert.Equal("/echo", reply.path);
		Assert.Equal("1", reply.data["a"]);
		Assert.InRange(Util.unixTime - reply.serverTime, 0, 5000);
	}

	[Fact]
	public void WebsocketRequestJoinPublishAndLeave()
	{
		var host = "ws://127.0.0.1:" + server.Port;
		var service = Service(host);
		WebsockManager.Instance.Auth(http + "/auth", host);
		Response<Dictionary<string, string>> reply = null;
		var cmd = new Hashtable { { "a", "1" } };
		service.request<Dictionary<string, string>>("/hello", cmd, r => reply = r);
		FramesUntil(() => reply != null);
		Assert.True(reply.isSuccess);
		Assert.Equal("1", reply.data["a"]);

		var heard = new ConcurrentQueue<Response<Dictionary<string, string>>>();
		service.join<Dictionary<string, string>>("/chat", r => heard.Enqueue(r), null);
		service.publish("/chat", "hi", null);
		FramesUntil(() => heard.Count == 1);
		heard.TryPeek(out var message);
		Assert.Equal("SUBSCRIBE", message.action);
		Assert.Equal("hi", message.data["message"]);

		service.leave("/chat", null);
		// Published after leave, so it must not reach heard; the round trip that follows is
		// awaited before counting, so a late delivery would already show.
		service.publish("/chat", "again", null);
		reply = null;
		service.request<Dictionary<string, string>>("/hello", cmd, r => reply = r);
		FramesUntil(() => reply != null);
		Assert.Single(heard);
	}

	[Fact]
	public void WebsocketConnectLeavesTheFramesRunning()
	{
		var silent = new TcpListener(IPAddress.Loopback, 0);
		silent.Start();
		// The socket is accepted and left silent for 5 s, so the websocket handshake gets no
		// answer; ten frames must still finish within 2 s.
		silent.AcceptSocketAsync().ContinueWith(t => {
			Thread.Sleep(5000);
			t.Result.Close();
		});
		WebsockManager.Instance.Auth(http + "/auth", "ws://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port);
		FramesUntil(() => RpcAuth.Instance.token != null);
		var clock = Stopwatch.StartNew();
		Frames(10);
		silent.Stop();
		Assert.InRange(clock.Elapsed.TotalSeconds, 0, 2);
	}

	[Fact]
	public void FailuresComeBackAsRpcErrors()
	{
		Response<string> reply = null;
		Service("http://127.0.0.1:" + FreePort()).request("/x", r => reply = r);
		FramesUntil(() => reply != null);
		Assert.Equal((int)RpcError.TYPE.NETWORK_ERROR, reply.status);

		var notJson = new HttpListener();
		var url = "http://127.0.0.1:" + FreePort() + "/";
		notJson.Prefixes.Add(url);
		notJson.Start();
		notJson.GetContextAsync().ContinueWith(t => {
			t.Result.Response.OutputStream.Write(Encoding.UTF8.GetBytes("not json"));
			t.Result.Response.Close();
		});
		reply = null;
		Service(url).request("x", r => reply = r);
		FramesUntil(() => reply != null);
		notJson.Stop();
		Assert.Equal((int)RpcError.TYPE.JSON_ERROR, reply.status);
		Assert.False(reply.isSuccess);

		var ws = WebsockManager.Instance;
		// Bytes that are not gzip are still handled, giving true, and are reported as GZIP_ERROR.
		Assert.True(ws.parseResponse<string>(Encoding.UTF8.GetBytes("plain"), "/p", "POST", r => reply = r));
		Assert.Equal((int)RpcError.TYPE.GZIP_ERROR, reply.status);
		// A reply for another path (/q) does not belong to this request, so the result is false
		// and no callback runs.
		Assert.False(ws.parseResponse<string>(Gzipped("{\"path\":\"/q\",\"action\":\"post\"}"), "/p", "POST", r => reply = r));
		Assert.True(ws.parseResponse<string>(Gzipped("{\"path\":\"/p\",\"action\":\"post\",\"data\":\"d\"}"), "/p", "POST", r => reply = r));
		Assert.Equal("d", reply.data);
		// Under Turkish casing rules "join" upper-cases to a dotted capital I, so matching the
		// JOIN action must not depend on the current culture.
		CultureInfo.CurrentCulture = new CultureInfo("tr-TR");
		Assert.True(ws.parseResponse<string>(Gzipped("{\"path\":\"/p\",\"action\":\"join\"}"), "/p", "JOIN", null));
	}
}
