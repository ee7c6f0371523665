// The prefabs both scenes use (characters, platforms, door, items, particles, UI templates) and the
// small builders the scenes share. Art is blank (new Material, Sprite, Texture2D); sounds are named clips.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TerrainType = PlatformDescriptor.TerrainType;
using WorldType = PlatformDescriptor.WorldType;

/// <summary>
/// The shared builders are used through using static by both scenes and called directly by Prefabs.
/// </summary>
public static class Parts {
	/// <summary>
	/// SetParent with false keeps the new object's identity local transform, so it sits at the
	/// parent's origin. Deactivation comes after parenting.
	/// </summary>
	public static GameObject Obj (string name, Transform parent = null, bool active = true) {
		GameObject g = new GameObject(name);
		if (parent != null) {
			g.transform.SetParent(parent, false);
		}
		if (!active) {
			g.SetActive(false);
		}
		return g;
	}

	public static Transform Panel (string name, Transform parent, bool active) {
		return Obj(name, parent, active).transform;
	}

	/// <summary>A Text; a localized one holds its key and a LocalizationComponent translates it.</summary>
	public static Text Label (string name, Transform parent, string text, bool localized = false) {
		// A localized label only gains a LocalizationComponent, and its text stays the key until
		// that component translates it.
		GameObject g = Obj(name, parent);
		Text t = g.AddComponent<Text>();
		t.text = text;
		if (localized) {
			g.AddComponent<LocalizationComponent>();
		}
		return t;
	}

	/// <summary>A Button with a child label of the same name (a localization key unless plain).</summary>
	public static Button Btn (string name, Transform parent, string label, UnityAction action, bool localized = true) {
		// Unlike Label, this defaults to localized. The child label takes the button's name, and
		// Host.FindButton matches either that name or the label text.
		GameObject g = Obj(name, parent);
		Button b = g.AddComponent<Button>();
		// When label is null no child Text is made, so callers can add a differently built label
		// themselves.
		if (label != null) {
			Label(name, g.transform, label, localized);
		}
		// When action is null no listener is added. CoinPack relies on this and attaches pack.Buy
		// itself.
		if (action != null) {
			b.onClick.AddListener(action);
		}
		return b;
	}

	/// <summary>
	/// Being generic, it returns the same component it was given, for example a Button, so calls
	/// can be chained.
	/// </summary>
	public static T WithImage<T> (T c) where T : Component {
		c.gameObject.AddComponent<Image>();
		return c;
	}

	public static Text Animated (Text t) {
		t.gameObject.AddComponent<Animator>();
		return t;
	}

	/// <summary>
	/// It adds an Image first, then an OnOffButton with blank "on" and "off" sprites, and returns
	/// the OnOffButton rather than the Button.
	/// </summary>
	public static OnOffButton OnOff (Button b) {
		WithImage(b);
		OnOffButton o = b.gameObject.AddComponent<OnOffButton>();
		o.onStateSprite = new Sprite { name = "on" };
		o.offStateSprite = new Sprite { name = "off" };
		return o;
	}

	/// <summary>An inactive popup with a message and an OK button that hides it, or runs ok instead.</summary>
	public static GameObject Popup (string name, Transform parent, string key, UnityAction ok) {
		// The popup is created inactive, so it only shows once a script activates it.
		GameObject g = Obj(name, parent, false);
		Label("Message", g.transform, key, true);
		// When ok is null, the default lambda captures g and hides this popup itself.
		Btn("OK", g.transform, "OK", ok ?? (() => g.SetActive(false)));
		return g;
	}

	/// <summary>
	/// The clip carries only a name.
	/// </summary>
	public static AudioClip Clip (string name) {
		return new AudioClip { name = name };
	}

	/// <summary>
	/// A MeshRenderer with a new blank material is added and returned as a Renderer.
	/// </summary>
	public static Renderer Mesh (GameObject g) {
		MeshRenderer r = g.AddComponent<MeshRenderer>();
		r.material = new Material();
		return r;
	}

	public static GameObject Lights () {
		GameObject lights = Obj("Lights");
		Obj("Sun", lights.transform).AddComponent<Light>();
		Obj("Fill", lights.transform).AddComponent<Light>();
		return lights;
	}

	/// <summary>
	/// English is the default language. Each entry pairs a language with its display label and a
	/// file name, "en" or "es".
	/// </summary>
	public static LocalizationSupport Localization () {
		LocalizationSupport loc = Obj("Localization").AddComponent<LocalizationSupport>();
		loc.defaultLanguage = SystemLanguage.English;
		loc.languages = new LocalizationSupport.LanguageData[] {
			new LocalizationSupport.LanguageData { language = SystemLanguage.English, label = "English", file = "en" },
			new LocalizationSupport.LanguageData { language = SystemLanguage.Spanish, label = "Español", file = "es" }
		};
		return loc;
	}
}

