// Not part of Unity: the switchboard of this engine stand-in (engine absent) through which the start program
// and the tests run frames, pass input, raise pause/resume and read what the plain stand-ins recorded.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static float FrameSeconds = 1f / 30f;
		public static Dictionary<string, string[]> Scenes = new Dictionary<string, string[]>();
		public static string PersistentDataPath = Environment.GetEnvironmentVariable("GAME_DATA_DIR")
			?? Path.Combine(AppContext.BaseDirectory, "persistent");
		public static List<string> Records = new List<string>();
		// Exceptions thrown by messages and coroutines (Unity logs them and goes on).
		public static List<string> Errors = new List<string>();

		public static void Record(string what) { Records.Add(what); }

		public static void Reset()
		{
			Engine.Reset();
			Records.Clear();
			Errors.Clear();
		}
		public static void Boot(string scene) { Reset(); Application.LoadLevel(scene); }
		public static void Step() { Engine.Step(); }
		public static void Run(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / FrameSeconds));
			for (int i = 0; i < frames; i++) Step();
		}
		public static void Pause(bool paused) { Engine.Pause(paused); }
		public static void Quit() { Engine.Quit(); }

		// A press at world point (x, y) on one frame and the release on the next (none while paused: the app is away).
		public static void Tap(float x, float y)
		{
			if (Engine.paused) return;
			var cam = Camera.main;
			var p = new Vector3(x, y, 0f);
			Input.Press(cam != null ? cam.WorldToScreenPoint(p) : p);
			Step();
			Input.Release();
			Step();
		}

		public static IEnumerable<GameObject> SceneRoots() { return Engine.Roots(); }
	}
}
