/*
 * Checks the defaults a new player gets from an empty data directory, then that changes written by
 * SaveState come back in a freshly loaded state.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class UserStateTests {
	/// <summary>
	/// Nulls the private static loaded field so the next read of UserState.current gives a new
	/// object (the NotSame check depends on it) loaded from the current data directory.
	/// </summary>
	static UserState Reload() {
		typeof(UserState).GetField("loaded", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		return UserState.current;
	}

	[Fact]
	public void NewStateLetsTheStarterPlayAndSavedStateLoadsBack() {
		Application.persistentDataPath = ExampleRun.NewDataDir();
		UserState state = Reload();
		Assert.True(state.IsCharacterUnlocked(UserState.STARTER_CHARACTER));
		Assert.Equal(UserState.STARTER_CHARACTER, state.characterId);
		Assert.True(state.IsWorldUnlocked(PlatformDescriptor.WorldType.Grass));
		Assert.False(state.IsWorldUnlocked(PlatformDescriptor.WorldType.Desert));
		Assert.False(state.IsTutorialCompleted(UserState.TutorialStep.TapRightLeft));
		Assert.True(state.audio && state.shadows);

		state.coins = 250;
		state.UnlockCharacter("owl");
		// Unlocking Snow twice still leaves a single Snow entry in worldNotifications, as the
		// later array comparison requires.
		state.UnlockWorld(PlatformDescriptor.WorldType.Snow, true);
		state.UnlockWorld(PlatformDescriptor.WorldType.Snow, true);
		state.CompleteTutorial(UserState.TutorialStep.Machine);
		state.SetLanguage(SystemLanguage.Spanish);
		UserState.SaveState();

		UserState loaded = Reload();
		Assert.NotSame(state, loaded);
		Assert.Equal(250, loaded.coins);
		Assert.True(loaded.IsCharacterUnlocked("owl"));
		// Cat and ItemFlip were never set, so these show that loading adds nothing beyond what was
		// saved.
		Assert.False(loaded.IsCharacterUnlocked("cat"));
		Assert.True(loaded.IsWorldUnlocked(PlatformDescriptor.WorldType.Snow));
		Assert.Equal(new[] { (int)PlatformDescriptor.WorldType.Snow }, loaded.worldNotifications.ToArray());
		Assert.True(loaded.IsTutorialCompleted(UserState.TutorialStep.Machine));
		Assert.False(loaded.IsTutorialCompleted(UserState.TutorialStep.ItemFlip));
		Assert.Equal(SystemLanguage.Spanish, loaded.GetLanguage());
	}
}
