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

	/// <summary>
	/// Starts the example for commands sent one at a time, each answer read before the next is sent.
	/// </summary>
	public static Session Start(string dataDir) {
		return new Session(dataDir);
	}

	public class Session : IDisposable {
		Process p;
		public System.Text.StringBuilder all = new System.Text.StringBuilder();

		public Session(string dataDir) {
			ProcessStartInfo info = new ProcessStartInfo("dotnet") {
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				UseShellExecute = false,
				WorkingDirectory = dataDir
			};
			info.ArgumentList.Add(typeof(Host).Assembly.Location);
			info.ArgumentList.Add(dataDir);
			p = Process.Start(info);
		}

		/// <summary>
		/// Sends the commands and returns what they printed (an unknown command marks the end).
		/// </summary>
		public string Send(params string[] commands) {
			p.StandardInput.Write(string.Join("\n", commands) + "\nend-of-commands\n");
			p.StandardInput.Flush();
			System.Text.StringBuilder got = new System.Text.StringBuilder();
			string line;
			while ((line = p.StandardOutput.ReadLine()) != null && line != "unknown command: end-of-commands") {
				got.AppendLine(line);
			}
			all.Append(got);
			return got.ToString();
		}

		/// <summary>
		/// The map of the last show: rows far to near, the player at the middle (row 5, column 5).
		/// </summary>
		public string[] Map() {
			string[] lines = Send("show").Split('\n');
			return lines.Length > 12 ? lines[(lines.Length - 12)..(lines.Length - 1)] : new string[0];
		}

		public void Dispose() {
			p.StandardInput.Write("quit\n");
			p.StandardInput.Close();
			p.WaitForExit(60000);
			p.Dispose();
		}
	}

	/// <summary>
	/// The saved state's JSON.
	/// </summary>
	public static string State(string dataDir) {
		return File.ReadAllText(Path.Combine(dataDir, "userstate.json"));
	}

	/// <summary>
	/// A timer text such as 1:28 in seconds.
	/// </summary>
	public static int Seconds(string timer) {
		string[] parts = timer.Split(':');
		return int.Parse(parts[0]) * 60 + int.Parse(parts[1]);
	}

	public static void SaveState(string dataDir, string json) {
		File.WriteAllText(Path.Combine(dataDir, "userstate.json"), json);
	}
}
