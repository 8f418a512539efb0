using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Boss clear with a story due, ad boxes, presents, news, return bonus, special and server dialogs.</summary>
public class PanelTests
{
	static string Text(GameFixture game, string path) { return game.Object(path).GetComponent<Text>().text; }
	static string Title(GameFixture game) { return Text(game, "StageManager/enemyTitleText"); }
	static string Crystals(GameFixture game) { return Text(game, "GlobalMenuManager/headerCrystalContainer/text"); }

	/// <summary>Taps the field for balls, then the resting balls (near the middle, or across the field), until the enemy title changes.</summary>
	static void KillEnemy(GameFixture game, bool few = false)
	{
		var title = Title(game);
		for (int i = 0; i < 10 && Title(game) == title; i++)
		{
			CloseTip(game);
			game.Tap(0f, 0f); game.Run(1f);
			for (float x = few ? -0.3f : -3f; x <= (few ? 0.35f : 3.1f); x += few ? 0.1f : 0.5f) game.Tap(x, -2.2f);
			game.Run(2f);
		}
	}

	/// <summary>Closes the "few balls left" tip, shown once when the field runs low.</summary>
	static bool CloseTip(GameFixture game)
	{
		if (game.Object("ImageMenuDialog(Clone)/buttonParentObj/1") == null) return false;
		game.Click("ImageMenuDialog(Clone)/buttonParentObj/1"); game.Run(1f);
		return true;
	}

	/// <summary>Taps along the row where ad boxes (y -2.1) or coins (y -2.3) rest.</summary>
	static void TapRow(GameFixture game, float y)
	{
		for (float x = -3f; x <= 3f; x += 0.25f) { game.Tap(x, y); game.Run(0.1f); }
	}

	/// <summary>A new player on the stage (draws seeded, so runs repeat), with the start dialogs closed or not.</summary>
	static GameFixture Stage(bool closeStartDialogs = true)
	{
		var game = new GameFixture();
		UnityEngine.Random.InitState(7);
		game.StartStage();
		return closeStartDialogs ? game.CloseStartDialogs() : game;
	}

	/// <summary>A player who has cleared three stages: the next kill brings the stage 5 boss.</summary>
	static GameFixture BeforeBoss(int clearedStages = 3)
	{
		var game = Stage();
		GlobalSaveDataManager.Instance.SetCurrentStage(clearedStages);
		KillEnemy(game, true);
		game.Run(3f);
		return game;
	}

	[Fact]
	public void BossClearWithAStoryDueOffersTheStoryButton()
	{
		using (var game = BeforeBoss(8))	// the stage 10 boss; its clear makes the second story due
		{
			KillEnemy(game);
			game.Run(3f);
			if (game.Object("MenuDialog(Clone)/buttonParentObj/1") != null) game.Click("MenuDialog(Clone)/buttonParentObj/1");	// the stage reward
			Assert.Equal("clicked stageClaerCanvasPrefab(Clone)/storyButton", game.Click("stageClaerCanvasPrefab(Clone)/storyButton"));
			game.Run(3f);
			Assert.Equal("story", game.Scene);
		}
	}

	[Fact]
	public void VideoBoxPlaysTheVideoThenTheRouletteAndPays()
	{
		using (var game = Stage())
		{
			KillEnemy(game, true); KillEnemy(game, true);	// stage 3 drops a video box (contents force)
			game.Run(2f);
			TapRow(game, -2.1f);
			Assert.Equal("動画を見ると5～50コインが当たります。", Text(game, "VideoBoxMenuDialog(Clone)/bodyText"));
			var money = GameMoney.Get();
			game.Click("VideoBoxMenuDialog(Clone)/buttonParentObj/2");
			game.Run(16f);	// the video, then the roulette until its close button shows
			Assert.Contains("ad video maio show", EngineHost.Records);
			Assert.Single(game.Object("VideoRewardRouletteCanvas(Clone)").GetComponentsInChildren<Transform>(), t => t.name == "select");	// the drawn slot lit
			Assert.Equal("clicked VideoRewardRouletteCanvas(Clone)/closeButton", game.Click("VideoRewardRouletteCanvas(Clone)/closeButton"));
			game.Run(3f);
			TapRow(game, -2.3f); game.Run(2f);
			Assert.True(GameMoney.Get() >= money + 5);	// at least the smallest roulette prize
			Assert.Equal("11", Crystals(game));	// the welcome 10 and the roulette's freebie crystal
		}
	}

	[Fact]
	public void InterstitialAndShareBoxesPay()
	{
		using (var game = Stage())
		{
			game.Run(121f);	// an interstitial box every 120 s
			var money = GameMoney.Get();
			TapRow(game, -2.1f);
			game.Run(2f);
			Assert.Contains(EngineHost.Records, r => r.StartsWith("ad interstitial show"));
			TapRow(game, -2.3f); game.Run(2f);
			Assert.True(GameMoney.Get() > money);

			StageManager.Instance.UpdateStageRecordUpdateNoticeStage();	// what a prestage saves; the next stage start reads it
			Application.LoadLevel("stage"); game.Run(2f); game.CloseStartDialogs();
			KillEnemy(game, true);	// a new record: the notice, then a share box
			game.Run(2f);
			TapRow(game, -2.1f);
			Assert.Equal("クリスタルを使うとシェアせずに10を受け取れます。", Text(game, "ShareMenuDialog(Clone)/bodyText2"));
			game.Send("ShareMenuDialog(Clone)", "OnButtonClick", "crystal");	// skip sharing for 5 crystals
			game.Run(3f);
			Assert.Equal("5", Crystals(game));
		}
	}

