// Stand-in for Unity's engine core (engine absent): object registry, messages by name, lifecycle, frames,
// coroutines, Invoke, deferred Destroy, Instantiate copies, scene loading and inspector-field filling.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly stubs = typeof(Object).Assembly;
		static readonly List<GameObject> live = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(MonoBehaviour mb, string name, float at)> invokes = new List<(MonoBehaviour, string, float)>();
		static readonly List<Object> doomed = new List<Object>();
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		internal static bool inFrame, paused;
		internal static string pendingLevel, levelName = "";
		internal static float levelTime;

		// ---- registry ----
		internal static void Register(GameObject go) { live.Add(go); }
		internal static IEnumerable<GameObject> Live() { for (int i = 0; i < live.Count; i++) yield return live[i]; }
		internal static IEnumerable<GameObject> Roots() { return live.Where(g => g.transform.parent == null).ToArray(); }
		internal static void MakeAsset(GameObject go)
		{
			go.asset = true;
			live.Remove(go);
			foreach (Transform c in go.transform) MakeAsset(c.gameObject);
		}
		internal static string PathOf(GameObject go)
		{
			var p = go.transform.parent;
			return p == null ? go.name : PathOf(p.gameObject) + "/" + go.name;
		}
		static IEnumerable<GameObject> Tree(GameObject go)
		{
			yield return go;
			foreach (Transform c in go.transform) foreach (var g in Tree(c.gameObject)) yield return g;
		}

		// ---- messages: first method of that name up the base classes, private ones included ----
		static MethodInfo Find(Type t, string name)
		{
			if (messages.TryGetValue((t, name), out var m)) return m;
			for (var x = t; m == null && x != null && x != typeof(MonoBehaviour); x = x.BaseType)
				m = x.GetMethods(All).FirstOrDefault(k => k.Name == name && !k.IsGenericMethodDefinition && k.GetParameters().Length <= 1);
			return messages[(t, name)] = m;
		}
		internal static void Send(MonoBehaviour mb, string name, object arg = null)
		{
			var m = Find(mb.GetType(), name);
			if (m == null) return;
			var ps = m.GetParameters();
			if (ps.Length == 1 && arg == null) return;
			try
			{
				var r = m.Invoke(mb, ps.Length == 0 ? null : new[] { arg });
				if (r is IEnumerator e) StartCoroutine(mb, e);
			}
			catch (TargetInvocationException e) { Fail(mb.GetType().Name + "." + name, e.InnerException); }
		}
		/// <summary>
		/// Each distinct exception text is written and added to EngineHost.Errors only the first
		/// time it appears. Unity's console logs every occurrence, so a failure that repeats each
		/// frame shows up here once.
		/// </summary>
		internal static void Fail(string where, Exception e)
		{
			var text = "Exception in " + where + ": " + e;
			if (EngineHost.Errors.Contains(text)) return;
			EngineHost.Errors.Add(text);
			Console.Error.WriteLine(text);
		}

		// ---- lifecycle ----
		internal static void Activate(GameObject root)
		{
			if (!root.activeInHierarchy) return;
			foreach (var go in Tree(root).ToArray())
				foreach (var c in go.components.ToArray())
				{
					var mb = c as MonoBehaviour;
					if (mb == null || mb.destroyed || !go.activeInHierarchy) continue;
					if (!mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
					if (mb.enabled && !mb.onEnabled && go.activeInHierarchy) { mb.onEnabled = true; Send(mb, "OnEnable"); }
				}
		}
		internal static void Deactivate(GameObject root)
		{
			foreach (var go in Tree(root).ToArray())
				foreach (var c in go.components.ToArray())
					if (c is MonoBehaviour mb && mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); }
			foreach (var co in coroutines)
				if (!co.owner.gameObject.activeInHierarchy) co.done = true;
		}
		internal static void SetEnabled(MonoBehaviour mb, bool on)
		{
			if (!mb.awoken || !mb.gameObject.activeInHierarchy || mb.onEnabled == on) return;
			mb.onEnabled = on;
			Send(mb, on ? "OnEnable" : "OnDisable");
		}

		// ---- components and inspector fields ----
		internal static Type Concrete(Type t)
		{
			if (t == typeof(Collider2D)) return typeof(CircleCollider2D);
			if (t.FullName == "UnityEngine.Renderer") return stubs.GetType("UnityEngine.SpriteRenderer");
			if (t.IsAbstract || t.IsInterface || t.ContainsGenericParameters || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return null;
			return t;
		}
		internal static Component Add(GameObject go, Type type, int depth, HashSet<Type> chain, bool fill = true)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = go;
			go.components.Add(c);
			if (go.blank && c is Collider2D col) col.isTrigger = true;   // undescribed colliders only report overlaps
			if (fill) Fill(c, go, depth, chain);
			return c;
		}
		static bool Serialized(FieldInfo f)
		{
			return !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized
				&& (f.IsPublic || f.GetCustomAttributes(false).Any(a => a.GetType().Name == "SerializeField"));
		}
		static bool Game(Type t) { return t.Assembly != stubs && !t.Assembly.GetName().Name.StartsWith("System") && t.Namespace?.StartsWith("System") != true; }

		// Where a scene or prefab would have wired a field (absent here), give an unset one a blank stand-in.
		internal static void Fill(object target, GameObject owner, int depth, HashSet<Type> chain)
		{
			var type = target.GetType();
			if (!Game(type) || depth > 3) return;
			chain = new HashSet<Type>(chain ?? new HashSet<Type>()) { type };
			for (var x = type; x != null && Game(x); x = x.BaseType)
				foreach (var f in x.GetFields(All))
				{
					if (!Serialized(f)) continue;
					var cur = f.GetValue(target);
					if (cur is Object o ? (object)o != null : cur != null) continue;
					var v = Blank(f.FieldType, f.Name, owner, depth, chain);
					if (v != null) f.SetValue(target, v);
				}
		}
		static object Blank(Type t, string name, GameObject owner, int depth, HashSet<Type> chain)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			bool prefab = name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
			if (t == typeof(GameObject)) return NewBlank(name, prefab ? null : owner);
			if (typeof(Component).IsAssignableFrom(t))
			{
				var ct = Concrete(t);
				if (ct == null) return null;
				// A body or collider field is the object's own (a prefab wires its own physics parts).
				if (t == typeof(Rigidbody2D) || typeof(Collider2D).IsAssignableFrom(t))
					return owner.GetComponent(t) ?? Add(owner, ct, depth + 1, chain);
				if (!prefab && Game(t))	// a game component field takes the scene's one; engine parts stay the object's own
					foreach (var r in Roots())
						foreach (var c in r.components) if (t.IsInstanceOfType(c) && !c.destroyed) return c;
				if (chain.Contains(ct)) return null;
				return Add(NewBlank(name, prefab ? null : owner), ct, depth + 1, chain);
			}
			if (typeof(Object).IsAssignableFrom(t))
			{
				if (t.Assembly != stubs || t.IsAbstract || t.GetConstructor(Type.EmptyTypes) == null) return null;
				var a = (Object)Activator.CreateInstance(t);
				a.name = name;
				return a;
			}
			if (t.IsClass && Game(t) && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !t.IsAbstract
				&& t.GetConstructor(Type.EmptyTypes) != null && depth < 3 && !chain.Contains(t))
			{
				var o = Activator.CreateInstance(t);
				Fill(o, owner, depth + 1, chain);
				return o;
			}
			return null;
		}
		// A blank object: a child of owner, or an asset (not in the scene) when owner is null.
		static GameObject NewBlank(string name, GameObject owner)
		{
			var go = new GameObject(name) { blank = true };
			if (owner == null || owner.asset) MakeAsset(go);
			if (owner != null) go.transform.Attach(owner.transform);
			return go;
		}

		// ---- Instantiate: copy the hierarchy and the serialized fields, references into the copy remapped ----
		internal static Object Instantiate(Object original, Vector3? pos, Quaternion? rot)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var src = original as GameObject ?? (original as Component)?.gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			if (src == null)
			{
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				Copy(original, copy, map, 0);
				return copy;
			}
			var clone = CloneTree(src, map);
			clone.name = src.name + "(Clone)";
			foreach (var pair in map.ToArray())
				if (pair.Key is Component c) Copy(c, pair.Value, map, 0);
			var t = clone.transform;
			if (src.transform.parent != null) { t.position = src.transform.position; t.eulerAngles = src.transform.eulerAngles; }
			if (pos.HasValue) t.position = pos.Value;
			if (rot.HasValue) t.rotation = rot.Value;
			foreach (var v in map.Values)
				if (v is MonoBehaviour mb) Fill(mb, mb.gameObject, 0, null);
			Activate(clone);
			return original is Component ? (Object)map[original] : clone;
		}
		static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name) { tag = src.tag, layer = src.layer, active = src.active, blank = src.blank };
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (var c in src.components)
			{
				if (c is Transform) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.gameObject = go;
				go.components.Add(n);
				map[c] = n;
			}
			foreach (Transform ch in src.transform) CloneTree(ch.gameObject, map).transform.Attach(go.transform);
			return go;
		}
		static void Copy(object src, object dst, Dictionary<object, object> map, int depth)
		{
			for (var x = src.GetType(); x != null && x != typeof(object); x = x.BaseType)
			{
				bool stub = !Game(x);
				foreach (var f in x.GetFields(All))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized || (!stub && !Serialized(f))) continue;
					if (CopyValue(f.GetValue(src), stub, map, depth, out var v)) f.SetValue(dst, v);
				}
			}
		}
		static bool CopyValue(object v, bool stub, Dictionary<object, object> map, int depth, out object result)
		{
			result = v;
			if (v == null || v is string || v.GetType().IsValueType) return true;
			if (v is Object o) { if (map.TryGetValue(o, out var m)) result = m; return true; }
			if (v is Array a)
			{
				var n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) { CopyValue(a.GetValue(i), stub, map, depth, out var e); n.SetValue(e, i); }
				result = n;
				return true;
			}
			var t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var n = (IList)Activator.CreateInstance(t);
				foreach (var item in (IList)v) { CopyValue(item, stub, map, depth, out var e); n.Add(e); }
				result = n;
				return true;
			}
			if (v is Events.UnityEvent ev) { result = ev.CopyFor(map); return true; }	// wired calls follow the copy
			if (stub || !Game(t) || !t.IsSerializable || v is Delegate || depth > 5) return false;
			result = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			Copy(v, result, map, depth + 1);
			return true;
		}

		// ---- Destroy (end of frame) ----
		internal static void Destroy(Object obj)
		{
			// Unity logs an error when asked to destroy an asset. Here an asset GameObject, or a
			// component on one, is skipped without any message.
			if (obj == null || (obj is GameObject g && g.asset) || (obj as Component)?.gameObject?.asset == true) return;
			if (!doomed.Contains(obj)) doomed.Add(obj);
		}
		internal static void DestroyNow(Object obj, bool quiet = false)
		{
			if (obj == null) return;
			if (obj is GameObject go)
			{
				if (!quiet && go.activeInHierarchy) Deactivate(go);
				foreach (var g in Tree(go).ToArray())
				{
					foreach (var c in g.components.ToArray())
					{
						if (!quiet && c is MonoBehaviour mb && mb.awoken) Send(mb, "OnDestroy");
						c.destroyed = true;
					}
					g.destroyed = true;
					live.Remove(g);
				}
				go.transform.Attach(null);
			}
			else if (obj is Component c && !(c is Transform))
			{
				if (c is MonoBehaviour mb)
				{
					if (mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); }
					if (mb.awoken) Send(mb, "OnDestroy");
				}
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			}
			else obj.destroyed = true;
		}

		// ---- coroutines and Invoke ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogWarning("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(co);
			Advance(co);
			return co;
		}
		static void Advance(Coroutine co)
		{
			try
			{
				if (!co.routine.MoveNext()) { co.done = true; return; }
			}
			catch (Exception e) { co.done = true; Fail("coroutine of " + co.owner.GetType().Name, e); return; }
			var y = co.routine.Current;
			co.wait = y;
			co.frame = Time.frameCount;
			if (y is WaitForSeconds w) co.until = Time.time + w.seconds - 1e-4f;
			else if (y is IEnumerator e && !(y is CustomYieldInstruction)) co.wait = StartCoroutine(co.owner, e);
		}
		static bool Ready(Coroutine co, bool endOfFrame)
		{
			var w = co.wait;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w is WaitForSeconds) return Time.time >= co.until;
			if (w is Coroutine c) return c.done;
			if (w is CustomYieldInstruction y) return !y.keepWaiting;
			return Time.frameCount > co.frame;
		}
		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner == null || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
				if (Ready(co, endOfFrame)) Advance(co);
			}
			coroutines.RemoveAll(c => c.done);
		}
		internal static void Invoke(MonoBehaviour mb, string name, float time) { invokes.Add((mb, name, Time.time + time - 1e-4f)); }

		// ---- frames ----
		// A paused (backgrounded) app runs no frames until it resumes.
		internal static void Step()
		{
			if (paused) return;
			inFrame = true;
			Time.Advance();
			Input.BeginFrame();
			var behaviours = new List<MonoBehaviour>();
			var bodies = new List<Rigidbody2D>();
			var statics = new List<Collider2D>();
			foreach (var go in live.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				foreach (var c in go.components)
				{
					if (c is MonoBehaviour mb && mb.enabled && mb.awoken) behaviours.Add(mb);
					else if (c is Rigidbody2D rb) bodies.Add(rb);
					else if (c is Collider2D col && col.enabled && !col.isTrigger && !go.components.Exists(k => k is Rigidbody2D)) statics.Add(col);
				}
			}
			// Physics advances once per frame by that frame's deltaTime, and no FixedUpdate
			// message is ever sent. Unity steps physics on a fixed timestep and calls FixedUpdate
			// for each step.
			Rigidbody2D.Step(bodies, statics, Time.deltaTime);
			foreach (var mb in behaviours)
				if (!mb.started && Usable(mb)) { mb.started = true; Send(mb, "Start"); }
			foreach (var mb in behaviours) if (mb.started && Usable(mb)) Send(mb, "Update");
			RunCoroutines(false);
			foreach (var inv in invokes.Where(i => Time.time >= i.at).ToArray())
			{
				invokes.Remove(inv);
				if (inv.mb != null) Send(inv.mb, inv.name);
			}
			foreach (var mb in behaviours) if (mb.started && Usable(mb)) Send(mb, "LateUpdate");
			RunCoroutines(true);
			while (doomed.Count > 0)
			{
				var o = doomed[0];
				doomed.RemoveAt(0);
				DestroyNow(o);
			}
			inFrame = false;
			if (pendingLevel != null) { var l = pendingLevel; pendingLevel = null; Load(l); }
		}
		static bool Usable(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy; }
		internal static void Pause(bool paused)
		{
			if (Engine.paused == paused) return;
			Engine.paused = paused;
			Broadcast("OnApplicationPause", paused);
		}
		// The app quits: OnApplicationQuit to every active behaviour, then every object is disabled and destroyed.
		internal static void Quit()
		{
			Broadcast("OnApplicationQuit", null);
			foreach (var r in Roots()) DestroyNow(r);
		}
		static void Broadcast(string message, object arg)
		{
			foreach (var go in live.ToArray())
				if (go.activeInHierarchy)
					foreach (var c in go.components.ToArray())
						if (c is MonoBehaviour mb && mb.awoken) Send(mb, message, arg);
		}

		// ---- scenes ----
		internal static void LoadLevel(string name)
		{
			if (inFrame) pendingLevel = name;
			else Load(name);
		}
		static void Load(string name)
		{
			if (!EngineHost.Scenes.TryGetValue(name, out var types)) { Debug.LogError("Scene '" + name + "' is not in the scene table"); return; }
			foreach (var r in Roots()) if (!r.keepOnLoad) DestroyNow(r);
			levelName = name;
			levelTime = Time.time;
			var made = new List<Component>();
			Resources.sceneRefs = new List<Action>();
			foreach (var tn in types)
			{
				var file = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "Scene", tn + ".json");
				if (System.IO.File.Exists(file))
				{
					using (var doc = System.Text.Json.JsonDocument.Parse(System.IO.File.ReadAllText(file))) Resources.Build(tn, doc.RootElement, false, made);
					continue;
				}
				var t = FindType(tn);
				if (t == null) { Debug.LogError("Scene '" + name + "': no type " + tn); continue; }
				var go = new GameObject(tn);
				made.Add(Add(go, t, 0, null, false));
				if (t == typeof(Camera)) { go.tag = "MainCamera"; go.transform.position = new Vector3(0f, 0f, -10f); }
			}
			var refs = Resources.sceneRefs;
			Resources.sceneRefs = null;
			foreach (var r in refs) r();
			foreach (var c in made) Fill(c, c.gameObject, 0, null);
			foreach (var c in made) Activate(c.gameObject.transform.root.gameObject);
		}
		static bool gameLoaded;
		internal static Type FindType(string name)
		{
			if (!gameLoaded) { gameLoaded = true; try { Assembly.Load("Game"); } catch (Exception) { } }
			var asms = AppDomain.CurrentDomain.GetAssemblies();
			foreach (var prefix in new[] { "", "UnityEngine.", "UnityEngine.UI." })
				foreach (var a in asms.OrderBy(a => a.GetName().Name == "Game" ? 0 : 1))
				{
					var t = a.GetType(prefix + name);
					if (t != null) return t;
				}
			return null;
		}

		internal static void Reset()
		{
			foreach (var go in live.ToArray()) DestroyNow(go, true);
			live.Clear();
			coroutines.Clear();
			invokes.Clear();
			doomed.Clear();
			pendingLevel = null;
			levelName = "";
			levelTime = 0f;
			inFrame = paused = false;
			Time.Reset();
			Input.Reset();
			Resources.Reset();
		}
	}
}
