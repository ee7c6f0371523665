/*
 * Loads one language's JSON string table from Resources into a static dictionary that every scene
 * reads through its indexer.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;


public class LocalizationSupport : MonoBehaviour {

	[System.Serializable]
	public class LanguageData {
		public SystemLanguage language;
		public string label;
		public string file;
	}

	public class LanguageDictionary {
		public LocalizationSupport.LanguageData lang = null;
		JSONNode json;

		public LanguageDictionary(LocalizationSupport.LanguageData data) {
			LoadDictionary(data);
		}

		public void LoadDictionary(LocalizationSupport.LanguageData data) {
			lang = data;
			TextAsset f = Resources.Load<TextAsset>("Localization/"+data.file);
			json = JSON.Parse(f.text);
		}

		public string this[string key] {
			get {
				string result = json[key];
				// A missing key logs and returns the key itself, so untranslated text shows its
				// key.
				if (result == null) {
					Debug.Log("Label '"+key+" 'not found for "+lang.language.ToString());
					return key;
				} else {
					return result;
				}
			}
		}
	}

	public SystemLanguage defaultLanguage;
	public LanguageData[] languages;
	public static LanguageDictionary dictionary = null;

	public LanguageData GetLanguage(SystemLanguage lang) {
		foreach (LanguageData data in languages) {
			if (data.language == lang) {
				return data;
			}
		}
		return null;
	}

	void Awake () {
		// Loads only once; later instances in other scenes keep the first dictionary.
		if (dictionary == null) {
			LanguageData data = GetLanguage(UserState.current.GetLanguage());
			if (data == null) {
				Debug.Log("Language "+UserState.current.GetLanguage()+" not supported");
				// Falls back to the first configured language when the player's language has no
				// entry.
				dictionary = new LanguageDictionary(languages[0]);
			} else {
				dictionary = new LanguageDictionary(data);
			}
		}
	}
}
