// Stand-in for the game server behind api.php.
using System;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Console.WriteLine("server: not written yet");
			return 0;
		}
	}
}
