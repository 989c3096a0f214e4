using System.Reflection;
using Newtonsoft.Json;

namespace Ixvelor
{
	public static class JsonExtension
	{
		public static string ToJson(this object obj, bool prettyPrint = false)
		{
			return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None);
		}

		/// <summary>
		/// A parse failure is thrown as a TargetInvocationException with the parser's message in
		/// Data["JsonError"].
		/// </summary>
		public static T ToObj<T>(this string json)
		{
			try
			{
				return JsonConvert.DeserializeObject<T>(json);
			}
			catch (JsonException e)
			{
				var error = new TargetInvocationException(e);
				error.Data["JsonError"] = e.Message;
				throw error;
			}
		}
	}
}
