// Stand-in for the Everyplay gameplay recorder (a device feature): it only keeps whether it records.
using System;

public static class Everyplay
{
	static bool recording;

	public static void StartRecording()
	{
		recording = true;
		Console.WriteLine("[everyplay] recording");
	}

	public static bool IsRecording() => recording;
}
