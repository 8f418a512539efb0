// Stand-in for Unity's 2-D physics (engine absent): circle/box colliders, point queries by layer,
// overlap tests; bodies fall by gravity, move by their velocity each frame and are stopped by static colliders
// (a non-trigger collider with no Rigidbody2D on its object); bodies do not collide with each other.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;
		internal Vector2 Center { get { return transform.position; } }
		internal abstract Vector2 Half { get; }   // half extents of the box, or (r, r)
		internal abstract bool Circle { get; }
		internal bool Live { get { return enabled && gameObject.activeInHierarchy && !destroyed; } }

		internal bool Contains(Vector2 p)
		{
			Vector2 c = Center, h = Half;
			float dx = p.x - c.x, dy = p.y - c.y;
			return Circle ? dx * dx + dy * dy <= h.x * h.x : Math.Abs(dx) <= h.x && Math.Abs(dy) <= h.y;
		}

		public bool IsTouching(Collider2D other)
		{
			if (other == null || !Live || !other.Live) return false;
			Vector2 a = Center, b = other.Center, ha = Half, hb = other.Half;
			if (Circle && other.Circle)
			{
				float dx = a.x - b.x, dy = a.y - b.y, r = ha.x + hb.x;
				return dx * dx + dy * dy <= r * r;
			}
			if (!Circle && !other.Circle) return Math.Abs(a.x - b.x) <= ha.x + hb.x && Math.Abs(a.y - b.y) <= ha.y + hb.y;
			var circle = Circle ? this : other;
			var box = Circle ? other : this;
			Vector2 c = circle.Center, bc = box.Center, bh = box.Half;
			float nx = Math.Clamp(c.x, bc.x - bh.x, bc.x + bh.x), ny = Math.Clamp(c.y, bc.y - bh.y, bc.y + bh.y);
			float radius = circle.Half.x;
			return (c.x - nx) * (c.x - nx) + (c.y - ny) * (c.y - ny) <= radius * radius;
		}
	}

	public sealed class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal override bool Circle { get { return true; } }
		internal override Vector2 Half
		{
			get { var s = transform.lossyScale; float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); return new Vector2(r, r); }
		}
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1f, 1f);
		internal override bool Circle { get { return false; } }
		internal override Vector2 Half
		{
			get { var s = transform.lossyScale; return new Vector2(size.x * Math.Abs(s.x) / 2f, size.y * Math.Abs(s.y) / 2f); }
		}
	}

	public sealed class Rigidbody2D : Component
	{
		const float Gravity = -9.81f, Friction = 0.9f;   // Physics2D.gravity.y; sliding speed kept per frame of contact
		public Vector2 velocity { get; set; }

		// One frame: the bodies fall, move, and are pushed out of the static colliders they entered.
		internal static void Step(List<Rigidbody2D> bodies, List<Collider2D> statics, float dt)
		{
			foreach (var rb in bodies)
			{
				rb.velocity += new Vector2(0f, Gravity * dt);
				rb.transform.position += new Vector3(rb.velocity.x * dt, rb.velocity.y * dt, 0f);
				foreach (var own in rb.gameObject.components)
					if (own is Collider2D col && col.Live && !col.isTrigger)
						foreach (var s in statics) rb.PushOut(col, s);
			}
		}
		void PushOut(Collider2D col, Collider2D s)
		{
			Vector2 c = col.Center, sc = s.Center, sh = s.Half, near;
			float r = Math.Min(col.Half.x, col.Half.y);
			if (s.Circle) near = (c - sc).magnitude == 0f ? sc + new Vector2(0f, sh.x) : sc + (c - sc) / (c - sc).magnitude * sh.x;
			else near = new Vector2(Math.Clamp(c.x, sc.x - sh.x, sc.x + sh.x), Math.Clamp(c.y, sc.y - sh.y, sc.y + sh.y));
			var d = c - near;
			float dist = d.magnitude;
			bool inside = s.Contains(c);
			if (!inside && dist >= r) return;
			Vector2 n;
			if (!inside) n = d / dist;
			else if (s.Circle) { n = (near - sc) / sh.x; dist = -dist; }
			else   // centre inside a box: out through the nearest side
			{
				float l = c.x - (sc.x - sh.x), rt = sc.x + sh.x - c.x, b = c.y - (sc.y - sh.y), t = sc.y + sh.y - c.y;
				float m = Math.Min(Math.Min(l, rt), Math.Min(b, t));
				n = m == t ? new Vector2(0f, 1f) : m == b ? new Vector2(0f, -1f) : m == l ? new Vector2(-1f, 0f) : new Vector2(1f, 0f);
				near = m == t || m == b ? new Vector2(c.x, sc.y + n.y * sh.y) : new Vector2(sc.x + n.x * sh.x, c.y);
				dist = -(near - c).magnitude;
			}
			var move = n * (r - dist);
			transform.position += new Vector3(move.x, move.y, 0f);
			var v = velocity;
			float vn = v.x * n.x + v.y * n.y;
			var tangent = new Vector2(-n.y, n.x);
			float vt = v.x * tangent.x + v.y * tangent.y;
			velocity = n * Math.Max(vn, 0f) + tangent * (vt * Friction);
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public class Physics2D
	{
		// A point query at origin (the callers cast a zero-length ray): the last made collider on the mask's layers
		// that holds the point.
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			Collider2D found = null;
			foreach (var go in Engine.Live())
			{
				if (((1 << go.layer) & layerMask) == 0 || !go.activeInHierarchy) continue;
				foreach (var c in go.components)
					if (c is Collider2D col && col.Live && col.Contains(origin)) found = col;
			}
			return new RaycastHit2D { collider = found };
		}
	}

	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "tap_obj", "tap_click_obj" };
		public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
	}
}
