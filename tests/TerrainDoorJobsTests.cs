using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xunit;

/// <summary>
/// Terrains with character abilities, and doors, played through the example kept open as a
/// child process, so each jump can be chosen from the map that `show` prints.
/// </summary>
public class TerrainDoorJobsTests {
	sealed class Play : IDisposable {
		readonly Process p;

		/// <summary>Starts a run with the character selected and the tutorial done, on a seed.</summary>
		public Play (string character, int seed) {
			string dir = ExampleRun.NewDataDir();
			ExampleRun.SaveState(dir, "{\"characterId\":\"" + character + "\",\"characters\":[\"" + character + "\"],\"tutorials\":[0]}");
			ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false, WorkingDirectory = dir };
			info.ArgumentList.Add(typeof(Host).Assembly.Location);
			info.ArgumentList.Add(dir);
			p = Process.Start(info);
			Task.Delay(60000).ContinueWith(t => { try { p.Kill(); } catch (Exception) { } });
			Do("seed " + seed, "click Play", "wait 1");
		}

		/// <summary>Runs the commands and returns their output (read up to the answer to an unknown marker).</summary>
		public string Do (params string[] commands) {
			p.StandardInput.Write(string.Join("\n", commands) + "\nend\n");
			p.StandardInput.Flush();
			StringBuilder output = new StringBuilder();
			for (string line = p.StandardOutput.ReadLine(); line != "unknown command: end"; line = p.StandardOutput.ReadLine()) {
				Assert.True(line != null, "the example stopped: " + output);
				output.AppendLine(line);
			}
			return output.ToString();
		}

		public string Show (params string[] commands) {
			return Do(commands.Append("show").ToArray());
		}

		/// <summary>The map rows printed by show after the commands; row 5, column 5 is the player.</summary>
		public string[] Map (params string[] commands) {
			return Rows(Show(commands));
		}

		public bool Dead (params string[] commands) {
			return Show(commands).Contains("GameOver:");
		}

		/// <summary>
		/// Follows the path (the safest tile first at a fork) until the next tile shows one of want where
		/// ok allows it, and returns the jump onto it.
		/// </summary>
		public string To (string want, Func<string[], string, bool> ok = null) {
			string[] m = Map();
			for (int i = 0; i < 100; i++) {
				foreach (string d in new string[] { "right", "left" }) {
					if (want.IndexOf(Ahead(m, d)) >= 0 && (ok == null || ok(m, d))) {
						return d;
					}
				}
				const string safe = "gCHUBDmnqwilR.";
				string o = Show(safe.IndexOf(m[4][5]) < safe.IndexOf(m[5][6]) ? "left" : "right", "wait 0.6");
				Assert.False(o.Contains("GameOver:"), "died on the way to " + want);
				m = Rows(o);
			}
			throw new Exception("no " + want + " on the way");
		}

