using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The stage loop: balls, attacks, kills and stages, rewards, the boss timer, the attack level, unlocks.</summary>
public class StageLoopTests
{
	static GameObject[] Active(string tag) { return GameObject.FindGameObjectsWithTag(tag).Where(o => o.activeInHierarchy).ToArray(); }

	/// <summary>Taps where the first resting object of this tag lies, as a player aims at it.</summary>
	static void TapOn(GameFixture game, string tag)
	{
		var pos = Active(tag).First(o => o.transform.position.y < 0f).transform.position;
		game.Tap(pos.x, pos.y);
	}

	/// <summary>To the stage; the draws seeded so the first enemy is the same each run (stage 1 may also draw a gold one).</summary>
	static void Start(GameFixture game)
	{
		UnityEngine.Random.InitState(1);
		game.StartStage().CloseStartDialogs();
	}

	static string Text(GameFixture game, string path) { return game.Object(path).GetComponent<UnityEngine.UI.Text>().text; }

	[Fact]
	public void FieldTapPopsABall_TimeAwayPopsOnePerTenSeconds_UpToEighty()
	{
		using (var game = new GameFixture())
		{
			Start(game);
			Assert.Equal(60, Active("ball_normal").Length);	// the first start's balls
			game.Tap(0f, 1f);
			game.Run(0.2f);
			Assert.Equal(61, Active("ball_normal").Length);
			Assert.Equal(61, PopManager.Instance.GetAlreadyPopObjCountSum());

			game.Pause(true);	// away for 100 s: the last pop date is 100 s old
			SaveWrapper.SetDate("POP_DATE_SAVE_KEY1", System.DateTime.Now.AddSeconds(-100));
			game.Pause(false);
			game.Run(1f);
			Assert.Equal(71, Active("ball_normal").Length);

			game.Pause(true);	// away for an hour: the field fills up to 80 and no more
			SaveWrapper.SetDate("POP_DATE_SAVE_KEY1", System.DateTime.Now.AddHours(-1));
			game.Pause(false);
			game.Run(1f);
			game.Tap(0f, 1f);
			game.Run(1f);
			Assert.Equal(80, Active("ball_normal").Length);
			Assert.Equal(80, PopManager.Instance.GetAlreadyPopObjCountSum());
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void TappedBallsKillTheEnemy_CoinsDrop_TheNextStageIsSaved()
	{
		using (var game = new GameFixture())
		{
			Start(game);
			Assert.Equal("1体目の魔物", Text(game, "StageManager/enemyTitleText"));
			Assert.Equal("10", Text(game, "StageManager/hpBox/currentHpText"));
			TapOn(game, "ball_normal");
			game.Run(1f);
			Assert.Equal("5", Text(game, "StageManager/hpBox/currentHpText"));
			TapOn(game, "ball_normal");
			game.Run(3f);
			Assert.Equal("2体目の魔物", Text(game, "StageManager/enemyTitleText"));
			Assert.Equal(2, Active("coin_s").Length);
			Assert.Equal(1, GlobalSaveDataManager.Instance.GetCurrentStage());
			TapOn(game, "ball_normal");
			game.Run(1f);
			Assert.Equal("15", Text(game, "StageManager/hpBox/currentHpText"));	// stage 2's gold enemy: 20 HP

			game.StartStage();	// the next launch: the same stage and the hurt enemy
			Assert.Equal("2体目の魔物", Text(game, "StageManager/enemyTitleText"));
			Assert.Equal("15", Text(game, "StageManager/hpBox/currentHpText"));
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void AMetalEnemyTakesOneDamageAHit_AndDropsARelic()
	{
		using (var game = new GameFixture())
		{
			GlobalSaveDataManager.Instance.SetCurrentStage(3);	// stage 4 forces a metal enemy (20 HP)
			Start(game);
			Assert.NotNull(game.Object("enemy_metal_001(Clone)"));
			TapOn(game, "ball_normal");
			game.Run(1f);
			Assert.Equal("19", Text(game, "StageManager/hpBox/currentHpText"));
			for (int i = 0; i < 19; i++) TapOn(game, "ball_normal");
			game.Run(1f);
			Assert.Single(Active("relic_s"));
			Assert.Single(Active("coin_s"));
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void TapHitAndExplosionEffectsAreGoneAfterTheirLifetime()
	{
		using (var game = new GameFixture())
		{
			Start(game);
			var ball = Resources.Load<GameObject>("Prefab/pop_obj/ball_normal").GetComponent<Ball>();
			var effects = new[] { PopManager.Instance.holeTapEffectPrefab, ball.tapEffectPrefab,
				ball.moveObjPrefab.GetComponent<MoveObjBase>().hitEffectPrefab, EnemyManager.Instance.effectEnemyExplosionPrefab }
				.Select(p => p.GetInstanceID().ToString()).ToArray();	// the pool names each copy after its prefab
			System.Func<int> live = () => EngineHost.SceneRoots().Count(r => effects.Contains(r.name));
			for (int i = 0; i < 20; i++) { game.Tap(0f, 1f); game.Run(0.3f); TapOn(game, "ball_normal"); game.Run(0.3f); }
			Assert.InRange(live(), 1, 10);	// only the last taps' effects still play
			game.Run(1.5f);
			Assert.Equal(0, live());
			Assert.True(GlobalSaveDataManager.Instance.GetCurrentStage() > 0);	// enemies died: explosions were made too
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void TappedCoinCrystalRelicAndMaterialRaiseMoneyAndStock()
	{
		using (var game = new GameFixture())
		{
			Start(game);
			TapOn(game, "ball_normal");
			TapOn(game, "ball_normal");
			game.Run(3f);	// the enemy dies and drops two coins of 1
			Assert.Equal("0", Text(game, "GlobalMenuManager/headerMoneyContainer/text"));
			TapOn(game, "coin_s");
			game.Run(1f);
			Assert.Equal("1", Text(game, "GlobalMenuManager/headerMoneyContainer/text"));

			PopManager.Instance.PopRewardObj(PopManager.REWARD_POP_OBJ_TYPE.CRYSTAL, 1);	// as a video box pays out
			PopManager.Instance.PopRewardObj(PopManager.REWARD_POP_OBJ_TYPE.RELIC, 1);	// as a metal enemy drops
			PopManager.Instance.PopMaterialObj(1);	// as a boss's drop table rolls
			game.Run(3f);
			TapOn(game, "crystal");
			TapOn(game, "relic_s");
			TapOn(game, "material_01");
			game.Run(1f);
			Assert.Equal("11", Text(game, "GlobalMenuManager/headerCrystalContainer/text"));
			Assert.Equal("1", Text(game, "GlobalMenuManager/headerRelicContainer/text"));
			Assert.Equal(1, MaterialManager.Instance.GetMaterialNum(1));
			Assert.Empty(EngineHost.Errors);
		}
	}

	/// <summary>A player who has beaten four enemies: the stage starts at the first boss (stage 5, 100 HP, 30 s).</summary>
	static GameFixture AtFirstBoss()
	{
		var game = new GameFixture();
		GlobalSaveDataManager.Instance.SetCurrentStage(4);
		Start(game);
		Assert.Equal("5体目の魔物\nスライムキング", Text(game, "StageManager/enemyTitleText"));
		return game;
	}

	[Fact]
	public void BossTimerRunsOut_RevengeIsSavedAndRestored()
	{
		using (var game = AtFirstBoss())
		{
			game.Pause(true);	// in the background no frames run, however long the host waits
			game.Run(60f);
			game.Pause(false);
			game.Run(10f);
			Assert.Equal("100", Text(game, "StageManager/hpBox/currentHpText"));
			Assert.InRange(float.Parse(Text(game, "StageManager/timerBox/timerText"), System.Globalization.CultureInfo.InvariantCulture), 15f, 25f);
			game.Run(25f);
			Assert.Null(game.Object("StageManager/timerBox"));	// the lost boss's timer is hidden with its HP
			Assert.NotNull(game.Object("StageManager/bossRevengeBoxObj"));
			Assert.Null(game.Object("StageManager/hpBox"));
			Assert.True(StageManager.Instance.IsWaitingRevenge());
			Assert.Equal(4, GlobalSaveDataManager.Instance.GetCurrentStage());

			game.StartStage();	// the next launch waits for the revenge too
			Assert.NotNull(game.Object("StageManager/bossRevengeBoxObj"));
			Assert.Equal("", Text(game, "StageManager/enemyTitleText"));
			Assert.Equal("clicked StageManager/bossRevengeBoxObj", game.Click("StageManager/bossRevengeBoxObj"));	// the box brings the boss back
			game.Run(8f);
			Assert.False(StageManager.Instance.IsWaitingRevenge());
			Assert.Null(game.Object("StageManager/bossRevengeBoxObj"));
			Assert.Equal("5体目の魔物\nスライムキング", Text(game, "StageManager/enemyTitleText"));
			Assert.Equal("100", Text(game, "StageManager/hpBox/currentHpText"));
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void BossKilledWithinFiveSecondsPaysTheSpeedBonus()
	{
		using (var game = AtFirstBoss())
		{
			for (int i = 0; i < 20; i++) TapOn(game, "ball_normal");	// 20 x 5 damage
			game.Run(0.5f);
			Assert.Equal("0", Text(game, "StageManager/hpBox/currentHpText"));
			Assert.Equal("スーパースピードボーナス", Text(game, "NotificationPanel(Clone)/titleText"));
			Assert.Equal("5秒以内に撃破\nボーナス +3", Text(game, "NotificationPanel(Clone)/bodyText"));
			Assert.Equal(5 + 3, Active("coin_s").Length);	// the boss's 5 coins and 3 x 1 bonus
			for (int i = 0; i < 30 && game.Object("stageClaerCanvasPrefab(Clone)") == null; i++) game.Run(0.1f);	// the boss's fall
			Assert.Equal("5体目の魔物", Text(game, "stageClaerCanvasPrefab(Clone)/stageText"));
			Assert.Equal("スライムキング", Text(game, "stageClaerCanvasPrefab(Clone)/bossNameText"));
			Assert.Null(game.Object("stageClaerCanvasPrefab(Clone)/storyButton"));	// no story due: it fades out by itself
			game.Run(4f);
			Assert.Null(game.Object("stageClaerCanvasPrefab(Clone)"));
			Assert.Equal(5, GlobalSaveDataManager.Instance.GetCurrentStage());
			Assert.Equal("6体目の魔物", Text(game, "StageManager/enemyTitleText"));
			Assert.Null(game.Object("StageManager/timerBox/timerText"));	// a normal stage shows no boss time
			Assert.Empty(EngineHost.Errors);
		}
	}

	const string SkillOpenDialogOk = "ImageMenuDialog(Clone)/buttonParentObj/1";
	const string AttackRow = "PlayerStatusManager/menuPanel/contentNodeObj/MenuItemContainer(Clone)";

	[Fact]
	public void AttackLevelUpPaysCoinsAndRaisesTheDamage()
	{
		using (var game = new GameFixture())
		{
			Start(game);
			GameMoney.Add(100);	// a player who has gathered 100 coins
			game.Run(1f);
			game.Click(SkillOpenDialogOk);	// enough coins for a skill: its tutorial shows once
			game.Send("GlobalMenuManager", "OnButtonClick", "PLAYER");
			game.Run(1f);
			Assert.Equal("Lv1", Text(game, AttackRow + "/lvText"));
			Assert.Equal("10", Text(game, AttackRow + "/priceText"));
			Assert.Equal("clicked " + AttackRow + "/purchaseButton", game.Click(AttackRow + "/purchaseButton"));
			game.Run(1f);
			Assert.Equal("Lv2", Text(game, AttackRow + "/lvText"));
			Assert.Equal("攻撃力 6", Text(game, AttackRow + "/descriptionText"));
			Assert.Equal("13", Text(game, AttackRow + "/priceText"));
			Assert.Equal("90", Text(game, "GlobalMenuManager/headerMoneyContainer/text"));

			game.Send("GlobalMenuManager", "OnButtonClick", "PLAYER");	// close the menu, then hit the enemy
			game.Run(1f);
			TapOn(game, "ball_normal");
			game.Run(1f);
			Assert.Equal("4", Text(game, "StageManager/hpBox/currentHpText"));
			Assert.Empty(EngineHost.Errors);

			GlobalSaveDataManager.Instance.SetPlayerLv(PlayerStatusManager.PLAYER_STATUS_TYPE.money, 0);	// a save without the coin level
			game.StartStage();
			Assert.Equal(1, GlobalSaveDataManager.Instance.GetPlayerLv(PlayerStatusManager.PLAYER_STATUS_TYPE.money));
			Assert.Equal(2, GlobalSaveDataManager.Instance.GetPlayerLv(PlayerStatusManager.PLAYER_STATUS_TYPE.attack));
		}
	}

	[Fact]
	public void LevelUpIsRefusedWithoutTheCoins_AndStopsAtTheMaxLevel()
	{
		using (var game = new GameFixture())
		{
			Start(game);
			GameMoney.Add(5);
			game.Send("GlobalMenuManager", "OnButtonClick", "PLAYER");
			game.Run(1f);
			Assert.Contains("not interactable", game.Click(AttackRow + "/purchaseButton"));
			Assert.Equal("Lv1", Text(game, AttackRow + "/lvText"));
			Assert.Equal("5", Text(game, "GlobalMenuManager/headerMoneyContainer/text"));

			GlobalSaveDataManager.Instance.SetPlayerLv(PlayerStatusManager.PLAYER_STATUS_TYPE.attack, 49);
			GameMoney.Add(100000000);
			game.Run(1f);
			game.Click(SkillOpenDialogOk);
			game.Send("GlobalMenuManager", "OnButtonClick", "PLAYER");	// close and open again
			game.Send("GlobalMenuManager", "OnButtonClick", "PLAYER");
			game.Run(1f);
			game.Click(AttackRow + "/purchaseButton");
			game.Run(1f);
			Assert.Equal("LvMAX", Text(game, AttackRow + "/lvText"));
			Assert.Equal("最大Lv", Text(game, AttackRow + "/buttonTitleText"));
			Assert.Contains("not interactable", game.Click(AttackRow + "/purchaseButton"));
			Assert.Equal(50, GlobalSaveDataManager.Instance.GetPlayerLv(PlayerStatusManager.PLAYER_STATUS_TYPE.attack));
		}
	}

	static void TapField(GameFixture game, int times)
	{
		for (int i = 0; i < times; i++) { game.Tap(-2f + i % 5, 1f); game.Run(0.1f); }
		game.Run(1f);
	}

	[Fact]
	public void NoCriticalBallsOnStagesOneAndTwo_AForcedGoldEnemyAtStageTwo_CriticalsFromStageThree()
	{
		using (var game = new GameFixture())
		{
			Start(game);
			UnityEngine.Random.InitState(7);
			TapField(game, 20);
			Assert.Equal(80, Active("ball_normal").Length);
			Assert.Empty(Active("ball_critical"));
			TapOn(game, "ball_normal");
			TapOn(game, "ball_normal");
			game.Run(3f);
			Assert.Equal("2体目の魔物", Text(game, "StageManager/enemyTitleText"));
			Assert.NotNull(game.Object("enemy_gold_001(Clone)"));	// the forced gold enemy: 20 HP
			Assert.Equal("20", Text(game, "StageManager/hpBox/currentHpText"));
		}
		using (var game = new GameFixture())
		{
			GlobalSaveDataManager.Instance.SetCurrentStage(2);	// a player who has beaten two enemies
			Start(game);
			Assert.Equal("3体目の魔物", Text(game, "StageManager/enemyTitleText"));
			UnityEngine.Random.InitState(7);
			TapField(game, 20);
			Assert.NotEmpty(Active("ball_critical"));
			Assert.Equal(80, Active("ball_normal").Length + Active("ball_critical").Length);
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void WithGoldEnemiesLocked_ADrawPastTheNormalRangeBringsAMetalEnemy()
	{
		using (var game = new GameFixture())
		{
			GlobalSaveDataManager.Instance.SetCurrentStage(2);	// stage 3 draws its enemy
			game.Boot("start_scene", 3f);
			// the lock of stages 1-3 names gold instead of metal: normal 90, gold 5 (locked), metal 5
			SystemDisableMasterManager.Instance.Get(1, 3, 0).Single(m => m.type == "metal").type = "gold";
			UnityEngine.Random.InitState(5);	// a draw of 90-94
			game.ToStage();
			Assert.NotNull(game.Object("enemy_metal_001(Clone)"));
			Assert.Empty(EngineHost.Errors);
		}
	}
}
