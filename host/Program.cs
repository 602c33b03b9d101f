// The host example's console: starts the game server stand-in (unless --server names one), starts
// the game at its Logo scene, then reads one typed command a line from standard input.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace GameHost
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string repo = FindRepo();
			string run = Path.Combine(repo, "run");
			string server = null;
			string serverArgs = "";
			int port = 8470;
			for (int i = 0; i < args.Length; ++i)
			{
				switch (args[i])
				{
				case "--run": run = Path.GetFullPath(args[++i]); break;
				case "--server": server = args[++i]; break;
				case "--port": port = int.Parse(args[++i]); break;
				case "--server-args": serverArgs = args[++i]; break;
				}
			}
			Directory.CreateDirectory(run);
			Process serverProcess = null;
			if (server == null)
			{
				serverProcess = StartServer(port, Path.Combine(repo, "data"), Path.Combine(run, "server-state"), serverArgs.Split(' ', StringSplitOptions.RemoveEmptyEntries));
				server = "http://127.0.0.1:" + port + "/";
			}
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", server);
			try
			{
				Host host = new Host(run, Path.Combine(repo, "data"));
				host.Start();
				host.Frames(1);
				string line;
				while (!UnityEngine.EngineHost.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
				{
					try
					{
						Console.Write(host.Execute(line));
					}
					catch (ArgumentException e)
					{
						Console.WriteLine("error: " + e.Message);
					}
					Console.Out.Flush();
				}
			}
			finally
			{
				// A request still under way (the logout on quitting) is answered, and so saved, first.
				for (int waited = 0; UnityEngine.EngineHost.PendingRequests > 0 && waited < 5000; waited += 10)
					System.Threading.Thread.Sleep(10);
				if (serverProcess != null && !serverProcess.HasExited)
					serverProcess.Kill();
			}
			return 0;
		}

		// The game server stand-in, built beside the host, with its extra settings; returns once it
		// listens. What it prints (each request and reply) goes to server.log beside its state folder.
		public static Process StartServer(int port, string data, string state, params string[] extra)
		{
			Directory.CreateDirectory(state);
			StreamWriter log = new StreamWriter(Path.Combine(state, "..", "server.log"), true) { AutoFlush = true };
			ProcessStartInfo info = new ProcessStartInfo("dotnet");
			info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "GameServer.dll"));
			foreach (string arg in new[] { port.ToString(), "--data", data, "--state", state }.Concat(extra))
				info.ArgumentList.Add(arg);
			info.RedirectStandardOutput = true;
			Process p = Process.Start(info);
			// Its first line says it listens. (Probing the port with a connection could connect the
			// probe to itself on this machine's loopback and take the port from the server.)
			System.Threading.ManualResetEventSlim listening = new System.Threading.ManualResetEventSlim();
			p.OutputDataReceived += (sender, e) =>
			{
				listening.Set();
				if (e.Data != null)
					lock (log) log.WriteLine(e.Data);
			};
			p.BeginOutputReadLine();
			listening.Wait(20000);
			return p;
		}

		// The folder holding Game.sln, above the working folder or the program.
		public static string FindRepo()
		{
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			{
				for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					if (File.Exists(Path.Combine(dir.FullName, "Game.sln")))
						return dir.FullName;
				}
			}
			return Directory.GetCurrentDirectory();
		}
	}
}
