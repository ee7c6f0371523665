/*
 * Animates a machine that draws a weighted random character and unlocks it. Use starts a timed
 * sequence that Update plays in three phases: hook down, hook up with the drawn character, then a
 * drop as the machine lifts away. After that the buttons return and onFinish fires. Reset undoes a
 * finished draw using the pose snapshotted in Start and rebuilds the pool from the selection's
 * available characters.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

public class RandomCharacter : MonoBehaviour {

	[Header("Machine")]
	public GameObject arm;
	public GameObject hook;
	public GameObject machine;
	public GameObject characterContainer;

	[Header("UI")]
	public GameObject coinsBuyButton;
	public GameObject backButton;
	public GameObject buyButton;
	public CharacterSelection characterSelect;

	public UnityEvent onFinish;

	private float grabbingTime;
	private float droppingTime;
	private Quaternion[] firstRotations;
	private Vector3[] firstPositions;
	private List<CharacterDescriptor> possibleCharacters = new List<CharacterDescriptor>();
	private int totalWeight;
	private float totalRotation;
	private float spinSpeed;
	private bool shouldReset;

	void Start () {
		// Reset restores these by index: rotations of this object and the container, then
		// positions of this object, machine, container and hook.
		this.firstRotations = new Quaternion[] {
			transform.localRotation,
			this.characterContainer.transform.localRotation
		};
		this.firstPositions = new Vector3[] {
			transform.position,
			this.machine.transform.position,
			this.characterContainer.transform.position,
			this.hook.transform.position
		};
	}

	public void Reset() {
		if (shouldReset) {
			this.buyButton.SetActive(true);
			transform.localScale = Vector3.one;
			this.arm.transform.localScale = Vector3.one * 0.5058f;

			transform.localRotation = this.firstRotations[0];
			this.characterContainer.transform.localRotation = this.firstRotations[1];

			transform.position = this.firstPositions[0];
			this.machine.transform.position = this.firstPositions[1];
			this.characterContainer.transform.position = this.firstPositions[2];
			this.hook.transform.position = this.firstPositions[3];

			// The drawn character is the container's first child, spawned during the grab phase.
			Destroy(this.characterContainer.transform.GetChild(0).gameObject);

			shouldReset = false;
		}

		possibleCharacters.Clear();
		totalWeight = 0;
		foreach(GameObject p in this.characterSelect.availableCharacters) {
			CharacterDescriptor character = p.GetComponent<CharacterDescriptor>();

			totalWeight += character.drawRate;
			possibleCharacters.Add(character);
		}

		if (possibleCharacters.Count == 0) {
			this.buyButton.SetActive(false);
		}
	}

	void Update () {
		// droppingTime runs for 3 s; motion happens only below 1.5 s, and the container turns 15
		// degrees per frame rather than per second.
		if (this.droppingTime > 0) {
			this.droppingTime -= Time.deltaTime;

			if (this.droppingTime <= 0) {
				this.characterContainer.transform.localRotation = transform.localRotation;
				this.backButton.SetActive(true);
				this.coinsBuyButton.SetActive(true);

				this.onFinish.Invoke();
			} else if (droppingTime < 1.5f) {
				this.machine.transform.Translate(Vector3.up * 23 * Time.deltaTime);
				transform.Translate(Vector3.down * 3 * Time.deltaTime);
				this.characterContainer.transform.Rotate(Vector3.right * 15);
			}
		} else if (grabbingTime > 0) {
			if (transform.localScale.x < 1.7f) {
				transform.localScale += Vector3.one * 1.5f * Time.deltaTime;
			}

			this.hook.transform.Translate(Vector3.down * 4 * Time.deltaTime);
			arm.transform.localScale += Vector3.up * 1.74f * Time.deltaTime;
			grabbingTime -= Time.deltaTime;

			if (grabbingTime <= 0) {
				// A negative value marks the 2 s return phase, which counts back up to zero.
				grabbingTime = -2f;

				GameObject c = Instantiate(GetCharacter().gameObject);
				c.transform.SetParent(this.characterContainer.transform, false);
			}
		} else if (grabbingTime < 0) {
			this.hook.transform.Translate(Vector3.up * 4 * Time.deltaTime);
			arm.transform.localScale += Vector3.down * 1.74f * Time.deltaTime;
			characterContainer.transform.Translate(Vector3.down * 4 * Time.deltaTime);

			grabbingTime += Time.deltaTime;

			if (grabbingTime > 0) {
				grabbingTime = 0;
				droppingTime = 3f;
			}
		}

		// A constant 10 deg/s turn plus a boost; Use's 360 decays at 90/s, reaching zero after
		// about 4 s.
		transform.Rotate(Vector3.up * (10 + this.spinSpeed) * Time.deltaTime);
		if (spinSpeed > 0) {
			spinSpeed -= Time.deltaTime * 90f;
		}
	}

	public void Use() {
		this.shouldReset = true;

		this.spinSpeed = 360f;
		this.grabbingTime = 2f;

		this.coinsBuyButton.SetActive(false);
		this.backButton.SetActive(false);
		buyButton.SetActive(false);
	}

	private CharacterDescriptor GetCharacter() {
		CharacterDescriptor drawChar;

		if (UserState.current.IsTutorialCompleted(UserState.TutorialStep.Machine)) {
			// Weighted draw: with rates 5, 3, 2 (total 10) and w = 6, the first is skipped leaving
			// 1, which falls in the second.
			int w = UnityEngine.Random.Range(0, totalWeight);
			drawChar = null;


			foreach (CharacterDescriptor chara in this.possibleCharacters) {
				if (w < chara.drawRate) {
					drawChar = chara;
					break;
				} else {
					w -= chara.drawRate;
				}
			}
		} else {
			// Until the Machine tutorial is done, the draw is fixed to pool index 5, and
			// completing the tutorial re-enables the character selection.
			drawChar = possibleCharacters[5];
			UserState.current.CompleteTutorial(UserState.TutorialStep.Machine);
			characterSelect.SetEnabled(true);
		}

		// Logs a duplicate or a fresh unlock, and either way unlocks and selects it.
		if (UserState.current.IsCharacterUnlocked(drawChar.id)) {
			AnalyticsController.instance.LogEvent("characterDuplicated", new Dictionary<string, object>() {
				{ "character", drawChar.id}
			});
		} else {
			AnalyticsController.instance.LogEvent("characterUnlocked", new Dictionary<string, object>() {
				{ "character", drawChar.id}
			});
		}

		// UnlockCharacter runs for duplicates too; the draw becomes the current character and is
		// saved before the selection refreshes.
		UserState.current.UnlockCharacter(drawChar.id);
		UserState.current.characterId = drawChar.id;
		UserState.SaveState();

		characterSelect.Refresh();


		return drawChar;
	}
}