	[Fact]
	public void PresentIsClaimedOnce()
	{
		using (var game = Stage())
		{
			game.Send("StageButtonListener", "OnButtonClick", "CONFIG");
			var present = game.Find<ConfigMenuManager>().GetComponentsInChildren<ConfigButton>().First(b => b.master.type == "PRESENT");
			Assert.True(present.badgeImageObj.activeSelf);
			present.GetComponentsInChildren<Button>().First().onClick.Invoke();
			game.Run(1f);
			const string row = "PresentManager/menuPanelObj/contentNodeObj/presentMenuContainerPrefab(Clone)";
			Assert.Equal("クリスタルx30", Text(game, row + "/rewardText"));
			game.Click(row + "/rewardGetButtonObj");
			game.Run(1f);
			Assert.Equal("40", Crystals(game));
			Assert.Null(game.Object(row));
			Assert.False(present.badgeImageObj.activeSelf);
		}
	}

	[Fact]
	public void NewsPopsUpUnseenOnlyAndTheConfigListShowsAll()
	{
		using (var game = Stage(false))
		{
			const string list = "NewsManager/menuPanelObj/contentNodeObj";
			Assert.Equal("収穫祭", Text(game, list + "/newsEventContainerPrefab(Clone)/eventTitleText"));
			Assert.Equal("ガチャ開始", Text(game, list + "/newsGachaContainerPrefab(Clone)/titleText"));
			game.CloseStartDialogs();
			Application.LoadLevel("stage"); game.Run(2f);	// seen: no pop-up at the next stage start
			Assert.Null(game.Object("NewsManager/menuPanelObj"));
			NewsManager.Instance.ShowConfigNews();	// config "NEWS"
			Assert.NotNull(game.Object(list + "/newsEventContainerPrefab(Clone)"));
			Assert.NotNull(game.Object(list + "/newsGachaContainerPrefab(Clone)"));
		}
	}

	[Fact]
	public void ReturnBonusAfterTimeAwayIsClaimed()
	{
		using (var game = Stage())
		{
			Assert.Null(game.Object("ReturnBonusDialog(Clone)"));	// nothing earned yet
			SaveWrapper.SetDate("RETURN_BONUS_LAST_CLAIM_DATE_SAVE_KEY", DateTime.Now.AddHours(-2));	// last claimed two hours ago
			game.Pause(true); game.Pause(false);
			game.Run(1f);
			Assert.Equal("5コインを獲得しました。", Text(game, "ReturnBonusDialog(Clone)/resultText"));	// the 1 h step: 5 coins
			Assert.Equal("10分", Text(game, "ReturnBonusDialog(Clone)/tier_0/time"));	// the first and last of the five steps
			Assert.Equal("1日", Text(game, "ReturnBonusDialog(Clone)/tier_4/time"));
			Assert.Equal("1", Text(game, "ReturnBonusDialog(Clone)/tier_0/reward"));	// each step's coins
			Assert.Equal("50", Text(game, "ReturnBonusDialog(Clone)/tier_4/reward"));
			var money = GameMoney.Get();
			Assert.Equal("clicked ReturnBonusDialog(Clone)/claimButtonObj", game.Click("ReturnBonusDialog(Clone)/claimButtonObj"));
			game.Run(1f);
			Assert.Equal(money + 5, GameMoney.Get());
			game.Pause(true); game.Pause(false); game.Run(1f);
			Assert.Null(game.Object("ReturnBonusDialog(Clone)"));	// the clock starts again from the claim
		}
	}

	[Fact]
	public void SpecialDialogShowsOnceAtItsTiming()
	{
		using (var game = Stage(false))
		{
			Assert.Equal("ようこそ！玉をタップして敵を倒そう。", Text(game, "MenuDialog(Clone)/bodyText"));
			game.CloseStartDialogs();
			Assert.Equal("10", Crystals(game));	// the welcome dialog's reward
			KillEnemy(game, true);	// the next stage start: the welcome is not shown again
			game.Run(2f);
			Assert.DoesNotContain(EngineHost.SceneRoots(), r => r.activeInHierarchy && r.GetComponent<MenuDialog>() != null
				&& r.GetComponent<MenuDialog>().bodyText.text.StartsWith("ようこそ"));
		}
	}

	[Fact]
	public void ServerNoticeShowsOnceOnRestart()
	{
		using (var game = Stage())
		{
			Assert.Null(game.Object("ServerNoticeDialog(Clone)"));	// a new player's first stage: not yet
			game.StartStage();	// the next launch restores the running stage
			Assert.Equal("いつも遊んでいただきありがとうございます。", Text(game, "ServerNoticeDialog(Clone)/text"));
			Assert.Equal("clicked ServerNoticeDialog(Clone)/yesButton", game.Click("ServerNoticeDialog(Clone)/yesButton"));
			game.Run(1f);
			Assert.Contains("OpenURL https://example.com/notice_1", EngineHost.Records);
			game.StartStage();
			Assert.Null(game.Object("ServerNoticeDialog(Clone)"));
		}
	}
}
