using System.Collections;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Ixvelor.Coroutines;
using UnityEngine;

namespace Ixvelor.Bi
{
	/// <summary>
	/// Posts each event's line to the BI endpoint; forced or failed lines are appended to the local
	/// log file instead. pending counts the local writes not yet done.
	/// </summary>
	public class BiLogger
	{
		public static bool forceToLocal;

		private int pending;
		private readonly object fileLock = new object();

		public static string localLogPath
		{
			get { return Path.Combine(Application.persistentDataPath, "bi.log"); }
		}

		public static void SendEvent(string id, Hashtable info)
		{
			var logger = SingletonClass<BiLogger>.Instance;
			var line = new BiEvent(id, info).ToOneLine();
			if (forceToLocal)
			{
				logger.writeLocal(line);
				return;
			}
			var param = new Hashtable { { "event", line } };
			CoroutineTool.Run(HttpManager.Instance.makeRequest<string>(ProjectSettings.BI_URL, param, (r) => {
				if (!r.isSuccess)
					logger.writeLocal(line);
			}, "POST"));
		}

		private void writeLocal(string line)
		{
			Interlocked.Increment(ref pending);
			Task.Run(() => {
				try
				{
					lock (fileLock)
					{
						Directory.CreateDirectory(Application.persistentDataPath);
						File.AppendAllText(localLogPath, line + "\n");
					}
				}
				finally
				{
					Interlocked.Decrement(ref pending);
				}
			});
		}

		public IEnumerator WaitLocalLogAndQuit()
		{
			while (Volatile.Read(ref pending) > 0)
				yield return null;
			Application.Quit();
		}
	}
}
