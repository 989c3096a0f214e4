/*
 * Wraps strings in Unity rich-text tags. The one-argument tag form gives "<b>s</b>", and the
 * two-argument form gives, for example, size("x", 14) → "<size=14>x</size>".
 */
using UnityEngine;


public static class RichText
{
	// Functions to easily decorate strings using the
	// Unity 4.2+ Rich Text Markup System.
	
	public static string color(string s, string t){ return tag(s, "color", t); }
	/// <summary>
	/// The Color overload turns the colour into text through Util.colorToHex before building the
	/// same color tag.
	/// </summary>
	public static string color(string s, Color c){ return tag(s, "color", Util.colorToHex(c)); }
	public static string bold(string s) { return tag(s, "b"); }
	public static string italic(string s) { return tag(s, "i"); }
	public static string size(string s, int sz) { return tag(s, "size", sz); }
	
	private static string tag(string s, string t) { return string.Format("<{1}>{0}</{1}>", s, t); }
	private static string tag(string s, string t, object v){ return string.Format("<{1}={2}>{0}</{1}>", s, t, v); }
	
	/// <summary>
	/// The named colours use the string overload, so red("hi") gives
	/// "&lt;color=red&gt;hi&lt;/color&gt;".
	/// </summary>
	public static string red(string s) { return color(s, "red"); }
	public static string blue(string s) { return color(s, "blue"); }
	public static string green(string s) { return color(s, "green"); }
	public static string yellow(string s) { return color(s, "yellow"); }
}
