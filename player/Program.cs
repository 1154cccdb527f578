using System;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Console.WriteLine("player: the game's scenes are not built yet");
			return 0;
		}
	}
}
