using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in and the game's singletons are process-wide, as in a Unity player.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	static class Setup
	{
		public static readonly string Repo = GameHost.Program.FindRepo();

		// A fresh run folder whose cache holds the resource patch, as the title's patch step leaves it.
		public static string PatchedRunFolder()
		{
			string run = Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName());
			EngineHost.RunFolder = run;
			EngineHost.DataFolder = Path.Combine(Repo, "data");
			string cache = Application.temporaryCachePath;
			foreach (string file in Directory.GetFiles(Path.Combine(Repo, "data", "Patch")))
				File.Copy(file, Path.Combine(cache, Path.GetFileName(file)), true);
			return run;
		}
	}
}
