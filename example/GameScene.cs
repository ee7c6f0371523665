// The GameScene built from blank placeholders: systems, lights, the player on its start platform, the
// game logic with its prefabs, share and Facebook rewards, and the run's canvas (main, pause, death and
// tutorial screens), wired as the scripts expect.
using UnityEngine;
using UnityEngine.UI;
using static Parts;

/// <summary>
/// Calling Build creates the run's objects as fresh root or child GameObjects and fills their
/// scripts' fields and listeners. It returns nothing, so every link between the objects is made
/// here by assignment.
/// </summary>
public static class GameScene {
	public const int FACEBOOK_COINS = 50;

	/// <summary>
	/// Prefabs.Make must have filled the static prefab fields before this runs, since
	/// Prefabs.characters[0] and the other prefab fields are read below.
	/// </summary>
	public static void Build () {
		// The returned LocalizationSupport is not kept here. Only the main menu passes it on, to
		// its language selector.
		Localization();
		Obj("AudioCenter").AddComponent<AudioCenter>();
		// Started before the run's scripts so their sound loading lines reach its console.
		DebugUI debug = Obj("DebugUI").AddComponent<DebugUI>();
		Obj("PauseHandler").AddComponent<PauseHandler>();
		// Lights returns a parent holding a sun and a fill light, and that parent is handed to
		// GameLogic as lightsContainer below.
		GameObject lights = Lights();

		// Made before GameLogic so its Start (which picks the character) runs first.
		GameObject player = Obj("Player");
		player.tag = "GameController";
		// The player starts at the same height as the start platform's top.
		player.transform.position = new Vector3(0, -1, 0);
		CharacterController body = player.AddComponent<CharacterController>();
		// With center 0.5 and height 1, the capsule spans from 0 to 1 in local y. Its feet are
		// therefore at the object's origin, y = -1, on the platform.
		body.center = new Vector3(0, 0.5f, 0);
		body.height = 1;
		body.radius = 0.3f;
		body.stepOffset = 0.3f;
		PlayerController controller = player.AddComponent<PlayerController>();
		// Character is an active empty child, while Wings starts inactive.
		controller.character = Obj("Character", player.transform);
		controller.wings = Obj("Wings", player.transform, false);
		controller.lavaSound = Clip("lava");
		controller.gameOverSound = Clip("gameover");
		// The fallback is the first prefab, the Frog built with UserState.STARTER_CHARACTER.
		controller.fallbackCharacter = Prefabs.characters[0];

		// The start platform: its top is at y = -1, where GameLogic starts the path.
		Prefabs.Platform("StartPlatform", null, PlatformDescriptor.TerrainType.Grass, true).transform.position = new Vector3(0, -1, 0);

		// GameLogic receives prefab references, not scene copies. The prefabs sit under
		// Host.Holder, an inactive root kept across loads, so these references outlive each scene
		// load.
		GameLogic logic = Obj("GameLogic").AddComponent<GameLogic>();
		// This is the eight-prefab array from Prefabs.Make, while the door and the start platform
		// get their own fields.
		logic.platforms = Prefabs.platforms;
		logic.doorPlatform = Prefabs.door;
		logic.startPlatform = Prefabs.startPlatform;
		logic.randomItem = Prefabs.randomItem;
		logic.badItem = Prefabs.badItem;
		logic.coinItem = Prefabs.coin;
		logic.hourglassItem = Prefabs.hourglass;
		logic.enemyBlock = Prefabs.crashingBlock;
		logic.rock = Prefabs.rock;
		logic.flipSound = Clip("flip");
		// It is made inactive as a root object rather than under the canvas.
		logic.speedParticles = Obj("SpeedParticles", null, false);
		logic.speedParticles.AddComponent<ParticleSystem>();
		logic.bgColors = new Color[] { new Color(0.6f, 0.8f, 1f), new Color(1f, 0.85f, 0.6f), new Color(0.85f, 0.95f, 1f), new Color(1f, 0.6f, 0.5f) };
		logic.lightsContainer = lights;

		NativeShare share = Obj("NativeShare").AddComponent<NativeShare>();
		FacebookCoinRewarder facebook = Obj("FacebookCoinRewarder").AddComponent<FacebookCoinRewarder>();
		facebook.coinsSound = Clip("coins");

		// Canvas is a plain root object, and no Canvas component is added to it here.
		Transform canvas = Obj("Canvas").transform;
		BackgroundController background = Obj("Background", canvas).AddComponent<BackgroundController>();
		background.back = Obj("BackImage", background.transform).AddComponent<Image>();
		background.front = Obj("FrontImage", background.transform).AddComponent<Image>();
		logic.bgController = background;

		// Main is the one panel that begins active, while the pause, death and tutorial panels
		// start inactive.
		Transform main = Panel("Main", canvas, true);
		logic.mainScreen = main.gameObject;
		logic.timer = Animated(Label("Timer", main, string.Empty));
		logic.levelText = Animated(Label("Level", main, string.Empty));
		// The timer and level labels start empty and the coin label reads "X00". Animated adds an
		// Animator to each.
		logic.coinText = Animated(Label("Coins", main, "X00"));
		// The label "Item" is not localized, so it gets no LocalizationComponent. WithImage adds
		// an Image to the button.
		logic.itemButton = WithImage(Btn("Item", main, "Item", logic.UseItem, false));
		logic.itemButton.gameObject.AddComponent<Animator>();
		logic.itemButton.gameObject.SetActive(false);
		// These three blank sprites are named in the same order as the tooltip's description keys
		// below: slow, fly, flip.
		logic.itemSprites = new Sprite[] { new Sprite { name = "SlowDown" }, new Sprite { name = "Fly" }, new Sprite { name = "Flip" } };
		logic.durationImage = Obj("Duration", main, false).AddComponent<Image>();
		TutorialTooltip tooltip = Label("Tooltip", main, string.Empty).gameObject.AddComponent<TutorialTooltip>();
		tooltip.itemDescriptions = new string[] { "ITEM_SLOW", "ITEM_FLY", "ITEM_FLIP" };
		logic.tutorialTooltip = tooltip;
		Btn("Pause", main, "PAUSE", logic.Pause);
		// OnOff adds an Image and an OnOffButton, and the OnOffButton it returns is stored.
		logic.audioButton = OnOff(Btn("Audio", main, "AUDIO", logic.TriggerAudio));

		Transform pause = Panel("PauseScreen", canvas, false);
		logic.pauseScreen = pause.gameObject;
		Label("Paused", pause, "PAUSED", true);
		Btn("Resume", pause, "RESUME", logic.Resume);
		Btn("Restart", pause, "RESTART", logic.Restart);
		Btn("Menu", pause, "MENU", logic.BackToMenu);
		Btn("Leaderboard", pause, "LEADERBOARD", logic.OpenLeaderboard);

		Transform death = Panel("DeathScreen", canvas, false);
		logic.deathScreen = death.gameObject;
		Label("GameOver", death, "GAME_OVER", true);
		logic.finalLevel = Label("FinalLevel", death, string.Empty);
		// isBestLevel holds the label's GameObject rather than its Text.
		logic.isBestLevel = Label("NewBest", death, "NEW_BEST", true).gameObject;
		logic.finalCoinsTexts = Label("FinalCoins", death, string.Empty);
		logic.platformsJumped = Label("PlatformsJumped", death, string.Empty);
		// Shown once a rewarded video is ready.
		logic.watchAddButton = Btn("WatchAd", death, "WATCH_AD", logic.WatchAdForResurrection);
		logic.watchAddButton.gameObject.SetActive(false);
		Btn("Restart", death, "RESTART", logic.Restart);
		Btn("Menu", death, "MENU", logic.BackToMenu);
		// The lambda captures the local share, so the button calls ShareDeath with this scene's
		// NativeShare.
		Btn("Share", death, "SHARE", () => logic.ShareDeath(share));
		Btn("Rate", death, "RATE", logic.OpenAppRating);
		Btn("Leaderboard", death, "LEADERBOARD", logic.OpenLeaderboard);
		Btn("Facebook", death, "FACEBOOK", () => facebook.GetCoins(FACEBOOK_COINS));
		// With a null ok, the popup's OK button only hides it. As a child of the death panel, it
		// can only be seen while that panel is active.
		facebook.coinsScreen = Popup("CoinsPopup", death, "COINS_GOT", null);
		facebook.coinsText = Label("CoinsAmount", facebook.coinsScreen.transform, string.Empty);

		Transform tutorial = Panel("TutorialScreen", canvas, false);
		logic.tutorialScreen = tutorial.gameObject;
		Label("Message", tutorial, "TUTORIAL", true);
		Btn("OK", tutorial, "OK", logic.CloseTutorial);

		// The console label is a direct child of the canvas and outside every panel, so switching
		// screens never hides it.
		debug.consoleText = Label("Console", canvas, string.Empty);
	}
}
