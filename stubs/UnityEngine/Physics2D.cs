// Stand-in for Unity's 2-D physics (engine absent): circle/box colliders, point queries by layer,
// overlap tests, and bodies moved by their velocity each frame (no gravity or collision response).
using System;

namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		public Vector2 offset;
		internal Vector2 Center { get { return transform.TransformPoint(offset); } }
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
			float r2 = circle.Half.x;
			return (c.x - nx) * (c.x - nx) + (c.y - ny) * (c.y - ny) <= r2 * r2;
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
		public Vector2 velocity { get; set; }
		internal void Move(float dt)
		{
			if (velocity.x != 0f || velocity.y != 0f) transform.position += new Vector3(velocity.x * dt, velocity.y * dt, 0f);
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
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
			return new RaycastHit2D { collider = found, point = origin };
		}
	}

	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "tap_obj", "tap_click_obj" };
		public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
		public static int GetMask(params string[] layerNames)
		{
			int m = 0;
			foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
			return m;
		}
	}
}
