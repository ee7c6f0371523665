// The start: sets the data folder, builds the prefabs and registers both scenes, loads MainMenu, then
// runs frames of 1/30 s on typed commands (one a line) until `quit` or the end of input.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Program {
	public static void Main (string[] args) {
		Console.OutputEncoding = new UTF8Encoding(false);
		Host.Setup(args.Length > 0 ? args[0] : "save", args.Length > 1 ? args[1] : null);
		Engine.Load("MainMenu");
		Host.Frame();
		Host.Run(Console.In, Console.Out);
	}
}

/// <summary>
/// The host's part, public so a test can drive the game in-process: Setup once, Engine.Load("MainMenu"),
/// Frame(), then Execute one command line at a time.
/// </summary>
public static class Host {
	public const float FRAME = 1f / 30f;
	public static readonly Vector3 MIDDLE = new Vector3(360, 640, 0);

	/// <summary>The cross-promotion feed address given to the start, or null for the script's own.</summary>
	public static string FeedUrl;
	/// <summary>The inactive, kept root under which the prefabs live.</summary>
	public static GameObject Holder;

	static TextWriter output = Console.Out;
	static bool hooked;
	static int loads;

	public static void Setup (string dataDir, string feedUrl) {
		Directory.CreateDirectory(dataDir);
		Application.persistentDataPath = Path.GetFullPath(dataDir);
		FeedUrl = feedUrl;
		if (!hooked) {
			hooked = true;
			Engine.LogReceived += message => output.WriteLine("log: " + message);
		}
		if (Holder == null) {
			Engine.Build(() => {
				Holder = new GameObject("Prefabs");
				Holder.SetActive(false);
				Prefabs.Make(Holder.transform);
			});
			UnityEngine.Object.DontDestroyOnLoad(Holder);
		}
		Engine.RegisterScene("MainMenu", () => { loads++; MainMenuScene.Build(); });
		Engine.RegisterScene("GameScene", () => { loads++; GameScene.Build(); });
	}

	public static void Run (TextReader input, TextWriter writer) {
		string line;
		while ((line = input.ReadLine()) != null) {
			bool goOn = Execute(line, writer);
			writer.Flush();
			if (!goOn) {
				break;
			}
		}
		writer.Flush();
	}

	/// <summary>One frame; when it loaded a scene, one more so the new scene's Starts have run.</summary>
	public static void Frame () {
		int before = loads;
		Engine.Step(FRAME);
		if (loads != before) {
			Engine.Step(FRAME);
		}
	}

	public static void Frames (int count) {
		for (int i = 0; i < count; i++) {
			Frame();
		}
	}

	/// <summary>Runs one command line; false after `quit`.</summary>
	public static bool Execute (string line, TextWriter writer) {
		output = writer;
		string text = line.Trim();
		int space = text.IndexOf(' ');
		string command = space < 0 ? text : text.Substring(0, space);
		string arg = space < 0 ? string.Empty : text.Substring(space + 1).Trim();
		float number;
		bool isNumber = float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
		switch (command) {
		case "":
			break;
		case "quit":
			return false;
		case "show":
			Show(writer);
			break;
		case "click":
			Button button = FindButton(arg);
			if (button == null) {
				writer.WriteLine("no button " + arg);
			} else {
				button.onClick.Invoke();
				Frame();
			}
			break;
		case "right":
		case "left":
			Engine.KeyDown(command == "right" ? KeyCode.RightArrow : KeyCode.LeftArrow);
			Frame();
			break;
		case "wait":
			if (!isNumber) {
				goto default;
			}
			Frames(Mathf.RoundToInt(number * 30));
			break;
		case "swipe":
			if (!isNumber) {
				goto default;
			}
			Swipe(number);
			break;
		case "tap":
			Engine.Mouse(MIDDLE, true, true, false);
			Frame();
			Engine.Mouse(MIDDLE, false, false, true);
			// The release frame runs the carousel's onClick; one more lets the shown screen start.
			Frames(2);
			break;
		case "pause":
		case "resume":
			Engine.Broadcast("OnApplicationPause", command == "pause");
			Frame();
			break;
		case "seed":
			int seed;
			if (!int.TryParse(arg, NumberStyles.Integer, CultureInfo.InvariantCulture, out seed)) {
				goto default;
			}
			UnityEngine.Random.InitState(seed);
			break;
		default:
			writer.WriteLine("unknown command: " + text);
			break;
		}
		return true;
	}

	/// <summary>
	/// Presses in the middle, drags by pixels in steps of 10 (the carousel ignores the first 2% of the
	/// screen width), releases, then lets the carousel settle on the next character in that direction.
	/// </summary>
	static void Swipe (float pixels) {
		Engine.Mouse(MIDDLE, true, true, false);
		Frame();
		int steps = Math.Max(1, (int)Math.Ceiling(Math.Abs(pixels) / 10f));
		Vector3 position = MIDDLE;
		for (int i = 1; i <= steps; i++) {
			position = MIDDLE + Vector3.right * (pixels * i / steps);
			Engine.Mouse(position, false, true, false);
			Frame();
		}
		Engine.Mouse(position, false, false, true);
		Frame();
		Frames(60);
	}

	static bool IsHolder (GameObject root) {
		return Holder != null && root == Holder;
	}