/// <summary>
/// These static fields are empty until Make fills them, and both scenes read them.
/// </summary>
public static class Prefabs {
	/// <summary>
	/// This matches the seven entries of MainMenuScene.WORLD_NAMES. AllWorlds and the door's
	/// textures use it.
	/// </summary>
	public const int WORLDS = 7;

	public static GameObject[] characters;
	public static GameObject[] platforms;
	public static GameObject door, startPlatform;
	public static GameObject coin, hourglass, randomItem, badItem, crashingBlock, rock;
	public static GameObject coinParticles;
	public static GameObject languageButton, worldDisplay;

	/// <summary>
	/// Host.Setup calls this once inside Engine.Build, under the inactive Prefabs root, before any
	/// scene is loaded.
	/// </summary>
	public static void Make (Transform holder) {
		// The order fixes the indices: 0 is the Frog starter that GameScene uses as fallback. Draw
		// rates run 10, 8, 6, 5, 3, 4.
		characters = new GameObject[] {
			Character(holder, UserState.STARTER_CHARACTER, "Frog", 10, d => { }),
			Character(holder, "penguin", "Penguin", 8, d => {
				d.iceFactor = 0.5f;
				d.waterFactor = 0.5f;
				d.doesntBreakPlatforms = true;
				d.stopsPlatforms = true;
			}),
			Character(holder, "cat", "Cat", 6, d => {
				d.chanceOfDoubleCoins = 0.5f;
				d.enemyProbabilityReduction = 2;
				d.slowItemFactor = 1.5f;
			}),
			Character(holder, "mole", "Mole", 5, d => {
				d.waterIsQuicksand = true;
				d.flipItemFactor = 3;
			}),
			Character(holder, "dragon", "Dragon", 3, d => {
				d.inmuneToLava = true;
				d.breaksRocks = true;
				d.breaksPlatforms = true;
			}),
			// The sixth is the machine's tutorial draw.
			Character(holder, "owl", "Owl", 4, d => {
				// The Owl starts with an item and has a wings item factor of 2.
				d.startsWithItem = true;
				d.wingsItemFactor = 2;
			})
		};

		// The particle prefabs are shared. Splash serves water and quicksand, dust serves lava,
		// the bad item, the crashing block and the rock, and sparkle serves the other items.
		GameObject splash = Particles("Splash", holder);
		GameObject sparkle = Particles("Sparkle", holder);
		GameObject dust = Particles("Dust", holder);
		coinParticles = Particles("CoinParticles", holder);

		// Straight and turn are both grass with safe set true. In Make, the turn differs from the
		// straight piece only in its Maintain direction behaviour.
		PlatformDescriptor straight = Platform("Grass", holder, TerrainType.Grass, true);
		PlatformDescriptor turn = Platform("GrassTurn", holder, TerrainType.Grass, true);
		turn.directionBehaviour = PlatformDescriptor.DirectionBehaviour.Maintain;
		// Every other terrain here is built with safe set false.
		PlatformDescriptor ice = Platform("Ice", holder, TerrainType.Ice, false);
		PlatformDescriptor water = Platform("Water", holder, TerrainType.Water, false);
		water.stoppable = true;
		// Not turned with the path: its flow stays along world -x (a turned one drifts with a stray x component).
		water.rotable = false;
		// Water is the one platform in this set that gets a MeshRenderer and a TextureMoving.
		water.particles = splash;
		Parts.Mesh(water.gameObject);
		water.gameObject.AddComponent<TextureMoving>();
		PlatformDescriptor quicksand = Platform("Quicksand", holder, TerrainType.Quicksand, false);
		quicksand.particles = splash;
		PlatformDescriptor lava = Platform("Lava", holder, TerrainType.Lava, false);
		lava.particles = dust;
		// Crumbling always breaks, while the muddy weak platform breaks for some characters only.
		PlatformDescriptor crumbling = Platform("Crumbling", holder, TerrainType.Neutral, false);
		crumbling.breakType = PlatformDescriptor.BreakType.Always;
		PlatformDescriptor weak = Platform("Weak", holder, TerrainType.Mud, false);
		weak.breakType = PlatformDescriptor.BreakType.SomeCharacters;
		// This order is the order GameLogic receives. In Host.Map, straight and turn both show as
		// 'g'.
		platforms = new GameObject[] {
			straight.gameObject, turn.gameObject, ice.gameObject, water.gameObject, quicksand.gameObject,
			lava.gameObject, crumbling.gameObject, weak.gameObject
		};
		// This start platform is a prefab, separate from the one GameScene builds in the scene.
		startPlatform = Platform("StartPlatform", holder, TerrainType.Grass, true).gameObject;
		door = Door(holder);
		// Spawned platforms rise into place; the start platform (also the resurrection one) doesn't.
		foreach (GameObject spawned in platforms) {
			spawned.AddComponent<PlatformSpawn>();
		}
		// The door rises into place like the spawned platforms.
		door.AddComponent<PlatformSpawn>();

		// Each item's sound is a clip named after it, such as "coin". Coin, hourglass and the
		// usable item sparkle, while bad luck raises dust.
		coin = Item("Coin", holder, ItemDescriptor.ItemType.Coin, "coin", sparkle);
		hourglass = Item("Hourglass", holder, ItemDescriptor.ItemType.Hourglass, "hourglass", sparkle);
		randomItem = Item("RandomItem", holder, ItemDescriptor.ItemType.Usable, "item", sparkle);
		badItem = Item("BadLuck", holder, ItemDescriptor.ItemType.BadLuck, "badluck", dust);

		// The crashing block has an Animator, a 2x2x2 trigger box and a CrashingBlock script with
		// dust and a crash sound.
		crashingBlock = Parts.Obj("CrashingBlock", holder);
		crashingBlock.AddComponent<Animator>();
		Trigger(crashingBlock);
		CrashingBlock block = crashingBlock.AddComponent<CrashingBlock>();
		block.dustParticle = dust;
		block.crashSound = Parts.Clip("crash");

		rock = Parts.Obj("Rock", holder);
		RockBehaviour rockBehaviour = rock.AddComponent<RockBehaviour>();
		rockBehaviour.rockSound = Parts.Clip("rock");
		rockBehaviour.particles = dust;
		// The Stone's box is 3.6 wide and deep, and raised by 0.5, so it spans y -0.5 to 1.5. At
		// 1.8 per side it stays 0.2 inside a 4-wide platform's edge.
		GameObject stone = Parts.Obj("Stone", rock.transform);
		stone.transform.localPosition = new Vector3(0, 0.5f, 0);
		stone.AddComponent<BoxCollider>().size = new Vector3(3.6f, 2, 3.6f);

		languageButton = Parts.Obj("LanguageButton", holder);
		Button language = languageButton.AddComponent<Button>();
		Parts.Label("Language", languageButton.transform, string.Empty);
		// The button's click calls Select on the LanguageButton added in this same line. The label
		// starts empty.
		language.onClick.AddListener(languageButton.AddComponent<LanguageButton>().Select);

		worldDisplay = Parts.Obj("WorldDisplay", holder);
		// The display template gets a RectTransform and stands as the world list's base component.
		worldDisplay.AddComponent<RectTransform>();
		WorldDisplay display = worldDisplay.AddComponent<WorldDisplay>();
		display.titleText = Parts.Label("World", worldDisplay.transform, string.Empty);
		display.worldImage = Parts.Obj("Picture", worldDisplay.transform).AddComponent<Image>();
		// BuyWorld gets no Btn label. Its price label is a same-named child kept as priceText.
		display.coinsButton = Parts.Btn("BuyWorld", worldDisplay.transform, null, display.Buy);
		display.priceText = Parts.Label("BuyWorld", display.coinsButton.transform, string.Empty);
		display.ruleText = Parts.Label("Rule", worldDisplay.transform, string.Empty);
		display.unlockText = Parts.Label("Status", worldDisplay.transform, string.Empty);
	}

