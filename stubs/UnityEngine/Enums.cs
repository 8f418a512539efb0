// Stand-in for Unity's enums KeyCode, TextAnchor and TextureFormat (engine absent): the values the game names.
namespace UnityEngine
{
	public enum KeyCode
	{
		RightArrow = 275,
		LeftArrow = 276,
	}

	public enum TextAnchor
	{
		UpperLeft, UpperCenter, UpperRight,
		MiddleLeft, MiddleCenter, MiddleRight,
		LowerLeft, LowerCenter, LowerRight,
	}

	public enum TextureFormat
	{
		RGB24 = 3,
		ARGB32 = 5,
	}
}
