// The MainMenu scene built from blank placeholders: the systems (localization, sound, ads, cross-promotion,
// pause, debug console), the lights, the character carousel, the claw machine and the menu canvas, wired as
// the scripts expect.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using static Parts;
using WorldType = PlatformDescriptor.WorldType;
using RuleType = WorldRuleBehaviour.RuleType;

/// <summary>
/// Calling Build creates the menu's objects and links the carousel, the claw machine, the store and
/// the screens to MainMenu through fields and UnityEvent listeners.
/// </summary>
public static class MainMenuScene {
	/// <summary>
	/// These are seven localization keys. The sprite loop below makes one sprite per entry, naming
	/// sprite i after (WorldType)i.
	/// </summary>
	public static readonly string[] WORLD_NAMES = {
		"WORLD_GRASS", "WORLD_DESERT", "WORLD_SNOW", "WORLD_FIRE", "WORLD_BEACH", "WORLD_PLUMBER", "WORLD_UNDERWATER"
	};
	/// <summary>
	/// Each amount becomes one store button with product id "coins_" plus the amount, for example
	/// "coins_3000".
	/// </summary>
	public static readonly int[] COIN_PACKS = { 1000, 3000, 10000 };

	public static void Build () {
		// The localization object is kept so it can be handed to the language selector in the
		// settings.
		LocalizationSupport localization = Localization();
		Obj("AudioCenter").AddComponent<AudioCenter>();
		// Started before the menu so the sound loading lines reach its console.
		DebugUI debug = Obj("DebugUI").AddComponent<DebugUI>();
		FyberController ads = Obj("Fyber").AddComponent<FyberController>();
		ads.androidAppId = "ANDROID_APP_ID";
		ads.iosAppId = "IOS_APP_ID";
		ads.androidSecurityToken = "ANDROID_SECURITY_TOKEN";
		ads.iosSecurityToken = "IOS_SECURITY_TOKEN";
		ads.interstitialRate = 2;
		CrossPromotion cross = Obj("CrossPromotion").AddComponent<CrossPromotion>();
		// The feed address is overridden only when the start was given one; otherwise the script's
		// own feedUrl is left as it was.
		if (Host.FeedUrl != null) {
			cross.feedUrl = Host.FeedUrl;
		}
		Obj("PauseHandler").AddComponent<PauseHandler>();
		GameObject lights = Lights();

		// An empty root object is given to the carousel as its platform.
		GameObject menuPlatform = Obj("MenuPlatform");
		CharacterSelection selection = Obj("CharacterSelection").AddComponent<CharacterSelection>();
		selection.charactersObject = Obj("Characters", selection.transform);
		selection.menuPlatform = menuPlatform;
		selection.availableCharacters = Prefabs.characters;
		selection.lockedMaterial = new Material();
		// The event is created here because AddListener on a null field would throw; listeners are
		// attached below.
		selection.onClick = new UnityEvent();

		// The claw machine is built inactive. Its parts are empty children, and MainMenu gets the
		// machine as a GameObject.
		RandomCharacter machine = Obj("ClawMachine", null, false).AddComponent<RandomCharacter>();
		machine.machine = Obj("Body", machine.transform);
		machine.arm = Obj("Arm", machine.transform);
		machine.hook = Obj("Hook", machine.transform);
		machine.characterContainer = Obj("Container", machine.transform);
		machine.characterSelect = selection;
		machine.onFinish = new UnityEvent();

		Transform canvas = Obj("Canvas").transform;
		// MainMenu is placed on the canvas object itself.
		MainMenu menu = canvas.gameObject.AddComponent<MainMenu>();
		menu.onClick = new UnityEvent();
		menu.characterSelection = selection.gameObject;
		menu.machine = machine.gameObject;
		menu.lightsContainer = lights;
		menu.coinsSound = Clip("coins");
		menu.coinParticle = Prefabs.coinParticles;
		// The carousel's tap opens the details; the machine starts on a paid Buy and shows the draw.
		selection.onClick.AddListener(menu.SwitchToDetails);
		menu.onClick.AddListener(machine.Use);
		machine.onFinish.AddListener(menu.SwitchToDetails);

		// The coin display is a direct child of the canvas, outside the switched panels.
		menu.coinDisplay = Obj("CoinDisplay", canvas);
		menu.coinAmount = Label("Coins", menu.coinDisplay.transform, "0");

		Transform main = Panel("Main", canvas, true);
		menu.mainScreen = main.gameObject;
		menu.bestLevel = Label("Best", main, string.Empty);
		menu.selectMessage = Label("Select", main, string.Empty);
		// The carousel's name label lives on the main screen, while the details panel has its own
		// nameText below.
		selection.characterName = Label("Name", main, string.Empty);
		Btn("Shop", main, "SHOP", menu.SwitchToShop);
		Btn("Worlds", main, "WORLDS", menu.SwitchToWorlds);
		Btn("Settings", main, "SETTINGS", menu.SwitchToSettings);
		Btn("Machine", main, "MACHINE", menu.SwitchToRandomCharacter);
		Btn("Leaderboard", main, "LEADERBOARD", menu.OpenLeaderboard);
		// "X20" is not localized. The field stores the button's GameObject.
		menu.watchAdsButton = Btn("WatchAds", main, "X20", menu.WatchAds, false).gameObject;
		// The variable is declared first so the lambda can refer to the popup it is passed to. The
		// lambda reads the variable on click, after the assignment.
		GameObject machineTutorial = null;
		// Because ok is given, OK hides this popup and then opens the machine screen, replacing
		// the default hide-only action.
		machineTutorial = Popup("MachineTutorial1", main, "MACHINE_TUTORIAL_1", () => {
			machineTutorial.SetActive(false);
			menu.SwitchToRandomCharacter();
		});
		menu.machineTutorial1 = machineTutorial;

		// Outside the switched screens: the menu relabels it every frame, which needs it active.
		menu.playButton = WithImage(Btn("Play", canvas, "PLAY_BUTTON", menu.BuyOrPlay));

		// Details starts inactive and holds the carousel's name, skill and description labels.
		Transform details = Panel("Details", canvas, false);
		menu.detailsScreen = details.gameObject;
		selection.nameText = Label("CharacterName", details, string.Empty);
		selection.skillText = Label("Skill", details, string.Empty);
		selection.descriptionText = Label("Description", details, string.Empty);
		Btn("Back", details, "BACK", menu.SwitchToMain);

		// Active at first: the menu's Start reads its video button label, then the store hides it.
		Transform shop = Panel("Shop", canvas, true);
		menu.shopScreen = shop.gameObject;
		// The store component is added to the shop panel itself, next to the pack buttons.
		PurchaseController store = shop.gameObject.AddComponent<PurchaseController>();
		// One button is made per entry, in array order.
		foreach (int coins in COIN_PACKS) {
			CoinPack(shop, coins, menu);
		}
		menu.watchAdsShopButton = Btn("WatchAdsShop", shop, "X20", menu.WatchAds, false).gameObject;
		Btn("Restore", shop, "RESTORE", store.RestorePurchases);
		Btn("Back", shop, "BACK", menu.SwitchToMain);

		Transform settings = Panel("Settings", canvas, false);
		menu.settingsScreen = settings.gameObject;
		menu.audioButton = OnOff(Btn("Audio", settings, "AUDIO", menu.TriggerAudio));
		// The null label means Btn adds no child Text. A separate label is made under the button
		// and stored as shadowsText, and it starts empty.
		Button shadows = Btn("Shadows", settings, null, menu.TriggerShadows);
		menu.shadowsText = Label("Shadows", shadows.transform, string.Empty);
		// The selector gets the localization data and the LanguageButton prefab from Prefabs.
		LanguageSelection languages = Obj("Languages", settings).AddComponent<LanguageSelection>();
		languages.localizationData = localization;
		languages.languageButton = Prefabs.languageButton;
		Btn("Back", settings, "BACK", menu.SwitchToMain);

		Transform random = Panel("Random", canvas, false);
		menu.randomScreen = random.gameObject;
		// This follows the same pattern as Shadows: there is no Btn label, and the empty price
		// label under it is kept as machinePriceText.
		Button buy = Btn("Buy", random, null, menu.BuyRandomCharacter);
		menu.machinePriceText = Label("Buy", buy.transform, string.Empty);
		// The machine receives the buy, coins-buy and back buttons as GameObjects.
		machine.buyButton = buy.gameObject;
		machine.coinsBuyButton = Btn("CoinsBuy", random, "COINS_BUY", menu.SwitchToShop).gameObject;
		machine.backButton = Btn("Back", random, "BACK", menu.SwitchToMain).gameObject;
		menu.machineTutorial2 = Popup("MachineTutorial2", random, "MACHINE_TUTORIAL_2", null);

		Transform worlds = Panel("Worlds", canvas, false);
		menu.worldsScreen = worlds.gameObject;
		// Rule adds its WorldRuleBehaviours to this same panel object, next to the controller.
		WorldsController worldsController = worlds.gameObject.AddComponent<WorldsController>();
		// Six rules are added, none for Grass. Desert unlocks at level 3, Snow after 100 platforms
		// and Fire for a price of 500.
		Rule(worlds, WorldType.Desert, RuleType.Level, 3);
		Rule(worlds, WorldType.Snow, RuleType.Platforms, 100);
		Rule(worlds, WorldType.Fire, RuleType.Price, 500);
		Rule(worlds, WorldType.Beach, RuleType.Level, 6);
		Rule(worlds, WorldType.Plumber, RuleType.Platforms, 250);
		Rule(worlds, WorldType.Underwater, RuleType.Price, 1500);
		// Clone gives the controller its own array, so changes to its entries leave the static
		// WORLD_NAMES as it was.
		worldsController.worldNames = (string[])WORLD_NAMES.Clone();
		worldsController.worldSprites = new Sprite[WORLD_NAMES.Length];
		for (int i = 0; i < WORLD_NAMES.Length; i++) {
			worldsController.worldSprites[i] = new Sprite { name = ((WorldType)i).ToString() };
		}
		GameObject content = Obj("Content", worlds);
		// A RectTransform of 640 by 1440 is added to the list's content object.
		content.AddComponent<RectTransform>().sizeDelta = new Vector2(640, 1440);
		worldsController.content = content;
		worldsController.baseWorldComponent = Prefabs.worldDisplay;
		worldsController.menu = menu;
		// The controller and the menu are linked in both directions.
		menu.worldsController = worldsController;
		Btn("Back", worlds, "BACK", menu.SwitchToMain);

		// OK here runs SwitchToMain instead of only hiding the popup.
		GameObject coinsPopup = Popup("CoinsPopup", canvas, "COINS_GOT", menu.SwitchToMain);
		menu.coinsScreen = coinsPopup;
		menu.coinsText = Label("CoinsAmount", coinsPopup.transform, string.Empty);
		menu.shopFailureScreen = Popup("ShopFailure", canvas, "SHOP_ERROR", null);
		menu.noCoinsPopup = Popup("NoCoins", canvas, "NO_COINS", null);
		// OK runs CheckPopUps instead of hiding the popup.
		GameObject worldPopup = Popup("WorldUnlocked", canvas, "WORLD_UNLOCKED", menu.CheckPopUps);
		menu.worldUnlockedPopup = worldPopup;
		menu.worldUnlockedImage = Obj("WorldImage", worldPopup.transform).AddComponent<Image>();
		menu.worldUnlockedText = Label("WorldName", worldPopup.transform, string.Empty);

		// The popup script stays active; its inactive panel is the RawImage's parent, shown when a game is ready.
		CrossPromotionPopup promotion = Obj("CrossPromotion", canvas).AddComponent<CrossPromotionPopup>();
		// The panel starts inactive under the still-active promotion object.
		Transform promotionPanel = Panel("CrossPromotionPopup", promotion.transform, false);
		Label("MoreGames", promotionPanel, "MORE_GAMES", true);
		// The button has no label; its RawImage becomes the promotion's image.
		Button promotionImage = Btn("CrossPromo", promotionPanel, null, promotion.Click);
		promotion.crossPromotionImage = promotionImage.gameObject.AddComponent<RawImage>();
		// Close hides only the panel, so the CrossPromotionPopup object stays active.
		Btn("Close", promotionPanel, "CLOSE", () => promotionPanel.gameObject.SetActive(false));

		debug.consoleText = Label("Console", canvas, string.Empty);
	}

