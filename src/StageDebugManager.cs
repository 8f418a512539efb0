/*
 * Draws an on-screen debug panel for the stage scene and a status readout on the right edge. Start
 * fills the id and name lists from the master managers and sizes the layout from the screen. OnGUI
 * then redraws on every GUI event: a row counter places each control, and `page` chooses which
 * button set appears. Buttons call straight into the game's singletons and scene managers, and
 * several reload a scene afterwards so changed save data is read fresh. DrawStatus lists the
 * status object's fields by reflection, and AddGameMoney grows a currency tenfold per press.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Reflection;
using UnityEngine;

public class StageDebugManager : MonoBehaviour {
	/// <summary>
	/// Per-instance copy of the debug flag. Hide Debug Menu clears only this copy, so OnGUI stops
	/// drawing while Define.DEBUG_MODE stays unchanged.
	/// </summary>
	private bool DebugMode = Define.DEBUG_MODE;

	/// <summary>
	/// Selected artifact and servant ids start at 1; the &lt;&lt; and &gt;&gt; selectors on page 1
	/// step them through artifactIdList and servantIdList.
	/// </summary>
	private int artifactId = 1;
	private int servantId = 1;
	/// <summary>
	/// Always equals debugDataSetNameList[debugDataSetNameIndex]; each place that moves the index
	/// reassigns it.
	/// </summary>
	private string debugDataSetName = string.Empty;
	private List<int> servantIdList = new List<int>();
	private List<int> artifactIdList = new List<int>();
	private List<string> debugDataSetNameList = new List<string>();
	private int debugDataSetNameIndex = 0;
	/// <summary>
	/// One-based stage number shown on the Go Stage button; the save stores the same stage
	/// zero-based.
	/// </summary>
	private int stage = 0;
	private string servantName = string.Empty;
	private string artifactName = string.Empty;
	private string masterSaveDate = string.Empty;

	/// <summary>
	/// fps is refreshed only when timer passes 0.5 seconds, and it is computed from the latest
	/// frame's deltaTime alone.
	/// </summary>
	private float fps = 0;
	private float timer = 0;
	/// <summary>
	/// Layout values are set in Start; each row sits at startY + row * marginHeight.
	/// </summary>
	private int startX = 0;
	private int startY = 0;
	private int height = 0;
	private int marginHeight = 0;
	private int width = 0;

	/// <summary>
	/// 0 shows the stage and progress tools; 1 shows the currency, servant, artifact and item
	/// tools.
	/// </summary>
	private int page = 0;

	/// <summary>
	/// Outside debug mode the whole object is destroyed, so none of the list filling below runs.
	/// </summary>
	private void Start() {
		if (!DebugMode) {
			Destroy(gameObject);
			return;
		}

		this.startX = 0;
		this.startY = 0;
		// Rows are 1/30 of the screen height and touch each other, because marginHeight equals
		// height; on a 1080-pixel screen each row is 36 pixels.
		this.height = Screen.height / 30;
		this.marginHeight = this.height;
		this.width = Screen.width / 4;
		this.page = 0;

		foreach (var master in ServantMasterManager.Instance.GetAll()) {
			this.servantIdList.Add(master.servant_id);
			// Looks up the name of the starting servantId, not of the entry just added, so the
			// label matches the initial selection.
			this.servantName = StringMasterManager.Instance.Get(ServantMasterManager.Instance.Get(this.servantId).name_key);
		}
		foreach (var master in ArtifactMasterManager.Instance.GetAll()) {
			this.artifactIdList.Add(master.artifact_id);
			this.artifactName = StringMasterManager.Instance.Get(ArtifactMasterManager.Instance.Get(this.artifactId).name_key);
		}
		this.debugDataSetNameList = DebugDataMasterManager.Instance.GetSetNameList();
		// A placeholder entry keeps index 0 valid for the set selector when the master holds no
		// sets.
		if (this.debugDataSetNameList.Count == 0) {
			this.debugDataSetNameList.Add("DebugDataSetMasterが不正です");
		}
		this.debugDataSetNameIndex = 0;
		this.debugDataSetName = this.debugDataSetNameList[this.debugDataSetNameIndex];
		// The +1 turns the saved zero-based stage into the one-based display value.
		stage = GlobalSaveDataManager.Instance.GetCurrentStage(0) + 1;

		this.masterSaveDate = StringMasterManager.Instance.Get("DEBUG_MASTER_SAVE_DATE");
	}

	public void OnGUI() {
		if (!DebugMode) {
			return;
		}
		// Unity calls OnGUI once per GUI event, so this timer can advance several times within one
		// frame.
		this.timer += Time.deltaTime;
		if (this.timer >= 0.5f) {
			this.timer = 0;
			this.fps = 1 / Time.deltaTime;
		}

		// cnt is the row index. `cnt++` inside a Rect moves to the next row, and a bare `cnt++`
		// leaves an empty spacer row.
		int cnt = 0;

		GUI.Box(new Rect(this.startX, this.startY + cnt++ * this.marginHeight, this.width, this.height), this.fps.ToString("0.0") + " fps");
		GUI.Box(new Rect(this.startX, this.startY + cnt++ * this.marginHeight, this.width, this.height), "Master:" + this.masterSaveDate);

		if (GUI.Button(new Rect(this.startX, this.startY + cnt++ * this.marginHeight, this.width, this.height), "Hide Debug Menu")) {
			DebugMode = false;
		}
		// Spacer row between Hide and Page Change.
		cnt++;

		if (GUI.Button(new Rect(this.startX, this.startY + cnt++ * this.marginHeight, this.width, this.height), "Page Change")) {
			if (this.page == 0) {
				this.page = 1;
			} else {
				this.page = 0;
			}
		}
		cnt++;

		if (this.page == 0) {
			// Wipes all saved data, hides the banner and restarts from start_scene.
			if (GUI.Button(new Rect(this.startX, this.startY + cnt++ * this.marginHeight, this.width, this.height), "All Reset")) {
				SaveWrapper.DeleteAll();
				AdManager.Instance.HideBanner();
				Application.LoadLevel("start_scene");
			}
			if (GUI.Button(new Rect(this.startX, this.startY + cnt++ * this.marginHeight, this.width, this.height), "Auto Progress Stage")) {
				FindObjectOfType<StageManager>().DebugProgressStage();
			}

			// The three set-selector buttons share one row because they use cnt without
			// incrementing it. They split the width into 1/5, 3/5 and 1/5, and both arrows wrap at
			// the ends.
			if (GUI.Button(new Rect(this.startX, this.startY + cnt * this.marginHeight, this.width / 5, this.height), "<<")) {
				if (this.debugDataSetNameIndex != 0) {
					this.debugDataSetNameIndex--;
				} else {
					this.debugDataSetNameIndex = this.debugDataSetNameList.Count - 1;
				}
				this.debugDataSetName = this.debugDataSetNameList[this.debugDataSetNameIndex];
			}
			// Clears the save, applies each row of the chosen debug set, then reloads the current
			// scene so the values are read back in.
			if (GUI.Button(new Rect(this.startX + this.width / 5, this.startY + cnt * this.marginHeight, this.width / 5 * 3, this.height), debugDataSetName + "からロード")) {
				SaveWrapper.DeleteAll();
				var debugDataSetList = DebugDataMasterManager.Instance.Get(this.debugDataSetName);
				foreach (var debugData in debugDataSetList) {
					// A value above int.MaxValue leaves intValue at 0. Currency rows bypass this
					// and use the full BigInteger.
					int intValue = 0;
					{
						var bigValue = new BigInteger(debugData.value);
						if (bigValue <= int.MaxValue) {
							intValue = int.Parse(bigValue.ToString());
						}
					}

					// Rows typed player_money, player_critical or skill are accepted but change
					// nothing; unknown types are ignored too.
					switch (debugData.type) {
						case "stage":
							GlobalSaveDataManager.Instance.SetCurrentStage(intValue);
							break;
						case "money":
							GameMoney.Set(new BigInteger(debugData.value), GameMoney.TYPE.MONEY);
							break;
						case "relic":
							GameMoney.Set(new BigInteger(debugData.value), GameMoney.TYPE.RELIC);
							break;
						case "crystal":
							GameMoney.Set(new BigInteger(debugData.value), GameMoney.TYPE.IAP_ITEM);
							break;
						case "god_juice":
							GameMoney.Set(new BigInteger(debugData.value), GameMoney.TYPE.GOD_JUICE);
							break;
						case "god_ball":
							GameMoney.Set(new BigInteger(debugData.value), GameMoney.TYPE.GOD_BALL);
							break;
						case "prestage":
							GlobalSaveDataManager.Instance.SetPrestageCount(intValue);
							break;
						case "player_attack":
							GlobalSaveDataManager.Instance.SetPlayerLv(PlayerStatusManager.PLAYER_STATUS_TYPE.attack, intValue);
							break;
						case "player_money":
							break;
						case "player_critical":
							break;
						case "skill":
							break;
						case "servant":
							// For servant, artifact and material rows, debugData.id picks the
							// target and intValue gives the level or amount.
							ServantManager.Instance.SetServantLv(debugData.id, intValue);
							break;
						case "artifact":
							ArtifactManager.Instance.SetArtifactLv(debugData.id, intValue);
							break;
						case "material":
							MaterialManager.Instance.AddMaterial(debugData.id, intValue);
							break;
						default:
							break;
					}
				}
				AdManager.Instance.HideBanner();
				Application.LoadLevel(Application.loadedLevelName);
			}
			if (GUI.Button(new Rect(this.startX + this.width / 5 * 4, this.startY + cnt * this.marginHeight, this.width / 5, this.height), " >>")) {
				if (this.debugDataSetNameIndex + 1 < this.debugDataSetNameList.Count) {
					this.debugDataSetNameIndex++;
				} else {
					this.debugDataSetNameIndex = 0;
				}
				this.debugDataSetName = this.debugDataSetNameList[this.debugDataSetNameIndex];
			}
			// The set row ends here; the stage row below is split into eighths.
			cnt++;

			// With a width of 400, the stage buttons are placed as follows: < at x 0 (50 wide), Go
			// at x 50 (200 wide), > at 250, >> at 300 and >>> at 350.
			if (GUI.Button(new Rect(this.startX, this.startY + cnt * this.marginHeight, this.width / 8, this.height), "<")) {
				this.stage--;
				if (this.stage < 1) {
					this.stage = 1;
				}
			}
			if (GUI.Button(new Rect(this.startX + this.width / 8, this.startY + cnt * this.marginHeight, this.width / 8 * 4, this.height), "Go Stage " + this.stage.ToString())) {
				// Converts the one-based display number back to the zero-based save value.
				GlobalSaveDataManager.Instance.SetCurrentStage(this.stage - 1);
				FindObjectOfType<StageManager>().DebugClearCurrentEnemy();
				AdManager.Instance.HideBanner();
				Application.LoadLevel(Application.loadedLevelName);
			}
			if (GUI.Button(new Rect(this.startX + this.width / 8 * 5, this.startY + cnt * this.marginHeight, this.width / 8, this.height), ">")) {
				this.stage++;
			}
			// Upward steps have no upper clamp; only the decrement clamps, at 1.
			if (GUI.Button(new Rect(this.startX + this.width / 8 * 6, this.startY + cnt * this.marginHeight, this.width / 8, this.height), ">>")) {
				this.stage += 10;
			}
			if (GUI.Button(new Rect(this.startX + this.width / 8 * 7, this.startY + cnt * this.marginHeight, this.width / 8, this.height), ">>>")) {
				this.stage += 100;
			}
			cnt++;

			// Stops the music immediately before loading the story scene.
			if (GUI.Button(new Rect(this.startX, this.startY + cnt++ * this.marginHeight, this.width, this.height), "Go to Story")) {
				FindObjectOfType<AdManager>().HideBanner();
				AudioManager.Instance.StopBgmImmediately();
				AdManager.Instance.HideBanner();
				Application.LoadLevel("story");
			}
			cnt++;

			// Toggles the static Define.DEBUG_SKIP_MODE, so the change is visible to any code that
			// reads it.
			if (GUI.Button(new Rect(this.startX, this.startY + cnt++ * this.marginHeight, this.width, this.height), "Skip Mode:" + Define.DEBUG_SKIP_MODE.ToString())) {
				Define.DEBUG_SKIP_MODE = !Define.DEBUG_SKIP_MODE;
			}
			cnt++;

			if (GUI.Button(new Rect(this.startX, this.startY + cnt++ * this.marginHeight, this.width, this.height), "Kill")) {
				// These actions work on objects found in the current scene or on singletons, and
				// they do not reload the scene.
				FindObjectOfType<EnemyManager>().DebugKill();
			}
			if (GUI.Button(new Rect(this.startX, this.startY + cnt++ * this.marginHeight, this.width, this.height), "Lose Boss")) {
				FindObjectOfType<StageManager>().DebugForceLoseBoss();
			}
			if (GUI.Button(new Rect(this.startX, this.startY + cnt++ * this.marginHeight, this.width, this.height), "Skill Recover")) {
				FindObjectOfType<SkillManager>().RecoverAllSkillChargeSec();
			}
			if (GUI.Button(new Rect(this.startX, this.startY + cnt++ * this.marginHeight, this.width, this.height), "Reset Prestage Date")) {
				PlayerStatusManager.Instance.ForceResetLastPrestageDate();
			}
			if (GUI.Button(new Rect(this.startX, this.startY + cnt++ * this.marginHeight, this.width, this.height), "Expire Monthly Bonus")) {
				ShopManager.Instance.DebugExpireMonthlyBonus();
			}
			if (GUI.Button(new Rect(this.startX, this.startY + cnt++ * this.marginHeight, this.width, this.height), "Refresh Daily Mission")) {
				DailyOrderManager.Instance.DebugRefreshCurrentOrder();
			}
			if (GUI.Button(new Rect(this.startX, this.startY + cnt++ * this.marginHeight, this.width, this.height), "Reset All SPDialog Flag")) {
				SpecialDialogManager.Instance.DebugResetAllFlag();
			}
		} else {
			// page 1
			if (GUI.Button(new Rect(this.startX, this.startY + cnt++ * this.marginHeight, this.width, this.height), "Add Money")) {
				// Each currency button goes through AddGameMoney: 1000 the first time, then ten
				// times the current amount.
				this.AddGameMoney(GameMoney.TYPE.MONEY);
			}
			if (GUI.Button(new Rect(this.startX, this.startY + cnt++ * this.marginHeight, this.width, this.height), "Add Ruby")) {
				this.AddGameMoney(GameMoney.TYPE.IAP_ITEM);
			}
			if (GUI.Button(new Rect(this.startX, this.startY + cnt++ * this.marginHeight, this.width, this.height), "Add Relic")) {
				this.AddGameMoney(GameMoney.TYPE.RELIC);
			}
			if (GUI.Button(new Rect(this.startX, this.startY + cnt++ * this.marginHeight, this.width, this.height), "Add God-Juice")) {
				this.AddGameMoney(GameMoney.TYPE.GOD_JUICE);
			}
			if (GUI.Button(new Rect(this.startX, this.startY + cnt++ * this.marginHeight, this.width, this.height), "Add God-Ball")) {
				this.AddGameMoney(GameMoney.TYPE.GOD_BALL);
			}
			if (GUI.Button(new Rect(this.startX, this.startY + cnt++ * this.marginHeight, this.width, this.height), "Add DP")) {
				this.AddGameMoney(GameMoney.TYPE.DUNGEON_PT);
			}
			if (GUI.Button(new Rect(this.startX, this.startY + cnt++ * this.marginHeight, this.width, this.height), "Add Vip-PT")) {
				this.AddGameMoney(GameMoney.TYPE.VIP_PT);
			}
			if (GUI.Button(new Rect(this.startX, this.startY + cnt++ * this.marginHeight, this.width, this.height), "Add Material")) {
				// Adds 100 of every material listed in the material master.
				foreach (var master in MaterialMasterManager.Instance.GetAll()) {
					MaterialManager.Instance.AddMaterial(master.material_id, 100);
				}
			}
			if (GUI.Button(new Rect(this.startX, this.startY + cnt++ * this.marginHeight, this.width, this.height), "Pop Video Box")) {
				PopManager.Instance.ForcePopVideoBox();

			}
			if (GUI.Button(new Rect(this.startX, this.startY + cnt++ * this.marginHeight, this.width, this.height), "Pop Inst Box")) {
				PopManager.Instance.PopInterstitialBox();
			}
			if (GUI.Button(new Rect(this.startX, this.startY + cnt++ * this.marginHeight, this.width, this.height), "Pop Share Box")) {
				PopManager.Instance.ForcePopShareBox();
			}
			cnt++;

			// The servant selector finds the current id's position in servantIdList, wraps from
			// the first entry to the last, and refreshes the displayed name.
			if (GUI.Button(new Rect(this.startX, this.startY + cnt * this.marginHeight, this.width / 5, this.height), "<<")) {
				int currentIndex = this.servantIdList.IndexOf(this.servantId);
				if (currentIndex != 0) {
					currentIndex--;
				} else {
					currentIndex = this.servantIdList.Count - 1;
				}
				this.servantId = this.servantIdList[currentIndex];
				this.servantName = StringMasterManager.Instance.Get(ServantMasterManager.Instance.Get(this.servantId).name_key);
			}
			if (GUI.Button(new Rect(this.startX + this.width / 5, this.startY + cnt * this.marginHeight, this.width / 5 * 3, this.height), "Add " + this.servantId.ToString() + " " + this.servantName)) {
				FindObjectOfType<ServantManager>().DebugAddServant(this.servantId);
			}
			// Moving past the last entry wraps to index 0.
			if (GUI.Button(new Rect(this.startX + this.width / 5 * 4, this.startY + cnt * this.marginHeight, this.width / 5, this.height), " >>")) {
				int currentIndex = this.servantIdList.IndexOf(this.servantId);
				if (currentIndex + 1 < this.servantIdList.Count) {
					currentIndex++;
				} else {
					currentIndex = 0;
				}
				this.servantId = this.servantIdList[currentIndex];
				this.servantName = StringMasterManager.Instance.Get(ServantMasterManager.Instance.Get(this.servantId).name_key);
			}
			cnt++;

			if (GUI.Button(new Rect(this.startX, this.startY + cnt++ * this.marginHeight, this.width, this.height), "Add All Servant")) {
				FindObjectOfType<ServantManager>().DebugAddAllServant();
			}

			// The artifact selector works like the servant selector, but uses artifactIdList and
			// the artifact master for names.
			if (GUI.Button(new Rect(this.startX, this.startY + cnt * this.marginHeight, this.width / 5, this.height), "<<")) {
				int currentIndex = this.artifactIdList.IndexOf(this.artifactId);
				if (currentIndex != 0) {
					currentIndex--;
				} else {
					currentIndex = this.artifactIdList.Count - 1;
				}
				this.artifactId = this.artifactIdList[currentIndex];
				this.artifactName = StringMasterManager.Instance.Get(ArtifactMasterManager.Instance.Get(this.artifactId).name_key);
			}
			if (GUI.Button(new Rect(this.startX + this.width / 5, this.startY + cnt * this.marginHeight, this.width / 5 * 3, this.height), "Add " + this.artifactId.ToString() + " " + this.artifactName)) {
				FindObjectOfType<ArtifactManager>().DebugAddArtifact(this.artifactId);
			}
			if (GUI.Button(new Rect(this.startX + this.width / 5 * 4, this.startY + cnt * this.marginHeight, this.width / 5, this.height), " >>")) {
				int currentIndex = this.artifactIdList.IndexOf(this.artifactId);
				if (currentIndex + 1 < this.artifactIdList.Count) {
					currentIndex++;
				} else {
					currentIndex = 0;
				}
				this.artifactId = this.artifactIdList[currentIndex];
				this.artifactName = StringMasterManager.Instance.Get(ArtifactMasterManager.Instance.Get(this.artifactId).name_key);
			}
			cnt++;

			if (GUI.Button(new Rect(this.startX, this.startY + cnt++ * this.marginHeight, this.width, this.height), "Add All Artifact")) {
				FindObjectOfType<ArtifactManager>().DebugAddAllArtifact();
			}
			if (GUI.Button(new Rect(this.startX, this.startY + cnt++ * this.marginHeight, this.width, this.height), "Add All Item")) {
				ItemManager.Instance.DebugAddItem();
			}
		}
		this.DrawStatus();
	}

	private void DrawPage1() {
	}

	/// <summary>
	/// Uses its own layout: the right quarter of the screen, with rows 1/35 of the screen height.
	/// </summary>
	private void DrawStatus() {
		var status = StatusManager.Instance.GetStatus();

		int width = Screen.width / 4;
		int startX = Screen.width - width;
		int startY = 0;

		int height = Screen.height / 35;
		int marginHeight = height;
		int cnt = 0;
		string label = string.Empty;

		// GetFields returns the status type's public fields. Each one except the two effect lists
		// becomes one row; each effect adds three rows.
		var fields = status.GetType().GetFields();
		// The background box is drawn first, one row per label below, so the labels are painted on
		// top of it.
		GUI.Box(new Rect(startX, startY, width, (fields.Length - 2 + 3 * (status.skillEffectList.Count + status.servantEffectList.Count)) * marginHeight), string.Empty);
		// The effect lists are skipped here and drawn as grouped rows afterwards. The box height
		// above also subtracts them: for example, 10 fields with 1 skill effect and 2 servant
		// effects give 8 + 9 = 17 rows.
		foreach (var info in fields) {
			if (info.Name == "skillEffectList" || info.Name == "servantEffectList") continue;
			string disp = info.GetValue(status).ToString();
			// Fields whose name contains "Damage" are parsed from their text into a BigInteger and
			// shown in the shortened display format.
			if (info.Name.Contains("Damage")) {
				BigInteger bigInt = new BigInteger(disp);
				disp = NumStringConverter.NumConvertToDispString(bigInt);
			}
			label = string.Format("{0}: {1}", info.Name, disp);
			GUI.Label(new Rect(startX + 5, startY + cnt++ * marginHeight, width, height), label);
		}
		// Each effect draws a header row and then two detail rows indented by 5 more pixels.
		foreach (var effect in status.skillEffectList) {
			label = string.Format("スキル{0}:", effect.skillId.ToString());
			GUI.Label(new Rect(startX + 5, startY + cnt++ * marginHeight, width, height), label);
			label = string.Format("chargeTimeMinusSec: {0}", effect.chargeTimeMinusSec.ToString());
			GUI.Label(new Rect(startX + 10, startY + cnt++ * marginHeight, width, height), label);
			label = string.Format("effectTimeAddSec: {0}", effect.effectTimeAddSec.ToString());
			GUI.Label(new Rect(startX + 10, startY + cnt++ * marginHeight, width, height), label);
		}
		foreach (var effect in status.servantEffectList) {
			label = string.Format("下僕{0}:", effect.servantId.ToString());
			GUI.Label(new Rect(startX + 5, startY + cnt++ * marginHeight, width, height), label);
			label = string.Format("damageAddPer: {0}", effect.damageAddPer.ToString());
			GUI.Label(new Rect(startX + 10, startY + cnt++ * marginHeight, width, height), label);
			label = string.Format("speedAddPer: {0}", effect.speedAddPer.ToString());
			GUI.Label(new Rect(startX + 10, startY + cnt++ * marginHeight, width, height), label);
		}
	}

	/// <summary>
	/// A zero balance becomes 1000. Otherwise adding nine times the balance multiplies it by ten,
	/// so 1000 becomes 10000 after the next press.
	/// </summary>
	private void AddGameMoney(GameMoney.TYPE type) {
		if (GameMoney.Get(type) == 0) {
			GameMoney.Add(1000, type);
		} else {
			GameMoney.Add(GameMoney.Get(type) * 9, type);
		}
	}
}
