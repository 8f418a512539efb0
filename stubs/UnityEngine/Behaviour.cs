// Stand-in for Unity's UnityEngine.Behaviour (engine absent): a component that can be enabled or disabled.
using System;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		bool on = true;
		public bool enabled
		{
			get { return on; }
			set
			{
				if (on == value) return;
				on = value;
				if (this is MonoBehaviour mb && gameObject != null) Engine.SetEnabled(mb, value);
			}
		}
	}
}
