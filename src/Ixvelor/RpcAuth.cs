using System;
using System.Collections;
using UnityEngine;

namespace Ixvelor
{
	/// <summary>
	/// Singleton holding the login token and the host it was fetched for.
	/// </summary>
	public class RpcAuth : Singleton<RpcAuth>, Initable
	{
		public static string FIELD_WEB_TOKEN = "token";

		/// <summary>
		/// Sent as the POST body of every token request.
		/// </summary>
		public static Hashtable PROFILE = new Hashtable() {
			{ "uid", SystemInfo.deviceUniqueIdentifier },
			{ "password", string.Empty },
			{ "did", SystemInfo.deviceUniqueIdentifier }
		};

		public string host;
		public string token;

		public void init(){}

		public Coroutine getToken(string authUrl, Action<Response<string>> callback = null)
		{
			return StartCoroutine(HttpManager.Instance.makeRequest<string>(authUrl,
				PROFILE, (r) => {
					// A new token is stored before the callback runs, so callbacks can read
					// RpcAuth.Instance.token; a failed request keeps the old one.
					if (r.isSuccess)
						this.token = r.data;
					if (callback != null) {
						callback (r);
					}
				}, "POST"));
		}
	}
}
