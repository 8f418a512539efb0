using UnityEngine;

/// <summary>
/// Animation の拡張
/// </summary>
public static class AnimationExtensions
{
	/// <summary>
	/// 再生が終わったか
	/// </summary>
	public static bool IsAnimationEnd(this Animation animation)
	{
		return !animation.isPlaying;
	}
}
