using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemManager : MonoBehaviour {

	/// <summary>
	/// RecordDataにアイテム所有数を保存する際のキー
	/// </summary>
	const string ITEM_HAVE_NUM_SAVE_KEY = "ITEM_HAVE_NUM_SAVE_KEY";
	/// <summary>
	/// RecordDataにアイテム最終使用日時を保存する際のキー
	/// </summary>
	const string ITEM_LAST_USE_DATE_SAVE_KEY = "ITEM_LAST_USE_DATE_SAVE_KEY";

	/// <summary>
	/// アイテムの最大所持数
	/// </summary>
	const int MAX_ITEM_HAVE_NUM = 99;

	private static ItemManager _instance;
	public static ItemManager Instance {
		get {
			if(_instance == null) {
				GameObject obj = new GameObject ("ItemManager");
				_instance = obj.AddComponent<ItemManager>();
			}
			return _instance;
		}
	}

	private bool isExistUsingItem;
	
	void Awake () {
		if( _instance == null) {
			_instance = this;
		}
		
		UpdateItemHavingEffectState();
		UpdateItemUsingEffectState();
	}
	
	void Start () {

	}

	private float timer;

	/// <summary>
	/// Timed item effects are rechecked about once per second, and only while at least one timed
	/// effect is active.
	/// </summary>
	void Update () {
		timer+=Time.deltaTime;
		if(timer<1.0f) {
			return;
		}
		timer=0f;
		if(isExistUsingItem) {
			UpdateItemUsingEffectState();
		}
	}

	/// <summary>
	/// 使用アイテムの効果の状態更新
	/// </summary>
	private void UpdateItemUsingEffectState() {
		// Each "use" item's effects are removed and then added back only if still running, so an
		// expired effect drops out on the next check. EXEC effects are one-shot and run in
		// ExecItem instead.
		isExistUsingItem = false;
		// GetAllUserItemData builds a new list on every call, so this loop rebuilds it for each
		// index.
		for(int i=0;i<GetAllUserItemData().Count;i++) {
			UserItemData userItemData = GetAllUserItemData()[i];
			if(userItemData.masterData.item_type=="use") {
				StatusManager.Instance.RemoveEffect(StatusEffect.FROM_TYPE.ITEM, userItemData.masterData.item_id);

				double passedSec = GetPassedSecFromLastItemUseDate(userItemData.masterData.item_id);
				foreach(EffectData effData in userItemData.effectDataList) {

					if(effData.effect_type.Contains("EXEC")) {
						continue;
					}
					if(effData.effect_sec>passedSec) {
						isExistUsingItem = true;
						StatusManager.Instance.AddEffect(StatusEffect.FROM_TYPE.ITEM, userItemData.masterData.item_id, effData);
					}
				}
			}
		}
	}

	/// <summary>
	/// レベルアイテムの効果の状態更新
	/// </summary>
	private void UpdateItemHavingEffectState() {

		for(int i=0;i<GetAllUserItemData().Count;i++) {
			UserItemData userItemData = GetAllUserItemData()[i];
			if(userItemData.masterData.item_type=="lv") {
				if(userItemData.haveNum>0) {
					StatusManager.Instance.RemoveEffect(StatusEffect.FROM_TYPE.ITEM, userItemData.masterData.item_id);
					StatusManager.Instance.AddEffectList(StatusEffect.FROM_TYPE.ITEM, userItemData.masterData.item_id, userItemData.effectDataList);
				}
			}
		}
	}

	/// <summary>
	/// アイテムの使用
	/// </summary>
	/// <param name="itemId">Item identifier.</param>
	/// <param name="isUseCrystal">If set to <c>true</c> is use crystal.</param>
	public void ExecItem(int itemId, bool isUseCrystal = false) {
		// When paying with crystal, the owned stock is neither checked nor reduced.
		if(!isUseCrystal) {
			if(GetItemHaveNum(itemId) < 1) {
				//所持数がない
				return;
			}
			//使用アイテムの所持数を減らす
			MinusItemHaveNum(itemId, 1);
		}
		
		UserItemData userItemData = GetUserItemData(itemId);
		// A "lv" item gets its unit back, so its count and level never drop when it is used.
		if(userItemData.masterData.item_type=="lv") {
			//タイプがlv=を使用時自動補充する
			AddItemHaveNum(userItemData.masterData.item_id, 1);
		}
		
		// The use time is recorded before the effects are refreshed, so the new effect's elapsed
		// time starts near zero.
		UpdateLastItemUseDate(itemId);
		
		if(userItemData.masterData.item_type=="use") {
			for(int i=0;i<userItemData.effectDataList.Count;i++) {
				EffectData effData = userItemData.effectDataList[i];
				if(effData.effect_type.Contains("EXEC")) {
					StatusManager.Instance.ExecEffect(effData);
				}
			}
			UpdateItemUsingEffectState();

			Hashtable logHash = new Hashtable();
			logHash.Add("itemId", userItemData.masterData.item_id);
			LogManager.Instance.AddLog(LogManager.LOG_TYPE.ITEM_USE, 1, logHash);
		} else {
			// Level items reapply their whole effect list, which depends on haveNum.
			UpdateItemHavingEffectState();
		}

		AnalyticsManager.Instance.SendEvent("ItemUse", "item_id", "id"+itemId, "isUseCrystal", isUseCrystal, AnalyticsManager.SEND_TYPE.ALL);
	}

	/// <summary>
	/// 即時に使用可能なアイテムか
	/// </summary>
	/// <returns><c>true</c>, if can use item now was ised, <c>false</c> otherwise.</returns>
	/// <param name="itemId">Item identifier.</param>
	public bool IsCanUseItemNow(int itemId) {
		UserItemData useItemData = GetUserItemData(itemId);
		for(int i=0;i<useItemData.effectDataList.Count;i++) {
			EffectData effData = useItemData.effectDataList[i];
			switch(effData.effect_type) {
			case "EXEC_ALL_SKILL_RECOVER": 
				// An item is unusable when any of its EXEC effects would do nothing, such as no
				// skill charge left to recover.
				if(0>= SkillManager.Instance.GetAllSkillChargeRemainSec()) {
					return false;
				}
				break;
			case "EXEC_PRESTAGE_TIME_RECOVER": 
				if(0>= PlayerStatusManager.Instance.GetPrestageRemainSec()) {
					return false;
				}
				break;
			case "EXEC_KILL_ENEMY":
				if(!StageManager.Instance.IsExistEnemy(0)) {
					return false;
				}
				break;
			}
		}
		return true;
	}

	private List<UserItemData> GetAllUserItemData() {
		List<UserItemData> userItemDataList = new List<UserItemData>();
		for(int i=0;i<ItemMasterManager.Instance.GetAll().Count;i++) {
			ItemMaster itemMaster = ItemMasterManager.Instance.GetAll()[i];
			userItemDataList.Add(GetUserItemData(itemMaster.item_id));
		}
		return userItemDataList;
	}

	/// <summary>
	/// ユーザーのアイテムデータを取得
	/// </summary>
	/// <param name="itemId">Item identifier.</param>
	public UserItemData GetUserItemData(int itemId) {
		UserItemData userItemData = new UserItemData();
		userItemData.masterData = ItemMasterManager.Instance.Get(itemId);
		userItemData.haveNum = GetItemHaveNum(itemId);
		userItemData.price = GetItemPrice(userItemData.masterData, userItemData.haveNum);
		// The effect strength depends on the owned count.
		userItemData.effectDataList = EffectMasterManager.Instance.GetEffectDataList(userItemData.masterData.effect_id, userItemData.haveNum);
		userItemData.remainEffectSec = 0;
		double passedSec = GetPassedSecFromLastItemUseDate(itemId);
		for(int i=0;i<userItemData.effectDataList.Count;i++) {
			EffectData effData = userItemData.effectDataList[i];
			// remainEffectSec is the longest time left among the effects with a duration. It stays
			// 0 when none are running.
			if(effData.effect_sec>0) {
				if(effData.effect_sec>passedSec) {
					double remainEffSec = effData.effect_sec - passedSec;
					if( remainEffSec > userItemData.remainEffectSec) {
						userItemData.remainEffectSec = remainEffSec;
					}
				}
			}
		}

		return userItemData;
	}

	/// <summary>
	/// 所持数に応じた価格を取得
	/// </summary>
	/// <returns>The item price.</returns>
	/// <param name="itemMaster">itemマスターデータ</param>
	/// <param name="haveNum">所持数</param>
	private int GetItemPrice(ItemMaster itemMaster, int haveNum) {
		// The price rises linearly with the owned count. With price 100, coefficient 20 and 3
		// owned, the price is 160.
		return itemMaster.price + (itemMaster.price_coef*haveNum);
	}

	/// <summary>
	/// アイテムの所持数を取得
	/// </summary>
	/// <returns>The item have number.</returns>
	/// <param name="itemId">Item identifier.</param>
	public int GetItemHaveNum(int itemId) {
		return SaveWrapper.GetInt(GetItemHaveNumSaveKey(itemId), 0);
	}
	/// <summary>
	/// アイテム所持数加算
	/// </summary>
	/// <param name="itemId">Item identifier.</param>
	/// <param name="addNum">Add number.</param>
	public void AddItemHaveNum(int itemId, int addNum=1) {
		// The count is kept within 0..99, so extra units past the cap are silently lost.
		int newHaveNum = Mathf.Clamp(GetItemHaveNum(itemId)+addNum, 0, MAX_ITEM_HAVE_NUM);
		SaveWrapper.SetInt(GetItemHaveNumSaveKey(itemId), newHaveNum);
	}
	/// <summary>
	/// アイテム所持数減産
	/// </summary>
	/// <param name="itemId">Item identifier.</param>
	/// <param name="minusNum">Minus number.</param>
	public void MinusItemHaveNum(int itemId, int minusNum=1) {
		int newHaveNum = Mathf.Clamp(GetItemHaveNum(itemId)-minusNum, 0, MAX_ITEM_HAVE_NUM);
		SaveWrapper.SetInt(GetItemHaveNumSaveKey(itemId), newHaveNum);
	}

	/// <summary>
	/// 指定アイテムのマックス所持数か
	/// </summary>
	/// <returns><c>true</c>, if max have num was ised, <c>false</c> otherwise.</returns>
	/// <param name="itemId">Item identifier.</param>
	public bool IsMaxHaveNum(int itemId) {
		return GetItemHaveNum(itemId)>=MAX_ITEM_HAVE_NUM;
	}

	/// <summary>
	/// アイテム所持数の保存宇キー
	/// </summary>
	/// <returns>The item have number save key.</returns>
	/// <param name="itemId">Item identifier.</param>
	private string GetItemHaveNumSaveKey(int itemId) {
		// The two keys are built differently, one with "_" and one without. Changing either one
		// would orphan existing saves.
		return ITEM_HAVE_NUM_SAVE_KEY+"_"+itemId;
	}

	/// <summary>
	/// アイテム使用時の経過秒を取得
	/// </summary>
	/// <returns>The passed sec from last item use date.</returns>
	/// <param name="itemId">Item identifier.</param>
	private double GetPassedSecFromLastItemUseDate(int itemId) {
		return SaveWrapper.GetPassedSec(GetItemLastUseDateSaveKey(itemId));
	}
	/// <summary>
	/// 最終アイテム使用更新
	/// </summary>
	/// <param name="itemId">Item identifier.</param>
	private void UpdateLastItemUseDate(int itemId) {
		SaveWrapper.SetDateNow(GetItemLastUseDateSaveKey(itemId));
	}

	/// <summary>
	/// アイテム使用保存キー
	/// </summary>
	/// <returns>The item last use date save key.</returns>
	/// <param name="itemId">Item identifier.</param>
	private string GetItemLastUseDateSaveKey(int itemId) {
		return ITEM_LAST_USE_DATE_SAVE_KEY+itemId;
	}

	/// <summary>
	/// デバッグ用で全アイテム1コずつ購入
	/// </summary>
	public void DebugAddItem(){
		foreach(ItemMaster item in ItemMasterManager.Instance.GetAll()){
			AddItemHaveNum(item.item_id);
		}
	}
}

/// <summary>
/// ユーザーのアイテムデータ
/// </summary>
public class UserItemData {
	/// <summary>
	/// マスターデータ
	/// </summary>
	public ItemMaster masterData;
	/// <summary>
	/// 所有数
	/// </summary>
	public int haveNum;
	/// <summary>
	/// 価格
	/// </summary>
	public int price;
	/// <summary>
	/// 効果リスト
	/// </summary>
	public List<EffectData> effectDataList = new List<EffectData>();
	/// <summary>
	/// 効果の残り時間(秒)
	/// </summary>
	public double remainEffectSec;
}
