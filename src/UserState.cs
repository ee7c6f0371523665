/*
 * Keeps the player's progress in one shared instance. The current property reads userstate.json
 * from persistentDataPath on first access, or starts from defaults when the file is absent, and
 * SaveState writes that same instance back. The Unlock and Complete methods add an id only when it
 * is not there yet, so their lists hold no duplicates. Changes stay in memory until SaveState is
 * called.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The player's saved progress, loaded from persistentDataPath on first use and written back by SaveState.
/// </summary>
[System.Serializable]
public class UserState {
	/// <summary>
	/// Steps are stored in tutorials as their int values, so reordering or inserting members
	/// changes what an existing save means.
	/// </summary>
	public enum TutorialStep {
		TapRightLeft,
		Machine,
		ItemSlow,
		ItemWings,
		ItemFlip
	}

	public const string STARTER_CHARACTER = "frog";
	const string FILE_NAME = "/userstate.json";

	static UserState loaded = null;

	/// <summary>
	/// The character chosen to play; not saved.
	/// </summary>
	public static CharacterDescriptor character;

	public int coins = 0;
	public int best = 0;
	public bool audio = true;
	public bool shadows = true;
	public bool purchase = false;
	public string characterId = STARTER_CHARACTER;
	public SystemLanguage language = Application.systemLanguage;
	public List<string> characters = new List<string>() { STARTER_CHARACTER };
	public List<int> worlds = new List<int>() { (int)PlatformDescriptor.WorldType.Grass };
	public List<int> worldNotifications = new List<int>();
	public List<int> tutorials = new List<int>();

	public static UserState current {
		get {
			if (loaded == null) {
				string path = Application.persistentDataPath + FILE_NAME;
				if (File.Exists(path)) {
					// If the file cannot be read or parsed, this throws before the assignment, so
					// loaded stays null and the next access tries again.
					loaded = JsonUtility.FromJson<UserState>(File.ReadAllText(path));
				} else {
					loaded = new UserState();
				}
			}
			return loaded;
		}
	}

	public static void SaveState() {
		File.WriteAllText(Application.persistentDataPath + FILE_NAME, JsonUtility.ToJson(current));
	}

	public bool IsCharacterUnlocked(string id) {
		return characters.Contains(id);
	}

	public void UnlockCharacter(string id) {
		if (!characters.Contains(id)) {
			characters.Add(id);
		}
	}

	public bool IsWorldUnlocked(PlatformDescriptor.WorldType world) {
		return worlds.Contains((int)world);
	}

	/// <summary>
	/// A newly unlocked world also waits in worldNotifications for its popup when notify is set.
	/// </summary>
	public void UnlockWorld(PlatformDescriptor.WorldType world, bool notify) {
		if (!IsWorldUnlocked(world)) {
			worlds.Add((int)world);
			if (notify) {
				// Only a world that was not yet unlocked is queued, so unlocking it again never
				// queues a second popup.
				worldNotifications.Add((int)world);
			}
		}
	}

	public bool IsTutorialCompleted(TutorialStep step) {
		return tutorials.Contains((int)step);
	}

	public void CompleteTutorial(TutorialStep step) {
		if (!IsTutorialCompleted(step)) {
			tutorials.Add((int)step);
		}
	}

	public SystemLanguage GetLanguage() {
		return language;
	}

	public void SetLanguage(SystemLanguage lang) {
		language = lang;
	}
}
