using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in and the game's singletons are process-wide, as in a Unity player.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	static class Setup
	{
		// The repository holding this file, wherever the build put the tests.
		public static readonly string Repo = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(ThisFile()), "..", ".."));

		static string ThisFile([System.Runtime.CompilerServices.CallerFilePath] string path = "") { return path; }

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
	}
}
