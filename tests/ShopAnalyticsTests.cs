/*
 * Checks the example game's shop: a failed buy, a paid buy that grants coins and reaches both
 * analytics services, and a rewarded video event. The scripted tests read named element texts from
 * printed output, while the paid test drives Host and Engine directly to inspect UserState and
 * capture engine logs.
 */
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[Collection("engine")]
public class ShopAnalyticsTests {
	/// <summary>
	/// Counts whole lines equal to line; the Multiline anchors stop a longer line that merely
	/// contains it from counting, so "once each" below is exact.
	/// </summary>
	static int Count(string output, string line) {
		return Regex.Matches(output, "^" + Regex.Escape(line) + "$", RegexOptions.Multiline).Count;
	}

	[Fact]
	public void UnpaidBuyShowsLoadingThenFailureRestoresPriceAndBuysAgain() {
		string output = ExampleRun.Run(ExampleRun.NewDataDir(), "click Shop", "show", "click Pack1000", "show",
			"wait 0.1", "show", "click OK", "click Pack1000", "wait 0.1", "show", "click Restore");
		// Each show prints a == MainMenu header, so piece 1 is the shop as opened, piece 2 follows
		// the tap on Pack1000 and piece 3 follows the failure; piece 0 is everything before the
		// first show.
		string[] shows = output.Split("== MainMenu");
		Assert.Equal("", ExampleRun.LastText(shows[1], "Pack1000"));
		Assert.Equal("Loading...", ExampleRun.LastText(shows[2], "Pack1000"));
		Assert.Equal("The purchase could not be completed", ExampleRun.LastText(shows[3], "Message"));
		Assert.Equal("", ExampleRun.LastText(shows[3], "Pack1000"));
		Assert.Equal(2, Regex.Matches(output, "OnPurchaseFailed: FAIL. Product: 'coins_1000'").Count);
		Assert.Equal("0", ExampleRun.LastText(output, "Coins"));
		Assert.Contains("log: RestorePurchases FAIL. Not supported on this platform. Current = Android", output);
	}

	[Fact]
	public void PaidBuyGrantsCoinsMarksPurchaserAndLogsToBothAnalytics() {
		StringWriter output = new StringWriter();
		System.Text.StringBuilder logs = new System.Text.StringBuilder();
		System.Action<string> log = m => logs.AppendLine(m);
		Host.Setup(ExampleRun.NewDataDir(), null);
		// Clears the cached state so UserState.current is read from the new data directory rather
		// than carried over from an earlier test.
		typeof(UserState).GetField("loaded", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		StandardPurchasingModule.PayInTests(true);
		Engine.LogReceived += log;
		try {
			Engine.Load("MainMenu");
			Host.Frame();
			Host.Execute("click Shop", output);
			Host.Execute("click Pack3000", output);
			Host.Execute("wait 0.2", output);
			Host.Execute("show", output);
		} finally {
			// Undone in finally so a failing step leaves no log handler or paid mode behind for
			// later tests in the engine collection.
			Engine.LogReceived -= log;
			StandardPurchasingModule.PayInTests(false);
		}
		Assert.Equal(3000, UserState.current.coins);
		Assert.True(UserState.current.purchase);
		Assert.Equal("3000", ExampleRun.LastText(output.ToString(), "Coins"));
		Assert.Equal("X3000", ExampleRun.LastText(output.ToString(), "CoinsAmount"));
		Assert.Single(Regex.Matches(logs.ToString(), "facebook purchase 0 \\{productId=coins_3000, "));
		Assert.Single(Regex.Matches(logs.ToString(), "deltadna transaction IAP - coins_3000 \\{transactionType=PURCHASE, "));
	}

	[Fact]
	public void RewardedVideoEventReachesFacebookAndDeltaDnaOnceEach() {
		string output = ExampleRun.Run(ExampleRun.NewDataDir(), "click WatchAds", "wait 1");
		Assert.Equal(1, Count(output, "log: facebook event watchedAdForCoins {}"));
		Assert.Equal(1, Count(output, "log: deltadna event watchedAdForCoins {}"));
	}
}
