/*
 * Static facade that turns game, ad, device and session activity into BiLogger events. Each report
 * method builds a Hashtable of fields for its event id and passes it to BiLogger.SendEvent. The
 * game_* methods route the caller's table through reportEvent. ForceToLocal and WaitAndQuit change
 * or drain the logger instead of sending events.
 */
using System.Collections;
using Ixvelor.Ad;
using Ixvelor.Coroutines;

namespace Ixvelor.Bi
{
	public static class BI
	{
		public static void ForceToLocal(bool forceToLocal)
		{
			BiLogger.forceToLocal = forceToLocal;
		}
		
		public static void WaitAndQuit()
		{
			// The logger's wait-and-quit routine is a coroutine, so it is started through
			// CoroutineTool rather than called directly.
			CoroutineTool.Run(SingletonClass<BiLogger>.Instance.WaitLocalLogAndQuit());
		}
		
		public static void reportEvent(string eventId, Hashtable info)
		{
			BiLogger.SendEvent(eventId, info);
		}
		
		public static void reportAuth(Hashtable info)
		{
			BiLogger.SendEvent("gameservice_auth", info);
		}
		
		public static void reportException(string condition, string stack)
		{
			var eventId = "exception";
			Hashtable info = new Hashtable();
			// Hashtable.Add throws on a duplicate key, so each key here must stay distinct.
			info.Add(" condition", condition);
			info.Add("stack", stack);
			info.Add("deviceModel", UnityEngine.SystemInfo.deviceModel);
			info.Add("deviceName", UnityEngine.SystemInfo.deviceName);
			info.Add("scene", UnityEngine.Application.loadedLevelName);
			
			BiLogger.SendEvent(eventId, info);
		}
		
		public static void reportInstall()
		{
			var eventId = "install";
			Hashtable info = new Hashtable();
			info.Add("uuid", Globals.DEVICE_ID);
			info.Add("language", Globals.LANGUAGE);
			info.Add("os", Globals.PLATFORM);
			
			BiLogger.SendEvent(eventId, info);
		}
		
		public static void reportDevice()
		{
			var eventId = "device_info";
			Hashtable info = new Hashtable();
			info.Add("deviceModel", UnityEngine.SystemInfo.deviceModel);
			info.Add("deviceName", UnityEngine.SystemInfo.deviceName);
			
			BiLogger.SendEvent(eventId, info);
		}
		
		public static void reportActivate()
		{
			var eventId = "activate";
			Hashtable info = new Hashtable();
			info.Add("uuid", Globals.DEVICE_ID);
			
			BiLogger.SendEvent(eventId, info);
		}
		
		public static void reportDeactivate()
		{
			var eventId = "deactivate";
			Hashtable info = new Hashtable();
			info.Add("uuid", Globals.DEVICE_ID);
			
			BiLogger.SendEvent(eventId, info);
		}
		
		public static void reportAdImpression(AdFormat format, AdLocation loc)
		{
			var eventId = "ad_impression";
			Hashtable info = new Hashtable();
			info.Add("uuid", Globals.DEVICE_ID);
			// Format and location are stored as enum values, not strings. How they appear in the
			// log depends on BiLogger's serializer.
			info.Add("format", format);
			info.Add("location", loc);
			
			BiLogger.SendEvent(eventId, info);
		}
		
		public static void reportAdClick(AdFormat format, AdLocation loc)
		{
			var eventId = "ad_click";
			Hashtable info = new Hashtable();
			info.Add("uuid", Globals.DEVICE_ID);
			info.Add("format", format);
			info.Add("location", loc);
			
			BiLogger.SendEvent(eventId, info);
		}
		
		public static void reportGamePlay(Hashtable info)
		{
			// Passes the caller's table through unchanged, so a null table reaches BiLogger as
			// null.
			reportEvent("game_play", info);
		}
		
		public static void reportGamePause(Hashtable info)
		{
			reportEvent("game_pause", info);
		}
		
		public static void reportGameFinish(Hashtable info)
		{
			reportEvent("game_finish", info);
		}
	}
}
