/*
 * Provides editor-only logging helpers. Every method except green(string) carries
 * [Conditional("UNITY_EDITOR")], so outside the editor those calls are removed along with their
 * argument evaluation. The bodies shown here only check their flags and return.
 */
using System.Diagnostics;

using Debug=UnityEngine.Debug;

internal static class Log{
	
	/// <summary>
	/// Defaults to true, and only setVerbose changes it. That call is itself dropped outside the
	/// editor.
	/// </summary>
	private static bool Verbose = true;
	
	[Conditional("UNITY_EDITOR")]
	public static void setVerbose(bool verbose)
	{
		Verbose = verbose;
	}
	
	// Simple logging functions:
	
	[Conditional("UNITY_EDITOR")]
	public static void If(bool b, string s) { if (!b) return; }
	
	[Conditional("UNITY_EDITOR")]
	public static void If(bool b, object o) { if (!b) return; }
	
	[Conditional("UNITY_EDITOR")]
	public static void If(bool b, string f, params object[] o){ if (!b) return; }
	
	/// <summary>
	/// Checks Verbose before doing anything else.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	public static void print(string f, params object[] o) { if (!Verbose) return; }
	
	[Conditional("UNITY_EDITOR")]
	public static void print(string f) { if (!Verbose) return; }
	
	[Conditional("UNITY_EDITOR")]
	public static void color(string c, string s, params object[] o) {  }
	
	[Conditional("UNITY_EDITOR")]
	public static void color(string c, string s) {  }

	[Conditional("UNITY_EDITOR")]
	public static void red(string s) {  }
	
	/// <summary>
	/// This overload has no Conditional attribute, so its calls compile into every build.
	/// </summary>
	public static void green(string s) {  }
	
	[Conditional("UNITY_EDITOR")]
	public static void blue(string s) {  }
	
	[Conditional("UNITY_EDITOR")]
	public static void yellow(string s) {  }
	
	[Conditional("UNITY_EDITOR")]
	public static void orange(string s) {  }

	[Conditional("UNITY_EDITOR")]
	public static void red(string s, params object[] o) {  }
	
	[Conditional("UNITY_EDITOR")]
	public static void green(string s, params object[] o) {  }
	
	[Conditional("UNITY_EDITOR")]
	public static void blue(string s, params object[] o) {  }
	
	[Conditional("UNITY_EDITOR")]
	public static void yellow(string s, params object[] o) {  }
	
	[Conditional("UNITY_EDITOR")]
	public static void orange(string s, params object[] o) {  }
}
