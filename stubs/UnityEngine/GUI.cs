// Stand-in for Unity's immediate-mode GUI and QualitySettings (engine absent). OnGUI is never called
// here (the debug screens stay off), so nothing is drawn and no button is ever pressed.
namespace UnityEngine
{
	public class GUI
	{
		public static void Box(Rect position, string text) { }
		public static void Label(Rect position, string text) { }
		public static bool Button(Rect position, string text) { return false; }
	}

	public sealed class QualitySettings
	{
		public static int vSyncCount { get; set; }
	}
}
