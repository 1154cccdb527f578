// Stand-in for the game server behind api.php: starts it and serves until standard input closes or Ctrl+C.
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = GameServer.DefaultPort;
			string dataDir = GameServer.DefaultDataDir;
			bool maintenance = false;
			bool notices = false;
			bool promotions = false;
			bool cellBoard = false;
			bool grants = false;
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--port":
						port = int.Parse(args[++i]);
						break;
					case "--data":
						dataDir = args[++i];
						break;
					case "--maintenance":
						maintenance = true;
						break;
					case "--notices":
						notices = true;
						break;
					case "--promotions":
						promotions = true;
						break;
					case "--cellboard":
						cellBoard = true;
						break;
					case "--grants":
						grants = true;
						break;
					default:
						Console.Error.WriteLine("usage: GameServer [--port N] [--data DIR] [--maintenance] [--notices] [--promotions] [--cellboard] [--grants]");
						return 2;
				}
			}

			GameServer server = new GameServer(dataDir, port);
			server.Maintenance |= maintenance;
			server.Notices |= notices;
			if (promotions)
			{
				server.AddPromotions();
			}
			if (cellBoard)
			{
				server.AddCellBoard();
			}
			if (grants)
			{
				server.AddCellBoardGrants();
			}
			server.Start();

			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (sender, e) =>
			{
				e.Cancel = true;
				stop.Set();
			};
			Thread stdin = new Thread(() =>
			{
				while (Console.In.ReadLine() != null)
				{
				}
				stop.Set();
			});
			stdin.IsBackground = true;
			stdin.Start();

			stop.WaitOne();
			server.Stop();
			return 0;
		}
	}
}
