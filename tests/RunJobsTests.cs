/*
 * Plays the game scene through ExampleRun with typed commands, with a seed fixing the layout where
 * the path matters. Jumps turns a letter path into moves with waits, DIE falls off at the start,
 * and Map lifts the eleven-column map rows from a show so that two moments can be compared. Output
 * is split at scene headers or at "log: Score " to look at one show or one death at a time. The
 * saved userstate.json is then read for coins, best level, worlds and audio.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static ExampleRun;

/// <summary>
/// GameScene pause, death, resurrection, restart and menu, share and rate, audio and Facebook coins, and
/// app pause, each run from the start on typed commands.
/// </summary>
public class RunJobsTests {
	/// <summary>
	/// Tutorial 0 is saved as seen; runs on this state send no click OK after Play.
	/// </summary>
	const string NO_TUTORIAL = "{\"tutorials\":[0]}";
	// Falls off the start platform: the first platform always spawns to its right.
	static readonly string[] DIE = { "left", "wait 3" };

	/// <summary>Jumps after `seed 12`: r right, l left, w a 3 s wait at a door.</summary>
	static IEnumerable<string> Jumps(string path) {
		// Each move is followed by 0.6 s to land; a 'w' adds only a wait.
		return path.SelectMany(c => c == 'w' ? new[] { "wait 3" } : new[] { c == 'r' ? "right" : "left", "wait 0.6" });
	}

	static string Map(string show) {
		// Takes every line of exactly eleven map characters, so the whole grid of one show is
		// compared.
		return string.Join("\n", Regex.Matches(show, @"^[.@A-Za-z]{11}$", RegexOptions.Multiline).Select(m => m.Value));
	}

	[Fact]
	public void Pause_StopsTimerAndPlatforms_ResumeGoesOn() {
		string dir = NewDataDir();
		SaveState(dir, NO_TUTORIAL);
		string o = Run(dir, "seed 1", "click Play", "wait 1", "right", "wait 1", "show", "click Pause", "show", "wait 30", "click Resume", "show", "wait 4", "show");
		string[] shows = o.Split("== GameScene");
		Assert.Equal("Paused", LastText(shows[2], "Paused"));
		Assert.Null(LastText(shows[2], "Timer"));
		// Thirty seconds paused leave the timer and the map as they were, so both stood still.
		Assert.Equal(LastText(shows[1], "Timer"), LastText(shows[3], "Timer"));
		Assert.Equal(Map(shows[1]), Map(shows[3]));
		// The timer counts down once play resumes.
		Assert.True(Seconds(LastText(shows[4], "Timer")) < Seconds(LastText(shows[3], "Timer")));
	}

	[Fact]
	public void Death_ShowsRun_UnlocksWorldByLevel_BanksCoins_SendsScore() {
		string dir = NewDataDir();
		SaveState(dir, "{\"coins\":5,\"tutorials\":[0]}");
		List<string> c = new List<string> { "seed 12", "click Play", "wait 1" };
		c.AddRange(Jumps("rrrrlrrrrrrrrllllrrllllllrrrrrrrrllrlllllrrrlrrrrlllrlrrrrw"));
		c.AddRange(new[] { "left", "wait 3", "show", "click Menu", "show" });
		string o = Run(dir, c.ToArray());
		string[] shows = o.Split("== ");
		Assert.Equal("You reached level 3", LastText(shows[1], "FinalLevel"));
		Assert.Equal("X03", LastText(shows[1], "FinalCoins"));
		Assert.Equal("Platforms jumped: 57", LastText(shows[1], "PlatformsJumped"));
		Assert.Equal("New best!", LastText(shows[1], "NewBest"));
		Assert.Contains("log: Score 57 sent to", o);
		Assert.Equal("Desert", LastText(shows[2], "WorldName"));
		// 5 saved coins plus the 3 collected make 8, and best holds the level reached.
		Assert.Contains("\"coins\":8,\"best\":3,", State(dir));
		// Desert, whose rule is reaching level 3, joins Meadow.
		Assert.Contains("\"worlds\":[0,1]", State(dir));
		// Time out: the platform stood on falls, no tile is crossed; the score sent is the count shown.
		dir = NewDataDir();
		SaveState(dir, NO_TUTORIAL);
		o = Run(dir, "seed 1", "click Play", "wait 1", "right", "wait 0.6", "right", "wait 0.6", "right", "wait 200", "show");
		Assert.Equal("Platforms jumped: 3", LastText(o, "PlatformsJumped"));
		Assert.Contains("log: Score 3 sent to", o);
	}

	[Fact]
	public void WatchAd_ResurrectsStandingWith15s_CoinsBankedOnce_RestartSkipsReadyInterstitial() {
		string dir = NewDataDir();
		SaveState(dir, NO_TUTORIAL);
		// The second death requests an interstitial (rate 2); the run there collects one coin.
		List<string> c = new List<string> { "click Play", "wait 1", "left", "wait 3", "seed 12", "click Restart", "wait 1" };
		c.AddRange(Jumps("rrrrlrrr"));
		c.AddRange(new[] { "show", "left", "wait 3", "show", "click WatchAd", "wait 3", "show", "left", "wait 1", "show", "right", "wait 3", "show", "click Restart", "wait 1", "show" });
		string o = Run(dir, c.ToArray());
		string[] shows = o.Split("== GameScene");
		Assert.Equal("X01", LastText(shows[2], "FinalCoins"));
		Assert.NotNull(LastText(shows[2], "WatchAd"));
		Assert.Contains("fyber: interstitial available", o);
		Assert.Null(LastText(shows[3], "GameOver"));
		// Resurrection gives time back: at least 12 s above the timer shown before that death.
		Assert.True(Seconds(LastText(shows[3], "Timer")) >= Seconds(LastText(shows[1], "Timer")) + 12);
		Assert.Single(Regex.Matches(o, "log: facebook event watchedAdForExtraLife "));
		Assert.Single(Regex.Matches(o, "log: deltadna event watchedAdForExtraLife "));
		// Still playing after a jump from the platform it was put back on.
		Assert.Null(LastText(shows[4], "GameOver"));
		Assert.Equal("Game over", LastText(shows[5], "GameOver"));
		Assert.Null(LastText(shows[5], "NewBest"));
		// The one coin of the resurrected run is saved once, though the run ended twice.
		Assert.Contains("\"coins\":1,", State(dir));
		Assert.DoesNotContain("interstitial started", o);
		// Restart begins a run with no coins carried over.
		Assert.Equal("X00", LastText(shows[6], "Coins"));
	}

	[Fact]
	public void RestartAndMenu_GoThroughInterstitialEverySecondDeath_PurchaserStraight() {
		List<string> c = new List<string> { "click Play", "wait 1" };
		foreach (string next in new[] { "Restart", "Restart", "Restart", "Menu" }) {
			c.AddRange(DIE);
			c.AddRange(new[] { "click " + next, "wait 1" });
		}
		c.Add("show");
		string dir = NewDataDir();
		SaveState(dir, NO_TUTORIAL);
		// Each piece after a score log covers one death and what its button led to.
		string[] deaths = Run(dir, c.ToArray()).Split("log: Score ");
		// Interstitials come on the second and fourth deaths only, and the fourth still reaches
		// the menu.
		Assert.DoesNotContain("interstitial", deaths[1]);
		Assert.Contains("fyber: interstitial requested", deaths[2]);
		Assert.Contains("watchedInterstitialAd", deaths[2]);
		Assert.DoesNotContain("interstitial", deaths[3]);
		Assert.Contains("watchedInterstitialAd", deaths[4]);
		Assert.Contains("== MainMenu", deaths[4]);
		dir = NewDataDir();
		// With a saved purchase no interstitial starts, yet Restart and Menu still go through.
		SaveState(dir, "{\"purchase\":true,\"tutorials\":[0]}");
		string o = Run(dir, c.ToArray());
		Assert.DoesNotContain("Exception", o);
		Assert.DoesNotContain("interstitial started", o);
		Assert.Contains("== MainMenu", o);
	}

	[Fact]
	public void Share_HandsLocalizedMessageAndScreenshot_RateOpensStore() {
		string dir = NewDataDir();
		SaveState(dir, "{\"tutorials\":[0],\"language\":34}");
		string o = Run(dir, "seed 1", "click Play", "wait 1", "right", "wait 0.6", "right", "wait 0.6", "left", "wait 3", "click Share", "click Rate");
		// Two jumps before the fall give the 2 in the shared message.
		Assert.Contains("log: share: ¡He saltado 2 plataformas! ¿Puedes superarlo? https://play.google.com/store/apps/details?id=", o);
		// The screenshot is written into the data folder, which is also the working directory.
		Assert.Contains("| file " + Path.Combine(dir, "screenshot.png") + " (exists) |", o);
		Assert.Contains("log: open url market://details?id=", o);
	}

	[Fact]
	public void AudioTogglesVolume_FacebookAddsCoinsWithPopupAndSaves() {
		string dir = NewDataDir();
		SaveState(dir, "{\"coins\":7,\"tutorials\":[0]}");
		string o = Run(dir, "seed 1", "click Play", "wait 1", "click Audio", "right", "wait 0.6", "click Audio", "right", "wait 0.6", "click Audio", "left", "wait 3", "click Facebook", "show");
		string[] steps = Regex.Matches(o, @"step_grass\.mp3 volume (\S+)").Select(m => m.Groups[1].Value).ToArray();
		// The first click mutes, so the first step sound plays at 0; the second click restores it,
		// and the third mutes again for the game over.
		Assert.Equal("0", steps[0]);
		Assert.NotEqual("0", steps[1]);
		Assert.Contains("gameover.mp3 volume 0\n", o);
		Assert.Equal("X50", LastText(o, "CoinsAmount"));
		// 7 saved coins plus the 50 from Facebook.
		Assert.Contains("\"coins\":57,", State(dir));
		Assert.Contains("\"audio\":false", State(dir));
	}

	[Fact]
	public void AppPauseAndResume_ReachAdSdk_InMenuAndGame() {
		string dir = NewDataDir();
		SaveState(dir, NO_TUTORIAL);
		string[] scenes = Run(dir, "pause", "resume", "click Play", "show", "pause", "resume").Split("== GameScene");
		// One GameScene header splits the output into a menu part and a game part, and each part
		// must hold its pause and resume logs.
		Assert.Equal(2, scenes.Length);
		foreach (string scene in scenes) {
			Assert.Contains("log: ad sdk paused", scene);
			Assert.Contains("log: ad sdk resumed", scene);
		}
	}
}
