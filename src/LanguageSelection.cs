/*
 * Clones a template button once per configured language under this object and hands each clone its
 * language data.
 */
using UnityEngine;

public class LanguageSelection : MonoBehaviour {

	public LocalizationSupport localizationData;
	public GameObject languageButton;

	// Use this for initialization
	void Start () {
		int i = 0;
		foreach(LocalizationSupport.LanguageData lang in localizationData.languages) {
			GameObject langButtonObject = Instantiate(languageButton, languageButton.transform.position, languageButton.transform.rotation);

			langButtonObject.transform.SetParent(transform, false);

			// Stacks clones 150 units apart, e.g. the third (i = 2) sits 300 below the template.
			langButtonObject.transform.localPosition += Vector3.down * 150 * i;
			langButtonObject.GetComponent<LanguageButton>().SetLanguage(lang);
			i ++;
		}
	}
}
