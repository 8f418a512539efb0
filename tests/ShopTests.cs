using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>Shop items bought with crystals, IAP refused without a verified receipt, the monthly pass, VIP rank.</summary>
public class ShopTests
{
	/// <summary>The stage with the SHOP menu open; a player who already has crystals (as the debug screen adds them).</summary>
	static GameFixture OpenShop(int addCrystals = 0)
	{
		StoreStandIn.PayNext = false;
		var game = new GameFixture().StartStage().CloseStartDialogs();
		GameMoney.Add(addCrystals, GameMoney.TYPE.IAP_ITEM);
		game.Send("GlobalMenuManager", "OnButtonClick", "SHOP");
		game.Run(1f);
		return game;
	}

	/// <summary>The shop row of this shop master id.</summary>
	static ShopItemContainer Row(GameFixture game, int shopId)
	{
		return game.Find<ShopManager>().menuPanelObj.GetComponent<ScrollMenuPanel>().GetMenuItemObjList()
			.Select(o => o.GetComponent<ShopItemContainer>()).Single(c => c.id == shopId);
	}

	/// <summary>Presses the row's button.</summary>
	static void Press(GameFixture game, int shopId)
	{
		var button = Row(game, shopId).purchaseButton;
		Assert.True(button.interactable);
		button.onClick.Invoke();
		game.Run(1f);
	}

	/// <summary>Buys the row's item in the purchase dialog.</summary>
	static void Buy(GameFixture game, int shopId)
	{
		Press(game, shopId);
		Assert.Equal("clicked PurchaseMenuDialog(Clone)/purchaseButton", game.Click("PurchaseMenuDialog(Clone)/purchaseButton"));
		game.Run(1f);
	}

	static string Crystals() { return GameMoney.Get(GameMoney.TYPE.IAP_ITEM).ToString(); }

