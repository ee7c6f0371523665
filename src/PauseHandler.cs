/*
 * Calls AndroidPause on each pause or resume notification, since pauseStatus is not read, then
 * calls AndroidResume once on the next Update.
 */
using UnityEngine;

public class PauseHandler : MonoBehaviour {
    private bool wasPaused;

    void Start () {
	}

    void OnApplicationPause(bool pauseStatus) {
        wasPaused = true;
        FyberAdColonyFix.AndroidPause();
    }

    void Update() {
        if (wasPaused) {
            wasPaused = false;
            FyberAdColonyFix.AndroidResume();
        }
    }
}
