// Stand-in for the game's web server: command line entry that runs GameServer until "quit" or the process is stopped.
using System;

namespace Server
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length < 2)
			{
				Console.Error.WriteLine("usage: Server PORT DATADIR");
				return 1;
			}
			GameServer server = new GameServer(args[1]);
			server.Start(int.Parse(args[0]));
			Console.WriteLine(server.Url);
			string line;
			while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
			{
			}
			// Started in the background, standard input ends at once: keep serving until stopped.
			if (line == null)
				System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
			server.Stop();
			return 0;
		}
	}
}
