/*
 * Drives the main menu. It switches between menu screens, shows coins and the audio and shadow
 * settings, and starts the game with the selected character. The screen property keeps one tracked
 * screen visible at a time, while each Switch method also toggles overlays such as the coin
 * display, the character selection and the machine. Coin changes go through UserState.current and
 * are shown by UpdateCoins. Rewarded video availability toggles the ad buttons through callbacks.
 * CheckPopUps runs at start and after world purchases to show one queued world-unlock popup or the
 * machine tutorial.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class MainMenu : MonoBehaviour {

	[Header("Global")]
	public GameObject coinDisplay;
	public Text coinAmount;

	[Header("Main")]
	public GameObject mainScreen;
	public Text bestLevel;
	public GameObject characterSelection;
	public Button playButton;
	public GameObject machineTutorial1;
	public Text selectMessage;
	public GameObject noCoinsPopup;
	private string currentId = string.Empty;

	[Header("Random Character")]
	public int machinePrice = 200;

	[Header("Shop")]
	public GameObject shopScreen;

	public GameObject coinsScreen;
	public GameObject shopFailureScreen;

	public Text coinsText;
	public AudioClip coinsSound;

	[Header("Settings")]
	public GameObject settingsScreen;
	public OnOffButton audioButton;
	public Text shadowsText;
	public GameObject lightsContainer;

	public GameObject randomScreen;
	public Text machinePriceText;
	public GameObject machine;
	public GameObject machineTutorial2;

	/// <summary>
	/// Fired by BuyRandomCharacter after the price is paid.
	/// </summary>
	public UnityEvent onClick;

	[Header("Details")]
	public GameObject detailsScreen;

	[Header("WatchAds")]
	public int coinsReward = 20;
	public GameObject watchAdsButton;
	public GameObject watchAdsShopButton;
	public GameObject coinSprite;
	public GameObject coinParticle;

	[Header("Worlds")]
	public GameObject worldUnlockedPopup;
	public Image worldUnlockedImage;
	public Text worldUnlockedText;
	public GameObject worldsScreen;
	public WorldsController worldsController;

	GameObject _screen;
	/// <summary>
	/// Setting screen hides the previously set screen and shows the new one; screens activated
	/// directly elsewhere are not tracked.
	/// </summary>
	GameObject screen {
		set {
			if(_screen) {
				_screen.gameObject.SetActive(false);
			}

			value.SetActive(true);
			this._screen = value;
		}
	}

	void Start () {
		// The ad buttons stay hidden until this request reports a video.
		RequestVideoIfAllowed();

		// Analytics services start only after the leaderboard callback runs.
		LeaderBoardController.Start(delegate () {
			AnalyticsController.Start();
			FacebookAnalytics.Start();
			DeltaDNAAnalytics.Start();
		});

		UpdateCoins();
		UpdateAudio();
		UpdateShadows();

		if (UserState.current.best > 0) {
			// BEST_LEVEL is a format string; with best = 12 its {0} becomes 12. A best of 0 shows
			// the welcome text instead.
			bestLevel.text = String.Format(LocalizationSupport.dictionary["BEST_LEVEL"], UserState.current.best);
		} else {
			bestLevel.text = LocalizationSupport.dictionary["WELCOME"];
		}

		watchAdsButton.GetComponentInChildren<Text>().text = "X"+coinsReward;
		watchAdsShopButton.GetComponentInChildren<Text>().text = "X"+coinsReward;

		machinePriceText.text = "X"+machinePrice;

		// Activates both screens once so their Awake and Start run before first use; each hides
		// itself again (WorldsController in Awake, PurchaseController in Start).
		worldsScreen.SetActive(true);
		shopScreen.SetActive(true);

		this.screen = mainScreen;

		CheckPopUps();

		if (coinsSound) {
			AudioCenter.PrepareClip(coinsSound);
		}
	}

	void Update() {
		// Polls the character selection every frame to keep the play button in step.
		UpdatePlayButton();
	}

	public void SwitchToShop() {
		coinDisplay.SetActive(true);
		machine.SetActive(false);
		characterSelection.SetActive(false);
		coinsScreen.SetActive(false);

		this.screen = shopScreen;
	}

	public void SwitchToWorlds() {
		coinDisplay.SetActive(true);
		characterSelection.SetActive(false);

		this.screen = worldsScreen;
	}

	public void SwitchToMain() {
		// Leaves details mode before the character selection returns on the main screen.
		characterSelection.GetComponent<CharacterSelection>().SetDetailsMode(false);
		machine.SetActive(false);
		coinDisplay.SetActive(true);
		characterSelection.SetActive(true);
		coinsScreen.SetActive(false);

		this.screen = mainScreen;
	}

	public void SwitchToSettings() {
		coinDisplay.SetActive(false);
		characterSelection.SetActive(false);

		this.screen = settingsScreen;
	}

	public void SwitchToRandomCharacter() {
		machine.SetActive(true);
		machine.GetComponent<RandomCharacter>().Reset();
		coinDisplay.SetActive(true);
		characterSelection.SetActive(false);

		this.screen = randomScreen;

		// Shows the second machine tutorial step only until the Machine step is recorded as
		// completed.
		if (!UserState.current.IsTutorialCompleted(UserState.TutorialStep.Machine)) {
			machineTutorial2.SetActive(true);
		}
	}

	public void SwitchToDetails() {
		// Keeps repeated taps from re-entering details mode while it is already shown.
		if (!detailsScreen.activeInHierarchy) {
			coinDisplay.SetActive(true);
			characterSelection.SetActive(true);

			this.screen = detailsScreen;

			characterSelection.GetComponent<CharacterSelection>().SetDetailsMode(true);
		}
	}

	public void BuyOrPlay() {
		CharacterDescriptor currentCharacter = characterSelection.GetComponent<CharacterSelection>().GetCurrentLocalCharacter();

		// Locked characters do nothing here; the play button shows LOCKED for them.
		if (UserState.current.IsCharacterUnlocked(currentCharacter.id)) {
			UserState.character = characterSelection.GetComponent<CharacterSelection>().GetCurrentCharacter();
			UserState.current.characterId = UserState.character.id;

			SceneManager.LoadScene("GameScene");
		}
	}

	public void TriggerAudio() {
		UserState.current.audio = !UserState.current.audio;
		UpdateAudio();
	}

	private void UpdateAudio() {
		audioButton.SetState(UserState.current.audio);
		// Volume 0 mutes all audio through the listener; 1 restores full volume.
		AudioListener.volume = UserState.current.audio ? 1 : 0;
	}

	public void TriggerShadows() {
		UserState.current.shadows = !UserState.current.shadows;
		UpdateShadows();
	}

	private void UpdateShadows() {
		if (UserState.current.shadows) {
			// SHADOWS is a format string filled with the localized ON or OFF word.
			shadowsText.text = String.Format(LocalizationSupport.dictionary["SHADOWS"], LocalizationSupport.dictionary["ON"]);

			// Every Light under lightsContainer gets hard shadows, or none when the setting is
			// off.
			foreach (Light l in lightsContainer.GetComponentsInChildren<Light>()) {
				l.shadows = LightShadows.Hard;
			}
		} else {
			shadowsText.text = String.Format(LocalizationSupport.dictionary["SHADOWS"], LocalizationSupport.dictionary["OFF"]);

			foreach (Light l in lightsContainer.GetComponentsInChildren<Light>()) {
				l.shadows = LightShadows.None;
			}
		}
	}

	private void UpdateCoins() {
		coinAmount.text = UserState.current.coins.ToString();
	}

	public void BuyRandomCharacter() {
		// With 250 coins and price 200 the balance drops to 50 and onClick fires; below 200 the
		// no-coins popup shows instead.
		if (UserState.current.coins >= machinePrice) {
			UserState.current.coins -= machinePrice;
			UpdateCoins();

			onClick.Invoke();
		} else {
			ShowNotEnoughCoins();
		}
	}

	public void UpdatePlayButton() {
		string id = characterSelection.GetComponent<CharacterSelection>().GetCurrentLocalCharacter().id;

		// Relabels only when the selected id differs from currentId: unlocked shows the play text
		// in white, locked shows LOCKED in gray.
		if (currentId != id) {
			if (UserState.current.IsCharacterUnlocked(id)) {
				playButton.GetComponentInChildren<Text>().text = LocalizationSupport.dictionary["PLAY_BUTTON"];
				playButton.GetComponent<Image>().color = Color.white;

				selectMessage.text = LocalizationSupport.dictionary["PLAYING_AS"];
			} else {
				playButton.GetComponentInChildren<Text>().text = LocalizationSupport.dictionary["LOCKED"];
				playButton.GetComponent<Image>().color = Color.gray;

				selectMessage.text = LocalizationSupport.dictionary["UNLOCK_TO_PLAY"];
			}
		}
	}

	public void OpenLeaderboard() {
		LeaderBoardController.ShowLeaderBoard();
	}

	/// <summary>
	/// Adds coins, shows the reward screen with the amount, saves, spawns an optional particle
	/// effect under the menu, then refreshes the coin label.
	/// </summary>
	public void GetCoins(int coins) {
		if (coinsSound) {
			AudioCenter.PlayClipAtPoint(coinsSound, transform.position);
		}
		UserState.current.coins += coins;

		this.coinsText.text = "X"+coins;
		this.coinsScreen.SetActive(true);

		UserState.SaveState();

		if (this.coinParticle) {
			GameObject p = Instantiate<GameObject>(this.coinParticle);
			p.transform.parent = this.transform;
		}

		UpdateCoins();
	}

	public void BuyCoins(int coins) {
		// Sets the purchase flag before crediting through GetCoins.
		UserState.current.purchase = true;

		GetCoins(coins);
	}

	public void ShowShopError() {
		this.shopFailureScreen.SetActive(true);
	}

	public void ShowNotEnoughCoins() {
		noCoinsPopup.SetActive(true);
	}

	public void CheckPopUps() {
		UpdateCoins();

		// Hidden first so a call with no queued notification leaves it closed.
		worldUnlockedPopup.SetActive(false);

		if (UserState.current.worldNotifications.Count > 0) {
			// Only the first queued world is shown per call; it is removed and saved so it will
			// not show again. The number indexes worldNames and worldSprites.
			int world = UserState.current.worldNotifications[0];

			UserState.current.worldNotifications.RemoveAt(0);
			UserState.SaveState();

			worldUnlockedPopup.SetActive(true);
			worldUnlockedText.text = LocalizationSupport.dictionary[worldsController.worldNames[world]];
			worldUnlockedImage.sprite = worldsController.worldSprites[world];

			// Character selection input is off while the popup is up.
			characterSelection.GetComponent<CharacterSelection>().SetEnabled(false);
		} else if (UserState.current.IsTutorialCompleted(UserState.TutorialStep.TapRightLeft) && !UserState.current.IsTutorialCompleted(UserState.TutorialStep.Machine)) {
			characterSelection.GetComponent<CharacterSelection>().SetEnabled(false);
			machineTutorial1.SetActive(true);
		} else {
			characterSelection.GetComponent<CharacterSelection>().SetEnabled(true);
		}
	}

	public void WatchAds() {
		// The first callback rewards coins, hides the main screen and the character selection, and
		// requests another video; the second only hides the ad buttons and requests again.
		FyberController.ShowVideo(delegate() {
			AnalyticsController.instance.LogEvent("watchedAdForCoins");

			GetCoins(coinsReward);

			mainScreen.SetActive(false);
			characterSelection.SetActive(false);

			// Ad buttons stay hidden until RequestVideoIfAllowed's callback shows them again.
			watchAdsButton.SetActive(false);
			watchAdsShopButton.SetActive(false);

			RequestVideoIfAllowed();
		}, delegate() {
			watchAdsButton.SetActive(false);
			watchAdsShopButton.SetActive(false);

			RequestVideoIfAllowed();
		});
	}

	private void RequestVideoIfAllowed() {
		// Both ad buttons appear only when the request's callback runs.
		FyberController.RequestRewardedVideo(delegate() {
			watchAdsButton.SetActive(true);
			watchAdsShopButton.SetActive(true);
		});
	}
}
