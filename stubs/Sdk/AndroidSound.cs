// Stand-in for the Android side of the native sound plugin that AudioCenter reaches through
// AndroidJavaClass / AndroidJavaObject: the Unity player's current activity and the plugin's sound pool,
// which plays nothing and logs each sound it would play with its volume.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace com.unity3d.player {
	public class UnityPlayerActivity { }

	public class UnityPlayer {
		public static object currentActivity = new UnityPlayerActivity();
	}
}

namespace com.dratera.androidsoundfix {
	public class AudioCenter {
		readonly Dictionary<int, string> sounds = new Dictionary<int, string>();
		int lastId;

		public AudioCenter (int maxStreams, object activity) { }

		public int loadSound (string path) {
			sounds[++lastId] = path;
			return lastId;
		}

		public void playSound (int id, float volume) {
			string path;
			if (sounds.TryGetValue(id, out path)) {
				Debug.Log("play sound " + path + " volume " + volume.ToString(CultureInfo.InvariantCulture));
			} else {
				Debug.Log("play sound: no sound loaded as " + id);
			}
		}

		public void unloadSound (int id) { sounds.Remove(id); }
	}
}
