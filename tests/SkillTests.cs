using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

/// <summary>J10-J12: skills from the PLAYER menu, the skill buttons on the stage, the prestage.</summary>
public class SkillTests
{
	readonly ITestOutputHelper output;
	public SkillTests(ITestOutputHelper output) { this.output = output; }

	[Fact]
	public void Explore()
	{
		using (var game = new GameFixture())
		{
			game.StartStage().CloseStartDialogs();
			SkillManager.Instance.AddNewSkill(3, 1);
			SkillManager.Instance.AddNewSkill(1, 2);
			game.Run(1f);
			output.WriteLine(game.Screen("SkillManager"));
			output.WriteLine("dmg " + StatusManager.Instance.GetStatus().playerNormalDamage);
			output.WriteLine(game.Click("SkillManager/skillButtonParentTransform/SkillButton1/execButton"));
			output.WriteLine(game.Click("SkillManager/skillButtonParentTransform/SkillButton2/execButton"));
			game.Run(1f);
			output.WriteLine(game.Screen("SkillManager"));
			output.WriteLine(game.Screen("EnemyManager"));
			output.WriteLine("dmg " + StatusManager.Instance.GetStatus().playerNormalDamage);
			game.Run(30f);
			output.WriteLine(game.Screen("SkillManager"));
			output.WriteLine("dmg " + StatusManager.Instance.GetStatus().playerNormalDamage);
			game.Pause(true);
			SaveWrapper.SetDate("SKILL_LAST_USE_DATE_SAVE_KEY_1_1", System.DateTime.Now.AddSeconds(-181));
			game.Pause(false);
			game.Run(1f);
			output.WriteLine(game.Screen("SkillManager"));
			output.WriteLine(string.Join("\n", EngineHost.Errors));
			output.WriteLine(string.Join("\n", EngineHost.Records.Where(r => !r.StartsWith("sound") && !r.StartsWith("se"))));
		}
	}
}
