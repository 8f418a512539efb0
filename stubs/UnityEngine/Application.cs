// Stand-in for Unity's UnityEngine.Application (engine absent): scenes, paths, version, URLs.
using System;
using System.IO;

namespace UnityEngine
{
	public sealed class Application
	{
		public static string version { get { return "1.0.0"; } }
		public static string bundleIdentifier { get { return "com.example.tapgame"; } }
		public static string persistentDataPath { get { Directory.CreateDirectory(EngineHost.PersistentDataPath); return EngineHost.PersistentDataPath; } }
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static int targetFrameRate { get; set; } = -1;
		public static string loadedLevelName { get { return Engine.levelName; } }

		// Takes effect at the end of the current frame, as in Unity 5 (at once outside a frame).
		public static void LoadLevel(string name) { Engine.LoadLevel(name); }
		public static void OpenURL(string url) { EngineHost.Record("OpenURL " + url); }
		// No renderer here: writes an empty picture file where the caller looks for it.
		public static void CaptureScreenshot(string filename)
		{
			var path = Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename);
			File.WriteAllBytes(path, new byte[0]);
			EngineHost.Record("screenshot " + filename);
		}
	}
}
