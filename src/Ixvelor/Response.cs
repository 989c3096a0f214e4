/*
 * Holds one server reply, whose data type is set by the caller; status 0 is success, and any other
 * value, including the negative RpcError codes, is failure.
 */
namespace Ixvelor
{
	public class Response<T>
	{
		public string path;
		public string action;
		public long serverTime;
		public int status;
		public string message;
		public string sender;
		public T data;


		public bool isSuccess
		{
			get { return this.status == 0; }
		}

		/// <summary>
		/// Only successful replies with a non-zero timestamp update the shared server time.
		/// </summary>
		public void UpdateServerTime(){
			if (isSuccess && this.serverTime != 0)
				Util.SetServerTime (this.serverTime);
		}
	}
}
