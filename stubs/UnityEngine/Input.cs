// Stand-in for Unity's UnityEngine.Input and Gyroscope (engine absent): the mouse (touch) set by EngineHost.Tap.
namespace UnityEngine
{
	public sealed class Input
	{
		static bool held, down, up, pressNext, releaseNext;
		static readonly Gyroscope gyroscope = new Gyroscope();

		public static Vector3 mousePosition { get; internal set; }
		public static Gyroscope gyro { get { return gyroscope; } }
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		/// <summary>
		/// No key is ever held in this stub, and only button 0 reports anything, unlike Unity,
		/// which reports all keys and buttons.
		/// </summary>
		public static bool GetKey(KeyCode key) { return false; }

		internal static void Press(Vector3 screen) { mousePosition = screen; pressNext = true; }
		internal static void Release() { releaseNext = true; }
		internal static void BeginFrame()
		{
			down = pressNext && !held;
			up = releaseNext && held;
			if (pressNext) held = true;
			if (releaseNext) held = false;
			pressNext = releaseNext = false;
		}
		internal static void Reset() { held = down = up = pressNext = releaseNext = false; mousePosition = Vector3.zero; }
	}

	public class Gyroscope
	{
		public bool enabled { get; set; }
	}
}
