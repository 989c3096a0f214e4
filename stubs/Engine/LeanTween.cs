// Stand-in for the LeanTween plug-in: delayed calls on the frame clock.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum LeanTweenType
{
	linear
}

public static class LeanTween
{
	static readonly List<KeyValuePair<float, Action>> calls = new List<KeyValuePair<float, Action>>();

	/// <summary>
	/// Returns void here, while LeanTween's delayedCall returns an LTDescr.
	/// </summary>
	public static void delayedCall(float delayTime, Action callback)
	{
		calls.Add(new KeyValuePair<float, Action>(Time.time + delayTime, callback));
	}

	internal static void Tick()
	{
		var due = calls.Where(c => c.Key <= Time.time + 1e-4f).OrderBy(c => c.Key).ToArray();
		foreach (var c in due)
		{
			calls.Remove(c);
			try
			{
				c.Value();
			}
			catch (Exception e)
			{
				UnityEngine.Debug.Log(e);
			}
		}
	}

	internal static void Clear()
	{
		calls.Clear();
	}
}
