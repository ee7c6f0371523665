/*
 * Keeps one persistent instance that first loads a cached games feed from persistent storage. It
 * then downloads the feed again and fetches each listed image that is not yet on disk. Only after
 * every image is saved does it write the new feed to the cache and rebuild the game list. The
 * static IsReady and UpdateImage let other scripts pick a random game, load its cached image into
 * a RawImage and get its link.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.UI;

public class CrossPromotion : MonoBehaviour {

	/// <summary>
	/// A second copy created by a scene reload destroys itself in Awake, so there is only one.
	/// </summary>
	private static CrossPromotion initial = null;

	private List<KeyValuePair<string,string>> availableGames = new List<KeyValuePair<string,string>>();

	private JSONNode crossJson;

	/// <summary>
	/// Being static, this flag outlives scene loads, so the popup that sets it shows once per run.
	/// </summary>
	public static bool showed = false;

	public string feedUrl = "https://cdn.game-studio.example/tapjumpers/cross.json";

	void Awake() {
		if (initial != null) {
			Destroy (gameObject);
			return;
		}
		initial = this;
		DontDestroyOnLoad (gameObject);
	}

	void Start () {
		if (File.Exists (Application.persistentDataPath + "/cp.json") ) {
			String jsonText = File.ReadAllText (Application.persistentDataPath + "/cp.json");
			crossJson = JSON.Parse (jsonText);
			Debug.Log ("Parsed stored json");
			PrepareAvailableGames ();
		}
		// The cached list is built before the download starts, so games are available while the
		// network request is pending.
		StartCoroutine ("UpdateJson");
	}

	void Update() {
	}

	IEnumerator UpdateJson() {
		WWW www = new WWW(feedUrl);
		yield return www;
		JSONNode finalJson = null;
		Dictionary<string,string> imagesToLoad = new Dictionary<string,string>();
		// A missing field, or a duplicate id that makes Dictionary.Add throw, leaves finalJson
		// null, and the cached feed stays in use.
		try {
			JSONNode json = JSON.Parse (www.text);
			foreach (JSONNode node in json["games"].Children) {
				imagesToLoad.Add ((String)node ["id"], (String)node ["img"]);
			}
			finalJson = json;		
			Debug.Log ("Cross promotion file updated with " + imagesToLoad.Count + " entries");
		} catch (Exception e) {
			Debug.Log ("Error loading cross promotion file: " + e.Message);
		}
		if (finalJson != null) {
			foreach (KeyValuePair<string,string> kv in imagesToLoad) {
				string imagePath = ImagePath (kv.Key);
				if (imagePath == null) {
					Debug.Log ("CrossPromotion: Invalid image id " + kv.Key + ". Skipping.");
					continue;
				}
				if (File.Exists (imagePath)) {
					Debug.Log ("CrossPromotion: Image cp_" + kv.Key + " already exists. Skipping.");
					continue;
				}
				WWW wwwImage = new WWW(kv.Value);
				yield return wwwImage;
				if (wwwImage.error != null) {
					Debug.Log ("CrossPromotion: Error loading image " + kv.Key + ": " + wwwImage.error);
					// One failed image ends the coroutine: the feed is not saved and the list is
					// not rebuilt, but images saved earlier stay on disk and are skipped next
					// time.
					yield break;
				}
				FileStream file = File.Open (imagePath, FileMode.Create);
				file.Write (wwwImage.bytes, 0, wwwImage.bytes.Length);
				file.Close ();
				Debug.Log ("CrossPromotion: Loaded image " + kv.Key);
			}
			FileStream jsonFile = File.Open (Application.persistentDataPath + "/cp.json", FileMode.Create);
			// Saves the raw downloaded bytes, not the parsed tree.
			jsonFile.Write (www.bytes, 0, www.bytes.Length);
			jsonFile.Close ();

			Debug.Log ("Updated cross promotion json file");
			crossJson = finalJson;
			PrepareAvailableGames ();
		}

	}

	private void PrepareAvailableGames() {
		availableGames.Clear ();
		foreach (JSONNode node in crossJson["games"].Children) {
			// Only whether the id gives a usable path is checked here, not whether the image file
			// exists.
			if (ImagePath (node ["id"].Value) == null) {
				continue;
			}
			availableGames.Add (new KeyValuePair<string, string> (node ["id"].Value, node ["href"].Value));
		}
	}

	private static string ImagePath(string id) {
		try {
			// Resolves cp_<id> inside the persistent data folder and returns null if the result
			// falls outside it or the path cannot be resolved. For example, id "a" stays inside,
			// while "../../x" climbs out and gives null.
			string baseDir = Path.GetFullPath (Application.persistentDataPath).TrimEnd (Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			string path = Path.GetFullPath (Path.Combine (baseDir, "cp_" + id));
			return path.StartsWith (baseDir + Path.DirectorySeparatorChar, StringComparison.Ordinal) ? path : null;
		} catch (Exception) {
			return null;
		}
	}

	public static bool IsReady() {
		return initial != null && initial.availableGames.Count > 0;
	}

	/// <summary>
	/// Needs IsReady to be true first. The 2x2 texture is a placeholder that LoadImage resizes to
	/// the image.
	/// </summary>
	public static string UpdateImage(RawImage image) { //returns href
		int rnd = UnityEngine.Random.Range (0, initial.availableGames.Count);
		Texture2D tex = new Texture2D(2,2);
		byte[] bytes = File.ReadAllBytes (ImagePath (initial.availableGames [rnd].Key));
		tex.LoadImage (bytes);
		image.texture = tex;
		return initial.availableGames [rnd].Value;
	}
}
