/*
 * GetCoins plays the coin sound at the player, adds the coins to the user's balance, shows the
 * amount on the coins screen and saves state.
 */
using UnityEngine;
using UnityEngine.UI;

public class FacebookCoinRewarder: MonoBehaviour {

	public GameObject coinsScreen;
	public Text coinsText;

	public AudioClip coinsSound;

	// Use this for initialization
	void Start () {
		if (coinsSound) {
			AudioCenter.PrepareClip (coinsSound);
		}
	}

	public void GetCoins(int coins) {
		if (coinsSound) {
			AudioCenter.PlayClipAtPoint (coinsSound, PlayerController.current.transform.position);
		}
		UserState.current.coins += coins;
		coinsText.text = "X" + coins;
		coinsScreen.SetActive (true);
		UserState.SaveState ();
	}
}
