/*
 * Builds failed Response objects for client-side failures, so callers handle local and server
 * errors through the same status and message fields.
 */
using System.Collections.Generic;

namespace Ixvelor
{
	public class RpcError
	{
		public enum TYPE {
			NETWORK_ERROR = -10001,
			JSON_ERROR    = -10002,
			GZIP_ERROR    = -10003,
			DISCONNECTED  = -10004,
			UNKNOWN_ERROR = -20000
		}

		public static readonly Dictionary<TYPE, string> MESSAGES = new Dictionary<TYPE, string>() {
			{ TYPE.NETWORK_ERROR, "rpc failed by network error. " },
			{ TYPE.JSON_ERROR,    "rpc failed when json parsing. " },
			{ TYPE.GZIP_ERROR,    "rpc failed when gzip decode. " },
			{ TYPE.DISCONNECTED,  "disconnected from websock server. " },
			{ TYPE.UNKNOWN_ERROR, "rpc failed by unknown error. " }
		};

		public static Response<T> createErrorResponse<T>(string moduleName, TYPE type, string message = "")
		{
			var result = new Response<T> ();
			result.path = moduleName;
			result.action = "POST";
			result.status = (int)type;
			// Example: NETWORK_ERROR with "timeout" gives status -10001 and the message "rpc
			// failed by network error. timeout". A type missing from MESSAGES would throw
			// KeyNotFoundException.
			result.message = MESSAGES[type] + message;
			return result;
		}
	}
}
