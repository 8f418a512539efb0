using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Boot, push registration, the in-stage version check, save and master data.
/// </summary>
public class BootTests
{
	/// <summary>
	/// The tables copied into the build output; Server copies them, and the first-boot test
	/// compares the downloaded file names against them.
	/// </summary>
	static readonly string Shipped = Path.Combine(AppContext.BaseDirectory, "MasterData");

	/// <summary>A version/asset server of our own: a folder with the shipped tables and a version file; Define's
	/// server URL points at it until disposed.</summary>
	sealed class Server : IDisposable
	{
		/// <summary>
		/// A fresh GUID per server keeps the folders of successive tests apart; Dispose deletes the
		/// folder recursively.
		/// </summary>
		public readonly string Dir = Path.Combine(Path.GetTempPath(), "game-server-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Field initializers run before the constructor body, so this captures the URL before the
		/// constructor overwrites it, and Dispose can restore it.
		/// </summary>
		readonly string shippedUrl = Define.SERVER_URL;

		public Server(string appVersion, int assetVersion)
		{
			Directory.CreateDirectory(Dir);
			// Only *.csv files are copied; SetVersion then writes the version file beside them.
			foreach (var f in Directory.GetFiles(Shipped, "*.csv")) File.Copy(f, Path.Combine(Dir, Path.GetFileName(f)));
			SetVersion(appVersion, assetVersion);
			Define.SERVER_URL = "file://" + Dir + "/";
		}

		public void SetVersion(string appVersion, int assetVersion)
		{
			// Writes, for example, {"app_version":"1.1.0","asset_version":2}. appVersion is
			// inserted as it is, so it must not contain quotes.
			File.WriteAllText(Path.Combine(Dir, "version.json"), "{\"app_version\":\"" + appVersion + "\",\"asset_version\":" + assetVersion + "}");
		}

		public void Dispose()
		{
			// The URL is restored before the folder is deleted, so later tests use the shipped
			// server again.
			Define.SERVER_URL = shippedUrl;
			Directory.Delete(Dir, true);
		}
	}

	/// <summary>Runs frames for the given seconds and answers the scenes passed through, in order.</summary>
	static List<string> Scenes(float seconds)
	{
		// Starts with the current scene, so a run with no change still returns one entry.
		var seen = new List<string> { Application.loadedLevelName };
		// Runs seconds * 30 steps; for example, 3f gives 90 Step calls. A scene is recorded only
		// if it is current right after some step.
		for (int i = 0; i < seconds * 30; i++)
		{
			EngineHost.Step();
			// Only the last entry is compared, so a scene that is returned to later appears again,
			// as in title, stage, title.
			if (seen.Last() != Application.loadedLevelName) seen.Add(Application.loadedLevelName);
		}
		return seen;
	}

	static List<string> BootScenes(float seconds)
	{
		EngineHost.Boot("start_scene");
		return Scenes(seconds);
	}

	static string LocalTable(GameFixture game, string name) { return Path.Combine(game.DataDir, "MasterData", name + ".csv"); }

	/// <summary>The open dialogs.</summary>
	static List<MenuDialog> Dialogs()
	{
		// Takes the first MenuDialog on each scene root and keeps only those active in the
		// hierarchy; a dialog on a child object of a root is not seen.
		return EngineHost.SceneRoots().Select(r => r.GetComponents<MenuDialog>().FirstOrDefault()).Where(d => d != null && d.gameObject.activeInHierarchy).ToList();
	}

	static MenuDialog VersionUpDialog()
	{
		// Recognised by body text equal to the UI_DIALOG_VERSION_UP string, so this gives null
		// when no such dialog is open.
		return Dialogs().FirstOrDefault(d => d.bodyText.text == StringMasterManager.Instance.Get("UI_DIALOG_VERSION_UP"));
	}

	/// <summary>The player presses the dialog's first button.</summary>
	static void Press(MenuDialog dialog)
	{
		// Invoking onClick runs the listeners without looking at interactable; the following Step
		// lets their effects take hold.
		dialog.buttonParentObj.transform.GetChild(0).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		EngineHost.Step();
	}

