/*
 * Drives the example's main menu through ExampleRun: each test starts on a fresh data folder, may
 * write userstate.json first, runs a list of typed commands and reads the captured output.
 * Splitting that output at "== " cuts it into one piece per show, with piece 0 holding whatever
 * came before the first show, and LastText picks the newest value a show printed for a named
 * object. The saved JSON is then checked for what was spent, unlocked or chosen. One test starts a
 * second run on the same folder to read what the first run left behind.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static ExampleRun;

/// <summary>
/// MainMenu carousel, play, claw machine, watched ads, worlds, settings and leaderboard, each run from
/// the start on typed commands.
/// </summary>
public class MenuJobsTests {
	[Fact]
	public void Swipe_ShowsNextCharacterLocked_TapOpensDetails_BackReturns() {
		string dir = NewDataDir();
		string o = Run(dir, "swipe -150", "show", "tap", "show", "click Back", "swipe -150", "show");
		string[] shows = o.Split("== ");
		Assert.Contains("Name: Penguin", shows[1]);
		Assert.Contains("Play: Locked", shows[1]);
		Assert.Contains("Select: Unlock it in the machine to play", shows[1]);
		Assert.Contains("CharacterName: Penguin", shows[2]);
		Assert.Contains("Skill: Steady on ice and water", shows[2]);
		Assert.Contains("Description: Slides", shows[2]);
		// LastText here reads the whole output: the swipe of -150 after Back lands on Cat, one
		// beyond Penguin, so the carousel stayed where the first swipe left it.
		Assert.Equal("Cat", LastText(o, "Name"));
		Assert.Null(LastText(shows[3], "CharacterName"));
	}

	[Fact]
	public void Play_LockedStaysInMenu_UnlockedStartsGameWithThatCharacter() {
		string dir = NewDataDir();
		SaveState(dir, "{\"characters\":[\"frog\",\"owl\"],\"tutorials\":[0,1]}");
		// The owl (sixth) starts every run with an item: the Item button shows only when it is played.
		string o = Run(dir, "swipe -150", "click Play", "show", "swipe -290", "swipe -290", "click Play", "wait 1", "show");
		string[] shows = o.Split("== ");
		// Penguin is not among the saved characters, so Play leaves the menu in place.
		Assert.StartsWith("MainMenu", shows[1]);
		Assert.StartsWith("GameScene", shows[2]);
		Assert.Equal("Item", LastText(shows[2], "Item"));
	}

	[Fact]
	public void Machine_FirstDrawIsOwl_SpendsUnlocksSelectsSaves_TooFewCoinsSpendsNothing() {
		string dir = NewDataDir();
		SaveState(dir, "{\"coins\":350}");
		string o = Run(dir, "click Machine", "click OK", "click Buy", "wait 8", "show", "click Back", "show", "click Machine", "click Buy", "show");
		Assert.Contains("event characterUnlocked {character=owl}", o);
		Assert.Contains("CharacterName: Owl", o);
		Assert.Equal("Owl", LastText(o, "Name"));
		// 350 less the 200 the first draw cost leaves 150, short of a second draw, so the last Buy
		// spends nothing and shows the message.
		Assert.Equal("150", LastText(o, "Coins"));
		Assert.Equal("Not enough coins", LastText(o, "Message"));
		string state = State(dir);
		Assert.Contains("\"coins\":150", state);
		Assert.Contains("\"characterId\":\"owl\"", state);
		Assert.Contains("\"characters\":[\"frog\",\"owl\"]", state);
	}

	[Fact]
	public void Machine_LaterDrawsFollowDrawRate() {
		string dir = NewDataDir();
		SaveState(dir, "{\"coins\":5000,\"tutorials\":[1]}");
		string[] draw = { "click Machine", "click Buy", "wait 8", "show", "click Back" };
		string o = Run(dir, new[] { "seed 7" }.Concat(Enumerable.Repeat(draw, 6).SelectMany(d => d)).ToArray());
		string[] drawn = Regex.Matches(o, "^CharacterName: (.*)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();
		// The same seeded draws Range(0, 36) picks, walked through the drawRates 10, 8, 6, 5, 3, 4.
		string[] names = { "Frog", "Penguin", "Cat", "Mole", "Dragon", "Owl" };
		int[] rates = { 10, 8, 6, 5, 3, 4 };
		Random r = new Random(7);
		string[] expected = new string[6];
		for (int i = 0; i < 6; i++) {
			// Walks the weights: a draw of 20 passes Frog (20-10=10) and Penguin (10-8=2), then
			// stops at Cat because 2 < 6.
			int w = r.Next(0, 36), c = 0;
			while (w >= rates[c]) {
				w -= rates[c++];
			}
			expected[i] = names[c];
		}
		Assert.Equal(expected, drawn);
		// Six draws at 200 each: 5000 - 1200 = 3800.
		Assert.Contains("\"coins\":3800", State(dir));
	}

	[Fact]
	public void WatchAds_MenuAndShop_GrantTwentyCoinsSavedAndButtonsReturn() {
		string dir = NewDataDir();
		string o = Run(dir, "click WatchAds", "wait 1", "show", "click OK", "show", "click Shop", "click WatchAdsShop", "wait 1", "show");
		string[] shows = o.Split("== ");
		Assert.Equal("X20", LastText(shows[1], "CoinsAmount"));
		Assert.Equal("20", LastText(shows[1], "Coins"));
		Assert.Equal("X20", LastText(shows[2], "WatchAds"));
		// Each watched ad adds 20: 20 after the menu one, 40 after the shop one.
		Assert.Equal("40", LastText(shows[3], "Coins"));
		Assert.Equal("X20", LastText(shows[3], "WatchAdsShop"));
		Assert.Contains("\"coins\":40", State(dir));
	}

	[Fact]
	public void Worlds_ShowRulesAndPrices_BuyUnlocks_TooFewCoinsShowsPopup() {
		string dir = NewDataDir();
		SaveState(dir, "{\"coins\":600}");
		string o = Run(dir, "click Worlds", "show", "click X500", "show", "click OK", "click X1500", "show");
		string[] shows = o.Split("== ");
		Assert.Contains("World: Meadow\nStatus: Unlocked\nWorld: Desert\nRule: Reach level 3\nWorld: Snow\nRule: Jump 100 platforms\nWorld: Volcano\nBuyWorld: X500", shows[1]);
		Assert.Contains("World: Volcano\nStatus: Unlocked", shows[2]);
		Assert.Equal("Volcano", LastText(shows[2], "WorldName"));
		// 600 less the 500 for Volcano; the 1500 world then costs more than the 100 left, so the
		// balance holds.
		Assert.Equal("100", LastText(shows[2], "Coins"));
		Assert.Equal("Not enough coins", LastText(shows[3], "Message"));
		Assert.Equal("100", LastText(shows[3], "Coins"));
		// Meadow stays at index 0 and Volcano, fourth in the list, is added as 3.
		Assert.Contains("\"worlds\":[0,3]", State(dir));
	}

	[Fact]
	public void Settings_AudioMutes_ShadowsLabel_SpanishKeptOnNextStart() {
		string dir = NewDataDir();
		string o = Run(dir, "click Settings", "show", "click Audio", "click Shadows", "show", "click Back", "click WatchAds", "wait 1", "click OK", "click Settings", "click Español");
		string[] shows = o.Split("== ");
		Assert.Contains("Shadows: Shadows: ON\nLanguage: English\nLanguage: Español", shows[1]);
		Assert.Equal("Shadows: OFF", LastText(shows[2], "Shadows"));
		// Audio was clicked before the ad, so its coin sound plays at volume 0.
		Assert.Contains("play sound SoundFX/coins.mp3 volume 0\n", o);
		// A second start on the same folder reads the saved language and shows Spanish labels.
		o = Run(dir, "show");
		Assert.Equal("Jugar", LastText(o, "Play"));
		Assert.Equal("Tienda", LastText(o, "Shop"));
	}

	[Fact]
	public void Leaderboard_ShowsScoreSentAtDeath() {
		string dir = NewDataDir();
		string o = Run(dir, "click Leaderboard", "click Play", "click OK", "wait 1", "left", "wait 3", "click Menu", "wait 2", "click Leaderboard");
		// The leaderboard is opened before any run, then again after a run that died at once.
		Assert.Contains("log: leaderboard: no scores", o);
		Assert.Contains("log: leaderboard: YOUR_LEADERBOARD_ID best 1", o);
	}
}
