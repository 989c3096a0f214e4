/*
 * The request runs on a shared HttpClient while the coroutine yields one frame per step. The reply
 * text is then parsed into a Response and given to the callback. A network failure, an HTTP error
 * status or bad JSON each becomes an error Response rather than an exception.
 */
using System;
using System.Collections;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace Ixvelor
{
	public class HttpManager : Singleton<HttpManager>
	{
		private static readonly HttpClient client = new HttpClient();

		/// <summary>
		/// Sends param as JSON and waits, frame by frame, for the reply.
		/// </summary>
		public IEnumerator makeRequest<T>(string url, Hashtable param, Action<Response<T>> callback, string method)
		{
			var request = new HttpRequestMessage(new HttpMethod(method), url);
			request.Content = new StringContent(param.ToJson(), Encoding.UTF8, "application/json");
			var task = send(request);
			while (!task.IsCompleted)
				yield return null;

			Response<T> response;
			// EnsureSuccessStatusCode throws inside send, so an HTTP error status also arrives as
			// a faulted task and becomes NETWORK_ERROR. A canceled task, which HttpClient gives
			// when it times out, reports "timed out".
			if (task.Status != TaskStatus.RanToCompletion)
			{
				var error = task.IsFaulted ? task.Exception.GetBaseException().Message : "timed out";
				response = RpcError.createErrorResponse<T>(url, RpcError.TYPE.NETWORK_ERROR, error);
			}
			else
			{
				try
				{
					response = task.Result.ToObj<Response<T>>();
					response.UpdateServerTime();
				}
				catch (TargetInvocationException e)
				{
					// ToObj wraps JSON errors this way and puts the parser's message in Data.
					// UpdateServerTime is skipped in that case.
					response = RpcError.createErrorResponse<T>(url, RpcError.TYPE.JSON_ERROR, (string)e.Data["JsonError"]);
				}
			}
			if (callback != null)
				callback(response);
		}

		private static async Task<string> send(HttpRequestMessage request)
		{
			using (var reply = await client.SendAsync(request))
			{
				reply.EnsureSuccessStatusCode();
				return await reply.Content.ReadAsStringAsync();
			}
		}
	}
}
