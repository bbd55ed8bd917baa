using System;
using System.Diagnostics;
using System.IO;

// Tests that call the game in-process share its static state (save folder, PlayerPrefs, singletons): they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	// Runs the start (host/) in its own process, as the README's start command does, and returns what it printed.
	public static class HostRun
	{
		public static string Run(float seconds, string keys = "", int pads = 0, string testState = "", string saveDir = null, string publishing = "")
		{
			saveDir = saveDir ?? NewSaveDir();
			ProcessStartInfo psi = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
			psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
			psi.ArgumentList.Add(seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
			psi.ArgumentList.Add(keys);
			psi.ArgumentList.Add(pads.ToString());
			psi.ArgumentList.Add(testState);
			psi.ArgumentList.Add(saveDir);
			psi.ArgumentList.Add(publishing);
			using (Process p = Process.Start(psi))
			{
				var err = p.StandardError.ReadToEndAsync();
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				return output + err.Result;
			}
		}

		public static string NewSaveDir()
		{
			string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		// Builds the start's scene for a test state in this process, as the start does, on a fresh save folder, and runs it for some frames.
		public static void BuildScene(string testState, int frames)
		{
			UnityEngine.Application.persistentDataPath = NewSaveDir();
			Host.Scene.Build(testState);
			for (int frame = 0; frame < frames; frame++) UnityEngine.EngineLoop.Step(Host.Program.frameTime);
		}
	}
}
