using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static ExampleRun;

/// <summary>
/// GameScene items in a run, played from the start on typed commands. A seed fixes the path; the
/// map marks items U (usable), C (coin), H (hourglass), B (bad luck).
/// </summary>
public class ItemJobsTests {
	/// <summary>
	/// Plays as the character from the start; a path "rls/0.5" is r right, l left, each then a wait (0.6 s
	/// unless given after '/'), s show; other commands go as they are. Returns the output split at each show.
	/// </summary>
	static string[] Play(string character, int seed, params string[] script) {
		string dir = NewDataDir();
		SaveState(dir, "{\"characterId\":\"" + character + "\",\"characters\":[\"frog\",\"" + character + "\"]}");
		List<string> c = new List<string> { "seed " + seed, "click Play", "click OK", "wait 1" };
		foreach (string part in script) {
			Match path = Regex.Match(part, @"^([rls]+)(?:/([\d.]+))?$");
			if (!path.Success) {
				c.Add(part);
				continue;
			}
			string wait = "wait " + (path.Groups[2].Success ? path.Groups[2].Value : "0.6");
			c.AddRange(path.Groups[1].Value.SelectMany(m => m == 's' ? new[] { "show" } : new[] { m == 'r' ? "right" : "left", wait }));
		}
		return Run(dir, c.ToArray()).Split("== GameScene");
	}

	/// <summary>The map row of the player: '@' at index 5.</summary>
	static string Row(string show) {
		return Regex.Match(show, @"^[.A-Za-z]{5}@[.A-Za-z]{5}$", RegexOptions.Multiline).Value;
	}

	[Fact]
	public void CoinAddsOne_TwoWithCatsLuck_HourglassAddsTimeGained() {
		// Seed 12: the hourglass is on the sixth platform, a coin on the eighth.
		foreach (string who in new[] { "frog", "cat" }) {
			string[] shows = Play(who, 12, "rrrrlsrsrrs");
			Assert.InRange(Seconds(LastText(shows[2], "Timer")) - Seconds(LastText(shows[1], "Timer")), 19, 20);
			Assert.Equal("X00", LastText(shows[2], "Coins"));
			Assert.Equal(who == "cat" ? "X02" : "X01", LastText(shows[3], "Coins"));
		}
	}

	[Fact]
	public void BadLuckBlockCrashes_KillsStandingPlayer_MovingOnEscapes() {
		// Seed 5: the bad-luck item is on the nineteenth platform.
		const string PICK = "rrrrrrrrrrrllllrrrl";
		string[] shows = Play("frog", 5, PICK, "wait 1", "show", "wait 3", "show");
		Assert.Contains("badluck.mp3", shows[0]);
		Assert.Contains("crash.mp3", shows[0]);
		Assert.Null(LastText(shows[1], "GameOver"));
		Assert.Equal("Game over", LastText(shows[2], "GameOver"));
		shows = Play("frog", 5, PICK, "llrrr/0.5", "wait 3", "show");
		Assert.Equal(2, Regex.Matches(shows[0], "crash.mp3").Count);
		Assert.Null(LastText(shows[1], "GameOver"));
		Assert.NotNull(LastText(shows[1], "Timer"));
	}

	[Fact]
	public void UsableItem_ButtonAndFirstTooltip_FlipSlowDownFly() {
		// The owl starts with an item. Seed 6, flip: the ice ahead turns to grass; a second flip picked up
		// later shows no tooltip.
		string[] shows = Play("owl", 6, "rrlrs", "click Item", "wait 0.2", "show", "rrrrllls");
		Assert.Equal("Item", LastText(shows[1], "Item"));
		Assert.StartsWith("Flip", LastText(shows[1], "Tooltip"));
		Assert.Equal('i', Row(shows[1])[6]);
		Assert.Null(LastText(shows[2], "Item"));
		Assert.Equal("", LastText(shows[2], "Tooltip"));
		Assert.Equal('g', Row(shows[2])[6]);
		Assert.Equal("Item", LastText(shows[3], "Item"));
		Assert.Equal("", LastText(shows[3], "Tooltip"));
		// Seed 19, slow down: the crumbling platform stood on for 1.5 s holds.
		shows = Play("owl", 19, "rrrrs", "click Item", "r/1.5", "rs");
		Assert.Equal('n', Row(shows[1])[6]);
		Assert.Equal('n', Row(shows[2])[4]);
		Assert.Null(LastText(shows[2], "GameOver"));
		// Seed 2, fly: over the water onto the door, which still opens the next level.
		shows = Play("owl", 2, "rrrrrrlrrllrrrlllrrlrrs", "click Item", "wait 0.5", "rrrs");
		Assert.Equal("gwD", Row(shows[1]).Substring(6, 3));
		Assert.Equal("Level 2", LastText(shows[2], "Level"));
	}
}
