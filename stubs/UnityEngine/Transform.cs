// Stand-in for Unity's UnityEngine.Transform (engine absent): the parent/child hierarchy and a 2-D placement
// (position, z rotation, scale) composed through the parents.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		[NonSerialized] Transform parentT;
		Vector3 localPos, localEuler, localSc = Vector3.one;

		public Transform parent { get { return parentT; } set { SetParent(value, true); } }
		public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Vector3 localScale { get { return localSc; } set { localSc = value; } }
		public Vector3 localEulerAngles { get { return localEuler; } set { localEuler = value; } }
		public Quaternion localRotation { get { return Quaternion.Euler(localEuler.x, localEuler.y, localEuler.z); } set { localEuler = Euler(value); } }

		public Vector3 lossyScale
		{
			get
			{
				if (parentT == null) return localSc;
				var p = parentT.lossyScale;
				return new Vector3(p.x * localSc.x, p.y * localSc.y, p.z * localSc.z);
			}
		}
		public Vector3 eulerAngles
		{
			// Parent and local angles are added axis by axis, while Unity composes rotations as
			// quaternions, so the two agree only when every turn is about z.
			get { return parentT == null ? localEuler : parentT.eulerAngles + localEuler; }
			set { localEuler = parentT == null ? value : value - parentT.eulerAngles; }
		}
		public Quaternion rotation
		{
			get { var e = eulerAngles; return Quaternion.Euler(e.x, e.y, e.z); }
			set { eulerAngles = Euler(value); }
		}
		public Vector3 position
		{
			get { return parentT == null ? localPos : parentT.TransformPoint(localPos); }
			set { localPos = parentT == null ? value : parentT.InverseTransformPoint(value); }
		}
		// The object's y axis in world space, from its z rotation.
		public Vector3 up
		{
			get { double a = eulerAngles.z * Math.PI / 180; return new Vector3((float)-Math.Sin(a), (float)Math.Cos(a), 0f); }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			var s = lossyScale;
			// Only the z angle turns the point here; Unity's TransformPoint also applies x and y
			// rotation.
			double a = eulerAngles.z * Math.PI / 180, c = Math.Cos(a), n = Math.Sin(a);
			float x = p.x * s.x, y = p.y * s.y;
			var o = position;
			return new Vector3(o.x + (float)(c * x - n * y), o.y + (float)(n * x + c * y), o.z + p.z * s.z);
		}
		public Vector3 InverseTransformPoint(Vector3 w)
		{
			var s = lossyScale;
			var o = position;
			double a = -eulerAngles.z * Math.PI / 180, c = Math.Cos(a), n = Math.Sin(a);
			float x = w.x - o.x, y = w.y - o.y;
			return new Vector3(Div((float)(c * x - n * y), s.x), Div((float)(n * x + c * y), s.y), Div(w.z - o.z, s.z));
		}
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		// Degrees from a quaternion (z-axis turn for 2-D; x and y as Unity's ZXY order gives them).
		static Vector3 Euler(Quaternion q)
		{
			double sx = 2 * (q.w * q.x - q.y * q.z);
			double x = Math.Abs(sx) >= 1 ? Math.PI / 2 * Math.Sign(sx) : Math.Asin(sx);
			double y = Math.Atan2(2 * (q.w * q.y + q.x * q.z), 1 - 2 * (q.x * q.x + q.y * q.y));
			double z = Math.Atan2(2 * (q.w * q.z + q.x * q.y), 1 - 2 * (q.x * q.x + q.z * q.z));
			const double d = 180 / Math.PI;
			// Angles come out between -180 and 180 degrees, where Unity's Quaternion.eulerAngles
			// gives 0 to 360.
			return new Vector3((float)(x * d), (float)(y * d), (float)(z * d));
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == this || p == parentT) return;
			var go = gameObject;
			bool was = go.activeInHierarchy;
			Vector3 pos = position, euler = eulerAngles, scale = lossyScale;
			if (parentT != null) parentT.children.Remove(this);
			parentT = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				eulerAngles = euler;
				var ps = p == null ? Vector3.one : p.lossyScale;
				localSc = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			if (!was && go.activeInHierarchy) Engine.Activate(go);
			else if (was && !go.activeInHierarchy) Engine.Deactivate(go);
		}

		// Links without lifecycle messages (used while building copies and blanks).
		internal void Attach(Transform p)
		{
			if (parentT != null) parentT.children.Remove(this);
			parentT = p;
			if (p != null) p.children.Add(this);
		}

		public Transform Find(string n)
		{
			var t = this;
			foreach (var part in n.Split('/'))
			{
				Transform next = null;
				foreach (var c in t.children) if (c.gameObject.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string n) { return Find(n); }
	}
}
