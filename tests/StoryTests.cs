using System.Globalization;
using Xunit;

/// <summary>A due story plays (typed lines, taps, a choice panel), is marked seen, and the stage follows.</summary>
public class StoryTests
{
	static string Message(GameFixture game) { return game.Find<StoryManager>().messageText.text; }

	/// <summary>Taps through the shown line and lets the next one type out.</summary>
	static void TapNext(GameFixture game) { game.Tap(0f, 0f); game.Run(2f); }

	[Fact]
	public void OpeningStoryPlaysOnceThenTheStage()
	{
		using (var game = new GameFixture())
		{
			game.Boot("start_scene", 3f);
			game.Send("SceneManager", "ExecSecneChange", "TITLE");	// the title's tap-to-start
			game.Run(3f);
			Assert.Equal("story", game.Scene);
			Assert.StartsWith("ここは神々の地。", Message(game));
			TapNext(game);
			Assert.StartsWith("玉をタップして敵を倒そう！", Message(game));
			TapNext(game);
			Assert.Equal("stage", game.Scene);

			game.Boot("start_scene", 3f);	// the next launch: the opening is not played again
			game.Send("SceneManager", "ExecSecneChange", "TITLE");
			game.Run(1f);
			Assert.Equal("stage", game.Scene);
		}
	}

	[Fact]
	public void PrestageStoryChoiceJumpsToItsLabelThenTheStage()
	{
		using (var game = new GameFixture())
		{
			game.Boot("start_scene", 3f);
			game.Send("SceneManager", "ExecSecneChange", "PRESTAGE");	// no prestage yet: its story is not due
			game.Run(1f);
			Assert.Equal("stage", game.Scene);

			GlobalSaveDataManager.Instance.AddPrestageCount();	// what ExecPrestage saves, then its scene change
			SceneManager.Instance.ExecSecneChange(SceneManager.FROM_TYPE.PRESTAGE);
			game.Run(3f);
			Assert.StartsWith("転生して力を得た。", Message(game));
			TapNext(game);
			Assert.Equal("clicked StorySelectPanel(Clone)/button_2", game.Click("StorySelectPanel(Clone)/button_2"));	// 休む
			game.Run(2f);
			Assert.StartsWith("少し休む。", Message(game));
			TapNext(game);
			Assert.StartsWith("また会おう。", Message(game));
			TapNext(game);
			Assert.Equal("stage", game.Scene);

			SceneManager.Instance.ExecSecneChange(SceneManager.FROM_TYPE.PRESTAGE);	// seen: not played twice
			game.Run(1f);
			Assert.Equal("stage", game.Scene);
		}
	}

	[Fact]
	public void AFractionalWaitPlaysOnADeviceWhoseLocaleWritesADecimalComma()
	{
		var culture = CultureInfo.CurrentCulture;
		using (var game = new GameFixture())
		{
			GlobalSaveDataManager.Instance.SetCurrentStage(10);	// story 2 is due at stage 10; its line holds [wait=0.5]
			game.Boot("start_scene", 3f);
			try
			{
				CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
				SceneManager.Instance.ExecSecneChange(SceneManager.FROM_TYPE.STAGE);
				game.Run(3f);
				Assert.StartsWith("強い敵を倒した。先へ進もう。", Message(game));
				Assert.Empty(UnityEngine.EngineHost.Errors);
			}
			finally { CultureInfo.CurrentCulture = culture; }
		}
	}
}