	static bool StageTapsEnabled()
	{
		return StageStateManager.Instance.IsEnable(StageStateManager.TYPE.STAGE_OBJ_TAP) && StageStateManager.Instance.IsEnable(StageStateManager.TYPE.STAGE_UI_TAP);
	}

	/// <summary>The enemy's name, HP text and HP bar as the screen shows them.</summary>
	static string[] EnemyView(string screen)
	{
		// Picks the three enemy lines by prefix; the space in "hpBar " keeps out other lines that
		// merely begin with hpBar.
		return screen.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("enemyTitleText") || l.StartsWith("currentHpText") || l.StartsWith("hpBar ")).ToArray();
	}

	[Fact]
	public void FirstBootDownloadsTablesThenPushSceneThenTitle_SecondBootGoesStraightToTitle()
	{
		using (var game = new GameFixture())
		{
			Assert.Equal(new[] { "start_scene", "push_scene", "title" }, BootScenes(3f));
			var shipped = Directory.GetFiles(Shipped, "*.csv").Select(Path.GetFileName).OrderBy(n => n);
			// The file names on disk must equal the shipped list exactly, not merely include it.
			Assert.Equal(shipped, Directory.GetFiles(Path.Combine(game.DataDir, "MasterData")).Select(Path.GetFileName).OrderBy(n => n));
			var written = File.GetLastWriteTimeUtc(LocalTable(game, "StringMasterTable"));

			Assert.Equal(new[] { "start_scene", "title" }, BootScenes(3f));
			// An unchanged write time shows that the second boot did not download the table again.
			Assert.Equal(written, File.GetLastWriteTimeUtc(LocalTable(game, "StringMasterTable")));
		}
	}

	[Fact]
	public void PushRegistrationSavesItsFlag_NextBootSkipsPushScene()
	{
		using (var game = new GameFixture())
		{
			EngineHost.Boot("push_scene");
			Assert.Equal(new[] { "push_scene", "title" }, Scenes(1f));
			Assert.True(PushRegistManager.GetPushRegistState());

			Assert.DoesNotContain("push_scene", BootScenes(3f));
		}
	}

	[Fact]
	public void RaisedRequiredVersionStopsTheStage_ResumeChecksAgain()
	{
		using (var game = new GameFixture())
		using (var server = new Server("1.0.0", 1))
		{
			// Boots under 1.0.0 first, so the raised version is only met by the check made on
			// entering the stage.
			game.Boot("start_scene", 3f);
			server.SetVersion("1.1.0", 1);
			game.Send("SceneManager", "ExecSecneChange", "STAGE");
			game.Run(2f);
			Assert.Equal("stage", game.Scene);
			Assert.NotNull(VersionUpDialog());
			// Pressing every open dialog also clears the start dialogs; stage taps must still be
			// off afterwards.
			foreach (var dialog in Dialogs()) Press(dialog);
			game.Send("NewsManager", "HideMenuPanel");
			Assert.Contains("OpenURL market://details?id=" + Application.bundleIdentifier, EngineHost.Records);
			Assert.False(StageTapsEnabled());

			// A pause and resume pair triggers another version check, and 0.5 s of frames lets its
			// answer arrive.
			game.Pause(true);
			game.Pause(false);
			game.Run(0.5f);
			Assert.NotNull(VersionUpDialog());
			Press(VersionUpDialog());
			Assert.False(StageTapsEnabled());

			// Once the required version is lowered, the next resume removes the dialog and turns
			// taps back on.
			server.SetVersion("1.0.0", 1);
			game.Pause(true);
			game.Pause(false);
			game.Run(0.5f);
			Assert.Null(VersionUpDialog());
			Assert.True(StageTapsEnabled());
		}
	}

