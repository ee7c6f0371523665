/*
 * Holds inspector-set data for one playable character: its id, display text, draw rate, and the
 * ability flags and multipliers.
 */
using UnityEngine;

public class CharacterDescriptor : MonoBehaviour {
	public int drawRate = 1;
	public string id;
	public string name;
	public string skill;
	[TextArea(3,7)]
	public string description;

	/// <summary>
	/// By default every ability flag is off, the factors and the reduction are 1, and the
	/// double-coin chance is 0.
	/// </summary>
	[Header("Abilities")]
	public bool waterIsQuicksand = false;
	public bool breaksPlatforms = false;
	public bool doesntBreakPlatforms = false;
	public bool inmuneToLava = false;
	public bool breaksRocks = false;
	public float iceFactor = 1;
	public float waterFactor = 1;
	public float slowItemFactor = 1;
	public float wingsItemFactor = 1;
	public int flipItemFactor = 1;
	public bool startsWithItem = false;
	public float chanceOfDoubleCoins = 0;
	public bool stopsPlatforms = false;
	public int enemyProbabilityReduction = 1;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
