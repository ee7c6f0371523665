/*
 * Runs the example from an empty data directory twice: once to check the menu's default texts and
 * that every service reports starting, once to play a seeded run by reading the map that show
 * prints.
 */
using Xunit;

public class StartJobsTests {
	[Fact]
	public void FreshStartOpensTheMenuInEnglishWithEveryServiceStarted() {
		string output = ExampleRun.Run(ExampleRun.NewDataDir(), "show");
		Assert.Contains("== MainMenu", output);
		Assert.Equal("Welcome!", ExampleRun.LastText(output, "Best"));
		Assert.Equal("0", ExampleRun.LastText(output, "Coins"));
		Assert.Equal("Frog", ExampleRun.LastText(output, "Name"));
		Assert.Equal("Play", ExampleRun.LastText(output, "Play"));
		Assert.Equal("Shop", ExampleRun.LastText(output, "Shop"));
		Assert.Contains("log: Sign-in succeeded", output);
		Assert.Contains("log: Facebook analytics initialized", output);
		Assert.Contains("log: DeltaDNA analytics initialized", output);
		Assert.Contains("log: Fyber initialized", output);
		Assert.Contains("log: OnInitialized: PASS", output);
	}

	[Fact]
	public void RunFollowsThePlatformsAndEndsWhereNoneIs() {
		using (ExampleRun.Session game = ExampleRun.Start(ExampleRun.NewDataDir())) {
			// Seed 5 fixes the platform layout, so the jumps below see the same map on every run.
			string shown = game.Send("seed 5", "click Play", "show");
			Assert.Contains("Tap right or left to jump", shown);
			shown = game.Send("click OK", "wait 1", "show");
			Assert.Equal("Level 1", ExampleRun.LastText(shown, "Level"));
			string timer = ExampleRun.LastText(shown, "Timer");
			for (int jump = 0; jump < 6; jump++) {
				// Row 5, column 5 holds the player; column 6 is the tile a right jump lands on and
				// row 4 the tile a left jump lands on, with '.' meaning no platform.
				string[] map = game.Map();
				Assert.Equal('@', map[5][5]);
				game.Send(map[5][6] != '.' ? "right" : "left", "wait 0.6");
			}
			shown = game.Send("show");
			Assert.NotEqual(timer, ExampleRun.LastText(shown, "Timer"));
			Assert.DoesNotContain("FinalLevel", shown);
			string[] last = game.Map();
			// Jumping onto whichever side is '.' ends the run, which then reports level 1 as the
			// final level.
			Assert.True(last[5][6] == '.' || last[4][5] == '.');
			game.Send(last[5][6] == '.' ? "right" : "left", "wait 3");
			shown = game.Send("show");
			Assert.Equal("You reached level 1", ExampleRun.LastText(shown, "FinalLevel"));
		}
	}
}
