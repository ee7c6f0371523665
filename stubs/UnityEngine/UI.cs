// Stand-in for Unity's UnityEngine.UI (Graphic, Text, Image, RawImage, Button), CanvasRenderer and UnityEngine.Events
// (UnityEvent, UnityAction). Nothing is drawn: graphics only keep their values, and a cross-fade sets its
// end value at once. UnityEvent keeps its listeners as Unity keeps persistent ones (Instantiate copies them).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine {
	public class CanvasRenderer : Component {
		float alpha = 1;
		public void SetAlpha (float alpha) { this.alpha = alpha; }
	}
}

namespace UnityEngine.UI {
	public class Graphic : Behaviour {
		[NonSerialized] Material mat;
		public Color color = Color.white;
		public Material material { get { if (mat == null) mat = new Material(); return mat; } set { mat = value; } }
		public void CrossFadeColor (Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) {
			color = new Color(targetColor.r, targetColor.g, targetColor.b, useAlpha ? targetColor.a : color.a);
		}
		public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); } }
		public void CrossFadeAlpha (float alpha, float duration, bool ignoreTimeScale) { canvasRenderer.SetAlpha(alpha); }
	}
	public class Text : Graphic {
		public string text = "";
	}
	public class Image : Graphic {
		public Sprite sprite;
		public float fillAmount = 1;
	}
	public class RawImage : Graphic {
		public Texture texture;
	}
	public class Button : Behaviour {
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}
}

namespace UnityEngine.Events {
	public delegate void UnityAction ();

	public class UnityEvent {
		internal readonly List<UnityAction> calls = new List<UnityAction>();
		public void AddListener (UnityAction call) { calls.Add(call); }
		/// <summary>Calls each listener; one that throws is logged and the rest still run.</summary>
		public void Invoke () {
			foreach (UnityAction a in calls.ToArray()) {
				try { a(); } catch (Exception e) { Debug.LogError(e.ToString()); }
			}
		}
	}
}
