/*
 * Holds one BI event with its id, fields and a Util.unixTime creation stamp, and renders it as
 * JSON with newlines removed so it fits on one line.
 */
using System.Collections;

namespace Ixvelor.Bi
{
	public class BiEvent
	{
		public string eventId;
		public Hashtable eventValue;
		public long eventTime;
		
		public BiEvent()
		{
		}
		
		public BiEvent(string id, Hashtable value)
		{
			eventId = id;
			eventValue = value;
			eventTime = Util.unixTime;
		}
		
		public string ToOneLine()
		{
			string ret = JsonExtension.ToJson(this, false);
			return ret.Replace("\n", string.Empty);
		}
	}
}
