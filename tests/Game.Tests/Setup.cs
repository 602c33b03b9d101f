using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The engine stand-in and the game's singletons are process-wide, as in a Unity player.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	static class Setup
	{
		// Each EngineHost.Reset stands for a new player process: the static fields of the game and of
		// its libraries go back to the values their initializers gave them.
		static readonly List<KeyValuePair<FieldInfo, object>> s_statics = new List<KeyValuePair<FieldInfo, object>>();

		[ModuleInitializer]
		internal static void Init()
		{
			foreach (string name in new[] { "Game", "NGUI", "Plugins" })
				foreach (Type t in Assembly.Load(name).GetTypes())
				{
					if (t.IsGenericTypeDefinition)
						continue;
					RuntimeHelpers.RunClassConstructor(t.TypeHandle);
					foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsLiteral && !f.IsInitOnly)
							s_statics.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
				}
			EngineHost.AfterReset = () => s_statics.ForEach(kv => kv.Key.SetValue(null, kv.Value));
		}

		// The repository holding this file, wherever the build put the tests.
		public static readonly string Repo = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(ThisFile()), "..", ".."));

		static string ThisFile([System.Runtime.CompilerServices.CallerFilePath] string path = "") { return path; }

		// The game server stand-in for a test's run, on a free port. A port that the system hands out
		// again while the last server's connections still hold it can't be bound: then another.
		public static System.Diagnostics.Process StartServer(string run, out string url, params string[] extra)
		{
			while (true)
			{
				System.Net.Sockets.TcpListener free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
				free.Start();
				int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
				free.Stop();
				System.Diagnostics.Process server = GameHost.Program.StartServer(port, Path.Combine(Repo, "data"), Path.Combine(run, "server-state"), extra);
				url = "http://127.0.0.1:" + port + "/";
				if (!server.HasExited)
					return server;
			}
		}

		// A fresh run folder whose cache holds the resource patch, as the title's patch step leaves it.
		public static string PatchedRunFolder()
		{
			string run = Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName());
			EngineHost.Reset();
			EngineHost.RunFolder = run;
			EngineHost.DataFolder = Path.Combine(Repo, "data");
			string cache = Application.temporaryCachePath;
			foreach (string file in Directory.GetFiles(Path.Combine(Repo, "data", "Patch")))
				File.Copy(file, Path.Combine(cache, Path.GetFileName(file)), true);
			return run;
		}

		// A patched run folder whose tables are loaded, as the title's loading step leaves them.
		public static void LoadedTables()
		{
			PatchedRunFolder();
			InfoManager.Instance.Clear();
			List<Defines.VoidDelegate> loaders = new List<Defines.VoidDelegate>();
			InfoManager.Instance.GetLoadingFuncs(ref loaders);
			foreach (Defines.VoidDelegate load in loaders)
				load();
		}
	}
}
