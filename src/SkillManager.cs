/*
 * Keeps a saved list of skill rows, each holding a frame id, skill number, skill id and level,
 * plus a saved list of offered skill ids. Each method reads the saved list afresh, changes it and
 * writes it back. Choices are drawn from forced rows first and weighted rows after, and they stay
 * saved until a skill is added, the choices are redrawn or a prestage reset runs. Skill buttons
 * are created once per frame id and refreshed by UpdateSkillButton after an add or a level up.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Numerics;

/// <summary>
/// スキル管理クラス
/// スキル枠ごとの保存データ、新スキル候補の抽選、ステージのスキルボタンを管理する。
/// Frame ids start at 1, one skill per frame and each skill at most once, so there are as many
/// frames as skill rows. Skills and the offered choices are saved per dungeon.
/// </summary>
public class SkillManager : MonoBehaviour
{
	/// セーブキー
	private const string SKILL_SAVE_DATA_LIST_SAVE_KEY = "SKILL_SAVE_DATA_LIST_SAVE_KEY";
	private const string SKILL_SELECT_ID_LIST_SAVE_KEY = "SKILL_SELECT_ID_LIST_SAVE_KEY";

	private static SkillManager _instance;
	public static SkillManager Instance {
		get {
			if (_instance == null) {
				// Creates a bare instance when none is registered; Awake registers only the first
				// one.
				_instance = new GameObject("SkillManager").AddComponent<SkillManager>();
			}
			return _instance;
		}
	}

	/* アタッチ */
	public GameObject skillButtonPrefab;
	public Transform skillButtonParentTransform;

	/* 枠IDごとのスキルボタン */
	private Dictionary<int, SkillButton> skillButtonDic = new Dictionary<int, SkillButton>();

	void Awake () {
		if (_instance == null) {
			_instance = this;
		}
	}

	void Start () {
		UpdateSkillButton();
	}

	#region SKILL DATA

	/// <summary>
	/// 持っているスキルと、候補が残っていれば空き枠（lv 0）をひとつ、枠ID順に返す
	/// </summary>
	public List<SkillData> GetShowSkillDataList() {
		List<SkillData> list = new List<SkillData>();
		List<SkillSaveData> saveDataList = GetSkillSaveDataList();
		// Starting as true when no candidates remain means no empty frame is offered in that case.
		bool isEmptyFrameAdded = GetAllSkillRandomCandidateList().Count == 0;
		int frameNum = SkillMasterManager.Instance.GetAllCount();
		// With saved skills on frames 1 and 3 and candidates left, the result is frame 1, an empty
		// frame 2 and frame 3; only the first gap gets an empty frame.
		for (int frameId = 1; frameId <= frameNum; frameId++) {
			SkillSaveData saveData = saveDataList.Find(s => s.skillFrameId == frameId);
			if (saveData != null) {
				list.Add(CreateSkillData(saveData));
			}
			else if (!isEmptyFrameAdded) {
				saveData = new SkillSaveData();
				saveData.skillFrameId = frameId;
				list.Add(CreateSkillData(saveData));
				isEmptyFrameAdded = true;
			}
		}
		return list;
	}

	public SkillData GetSkillDataFromFrameId(int skillFrameId) {
		SkillSaveData saveData = GetSkillSaveDataList().Find(s => s.skillFrameId == skillFrameId);
		// A frame without a saved row yields an empty level 0 entry with no master data.
		if (saveData == null) {
			saveData = new SkillSaveData();
			saveData.skillFrameId = skillFrameId;
		}
		return CreateSkillData(saveData);
	}

	// max_lv 0 は無制限
	public bool IsSkillMaxLv(SkillData skillData) {
		// max_lv 5 with lv 5 gives true, and lv 4 gives false.
		return skillData.masterData.max_lv != 0 && skillData.saveData.lv >= skillData.masterData.max_lv;
	}

	public void ExecLvUp(int skillFrameId) {
		List<SkillSaveData> saveDataList = GetSkillSaveDataList();
		SkillSaveData saveData = saveDataList.Find(s => s.skillFrameId == skillFrameId);
		if (saveData == null) {
			return;
		}
		// Only the level is raised and saved; this method checks neither cost nor max level.
		saveData.lv++;
		SetSkillSaveDataList(saveDataList);
		UpdateSkillButton();
	}

	public void AddNewSkill(int skillId, int skillFrameId) {
		List<SkillSaveData> saveDataList = GetSkillSaveDataList();
		SkillSaveData saveData = new SkillSaveData();
		saveData.skillFrameId = skillFrameId;
		// The number is computed before the row is added, so with 2 saved rows the new skill gets
		// number 3.
		saveData.skillNo = GetNextSkillNo();
		saveData.skillId = skillId;
		saveData.lv = 1;
		// Any row already on this frame is replaced, which keeps one skill per frame.
		saveDataList.RemoveAll(s => s.skillFrameId == skillFrameId);
		saveDataList.Add(saveData);
		SetSkillSaveDataList(saveDataList);

		// 選択肢は次の空き枠で引き直す
		SaveWrapper.SetStringList(GetSaveKey(SKILL_SELECT_ID_LIST_SAVE_KEY), new List<string>());
		UpdateSkillButton();
	}

	/// <summary>
	/// 枠を空きに戻す（発動中の効果とチャージも消す）
	/// </summary>
	public void ResetSkill(int skillFrameId) {
		List<SkillSaveData> saveDataList = GetSkillSaveDataList();
		SkillSaveData saveData = saveDataList.Find(s => s.skillFrameId == skillFrameId);
		if (saveData == null) {
			return;
		}
		StatusManager.Instance.RemoveEffect(StatusEffect.FROM_TYPE.SKILL, saveData.skillId);
		if (skillButtonDic.ContainsKey(skillFrameId)) {
			skillButtonDic[skillFrameId].Reset();
		}
		saveDataList.Remove(saveData);
		SetSkillSaveDataList(saveDataList);
	}

	// プレステージ時に全て初期状態へ
	public void ResetAllSkillStatus() {
		// The loop iterates over a copy, so the saves made by each ResetSkill call do not disturb
		// it.
		foreach (SkillSaveData saveData in new List<SkillSaveData>(GetSkillSaveDataList())) {
			ResetSkill(saveData.skillFrameId);
		}
		SaveWrapper.SetStringList(GetSaveKey(SKILL_SELECT_ID_LIST_SAVE_KEY), new List<string>());
	}

	private SkillData CreateSkillData(SkillSaveData saveData) {
		SkillData skillData = new SkillData();
		skillData.saveData = saveData;
		// An empty frame (lv 0) has no skill, so master and effect stay null.
		if (saveData.lv > 0) {
			skillData.masterData = SkillMasterManager.Instance.Get(saveData.skillId);
			// The effect row is looked up by the master's effect_id and the current level.
			skillData.effectData = EffectMasterManager.Instance.GetFirstEffectData(skillData.masterData.effect_id, saveData.lv);
		}
		return skillData;
	}

	// 候補表示用（Lv1）
	private SkillData CreateCandidateSkillData(int skillId) {
		SkillSaveData saveData = new SkillSaveData();
		// A candidate is given the skill number it would receive if chosen now.
		saveData.skillNo = GetNextSkillNo();
		saveData.skillId = skillId;
		saveData.lv = 1;
		return CreateSkillData(saveData);
	}

	private int GetNextSkillNo() {
		return GetSkillSaveDataList().Count + 1;
	}

	private bool IsHaveSkill(int skillId) {
		return GetSkillSaveDataList().Exists(s => s.skillId == skillId);
	}

	#endregion

	#region COST

	/// <summary>
	/// 新スキルの値段はスキル番号ごとに SKILL_COST_RATE 倍になる
	/// </summary>
	private BigInteger GetSkillCost(int skillNo) {
		BigInteger cost = ConstMasterManager.Instance.Get("SKILL_ADD_COST");
		for (int i = 1; i < skillNo; i++) {
			// The cost is the base times the rate to the power skillNo - 1; a base of 100 and a
			// rate of 10 give 10000 for skill 3.
			cost *= ConstMasterManager.Instance.Get("SKILL_COST_RATE");
		}
		return cost;
	}

	public BigInteger GetAddNewSkillCost() {
		return GetSkillCost(GetNextSkillNo());
	}

	// lv から lv+1 へのコスト
	public BigInteger GetLvUpCost(int skillNo, int lv) {
		// With a skill cost of 10000, going from lv 2 to lv 3 costs 30000.
		return GetSkillCost(skillNo) * (lv + 1);
	}

	public int GetSkillReselectPrice() {
		return ConstMasterManager.Instance.Get("SKILL_RESELECT_CRYSTAL");
	}

	#endregion

	#region SELECT

	/// <summary>
	/// 今の空き枠で出る可能性のある全スキル（持っているものは除く）
	/// </summary>
	public List<SkillData> GetAllSkillRandomCandidateList() {
		List<SkillData> list = new List<SkillData>();
		List<SkillRandomMaster> masterList = GetForceCandidateList();
		// Forced rows come first, and rows sharing a skill id are merged so each skill appears
		// once.
		masterList.AddRange(GetRandomCandidateList());
		foreach (SkillRandomMaster master in masterList) {
			if (!list.Exists(s => s.masterData.skill_id == master.skill_id)) {
				list.Add(CreateCandidateSkillData(master.skill_id));
			}
		}
		return list;
	}

	/// <summary>
	/// 選択肢、選ぶか引き直すまで保存しておく
	/// </summary>
	public List<SkillData> GetSelectSkillDataList() {
		string saveKey = GetSaveKey(SKILL_SELECT_ID_LIST_SAVE_KEY);
		List<string> skillIdList = SaveWrapper.GetStringList(saveKey);
		// An empty saved list triggers a draw; if the draw also returns nothing, the empty list is
		// saved and the next call draws again.
		if (skillIdList.Count == 0) {
			skillIdList = DrawSelectSkillIdList();
			SaveWrapper.SetStringList(saveKey, skillIdList);
		}

		List<SkillData> list = new List<SkillData>();
		foreach (string skillId in skillIdList) {
			list.Add(CreateCandidateSkillData(int.Parse(skillId)));
		}
		return list;
	}

	public void ReselectSkill() {
		// Overwrites the saved choices with a new draw; nothing is charged in this method.
		SaveWrapper.SetStringList(GetSaveKey(SKILL_SELECT_ID_LIST_SAVE_KEY), DrawSelectSkillIdList());
	}

	/// <summary>
	/// 強制出現のものを先に、残りは重みで重複なしに抽選する
	/// </summary>
	private List<string> DrawSelectSkillIdList() {
		int choiceNum = StatusManager.Instance.GetStatus().skillSelectChoiceNum;
		List<string> skillIdList = new List<string>();

		foreach (SkillRandomMaster master in GetForceCandidateList()) {
			// Forced skills fill the choices first, stop at choiceNum and skip repeats.
			if (skillIdList.Count < choiceNum && !skillIdList.Contains(master.skill_id.ToString())) {
				skillIdList.Add(master.skill_id.ToString());
			}
		}

		List<SkillRandomMaster> randomList = GetRandomCandidateList();
		// Random rows for skills already picked are dropped so they cannot repeat.
		randomList.RemoveAll(m => skillIdList.Contains(m.skill_id.ToString()));
		while (skillIdList.Count < choiceNum && randomList.Count > 0) {
			// The weights are summed again on each pass because picked skills leave the list.
			int totalWeight = 0;
			foreach (SkillRandomMaster master in randomList) {
				totalWeight += master.weight;
			}
			// If every remaining weight is zero or less, fewer than choiceNum choices are
			// returned.
			if (totalWeight <= 0) {
				break;
			}

			// Random.Range with int arguments excludes the maximum. With weights A 3, B 1, C 6 and
			// rand 5, A fails and leaves 2, B fails and leaves 1, and C takes the pick.
			int rand = Random.Range(0, totalWeight);
			foreach (SkillRandomMaster master in randomList) {
				if (rand < master.weight) {
					skillIdList.Add(master.skill_id.ToString());
					// All rows with the picked skill id are removed, since several rows may name
					// the same skill.
					randomList.RemoveAll(m => m.skill_id == master.skill_id);
					break;
				}
				rand -= master.weight;
			}
		}
		return skillIdList;
	}

	private List<SkillRandomMaster> GetForceCandidateList() {
		// Forced rows depend on the dungeon's group, the prestage count and the next skill number,
		// and owned skills are removed from them.
		List<SkillRandomMaster> list = SkillRandomMasterManager.Instance.GetForceList(GetSkillRandomGroupId(), GlobalSaveDataManager.Instance.GetPrestageCount(), GetNextSkillNo());
		list.RemoveAll(m => IsHaveSkill(m.skill_id));
		return list;
	}

	private List<SkillRandomMaster> GetRandomCandidateList() {
		List<SkillRandomMaster> list = SkillRandomMasterManager.Instance.GetRandomList(GetSkillRandomGroupId(), GlobalSaveDataManager.Instance.GetPrestageCount(), GetNextSkillNo());
		list.RemoveAll(m => IsHaveSkill(m.skill_id));
		return list;
	}

	private int GetSkillRandomGroupId() {
		return DungeonManager.Instance.GetCurrentDungeonMaster().skill_random_group_id;
	}

	#endregion

	#region SKILL BUTTON

	/// <summary>
	/// 持っているスキルの枠ごとにボタンを作ってデータを渡す
	/// </summary>
	private void UpdateSkillButton() {
		List<SkillSaveData> saveDataList = GetSkillSaveDataList();
		// Sorting by frame id makes buttons created in one call join the parent in frame order,
		// since SetParent places each one last.
		saveDataList.Sort((a, b) => a.skillFrameId - b.skillFrameId);
		foreach (SkillSaveData saveData in saveDataList) {
			if (!skillButtonDic.ContainsKey(saveData.skillFrameId)) {
				GameObject buttonObj = Instantiate(skillButtonPrefab);
				buttonObj.name = "SkillButton" + saveData.skillFrameId.ToString();
				buttonObj.transform.SetParent(skillButtonParentTransform, false);
				SkillButton skillButton = buttonObj.GetComponent<SkillButton>();
				// The listener is added only when the button is created, so later refreshes do not
				// stack handlers.
				skillButton.execButton.onClick.AddListener(skillButton.OnButtonClick);
				skillButtonDic.Add(saveData.skillFrameId, skillButton);
			}
			skillButtonDic[saveData.skillFrameId].SetSkillData(CreateSkillData(saveData));
		}
	}

	// チャージ残り秒数の合計（0ならすべてチャージ済み）
	public double GetAllSkillChargeRemainSec() {
		double remainSec = 0;
		foreach (SkillButton skillButton in skillButtonDic.Values) {
			// Sums over every button, including those on reset frames; 30 and 0 seconds give 30.
			remainSec += skillButton.GetSkillChargeRemainSec();
		}
		return remainSec;
	}

	public void RecoverAllSkillChargeSec() {
		foreach (SkillButton skillButton in skillButtonDic.Values) {
			skillButton.RecoverChargeSec();
		}
	}

	#endregion

	#region SAVE

	private List<SkillSaveData> GetSkillSaveDataList() {
		List<SkillSaveData> saveDataList = SaveWrapper.GetClass<List<SkillSaveData>>(GetSaveKey(SKILL_SAVE_DATA_LIST_SAVE_KEY));
		// A null result is treated as no saved skills.
		if (saveDataList == null) {
			saveDataList = new List<SkillSaveData>();
		}
		return saveDataList;
	}

	private void SetSkillSaveDataList(List<SkillSaveData> saveDataList) {
		SaveWrapper.SetClass(GetSaveKey(SKILL_SAVE_DATA_LIST_SAVE_KEY), saveDataList);
	}

	// ダンジョン毎にキーを切り替える
	private string GetSaveKey(string baseKey) {
		// For dungeon 2, the skill key becomes SKILL_SAVE_DATA_LIST_SAVE_KEY_2.
		return baseKey + "_" + GlobalSaveDataManager.Instance.GetCurrentDungeonId().ToString();
	}

	#endregion
}
