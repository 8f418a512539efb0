// Stand-in for Unity's UnityEngine.Object (engine absent): names, unique instance ids, destroyed-equals-null,
// Instantiate (deep copy), deferred Destroy, DontDestroyOnLoad, FindObjectOfType.
using System;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		[NonSerialized] internal int id = ++nextId;
		[NonSerialized] internal bool destroyed;
		[NonSerialized] string objName;

		public string name
		{
			get { var c = this as Component; return c != null ? (c.gameObject != null ? c.gameObject.name : null) : objName; }
			set { var c = this as Component; if (c != null) c.gameObject.name = value; else objName = value; }
		}

		public int GetInstanceID() { return id; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		/// <summary>
		/// Equals is plain reference equality here, so a destroyed object does not equal null,
		/// unlike the == operator below and Unity's Equals.
		/// </summary>
		public override bool Equals(object o) { return base.Equals(o); }
		public override int GetHashCode() { return id; }

		static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object x, Object y)
		{
			if (!Alive(x) || !Alive(y)) return Alive(x) == Alive(y);
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static Object Instantiate(Object original) { return Engine.Instantiate(original, null, null); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Instantiate(original, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Engine.Instantiate(original, position, rotation);
		}

		public static void Destroy(Object obj) { Engine.Destroy(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type)
		{
			foreach (var go in Engine.Live())
			{
				if (!go.activeInHierarchy) continue;
				if (type == typeof(GameObject)) return go;
				foreach (var c in go.components) if (type.IsInstanceOfType(c)) return c;
			}
			return null;
		}
	}
}
