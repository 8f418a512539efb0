// Stand-in for Unity's UnityEngine.GameObject (engine absent): components, activity, tag/layer, Find and FindGameObjectsWithTag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> components = new List<Component>();
		[NonSerialized] internal bool asset, blank, keepOnLoad, active = true;
		[NonSerialized] Transform tr;
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name)
		{
			this.name = name;
			// Every object gets a RectTransform here, while Unity gives objects made this way a
			// plain Transform.
			tr = new RectTransform();
			tr.gameObject = this;
			components.Add(tr);
			Engine.Register(this);
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy
		{
			get { return active && !asset && !destroyed && (tr.parent == null || tr.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (!was && activeInHierarchy) Engine.Activate(this);
			else if (was && !activeInHierarchy) Engine.Deactivate(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			var c = Engine.Add(this, type, 0, null);
			Engine.Activate(this);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
			// On a blank object a missing component is added on demand, where Unity's GetComponent
			// gives null.
			if (blank && typeof(Component).IsAssignableFrom(type))
			{
				var t = Engine.Concrete(type);
				if (t != null) return AddComponent(t);
			}
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (var c in components) if (c is T t) list.Add(t);
			return list.ToArray();
		}
		public T GetComponentInChildren<T>()
		{
			foreach (var c in GetComponentsInChildren<T>(false)) return c;
			return blank ? GetComponent<T>() : default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(list, includeInactive);
			return list.ToArray();
		}
		void Collect<T>(List<T> list, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy && !asset) return;
			foreach (var c in components) if (c is T t) list.Add(t);
			foreach (var ch in tr.children) ch.gameObject.Collect(list, includeInactive);
		}

		public static GameObject Find(string name)
		{
			foreach (var go in Engine.Live())
				if (go.activeInHierarchy && (go.name == name || Engine.PathOf(go).EndsWith("/" + name))) return go;
			return null;
		}
		/// <summary>
		/// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var list = new List<GameObject>();
			foreach (var go in Engine.Live()) if (go.activeInHierarchy && go.tag == tag) list.Add(go);
			return list.ToArray();
		}
	}
}
