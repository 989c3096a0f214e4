using System;
using System.Collections;
using UnityEngine;

namespace Ixvelor
{
	public class RpcService : HostManager
	{
		public Coroutine request<T>(string path, Action<Response<T>> callback)
		{
			// The check looks for the scheme anywhere in `host`, not only at its start.
			if (host.Contains ("ws://") || host.Contains ("wss://")) {
				return StartCoroutine (WebsockManager.Instance.makeRequest<T> (host + path, null, callback));
			} else {
				return StartCoroutine (HttpManager.Instance.makeRequest<T> (host + path, null, callback, "POST"));
			}
		}

		public Coroutine request(string path, Action<Response<string>> callback)
		{
			if (host.Contains ("ws://") || host.Contains ("wss://")) {
				return StartCoroutine (WebsockManager.Instance.makeRequest (host + path, null, callback));
			} else {
				return StartCoroutine (HttpManager.Instance.makeRequest (host + path, null, callback, "POST"));
			}
		}

		public Coroutine request<T>(string path, Hashtable cmd, Action<Response<T>> callback)
		{
			if (host.Contains ("ws://") || host.Contains ("wss://")) {
				return StartCoroutine (WebsockManager.Instance.makeRequest<T> (host + path, cmd, callback));
			} else {
				return StartCoroutine (HttpManager.Instance.makeRequest<T> (host + path, cmd, callback, "POST"));
			}
		}

		public Coroutine request(string path, Hashtable cmd, Action<Response<string>> callback)
		{
			if (host.Contains ("ws://") || host.Contains ("wss://")) {
				return StartCoroutine (WebsockManager.Instance.makeRequest (host + path, cmd, callback));
			} else {
				return StartCoroutine (HttpManager.Instance.makeRequest (host + path, cmd, callback, "POST"));
			}
		}

		/// <summary>
		/// Without a websocket host neither the listener nor the callback is ever called, and the
		/// caller gets null.
		/// </summary>
		public Coroutine join<T>(string path, Action<Response<T>> listener, Action<Response<string>> callback)
		{
			if (host.Contains ("ws://") || host.Contains ("wss://")) {
				return StartCoroutine (WebsockManager.Instance.join<T> (host + path, listener, callback));
			}
			return null;
		}

		public Coroutine publish(string path, Hashtable data, Action<Response<string>> errCallback)
		{
			if (host.Contains ("ws://") || host.Contains ("wss://")) {
				return StartCoroutine (WebsockManager.Instance.publish (host + path, data, errCallback));
			}
			return null;
		}

		/// <summary>
		/// The text is wrapped as {"message": data} before it is published.
		/// </summary>
		public Coroutine publish(string path, string data, Action<Response<string>> errCallback)
		{
			if (host.Contains ("ws://") || host.Contains ("wss://")) {
				var ht = new Hashtable ();
				ht.Add("message", data);
				return StartCoroutine (WebsockManager.Instance.publish (host + path, ht, errCallback));
			}
			return null;
		}

		public Coroutine leave(string path, Action<Response<string>> callback)
		{
			if (host.Contains ("ws://") || host.Contains ("wss://")) {
				return StartCoroutine (WebsockManager.Instance.leave (host + path, callback));
			}
			return null;
		}
	}
}
