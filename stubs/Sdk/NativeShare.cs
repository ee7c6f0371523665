// Stand-in for the NativeShare plugin: a component whose Share logs what the share sheet would receive.
using System.IO;
using UnityEngine;

public class NativeShare : MonoBehaviour {
	public void Share (string body, string filePath, string url, string subject) {
		string file = string.IsNullOrEmpty(filePath) ? "none" : filePath + (File.Exists(filePath) ? " (exists)" : " (missing)");
		Debug.Log("share: " + body + " | file " + file + " | url " + url + " | subject " + subject);
	}
}
