/*
 * Shows the latest log messages in a UI Text. The first DebugUI to start becomes the target, and
 * Log does nothing until one with a consoleText exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DebugUI : MonoBehaviour {


	public Text consoleText;

	private List<string> lines = new List<string>();

	static DebugUI _current;

	// Use this for initialization
	void Start () {
		if (_current == null) {
			_current = this;
		}
		Log("-------");
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public static void Log(string message) {
		if (_current && _current.consoleText) {
			_current.lines.Add(message);
			// Keeps four lines, so a fifth message drops the oldest.
			if (_current.lines.Count > 4) {
				_current.lines.RemoveAt (0);
			}
			string text = string.Empty;
			foreach (string line in _current.lines) {
				text += line + "\n";
			}
			_current.consoleText.text = text;
		}
	}
}
