// Stand-in for the Neneko plug-in, which tells whether the companion apps are installed on the device: here none is, unless a test says so.
namespace Neneko
{
	public static class Plugin
	{
		public static bool isColonyInstalled;
		public static bool isMinimeInstalled;
	}
}