	[Fact]
	public void BoughtTimedItemRunsItsEffectAndTheButtonCountsDown()
	{
		using (var game = OpenShop(40))
		{
			Buy(game, 7);	// 金運の札: 600 s of enemy coins +100 %, 30 crystals
			Assert.Equal("20", Crystals());
			Assert.Contains("headerCrystalContainer\n    text \"20\"", game.Screen("GlobalMenuManager").Replace("\r", ""));
			Assert.Equal(100, StatusManager.Instance.GetEffectArgSumFromFromType(StatusEffect.FROM_TYPE.ITEM, "ALL_ENEMY_COIN_DROP_ADD"));
			var row = Row(game, 7);
			Assert.False(row.purchaseButton.interactable);
			Assert.Matches("^09:5[0-9]$", row.buttonCenterText.text);
			game.Run(10f);
			Assert.Matches("^09:4[0-9]$", row.buttonCenterText.text);
			Assert.False(Row(game, 5).purchaseButton.interactable);	// 力の薬 costs 50: not affordable with 20

			game.StartStage();	// a relaunch: the running item's effect is applied again
			Assert.Equal(100, StatusManager.Instance.GetEffectArgSumFromFromType(StatusEffect.FROM_TYPE.ITEM, "ALL_ENEMY_COIN_DROP_ADD"));
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void AnItemGainedWhileItsRowWasUnaffordableIsUsed()
	{
		using (var game = OpenShop())
		{
			Assert.False(Row(game, 7).purchaseButton.interactable);	// no crystals for 金運の札
			ItemManager.Instance.AddItemHaveNum(3);	// the item gained another way (as the debug screen adds it)
			game.Send("GlobalMenuManager", "OnButtonClick", "SHOP");	// close and open again
			game.Send("GlobalMenuManager", "OnButtonClick", "SHOP");
			game.Run(1f);
			Assert.Equal("使う", Row(game, 7).buttonCenterText.text);
			Press(game, 7);
			game.Click("MenuDialog(Clone)/buttonParentObj/2");	// OK
			game.Run(1f);
			Assert.Equal(100, StatusManager.Instance.GetEffectArgSumFromFromType(StatusEffect.FROM_TYPE.ITEM, "ALL_ENEMY_COIN_DROP_ADD"));
			Assert.Equal(0, ItemManager.Instance.GetItemHaveNum(3));
		}
	}

	[Fact]
	public void IapIsDeclinedAndAnUnverifiedReceiptGrantsNothing()
	{
		using (var game = OpenShop())
		{
			Press(game, 3);	// クリスタル100個
			Assert.Contains("purchase crystal_100 declined", EngineHost.Records);
			Assert.Contains("dialog 購入に失敗しました。(PAYMENT_DECLINED) [閉じる]", EngineHost.Records);
			Assert.Null(game.Object("purchaseLoadingCanvasPrefab(Clone)"));

			StoreStandIn.PayNext = true;	// the store pays; the receipt carries no store signature
			Press(game, 3);
			Assert.Contains("purchase crystal_100 paid (test)", EngineHost.Records);
			Assert.Contains("dialog 購入情報を確認できませんでした。 [閉じる]", EngineHost.Records);
			Assert.Equal("10", Crystals());
			Assert.Equal(0, IAPManager.Instance.GetPurchaseCount("crystal_100"));

			Press(game, 9);	// the free-crystal offer wall
			Assert.Contains(EngineHost.Records, r => r.StartsWith("offerwall "));
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void MonthlyPassStaysOffWithoutAVerifiedPurchase()
	{
		using (var game = OpenShop())
		{
			var row = Row(game, 2);	// 月額ボーナス: on sale, not bought
			Assert.True(row.purchaseButton.interactable);
			Assert.DoesNotContain("購入済み", row.buttonCenterText.text);

			StoreStandIn.PayNext = true;
			Press(game, 2);
			Assert.Contains("dialog 購入情報を確認できませんでした。 [閉じる]", EngineHost.Records);
			Assert.False(ShopManager.Instance.GetMonthlyBonusPurchaseState());
			Assert.Equal(0, StatusManager.Instance.GetEffectArgSumFromFromType(StatusEffect.FROM_TYPE.MONTH_BONUS, "PRESTAGE_RELIC_ADD"));

			game.Pause(true); game.Pause(false);	// a resume checks the pass: no daily crystals
			game.Send("GlobalMenuManager", "OnButtonClick", "SHOP");
			game.Send("GlobalMenuManager", "OnButtonClick", "SHOP");
			game.Run(1f);
			Assert.Equal("10", Crystals());
			Assert.True(Row(game, 2).purchaseButton.interactable);
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void SpentCrystalsGiveVipPointsAndARankUpWithItsEffect()
	{
		using (var game = OpenShop(500))
		{
			Assert.Equal("0", GameMoney.Get(GameMoney.TYPE.VIP_PT).ToString());	// crystals gained give no points
			Buy(game, 5);	// 力の薬 lv 1: 50 crystals
			Assert.Equal("50", GameMoney.Get(GameMoney.TYPE.VIP_PT).ToString());
			Assert.Equal(0, StatusManager.Instance.GetEffectArgSumFromFromType(StatusEffect.FROM_TYPE.VIP, "PRESTAGE_RELIC_ADD"));
			Assert.Null(game.Object("ReturnBonusManager/buttonObj"));
			game.Run(5f);

			Buy(game, 5);	// lv 2: 100 crystals -> 150 pt, rank 1
			Assert.Equal("360", Crystals());
			Assert.Equal(10, StatusManager.Instance.GetEffectArgSumFromFromType(StatusEffect.FROM_TYPE.VIP, "PRESTAGE_RELIC_ADD"));
			Assert.NotNull(game.Object("ReturnBonusManager/buttonObj"));	// the return bonus opens with rank 1
			game.Run(5f);
			Assert.Contains("analytics ALL VipRankUp rank=1", EngineHost.Records);

			game.Send("VipManager", "ShowMenuPanel");	// the config menu's VIP row
			var panel = game.Screen("VipManager");
			Assert.Contains("currentRankText \"VIPランク 1\"", panel);
			Assert.Contains("vipPtSlider slider=0.125", panel);
			Assert.Contains("vipPtSliderText \"150/500\"", panel);
			game.Send("VipManager", "HideMenuPanel");
			game.Send("StageButtonListener", "OnButtonClick", "DAILY_ORDER");
			game.Run(0.5f);
			Assert.Contains("アーティファクトを1回レベルアップする", game.Screen("DailyOrderManager"));	// the rank 2 order is issued
			game.Send("DailyOrderManager", "HideMenuPanel");

			Buy(game, 5); game.Run(5f);
			Buy(game, 5); game.Run(5f);	// lv 3 and 4: 350 crystals -> 500 pt, rank 2, the top
			Assert.Equal(50, StatusManager.Instance.GetStatus().returnBonusCoinAddPer);
			game.Send("VipManager", "ShowMenuPanel");
			panel = game.Screen("VipManager");
			Assert.Contains("currentRankText \"VIPランク 2\"", panel);
			Assert.Contains("vipPtSlider slider=1", panel);
			Assert.Empty(EngineHost.Errors);
		}
	}
}
