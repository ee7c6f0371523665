/*
 * Builds a row of character models from prefabs, lets the player drag it sideways with mouse or
 * touch, and glides it toward a character slot after release. Each character takes 4 units of the
 * scroll value `position`, so rounding position * 0.25 gives the selected index. MoveCharacters is
 * the only place that changes `position`, and it shifts every wrapper object by the same amount.
 * Start records the start position and calls ShowCharacters, which spawns the models, greys out
 * locked ones and scrolls to the saved character. Each frame either spins the chosen model in
 * details mode or handles input, resizes the models and shows the localized name.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

public class CharacterSelection : MonoBehaviour {

	public GameObject charactersObject;
	public GameObject menuPlatform;
	public GameObject[] availableCharacters;
	public Text characterName;
	public Material lockedMaterial;

	[Header("Details")]
	public Text nameText;
	public Text skillText;
	public Text descriptionText;

	public UnityEvent onClick;

	private float position = 0.0f;
	private bool detailsMode = false;

	private Vector3 startPosition;

	private List<CharacterDescriptor> characters = new List<CharacterDescriptor>();

	private bool enabled = true;

	private Vector2 limits;

	private float firstX;
	private float prevX;

	private float lastDiff;

	private bool moving = false;

	void Start () {
		// Input counts only inside a vertical band from 25% to 70% of the screen height; on a
		// 1000-pixel-tall screen that is y from 250 to 700.
		limits = new Vector2(Screen.height * 0.25f, Screen.height * 0.7f);
		startPosition = transform.position;
		ShowCharacters ();
	}

	public CharacterDescriptor GetCurrentCharacter() {
		// Returns the component on the prefab in availableCharacters, not on the spawned copy;
		// position 9.6 gives 2.4, which rounds to index 2.
		return availableCharacters [Mathf.RoundToInt(position * 0.25f)].GetComponent<CharacterDescriptor>();
	}
	
	void Update () {
		if (!gameObject.activeInHierarchy)
			return;
		if (detailsMode) {
			UpdateDetailsMode ();
		} else {
			UpdateInput ();
			UpdateSizes ();
			characterName.text = LocalizationSupport.dictionary [characters [Mathf.RoundToInt (position * 0.25f)].name];
		}
	}

	private void UpdateSizes() {
		foreach (CharacterDescriptor desc in characters) {
			GameObject g = desc.transform.parent.gameObject;
			// Models shrink with distance from the world origin, with a floor of 0.7: distance 0
			// gives 2, distance 3 gives 1.1, and distance 4.33 or more gives 0.7.
			float scale = Mathf.Max (2.0f - g.transform.position.magnitude * 0.3f, 0.7f);
			if (g.activeInHierarchy) {
				g.transform.localScale = Vector3.one * scale;
			}
		}
	}

	private void UpdateInput() {
		if (!enabled)
			return;
		float diff = 0f;
		if (Input.GetMouseButtonDown(0)) {
			if (InsideLimits (Input.mousePosition.y)) {
				this.prevX = Input.mousePosition.x;
				this.firstX = this.prevX;
				// While the row is still gliding, lastDiff is kept, so a press during the glide
				// does not count as a tap and the glide resumes after release.
				if (!this.moving)
					this.lastDiff = 0f;
				return;
			}
		}
		if (Input.GetMouseButtonUp(0)) {
			// A tap is a release with no recorded drag since the press.
			if (this.lastDiff == 0.0f && InsideLimits(Input.mousePosition.y) && !this.moving) {
				onClick.Invoke ();
			}
		}
		if (Input.GetMouseButton (0)) {
			if (InsideLimits (Input.mousePosition.y)) {
				// Movement within 2% of the screen width of the press point counts as zero, so
				// small jitter still allows a tap.
				if (Mathf.Abs (this.firstX - Input.mousePosition.x) >= Screen.width * 0.02) {
					// A mouse drag across the full screen width moves 20 units, which is five
					// characters; on a 1000-pixel-wide screen, 50 pixels to the left gives 1.
					diff = (this.prevX - Input.mousePosition.x) / Screen.width * 20f;
				} else {
					diff = 0f;
				}
				this.prevX = Input.mousePosition.x;
				MoveCharacters (diff);
				if (diff != 0f) {
					lastDiff = diff;
				}
				return;
			}
		}
		// The touch path is reached only when the mouse checks above have not returned, and it
		// moves half as far per pixel.
		if (Input.touchCount > 0 && InsideLimits (Input.GetTouch (0).position.y)) {
			if (Input.GetTouch (0).phase == TouchPhase.Began) {
				this.prevX = Input.GetTouch (0).position.x;
				this.firstX = this.prevX;
				this.lastDiff = 0f;
			} else if (Input.GetTouch (0).phase == TouchPhase.Ended && lastDiff == 0f) {
				onClick.Invoke();
			}
			if (Mathf.Abs (this.firstX - Input.GetTouch (0).position.x) >= Screen.width * 0.02) {
				diff = (this.prevX - Input.GetTouch (0).position.x) / Screen.width * 10f;
			} else {
				diff = 0f;
			}
			this.prevX = Input.GetTouch (0).position.x;
			MoveCharacters (diff);
			if (diff != 0f) {
				lastDiff = diff;
			}
			return;
		}
		// After release the row moves 0.2 per frame in the direction of the last drag until it is
		// within 0.2 of a multiple of 4. For example, from 5.0 after a rightward drag it stops at
		// about 7.8, which rounds to index 2.
		float progress = (position + 4.0f) % 4;
		if (this.lastDiff < 0f && progress > 0.2f) {
			MoveCharacters (-0.2f);
			this.moving = true;
		} else if (this.lastDiff > 0f && progress < 3.8f) {
			MoveCharacters (0.2f);
			this.moving = true;
		} else {
			this.moving = false;
		}
	}

	private bool InsideLimits(float y) {
		return y > limits.x && y < limits.y;
	}

	private void MoveCharacters(float delta) {
		// A step that would leave the range 0 to (count - 1) * 4 is dropped whole, not clamped,
		// which also ends the glide at either end.
		if (position + delta < 0.0f || position + delta > (characters.Count - 1) * 4)
			return;
		position += delta;
		foreach (CharacterDescriptor desc in characters) {
			GameObject g = desc.transform.parent.gameObject;
			g.transform.Translate ((Vector3.back + Vector3.right) * delta);
		}
	}

	public void SetDetailsMode(bool mode) {
		// The early return keeps the 2-unit raise and lower from being applied twice.
		if (mode == detailsMode)
			return;
		this.detailsMode = mode;

		if (mode) {
			transform.Translate (Vector3.up * 2f);
			CharacterDescriptor current = GetCurrentLocalCharacter ();
			foreach (CharacterDescriptor desc in characters) {
				if (desc != current)
					desc.gameObject.SetActive (false);
			}
			//UI
			nameText.text = LocalizationSupport.dictionary[current.name];
			skillText.text = LocalizationSupport.dictionary[current.skill];
			descriptionText.text = LocalizationSupport.dictionary[current.description];
			menuPlatform.gameObject.SetActive (false);
		} else {
			foreach (CharacterDescriptor desc in characters) {
				desc.gameObject.SetActive (true);
			}
			transform.Translate (Vector3.down * 2f);
			// Undoes the spin from details mode by copying this object's rotation and turning it
			// 180 degrees, as ShowCharacters does.
			GetCurrentLocalCharacter().transform.parent.transform.localRotation = transform.localRotation;
			GetCurrentLocalCharacter ().transform.parent.transform.Rotate (Vector3.up * 180);
			menuPlatform.gameObject.SetActive (true);
		}
	}

	private void UpdateDetailsMode() {
		GameObject g = GetCurrentLocalCharacter ().transform.parent.gameObject;
		g.transform.Rotate (Vector3.up * 45f * Time.deltaTime);
		// The model stays at a fixed scale of 2 while in details mode, because UpdateSizes does
		// not run then.
		g.transform.localScale = Vector3.one * 2f;
	}

	public CharacterDescriptor GetCurrentLocalCharacter() {
		return characters [Mathf.RoundToInt (position * 0.25f)];
	}

	public void Refresh() {
		lastDiff = 0f;
		transform.position = startPosition;
		position = 0.0f;
		foreach(CharacterDescriptor desc in characters) {
			Destroy (desc.transform.parent.gameObject);
		}
		characters.Clear ();
		ShowCharacters ();
	}

	public void ShowCharacters() {
		// The 4-unit spacing here matches the 0.25 factor used to turn `position` into an index.
		Vector3 delta = (Vector3.back + Vector3.right) * 4;
		float targetPosition = 0;
		for (int i = 0; i < availableCharacters.Length; i++) {
			GameObject g = Instantiate (availableCharacters [i], Vector3.zero, transform.rotation);
			//add parent
			GameObject parent = new GameObject ();
			parent.transform.position = transform.position + delta * i;
			parent.transform.Rotate (Vector3.up * 180);
			// Because worldPositionStays is false, the computed position becomes a local position
			// under charactersObject.
			parent.transform.SetParent (charactersObject.transform, false);

			g.transform.SetParent (parent.transform, false);

			CharacterDescriptor c = g.GetComponent<CharacterDescriptor> ();
			characters.Add (c);
			if (UserState.current != null && UserState.current.characterId == c.id) {
				// The scroll target is set here and applied once after the loop; i * 4 never goes
				// past the upper bound that MoveCharacters checks.
				targetPosition = i * 4;
			}
			if (UserState.current.IsCharacterUnlocked (c.id) == false) {
				Renderer[] ren = g.transform.GetComponentsInChildren<Renderer> ();
				foreach (Renderer r in ren) {
					Color currentColor = r.material.color;
					r.material = lockedMaterial;
					// Dividing the channel sum by 5 instead of 3 makes the grey darker than the
					// average; white gives 0.6.
					float grey = (currentColor.r + currentColor.g + currentColor.b) * 0.2f;
					r.material.color = new Color (grey, grey, grey);
				}

			}
		}

		MoveCharacters (targetPosition);
	}

	/// <summary>
	/// This private flag hides the component's own enabled property, so it stops only UpdateInput;
	/// Update keeps running.
	/// </summary>
	public void SetEnabled(bool en) {
		this.enabled = en;
	}

}
