/*
 * Picks a random world from UserState.current.worlds for this door and swings the door open when
 * the player comes within 6 units. After the first Activate call it spins the platform, then runs
 * the callback.
 */
using System;
using UnityEngine;

public class DoorBehaviour : MonoBehaviour {

	public PlatformDescriptor.WorldType nextWorld;

	public GameObject picture;
	public Texture[] worldTextures;

	float openTime;
	bool open = false;

	GameObject door;
	GameObject doorRight;
	GameObject doorLeft;
	GameObject platform;

	bool activeDoor = true;

	float remainingDegrees = 1f;

	Action whenActivated;

	// Use this for initialization
	void Start () {
		platform = transform.Find ("NormalPlatform").gameObject;
		door = transform.Find ("Door").gameObject;
		doorLeft = door.transform.Find ("DoorLeft").gameObject;
		doorRight = door.transform.Find ("DoorRight").gameObject;

		Array types = Enum.GetValues(typeof(PlatformDescriptor.WorldType));
		int selectedType = UnityEngine.Random.Range(0, UserState.current.worlds.Count);
		// The world value doubles as the index into worldTextures.
		nextWorld = (PlatformDescriptor.WorldType)UserState.current.worlds[selectedType];
		picture.GetComponent<Renderer>().material.mainTexture = worldTextures[UserState.current.worlds[selectedType]];
	}
	
	// Update is called once per frame
	void Update () {
		if (!activeDoor) {
			if (remainingDegrees > 0) {
				// Rotate another 400 degrees per second
				float angle = Mathf.Min(remainingDegrees + 0.1f, 400f * Time.deltaTime);
				platform.transform.Rotate(Vector3.up * angle);
				remainingDegrees -= angle;
				if (remainingDegrees <= 0f) {
					whenActivated();
				}
			}
			return;
		}

		// An openTime of 0 means the player has not yet come close.
		if (openTime == 0) {
			if (GameLogic.current) {
				float distance = (PlayerController.current.transform.position - transform.position).magnitude;
				if (distance < 6) {
					openTime = Time.time;
				}
			}
		} else if (!open) {
			float secondsOpen = Time.time - openTime;
			// The step each frame shrinks from 4 degrees to 0 at about 1.33 s, and the door counts
			// as open after 3 s.
			float doorRotation = Mathf.Max(4 - secondsOpen * 3f, 0f);
			doorLeft.transform.Rotate(Vector3.up * doorRotation);
			doorRight.transform.Rotate(-Vector3.up * doorRotation);
			if (secondsOpen > 3f) {
				open = true;
			}
		}
	}

	public void Activate(Action callback) {
		if (activeDoor) {
			GameObject.Destroy(door);
			GameObject.Destroy(picture.transform.parent.gameObject);
			activeDoor = false;
			whenActivated = callback;
		}
	}

	public bool IsActive() {
		return activeDoor;
	}
}
