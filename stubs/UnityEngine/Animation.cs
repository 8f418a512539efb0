// Stand-in for Unity's Animator and Animation (engine absent): no clips here, each state or clip lasts
// one second (Length) of simulated time from when it starts.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		public float normalizedTime { get; internal set; }
	}

	public class Animator : Behaviour
	{
		const float Length = 1f;
		[System.NonSerialized] float start = Time.time;
		public void SetTrigger(string name) { start = Time.time; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { normalizedTime = (Time.time - start) / Length };
		}
	}

	// Plays its clip from when it is made (play automatically).
	public sealed class Animation : Behaviour
	{
		const float Length = 1f;
		[System.NonSerialized] float start = Time.time;
		public bool isPlaying { get { return enabled && Time.time - start < Length; } }
	}
}
