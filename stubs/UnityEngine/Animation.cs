// Stand-in for Unity's Animator and Animation (engine absent): no clips here, each state or clip lasts
// `length` seconds of scaled time from when it starts.
using System.Collections;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		public float normalizedTime { get; internal set; }
	}

	public class Animator : Behaviour
	{
		public float length = 1f;
		[System.NonSerialized] float start = Time.time;
		public void SetTrigger(string name) { start = Time.time; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { normalizedTime = (Time.time - start) / length };
		}
	}

	// Plays its clip from when it is made (play automatically), or from Play().
	public sealed class Animation : Behaviour, IEnumerable
	{
		public float length = 1f;
		[System.NonSerialized] float start = Time.time;
		public bool isPlaying { get { return enabled && Time.time - start < length; } }
		public bool Play() { start = Time.time; return true; }
		public IEnumerator GetEnumerator() { return new object[0].GetEnumerator(); }
	}
}
