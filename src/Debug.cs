/*
 * Replaces UnityEngine.Debug for code that can see this global class. The two properties pass
 * straight through to Unity. Every other method carries [Conditional("ENABLE_LOG")], so without
 * that symbol the compiler drops each call and never evaluates its arguments; with the symbol
 * defined, the calls reach these empty bodies.
 */
using System;
using System.Diagnostics;
using UnityEngine;

public class Debug
{
	/// <summary>
	/// Reads and writes go straight to UnityEngine.Debug, so this property works with or without
	/// ENABLE_LOG.
	/// </summary>
	public static bool developerConsoleVisible
	{
		get { return UnityEngine.Debug.developerConsoleVisible; }
		set { UnityEngine.Debug.developerConsoleVisible = value; }
	}

	public static bool isDebugBuild
	{
		get { return UnityEngine.Debug.isDebugBuild; }
	}

	/// <summary>
	/// Each method below needs a void return so that the Conditional attribute can remove its call
	/// sites.
	/// </summary>
	[Conditional("ENABLE_LOG")]
	public static void Break()
	{
	}

	[Conditional("ENABLE_LOG")]
	public static void ClearDeveloperConsole()
	{
	}

	[Conditional("ENABLE_LOG")]
	public static void DebugBreak()
	{
	}

	[Conditional("ENABLE_LOG")]
	public static void DrawLine(Vector3 start, Vector3 end)
	{
	}

	[Conditional("ENABLE_LOG")]
	public static void DrawLine(Vector3 start, Vector3 end, Color color)
	{
	}

	[Conditional("ENABLE_LOG")]
	public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
	{
	}

	[Conditional("ENABLE_LOG")]
	public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest)
	{
	}

	[Conditional("ENABLE_LOG")]
	public static void DrawRay(Vector3 start, Vector3 dir)
	{
	}

	[Conditional("ENABLE_LOG")]
	public static void DrawRay(Vector3 start, Vector3 dir, Color color)
	{
	}

	[Conditional("ENABLE_LOG")]
	public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
	{
	}

	[Conditional("ENABLE_LOG")]
	public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest)
	{
	}

	[Conditional("ENABLE_LOG")]
	public static void Log(object message)
	{
	}

	[Conditional("ENABLE_LOG")]
	public static void Log(object message, UnityEngine.Object context)
	{
	}

	[Conditional("ENABLE_LOG")]
	public static void LogError(object message)
	{
	}

	[Conditional("ENABLE_LOG")]
	public static void LogError(object message, UnityEngine.Object context)
	{
	}

	[Conditional("ENABLE_LOG")]
	public static void LogException(System.Exception exception)
	{
	}

	[Conditional("ENABLE_LOG")]
	public static void LogException(System.Exception exception, UnityEngine.Object context)
	{
	}

	[Conditional("ENABLE_LOG")]
	public static void LogWarning(object message)
	{
	}

	[Conditional("ENABLE_LOG")]
	public static void LogWarning(object message, UnityEngine.Object context)
	{
	}
}
