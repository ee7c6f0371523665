using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Runs the start (example) as a child process on a data folder, feeding typed commands.
/// </summary>
static class ExampleRun {
	public static string NewDataDir() {
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	public static string Run(string dataDir, params string[] commands) {
		return RunWithFeed(dataDir, null, commands);
	}

	public static string RunWithFeed(string dataDir, string feedUrl, params string[] commands) {
		string dll = typeof(Host).Assembly.Location;
		ProcessStartInfo info = new ProcessStartInfo("dotnet") {
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			UseShellExecute = false,
			WorkingDirectory = dataDir
		};
		info.ArgumentList.Add(dll);
		info.ArgumentList.Add(dataDir);
		if (feedUrl != null) {
			info.ArgumentList.Add(feedUrl);
		}
		using (Process p = Process.Start(info)) {
			System.Threading.Tasks.Task<string> err = p.StandardError.ReadToEndAsync();
			System.Threading.Tasks.Task<string> output = p.StandardOutput.ReadToEndAsync();
			p.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
			p.StandardInput.Close();
			Assert.True(p.WaitForExit(120000), "the example did not stop");
			return output.Result + err.Result;
		}
	}

	/// <summary>
	/// The last value printed for a Text object in the output of show.
	/// </summary>
	public static string LastText(string output, string objectName) {
		MatchCollection m = Regex.Matches(output, "^" + Regex.Escape(objectName) + ": (.*)$", RegexOptions.Multiline);
		return m.Count > 0 ? m[m.Count - 1].Groups[1].Value : null;
	}

	public static void SaveState(string dataDir, string json) {
		File.WriteAllText(Path.Combine(dataDir, "userstate.json"), json);
	}
}
