// Stand-in for Unity's UnityEngine.Events (engine absent): an event holding listeners, called in the
// order they were added; calls wired in a scene or prefab description come first and are kept with their target
// object, so that a copy (Instantiate) calls the copy's own object, as Unity's persistent calls do.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();
		internal readonly List<KeyValuePair<GameObject, System.Action<GameObject>>> persistent = new List<KeyValuePair<GameObject, System.Action<GameObject>>>();

		internal UnityEvent CopyFor(IDictionary<object, object> map)
		{
			var copy = (UnityEvent)System.Activator.CreateInstance(GetType(), true);
			foreach (var p in persistent)
				copy.persistent.Add(new KeyValuePair<GameObject, System.Action<GameObject>>(map.TryGetValue(p.Key, out var m) ? (GameObject)m : p.Key, p.Value));
			return copy;
		}

		public void AddListener(UnityAction call) { listeners.Add(call); }

		public void Invoke()
		{
			foreach (var p in persistent.ToArray())
				p.Value(p.Key);
			foreach (UnityAction call in listeners.ToArray())
				call();
		}
	}
}
