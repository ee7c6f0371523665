/*
 * SetLanguage must be called first to fill the label and the language data. Select then loads that
 * language's dictionary, saves the choice and reloads the main menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageButton : MonoBehaviour {

	private LocalizationSupport.LanguageData languageData;

	public void SetLanguage(LocalizationSupport.LanguageData data) {
		this.GetComponentInChildren<Text> ().text = data.label;
		languageData = data;
	}

	public void Select() {
		LocalizationSupport.dictionary.LoadDictionary (languageData);
		UserState.current.SetLanguage (languageData.language);
		UserState.SaveState ();
		UnityEngine.SceneManagement.SceneManager.LoadScene ("MainMenu");
	}
}
