// Stand-in for Unity's UnityEngine.Time (engine absent): simulated frames of EngineHost.FrameSeconds.
namespace UnityEngine
{
	public sealed class Time
	{
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeSinceLevelLoad { get { return time - Engine.levelTime; } }

		internal static void Advance()
		{
			frameCount++;
			// Fixed step each frame, unlike Unity's measured frame time.
			deltaTime = EngineHost.FrameSeconds;
			time += deltaTime;
		}
		internal static void Reset()
		{
			deltaTime = time = 0f;
			frameCount = 0;
		}
	}
}
