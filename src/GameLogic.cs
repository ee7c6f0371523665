/*
 * Runs one play session of a jumping game. While playing, each frame it spawns platform rows ahead
 * of the player along one path, or two while the path is forked, and drains a countdown; once the
 * countdown is spent, it shakes the oldest standing row every timeBetweenPlatformsShake seconds.
 * Start sorts the platform prefabs into safe and obstacle pools per world. Spawning then
 * alternates safe and obstacle runs using counters that RestartPlatformCounters refills.
 * PrepareLevel plans each level's items as countdowns that NextPlatform consumes. Other components
 * report progress through FreeResources, GetItem and PrepareNextLevel, and the pause, death,
 * resurrection and scene methods drive the UI, saved user state and Time.timeScale.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

/// <summary>
/// Scene controller; Start stores the instance in current so other components can reach it without
/// a reference.
/// </summary>
public class GameLogic : MonoBehaviour {
	public enum GameState {
		Playing,
		Pause,
		Death
	}


	public static GameLogic current;
	[Header("Global")]
	public int level = 1;
	/// <summary>
	/// Seconds left. It falls at half the real rate unless an item is in use, and timeouts clamp it
	/// at 0.
	/// </summary>
	public float time = 90;
	/// <summary>
	/// Seconds added by an hourglass pickup.
	/// </summary>
	public float timeGained = 20;
	/// <summary>
	/// Seconds added each time PrepareNextLevel runs.
	/// </summary>
	public float timeGainedPerLevel = 5;

	public float timeBetweenPlatformsShake = 0.2f;

	/// <summary>
	/// Key into the safe and obstacle pools; PrepareNextLevel replaces it with the door's
	/// nextWorld.
	/// </summary>
	public PlatformDescriptor.WorldType world;
	public GameObject doorPlatform;
	public GameObject startPlatform;
	public GameObject[] platforms;

	[Header("Level progression")]
	public Vector2 initialSafePlatforms = new Vector2(14, 20);
	public int startDecreasingMaxAfterLevel = 3;
	public float minDecreaseFactor = 2.5f;
	public float maxDecreaseFactor = 2f;
	public int minObstacleLength = 2;
	public int maxObstacleLength = 4;

	/// <summary>
	/// A level has initialTileAmount + floor(level * tileNumberIncreaseFactor) rows, e.g. 20 + 5 =
	/// 25 at level 1.
	/// </summary>
	public int initialTileAmount = 20;
	public float tileNumberIncreaseFactor = 5;

	[Header("Items")]
	public GameObject randomItem;
	public GameObject badItem;
	public AudioClip flipSound;
	public GameObject coinItem;
	public GameObject hourglassItem;
	public GameObject enemyBlock;
	public GameObject speedParticles;
	public GameObject rock;

	[Header("UI")]
	public Text timer;
	public Text levelText;
	public Button itemButton;
	public Sprite[] itemSprites;
	public Image durationImage;
	public GameObject mainScreen;
	public TutorialTooltip tutorialTooltip;
	public GameObject pauseScreen;
	public GameObject deathScreen;
	public GameObject tutorialScreen;
	public OnOffButton audioButton;
	public Text coinText;
	public Text finalLevel;
	public GameObject isBestLevel;
	public Text finalCoinsTexts;
	public Text platformsJumped;
	public BackgroundController bgController;
	public Button watchAddButton;
	public Color[] bgColors;
	public GameObject lightsContainer;

	/// <summary>
	/// Denominator for the duration bar fill, set to the item's full duration in UseItem.
	/// </summary>
	float totalDuration = 1;
	/// <summary>
	/// Next spawn point of each path. The entry at index i moves along x when the spawn direction
	/// equals i and along z otherwise.
	/// </summary>
	List<Vector3> nextPosition = new List<Vector3>();

	static GameObject player;
	float nextSpawnTime;
	float nextDestroyTime;

	/// <summary>
	/// Prefab pools keyed by world. Each prefab also sits under Any.
	/// </summary>
	Dictionary<PlatformDescriptor.WorldType, List<GameObject>> obstacleDictionary = new Dictionary<PlatformDescriptor.WorldType, List<GameObject>>();
	Dictionary<PlatformDescriptor.WorldType, List<GameObject>> safeDictionary = new Dictionary<PlatformDescriptor.WorldType, List<GameObject>>();
	/// <summary>
	/// Direction behaviour of the most recently spawned platform; it steers the next direction and
	/// blocks forking unless None.
	/// </summary>
	PlatformDescriptor.DirectionBehaviour directionBehaviour = PlatformDescriptor.DirectionBehaviour.None;

	/// <summary>
	/// Number given to the next row. Both fork branches of one step share it.
	/// </summary>
	public int iteration;
	bool spawning = true;

	/// <summary>
	/// Spawn budget: each row spent, refilled by FreeResources, so at most this many unpassed rows
	/// lie ahead.
	/// </summary>
	int resources = 8;

	/// <summary>
	/// 0 or 1; which path index moves along x.
	/// </summary>
	int previousDirection;
	Animator previousAnimator;

	/// <summary>
	/// Live platforms in spawn order, so numbers never decrease along the list; cleanup and timeout
	/// shaking rely on this.
	/// </summary>
	List<PlatformDescriptor> existingPlatforms = new List<PlatformDescriptor>();
	GameObject nextPlatform;

	/// <summary>
	/// Rows left until the single path splits in two.
	/// </summary>
	int nextFork = 10;
	int safePlatforms = 4, obstaclePlatforms;
	/// <summary>
	/// passed counts rows the player has cleared; remainingPlatforms counts rows still to spawn in
	/// this level.
	/// </summary>
	int passed, remainingPlatforms = 12;

	/// <summary>
	/// Planned items keyed by how many more flat, timed platforms must spawn before the item
	/// appears.
	/// </summary>
	Dictionary<int, GameObject> items = new Dictionary<int, GameObject>();

	/// <summary>
	/// usableItem is held and waiting for the button; usingItem is active until itemDuration runs
	/// out.
	/// </summary>
	ItemDescriptor.UsableItem usableItem = ItemDescriptor.UsableItem.None;
	ItemDescriptor.UsableItem usingItem = ItemDescriptor.UsableItem.None;

	float itemDuration;

	int lives;
	GameState state;
	int coins;

	/// <summary>
	/// Highest platform id reached; reports add 1 to turn it into a count.
	/// </summary>
	int maxPlatforms;
	bool videoWasWatched;

	void Start () {
		// The resurrection button shows only once a rewarded video is available.
		FyberController.RequestRewardedVideo(() => {
			watchAddButton.gameObject.SetActive(true);
		});

		current = this;

		// The first row lands at (4,-1,0) or (0,-1,4), because positions advance before each
		// instantiation.
		nextPosition.Add (new Vector3 (0, -1, 0));

		// Every world gets both lists first, so the indexing below and in NextPlatform never meets
		// a missing key.
		foreach (PlatformDescriptor.WorldType worldType in Enum.GetValues(typeof(PlatformDescriptor.WorldType))) {
			obstacleDictionary.Add(worldType, new List<GameObject>());
			safeDictionary.Add(worldType, new List<GameObject>());
		}

		foreach (GameObject go in platforms) {
			PlatformDescriptor pd = go.GetComponent<PlatformDescriptor> ();

			Dictionary<PlatformDescriptor.WorldType, List<GameObject>> dictionary;
			if (pd.safe) {
				dictionary = safeDictionary;
			} else {
				dictionary = obstacleDictionary;
			}

			foreach (PlatformDescriptor.WorldType worldType in pd.worlds) {
				dictionary [worldType].Add (go);
			}
			dictionary [PlatformDescriptor.WorldType.Any].Add (go);
		}

		nextSpawnTime = Time.time + 0.4f;
		nextDestroyTime = Time.time + 0.5f;
		levelText.text = String.Format (LocalizationSupport.dictionary ["GAME_LEVEL"], level);

		UpdateAudio ();
		UpdateShadows ();

		PrepareLevel ();

		// A first-time player starts paused behind the tutorial. Time.timeScale stays 1, but
		// Update skips spawning and the timer until CloseTutorial.
		if (!UserState.current.IsTutorialCompleted(UserState.TutorialStep.TapRightLeft)) {
			state = GameState.Pause;
			tutorialScreen.SetActive (true);
			mainScreen.SetActive (false);
		}

		AudioCenter.PrepareClip(flipSound);
	}

	void Update () {
		switch (state) {
		case GameState.Pause:
		case GameState.Death:
			break;
		default:
			// Spawn
			if (Time.time >= nextSpawnTime && remainingPlatforms > 0 && resources > 0) {
				NextPlatform ();
				nextSpawnTime = Time.time + 0.1f;
				resources -= 1;
			}

			UpdateTimer ();
			UpdateUsableItem ();
			break;
		}
	}

	/// <summary>
	/// Drains the countdown, refreshes the display, and after timeout shakes rows one step at a
	/// time so platforms fall from the back.
	/// </summary>
	void UpdateTimer() {
		if (!PlayerController.current.IsTimeStopped ()) {
			if (usingItem == ItemDescriptor.UsableItem.None) {
				// With no item in use, 10 real seconds remove only 5 seconds from time.
				time -= Time.deltaTime * 0.5f;
			} else {
				time -= Time.deltaTime;
			}
		}

		// Rounds up, e.g. 89.3 becomes 90 and shows as "1:30".
		int integerTime = Mathf.CeilToInt (time);
		string displayTime = "" + (integerTime / 60) + ":" + (integerTime % 60).ToString ("00");

		if (displayTime != timer.text) {
			// Warning animations

			if (integerTime % 30 == 0) {
				timer.gameObject.GetComponent<Animator>().SetTrigger("Warning");
			}

			timer.text = displayTime;
			timer.color = Color.white;
		}

		if (time < 0 && Time.time > nextDestroyTime) {
			timer.color = Color.red;

			// Destroy more platforms!
			time = 0;

			// The newest row is excluded, so the frontier stays standing while older rows shake.
			int nextNumber = -1;
			int lastNumber = existingPlatforms.Count;
			if (lastNumber > 0) {
				lastNumber = existingPlatforms[lastNumber - 1].number;
			} else {
				lastNumber = -1;
			}

			// Shakes every non-falling platform that shares the first non-falling number, so both
			// branches of a fork shake together.
			foreach(PlatformDescriptor pd in existingPlatforms) {
				if (pd.IsFalling()) {
					continue;
				}

				if (nextNumber == -1 || nextNumber == pd.number) {
					if (lastNumber != pd.number) {
						nextNumber = pd.number;
						pd.Shake ();
					}
				}
				}

			// The next row shakes after this delay, e.g. 0.2 s.
			nextDestroyTime = Time.time + timeBetweenPlatformsShake;
		}
	}

	/// <summary>
	/// Spawns one row: it picks a prefab, picks a direction, advances each path, instantiates on
	/// every path, places planned items, and discards rows far behind the player.
	/// </summary>
	void NextPlatform() {
		GameObject idPlatform = null;

		if (nextPlatform) {
			PlatformDescriptor pd = nextPlatform.GetComponent<PlatformDescriptor> ();
			// && binds first. The queued prefab is kept if its own counter has room, or
			// unconditionally when one row is left, so a queued door is placed.
			if (pd.safe && safePlatforms > 0 || (!pd.safe && obstaclePlatforms > 0 || remainingPlatforms == 1)) {
				idPlatform = nextPlatform;
			}
		}

		if (!idPlatform) {
			List<GameObject> colIdPlatform;
			if (safePlatforms > 0) {
				colIdPlatform = safeDictionary[world];
			} else {
				colIdPlatform = obstacleDictionary[world];
				// The refill runs before the decrement below, so the obstacle chosen here counts
				// against the fresh obstacle budget.
				RestartPlatformCounters ();
			}

			idPlatform = colIdPlatform[UnityEngine.Random.Range(0, colIdPlatform.Count)];
		}

		PlatformDescriptor pd2 = idPlatform.GetComponent<PlatformDescriptor> ();

		if (pd2.safe) {
			safePlatforms -= 1;
		} else {
			obstaclePlatforms -= 1;
		}

		if (pd2.nextPlatform.Length > 0) {
			nextPlatform = pd2.nextPlatform [UnityEngine.Random.Range (0, pd2.nextPlatform.Length)];
		} else {
			nextPlatform = null;
		}

		int direction;
		// Behaviour of the previous platform: None keeps the direction, Change flips it, and other
		// behaviours pick randomly unless this prefab asks to keep the previous direction.
		if (directionBehaviour == PlatformDescriptor.DirectionBehaviour.None) {
			direction = previousDirection;
		} else if (directionBehaviour == PlatformDescriptor.DirectionBehaviour.Change) {
			direction = 1 - previousDirection;
			previousDirection = direction;
		} else {
			if (pd2.maintainPreviousDirection) {
				direction = previousDirection;
			} else {
				direction = UnityEngine.Random.Range (0, 2);
				previousDirection = direction;
			}
		}

		bool createItem = false;
		// Forking happens only on a single path after a None-behaviour platform;
		// Random.Range(0,5)==0 gives a 1 in 5 chance of a rock on the new branch.
		if (nextPosition.Count == 1) {
			nextFork--;

			if (nextFork <= 0 && directionBehaviour == PlatformDescriptor.DirectionBehaviour.None) {
				nextPosition.Add (nextPosition[0]);

				createItem = UnityEngine.Random.Range (0, 5) == 0;
			}
		}

		bool existedBefore = false;
		// With direction 0 then 1, a fork from P gives branches at P+4x and P+4z, then both reach
		// P+4x+4z and merge.
		for (int i = 0; i < nextPosition.Count; i++) {
			if (direction == i) {
				nextPosition [i] = nextPosition [i] + Vector3.right * 4;
			} else {
				nextPosition [i] = nextPosition [i] + Vector3.forward * 4;
			}

			// On a merge the second path is dropped and the fork countdown resets to 10.
			if (i % 2 == 1 && nextPosition [i] == nextPosition [i-1]) {
				nextPosition.RemoveAt (1);
				nextFork = 10;

				existedBefore = true;
			}
		}

		for (int i = 0; i < nextPosition.Count; i++) {
			// Forced variables
			if (existedBefore && idPlatform.GetComponent<PlatformDescriptor>().directionBehaviour != PlatformDescriptor.DirectionBehaviour.None) {
				if (idPlatform == doorPlatform) {
					// This is so that the continuous doorway spawning doesn't get into a never ending loop.
					remainingPlatforms = 2;
				}

				List<GameObject> options = new List<GameObject>();
				foreach (GameObject go in safeDictionary[world]) {
					if (go.GetComponent<PlatformDescriptor>().directionBehaviour == PlatformDescriptor.DirectionBehaviour.None) {
						options.Add (go);
					}
				}
				idPlatform = options [UnityEngine.Random.Range (0, options.Count)];
				pd2 = idPlatform.GetComponent<PlatformDescriptor> ();
			}

			GameObject platform = Instantiate (idPlatform, nextPosition [i], transform.rotation);

			// Rotatable pieces face the path when moving along direction 1; Change pieces rotate
			// on direction 0 instead.
			if (direction == 1 && pd2.rotable && pd2.directionBehaviour != PlatformDescriptor.DirectionBehaviour.Change || direction == 0 && pd2.directionBehaviour == PlatformDescriptor.DirectionBehaviour.Change) {
				platform.transform.Rotate (-Vector3.up * 90);
			}

			// Just to keep hierarchy ordered
			platform.transform.parent = gameObject.transform;

			pd2 = platform.GetComponent<PlatformDescriptor> ();
			// Every branch of this step gets the same number, which links spawn order with player
			// progress.
			pd2.number = iteration;
			existingPlatforms.Add (pd2);

			// Arealdy change the speed so that the cooldown of particle positioning. Also, the cooldown of this speed doesn't create collisions.
			if (usingItem == ItemDescriptor.UsableItem.SlowDown) {
				pd2.ReduceSpeed ();
			}

			directionBehaviour = pd2.directionBehaviour;

			// Adapt position according next position
			nextPosition [i] = nextPosition [i] + Vector3.up * pd2.height;

			// Make animations match in terms of time
			if (previousAnimator) {
				foreach (Animator an in platform.GetComponentsInChildren<Animator>()) {
					// Offsets the new animation half a cycle from the previous row, e.g. 0.7
					// becomes 0.2.
					an.Play (an.GetCurrentAnimatorStateInfo (0).shortNameHash, -1, (((previousAnimator.GetCurrentAnimatorStateInfo (0).normalizedTime + 0.5f) % 1)));
				}
			}

			// ITEM CREATION
			if (createItem && i == 1 && pd2.height == 0 && pd2.safe) {
				GameObject newItem = Instantiate (rock, platform.transform.GetChild (0).position, platform.transform.GetChild (0).rotation);
				newItem.transform.parent = gameObject.transform;
				pd2.AttachItem (newItem);
			} else if (pd2.height == 0 && pd2.terrain != PlatformDescriptor.TerrainType.NoTime) {
				Dictionary<int, GameObject> newItems = new Dictionary<int, GameObject> ();
				// Flat, timed platforms count the plan down, e.g. {1: coin, 3: hourglass} places
				// the coin here and leaves {2: hourglass}.
				foreach (KeyValuePair<int, GameObject> kvp in items) {
					int newKey = kvp.Key - 1;

					if (newKey == 0) {
						GameObject newItem = Instantiate (kvp.Value, platform.transform.GetChild (0).position, platform.transform.GetChild (0).rotation);
						newItem.transform.parent = gameObject.transform;
						pd2.AttachItem (newItem);
					} else {
						newItems.Add (newKey, kvp.Value);
					}
				}
				items = newItems;
			}

			direction = 1 - direction;
		}

		// The last instance becomes the timing reference for the next row.
		previousAnimator = pd2.GetComponentInChildren<Animator> ();

		iteration++;
		remainingPlatforms -= 1;

		// With one row left, a forked layout queues the door. A single path instead gets one extra
		// row and an immediate fork.
		if (remainingPlatforms == 1 && nextPosition.Count > 1) {
			nextPlatform = doorPlatform;
		} else if (remainingPlatforms == 1) {
			remainingPlatforms = 2;
			nextFork = 0;
		}

		{
			int discarded = 0;

			foreach(PlatformDescriptor pd in existingPlatforms) {
				// Drops rows more than three behind passed, e.g. passed 10 discards numbers up to
				// 6, stopping at the first kept row.
				if (pd.number + 3 < passed) {
					discarded += 1;
					pd.MarkToDestroy ();
				} else {
					break;
				}
			}

			existingPlatforms.RemoveRange (0, discarded);
		}
	}
		
	/// <summary>
	/// Sets the row count and item plan for the current level; it reads level, so it must run after
	/// any level change.
	/// </summary>
	void PrepareLevel() {
		CrashingBlock[] crashingBlocks = GetComponentsInChildren<CrashingBlock> ();
		foreach (CrashingBlock cb in crashingBlocks) {
			cb.KillBlock ();
		}

		// Level 3 gives 20 + floor(3 * 5) = 35 rows.
		remainingPlatforms = initialTileAmount + Mathf.FloorToInt (level * tileNumberIncreaseFactor);
		// The first fork comes between row 2 and the last row.
		nextFork = UnityEngine.Random.Range (2, remainingPlatforms);

		int coinTotal = 0;
		// Coins equal the level up to 5, then random ranges that grow with the level; upper bounds
		// are exclusive.
		if (level <= 5) {
			coinTotal = level;
		} else if (level <= 10) {
			coinTotal = UnityEngine.Random.Range (3, 6);
		} else if (level <= 20) {
			coinTotal = UnityEngine.Random.Range (3, 9);
		} else if (level <= 30) {
			coinTotal = UnityEngine.Random.Range (8, 19);
		} else {
			coinTotal = UnityEngine.Random.Range (12, 25);
		}

		int hourglassTotal = UnityEngine.Random.Range (0 , 2);
		// Integer division of 0, 1 or 2 by 2 gives at most one enemy slot, with a one in three
		// chance.
		int enemies = UnityEngine.Random.Range (0, 3) / 2;
		for(int i = 0 ; i < enemies; i++) {
			// A bad item's chance is 0.25 divided by the player's reduction factor; otherwise a
			// random item is placed.
			float chance = 0.25f / PlayerController.current.EnemyReductionFactor ();
			if (UnityEngine.Random.value < chance) {
				PlaceItem (UnityEngine.Random.Range (0, remainingPlatforms), badItem, remainingPlatforms);
			} else {
				PlaceItem (UnityEngine.Random.Range (0, remainingPlatforms), randomItem, remainingPlatforms);
			}
		}

		for (int i = 0; i < hourglassTotal; i++) {
			PlaceItem (UnityEngine.Random.Range (0, remainingPlatforms), hourglassItem, remainingPlatforms);
		}

		for (int i = 0; i < coinTotal; i++) {
			PlaceItem (UnityEngine.Random.Range (0, remainingPlatforms), coinItem, remainingPlatforms);
		}
	}

	/// <summary>
	/// Probes upward from a taken index until a free key is found. If index equals maxValue and is
	/// taken, the item is dropped.
	/// </summary>
	void PlaceItem(int index, GameObject go, int maxValue) {
		if (items.ContainsKey (index)) {
			if (index < maxValue) {
				PlaceItem (index + 1, go, maxValue);
			}
		} else {
			items.Add (index, go);
		}
	}

	/// <summary>
	/// Refills the safe and obstacle run lengths, shortening safe runs as the level rises.
	/// </summary>
	void RestartPlatformCounters() {
		int minSafeCounter = UnityEngine.Mathf.FloorToInt(initialSafePlatforms.x);
		int maxSafeCounter = UnityEngine.Mathf.FloorToInt(initialSafePlatforms.y);

		// Level 2: min = 14 - floor(2 * 2.5) = 9, while max stays 20 until level 3 is passed.
		minSafeCounter -= UnityEngine.Mathf.FloorToInt (level * minDecreaseFactor);
		if (minSafeCounter <= 0) {
			minSafeCounter = 0;
		}

		// Level 5: max = 20 - floor(2 * 2) = 16. The floor of 3 keeps safe runs possible at high
		// levels.
		if (level > startDecreasingMaxAfterLevel) {
			maxSafeCounter -= UnityEngine.Mathf.FloorToInt ((level - startDecreasingMaxAfterLevel) * maxDecreaseFactor);
			if (maxSafeCounter <= 3) {
				maxSafeCounter = 3;
			}
		}

		// Integer Random.Range excludes the upper bound, so obstacle runs are 2 or 3 with the
		// defaults.
		safePlatforms = UnityEngine.Random.Range (minSafeCounter, maxSafeCounter);
		obstaclePlatforms = UnityEngine.Random.Range (minObstacleLength, maxObstacleLength);
	}

	/// <summary>
	/// Called as the player clears rows: it restores spawn budget, advances the discard threshold,
	/// and records the best platform id.
	/// </summary>
	public void FreeResources(int amount) {
		resources += amount;
		passed += amount;
		if (PlayerController.current.GetPlatformId () > maxPlatforms) {
			maxPlatforms = PlayerController.current.GetPlatformId ();
		}
	}

	public void GetItem(ItemDescriptor.ItemType itemType) {
		switch (itemType) {
		case ItemDescriptor.ItemType.Usable:
			if (usableItem == ItemDescriptor.UsableItem.None) {
				Array values = Enum.GetValues (typeof(ItemDescriptor.UsableItem));
				// The exclusive upper bound of Length - 1 means the last declared UsableItem value
				// is never drawn.
				int randomIndex = UnityEngine.Random.Range (0, values.Length - 1);
				usableItem = (ItemDescriptor.UsableItem)values.GetValue (randomIndex);

				tutorialTooltip.ItemTooltip (usableItem);
				ActivateItemButton (usableItem);

				if (usingItem != ItemDescriptor.UsableItem.None) {
					// Disable it if we now have a second item
					itemButton.enabled = false;
				}
			}
			break;
		case ItemDescriptor.ItemType.Hourglass:
			IncreaseTime (timeGained);
			break;
		case ItemDescriptor.ItemType.Coin:
			coins += 1;
			// A double-coin effect adds a second coin.
			if (PlayerController.current.NextCoinIsDouble ()) {
				coins++;
			}
			// Two digits, e.g. 5 coins shows "X05".
			coinText.text = "X" + coins.ToString ("00");
			coinText.gameObject.GetComponent<Animator> ().SetTrigger ("Increase");
			break;
		case ItemDescriptor.ItemType.BadLuck:
			// The enemy block appears 30 units above the player and keeps its world position when
			// parented here.
			GameObject re = Instantiate (enemyBlock, PlayerController.current.transform.position + Vector3.up * 30, transform.rotation);

			re.transform.SetParent (transform, true);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Also used by hourglasses and level changes; it plays the green timer animation.
	/// </summary>
	public void IncreaseTime(float increasedTime) {
		time += increasedTime;
		timer.gameObject.GetComponent<Animator> ().SetTrigger ("GreenIncrease");
	}

	/// <summary>
	/// Starts the held item. SlowDown and Fly run for 4 seconds times a player factor; other items
	/// end after 0.1 s and take effect in UpdateUsableItem.
	/// </summary>
	public void UseItem() {
		switch (usableItem) {
		case ItemDescriptor.UsableItem.SlowDown:
			foreach (PlatformDescriptor pd in transform.GetComponentsInChildren<PlatformDescriptor>()) {
				pd.ReduceSpeed ();
			}

			itemDuration = 4 * PlayerController.current.GetSlowFactor ();
			speedParticles.SetActive (true);

			durationImage.gameObject.SetActive (true);
			break;
		case ItemDescriptor.UsableItem.Fly:
			itemDuration = 4 * PlayerController.current.GetWingsFactor ();
			PlayerController.current.StartFlying ();

			durationImage.gameObject.SetActive (true);
			break;
		default:
			itemDuration = 0.1f;
			break;
		}

		// UpdateUsableItem divides by this for the duration bar.
		totalDuration = itemDuration;
		tutorialTooltip.CloseItemTooltip (usableItem);
		usingItem = usableItem;
		usableItem = ItemDescriptor.UsableItem.None;

		DeactivateItemButton ();
	}

	/// <summary>
	/// Counts down the active item and undoes or applies its effect on expiry; this is where Flip
	/// changes platforms.
	/// </summary>
	void UpdateUsableItem() {
		if (itemDuration > 0) {
			itemDuration -= Time.deltaTime;

			// The bar shows the remaining share, e.g. 2 of 4 seconds fills half.
			durationImage.fillAmount = itemDuration / totalDuration;

			if (itemDuration <= 0) {
				// Deactivate
				durationImage.gameObject.SetActive (false);
				switch (usingItem) {
				case ItemDescriptor.UsableItem.SlowDown:
					foreach (PlatformDescriptor pd in transform.GetComponentsInChildren<PlatformDescriptor>()) {
						pd.RestoreSpeed ();
					}
					speedParticles.SetActive (false);
					break;
				case ItemDescriptor.UsableItem.Flip:
					int startId = PlayerController.current.GetPlatformId ();
					int amountFlip = PlayerController.current.GetFlipFactor ();

					for (int i = 0; i < existingPlatforms.Count; i++) {
						PlatformDescriptor pd = existingPlatforms [i];

						// Only rows ahead of the player are flipped, e.g. id 10 with factor 3
						// flips rows 11 to 13.
						if (pd.number <= startId || pd.number > startId + amountFlip) {
							continue;
						}

						AudioCenter.PlayClipAtPoint (flipSound, pd.transform.position);

						// The flip sound plays even for NoTime platforms, but they are left in
						// place.
						if (pd.terrain == PlatformDescriptor.TerrainType.NoTime) {
							continue;
						}

						// Replacements are safe prefabs of equal height, so the path's vertical
						// layout stays continuous.
						List<GameObject> options = new List<GameObject> ();
						foreach (GameObject go in safeDictionary[world]) {
							if (pd.height == go.GetComponent<PlatformDescriptor>().height) {
								options.Add (go);
							}
						}

						// This means that we don't have any replacement, 
						// then no point in destroying the platform and leaving nothing behind
						if (options.Count == 0) {
							continue;
						}

						GameObject idPlatform = options [UnityEngine.Random.Range (0, options.Count)];

						GameObject platform = Instantiate (idPlatform, pd.transform.position, transform.rotation);

						pd.FlipOut ();
						// Removing at i and inserting at i keeps the list in spawn order.
						existingPlatforms.RemoveAt (i);

						PlatformDescriptor pd2 = platform.GetComponent<PlatformDescriptor> ();

						// The default platform spawns a new platform when the player stands on top of it
						// This kills that componente for the spawned platform, to avoid infinite looping
						PlatformSpawn platformSpawnBehaviour = pd2.GetComponent<PlatformSpawn> ();
						Destroy (platformSpawnBehaviour);

						if (pd2.rotable) {
							platform.transform.localRotation = pd.transform.rotation;
						}

						// The replacement keeps the row number and any attached item, so progress
						// tracking and pickups carry over.
						pd2.number = pd.number;
						pd.ReattachItemTo (pd2);

						existingPlatforms.Insert (i, pd2);
						platform.transform.parent = gameObject.transform;
						pd2.FlipIn ();
					}
					break;
				case ItemDescriptor.UsableItem.Fly:
					PlayerController.current.StopFlying ();
					break;
				}

				// Clearing usingItem returns the clock to half rate and re-enables the button
				// blocked by a second pickup.
				usingItem = ItemDescriptor.UsableItem.None;
				itemButton.enabled = true;
			}
		}
	}

	public ItemDescriptor.UsableItem GetCurrentItemStatus() {
		return usingItem;
	}

	/// <summary>
	/// Keeps only the door platform, if its number is not behind the player, as the start of the
	/// next level, then raises the level and grants time.
	/// </summary>
	public void PrepareNextLevel(DoorBehaviour door) {
		PlatformDescriptor idPlatform = null;
		for (int i = 0; i < existingPlatforms.Count; i++) {
			PlatformDescriptor pd = existingPlatforms[i];
			// Each platform is discarded unless it is the door object and not behind the player.
			if (pd.number < PlayerController.current.GetPlatformId () || pd.gameObject != door.gameObject) {
				pd.Discard ();
			} else {
				idPlatform = pd;
			}
		}

		existingPlatforms.Clear ();

		if (idPlatform) {
			// Maintain the platform where the player was on
			existingPlatforms.Add (idPlatform);
			// Both paths collapse to a single path starting from the door.
			nextPosition.Clear ();
			nextPosition.Add (idPlatform.transform.position);

			world = door.nextWorld;

			bgController.ChangeBackgroundTo (bgColors[UnityEngine.Random.Range(0, bgColors.Length)], 2);
		}

		level++;
		levelText.text = String.Format (LocalizationSupport.dictionary ["GAME_LEVEL"], level);
		levelText.gameObject.GetComponent<Animator> ().SetTrigger ("Increase");

		IncreaseTime (timeGainedPerLevel);
	}

	/// <summary>
	/// Rebuilds the row count, item plan and run counters for the level PrepareNextLevel just
	/// raised.
	/// </summary>
	public void ResumeNextLevel() {
		PrepareLevel ();
		RestartPlatformCounters ();
	}

	public GameState GetState() {
		return state;
	}

	void ActivateItemButton(ItemDescriptor.UsableItem item) {
		itemButton.gameObject.SetActive (true);
		// The sprite array is indexed by the item's enum value.
		itemButton.GetComponent<Image> ().sprite = itemSprites [(int)item];

		itemButton.GetComponent<Animator> ().SetTrigger ("GetItem");
	}

	void DeactivateItemButton() {
		itemButton.gameObject.SetActive (false);
	}

	public void Pause() {
		state = GameState.Pause;

		// A time scale of 0 freezes Time.deltaTime, and Update skips the Pause state as well.
		Time.timeScale = 0;

		mainScreen.SetActive (false);
		pauseScreen.SetActive (true);
	}

	public void Resume() {
		state = GameState.Playing;

		Time.timeScale = 1;

		mainScreen.SetActive (true);
		pauseScreen.SetActive (false);
	}

	/// <summary>
	/// Persists tutorial completion so the next Start does not pause again.
	/// </summary>
	public void CloseTutorial() {
		state = GameState.Playing;

		UserState.current.CompleteTutorial(UserState.TutorialStep.TapRightLeft);
		UserState.SaveState();

		mainScreen.SetActive (true);
		tutorialScreen.SetActive (false);
	}

	/// <summary>
	/// Ends the run: it freezes time, shows results, updates bests, world rules and saved coins,
	/// and submits the score.
	/// </summary>
	public void Death() {
		state = GameState.Death;
		Time.timeScale = 0;

		mainScreen.SetActive (false);
		deathScreen.SetActive (true);

		finalLevel.text = string.Format (LocalizationSupport.dictionary ["GAME_DEATH_LEVEL"], level);

		if (PlayerController.current.GetPlatformId () > maxPlatforms) {
			maxPlatforms = PlayerController.current.GetPlatformId ();
		}

		// A new best level logs both the level and the platform count.
		if (level > UserState.current.best) {
			UserState.current.best = level;
			isBestLevel.SetActive (true);
			AnalyticsController.instance.LogEvent ("newBestLevel", new Dictionary<string, object> {
				{"level", level}
			});
			AnalyticsController.instance.LogEvent ("newBestPlatforms", new Dictionary<string, object> {
				{"platforms", maxPlatforms + 1}
			});
		} else {
			isBestLevel.SetActive (false);
		}

		finalCoinsTexts.text = "X" + coins.ToString ("00");

		// World status
		foreach (WorldRuleBehaviour.WorldRule worldRule in WorldsController.rules.Values) {
			worldRule.Check (level, maxPlatforms + 1);
		}

		// Coins are banked here; Resurrect subtracts them so a later death does not count them
		// twice.
		UserState.current.coins += coins;
		UserState.SaveState ();

		if (coins > 0) {
			AnalyticsController.instance.LogEvent ("coinsModified", new Dictionary<string, object> {
				{"coins", UserState.current.coins}
			});
		}

		LeaderBoardController.SendScore (maxPlatforms + 1, "YOUR_LEADERBOARD_ID");

		platformsJumped.text = string.Format (LocalizationSupport.dictionary ["GAME_PLATFORMS_JUMPED"], maxPlatforms + 1);

		// An interstitial is requested only if no rewarded video was watched in this session.
		if (!videoWasWatched) {
			FyberController.RequestInterstitial (() => {});
		}
	}

	public void WatchAdForResurrection() {
		// The first callback logs the watch and revives the player; the second hides the button and
		// requests a new video.
		FyberController.ShowVideo(() => {
			AnalyticsController.instance.LogEvent ("watchedAdForExtraLife");
			Resurrect();
		},
		() => {
			watchAddButton.gameObject.SetActive(false);
			FyberController.RequestRewardedVideo(() => {
				watchAddButton.gameObject.SetActive(true);
			});
		});
	}

	/// <summary>
	/// Revives the player after a rewarded video, clearing enemies, adding 15 seconds and placing a
	/// start platform near the front.
	/// </summary>
	public void Resurrect() {
		UserState.current.coins -= coins;
		videoWasWatched = true;
		state = GameState.Playing;

		Time.timeScale = 1;

		mainScreen.SetActive (true);
		deathScreen.SetActive (false);
		watchAddButton.gameObject.SetActive (false);

		// Remove any enemies
		CrashingBlock[] crashingBlocks = GetComponentsInChildren<CrashingBlock> ();
		foreach (CrashingBlock cb in crashingBlocks) {
			cb.KillBlock ();
		}

		time += 15;

		// Find a new platform for the player to be
		// This copies the behavior of the "FlipFactor" functionality
		PlatformDescriptor idPlatform = null;
		// Scans from the newest row back to the first falling one. idPlatform ends as the oldest
		// of the standing rows at the end, and i + 1 is its index.
		int i = existingPlatforms.Count - 1;
		for (; i >= 0; i--) {
			if (existingPlatforms [i].IsFalling ()) {
				break;
			}

			idPlatform = existingPlatforms [i];
		}

		if (idPlatform != null) {
			if (idPlatform.terrain != PlatformDescriptor.TerrainType.NoTime) {
				AudioCenter.PlayClipAtPoint (flipSound, idPlatform.transform.position);

				// The start platform is raised by the old platform's height to sit at its top.
				GameObject platform = Instantiate (startPlatform, idPlatform.transform.position + Vector3.up*idPlatform.height, idPlatform.transform.rotation);

				idPlatform.FlipOut ();

				existingPlatforms.RemoveAt (i + 1);

				PlatformDescriptor pd2 = platform.GetComponent<PlatformDescriptor> ();

				pd2.number = idPlatform.number;
				idPlatform.ReattachItemTo (pd2);

				existingPlatforms.Insert (i + 1, pd2);
				platform.transform.parent = gameObject.transform;

				pd2.FlipIn ();

				idPlatform = pd2;
			}
		} else {
			Debug.Log ("There must be an available platform. Trying again.");
		}

		// The player reappears 7 units above the chosen platform.
		PlayerController.current.ResurrectIn (idPlatform.transform.position + Vector3.up * 7);
	}

	public void Restart() {
		BackToScene("GameScene");
	}

	public void BackToMenu() {
		BackToScene ("MainMenu");
	}

	/// <summary>
	/// Loads the scene directly when a video was watched, a purchase exists, or no interstitial is
	/// ready; otherwise it loads after the interstitial.
	/// </summary>
	void BackToScene(string sceneName) {
		if (videoWasWatched || UserState.current.purchase || !FyberController.IsInterstitialReady ()) {
			// timeScale is global and may still be 0 from Pause or Death, so it is reset before
			// loading.
			Time.timeScale = 1;
			SceneManager.LoadScene (sceneName);
		} else {
			FyberController.ShowInterstitial (() => {
				AnalyticsController.instance.LogEvent ("watchedInterstitialAd");
				Time.timeScale = 1;
				SceneManager.LoadScene (sceneName);
			});
		}
	}

	public void OpenAppRating() {
		Application.OpenURL ("market://details?id=com.braverex.tapjumpers");
	}

	public void TriggerAudio() {
		UserState.current.audio = !UserState.current.audio;

		UpdateAudio ();
	}

	void UpdateAudio() {
		audioButton.SetState (UserState.current.audio);
		// Audio is switched through the global listener volume: 1 or 0.
		AudioListener.volume = UserState.current.audio ? 1 : 0;
	}

	/// <summary>
	/// Applies the saved shadow setting to every light under the container.
	/// </summary>
	void UpdateShadows() {
		if (UserState.current.shadows) {
			foreach (Light light in lightsContainer.GetComponentsInChildren<Light>()) {
				light.shadows = LightShadows.Hard;
			}
		} else {
			foreach (Light light in lightsContainer.GetComponentsInChildren<Light>()) {
				light.shadows = LightShadows.None;
			}
		}
	}

	public void OpenLeaderboard() {
		LeaderBoardController.ShowLeaderBoard ();
	}

	/// <summary>
	/// Shares a localized message with the platform count and a link, together with a screenshot
	/// path under persistent data.
	/// </summary>
	public void ShareDeath(NativeShare ns) {
		string screenShotName = "screenshot.png";
		string localScreenshotPath = Application.persistentDataPath + "/" + screenShotName;

		string link = "https://play.google.com/store/apps/details?id=com.braverex.tapjumpers";
		ns.Share(string.Format(LocalizationSupport.dictionary["GAME_SHARE_MESSAGE"], maxPlatforms + 1, link), localScreenshotPath, string.Empty, "Tap Jumpers");
	}

	void OnDestroy() {
	}
}
