/*
 * Drives the PLAYER menu, the skill buttons on the stage and the prestage dialog the way a player
 * would, by clicking object paths through GameFixture, running frames, and reading the shown Text
 * of rows, headers and dialogs. Setup such as the stage, money and owned skills is done on the
 * singletons before the menu opens, so the menu is built from that state. Menu rows are reached by
 * child index, because they share one name. Each test ends by asserting that EngineHost logged no
 * errors.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Skills from the PLAYER menu, the skill buttons on the stage, the prestage.</summary>
public class SkillTests
{
	/// <summary>
	/// In these tests the number after SkillButton matches the second argument passed to
	/// AddNewSkill.
	/// </summary>
	const string SkillButtons = "SkillManager/skillButtonParentTransform/";

	/// <summary>
	/// GetChild counts inactive rows too, so an index stays fixed when a row is hidden. The order
	/// is attack, then one row per owned skill, then the new-skill row, then prestage: with one
	/// skill, prestage is index 3; with none, index 2.
	/// </summary>
	static Transform Row(GameFixture game, int index) { return game.Object("PlayerStatusManager/menuPanel/contentNodeObj").transform.GetChild(index); }
	static string RowText(GameFixture game, int index, string text) { return Row(game, index).Find(text).GetComponent<Text>().text; }
	static string Text(GameFixture game, string path) { return game.Object(path).GetComponent<Text>().text; }

	/// <summary>Presses a PLAYER menu row's button (the rows share one name, so they are told apart by place).</summary>
	static bool ClickRow(GameFixture game, int index)
	{
		// Unlike game.Click, this runs no frames, so callers run the fixture themselves when they
		// need the result to show.
		var button = Row(game, index).Find("purchaseButton").GetComponent<Button>();
		// A refused press returns false without invoking, so tests can assert that a row is
		// unaffordable or already at max.
		if (!button.interactable) return false;
		button.onClick.Invoke();
		return true;
	}

	/// <summary>Opens the PLAYER menu; coins first raise the one-time "skills are open" dialog, closed with OK.</summary>
	static void OpenPlayerMenu(GameFixture game)
	{
		// The half second lets the money-triggered dialog appear. It is clicked only if present,
		// because it shows just once.
		game.Run(0.5f);
		if (game.Object("ImageMenuDialog(Clone)/buttonParentObj/1") != null) game.Click("ImageMenuDialog(Clone)/buttonParentObj/1");
		Assert.Equal("clicked GlobalMenuManager/PLAYER", game.Click("GlobalMenuManager/PLAYER"));
		game.Run(1f);
	}

	/// <summary>
	/// Titles come in child order, so index 0 is the first offered skill.
	/// </summary>
	static string[] Choices(GameFixture game)
	{
		return game.Object("SkillSelectMenuDialog(Clone)/containerParentObj").transform.Cast<Transform>()
			.Select(c => c.Find("titleText").GetComponent<Text>().text).ToArray();
	}

	[Fact]
	public void NewSkillFromTheRoulette_RerollForCrystals_ThenLevelUp()
	{
		using (var game = new GameFixture())
		{
			game.StartStage().CloseStartDialogs();
			// Covers the 20 for the new skill and the 40 for its level-up: 1000 - 20 = 980, then
			// 980 - 40 = 940.
			GameMoney.Add(1000);
			OpenPlayerMenu(game);
			Assert.Equal("新しいスキル", RowText(game, 1, "titleText"));
			Assert.Equal("20", RowText(game, 1, "priceText"));

			Assert.True(ClickRow(game, 1));
			game.Run(3f);	// the roulette spins, then offers three skills; the first skill is always 雷撃
			Assert.Equal("スキルを選んでください", Text(game, "SkillSelectMenuDialog(Clone)/titleText"));
			Assert.Equal(3, Choices(game).Distinct().Count());
			Assert.Equal("雷撃", Choices(game)[0]);

			// Reselect goes through a purchase dialog, and confirming it pays 10 crystals.
			Assert.Equal("clicked SkillSelectMenuDialog(Clone)/reselectButton", game.Click("SkillSelectMenuDialog(Clone)/reselectButton"));
			game.Run(0.5f);
			Assert.Equal("clicked PurchaseMenuDialog(Clone)/purchaseButton", game.Click("PurchaseMenuDialog(Clone)/purchaseButton"));
			game.Run(3f);	// a new roulette: 10 crystals paid, none left for another reroll
			// The player starts with 10 crystals, so one reroll leaves 0 and the reselect button
			// is disabled.
			Assert.Equal("0", Text(game, "GlobalMenuManager/headerCrystalContainer/text"));
			Assert.Contains(EngineHost.Records, r => r.StartsWith("analytics ALL SkillReselect"));
			Assert.Equal("button SkillSelectMenuDialog(Clone)/reselectButton is not interactable", game.Click("SkillSelectMenuDialog(Clone)/reselectButton"));
			Assert.Equal("雷撃", Choices(game)[0]);

			// The path matches the first container, which is the 雷撃 choice checked just above.
			game.Click("SkillSelectMenuDialog(Clone)/containerParentObj/MenuItemContainer(Clone)/purchaseButton");
			game.Run(1f);
			Assert.Null(game.Object("SkillSelectMenuDialog(Clone)"));
			Assert.Equal("980", Text(game, "GlobalMenuManager/headerMoneyContainer/text"));
			Assert.Equal("雷撃", RowText(game, 1, "titleText"));
			Assert.Equal("Lv1", RowText(game, 1, "lvText"));
			Assert.Equal("新しいスキル", RowText(game, 2, "titleText"));
			// 20 × 5 = 100.
			Assert.Equal("100", RowText(game, 2, "priceText"));	// each new skill costs five times the last
			Assert.NotNull(game.Object(SkillButtons + "SkillButton1/execButton"));

			Assert.Equal("40", RowText(game, 1, "priceText"));
			Assert.True(ClickRow(game, 1));
			game.Run(1f);
			Assert.Equal("Lv2", RowText(game, 1, "lvText"));
			Assert.Equal("940", Text(game, "GlobalMenuManager/headerMoneyContainer/text"));
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void RowsRefuseWhatIsNotAffordable_MaxLevelStops_PrestageHiddenBeforeItsStage()
	{
		using (var game = new GameFixture())
		{
			game.StartStage().CloseStartDialogs();
			// The skill is added at Lv1, and the three ExecLvUp calls on frame 1 bring it to Lv4.
			SkillManager.Instance.AddNewSkill(4, 1);	// a player with 召喚 at Lv4 (at most Lv5)
			for (int i = 0; i < 3; i++) SkillManager.Instance.ExecLvUp(1);
			// 99 is one short of both 100 prices, so both rows refuse. Adding 1 later reaches
			// exactly 100.
			GameMoney.Add(99);
			OpenPlayerMenu(game);
			Assert.Equal("Lv4", RowText(game, 1, "lvText"));
			Assert.Equal("100", RowText(game, 1, "priceText"));
			Assert.Equal("100", RowText(game, 2, "priceText"));	// the second skill
			Assert.False(ClickRow(game, 1));
			Assert.False(ClickRow(game, 2));
			// Counts only active rows (attack, the skill, new skill) because the prestage row is
			// hidden before its stage.
			Assert.Equal(3, game.Object("PlayerStatusManager/menuPanel/contentNodeObj").transform.Cast<Transform>().Count(t => t.gameObject.activeSelf));

			GameMoney.Add(1);
			Assert.True(ClickRow(game, 1));
			Assert.Equal("LvMAX", RowText(game, 1, "lvText"));
			Assert.False(ClickRow(game, 1));
			// The max level-up spent all 100 coins, so the new-skill row refuses too.
			Assert.False(ClickRow(game, 2));
			Assert.Equal(5, SkillManager.Instance.GetSkillDataFromFrameId(1).saveData.lv);
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void ChargedSkillRunsForItsTime_ThenRecharges_TimeAwayCounts()
	{
		using (var game = new GameFixture())
		{
			game.StartStage().CloseStartDialogs();
			SkillManager.Instance.AddNewSkill(3, 1);	// a player who has 怒り (3 s of +100% damage, 3 min charge)
			SkillManager.Instance.AddNewSkill(1, 2);	// and 雷撃 (10% of the enemy's HP at once)
			game.Run(0.5f);
			// An empty timer means the skill is charged and ready.
			Assert.Equal("", Text(game, SkillButtons + "SkillButton1/timerText"));

			Assert.Equal("clicked " + SkillButtons + "SkillButton2/execButton", game.Click(SkillButtons + "SkillButton2/execButton"));
			game.Run(1f);
			// Stage 1's enemy has 10 HP; 10 % of that is 1, leaving 9.
			Assert.Equal("9", Text(game, "StageManager/hpBox/currentHpText"));
			var usingEffect = game.Object(SkillButtons + "SkillButton2").GetComponent<SkillButton>().skillEffectUsingPrefab;
			// The in-use effect's copy is named after its prefab's instance id.
			Assert.Null(game.Object(SkillButtons + "SkillButton2/" + usingEffect.GetInstanceID()));	// no effect time: its in-use effect is gone
			Assert.Equal("button " + SkillButtons + "SkillButton2/execButton is not interactable", game.Click(SkillButtons + "SkillButton2/execButton"));

			// Real seconds are measured because the effect timer follows the wall clock, not
			// fixture frames.
			var clock = Stopwatch.StartNew();
			game.Click(SkillButtons + "SkillButton1/execButton");
			game.Run(0.2f);
			Assert.Equal("00:03", Text(game, SkillButtons + "SkillButton1/timerText"));
			Assert.Equal("10", StatusManager.Instance.GetStatus().playerNormalDamage.ToString());	// attack 5, doubled
			// The effect time runs on the real clock (the stage's LocalTimer).
			while (Text(game, SkillButtons + "SkillButton1/timerText") != "03:00" && clock.Elapsed.TotalSeconds < 10) { Thread.Sleep(100); game.Run(0.1f); }
			Assert.InRange(clock.Elapsed.TotalSeconds, 3, 10);
			Assert.Equal("5", StatusManager.Instance.GetStatus().playerNormalDamage.ToString());
			Assert.Equal("button " + SkillButtons + "SkillButton1/execButton is not interactable", game.Click(SkillButtons + "SkillButton1/execButton"));

			game.Pause(true);	// away for three minutes: the charge is full on return
			// Back-dates the last use by exactly the 180 s charge while paused, so the resume
			// reads a full charge.
			SaveWrapper.SetDate("SKILL_LAST_USE_DATE_SAVE_KEY_1_1", DateTime.Now.AddSeconds(-180));
			game.Pause(false);
			game.Run(1f);
			Assert.Equal("", Text(game, SkillButtons + "SkillButton1/timerText"));
			Assert.Equal("clicked " + SkillButtons + "SkillButton1/execButton", game.Click(SkillButtons + "SkillButton1/execButton"));
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void PrestageAtStageTen_DoubledRelics_EverythingResets_BackToStageOne()
	{
		using (var game = new GameFixture())
		{
			// Set before StartStage, so the stage loads at 10 and the prestage row is available.
			GlobalSaveDataManager.Instance.SetCurrentStage(10);	// a player past the tenth enemy, with a skill
			game.StartStage().CloseStartDialogs();
			SkillManager.Instance.AddNewSkill(1, 1);
			GameMoney.Add(1000);
			// With the starting 10 crystals this makes 50, the exact price of doubling.
			GameMoney.Add(40, GameMoney.TYPE.IAP_ITEM);
			OpenPlayerMenu(game);
			// Raises attack so the reset back to Lv1 can be seen afterwards.
			Assert.True(ClickRow(game, 0));	// attack to Lv2
			Assert.Equal("転生", RowText(game, 3, "titleText"));

			Assert.True(ClickRow(game, 3));
			game.Run(0.5f);
			// The offered relic sum. Doubling it gives the 10 reported and later shown in the
			// header.
			Assert.Equal("5", Text(game, "PrestageMenuDialog(Clone)/sumNumText"));
			Assert.Equal("clicked PrestageMenuDialog(Clone)/doubleButton", game.Click("PrestageMenuDialog(Clone)/doubleButton"));
			game.Run(0.5f);
			Assert.Equal("clicked PurchaseMenuDialog(Clone)/purchaseButton", game.Click("PurchaseMenuDialog(Clone)/purchaseButton"));
			game.Run(0.5f);
			Assert.Equal("10を獲得しました。", Text(game, "NotificationPanel(Clone)/bodyText"));
			game.Run(5f);	// the prestage effect, then story 3 (the STORY tests play it through)
			Assert.Equal("story", game.Scene);
			// At most 20 steps: picks the first choice when a choice panel shows, otherwise taps
			// to advance, and stops once the scene leaves story.
			for (int i = 0; i < 20 && game.Scene == "story"; i++)
			{
				if (game.Object("StorySelectPanel(Clone)/button_1") != null) game.Click("StorySelectPanel(Clone)/button_1");
				else game.Tap(0f, 0f);
				game.Run(2f);
			}
			game.Run(1f);

			Assert.Equal("stage", game.Scene);
			Assert.Equal("1体目の魔物", Text(game, "StageManager/enemyTitleText"));
			Assert.Equal("0", Text(game, "GlobalMenuManager/headerMoneyContainer/text"));
			Assert.Equal("10", Text(game, "GlobalMenuManager/headerRelicContainer/text"));
			Assert.Equal("0", Text(game, "GlobalMenuManager/headerCrystalContainer/text"));	// 10 + 40 - 50 for the double
			Assert.Equal(1, GlobalSaveDataManager.Instance.GetPrestageCount());
			// The reset removes owned skills, so no skill button is created.
			Assert.Null(game.Object(SkillButtons + "SkillButton1"));
			OpenPlayerMenu(game);
			Assert.Equal("Lv1", RowText(game, 0, "lvText"));
			Assert.Equal("新しいスキル", RowText(game, 1, "titleText"));
			Assert.Equal("20", RowText(game, 1, "priceText"));
			// With no skills, the prestage row moves to index 2 and shows its stage requirement
			// instead of a price.
			Assert.Equal("10体目の魔物から転生可能", RowText(game, 2, "buttonTitleText"));
			Assert.False(ClickRow(game, 2));
			Assert.Contains(EngineHost.Records, r => r.StartsWith("analytics ALL ExecPrestage dungeon_id=1 stage=10 count=1 is_double=True"));
			Assert.Empty(EngineHost.Errors);
		}
	}
}