	[Fact]
	public void EveryMasterTableLoads_AndStageProgressIsReadBackAfterARestart()
	{
		using (var game = new GameFixture())
		{
			game.StartStage().CloseStartDialogs();
			// tap balls until the enemy of a later stage has been hit
			foreach (var ball in GameObject.FindGameObjectsWithTag("ball_normal").Take(12))
			{
				// Stops once a later stage is reached and its enemy has been hit, meaning the HP
				// bar no longer shows slider=1; at most 12 balls are tapped.
				if (GlobalSaveDataManager.Instance.GetCurrentStage() > 0 && !game.Screen("StageManager/hpBox").Contains("hpBar slider=1")) break;
				game.Tap(ball.transform.position.x, ball.transform.position.y);
				game.Run(1f);
			}
			var before = EnemyView(game.Screen("StageManager"));
			Assert.Equal(3, before.Length);
			Assert.DoesNotContain("hpBar slider=1", before);
			// Clears the in-process world, so only the save folder carries progress into the
			// separate host process.
			EngineHost.Reset();

			// a new process on the same save folder: the program's own start
			var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
				{ RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
			// Points the child process at the same data folder, so it reads the saved stage.
			start.Environment["GAME_DATA_DIR"] = game.DataDir;
			using (var host = Process.Start(start))
			{
				host.StandardInput.Write("wait 3\nsend SceneManager ExecSecneChange TITLE\nwait 2\nscreen StageManager\nquit\n");
				// Closing standard input ends the command list, so the host reaches quit and
				// ReadToEnd returns.
				host.StandardInput.Close();
				var screen = host.StandardOutput.ReadToEnd();
				host.WaitForExit();
				// The three enemy lines must match the ones seen before the restart.
				Assert.Equal(before, EnemyView(screen));
			}
		}
	}

	[Fact]
	public void RequiredAppVersionAboveInstalled_StopsAtTheUpdateDialog_UntilAResumeFindsItLowered()
	{
		using (var game = new GameFixture())
		using (var server = new Server("1.0.10", 1))
		{
			// With 1.0.10 required, boot stays in start_scene for the whole 3 s.
			Assert.Equal(new[] { "start_scene" }, BootScenes(3f));
			Press(VersionUpDialog());
			Assert.Contains("OpenURL market://details?id=" + Application.bundleIdentifier, EngineHost.Records);

			server.SetVersion("1.0.0", 1);
			game.Pause(true);
			game.Pause(false);
			Assert.Equal("title", Scenes(3f).Last());
		}
	}

	[Fact]
	public void AnOlderSavedAssetVersionDownloadsTheTablesAgain()
	{
		using (var game = new GameFixture())
		using (var server = new Server("1.0.0", 1))
		{
			game.Boot("start_scene", 3f);
			// Asset version 2 is above the saved 1, and the OK label is changed; reading OK!
			// afterwards proves the table was fetched again.
			server.SetVersion("1.0.0", 2);
			File.WriteAllText(Path.Combine(server.Dir, "StringMasterTable.csv"), File.ReadAllText(Path.Combine(Shipped, "StringMasterTable.csv")).Replace("UI_BUTTON_OK,OK,", "UI_BUTTON_OK,OK!,"));

			game.Boot("start_scene", 3f);
			Assert.Equal("title", game.Scene);
			Assert.Equal("OK!", StringMasterManager.Instance.Get("UI_BUTTON_OK"));
		}
	}

	[Fact]
	public void ATableTheServerLacksIsReadFromTheShippedCopy_AndFetchedOnTheNextBoot()
	{
		using (var game = new GameFixture())
		using (var server = new Server("1.0.0", 1))
		{
			var missing = Path.Combine(server.Dir, "StringMasterTable.csv");
			// Hides the table from the server; boot must still reach title using the shipped copy
			// and write no local copy.
			File.Move(missing, missing + ".away");
			game.Boot("start_scene", 3f);
			Assert.Equal("title", game.Scene);
			Assert.False(File.Exists(LocalTable(game, "StringMasterTable")));
			Assert.Equal("OK", StringMasterManager.Instance.Get("UI_BUTTON_OK"));

			// Putting the file back lets the next boot download it into the data folder.
			File.Move(missing + ".away", missing);
			game.Boot("start_scene", 3f);
			Assert.True(File.Exists(LocalTable(game, "StringMasterTable")));
		}
	}
}
