// Stand-in game server: the command line start. The port comes from --port, else the environment
// variable GAME_SERVER_PORT, else 5443.
using System;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			string port = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
			int i = Array.IndexOf(args, "--port");
			if (i >= 0 && i + 1 < args.Length)
			{
				port = args[i + 1];
			}
			string url = Host.Start(string.IsNullOrEmpty(port) ? 5443 : int.Parse(port));
			Console.WriteLine("Game server on " + url + "  (GAME_API_URL=" + url + "api/game/)");
			Host.WaitForShutdown();
		}
	}
}
