// Stand-in for Unity's 2D physics (not Unity itself), kept plain: no rotation, no friction model.
// Awake non-kinematic bodies fall; solid colliders of moving bodies are pushed out of other solid
// colliders (two moving bodies share the push, the lighter one moving more, and meet at one speed;
// against a static collider a body loses its speed into it, and most of the rest when it rests on
// it, so piles settle); trigger overlaps send OnTriggerEnter2D / OnTriggerExit2D.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float mass = 1f;
		public bool isKinematic;
		internal bool sleeping;
		public void WakeUp() { sleeping = false; }
		public void Sleep() { sleeping = true; velocity = Vector2.zero; }
		internal bool moving { get { return !isKinematic; } }
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
	}

	public class CircleCollider2D : Collider2D { public float radius = 0.5f; }

	public class BoxCollider2D : Collider2D { public Vector2 size = Vector2.one; }

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0, -9.81f);
		// overlaps between moving bodies are undone by at most this much per pass, so bodies that start
		// inside each other part over a few steps instead of being shoved apart at once; static colliders
		// push out in full. Eight passes a step let a full pile stand without sinking into itself.
		const float MaxCorrection = 0.2f;
		internal static readonly Dictionary<(int, int), (Collider2D a, Collider2D b)> contacts = new Dictionary<(int, int), (Collider2D, Collider2D)>();

		struct Shape
		{
			public bool circle;
			public Vector2 c, half;
			public float r;
		}

		static Shape ShapeOf(Collider2D col)
		{
			var t = col.transform;
			Vector3 s = t.lossyScale;
			var sh = new Shape { c = (Vector2)t.position + new Vector2(col.offset.x * s.x, col.offset.y * s.y) };
			if (col is CircleCollider2D cc) { sh.circle = true; sh.r = cc.radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); }
			else if (col is BoxCollider2D bc) sh.half = new Vector2(Math.Abs(bc.size.x * s.x) / 2, Math.Abs(bc.size.y * s.y) / 2);
			return sh;
		}

		/// <summary>True when the shapes overlap; n points from a to b and depth is how far b must move along n.</summary>
		static bool Overlap(Shape a, Shape b, out Vector2 n, out float depth)
		{
			n = Vector2.up; depth = 0;
			if (!a.circle && b.circle) { bool o = Overlap(b, a, out n, out depth); n = -n; return o; }
			Vector2 d = b.c - a.c;
			if (a.circle && b.circle)
			{
				float dist = d.magnitude, rr = a.r + b.r;
				if (dist >= rr) return false;
				n = dist > 1e-6f ? d / dist : Vector2.up;
				depth = rr - dist;
				return true;
			}
			if (a.circle)
			{
				// circle a against box b
				Vector2 closest = new Vector2(Mathf.Clamp(a.c.x, b.c.x - b.half.x, b.c.x + b.half.x), Mathf.Clamp(a.c.y, b.c.y - b.half.y, b.c.y + b.half.y));
				Vector2 away = a.c - closest;
				float dist = away.magnitude;
				if (dist > 1e-6f)
				{
					if (dist >= a.r) return false;
					n = -away / dist;
					depth = a.r - dist;
					return true;
				}
				float px = b.half.x - Math.Abs(d.x), py = b.half.y - Math.Abs(d.y);
				if (px < py) { n = new Vector2(d.x >= 0 ? 1 : -1, 0); depth = px + a.r; }
				else { n = new Vector2(0, d.y >= 0 ? 1 : -1); depth = py + a.r; }
				return true;
			}
			// the scene's boxes are all static, and static colliders never meet
			return false;
		}

		static bool Contains(Shape s, Vector2 p)
		{
			if (s.circle) return (p - s.c).magnitude <= s.r;
			return Math.Abs(p.x - s.c.x) <= s.half.x && Math.Abs(p.y - s.c.y) <= s.half.y;
		}

		static List<Collider2D> Active() { return World.Find<Collider2D>().Where(c => c.enabled).ToList(); }

		/// <summary>With a zero direction: the collider under the point with the smallest z, then the nearest centre, then the newest.</summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			var hit = Active().Select(c => (c, s: ShapeOf(c))).Where(p => Contains(p.s, origin)).OrderBy(p => p.c.transform.position.z)
				.ThenBy(p => (p.s.c - origin).magnitude).ThenByDescending(p => p.c.id).Select(p => p.c).FirstOrDefault();
			return new RaycastHit2D { collider = hit, point = origin };
		}

		/// <summary>Moves the body out along n; against a static collider it loses its speed into it, and most of the rest when it rests on it.</summary>
		static void Push(Rigidbody2D rb, Vector2 n, float d, bool onStatic)
		{
			rb.transform.position = rb.transform.position + (Vector3)(n * d);
			float vn = Vector2.Dot(rb.velocity, n);
			if (onStatic)
			{
				if (vn < 0) rb.velocity -= n * vn;
				if (n.y > 0.3f) rb.velocity = rb.velocity * 0.5f;
			}
			rb.sleeping = false;
		}

		/// <summary>Two moving bodies that close in on each other end with the same speed along n (an inelastic hit).</summary>
		static void Hit(Rigidbody2D a, Rigidbody2D b, Vector2 n)
		{
			float closing = Vector2.Dot(b.velocity - a.velocity, n);
			if (closing >= 0) return;
			float m = a.mass + b.mass;
			a.velocity += n * (closing * b.mass / m);
			b.velocity -= n * (closing * a.mass / m);
		}

		internal static void Simulate(float dt)
		{
			foreach (var rb in World.Find<Rigidbody2D>().ToArray())
				if (rb.moving && !rb.sleeping)
				{
					rb.velocity += gravity * dt;
					rb.transform.position = rb.transform.position + (Vector3)(rb.velocity * dt);
				}

			var cols = Active();
			var solids = cols.Where(c => !c.isTrigger).Select(c => (c, rb: c.attachedRigidbody)).ToArray();
			// the shapes are worked out once; a push moves the shapes of the pushed body with it
			var sh = solids.Select(s => ShapeOf(s.c)).ToArray();
			var parts = new Dictionary<Rigidbody2D, List<int>>();
			for (int i = 0; i < solids.Length; i++)
				if (solids[i].rb != null)
				{
					if (!parts.TryGetValue(solids[i].rb, out var l)) parts[solids[i].rb] = l = new List<int>();
					l.Add(i);
				}
			void Move(Rigidbody2D rb, Vector2 n, float d, bool onStatic)
			{
				Push(rb, n, d, onStatic);
				foreach (int k in parts[rb]) sh[k].c += n * d;
			}
			for (int iter = 0; iter < 8; iter++)
				for (int i = 0; i < solids.Length; i++)
				{
					var ra = solids[i].rb;
					bool ma = ra != null && ra.moving;
					for (int j = i + 1; j < solids.Length; j++)
					{
						var rbb = solids[j].rb;
						bool mb = rbb != null && rbb.moving;
						if (!ma && !mb || ra != null && ra == rbb) continue;
						if (!Overlap(sh[i], sh[j], out var n, out var d)) continue;
						if (ma && mb)
						{
							d = Math.Min(d, MaxCorrection);
							float share = rbb.mass / (ra.mass + rbb.mass);
							Move(ra, -n, d * share, false);
							Move(rbb, n, d * (1 - share), false);
							Hit(ra, rbb, n);
						}
						else if (ma) Move(ra, -n, d, true);
						else Move(rbb, n, d, true);
					}
				}

			var shapes = cols.ToDictionary(c => c, ShapeOf);
			var bodies = cols.ToDictionary(c => c, c => c.attachedRigidbody);
			var now = new Dictionary<(int, int), (Collider2D, Collider2D)>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
				{
					Collider2D a = cols[i], b = cols[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					Rigidbody2D ra = bodies[a], rb = bodies[b];
					if (ra == null && rb == null || ra != null && ra == rb) continue;
					if (Overlap(shapes[a], shapes[b], out _, out _))
						now[(Math.Min(a.id, b.id), Math.Max(a.id, b.id))] = (a, b);
				}
			foreach (var k in contacts.Keys.Except(now.Keys).ToList())
			{
				var (a, b) = contacts[k];
				Tell(a, b, "OnTriggerExit2D");
				Tell(b, a, "OnTriggerExit2D");
			}
			foreach (var k in now.Keys.Except(contacts.Keys).ToList())
			{
				var (a, b) = now[k];
				Tell(a, b, "OnTriggerEnter2D");
				Tell(b, a, "OnTriggerEnter2D");
			}
			contacts.Clear();
			foreach (var p in now) contacts[p.Key] = p.Value;
		}

		static void Tell(Collider2D self, Collider2D other, string message)
		{
			var go = self.go;
			if (go.destroyed || !go.activeInHierarchy) return;
			foreach (var mb in go.GetComponents<MonoBehaviour>()) World.Send(mb, message, other);
		}
	}
}
