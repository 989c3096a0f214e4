using System;
using UnityEngine;

public static class Util
{
	private static long serverOffset;

	/// <summary>
	/// Milliseconds since the Unix epoch, on the server's clock once SetServerTime has run.
	/// </summary>
	public static long unixTime
	{
		get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + serverOffset; }
	}

	public static void SetServerTime(long ms)
	{
		serverOffset = ms - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
	}

	public static string colorToHex(Color c)
	{
		return "#" + toByte(c.r) + toByte(c.g) + toByte(c.b) + toByte(c.a);
	}

	private static string toByte(float f)
	{
		return ((int)Math.Round(Math.Clamp(f, 0f, 1f) * 255f)).ToString("x2");
	}
}
