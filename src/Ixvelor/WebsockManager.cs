/*
 * Runs RPC and publish/subscribe traffic over one websocket. Auth fetches a token and creates the
 * socket. FixedUpdate retries the connect on a worker task and re-subscribes after each open. Each
 * request coroutine first waits for the socket to open, then sends a JSON form. The reply comes
 * back through a temporary OnMessage handler, which parseResponse matches by path and action. A
 * subscription keeps its own handler, stored by path in `eventHandlers`, and its listener, stored
 * by path in `listeners`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WebSocketSharp;

namespace Ixvelor
{
	public class WebsockManager : Singleton<WebsockManager>, Initable
	{
		private WebSocket ws = null;
		private Hashtable eventHandlers = new Hashtable();
		private Hashtable listeners = new Hashtable();
		private float lastTry;
		private float retryInterval = 0.2f;  // seconds
		/// <summary>
		/// Starts as an already completed task, so the first FixedUpdate with a socket can start
		/// connecting.
		/// </summary>
		private System.Threading.Tasks.Task connecting = System.Threading.Tasks.Task.CompletedTask;
		private volatile bool opened;

		public void init(){
		}

		public void Auth(string authUrl, string host)
		{
			RpcAuth.Instance.host = host;
			// The socket is built whether or not the token request succeeded, using whatever token
			// RpcAuth holds at that point.
			RpcAuth.Instance.getToken (authUrl, (r) => {
				var token = RpcAuth.Instance.token;
				ws = new WebSocket (host + "/?token=" + token + "&gzip=true");
				ws.OnOpen += (sender, e) => this.opened = true;
				ws.OnError += (sender, e) => {
				}; 
			});
		}

		public void Rejoin(System.Object sender, EventArgs e)
		{
			try {
				foreach(DictionaryEntry de in this.listeners){
					var key = de.Key;
					var val = de.Value;
					// Each value is an Action<Response<T>>, so its first generic argument is
					// Response<T>, and that one's first argument is T, which joinForReflection
					// needs.
					var listenerType = val.GetType().GetGenericArguments()[0];
					var listenerDataType = listenerType.GetGenericArguments()[0];

					var generic = typeof(WebsockManager).GetMethod("joinForReflection");
					var constructed = generic.MakeGenericMethod(listenerDataType);

					// The old handler is detached before re-joining, so the same path never gets
					// two handlers.
					ws.OnMessage -= (EventHandler<MessageEventArgs>)this.eventHandlers [key];
					constructed.Invoke(this, new object[] {key, val});
				}
			} catch (Exception) {
			}
		}

		IEnumerator waitForConnect()
		{
			while (ws == null || ws.ReadyState != WebSocketState.Open) {
				yield return null;
			}
		}

		void FixedUpdate()
		{
			if (ws == null)
				return;
			
			// The connect runs off the main thread and raises OnOpen there, so Rejoin, which starts
			// coroutines, runs here.
			if (this.opened) {
				this.opened = false;
				this.Rejoin(this.ws, EventArgs.Empty);
			}
			// A new connect starts only while the socket is closed, the previous attempt has
			// finished, and more than 0.2 s have passed since the last one.
			if(ws.ReadyState != WebSocketState.Open && this.connecting.IsCompleted && Time.time - this.lastTry > this.retryInterval){
				this.connecting = System.Threading.Tasks.Task.Run(this.ws.Connect);
				this.lastTry = Time.time;
			}
		}


		public IEnumerator makeRequest<T>(string path, Hashtable param, Action<Response<T>> callback)
		{
			yield return StartCoroutine(waitForConnect());

			// The reply arrives later through OnMessage. The method only calls `callback` directly
			// when sending failed.
			Hashtable form = new Hashtable();
			form.Add("path",   path);
			form.Add("action", "POST");
			form.Add("data",   param);

			string data = form.ToJson();
			Response<T> r = makeWebsockRequest<T> (path, "POST", data, callback);
			if (r != null && callback != null) {
				callback (r);
			}
			yield return null;
		}

		public void joinForReflection<T>(string path, Action<Response<T>> listener)
		{
			StartCoroutine(this.join<T> (path, listener, null));
		}


		public IEnumerator join<T>(string path, Action<Response<T>> listener, Action<Response<string>> callback)
		{
			yield return StartCoroutine(waitForConnect());

			Hashtable form = new Hashtable();
			form.Add("path",   path);
			form.Add("action", "join");

			string data = form.ToJson();
			// The JOIN reply goes to `callback` through the one-shot handler, while the persistent
			// handler installed below gets the pushes.
			Response<string> r = makeWebsockRequest<string> (path, "JOIN", data, callback);
			if (r != null && callback != null) {
				callback (r);
			} else {
				EventHandler<MessageEventArgs> evth = null;
				evth = (sender, e) => {
					// Only pushes with action SUBSCRIBE for this path reach the listener; the
					// handler stays attached until leave or the next join of this path.
					parseResponse<T> (e.RawData, path, "SUBSCRIBE", listener);
				};
				// A missing path reads as null from the Hashtable, and removing a null handler is
				// allowed.
				ws.OnMessage -= (EventHandler<MessageEventArgs>)eventHandlers [path];
				eventHandlers [path] = evth;
				listeners [path] = listener;
				ws.OnMessage += evth;
			}
			yield return null;
		}

		public IEnumerator publish(string path, Hashtable data, Action<Response<string>> errCallback)
		{
			yield return StartCoroutine(waitForConnect());

			Hashtable form = new Hashtable();
			form.Add("path",   path);
			form.Add("action", "publish");
			form.Add("data",   data);

			string json = form.ToJson();
			// With a null callback, the one-shot handler still stays attached until a matching
			// PUBLISH reply arrives, and then parseResponse simply drops that reply.
			Response<string> r = makeWebsockRequest<string> (path, "PUBLISH", json, null);
			if (r != null && errCallback != null) {
				errCallback (r);
			}
			yield return null;
		}

		public IEnumerator leave(string path, Action<Response<string>> callback)
		{
			yield return StartCoroutine(waitForConnect());

			Hashtable form = new Hashtable();
			form.Add("path",   path);
			form.Add("action", "leave");
			string json = form.ToJson();
			Response<string> r = makeWebsockRequest<string> (path, "LEAVE", json, callback);

			if (r != null && callback != null) {
				callback (r);
			} else {
				// The subscription stays in place when the LEAVE send failed.
				if(this.listeners.Contains(path)){
					ws.OnMessage -= (EventHandler<MessageEventArgs>)this.eventHandlers[path];
					this.eventHandlers.Remove (path);
					this.listeners.Remove (path);
				}
			}
			yield return null;
		}

		/// <summary>
		/// Returns an error response only when OnError reported a message while Send ran. Otherwise
		/// it returns null, and the reply later reaches `callback` through the handler attached
		/// here.
		/// </summary>
		private Response<T> makeWebsockRequest<T>(string path, string action, string jsonData, Action<Response<T>> callback)
		{
			EventHandler<MessageEventArgs> evth = null;
			evth = (sender, e) => {
				if (parseResponse<T>(e.RawData, path, action, callback)) {
					// The handler detaches itself only after parseResponse has claimed a message,
					// so messages for other requests leave it attached.
					ws.OnMessage -= evth;
				}
			};
			ws.OnMessage += evth;

			string errmsg = null;
			EventHandler<ErrorEventArgs> erreh = null;
			erreh = (sender, e) => {
				if (!string.IsNullOrEmpty(e.Message)) {
					errmsg = e.Message;
				}
			};
			ws.OnError += erreh;

			ws.Send (jsonData);

			ws.OnError -= erreh;

			if (!string.IsNullOrEmpty (errmsg)) {
				var response = RpcError.createErrorResponse<T> (path, RpcError.TYPE.NETWORK_ERROR, errmsg);
				ws.OnMessage -= evth;
				return response;
			} else {
				return null;
			}

		}

		/// <summary>
		/// Decodes a gzip frame as UTF-8 JSON into Response&lt;T&gt; and passes it to `callback`.
		/// It returns false only when path or action differ. Any decoding failure is turned into an
		/// error response and still returns true.
		/// </summary>
		public bool parseResponse<T>(byte[] buf, string path, string action, Action<Response<T>> callback)
		{
			Response<T> response = null;
			
			try {
				var str = System.Text.Encoding.UTF8.GetString(Gzip.decodeGzip (buf));

				response = str.ToObj<Response<T>> ();
				// The compare ignores case: a reply with action "join" matches "JOIN". A reply
				// with a null action throws and ends up as UNKNOWN_ERROR.
				if (response.path != path || response.action.ToUpperInvariant() != action.ToUpperInvariant()) {
					return false;
				}
			} catch (System.Reflection.TargetInvocationException e) {
				string err = (e.Data.Contains ("JsonError"))
					? (string)e.Data ["JsonError"]
					: e.Message;

				response = RpcError.createErrorResponse<T> (path, RpcError.TYPE.JSON_ERROR, err);
			} catch (ICSharpCode.SharpZipLib.GZip.GZipException e) {
				response = RpcError.createErrorResponse<T> (path, RpcError.TYPE.GZIP_ERROR, e.Message);
			} catch (Exception e) {
				response = RpcError.createErrorResponse<T> (path, RpcError.TYPE.UNKNOWN_ERROR, e.Message);
			}

			if (callback != null) {
				callback (response);
			}
			return true;
		}
	}
}