	static GameObject Character (Transform holder, string id, string name, int drawRate, System.Action<CharacterDescriptor> abilities) {
		GameObject g = Parts.Obj(name, holder);
		CharacterDescriptor d = g.AddComponent<CharacterDescriptor>();
		// ToUpperInvariant keeps the key independent of culture. For example, "penguin" gives
		// "CHAR_PENGUIN", and from it "CHAR_PENGUIN_NAME", "_SKILL" and "_DESC".
		string key = "CHAR_" + id.ToUpperInvariant();
		d.id = id;
		d.name = key + "_NAME";
		d.skill = key + "_SKILL";
		d.description = key + "_DESC";
		d.drawRate = drawRate;
		// Abilities run after the common fields are set and before the Animator and the Body child
		// with its renderer are added.
		abilities(d);
		g.AddComponent<Animator>();
		Parts.Mesh(Parts.Obj("Body", g.transform));
		return g;
	}

	/// <summary>
	/// Each particle prefab pairs a ParticleSystem with ParticleSystemAutoDestroy.
	/// </summary>
	static GameObject Particles (string name, Transform holder) {
		GameObject g = Parts.Obj(name, holder);
		g.AddComponent<ParticleSystem>();
		g.AddComponent<ParticleSystemAutoDestroy>();
		return g;
	}

