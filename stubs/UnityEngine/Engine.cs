// Stand-in for the Unity engine's player loop and its small static services: Engine (the host API the
// example drives: scenes, frames, input, logging), Time, Screen, Input, Debug and UnityEngine.SceneManagement.
// Frame order in Engine.Step: Starts, Updates, animators, trigger contacts, Later callbacks, due Invokes,
// coroutine steps, a pending scene load, then one-frame input is cleared. Script messages (Awake, Start,
// Update, OnTrigger*, ...) are found by name, private ones too; an exception in one is logged with
// Debug.LogError and the frame goes on. Instantiate copies a hierarchy as described at Clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine {
	public static class Engine {
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Timed> invokes = new List<Timed>();
		internal static List<Routine> routines = new List<Routine>();
		internal static int building, frame;
		internal static string pendingScene;
		static List<Action> later = new List<Action>();
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		internal class Timed { public float due; public MonoBehaviour mb; public string method; }
		internal class Routine { public MonoBehaviour mb; public IEnumerator it; public int frame; }

		public static event Action<string> LogReceived;
		internal static void Log (string s) { if (LogReceived != null) LogReceived(s); }
		public static string SceneName { get; private set; }

		public static void RegisterScene (string name, Action build) { scenes[name] = build; }
		/// <summary>Runs build with Awake deferred; then every script not yet awake on an object active in hierarchy gets Awake, in creation order.</summary>
		public static void Build (Action build) {
			building++;
			try { build(); } finally { building--; }
			if (building == 0) foreach (MonoBehaviour m in behaviours.ToArray()) if (!m.destroyed && !m.awoken && m.go.activeInHierarchy) Awake(m);
		}
		/// <summary>Destroys every root not kept by DontDestroyOnLoad, then builds the named scene.</summary>
		public static void Load (string name) {
			Action build;
			if (!scenes.TryGetValue(name, out build)) {
				Debug.LogError("Scene '" + name + "' couldn't be loaded");
				return;
			}
			foreach (GameObject g in Roots()) if (!g.keep) Destroy(g);
			SceneName = name;
			Build(build);
		}
		public static List<GameObject> Roots () { return objects.FindAll(g => !g.destroyed && g.tr.par == null); }
		/// <summary>Runs a in the next Later phase of a Step (never inside the current call).</summary>
		public static void Later (Action a) { later.Add(a); }
		public static void KeyDown (KeyCode key) { Input.keys.Add(key); }
		public static void Mouse (Vector3 position, bool down, bool held, bool up) {
			Input.mousePosition = position;
			Input.down = down; Input.held = held; Input.up = up;
		}
		public static void Broadcast (string method, object arg) {
			foreach (MonoBehaviour m in behaviours.ToArray()) if (!m.destroyed && m.isActiveAndEnabled) Call(m, method, arg);
		}

		public static void Step (float dt) {
			frame++;
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			objects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(m => m.destroyed);
			Collider.all.RemoveAll(c => c.destroyed);
			Animator.all.RemoveAll(a => a.destroyed);
			for (bool again = true; again; ) {
				again = false;
				foreach (MonoBehaviour m in behaviours.ToArray()) {
					if (m.destroyed || !m.awoken || m.started || !m.isActiveAndEnabled) continue;
					m.started = again = true;
					Call(m, "Start");
				}
			}
			foreach (MonoBehaviour m in behaviours.ToArray()) if (!m.destroyed && m.started && m.isActiveAndEnabled) Call(m, "Update");
			foreach (Animator a in Animator.all) if (!a.destroyed && a.isActiveAndEnabled) a.time += Time.deltaTime * a.speed;
			Physics.Triggers();
			List<Action> now = later;
			later = new List<Action>();
			foreach (Action a in now) {
				try { a(); } catch (Exception e) { Debug.LogError(e.ToString()); }
			}
			Timed[] due = invokes.Where(t => t.due <= Time.time).OrderBy(t => t.due).ToArray();
			invokes.RemoveAll(t => due.Contains(t));
			foreach (Timed t in due) if (!t.mb.destroyed) Call(t.mb, t.method);
			foreach (Routine r in routines.ToArray()) {
				WWW w = r.it.Current as WWW;
				if (r.mb.destroyed || !r.mb.go.activeInHierarchy) routines.Remove(r);
				else if (r.frame != frame && (w == null || w.isDone) && !Advance(r)) routines.Remove(r);
			}
			if (pendingScene != null) {
				string s = pendingScene;
				pendingScene = null;
				Load(s);
			}
			Input.keys.Clear();
			Input.down = Input.held = Input.up = false;
		}

		internal static bool Advance (Routine r) {
			r.frame = frame;
			try { return r.it.MoveNext(); } catch (Exception e) { Debug.LogError(e.ToString()); return false; }
		}

		internal static object Call (MonoBehaviour m, string name, params object[] args) {
			(Type, string, int) key = (m.GetType(), name, args.Length);
			MethodInfo mi;
			if (!methods.TryGetValue(key, out mi)) {
				for (Type c = key.Item1; mi == null && c != typeof(MonoBehaviour); c = c.BaseType)
					mi = c.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
						.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
				methods[key] = mi;
			}
			if (mi == null) return null;
			try { return mi.Invoke(m, args); } catch (Exception e) { Debug.LogError((e is TargetInvocationException ? e.InnerException : e).ToString()); return null; }
		}

		internal static void Awake (MonoBehaviour m) {
			m.awoken = true;
			Call(m, "Awake");
		}
		// Awake for scripts under g that are now active in hierarchy (deferred while building).
		internal static void Wake (GameObject g) {
			if (building > 0 || !g.activeInHierarchy) return;
			foreach (Component c in g.comps.ToArray()) {
				MonoBehaviour m = c as MonoBehaviour;
				if (m != null && !m.awoken && !m.destroyed && g.activeInHierarchy) Awake(m);
			}
			foreach (Transform k in g.tr.kids.ToArray()) Wake(k.go);
		}

		internal static void Destroy (Object o) {
			if (!o || o is Transform) return;
			GameObject g = o as GameObject;
			Component c = o as Component;
			if (g != null) {
				if (g.tr.par != null) g.tr.par.kids.Remove(g.tr);
				Kill(g);
			} else if (c != null) {
				c.go.comps.Remove(c);
			}
			o.destroyed = true;
		}
		static void Kill (GameObject g) {
			g.destroyed = true;
			foreach (Component c in g.comps) c.destroyed = true;
			foreach (Transform k in g.tr.kids) Kill(k.go);
		}

		// Instantiate: copies the hierarchy (root "Name(Clone)", activeSelf kept, no parent); new components
		// get the original's serialized fields (engine components: all fields not [NonSerialized]; scripts:
		// public or [SerializeField] ones of types Unity serializes), arrays and lists copied, and references
		// into the copied hierarchy, UnityEvent listener targets included, pointed at the copies. Awake on
		// the copy at once if active (deferred inside Build).
		internal static Object Clone (Object original, bool place, Vector3 pos, Quaternion rot) {
			GameObject src = original is Component ? ((Component)original).go : (GameObject)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root;
			building++;
			try {
				root = CopyTree(src, null, map);
				root.name = src.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> kv in map) if (kv.Key is Component) CopyFields(kv.Key, kv.Value, map);
				if (place) {
					root.tr.position = pos;
					root.tr.rotation = rot;
				}
			} finally { building--; }
			Wake(root);
			return map[original];
		}
		static GameObject CopyTree (GameObject s, Transform parent, Dictionary<Object, Object> map) {
			GameObject g = new GameObject(s.name) { tag = s.tag, act = s.act };
			map[s] = g;
			foreach (Component c in s.comps) map[c] = g.AddComponent(c.GetType());
			if (parent != null) {
				g.tr.par = parent;
				parent.kids.Add(g.tr);
			}
			foreach (Transform k in s.tr.kids) CopyTree(k.go, g.tr, map);
			return g;
		}
		static void CopyFields (Object from, Object to, Dictionary<Object, Object> map) {
			for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType) {
				bool engine = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!engine && (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !Serialized(f.FieldType))) continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
		}
		static bool Serialized (Type t) {
			if (t.IsArray) return Serialized(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serialized(t.GetGenericArguments()[0]);
			return !typeof(Delegate).IsAssignableFrom(t) && !t.IsInterface && (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsDefined(typeof(SerializableAttribute), false) || (t.Namespace ?? "").StartsWith("UnityEngine"));
		}
		static object Remap (object v, Dictionary<Object, Object> map) {
			Object o = v as Object, m;
			if (!ReferenceEquals(o, null)) return map.TryGetValue(o, out m) ? m : o;
			UnityEvent e = v as UnityEvent;
			if (e != null) {
				UnityEvent n = (UnityEvent)Activator.CreateInstance(e.GetType());
				foreach (UnityAction a in e.calls)
					n.calls.Add(a.Target is Object && map.TryGetValue((Object)a.Target, out m) ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), m, a.Method) : a);
				return n;
			}
			Array arr = v as Array;
			if (arr != null) {
				Array n = (Array)arr.Clone();
				for (int i = 0; i < n.Length; i++) n.SetValue(Remap(arr.GetValue(i), map), i);
				return n;
			}
			IList l = v as IList;
			if (l != null && v.GetType().IsGenericType) {
				IList n = (IList)Activator.CreateInstance(v.GetType());
				foreach (object x in l) n.Add(Remap(x, map));
				return n;
			}
			return v;
		}
	}

	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float timeScale { get; set; } = 1;
	}

	public static class Screen {
		public static int width { get { return 720; } }
		public static int height { get { return 1280; } }
	}

	public enum KeyCode { None = 0, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch {
		public TouchPhase phase;
		public Vector2 position;
	}

	/// <summary>Fed by Engine.KeyDown / Engine.Mouse for one Step; there are never touches.</summary>
	public static class Input {
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		internal static bool down, held, up;
		public static Vector3 mousePosition { get; internal set; }
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch (int index) { throw new ArgumentException("Index out of bounds."); }
		public static bool GetKeyDown (KeyCode key) { return keys.Contains(key); }
		public static bool GetMouseButtonDown (int button) { return button == 0 && down; }
		public static bool GetMouseButton (int button) { return button == 0 && held; }
		public static bool GetMouseButtonUp (int button) { return button == 0 && up; }
	}

	public static class Debug {
		public static void Log (object message) { Engine.Log(Text(message)); }
		public static void LogWarning (object message) { Engine.Log(Text(message)); }
		public static void LogError (object message) { Engine.Log(Text(message)); }
		static string Text (object m) { return m == null ? "Null" : m.ToString(); }
	}
}

namespace UnityEngine.SceneManagement {
	public struct Scene {
		public string name { get; internal set; }
	}

	public static class SceneManager {
		/// <summary>Loads at the end of the current frame (Engine.Load).</summary>
		public static void LoadScene (string sceneName) { Engine.pendingScene = sceneName; }
		public static Scene GetActiveScene () { return new Scene { name = Engine.SceneName }; }
	}
}
