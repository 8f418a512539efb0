/*
 * Drives the game through GameFixture as a player would, covering servant and artifact equipping
 * and level-ups, gacha draws, the trade center and the material list. Each test starts a fresh
 * save on the stage, closes the start dialogs, then seeds servants, money or materials straight
 * through the managers. It opens menus with GlobalMenuManager messages and clicks objects by scene
 * path. Run advances frames between steps so effects and dialogs settle before assertions read UI
 * text, currency or owned counts.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Servants, artifacts, gacha, trade center and the material list.</summary>
public class CollectionTests
{
	/// <summary>
	/// Paths of instantiated prefabs end in "(Clone)", the suffix Unity gives to copies it creates
	/// at runtime.
	/// </summary>
	const string ServantList = "ServantManager/menuPanel/contentNodeObj/scrollItemContainerPrefab(Clone)";
	const string Deck0 = "ServantManager/menuPanel/deck_0";
	const string ServantDialog = "ServantDetailDialog(Clone)";
	const string ArtifactDialog = "ArtifactDetailDialog(Clone)";
	/// <summary>
	/// Ends in a slash because tests append a relative child path to it.
	/// </summary>
	const string TradeCenter = "TradeCenterManager/menuPanel/";

	/// <summary>
	/// Throws a NullReferenceException when nothing is at the path, because Object returns null
	/// there; the test then fails at that lookup.
	/// </summary>
	static string Text(GameFixture game, string path) { return game.Object(path).GetComponent<Text>().text; }
	/// <summary>
	/// Currency as text, so that assertions compare it with string literals.
	/// </summary>
	static string Money(GameMoney.TYPE type) { return GameMoney.Get(type).ToString(); }

	[Fact]
	public void ServantEquippedOnAStandAttacksLevelsUpAndIsUnequipped()
	{
		// Dispose resets the engine and deletes the temporary save folder, even when an assertion
		// throws.
		using (var game = new GameFixture())
		{
			game.StartStage().CloseStartDialogs();
			ServantManager.Instance.AddServant(1);	// as a draw adds it
			GameMoney.Add(5, GameMoney.TYPE.GOD_JUICE);
			// Kept so that a later change of title shows the servant defeated this enemy on its
			// own.
			var firstEnemy = Text(game, "StageManager/enemyTitleText");

			game.Send("GlobalMenuManager", "OnButtonClick", "SERVANT");
			game.Run(1f);
			game.Click(ServantList);
			game.Click(ServantDialog + "/selectButton");
			game.Run(0.5f);
			game.Click(Deck0);
			game.Tap(0f, 5f);	// the release that ends the set mode
			game.Run(0.5f);
			Assert.Equal("Lv1", Text(game, Deck0 + "/text"));
			Assert.NotNull(game.Object("ServantManager/stand_0"));
			Assert.NotNull(game.Find<Servant>());

			game.Run(3f);	// the servant attacks the enemy on its own
			Assert.NotEqual(firstEnemy, Text(game, "StageManager/enemyTitleText"));

			game.Click(Deck0);
			game.Click(ServantDialog + "/lvUpContainer/lvUpButton");
			game.Run(2f);	// the charge effect, then the result
			Assert.Equal("2/10", Text(game, ServantDialog + "/lvText"));
			// The level-up from Lv1 spends one god juice: 5 - 1 = 4.
			Assert.Equal("4", Money(GameMoney.TYPE.GOD_JUICE));
			Assert.Equal("Lv2", Text(game, Deck0 + "/text"));

			game.Click(ServantDialog + "/unEquipButton");
			game.Run(0.5f);
			Assert.Null(game.Object("ServantManager/stand_0"));
			Assert.Null(game.Find<Servant>());
			// Once unequipped, the deck frame falls back to the empty icon.
			Assert.Equal("servant_icon_null", game.Object(Deck0 + "/image").GetComponent<Image>().sprite.name);
			Assert.Empty(EngineHost.Errors);
		}
	}

	/// <summary>
	/// Seeds Lv9 and 6 god juice, so the first try costs 3 and one more try costs the remaining 3.
	/// </summary>
	[Fact]
	public void ServantLevelUpFailureSpendsTheCostBoughtOddsMakeItSureAndMaxLevelStops()
	{
		using (var game = new GameFixture())
		{
			game.StartStage().CloseStartDialogs();
			ServantManager.Instance.AddServant(1);
			ServantManager.Instance.SetServantLv(1, 9);	// 50 % at Lv9, 3 god juice a try
			GameMoney.Add(6, GameMoney.TYPE.GOD_JUICE);
			GameMoney.Add(50, GameMoney.TYPE.IAP_ITEM);	// 60 crystals

			game.Send("GlobalMenuManager", "OnButtonClick", "SERVANT");
			game.Run(1f);
			game.Click(ServantList);
			Assert.Equal("成功率 50%", Text(game, ServantDialog + "/perText"));
			Random.InitState(2);	// the roll is 77: a failure at 50 %
			game.Click(ServantDialog + "/lvUpContainer/lvUpButton");
			game.Run(2f);
			Assert.Equal("9/10", Text(game, ServantDialog + "/lvText"));
			// A failed roll still spends the cost (6 - 3 = 3) and keeps Lv9.
			Assert.Equal("3", Money(GameMoney.TYPE.GOD_JUICE));

			for (int i = 0; i < 12; i++) game.Click(ServantDialog + "/lvUpContainer/perPlusButton");	// stops at 100 %: the button turns off
			Assert.Equal("成功率 100%", Text(game, ServantDialog + "/perText"));
			// Reseeding gives the same failing roll as before, so success here can only come from
			// the bought 100 % odds.
			Random.InitState(2);
			game.Click(ServantDialog + "/lvUpContainer/lvUpButton");
			game.Run(2f);
			Assert.Equal("10/10", Text(game, ServantDialog + "/lvText"));
			// Buying the odds spent 50 crystals: 60 - 50 = 10. The second try took the last 3 god
			// juice.
			Assert.Equal("10", Money(GameMoney.TYPE.IAP_ITEM));
			Assert.Equal("0", Money(GameMoney.TYPE.GOD_JUICE));

			// Click reports a disabled button in its returned string instead of pressing it, so
			// nothing is spent at Lv10.
			Assert.Equal("button " + ServantDialog + "/lvUpContainer/lvUpButton is not interactable", game.Click(ServantDialog + "/lvUpContainer/lvUpButton"));	// at the max level
			game.Run(2f);
			Assert.Equal("10/10", Text(game, ServantDialog + "/lvText"));
			Assert.Equal("10", Money(GameMoney.TYPE.IAP_ITEM));
		}
	}

	[Fact]
	public void ArtifactEquippedRaisesBallDamageAndLevelsUp()
	{
		using (var game = new GameFixture())
		{
			game.StartStage().CloseStartDialogs();
			ArtifactManager.Instance.AddArtifact(1);
			GameMoney.Add(50, GameMoney.TYPE.RELIC);
			// Three of material 1 cover one level-up's material cost and leave some over.
			MaterialManager.Instance.AddMaterial(1, 3);

			game.Send("GlobalMenuManager", "OnButtonClick", "ARTIFACT");
			game.Run(1f);
			Assert.Equal("+0%", Text(game, "ArtifactManager/ballPerText"));
			Assert.Equal("button ArtifactManager/menuPanel/deck/scrollItemContainerPrefab(Clone) is not interactable",
				game.Click("ArtifactManager/menuPanel/deck/scrollItemContainerPrefab(Clone)"));	// an empty frame
			game.Click("ArtifactManager/menuPanel/list/scrollItemContainerPrefab(Clone)");
			game.Click(ArtifactDialog + "/selectButton");
			game.Run(0.5f);
			// The equipped Lv1 artifact adds 10 % to ball damage, and Lv2 adds 20 %.
			Assert.Equal("+10%", Text(game, "ArtifactManager/ballPerText"));

			game.Click("ArtifactManager/menuPanel/deck/scrollItemContainerPrefab(Clone)");
			game.Click(ArtifactDialog + "/lvUpContainer/lvUpButton");
			game.Run(2f);
			Assert.Equal("2/5", Text(game, ArtifactDialog + "/lvText"));
			Assert.Equal("+20%", Text(game, "ArtifactManager/ballPerText"));
			// One artifact level-up costs 5 relics (50 - 45) and one material 1 (3 - 2).
			Assert.Equal("45", Money(GameMoney.TYPE.RELIC));
			Assert.Equal(2, MaterialManager.Instance.GetMaterialNum(1));
		}
	}

	[Fact]
	public void GachaDrawWithCrystalsOwnsNewServantsAndTurnsDuplicatesIntoGodBalls()
	{
		using (var game = new GameFixture())
		{
			game.StartStage().CloseStartDialogs();
			// The welcome dialog already granted 10 crystals, so the 270-crystal draw leaves
			// exactly 10.
			GameMoney.Add(270, GameMoney.TYPE.IAP_ITEM);	// 280 crystals

			game.Send("GlobalMenuManager", "OnButtonClick", "GACHA");
			game.Run(1f);
			Assert.Equal("270", Text(game, "GachaManager/menuPanel/contentNodeObj/GachaMenuContainer(Clone)/1/price"));
			game.Click("GachaManager/menuPanel/contentNodeObj/GachaMenuContainer(Clone)/1");	// 10 draws
			Assert.Equal("clicked MenuDialog(Clone)/buttonParentObj/2", game.Click("MenuDialog(Clone)/buttonParentObj/2"));	// OK
			game.Run(12f);

			Assert.Equal("10", Money(GameMoney.TYPE.IAP_ITEM));
			var icons = game.Object("GachaResultCanvas(Clone)/contentNodeObj").GetComponentsInChildren<SelectButton>();
			Assert.Equal(10, icons.Length);
			var duplicates = icons.Select(i => i.GetComponentsInChildren<GachaDuplicatePanel>().FirstOrDefault()).Where(p => p != null).ToList();
			// Each duplicate panel shows its god-ball count as "x" followed by a number. TrimStart
			// removes the x so int.Parse reads the number, and the sum must match the god balls
			// gained.
			int godBalls = duplicates.Sum(p => int.Parse(p.countText.text.TrimStart('x')));
			Assert.Equal(godBalls.ToString(), Money(GameMoney.TYPE.GOD_BALL));
			// Each icon without a duplicate panel adds one owned servant or artifact. For example,
			// 3 duplicates mean 7 owned in all.
			Assert.Equal(10 - duplicates.Count, ServantManager.Instance.GetUserServantDataCount() + ArtifactManager.Instance.GetUserArtifactDataCount());
			Assert.True(ServantManager.Instance.IsHaveServant(3));	// the ★3 guarantee holds while servants come first (fewer than 3 owned)

			game.Click("GachaResultCanvas(Clone)/buttonContainer/closeButton");
			game.Run(0.5f);
			Assert.Null(game.Object("GachaResultCanvas(Clone)"));
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void GachasAcrossNewYearAndAlwaysOpenAreListedAndNotified()
	{
		using (var game = new GameFixture())
		{
			const string card = "GachaManager/menuPanel/contentNodeObj/GachaMenuContainer(Clone)";
			game.StartStage().CloseStartDialogs();
			// Edits the master entry in place, so the gacha menu sees the changed dates the next
			// time it opens.
			var gacha = GachaMasterManager.Instance.GetAll()[0];
			// The start is yesterday and the end is the day before, so the end falls before the
			// start within the year.
			gacha.date_from = GameFixture.MonthDay(-1);	// a window across New Year (its end before its start in the year)
			gacha.date_to = GameFixture.MonthDay(-2);
			game.Send("GlobalMenuManager", "OnButtonClick", "GACHA");
			game.Run(1f);
			Assert.NotNull(game.Object(card));
			game.Send("GlobalMenuManager", "OnCloseButtonClick");
			game.Pause(true);
			// Pausing schedules the notifications. A delay above 300 days shows the end date is
			// taken in the following year.
			Assert.Contains(SA_Singleton<AndroidNotificationManager>.instance.scheduled, n => n.body == "ガチャがまもなく終了します。" && n.sec > 300 * 86400);
			game.Pause(false);

			gacha.date_to = "";	// always open: no period to show
			// Send returns its confirmation only if opening the menu with an empty end date did
			// not fail.
			Assert.Equal("sent GlobalMenuManager.OnButtonClick", game.Send("GlobalMenuManager", "OnButtonClick", "GACHA"));
			game.Run(1f);
			Assert.Equal("", game.Object(card).GetComponent<GachaMenuContainer>().dateText.text);
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void TradeCenterGivesAServantAnArtifactAndMaterialsForGodBalls()
	{
		using (var game = new GameFixture())
		{
			game.StartStage().CloseStartDialogs();
			// The player starts with 100 god balls. The three trades spend 63 of them (100 - 37),
			// 30 of which go to the servant.
			GameMoney.Add(100, GameMoney.TYPE.GOD_BALL);

			game.Send("GlobalMenuManager", "OnButtonClick", "GACHA");
			game.Run(1f);
			// Opens the trade center directly by message to the entry card under the gacha menu.
			game.Send("GachaManager/menuPanel/contentNodeObj/tradeCenterEnterMenuPrefab(Clone)", "OnButtonClick");
			Assert.Equal("30", Text(game, TradeCenter + "servant/servantIconPrefab(Clone)/text"));
			game.Send(TradeCenter + "servant/servantIconPrefab(Clone)", "OnClick");
			game.Click(ServantDialog + "/tradeButton");
			game.Run(0.5f);
			Assert.True(ServantManager.Instance.IsHaveServant(3));
			Assert.NotNull(game.Object("RewardMenuDialog(Clone)"));
			Assert.NotNull(game.Object(TradeCenter + "servant/servantIconPrefab(Clone)/tradeCenterDuplicatePanelPrefab(Clone)"));	// once each
			game.Click("RewardMenuDialog(Clone)/closeButton");

			game.Send(TradeCenter + "artifact/artifactIconPrefab(Clone)", "OnClick");
			game.Click(ArtifactDialog + "/tradeButton");
			game.Run(0.5f);
			Assert.True(ArtifactManager.Instance.IsHaveArtifact(3));
			game.Click("RewardMenuDialog(Clone)/closeButton");

			game.Send(TradeCenter + "other/ResourceContainerCost(Clone)", "OnClick");
			Assert.Equal("clicked PurchaseMenuDialog(Clone)/purchaseButton", game.Click("PurchaseMenuDialog(Clone)/purchaseButton"));
			game.Run(0.5f);
			// The purchase adds five of material 1, and the player held none before it.
			Assert.Equal(5, MaterialManager.Instance.GetMaterialNum(1));
			Assert.Equal("37", Money(GameMoney.TYPE.GOD_BALL));
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void ConfigMaterialButtonListsOwnedMaterials()
	{
		using (var game = new GameFixture())
		{
			game.StartStage().CloseStartDialogs();
			MaterialManager.Instance.AddMaterial(2, 4);	// as a drop or a trade adds it

			game.Send("StageButtonListener", "OnButtonClick", "CONFIG");
			game.Run(0.5f);
			// Single throws unless exactly one config button has the MATERIAL type, so it checks
			// the menu has one such entry. Its onClick is invoked directly.
			game.Object("ConfigMenuManager/menuPanel").GetComponentsInChildren<ConfigButton>()
				.Single(b => b.master.type == "MATERIAL").mainButton.onClick.Invoke();
			game.Run(0.5f);
			var items = game.Object("MaterialManager").GetComponentsInChildren<ResourceContainer>();
			// Only the material added in this test is owned, so the list has one row, and that
			// row's icon and count come from material 2 and its 4 units.
			Assert.Single(items);
			Assert.Equal("material_002", items[0].iconImage.sprite.name);
			Assert.Equal("4", items[0].numText.text);
		}
	}
}
