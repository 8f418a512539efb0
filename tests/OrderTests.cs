using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Daily orders, event orders and effects, event dungeons with their growth and stage rewards.</summary>
public class OrderTests
{
	/// <summary>Taps resting balls one after another, as a player aims at them, until done or n taps.</summary>
	static void TapBalls(GameFixture game, int n, Func<bool> done = null)
	{
		for (int i = 0; i < n && (done == null || !done()); i++)
		{
			var pos = GameObject.FindGameObjectsWithTag("ball_normal").First(o => o.activeInHierarchy && o.transform.position.y < 0f).transform.position;
			game.Tap(pos.x, pos.y);
			game.Run(0.3f);
		}
	}

	/// <summary>The texts of the named lines under a path as the screen prints them, in order.</summary>
	static string[] Lines(GameFixture game, string path, string name)
	{
		return game.Screen(path).Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith(name + " ")).ToArray();
	}

	static string Text(GameFixture game, string path) { return game.Object(path).GetComponent<Text>().text; }
	static int Money(GameMoney.TYPE type) { return int.Parse(GameMoney.Get(type).ToString()); }

	/// <summary>Leaves the stage and comes back, as the next launch does.</summary>
	static void Relaunch(GameFixture game)
	{
		game.Send("SceneManager", "ExecSecneChange", "STAGE");
		game.Run(2f);
		game.CloseStartDialogs();
	}

	const string DailyRows = "DailyOrderManager/menuPanelObj/contentNodeObj";

	/// <summary>Saves the active daily batch (after edit) as issued a day ago, as a player's save from yesterday; returns it.</summary>
	static UserDailyOrderDataList SaveBatchIssuedYesterday(Action<UserDailyOrderDataList> edit)
	{
		var yesterday = DateTime.Now.AddDays(-1);
		var active = SaveWrapper.GetClass<UserDailyOrderDataList>("DAILY_ORDER_SAVE_DATA_SAVE_KEY0");
		foreach (var order in active.list) order.start_date = yesterday.ToBinary().ToString();
		edit(active);
		SaveWrapper.SetClass("DAILY_ORDER_SAVE_DATA_SAVE_KEY0", active);
		SaveWrapper.SetDate("LAST_ORDER_ADD_DATE_SAVE_KEY", yesterday);
		return active;
	}

	[Fact]
	public void TheRanksDailyOrdersProgressWithPlay_AClearedOneIsClaimedOnce()
	{
		using (var game = new GameFixture())
		{
			game.StartStage().CloseStartDialogs();
			Assert.NotNull(game.Object("DailyOrderManager/buttonMarkImageObj"));	// a new, unseen batch
			game.Send("StageButtonListener", "OnButtonClick", "DAILY_ORDER");
			game.Run(0.5f);
			// rank 1: the rank 0 and 1 orders, not those of ranks 2 and 3
			Assert.Equal(new[] { "titleText \"[初級]敵を10体倒す\"", "titleText \"[初級]玉を30個タップする\"", "titleText \"[初級]スキルを1回使う\"",
				"titleText \"[初級]サーヴァントを3回レベルアップする\"" }, Lines(game, DailyRows, "titleText"));
			Assert.All(Lines(game, DailyRows, "timerText"), t => Assert.StartsWith("timerText \"残り", t));
			game.Send("DailyOrderManager", "HideMenuPanel");
			Assert.Null(game.Object("DailyOrderManager/buttonMarkImageObj"));

			TapBalls(game, 60, () => game.Object("DailyOrderManager/buttonMarkImageObj") != null);	// until one is cleared
			game.Run(3f);	// the boss's entrance
			game.Send("StageButtonListener", "OnButtonClick", "DAILY_ORDER");
			game.Run(0.5f);
			Assert.Equal("[初級]玉を30個タップする", Text(game, DailyRows + "/scrollItemContainerPrefab(Clone)/titleText"));	// cleared first
			Assert.Matches("countText \"[1-9]/10\"", Lines(game, DailyRows, "countText")[1]);	// the enemies defeated meanwhile
			Assert.Equal(0, Money(GameMoney.TYPE.GOD_JUICE));
			Assert.Equal("clicked " + DailyRows + "/scrollItemContainerPrefab(Clone)/rewardGetButtonObj",
				game.Click(DailyRows + "/scrollItemContainerPrefab(Clone)/rewardGetButtonObj"));
			game.Run(0.5f);
			Assert.Equal(5, Money(GameMoney.TYPE.GOD_JUICE));
			Assert.NotNull(game.Object("RewardMenuDialog(Clone)"));
			Assert.Equal(3, Lines(game, DailyRows, "titleText").Length);	// claimed: off the list
			Assert.DoesNotContain("titleText \"[初級]玉を30個タップする\"", Lines(game, DailyRows, "titleText"));
			Assert.Null(game.Object("DailyOrderManager/buttonMarkImageObj"));
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void DailyOrdersIssuedOnAnEarlierDayExpire_AndTodaysBatchStartsAfresh()
	{
		using (var game = new GameFixture())
		{
			game.StartStage().CloseStartDialogs();
			game.Send("StageButtonListener", "OnButtonClick", "DAILY_ORDER");
			game.Send("DailyOrderManager", "HideMenuPanel");
			TapBalls(game, 3);
			// the save of a player whose batch was issued a day ago, with some progress
			var active = SaveBatchIssuedYesterday(batch => { });
			Assert.True(active.list.Single(o => o.order_id == 2).count > 0);
			var ids = active.list.Select(o => o.id).ToArray();

			Relaunch(game);
			game.Send("StageButtonListener", "OnButtonClick", "DAILY_ORDER");
			game.Run(0.5f);
			Assert.Equal(4, Lines(game, DailyRows, "titleText").Length);
			Assert.Equal("countText \"0/30\"", Lines(game, DailyRows, "countText")[1]);
			Assert.All(Lines(game, DailyRows, "timerText"), t => Assert.StartsWith("timerText \"残り", t));
			var expired = SaveWrapper.GetClass<UserDailyOrderDataList>("DAILY_ORDER_SAVE_DATA_SAVE_KEY1").list;
			Assert.Equal(ids, expired.Select(o => o.id));
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void DailyOrdersOfAnEarlierDayExpireAtTheFirstCount_BeforeTheMenuIsOpened()
	{
		using (var game = new GameFixture())
		{
			game.StartStage().CloseStartDialogs();
			game.Send("StageButtonListener", "OnButtonClick", "DAILY_ORDER");
			game.Send("DailyOrderManager", "HideMenuPanel");
			// the save of a player whose batch was issued a day ago, one ball short of the 30
			SaveBatchIssuedYesterday(batch => batch.list.Single(o => o.order_id == 2).count = 29);

			Relaunch(game);
			TapBalls(game, 1);	// the new session's first count, the menu not yet opened
			game.Send("StageButtonListener", "OnButtonClick", "DAILY_ORDER");
			game.Run(0.5f);
			Assert.Equal(4, Lines(game, DailyRows, "titleText").Length);	// today's batch only, nothing cleared
			Assert.Equal("countText \"1/30\"", Lines(game, DailyRows, "countText")[1]);
			Assert.Empty(EngineHost.Errors);
		}
	}

	const string DungeonEntry = "DungeonManager/dungeonListMenuPanel/contentNodeObj/DungeonMenuContainer(Clone)";
	const string EventCard = "EventManager/menuPanel/contentNodeObj/eventMenuContainerPrefab(Clone)";

	[Fact]
	public void TheRunningEventAddsItsEffectAndOrders_AClearedOrderIsClaimed()
	{
		using (var game = new GameFixture())
		{
			game.StartStage().CloseStartDialogs();
			Assert.Equal(50, StatusManager.Instance.GetStatus().allEnemyCoinDropAddPer);	// the event's coin bonus
			game.Send("GlobalMenuManager", "OnButtonClick", "EVENT");
			game.Run(0.5f);
			Assert.Equal("収穫祭", Text(game, EventCard + "/titleText"));
			Assert.Equal(6, Lines(game, EventCard, "countText").Length);
			Assert.Equal("countText \"0/20\"", Lines(game, EventCard, "countText")[0]);
			game.Send("GlobalMenuManager", "OnCloseButtonClick");

			// a player with 19 of the 20 enemies defeated
			var saved = SaveWrapper.GetClass<UserEventOrderDataList>("EVENT_ORDER_SAVE_DATA_SAVE_KEY");
			saved.list.Single(o => o.order_id == 1).count = 19;
			SaveWrapper.SetClass("EVENT_ORDER_SAVE_DATA_SAVE_KEY", saved);
			Relaunch(game);
			Assert.Null(game.Object("EventManager/buttonMarkImageObj"));
			TapBalls(game, 10, () => GlobalSaveDataManager.Instance.GetCurrentStage() > 0);
			Assert.NotNull(game.Object("EventManager/buttonMarkImageObj"));

			game.Send("GlobalMenuManager", "OnButtonClick", "EVENT");
			game.Run(0.5f);
			var order = EventCard + "/orderContainerNode/orderContainerPrefab(Clone)";
			Assert.Equal("20/20", Text(game, order + "/countText"));
			int crystals = Money(GameMoney.TYPE.IAP_ITEM);
			Assert.Equal("clicked " + order + "/rewardGetButtonObj", game.Click(order + "/rewardGetButtonObj"));
			game.Run(0.5f);
			Assert.Equal(crystals + 10, Money(GameMoney.TYPE.IAP_ITEM));
			Assert.NotNull(game.Object("RewardMenuDialog(Clone)"));
			Assert.Null(game.Object(order + "/rewardGetButtonObj"));	// claimed once
			Assert.NotNull(game.Object(order + "/cleardImageObj"));
			Assert.Null(game.Object("EventManager/buttonMarkImageObj"));
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void AnAlwaysOnEventAndOneAcrossNewYear_RunAndTheirNotificationsAreScheduled()
	{
		using (var game = new GameFixture())
		{
			game.StartStage().CloseStartDialogs();
			var scheduled = SA_Singleton<AndroidNotificationManager>.instance.scheduled;
			var festival = EventMasterManager.Instance.Get(101);
			festival.date_to = "";	// always on: no end to notify
			game.Pause(true);
			Assert.Contains(scheduled, n => n.sec == 32 * 86400);	// the last return reminder
			Assert.DoesNotContain(scheduled, n => n.body == "収穫祭はまもなく終了します。");
			game.Pause(false);

			// a window across New Year (its end before its start in the year): from yesterday to the day before
			festival.date_from = GameFixture.MonthDay(-1);
			festival.date_to = GameFixture.MonthDay(-2);
			Relaunch(game);
			game.Send("GlobalMenuManager", "OnButtonClick", "EVENT");
			game.Run(0.5f);
			Assert.Equal("収穫祭", Text(game, EventCard + "/titleText"));
			game.Send("GlobalMenuManager", "OnCloseButtonClick");
			game.Pause(true);
			Assert.Contains(scheduled, n => n.body == "収穫祭はまもなく終了します。" && n.sec > 300 * 86400);
			game.Pause(false);
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void EnterAnEventDungeon_ReachAStageReward_LevelAnEffect_ExitToTheDefault()
	{
		using (var game = new GameFixture())
		{
			game.StartStage().CloseStartDialogs();
			game.Send("GlobalMenuManager", "OnButtonClick", "EVENT");	// the EVENT panel shows the dungeon list
			Assert.Equal("試練のダンジョン", Text(game, DungeonEntry + "/titleText"));
			Assert.Equal("ステージ1で入場可能", Text(game, DungeonEntry + "/enterButtonText"));	// a new player: not yet
			Assert.Equal("button " + DungeonEntry + "/enterButton is not interactable", game.Click(DungeonEntry + "/enterButton"));
			game.Send("GlobalMenuManager", "OnCloseButtonClick");

			TapBalls(game, 10, () => GlobalSaveDataManager.Instance.GetCurrentStage() > 0);
			int coins = Money(GameMoney.TYPE.MONEY);
			game.Send("GlobalMenuManager", "OnButtonClick", "EVENT");
			game.Run(0.2f);
			Assert.Equal("入場", Text(game, DungeonEntry + "/enterButtonText"));
			game.Click(DungeonEntry + "/enterButton");
			game.Run(3f);
			game.CloseStartDialogs();
			Assert.Equal("1体目の亡霊", Text(game, "StageManager/enemyTitleText"));	// its own stage and coins
			Assert.Equal("試練のダンジョン", Text(game, "DungeonManager/eventDungeonInfoBoxObj/eventDungeonNameText"));
			Assert.Equal(0, Money(GameMoney.TYPE.MONEY));

			TapBalls(game, 40, () => GlobalSaveDataManager.Instance.GetCurrentStage() >= 3);
			game.Run(1f);
			Assert.Equal("3体目の亡霊討伐報酬", Text(game, "MenuDialog(Clone)/titleText"));
			Assert.Equal(10, Money(GameMoney.TYPE.DUNGEON_PT));
			game.Click("MenuDialog(Clone)/buttonParentObj/1");
			game.Run(1f);

			const string grow = "DungeonManager/dungeonDetailMenuPanel/growStatusContentsNode/DungeonGrowStatusContainer(Clone)";
			game.Send("GlobalMenuManager", "OnButtonClick", "EVENT");	// in an event dungeon: its detail
			Assert.Equal("ボス戦の時間+20%", Text(game, "DungeonManager/dungeonDetailMenuPanel/spEffectText"));
			Assert.Equal(new[] { "Lv1", "10" }, new[] { Text(game, grow + "/lvText"), Text(game, grow + "/priceText") });
			Assert.NotNull(game.Object("DungeonManager/dungeonDetailMenuPanel/rewardContentsNode/rewardContainerPrefab(Clone)/doneImageObj"));
			game.Click(grow + "/purchaseButton");
			Assert.Equal(new[] { "Lv2", "15" }, new[] { Text(game, grow + "/lvText"), Text(game, grow + "/priceText") });
			Assert.Equal(0, Money(GameMoney.TYPE.DUNGEON_PT));
			Assert.Equal("button " + grow + "/purchaseButton is not interactable", game.Click(grow + "/purchaseButton"));
			game.Send("GlobalMenuManager", "OnCloseButtonClick");

			game.Click("DungeonManager/dungeonExitButton");
			Assert.Equal("ダンジョンから出ますか？", Text(game, "MenuDialog(Clone)/bodyText"));
			game.Click("MenuDialog(Clone)/buttonParentObj/2");
			game.Run(3f);
			Assert.Equal("2体目の魔物", Text(game, "StageManager/enemyTitleText"));	// back where the default dungeon was left
			Assert.Equal(coins, Money(GameMoney.TYPE.MONEY));
			Assert.NotNull(game.Object("DungeonManager/defaultDungeonInfoBoxObj"));
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void ADungeonWithNoEndDateAndNoStageRequirement_IsListedAndEnteredByANewPlayer()
	{
		using (var game = new GameFixture())
		{
			game.StartStage().CloseStartDialogs();
			var dungeon = DungeonMasterManager.Instance.Get(2);
			dungeon.date_to = "";	// no end date, which the list lets through
			dungeon.defualt_stage_progress_condition = 0;	// no stage required
			game.Send("GlobalMenuManager", "OnButtonClick", "EVENT");
			game.Run(0.2f);
			Assert.Equal("", Text(game, DungeonEntry + "/remainTimeText"));
			Assert.Equal("入場", Text(game, DungeonEntry + "/enterButtonText"));
			game.Click(DungeonEntry + "/enterButton");
			game.Run(3f);
			Assert.Equal(2, GlobalSaveDataManager.Instance.GetCurrentDungeonId());
			Assert.Empty(EngineHost.Errors);
		}
	}
}
