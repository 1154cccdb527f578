// The Unity player's part: starts the game, then runs commands from standard input or a script.
using System;
using System.IO;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			// Parsing runs before anything is built, so an unknown option throws with the list of
			// valid options and no game is started.
			Options options = Options.Parse(args);
			Game game = new Game(options, Console.Out);
			game.Start();
			// With --script the commands are read from that file; otherwise they come from
			// standard input. Either way, reading ends at end of input.
			TextReader input = options.Script != null ? new StreamReader(options.Script) : Console.In;
			string line;
			while ((line = input.ReadLine()) != null)
			{
				// A false result from Run stops reading. Stop still runs after the loop in both
				// cases.
				if (!game.Run(line))
				{
					break;
				}
			}
			game.Stop();
			return 0;
		}
	}

	public class Options
	{
		public string Server = "127.0.0.1";
		public string Script;
		public string DataPath = Path.Combine(Path.GetTempPath(), "program-player");
		public bool AsyncLogin;
		public bool Fresh;
		public string Scene;

		public static Options Parse(string[] args)
		{
			Options options = new Options();
			// An option that takes a value advances i past it. For example, {"--scene", "Map",
			// "--fresh"} sets Scene to "Map" and then Fresh.
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
				case "--server":
					options.Server = args[++i];
					break;
				case "--script":
					options.Script = args[++i];
					break;
				case "--data":
					options.DataPath = args[++i];
					break;
				case "--async-login":
					options.AsyncLogin = true;
					break;
				case "--fresh":
					options.Fresh = true;
					break;
				case "--scene":
					options.Scene = args[++i];
					break;
				default:
					throw new ArgumentException("unknown option " + args[i] + "; options: --server HOST, --script FILE, --data DIR, --async-login, --fresh, --scene NAME");
				}
			}
			return options;
		}
	}
}
