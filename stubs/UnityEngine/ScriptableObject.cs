// Stand-in for Unity's UnityEngine.ScriptableObject (engine absent): a plain data asset.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
	}
}
