using System;
using System.IO;
using UnityEngine;

/// <summary>
/// One test's game: a fresh save folder, the host's scene table, the engine reset; then boot a scene and drive it
/// like a player through the host's own commands.
/// </summary>
public sealed class GameFixture : IDisposable
{
	public readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	public GameFixture()
	{
		Directory.CreateDirectory(DataDir);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
		EngineHost.PersistentDataPath = DataDir;
		Scenes.Register();
		EngineHost.Reset();
		SaveWrapper.DeleteAll();	// a new install: also empties the save caches a previous test filled
		UnityEngine.Purchasing.StoreStandIn.PayNext = false;	// the store answers unpaid unless a test says otherwise
		UnityEngine.Random.InitState(1);	// each test draws the same enemies, drops and gacha results
	}

	/// <summary>Loads the scene and runs frames for the given seconds.</summary>
	public GameFixture Boot(string scene = "start_scene", float seconds = 1f)
	{
		EngineHost.Boot(scene);
		EngineHost.Run(seconds);
		return this;
	}

	/// <summary>From the start as a player: boot, the title's tap-to-start, tap through a due story, on to the stage.</summary>
	public GameFixture StartStage()
	{
		Boot("start_scene", 3f);
		return ToStage();
	}

	/// <summary>From the title of a booted game: the tap-to-start, tap through a due story, on to the stage.</summary>
	public GameFixture ToStage()
	{
		Send("SceneManager", "ExecSecneChange", "TITLE");
		for (int i = 0; i < 30 && Scene != "stage"; i++) { Run(1f); if (Scene == "story") Tap(0f, 0f); }
		Run(2f);
		return this;
	}

	/// <summary>Closes what the stage shows on its start: the welcome dialog, the server's notice and the news pop-up.</summary>
	public GameFixture CloseStartDialogs()
	{
		if (Object("MenuDialog(Clone)/buttonParentObj/1") != null) Click("MenuDialog(Clone)/buttonParentObj/1");
		if (Object("ServerNoticeDialog(Clone)/noButton") != null) Click("ServerNoticeDialog(Clone)/noButton");
		Send("NewsManager", "HideMenuPanel");
		Run(1f);
		return this;
	}

	/// <summary>Today moved by the given days, as the month/day text the master tables' date windows hold.</summary>
	public static string MonthDay(int days) { var d = DateTime.Now.AddDays(days); return d.Month + "/" + d.Day; }

	public void Run(float seconds) { EngineHost.Run(seconds); }
	public void Tap(float x, float y) { EngineHost.Tap(x, y); }
	public void Pause(bool paused) { EngineHost.Pause(paused); }
	public string Send(string obj, string method, string arg = null) { return Commands.Send(obj, method, arg); }
	public string Click(string path) { return Commands.Click(path); }
	public string Screen(string path = null) { return Commands.Screen(path); }

	/// <summary>The first active component of this type, or null.</summary>
	public T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }
	/// <summary>The active object at this path or of this name, or null.</summary>
	public GameObject Object(string path) { return Commands.Find(path); }
	public string Scene { get { return Application.loadedLevelName; } }

	public void Dispose()
	{
		EngineHost.Reset();
		try { Directory.Delete(DataDir, true); } catch (IOException) { }
	}
}
