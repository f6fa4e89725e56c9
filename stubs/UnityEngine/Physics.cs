// Stand-in for the Unity engine's physics: every collider is a box; rays, sweeps, rigidbody motion and collision-enter messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Vector3 center;
		internal virtual Vector3 Size { get { return Vector3.one; } }

		internal Vector3 Center { get { return transform.TransformPoint(center); } }
		internal Vector3 Half
		{
			get
			{
				Vector3 s = Vector3.Scale(transform.lossyScale, Size) * 0.5f;
				return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
			}
		}
		internal Vector3 Axis(int i) { return transform.rotation * (i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward); }

		/// <summary>Distance along a unit ray to the box, or -1; a ray that starts inside does not hit it, one that starts on a face (within 0.0001) and goes in hits it at 0.</summary>
		internal float Cast(Vector3 origin, Vector3 dir, out Vector3 normal)
		{
			normal = Vector3.zero;
			Vector3 c = Center, h = Half;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			bool inside = true;
			int hitAxis = -1;
			float hitSign = 0;
			for (int i = 0; i < 3; i++) {
				Vector3 a = Axis(i);
				float o = Vector3.Dot(origin - c, a), d = Vector3.Dot(dir, a);
				if (Math.Abs(o) > h[i] - 1e-4f) inside = false;
				// Parallel to a pair of faces: a ray along a face, as on the seam of two blocks side by side, still hits.
				if (Math.Abs(d) < 1e-6f) {
					if (Math.Abs(o) > h[i] + 1e-5f) return -1;
					continue;
				}
				float t1 = (-h[i] - o) / d, t2 = (h[i] - o) / d;
				float sign = -1;
				if (t1 > t2) {
					float t = t1; t1 = t2; t2 = t;
					sign = 1;
				}
				if (t1 > tmin) {
					tmin = t1;
					hitAxis = i;
					hitSign = sign;
				}
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return -1;
			}
			if (inside || tmax < 0 || tmin < -1e-3f || hitAxis < 0) return -1;
			normal = Axis(hitAxis) * hitSign;
			return Math.Max(tmin, 0);
		}

		internal bool Overlaps(Collider other, float margin)
		{
			Vector3[] a = { Axis(0), Axis(1), Axis(2) }, b = { other.Axis(0), other.Axis(1), other.Axis(2) };
			Vector3 ha = Half, hb = other.Half, d = other.Center - Center;
			List<Vector3> axes = new List<Vector3>(a);
			axes.AddRange(b);
			foreach (Vector3 x in a)
				foreach (Vector3 y in b) axes.Add(Vector3.Cross(x, y));
			foreach (Vector3 l in axes) {
				if (l.sqrMagnitude < 1e-8f) continue;
				float ra = 0, rb = 0;
				for (int i = 0; i < 3; i++) {
					ra += ha[i] * Math.Abs(Vector3.Dot(a[i], l));
					rb += hb[i] * Math.Abs(Vector3.Dot(b[i], l));
				}
				if (Math.Abs(Vector3.Dot(d, l)) >= ra + rb + margin * l.magnitude) return false;
			}
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		internal override Vector3 Size { get { return size; } }
	}

	public class CapsuleCollider : Collider
	{
		public float radius = 0.5f;
		public float height = 2;
		public int direction = 1;
		/// <summary>
		/// Unity collides with the rounded capsule; this stub uses the box that bounds it, so the
		/// ends act as square corners.
		/// </summary>
		internal override Vector3 Size
		{
			get
			{
				Vector3 s = new Vector3(radius * 2, radius * 2, radius * 2);
				s[direction] = Math.Max(height, radius * 2);
				return s;
			}
		}
	}

	public class Collision
	{
		public Collider collider;
		public Transform transform { get { return collider.transform; } }
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1;
		public float drag;
		public bool isKinematic;
		internal HashSet<Collider> touching = new HashSet<Collider>();

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		/// <summary>
		/// Unity applies added forces at the next physics step; this stub changes velocity at once,
		/// with Force and Acceleration scaled by fixedDeltaTime.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			switch (mode) {
			case ForceMode.Force: velocity += force * (Time.fixedDeltaTime / mass); break;
			case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
			case ForceMode.Impulse: velocity += force / mass; break;
			default: velocity += force; break;
			}
		}

		internal Collider[] Own { get { return gameObject.GetComponentsInChildren(typeof(Collider)).Cast<Collider>().Where(c => c.enabled).ToArray(); } }

		/// <summary>Sweeps the body's boxes along direction, as Unity's does: colliders the body already touches are not reported. The hit point is the middle of the box's side that meets the surface, as a capsule touches a face under its middle.</summary>
		public bool SweepTest(Vector3 direction, out RaycastHit hit, float maxDistance) { return Sweep(direction, out hit, maxDistance, false); }

		/// <summary>Rays from the corners, edge middles, face centres and centre of each box; with touching, faces at distance 0 count too.</summary>
		internal bool Sweep(Vector3 direction, out RaycastHit hit, float maxDistance, bool touching)
		{
			hit = new RaycastHit();
			hit.distance = float.PositiveInfinity;
			Vector3 dir = direction.normalized;
			if (dir.sqrMagnitude < 0.5f) return false;
			Collider[] own = Own;
			Collider from = null;
			foreach (Collider c in own) {
				Vector3 center = c.Center, h = c.Half;
				for (int i = -1; i <= 1; i++)
					for (int j = -1; j <= 1; j++)
						for (int k = -1; k <= 1; k++) {
							Vector3 p = center + c.Axis(0) * (h.x * i) + c.Axis(1) * (h.y * j) + c.Axis(2) * (h.z * k);
							RaycastHit h2;
							if (Physics.Cast(p, dir, out h2, maxDistance, -1, own) && (touching || h2.distance > 1e-4f) && h2.distance < hit.distance) {
								hit = h2;
								from = c;
							}
						}
			}
			if (from == null) return false;
			float reach = 0;
			for (int i = 0; i < 3; i++) reach += from.Half[i] * Math.Abs(Vector3.Dot(from.Axis(i), hit.normal));
			hit.point = from.Center - hit.normal * reach + dir * hit.distance;
			return true;
		}
	}

	public static class Physics
	{
		static IEnumerable<Collider> Colliders()
		{
			foreach (GameObject g in Engine.Live())
				if (g.activeInHierarchy)
					foreach (Component c in g.components)
						if (c is Collider && ((Collider)c).enabled && !c.destroyed) yield return (Collider)c;
		}

		internal static bool Cast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask, Collider[] ignore)
		{
			hit = new RaycastHit();
			Vector3 dir = direction.normalized;
			if (dir.sqrMagnitude < 0.5f) return false;
			float best = maxDistance;
			foreach (Collider c in Colliders()) {
				int layer = c.gameObject.layer;
				if (layer == 2 || (layerMask & 1 << layer) == 0 || ignore != null && ignore.Contains(c)) continue;
				Vector3 normal;
				float t = c.Cast(origin, dir, out normal);
				if (t >= 0 && t <= best) {
					best = t;
					hit.collider = c;
					hit.distance = t;
					hit.point = origin + dir * t;
					hit.normal = normal;
				}
			}
			return hit.collider != null;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask) { return Cast(origin, direction, out hit, maxDistance, layerMask, null); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance) { return Cast(origin, direction, out hit, maxDistance, -1, null); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit) { return Cast(origin, direction, out hit, float.PositiveInfinity, -1, null); }
		public static bool Raycast(Ray ray, out RaycastHit hit) { return Cast(ray.origin, ray.direction, out hit, float.PositiveInfinity, -1, null); }
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit) { return Cast(start, end - start, out hit, (end - start).magnitude, -1, null); }

		/// <summary>One fixed step: bodies that are not kinematic move by their velocity and stop at the colliders in the way, losing the speed into them; a body's box that comes within the contact offset (0.01) of another collider sends OnCollisionEnter to both.</summary>
		internal static void Step(float dt)
		{
			List<Collider> colliders = Colliders().ToList();
			foreach (GameObject g in Engine.Live()) {
				if (!g.activeInHierarchy) continue;
				Rigidbody rb = g.GetComponent(typeof(Rigidbody)) as Rigidbody;
				if (rb == null || rb.isKinematic) continue;
				if (rb.drag > 0) rb.velocity = rb.velocity * Math.Max(0, 1 - rb.drag * dt);
				Vector3 move = rb.velocity * dt;
				RaycastHit hit;
				for (int i = 0; i < 3 && rb.Sweep(move, out hit, move.magnitude, true); i++) {
					Vector3 free = move.normalized * Math.Max(0, hit.distance - 0.001f);
					rb.position = rb.position + free;
					move = move - free;
					move = move - hit.normal * Math.Min(0, Vector3.Dot(move, hit.normal));
					rb.velocity = rb.velocity - hit.normal * Math.Min(0, Vector3.Dot(rb.velocity, hit.normal));
				}
				rb.position = rb.position + move;
				Collider[] own = rb.Own;
				HashSet<Collider> now = new HashSet<Collider>();
				foreach (Collider other in colliders) {
					if (other.destroyed || own.Contains(other)) continue;
					// isTrigger is never read, so unlike Unity, trigger colliders block the body
					// and send OnCollisionEnter rather than OnTriggerEnter.
					if (own.Any(c => c.Overlaps(other, 0.01f))) now.Add(other);
				}
				foreach (Collider other in now) {
					if (rb.touching.Contains(other) || rb.destroyed || other.destroyed) continue;
					Enter(rb.gameObject, other);
					if (own.Length > 0) Enter(other.gameObject, own[0]);
				}
				rb.touching = now;
			}
		}

		static void Enter(GameObject target, Collider other)
		{
			if (target.destroyed) return;
			Collision collision = new Collision { collider = other };
			foreach (Component c in target.components.ToArray())
				if (c is MonoBehaviour && ((MonoBehaviour)c).enabled && ((MonoBehaviour)c).started) Engine.Send(c, "OnCollisionEnter", collision);
		}
	}
}
