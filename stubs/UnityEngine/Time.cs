// Stand-in for Unity's UnityEngine.Time (engine absent): simulated frames of EngineHost.FrameSeconds.
namespace UnityEngine
{
	public sealed class Time
	{
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float timeSinceLevelLoad { get { return time - Engine.levelTime; } }

		internal static void Advance()
		{
			frameCount++;
			unscaledDeltaTime = EngineHost.FrameSeconds;
			deltaTime = unscaledDeltaTime * timeScale;
			time += deltaTime;
			realtimeSinceStartup += unscaledDeltaTime;
		}
		internal static void Reset()
		{
			deltaTime = unscaledDeltaTime = time = realtimeSinceStartup = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}
}