	/// <summary>
	/// A fresh array is built on every call, so no two platforms share one. Entry i holds
	/// (WorldType)i for i from 0 to 6.
	/// </summary>
	public static WorldType[] AllWorlds () {
		WorldType[] worlds = new WorldType[WORLDS];
		for (int i = 0; i < WORLDS; i++) {
			worlds[i] = (WorldType)i;
		}
		return worlds;
	}

	/// <summary>
	/// A flat 4x4 platform whose top is at its own y: a solid box, an Animator, the item anchor as the
	/// first child; it lists all seven worlds.
	/// </summary>
	public static PlatformDescriptor Platform (string name, Transform parent, TerrainType terrain, bool safe) {
		GameObject g = Parts.Obj(name, parent);
		// The item anchor is the first child, at local y 0.5, which is half a unit above the
		// platform's top.
		Parts.Obj("ItemAnchor", g.transform).transform.localPosition = new Vector3(0, 0.5f, 0);
		Solid(g);
		g.AddComponent<Animator>();
		PlatformDescriptor pd = g.AddComponent<PlatformDescriptor>();
		pd.terrain = terrain;
		pd.safe = safe;
		pd.worlds = AllWorlds();
		// The next-platform list starts as an empty array, not null.
		pd.nextPlatform = new GameObject[0];
		// The step sound is named after the terrain, for example Ice gives "step_ice".
		pd.stepFx = Parts.Clip("step_" + terrain.ToString().ToLowerInvariant());
		return pd;
	}

	/// <summary>
	/// With center -0.5 and size 1, the box spans y from -1 to 0, so its top is at the object's y.
	/// Its x and z run from -2 to 2, matching Host.Map's 4-unit tiles.
	/// </summary>
	static void Solid (GameObject g) {
		BoxCollider box = g.AddComponent<BoxCollider>();
		box.center = new Vector3(0, -0.5f, 0);
		box.size = new Vector3(4, 1, 4);
	}

	/// <summary>
	/// The trigger is a 2x2x2 box centered on the object.
	/// </summary>
	static void Trigger (GameObject g) {
		BoxCollider box = g.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = Vector3.one * 2;
	}

	/// <summary>The door at the end of a level: no time passes on it; landing on it opens the next world.</summary>
	static GameObject Door (Transform holder) {
		// The door's hierarchy is NormalPlatform, Door with DoorLeft and DoorRight, and Frame
		// holding the Picture. The Picture's renderer goes to DoorBehaviour.
		GameObject g = Parts.Obj("Door", holder);
		Parts.Obj("NormalPlatform", g.transform);
		GameObject door = Parts.Obj("Door", g.transform);
		Parts.Obj("DoorLeft", door.transform);
		Parts.Obj("DoorRight", door.transform);
		GameObject picture = Parts.Obj("Picture", Parts.Obj("Frame", g.transform).transform);
		Parts.Mesh(picture);
		Solid(g);
		g.AddComponent<Animator>();
		PlatformDescriptor pd = g.AddComponent<PlatformDescriptor>();
		// Host.Map's Initial has no NoTime case, but the door still shows as 'D' because the
		// DoorBehaviour check comes first.
		pd.terrain = TerrainType.NoTime;
		pd.safe = false;
		// The door is neither rotable nor direction-changing, like the turn-free water.
		pd.rotable = false;
		pd.directionBehaviour = PlatformDescriptor.DirectionBehaviour.Maintain;
		pd.worlds = AllWorlds();
		pd.nextPlatform = new GameObject[0];
		pd.stepFx = Parts.Clip("step_door");
		DoorBehaviour db = g.AddComponent<DoorBehaviour>();
		db.picture = picture;
		// One blank 2x2 texture is made per world, each named after (WorldType)i.
		db.worldTextures = new Texture[WORLDS];
		for (int i = 0; i < WORLDS; i++) {
			db.worldTextures[i] = new Texture2D(2, 2) { name = ((WorldType)i).ToString() };
		}
		return g;
	}

	/// <summary>
	/// An item is an object with a 2x2x2 trigger and an ItemDescriptor carrying its type, its named
	/// sound clip and its particle prefab.
	/// </summary>
	static GameObject Item (string name, Transform holder, ItemDescriptor.ItemType type, string sound, GameObject particles) {
		GameObject g = Parts.Obj(name, holder);
		Trigger(g);
		ItemDescriptor item = g.AddComponent<ItemDescriptor>();
		item.itemType = type;
		item.itemSound = Parts.Clip(sound);
		item.particles = particles;
		return g;
	}
}
