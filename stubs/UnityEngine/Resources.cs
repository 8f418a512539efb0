// Stand-in for Unity's UnityEngine.Resources (engine absent): <BaseDirectory>/Resources/<path>.json prefab
// descriptions become prefab assets; any other path answers a blank asset of the asked type (art is absent).
// Beyond the prefab format: "position": [x, y] (local), "fields": {...} on a component sets members by name (for members called "type"); a path
// beginning with "/" is an absolute scene path (Root/child...), in a scene resolved once every root is built;
// an event member (a Button's onClick) takes {"target": path, "method": name, "arg": value}, a scene-wired call.
// "res:<path>" on an object field is the asset Resources.Load(<path>) answers (a prefab pointing at another prefab).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public sealed class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		internal static List<Action> sceneRefs;   // set while a scene loads: the absolute references, made last

		public static Object Load(string path) { return Load(path, typeof(GameObject)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type type)
		{
			var key = type.FullName + ":" + path;
			if (loaded.TryGetValue(key, out var hit)) return hit;
			var name = path.Substring(path.LastIndexOf('/') + 1);
			var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
			Object result;
			if (typeof(GameObject) == type || typeof(Component).IsAssignableFrom(type))
			{
				GameObject go;
				if (File.Exists(file))
				{
					var made = new List<Component>();
					using (var doc = JsonDocument.Parse(File.ReadAllText(file))) go = Build(name, doc.RootElement, true, made);
					foreach (var c in made) Engine.Fill(c, go, 0, null);
				}
				else
				{
					go = new GameObject(name) { blank = true };
					Engine.MakeAsset(go);
				}
				result = type == typeof(GameObject) ? go : (Object)go.GetComponent(type);
			}
			else if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) result = null;
			else
			{
				result = (Object)Activator.CreateInstance(type);
				result.name = name;
			}
			return loaded[key] = result;
		}

		// A prefab (asset) or a scene root (asset false) from its description. A string (or list of strings) given to
		// a field of object type is a path below the root ("" is the root itself), resolved once the tree is built.
		internal static GameObject Build(string name, JsonElement e, bool asset, List<Component> made)
		{
			var refs = new List<Action<GameObject>>();
			var go = Build(name, e, null, asset, made, refs);
			foreach (var r in refs) r(go);
			return go;
		}
		static GameObject Build(string name, JsonElement e, GameObject parent, bool asset, List<Component> made, List<Action<GameObject>> refs)
		{
			var go = new GameObject(e.TryGetProperty("name", out var n) ? n.GetString() : name);
			if (asset) Engine.MakeAsset(go);
			if (parent != null) go.transform.Attach(parent.transform);
			if (e.TryGetProperty("tag", out var tag)) go.tag = tag.GetString();
			if (e.TryGetProperty("layer", out var layer))
				go.layer = layer.ValueKind == JsonValueKind.Number ? layer.GetInt32() : LayerMask.NameToLayer(layer.GetString());
			if (e.TryGetProperty("active", out var active)) go.active = active.GetBoolean();
			if (e.TryGetProperty("position", out var pos)) go.transform.localPosition = (Vector3)Convert(pos, typeof(Vector3), null);
			if (e.TryGetProperty("components", out var comps))
				foreach (var ce in comps.EnumerateArray())
				{
					var tn = ce.GetProperty("type").GetString();
					var t = Engine.FindType(tn) ?? throw new InvalidOperationException("Prefab " + name + ": no type " + tn);
					var c = Engine.Add(go, t, 0, null, false);
					made.Add(c);
					foreach (var p in ce.EnumerateObject())
						if (p.Name == "fields") foreach (var q in p.Value.EnumerateObject()) Later(c, q, refs);
						else if (p.Name != "type") Later(c, p, refs);
				}
			if (e.TryGetProperty("children", out var children))
				foreach (var ch in children.EnumerateArray()) Build(name, ch, go, asset, made, refs);
			return go;
		}

		static void Later(Component c, JsonProperty p, List<Action<GameObject>> refs)
		{
			var m = p.Name;
			var v = p.Value.Clone();
			if (sceneRefs != null && v.GetRawText().Contains("\"/")) sceneRefs.Add(() => Set(c, m, v, null));
			else refs.Add(root => Set(c, m, v, root));
		}
		static void Set(object target, string member, JsonElement v, GameObject root)
		{
			const BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (var t = target.GetType(); t != null; t = t.BaseType)
			{
				var fi = t.GetField(member, f | BindingFlags.DeclaredOnly);
				if (fi != null) { fi.SetValue(target, Convert(v, fi.FieldType, root)); return; }
				var pi = t.GetProperty(member, f | BindingFlags.DeclaredOnly);
				if (pi != null && v.ValueKind == JsonValueKind.Object && pi.GetValue(target) is Events.UnityEvent ev)
				{
					var go = (GameObject)Convert(v.GetProperty("target"), typeof(GameObject), root);
					var arg = v.TryGetProperty("arg", out var a) ? a.Clone() : default(JsonElement);
					var method = v.GetProperty("method").GetString();
					ev.persistent.Add(new KeyValuePair<GameObject, Action<GameObject>>(go, g => Call(g, method, arg)));
					return;
				}
				if (pi != null && pi.CanWrite) { pi.SetValue(target, Convert(v, pi.PropertyType, root)); return; }
			}
			throw new InvalidOperationException(target.GetType().Name + " has no member " + member);
		}
		// A scene-wired call: the method on the first component of go that has it, the argument converted to its type.
		static void Call(GameObject go, string method, JsonElement arg)
		{
			foreach (var c in go.GetComponents<MonoBehaviour>())
			{
				var m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (m == null) continue;
				var ps = m.GetParameters();
				try { m.Invoke(c, ps.Length == 0 ? null : new[] { Convert(arg, ps[0].ParameterType, null) }); }
				catch (TargetInvocationException e) { Engine.Fail(c.GetType().Name + "." + method, e.InnerException); }
				return;
			}
		}
		static Transform Find(GameObject root, string path)
		{
			if (!path.StartsWith("/")) return path == "" ? root.transform : root.transform.Find(path);
			var parts = path.Substring(1).Split('/', 2);
			foreach (var r in Engine.Roots())
				if (r.name == parts[0]) return parts.Length == 1 ? r.transform : r.transform.Find(parts[1]);
			return null;
		}
		static object Convert(JsonElement v, Type t, GameObject root)
		{
			var elem = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
			if (elem != null && v.ValueKind == JsonValueKind.Array)
			{
				var items = new List<object>();
				foreach (var x in v.EnumerateArray()) items.Add(Convert(x, elem, root));
				var list = (System.Collections.IList)(t.IsArray ? Array.CreateInstance(elem, items.Count) : Activator.CreateInstance(t));
				for (int i = 0; i < items.Count; i++) { if (t.IsArray) list[i] = items[i]; else list.Add(items[i]); }
				return list;
			}
			if (typeof(Object).IsAssignableFrom(t) && v.ValueKind == JsonValueKind.String)
			{
				var path = v.GetString();
				if (path.StartsWith("res:")) return Load(path.Substring(4), t);   // another prefab description (an asset)
				var found = Find(root, path) ?? throw new InvalidOperationException((root == null ? "scene" : root.name) + ": no object " + path);
				if (t == typeof(GameObject)) return found.gameObject;
				foreach (var c in found.gameObject.components) if (t.IsInstanceOfType(c)) return c;
				return Engine.Add(found.gameObject, Engine.Concrete(t), 0, null, false);
			}
			if (v.ValueKind == JsonValueKind.Array)
			{
				var a = new List<float>();
				foreach (var x in v.EnumerateArray()) a.Add(x.GetSingle());
				if (t == typeof(Vector2)) return new Vector2(a[0], a[1]);
				return new Vector3(a[0], a[1], a.Count > 2 ? a[2] : 0f);
			}
			if (t.IsEnum) return Enum.Parse(t, v.GetString());
			if (v.ValueKind == JsonValueKind.String) return v.GetString();
			if (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) return v.GetBoolean();
			return System.Convert.ChangeType(v.GetDouble(), t);
		}

		internal static void Reset() { loaded.Clear(); }
	}
}
