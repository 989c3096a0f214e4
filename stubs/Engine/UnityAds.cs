// Stand-in for Unity Ads (UnityEngine.Advertisements): a video "plays" at once and reports how it ended.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed, Skipped, Finished
	}

	public class ShowOptions
	{
		public bool pause;
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public enum DebugLevel
		{
			NONE, DEBUG
		}

		/// <summary>
		/// Always true in this stub, while Unity Ads reports false on platforms it does not
		/// support.
		/// </summary>
		public static bool isSupported => true;
		public static bool isInitialized { get; private set; }
		public static bool allowPrecache { get; set; }
		public static DebugLevel debugLevel { get; set; }

		public static void Initialize(string appId, bool testMode)
		{
			isInitialized = true;
		}

		public static void Show(string zoneId, ShowOptions options)
		{
			var result = ShowResult.Failed;
			if (isInitialized)
			{
				Console.WriteLine("[unity ads] showing video" + (zoneId == null ? "" : " in zone " + zoneId));
				result = ShowResult.Finished;
			}
			options?.resultCallback?.Invoke(result);
		}
	}
}

namespace UnityEngine.Advertisements.Optional
{
	public class ShowOptionsExtended : ShowOptions
	{
		public string gamerSid;
	}
}
