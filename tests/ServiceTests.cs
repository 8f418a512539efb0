/*
 * Drives a GameFixture through the stage scene and checks sharing, ad boxes, banner and
 * interstitial ads, config toggles, the play data panel and local notifications. Outcomes are read
 * from the text log in EngineHost.Records and from UI text on spawned objects. Most tests note the
 * log length before an action and use RecordsFrom so they only see what that action logged.
 * Absence in the background is faked by AwayFor, which moves StageManager's private pause time
 * back through reflection. Every test ends by requiring EngineHost.Errors to be empty.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Sharing, ads, config, play data, local notifications.</summary>
public class ServiceTests
{
	/// <summary>The CONFIG button of the HUD, then the config row of this type pressed.</summary>
	static void ClickConfig(GameFixture game, string type)
	{
		// The menu is opened only when its panel is not found, so several calls in one test reuse
		// the already open menu.
		if (game.Object("ConfigMenuManager/menuPanel") == null) game.Send("StageButtonListener", "OnButtonClick", "CONFIG");
		// If no row has this type, ConfigRow returns null and this line throws
		// NullReferenceException.
		ConfigRow(game, type).mainButton.onClick.Invoke();
		game.Run(0.5f);
	}

	/// <summary>The config row of this type (rows share one name, so they are told apart by their master).</summary>
	static ConfigButton ConfigRow(GameFixture game, string type)
	{
		// The main rows are searched before the sub rows, and the first row whose master type
		// matches is returned.
		foreach (var node in new[] { "main", "sub" })
			foreach (Transform row in game.Object("ConfigMenuManager/menuPanel/" + node).transform)
				if (row.GetComponent<ConfigButton>().master.type == type) return row.GetComponent<ConfigButton>();
		return null;
	}

	/// <summary>
	/// Counts coin objects of the three sizes, not their value: ten small coins give 10, as do ten
	/// large ones.
	/// </summary>
	static int CoinsOnField()
	{
		return new[] { "coin_s", "coin_m", "coin_l" }.Sum(tag => GameObject.FindGameObjectsWithTag(tag).Length);
	}

	/// <summary>
	/// If start is past the end of the log, Skip yields an empty array.
	/// </summary>
	static string[] RecordsFrom(int start) { return EngineHost.Records.Skip(start).ToArray(); }

	[Fact]
	public void PlayDataShareTakesAScreenshotAndPostsIt()
	{
		using (var game = new GameFixture())
		{
			game.StartStage().CloseStartDialogs();
			ClickConfig(game, "STATUS");
			// The log length from before the share, so the screenshot and post checks ignore
			// earlier records.
			int start = EngineHost.Records.Count;
			game.Send("PlayDataManager", "OnShareButtonClick", "share");
			game.Run(1f);

			var records = RecordsFrom(start);
			Assert.Contains("screenshot screenShotNormal.png", records);
			// The image path is built from the fixture's data directory, so the expected text
			// changes from run to run.
			Assert.Contains("share プレイデータ\nダウンロード: https://share.example/app\n#tapgame image " + game.DataDir + "/screenShotNormal.png", records);
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void ShareBoxPostsThenPopsItsCoins()
	{
		using (var game = new GameFixture())
		{
			game.StartStage().CloseStartDialogs();
			game.Send("PopManager", "ForcePopShareBox");	// as the debug screen does (a new record pops it on the next stage)
			game.Run(3f);
			var box = game.Find<AdBoxObj>().transform.position;
			game.Tap(box.x, box.y);
			game.Run(0.5f);
			Assert.Equal("シェアすると10がもらえます。", game.Object("ShareMenuDialog(Clone)/bodyText").GetComponent<UnityEngine.UI.Text>().text);
			int start = EngineHost.Records.Count;
			game.Send("ShareMenuDialog(Clone)", "OnButtonClick", "twitter");
			game.Run(3f);

			Assert.Contains(RecordsFrom(start), r => r.StartsWith("tweet 1体目の魔物に挑戦中！\nダウンロード: https://share.example/app\n#tapgame image "));
			Assert.Null(game.Object("ShareMenuDialog(Clone)"));
			// Ten coin objects on the field, counted across all three coin sizes.
			Assert.Equal(10, CoinsOnField());	// SHARE_BOX_REWARD_COIN
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void ShareBoxSkippedWithoutCrystalsLetsTheNextAdBoxPop()
	{
		using (var game = new GameFixture())
		{
			game.StartStage().CloseStartDialogs();
			game.Send("PopManager", "ForcePopShareBox");
			game.Run(3f);
			var box = game.Find<AdBoxObj>().transform.position;
			game.Tap(box.x, box.y);
			game.Run(0.5f);
			// With zero crystals the crystal option cannot be paid, which is the case this test
			// checks.
			GameMoney.Set(0, GameMoney.TYPE.IAP_ITEM);	// a player who has spent the crystals
			game.Send("ShareMenuDialog(Clone)", "OnButtonClick", "crystal");
			// The box must be gone or closed for a later ad box to appear within this time.
			game.Run(121f);	// an interstitial box every 120 s
			Assert.NotNull(game.Find<AdBoxObj>());
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void BannerAtStartAndAnInterstitialOnReturningAfterFiveMinutes()
	{
		using (var game = new GameFixture())
		{
			game.StartStage().CloseStartDialogs();
			Assert.Contains("ad banner load ", EngineHost.Records);
			Assert.Contains(EngineHost.Records, r => r.StartsWith("ad i-mobile show "));

			int shown = 0;
			// Seeding makes the eight 1 in 2 draws below repeat on every run.
			UnityEngine.Random.InitState(7);
			game.Pause(true);
			game.Pause(false);	// back at once: no interstitial
			Assert.DoesNotContain(EngineHost.Records, r => r.StartsWith("ad interstitial show"));
			for (int i = 0; i < 8; i++) {
				int start = EngineHost.Records.Count;
				game.Pause(true);
				// AwayFor acts between the two pauses, so the resume sees a pause time 301 s old.
				AwayFor(game, 301);
				game.Pause(false);	// back after 5 minutes: an interstitial with a 1 in 2 chance
				game.Run(0.5f);
				shown += RecordsFrom(start).Count(r => r == "ad interstitial show ");
			}
			// Between 1 and 7 of the 8 returns: the ad must be shown at least once and skipped at
			// least once.
			Assert.InRange(shown, 1, 7);
			// No Run between these pauses, so each resume happens while the previous ad may still
			// be showing.
			for (int i = 0; i < 8; i++) {	// away again while the shown ad is still up (no frame between)
				game.Pause(true);
				AwayFor(game, 301);
				game.Pause(false);
			}
			Assert.DoesNotContain(EngineHost.Records, r => r.EndsWith("(not loaded)"));	// an ad not yet loaded is not shown
			Assert.Empty(EngineHost.Errors);
		}
	}

	/// <summary>The app stays in the background this long (the pause time the stage saved, moved back).</summary>
	static void AwayFor(GameFixture game, double sec)
	{
		// Reading a private field by name; if the field is missing, GetField returns null and the
		// lines below throw.
		var field = typeof(StageManager).GetField("suspendDateTime", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		var stage = game.Find<StageManager>();
		// The saved time is moved back by sec: with 301, the pause looks 5 minutes and 1 second
		// old.
		field.SetValue(stage, ((DateTime)field.GetValue(stage)).AddSeconds(-sec));
	}

	[Fact]
	public void ConfigTogglesPersistAndReachSoundNotificationAndBattery()
	{
		using (var game = new GameFixture())
		{
			game.StartStage().CloseStartDialogs();
			ClickConfig(game, "BGM");
			ClickConfig(game, "SE");
			ClickConfig(game, "LOW_BATTERY");
			Assert.Equal("省電力モードにしました。", game.Object("MenuDialog(Clone)/bodyText").GetComponent<UnityEngine.UI.Text>().text);
			Assert.Equal("BGM <color=#999>OFF</color>", ConfigRow(game, "BGM").titleText.text);
			Assert.Equal("省電力 ON", ConfigRow(game, "LOW_BATTERY").titleText.text);

			// Boot plus the TITLE scene change repeats a cold start, so the toggles must come from
			// the save, not from memory.
			game.Boot("start_scene", 3f);	// the next launch reads them back
			game.Send("SceneManager", "ExecSecneChange", "TITLE");
			game.Run(3f);
			Assert.Equal("stage", game.Scene);
			game.CloseStartDialogs();
			// BGM off shows as the first AudioSource's volume being 0.
			Assert.Equal(0f, AudioManager.Instance.GetComponents<AudioSource>()[0].volume);
			// The low battery mode shows as a 30 frame per second limit.
			Assert.Equal(30, Application.targetFrameRate);
			int start = EngineHost.Records.Count;
			TapBalls(game, 3);
			// With SE off, tapping balls must not log any sound.
			Assert.DoesNotContain(RecordsFrom(start), r => r.StartsWith("sound "));
			ClickConfig(game, "SE");
			Assert.Equal("効果音 ON", ConfigRow(game, "SE").titleText.text);
			game.Send("ConfigMenuManager", "HideMenuPanel");
			TapBalls(game, 3);
			// Skip(start) includes both rounds of taps, but only the second, after SE is on again,
			// can log se_tap.
			Assert.Contains(EngineHost.Records.Skip(start), r => r.StartsWith("sound se_tap "));
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void ConfigLinksOpenAndTheUserIdDialogShows()
	{
		using (var game = new GameFixture())
		{
			game.StartStage().CloseStartDialogs();
			foreach (var type in new[] { "REVIEW", "TWITTER", "LINE", "STAMP", "PREVIOUS_GAME", "WIKI", "HELP" }) ClickConfig(game, type);
			// Each of the seven types is expected to open one http URL.
			Assert.Equal(7, EngineHost.Records.Count(r => r.StartsWith("OpenURL http")));
			Assert.Contains("OpenURL https://info.example/url_index?appid=app_help", EngineHost.Records);

			ClickConfig(game, "USER_ID");
			Assert.Equal("ユーザーID: " + GlobalSaveDataManager.Instance.GetUserId(), game.Object("MenuDialog(Clone)/titleText").GetComponent<UnityEngine.UI.Text>().text);
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void PlayDataPanelCountsTapsDefeatsAndPlayTime()
	{
		using (var game = new GameFixture())
		{
			game.StartStage().CloseStartDialogs();
			TapBalls(game, 5);	// the first enemy has 20 HP, a normal ball hits 5
			game.Run(3f);
			// Quitting without Run right after the taps checks that the counts are saved on quit.
			EngineHost.Quit();	// the app quits before the 30 s flush: the counts are saved all the same
			game.StartStage().CloseStartDialogs();
			ClickConfig(game, "STATUS");
			Assert.Equal("5", PlayDataRow(game, "通常玉タップ数"));
			Assert.Equal("1", PlayDataRow(game, "通常の敵撃破数"));
			Assert.Equal("1", PlayDataRow(game, "最高ステージ"));
			Assert.Equal("0", PlayDataRow(game, "プレイ日数"));
			// Only the leading fields of the play time are checked, since the seconds vary from
			// run to run.
			Assert.StartsWith("0:00:00:", PlayDataRow(game, "プレイ時間"));
			Assert.Empty(EngineHost.Errors);
		}
	}

	static string PlayDataRow(GameFixture game, string title)
	{
		foreach (Transform row in game.Object("PlayDataManager/menuPanelObj/contentNodeObj").transform) {
			var item = row.GetComponent<PlayDataMenuItemContainer>();
			// Rows are matched by their shown title; null if no title matches.
			if (item.titleText.text == title) return item.bodyText.text;
		}
		return null;
	}

	/// <summary>Taps this many normal balls resting on the floor, one at a time.</summary>
	static void TapBalls(GameFixture game, int count)
	{
		for (int i = 0; i < count; i++) {
			// Lets the balls come to rest before one is looked up.
			game.Run(1f);
			// First throws InvalidOperationException if no normal ball is left.
			var ball = GameObject.FindGameObjectsWithTag("ball_normal").First().transform.position;
			game.Tap(ball.x, ball.y);
			game.Run(0.2f);
		}
	}

	[Fact]
	public void NotificationsScheduledOnPauseCancelledOnResumeAndMutedByConfig()
	{
		using (var game = new GameFixture())
		{
			game.StartStage().CloseStartDialogs();
			// The list is kept by reference; the later Empty checks rely on it being cleared in
			// place.
			var scheduled = SA_Singleton<AndroidNotificationManager>.instance.scheduled;
			game.Pause(true);
			Assert.Contains(scheduled, n => n.body == "コインがいっぱいになりました。");
			Assert.Contains(scheduled, n => n.sec == 43200 && n.body == "次のストーリーまであと10体です。");
			// 32 × 86400 = 2,764,800 s, 32 days.
			Assert.Contains(scheduled, n => n.sec == 32 * 86400);	// the last return reminder
			game.Pause(false);
			// Resuming cancels every pending notification.
			Assert.Empty(scheduled);

			ClickConfig(game, "NOTIFICATION");
			Assert.Equal("通知 <color=#999>OFF</color>", ConfigRow(game, "NOTIFICATION").titleText.text);
			game.Pause(true);
			// With notifications off, a pause schedules nothing.
			Assert.Empty(scheduled);
			game.Pause(false);
			Assert.Empty(EngineHost.Errors);

			ClickConfig(game, "NOTIFICATION");	// on again
			var table = System.IO.Path.Combine(game.DataDir, "MasterData", "GachaMasterTable.csv");
			// The table file on disk is rewritten before StartStage, so the stage loads the gacha
			// row with no end date.
			System.IO.File.WriteAllText(table, System.IO.File.ReadAllText(table).Replace("1/1,12/31 23:59:59", "1/1,"));	// the gacha has no end date
			game.StartStage().CloseStartDialogs();
			game.Pause(true);
			// Even with no gacha end date, the 32 day reminder is still scheduled.
			Assert.Contains(SA_Singleton<AndroidNotificationManager>.instance.scheduled, n => n.sec == 32 * 86400);
			Assert.Empty(EngineHost.Errors);
		}
	}
}
