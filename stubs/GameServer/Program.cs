// Stand-in for the game's server: runs Server on the port in args[0] (default 8080) until Ctrl+C.
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			var port = args.Length > 0 ? int.Parse(args[0]) : 8080;
			var server = new Server(port);
			server.Start();
			Console.WriteLine("GameServer listening on http://127.0.0.1:" + port + " and ws://127.0.0.1:" + port + "/");
			var stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (sender, e) =>
			{
				e.Cancel = true;
				stop.Set();
			};
			stop.WaitOne();
			server.Stop();
		}
	}
}