		public void Dispose () {
			try {
				p.StandardInput.Write("quit\n");
				p.StandardInput.Close();
			} catch (Exception) {
			}
			if (!p.WaitForExit(10000)) {
				p.Kill();
			}
		}
	}

	static string[] Rows (string output) {
		string[] lines = output.TrimEnd().Split('\n');
		return lines.Skip(lines.Length - 11).ToArray();
	}

	/// <summary>
	/// Four characters each walk their seed's path to the terrains that tell their abilities apart.
	/// </summary>
	[Fact]
	public void TerrainsActOnTheCharacters () {
		Parallel.Invoke(() => {
			using (Play frog = new Play("frog", 98)) {
				string d = frog.To("R");
				Assert.Equal('R', Ahead(frog.Map(d, "wait 1"), d));
				Assert.False(frog.Dead(frog.To("m"), "wait 3"), "mud broke under the frog");
				// Water reached by a right jump carries the frog back onto the tile it came from.
				d = frog.To("w", (m, j) => j == "right");
				Assert.Equal('w', frog.Map(d, "wait 1")[5][6]);
				Assert.False(frog.Dead(frog.To("l"), "wait 2.2"), "lava killed before two seconds");
				Assert.True(frog.Dead("wait 0.5"), "lava did not kill");
			}
		}, () => {
			using (Play dragon = new Play("dragon", 46)) {
				string d = dragon.To("R");
				Assert.NotEqual('R', Ahead(dragon.Map(d, "wait 1"), d));
				Assert.False(dragon.Dead(dragon.To("l"), "wait 3"), "lava killed the immune dragon");
				Assert.True(dragon.Dead(dragon.To("m"), "wait 3"), "mud held the dragon");
			}
		}, () => {
			using (Play penguin = new Play("penguin", 16)) {
				Assert.False(penguin.Dead(penguin.To("n"), "wait 3"), "a crumbling platform fell under the penguin");
				// Water reached upward with nothing behind: stopped, it carries the penguin slowly enough to
				// jump on after half a second (unstopped, it is off the tile by then).
				string on = Path(penguin.Map(penguin.To("w", (m, j) => j == "left" && m[4][4] == '.'), "wait 1"));
				Assert.False(penguin.Dead(on, "wait 1.5"), "the water was not stopped");
				Assert.True(penguin.Dead(penguin.To("i", (m, j) => m[4][6] == '.'), "wait 2.5"), "ice did not slide the penguin off");
			}
		}, () => {
			using (Play owl = new Play("owl", 76)) {
				// With its first item (slow down on this seed) in use, quicksand holds the owl for two taps;
				// the third gets it out.
				string on = Path(owl.Map("click Item", owl.To("q"), "wait 0.6"));
				Assert.NotEqual('q', Behind(owl.Map(on, on, "wait 0.6"), on));
				Assert.Equal('q', Behind(owl.Map(on, "wait 0.6"), on));
				owl.Do("wait 4");
				Assert.True(owl.Dead(owl.To("n"), "wait 3"), "a crumbling platform held the owl");
			}
		});
	}

	/// <summary>
	/// A stopped tile (the penguin on water) runs its animations and flowing texture at their own speed once
	/// restored (the end of a slow-down).
	/// </summary>
	[Fact]
	public void StoppedTileRestoresItsOwnSpeeds () {
		PlatformDescriptor water = new UnityEngine.GameObject("Water").AddComponent<PlatformDescriptor>();
		UnityEngine.Animator animator = water.gameObject.AddComponent<UnityEngine.Animator>();
		TextureMoving flow = water.gameObject.AddComponent<TextureMoving>();
		water.StopPlatform();
		Assert.Equal(0.25f, flow.speed);
		water.RestoreSpeed();
		Assert.Equal(1f, animator.speed);
		Assert.Equal(0.5f, flow.speed);
	}

	/// <summary>
	/// The fork at the level's end has a door on each branch; landing on one drops the rest, adds a
	/// level and timeGainedPerLevel (5 s, less the jump's drain), and the path goes on from the door.
	/// </summary>
	[Fact]
	public void DoorOpensTheNextLevel () {
		using (Play play = new Play("frog", 36)) {
			string d = play.To("D");
			string before = play.Show();
			Assert.Equal(2, string.Concat(Rows(before)).Count(c => c == 'D'));
			string after = play.Show(d, "wait 1");
			Assert.Equal("Level 1", ExampleRun.LastText(before, "Level"));
			Assert.Equal("Level 2", ExampleRun.LastText(after, "Level"));
			Assert.InRange(Seconds(after) - Seconds(before), 4, 5);
			Assert.DoesNotContain('D', string.Concat(Rows(after)));
			string on = Path(Rows(after));
			string o = play.Show(on, "wait 2");
			Assert.Equal('D', Behind(Rows(o), on));
			Assert.DoesNotContain("GameOver:", o);
		}
	}

	static int Seconds (string output) {
		return ExampleRun.Seconds(ExampleRun.LastText(output, "Timer"));
	}

	static char Ahead (string[] m, string jump) {
		return jump == "right" ? m[5][6] : m[4][5];
	}

	static char Behind (string[] m, string jump) {
		return jump == "right" ? m[5][4] : m[6][5];
	}

	/// <summary>The jump along a single path.</summary>
	static string Path (string[] m) {
		return m[5][6] != '.' ? "right" : "left";
	}
}
