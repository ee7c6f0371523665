using System;
using System.IO;
using Xunit;

public class CrossPromotionDebugTests {
	// A data folder one level down, so an id that climbs out of it lands in the test's own folder.
	static string DataDir(string root) {
		string dir = Path.Combine(root, "data");
		Directory.CreateDirectory(dir);
		return dir;
	}

	static string Feed(string root, string name, string json) {
		string path = Path.Combine(root, name);
		File.WriteAllText(path, json);
		return new Uri(path).AbsoluteUri;
	}

	[Fact]
	public void FeedIsCachedShownAndOpenedWhileBadFeedsAndImagesShowNoPopup() {
		string root = ExampleRun.NewDataDir();
		File.WriteAllBytes(Path.Combine(root, "a.png"), new byte[] { 1, 2, 3 });
		string img = new Uri(Path.Combine(root, "a.png")).AbsoluteUri;
		string good = Feed(root, "cross.json", "{\"games\":[{\"id\":\"a\",\"img\":\"" + img + "\",\"href\":\"https://a.test/a\"},"
			+ "{\"id\":\"x/../../evil\",\"img\":\"" + img + "\",\"href\":\"https://a.test/evil\"},"
			+ "{\"id\":\"c\",\"img\":\"" + img + "\"}]}");
		string data = DataDir(root);
		string output = ExampleRun.RunWithFeed(data, good, "seed 1", "wait 0.2", "show", "click CrossPromo", "show");
		Assert.Equal(File.ReadAllText(Path.Combine(root, "cross.json")), File.ReadAllText(Path.Combine(data, "cp.json")));
		Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(data, "cp_a")));
		Assert.Contains("log: CrossPromotion: Invalid image id x/../../evil. Skipping.", output);
		Assert.False(File.Exists(Path.Combine(root, "evil")));
		// A game without "href" is kept; the others are still shown.
		Assert.True(File.Exists(Path.Combine(data, "cp_c")));
		Assert.DoesNotContain("Exception", output);
		string[] shows = output.Split("== MainMenu");
		Assert.Contains("MoreGames:", shows[1]);
		Assert.Contains("CrossPromo: [image]", shows[1]);
		Assert.Contains("log: open url https://a.test/a", shows[1]);
		Assert.DoesNotContain("MoreGames:", shows[2]);

		// The next start shows the cached feed at once, even when the feed can't be read.
		string missing = new Uri(Path.Combine(root, "missing.json")).AbsoluteUri;
		output = ExampleRun.RunWithFeed(data, missing, "show", "click CrossPromo", "wait 0.2");
		Assert.Contains("log: Parsed stored json", output);
		Assert.DoesNotContain("Exception", output);
		// The first frame picks one of the two shown games before any seed can be typed.
		Assert.Matches("(?m)^log: open url (https://a.test/a)?$", output);
		Assert.Contains("log: Error loading cross promotion file", output);

		string bad = Feed(root, "bad.json", "{\"games\":");
		string noImage = Feed(root, "noimage.json", "{\"games\":[{\"id\":\"b\",\"img\":\"" + missing + "\",\"href\":\"https://a.test/b\"}]}");
		foreach (string[] c in new[] { new[] { bad, "log: Error loading cross promotion file" }, new[] { noImage, "log: CrossPromotion: Error loading image b" } }) {
			data = ExampleRun.NewDataDir();
			output = ExampleRun.RunWithFeed(data, c[0], "wait 0.2", "show");
			Assert.Contains(c[1], output);
			Assert.DoesNotContain("MoreGames:", output);
			Assert.False(File.Exists(Path.Combine(data, "cp.json")));
		}
	}

	[Fact]
	public void DebugConsoleShowsTheLastFourSoundLoadingLines() {
		string output = ExampleRun.Run(ExampleRun.NewDataDir(), "click Play", "show").Replace("\r\n", "\n");
		Assert.Contains("Console: Loading soundlava\nLoading soundgameover\nLoading soundstep_grass\nLoading soundflip\n", output);
	}
}
