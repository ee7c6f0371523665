// Stand-in for Unity's UnityEngine scene objects: Object (a destroyed object equals null, as Unity's
// overloaded ==, != and bool make it), GameObject, Component, Behaviour, MonoBehaviour, Transform and
// RectTransform. AddComponent<RectTransform>() replaces a GameObject's Transform, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Object {
		[NonSerialized] internal bool destroyed;
		string _name = "";
		public string name {
			get { Component c = this as Component; return c != null ? c.go.name : _name; }
			set { Component c = this as Component; if (c != null) c.go.name = value; else _name = value; }
		}
		public static implicit operator bool (Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator == (Object a, Object b) {
			if (ReferenceEquals(a, null)) return ReferenceEquals(b, null) || b.destroyed;
			if (ReferenceEquals(b, null)) return a.destroyed;
			return ReferenceEquals(a, b);
		}
		public static bool operator != (Object a, Object b) { return !(a == b); }
		public override bool Equals (object o) { return o is Object ? this == (Object)o : o == null && destroyed; }
		public override int GetHashCode () { return base.GetHashCode(); }

		public static void Destroy (Object o) { Engine.Destroy(o); }
		public static void DontDestroyOnLoad (Object o) {
			GameObject g = o is Component ? ((Component)o).go : o as GameObject;
			if (!g) return;
			if (g.tr.par != null) Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
			else g.keep = true;
		}
		public static Object Instantiate (Object original) { return Engine.Clone(original, false, default(Vector3), default(Quaternion)); }
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, true, position, rotation); }
		public static T Instantiate<T> (T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
	}

	public sealed class GameObject : Object {
		[NonSerialized] internal List<Component> comps = new List<Component>();
		[NonSerialized] internal Transform tr;
		[NonSerialized] internal bool keep;
		internal bool act = true;
		public string tag = "Untagged";

		public GameObject () : this("New Game Object") { }
		public GameObject (string name) {
			this.name = name;
			tr = new Transform();
			tr.go = this;
			comps.Add(tr);
			Engine.objects.Add(this);
		}
		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return tr; } }
		public bool activeSelf { get { return act; } }
		public bool activeInHierarchy { get { return act && (tr.par == null || tr.par.go.activeInHierarchy); } }
		public void SetActive (bool value) {
			if (act == value) return;
			act = value;
			if (value) Engine.Wake(this);
		}

		public T AddComponent<T> () where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent (Type t) {
			if (typeof(Transform).IsAssignableFrom(t)) {
				if (t.IsInstanceOfType(tr)) return tr;
				Transform n = (Transform)Activator.CreateInstance(t);
				n.go = this; n.lp = tr.lp; n.lr = tr.lr; n.ls = tr.ls; n.par = tr.par; n.kids = tr.kids;
				foreach (Transform k in n.kids) k.par = n;
				if (n.par != null) n.par.kids[n.par.kids.IndexOf(tr)] = n;
				tr.destroyed = true;
				comps[0] = tr = n;
				return n;
			}
			Component c = (Component)Activator.CreateInstance(t, true);
			c.go = this;
			comps.Add(c);
			MonoBehaviour m = c as MonoBehaviour;
			if (m != null) {
				Engine.behaviours.Add(m);
				if (Engine.building == 0 && activeInHierarchy) Engine.Awake(m);
			}
			return c;
		}

		public T GetComponent<T> () {
			foreach (Component c in comps) if (c is T) return (T)(object)c;
			return default(T);
		}
		public T[] GetComponents<T> () {
			List<T> l = new List<T>();
			foreach (Component c in comps) if (c is T) l.Add((T)(object)c);
			return l.ToArray();
		}
		public T GetComponentInChildren<T> (bool includeInactive = false) {
			T[] a = Collect<T>(includeInactive, true);
			return a.Length > 0 ? a[0] : default(T);
		}
		public T[] GetComponentsInChildren<T> (bool includeInactive = false) { return Collect<T>(includeInactive, false); }
		public T GetComponentInParent<T> () {
			for (Transform t = tr; t != null; t = t.par) {
				if (!t.go.activeInHierarchy) continue;
				T c = t.go.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}
		// Depth first, the object itself first; only active objects unless includeInactive.
		T[] Collect<T> (bool inactive, bool first) {
			List<T> l = new List<T>();
			if (inactive || activeInHierarchy) Collect(l, inactive, first);
			return l.ToArray();
		}
		void Collect<T> (List<T> l, bool inactive, bool first) {
			foreach (Component c in comps) {
				if (c is T) l.Add((T)(object)c);
				if (first && l.Count > 0) return;
			}
			foreach (Transform k in tr.kids) {
				if (inactive || k.go.act) k.go.Collect(l, inactive, first);
				if (first && l.Count > 0) return;
			}
		}
	}

	public class Component : Object {
		[NonSerialized] internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.tr; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public T GetComponent<T> () { return go.GetComponent<T>(); }
		public T[] GetComponents<T> () { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T> (bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T> (bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T> () { return go.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component {
		public bool enabled = true;
		public bool isActiveAndEnabled { get { return enabled && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour {
		[NonSerialized] internal bool awoken, started;
		/// <summary>Calls the named method after delay seconds of game time, unless this script is destroyed first.</summary>
		public void Invoke (string methodName, float time) { Engine.invokes.Add(new Engine.Timed { due = Time.time + time, mb = this, method = methodName }); }
		public void StartCoroutine (string methodName) { StartCoroutine(Engine.Call(this, methodName) as IEnumerator); }
		/// <summary>Runs the first step at once, then one step a frame; a yielded WWW waits until it is done.</summary>
		public void StartCoroutine (IEnumerator routine) {
			Engine.Routine r = new Engine.Routine { mb = this, it = routine };
			if (routine != null && Engine.Advance(r)) Engine.routines.Add(r);
		}
	}

	public enum Space { World, Self }

	public class Transform : Component, IEnumerable {
		[NonSerialized] internal Transform par;
		[NonSerialized] internal List<Transform> kids = new List<Transform>();
		internal Vector3 lp;
		internal Quaternion lr = Quaternion.identity;
		internal Vector3 ls = Vector3.one;

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }
		public Vector3 position {
			get { return par == null ? lp : par.TransformPoint(lp); }
			set { lp = par == null ? value : par.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return par == null ? lr : par.rotation * lr; }
			set { lr = par == null ? value : (Quaternion.Inverse(par.rotation) * value).Normalized(); }
		}
		public Vector3 lossyScale { get { return par == null ? ls : Vector3.Scale(par.lossyScale, ls); } }
		public Transform parent { get { return par; } set { SetParent(value, true); } }
		public int childCount { get { return kids.Count; } }
		public Transform GetChild (int i) { return kids[i]; }
		public IEnumerator GetEnumerator () { return kids.ToArray().GetEnumerator(); }
		public Transform Find (string n) {
			foreach (Transform k in kids) if (k.go.name == n) return k;
			return null;
		}

		public void SetParent (Transform p) { SetParent(p, true); }
		public void SetParent (Transform p, bool worldPositionStays) {
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			if (par != null) par.kids.Remove(this);
			par = p;
			if (p != null) p.kids.Add(this);
			if (worldPositionStays) {
				rotation = wr;
				position = wp;
				ls = p == null ? ws : Div(ws, p.lossyScale);
			}
			Engine.Wake(go);
		}

		public Vector3 TransformPoint (Vector3 v) {
			Vector3 r = lp + lr * Vector3.Scale(ls, v);
			return par == null ? r : par.TransformPoint(r);
		}
		public Vector3 InverseTransformPoint (Vector3 v) {
			if (par != null) v = par.InverseTransformPoint(v);
			return Div(Quaternion.Inverse(lr) * (v - lp), ls);
		}
		public Vector3 TransformDirection (Vector3 v) { return rotation * v; }
		static Vector3 Div (Vector3 a, Vector3 b) { return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z); }

		public void Translate (Vector3 v) { Translate(v, Space.Self); }
		public void Translate (Vector3 v, Space space) { position += space == Space.World ? v : rotation * v; }
		public void Rotate (Vector3 euler) { Rotate(euler, Space.Self); }
		public void Rotate (Vector3 euler, Space space) {
			Quaternion q = Quaternion.Euler(euler);
			if (space == Space.Self) lr = (lr * q).Normalized();
			else rotation = q * rotation;
		}
		internal bool IsUnder (Transform t) {
			for (Transform c = this; c != null; c = c.par) if (ReferenceEquals(c, t)) return true;
			return false;
		}
	}

	/// <summary>A Transform with UI layout values; rect is sizeDelta around the pivot (anchors don't stretch it).</summary>
	public class RectTransform : Transform {
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta = new Vector2(100, 100);
		public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
	}
}