	public static void Show (TextWriter writer) {
		writer.WriteLine("== " + Engine.SceneName);
		foreach (GameObject root in Engine.Roots()) {
			if (!IsHolder(root)) {
				ShowTexts(root.transform, writer);
			}
		}
		if (Engine.SceneName == "GameScene") {
			foreach (string row in Map()) {
				writer.WriteLine(row);
			}
		}
	}

	static void ShowTexts (Transform t, TextWriter writer) {
		if (!t.gameObject.activeSelf) {
			return;
		}
		Text text = t.GetComponent<Text>();
		if (text != null && text.enabled) {
			writer.WriteLine(t.name + ": " + (text.text ?? string.Empty).TrimEnd('\n'));
		}
		RawImage image = t.GetComponent<RawImage>();
		if (image != null && image.enabled && image.texture != null) {
			writer.WriteLine(t.name + ": [image]");
		}
		for (int i = 0; i < t.childCount; i++) {
			ShowTexts(t.GetChild(i), writer);
		}
	}

	/// <summary>The first active, enabled Button named name or whose label reads name.</summary>
	public static Button FindButton (string name) {
		foreach (GameObject root in Engine.Roots()) {
			if (!IsHolder(root)) {
				Button found = FindButton(root.transform, name);
				if (found != null) {
					return found;
				}
			}
		}
		return null;
	}

	static Button FindButton (Transform t, string name) {
		if (!t.gameObject.activeSelf) {
			return null;
		}
		Button button = t.GetComponent<Button>();
		if (button != null && button.enabled) {
			Text label = t.GetComponentInChildren<Text>();
			if (t.name == name || (label != null && label.text == name)) {
				return button;
			}
		}
		for (int i = 0; i < t.childCount; i++) {
			Button found = FindButton(t.GetChild(i), name);
			if (found != null) {
				return found;
			}
		}
		return null;
	}

	static int Tile (float v) {
		return (int)Math.Floor(v / 4f + 0.5f);
	}

	/// <summary>
	/// 11 rows of 11 tiles of 4x4 around the player, far row (larger z) first, x to the right: '@' the
	/// player, 'D' a door, 'R' a rock on a platform, an item on a platform (U usable, C coin, H hourglass,
	/// B bad luck), a platform's terrain initial, '.' nothing. Platforms sunk more than 3 units below the
	/// player (falling or discarded) are left out.
	/// </summary>
	public static string[] Map () {
		PlayerController player = PlayerController.current;
		if (player == null) {
			return new string[0];
		}
		Vector3 p = player.transform.position;
		int px = Tile(p.x), pz = Tile(p.z);
		char[,] map = new char[11, 11];
		for (int z = 0; z < 11; z++) {
			for (int x = 0; x < 11; x++) {
				map[z, x] = '.';
			}
		}
		foreach (GameObject root in Engine.Roots()) {
			if (IsHolder(root)) {
				continue;
			}
			foreach (PlatformDescriptor pd in root.GetComponentsInChildren<PlatformDescriptor>()) {
				Vector3 q = pd.transform.position;
				int x = Tile(q.x) - px + 5, z = Tile(q.z) - pz + 5;
				if (x < 0 || x > 10 || z < 0 || z > 10 || q.y + pd.height < p.y - 3) {
					continue;
				}
				char c = pd.GetComponent<DoorBehaviour>() != null ? 'D' : Initial(pd.terrain);
				if (map[z, x] != 'D' && map[z, x] != 'R') {
					map[z, x] = c;
				}
			}
			foreach (RockBehaviour rock in root.GetComponentsInChildren<RockBehaviour>()) {
				Vector3 q = rock.transform.position;
				int x = Tile(q.x) - px + 5, z = Tile(q.z) - pz + 5;
				if (x >= 0 && x <= 10 && z >= 0 && z <= 10 && q.y >= p.y - 3 && map[z, x] != 'D') {
					map[z, x] = 'R';
				}
			}
			foreach (ItemDescriptor item in root.GetComponentsInChildren<ItemDescriptor>()) {
				Vector3 q = item.transform.position;
				int x = Tile(q.x) - px + 5, z = Tile(q.z) - pz + 5;
				if (x >= 0 && x <= 10 && z >= 0 && z <= 10 && q.y >= p.y - 3) {
					map[z, x] = "UCHB"[(int)item.itemType];
				}
			}
		}
		map[5, 5] = '@';
		string[] rows = new string[11];
		for (int z = 10; z >= 0; z--) {
			StringBuilder row = new StringBuilder();
			for (int x = 0; x < 11; x++) {
				row.Append(map[z, x]);
			}
			rows[10 - z] = row.ToString();
		}
		return rows;
	}

	static char Initial (PlatformDescriptor.TerrainType terrain) {
		switch (terrain) {
		case PlatformDescriptor.TerrainType.Grass: return 'g';
		case PlatformDescriptor.TerrainType.Mud: return 'm';
		case PlatformDescriptor.TerrainType.Ice: return 'i';
		case PlatformDescriptor.TerrainType.Water: return 'w';
		case PlatformDescriptor.TerrainType.Quicksand: return 'q';
		case PlatformDescriptor.TerrainType.Lava: return 'l';
		case PlatformDescriptor.TerrainType.Neutral: return 'n';
		default: return '?';
		}
	}
}
