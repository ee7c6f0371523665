// Stand-in for Unity's physics (UnityEngine): plain axis-aligned boxes in world space (position and scale
// applied, rotation ignored). BoxCollider and CharacterController are the colliders; CharacterController.Move
// lands on box tops and is blocked by boxes higher than stepOffset; Engine.Step sends OnTriggerEnter /
// OnTriggerStay for trigger boxes overlapping a CharacterController; Physics.Raycast hits non-trigger boxes.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Collider : Component {
		[NonSerialized] internal static List<Collider> all = new List<Collider>();
		public bool enabled = true;
		public bool isTrigger;
		public Collider () { all.Add(this); }
		internal bool Live { get { return !destroyed && enabled && go.activeInHierarchy; } }
		internal virtual void Bounds (out Vector3 lo, out Vector3 hi) { lo = hi = transform.position; }
		internal static Vector3 Half (Vector3 size, Vector3 scale) { return new Vector3(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y), Math.Abs(size.z * scale.z)) * 0.5f; }
		internal static bool Overlap (float lo, float hi, float blo, float bhi) { return lo < bhi && blo < hi; }
		internal static bool Overlap (Vector3 lo, Vector3 hi, Vector3 blo, Vector3 bhi) {
			return Overlap(lo.x, hi.x, blo.x, bhi.x) && Overlap(lo.y, hi.y, blo.y, bhi.y) && Overlap(lo.z, hi.z, blo.z, bhi.z);
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center, size = Vector3.one;
		internal override void Bounds (out Vector3 lo, out Vector3 hi) {
			Vector3 c = transform.TransformPoint(center), h = Half(size, transform.lossyScale);
			lo = c - h; hi = c + h;
		}
	}

	public class ControllerColliderHit {
		public CharacterController controller;
		public Collider collider;
		public Vector3 moveDirection;
		public Transform transform { get { return collider.transform; } }
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public class CharacterController : Collider {
		public Vector3 center;
		public float height = 2, radius = 0.5f, stepOffset = 0.3f;
		public bool isGrounded;
		internal override void Bounds (out Vector3 lo, out Vector3 hi) {
			// The controller is sized as a box of width radius*2 and the given height, where
			// Unity's CharacterController is a capsule, so box corners here can block where
			// Unity's rounded ends would slide past.
			Vector3 c = transform.TransformPoint(center), h = Half(new Vector3(radius * 2, height, radius * 2), transform.lossyScale);
			lo = c - h; hi = c + h;
		}
		/// <summary>
		/// Vertical part first: a downward motion that reaches the top of a solid box under the controller
		/// (feet at most stepOffset below it) stops on that top. Then x and z each: an axis is cancelled when it
		/// would enter a box whose top is more than stepOffset above the feet. Each box touched is reported to
		/// OnControllerColliderHit on the controller's scripts.
		/// </summary>
		public void Move (Vector3 motion) {
			// Move returns nothing here, while Unity's Move returns CollisionFlags, and a blocked
			// x or z axis is cancelled outright, not slid along as in Unity.
			Vector3 lo, hi, blo, bhi, p = transform.position, d = motion;
			Bounds(out lo, out hi);
			List<Collider> hits = new List<Collider>(), solid = all.FindAll(b => b is BoxCollider && !b.isTrigger && b.Live && !b.transform.IsUnder(transform));
			isGrounded = false;
			if (d.y < 0) {
				Collider land = null;
				float top = float.NegativeInfinity;
				foreach (Collider b in solid) {
					b.Bounds(out blo, out bhi);
					if (Overlap(lo.x, hi.x, blo.x, bhi.x) && Overlap(lo.z, hi.z, blo.z, bhi.z) && lo.y >= bhi.y - stepOffset - 1e-4f && lo.y + d.y <= bhi.y && bhi.y > top) {
						top = bhi.y; land = b;
					}
				}
				if (land != null) {
					d.y = top - lo.y;
					isGrounded = true;
					hits.Add(land);
				}
			}
			lo.y += d.y; hi.y += d.y;
			for (int axis = 0; axis < 2; axis++) {
				Vector3 step = axis == 0 ? new Vector3(d.x, 0, 0) : new Vector3(0, 0, d.z);
				if (step.x == 0 && step.z == 0) continue;
				foreach (Collider b in solid) {
					b.Bounds(out blo, out bhi);
					if (bhi.y - lo.y > stepOffset + 1e-4f && Overlap(lo + step, hi + step, blo, bhi) && !Overlap(lo, hi, blo, bhi)) {
						if (!hits.Contains(b)) hits.Add(b);
						step = Vector3.zero;
					}
				}
				if (axis == 0) d.x = step.x; else d.z = step.z;
				lo += step; hi += step;
			}
			transform.position = p + d;
			foreach (Collider b in hits) {
				ControllerColliderHit h = new ControllerColliderHit { controller = this, collider = b, moveDirection = motion.normalized };
				foreach (MonoBehaviour m in go.GetComponents<MonoBehaviour>()) if (!m.destroyed) Engine.Call(m, "OnControllerColliderHit", h);
			}
		}
	}

	public struct Ray {
		Vector3 dir;
		public Vector3 origin;
		public Vector3 direction { get { return dir; } set { dir = value.normalized; } }
		public Ray (Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
	}

	public struct RaycastHit {
		public Collider collider;
		public Vector3 point;
		public float distance;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static class Physics {
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = Mathf.Infinity) {
			return Raycast(new Ray(origin, direction), out hit, maxDistance);
		}
		/// <summary>The nearest non-trigger collider; one the ray starts inside is not hit.</summary>
		public static bool Raycast (Ray ray, out RaycastHit hit, float maxDistance = Mathf.Infinity) {
			hit = default(RaycastHit);
			foreach (RaycastHit h in RaycastAll(ray, maxDistance)) if (hit.collider == null || h.distance < hit.distance) hit = h;
			return hit.collider != null;
		}
		public static RaycastHit[] RaycastAll (Ray ray, float maxDistance = Mathf.Infinity) {
			List<RaycastHit> hits = new List<RaycastHit>();
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
			foreach (Collider c in Collider.all) {
				// Triggers are always skipped here, while Unity's queries hit triggers by default
				// (Physics.queriesHitTriggers).
				if (c.isTrigger || !c.Live) continue;
				Vector3 lo, hi;
				c.Bounds(out lo, out hi);
				float[] l = { lo.x, lo.y, lo.z }, h = { hi.x, hi.y, hi.z };
				float near = 0, far = maxDistance;
				for (int i = 0; i < 3 && near <= far; i++) {
					if (Math.Abs(d[i]) < 1e-8f) {
						if (o[i] < l[i] || o[i] > h[i]) far = -1;
						continue;
					}
					float t1 = (l[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
				}
				if (near > 0 && near <= far) hits.Add(new RaycastHit { collider = c, distance = near, point = ray.origin + ray.direction * near });
			}
			return hits.ToArray();
		}

		internal static void Triggers () {
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			Vector3 lo, hi, blo, bhi;
			foreach (Collider c in Collider.all.ToArray()) {
				if (!(c is CharacterController) || !c.Live) continue;
				foreach (Collider t in Collider.all.ToArray()) {
					if (!t.isTrigger || !(t is BoxCollider) || !t.Live || !c.Live || t.go == c.go) continue;
					c.Bounds(out lo, out hi);
					t.Bounds(out blo, out bhi);
					if (!Collider.Overlap(lo, hi, blo, bhi)) continue;
					now.Add((t, c));
					// Only the trigger's own object is told, and only about character controllers;
					// Unity also notifies the other object and sends OnTriggerExit, which this
					// stub never sends.
					if (!touching.Contains((t, c))) Send(t.go, "OnTriggerEnter", c);
					Send(t.go, "OnTriggerStay", c);
				}
			}
			touching = now;
		}
		static void Send (GameObject g, string method, Collider other) {
			foreach (MonoBehaviour m in g.GetComponents<MonoBehaviour>()) if (!m.destroyed) Engine.Call(m, method, other);
		}
	}
}
