using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
	// One run of the game against the server stand-in, both in this process, driven by the player's commands.
	public sealed class Session : IDisposable
	{
		public readonly GameServer.GameServer Server = new GameServer.GameServer();
		private readonly StringWriter _buffer = new StringWriter();
		public readonly TextWriter Output;
		/// <summary>
		/// A new folder per session, so runs never share cached data.
		/// </summary>
		public readonly string DataPath = Path.Combine(Path.GetTempPath(), "program-tests-" + Guid.NewGuid().ToString("N"));
		private Game _game;

		public Session(bool serverUp = true)
		{
			// Server and game threads write concurrently. Log locks the same synchronized wrapper,
			// so a read cannot interleave with a write.
			Output = TextWriter.Synchronized(_buffer);
			Server.Log = Output;
			if (serverUp)
			{
				// With serverUp false the server is never started, so the game starts with no
				// server answering.
				Server.Start();
			}
		}

		public string Log
		{
			get { lock (Output) { return _buffer.ToString(); } }
		}

		public void Launch(bool asyncLogin = false, string scene = null)
		{
			_game = new Game(new Options { DataPath = DataPath, AsyncLogin = asyncLogin, Scene = scene }, Output);
			_game.Start();
			Host.Logged += Logged;
		}

		public void Run(params string[] commands)
		{
			foreach (string command in commands)
			{
				_game.Run(command);
			}
		}

		/// <summary>
		/// maxFrames bounds the wait. False means the condition never held within it.
		/// </summary>
		public bool RunUntil(Func<bool> condition, int maxFrames = 600)
		{
			return Host.RunUntil(condition, maxFrames);
		}

		public bool InGame()
		{
			return RunUntil(() => Host.CurrentScene == Scenes.GameScene);
		}

		// Quits this run as a person leaves the game: it is paused, then ends once the offline caches that the game writes
		// on threads of its own (on pause, after game-context updates) are written: its data folder has been still for a moment.
		public void Quit()
		{
			_game?.Stop();
			_game = null;
			// After a short pause, waits up to 100 × 20 ms (2 s) for 200 ms without any file
			// change.
			Thread.Sleep(50);
			for (int attempt = 0; attempt < 100 && DateTime.UtcNow - LastWrite() < TimeSpan.FromMilliseconds(200); attempt++)
			{
				Thread.Sleep(20);
			}
		}

		private DateTime LastWrite()
		{
			try
			{
				// Newest write time of any file. An empty folder counts as never written.
				return Directory.GetFiles(DataPath, "*", SearchOption.AllDirectories).Select(File.GetLastWriteTimeUtc).DefaultIfEmpty(DateTime.MinValue).Max();
			}
			catch (DirectoryNotFoundException)
			{
				// A missing folder counts as long still.
				return DateTime.MinValue;
			}
			catch (IOException)
			{
				// A file in use counts as being written now, so the wait goes on.
				return DateTime.UtcNow;
			}
		}

		// Quits this run, then starts the player again as a new process on the same data, runs the commands and returns what it printed.
		public string Relaunch(string arguments, params string[] commands)
		{
			Quit();
			string script = Path.Combine(DataPath, "script.txt");
			// quit is appended so the player process ends after the commands.
			File.WriteAllLines(script, commands.Concat(new[] { "quit" }));
			ProcessStartInfo start = new ProcessStartInfo("dotnet", typeof(Game).Assembly.Location + " --data " + DataPath + " --script " + script + " " + arguments);
			start.RedirectStandardOutput = true;
			start.UseShellExecute = false;
			using (Process player = Process.Start(start))
			{
				// Output is read to its end before waiting. Waiting first could block once the
				// pipe fills.
				string output = player.StandardOutput.ReadToEnd();
				Assert.True(player.WaitForExit(60000));
				return output;
			}
		}

		private void Logged(string message, LogType type)
		{
			Output.WriteLine(message);
		}

		public void Dispose()
		{
			Quit();
			Host.Reset();
			Server.Stop();
			// The game's offline-cache writer threads may still be writing here, and one that finds its folder gone ends the test host: a later session removes it.
			foreach (string earlier in _finished.Where(Directory.Exists))
			{
				try
				{
					Directory.Delete(earlier, true);
				}
				catch (IOException)
				{
				}
			}
			// This folder is deleted by a later session's Dispose. The last session's folder
			// stays.
			_finished.Add(DataPath);
		}

		/// <summary>
		/// Shared across tests. Test parallelization is off, so it is used from one thread at a
		/// time.
		/// </summary>
		private static readonly System.Collections.Generic.List<string> _finished = new System.Collections.Generic.List<string>();
	}
}
