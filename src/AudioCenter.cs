/*
 * Plays sound effects on Android through a native Java sound object, caching the native id of each
 * clip so its file loads once. Awake keeps a single component and creates the shared native
 * object, which every static method needs, so Awake must run before any of them; Unload releases
 * every loaded sound.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioCenter : MonoBehaviour {

	static AudioCenter instance;

	AudioSource audioSource;

	public static AndroidJavaClass unityActivityClass;
	public static AndroidJavaObject activityObj;

	static AndroidJavaObject soundObj = null;

	static Dictionary<int, int> audioDic = new Dictionary<int, int>();

	public static void PrepareClip(AudioClip clip) {
		// Clips are keyed by the hash of their name and loaded from SoundFX/<name>.mp3, so two
		// clips with the same name share one native sound.
		int id = clip.name.GetHashCode();
        if (!audioDic.ContainsKey(id)) {
			audioDic.Add(id, soundObj.Call<int>("loadSound", "SoundFX/" + clip.name + ".mp3"));
			DebugUI.Log("Loading sound" + clip.name);
		}
	}

    public static void PlayClipAtPoint(AudioClip clip, Vector3 position) {
		int id = clip.name.GetHashCode();
		int nativeId;
		if (audioDic.ContainsKey(id)) {
			nativeId = audioDic[id];
		} else {
			nativeId = soundObj.Call<int>("loadSound", "SoundFX/" + clip.name + ".mp3");
			audioDic.Add(id, nativeId);
			DebugUI.Log("Loading before play sound" + clip.name);
		}
		// The native volume is a fifth of the listener volume, so 0.5 gives 0.1.
		soundObj.Call("playSound", nativeId, 0.2f * AudioListener.volume);
	}

	public static void Unload() {
		foreach (int i in audioDic.Values) {
			soundObj.Call("unloadSound", i);
		}
		audioDic.Clear();
	}

	void Awake() {
		if (instance == null || instance == this) 
		{
			instance = this;
		} 
		else 
		{
			Destroy(this);
			return;
		}
		unityActivityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		activityObj = unityActivityClass.GetStatic<AndroidJavaObject>("currentActivity");
		if (soundObj == null) {
			soundObj = new AndroidJavaObject("com.dratera.androidsoundfix.AudioCenter", 5, activityObj);
		}
	}
}