	/// <summary>
	/// Each call adds one more WorldRuleBehaviour to the worlds panel, so that object ends up
	/// carrying one component per rule.
	/// </summary>
	static void Rule (Transform worlds, WorldType world, RuleType type, int amount) {
		WorldRuleBehaviour rule = worlds.gameObject.AddComponent<WorldRuleBehaviour>();
		rule.world = world;
		rule.ruleType = type;
		rule.amount = amount;
	}

	/// <summary>A store button for a coin pack: its price label, its coins, paid to BuyCoins, failed to the error popup.</summary>
	static void CoinPack (Transform shop, int coins, MainMenu menu) {
		// For 1000 coins, the button and its price label are both named "Pack1000", and the amount
		// label is "Pack1000Coins".
		string name = "Pack" + coins;
		// Btn gets no label and no action. The click listener is added at the end, once the pack
		// exists.
		Button button = Btn(name, shop, null, null);
		PurchaseDescriptor pack = button.gameObject.AddComponent<PurchaseDescriptor>();
		pack.productId = "coins_" + coins;
		// The Google and Apple ids equal the common id, and usesSameId is set to match.
		pack.googleProductId = pack.productId;
		pack.appleProductId = pack.productId;
		// Consumable, as in Unity IAP, lets the same pack be bought again.
		pack.productType = ProductType.Consumable;
		pack.usesSameId = true;
		pack.priceText = Label(name, button.transform, string.Empty);
		// The amount is written as a plain, unlocalized "X1000" style label.
		Label(name + "Coins", button.transform, "X" + coins);
		pack.onPurchaseCompleted = new UnityEvent();
		// The lambda captures this call's coins, so each pack credits its own amount.
		pack.onPurchaseCompleted.AddListener(() => menu.BuyCoins(coins));
		pack.onPurchaseFailed = new UnityEvent();
		pack.onPurchaseFailed.AddListener(menu.ShowShopError);
		button.onClick.AddListener(pack.Buy);
	}
}
