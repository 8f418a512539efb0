/*
 * Stores the count of each material in SaveWrapper under a key per material id and raises
 * OnMaterialChanged after every write, so listeners can refresh. The material list panel is
 * rebuilt from the material master whenever it opens, and opening and closing it pause and restore
 * the stage, so ShowMenuPanel and HideMenuPanel need to be called in pairs.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 素材の所持数（material_idごと）と所持素材一覧パネル
/// </summary>
public class MaterialManager : MonoBehaviour
{
	// as single
	private static MaterialManager _instance;
	public static MaterialManager Instance {
		get {
			if (_instance == null) {
				_instance = new GameObject ("MaterialManager").AddComponent<MaterialManager> ();
			}
			return _instance;
		}
	}

	// save key
	private const string MATERIAL_NUM_SAVE_KEY = "MATERIAL_NUM_SAVE_KEY";

	/// <summary>
	/// One flag name shared by the timer pause and both tap locks lets ResumeStageState undo
	/// exactly what StopStageState set.
	/// </summary>
	private const string STAGE_STATE_FLAG_NAME = "MATERIAL_MENU";

	// member
	public ScrollMenuPanel menuPanelComponent;

	#region unity event
	void Awake ()
	{
		if (_instance == null) {
			_instance = this;
		}
	}
	#endregion unity event

	#region menu ui
	public void ShowMenuPanel ()
	{
		// HideMenuPanelで同じフラグ名を解除する
		StopStageState ();
		menuPanelComponent.Show ();
		UpdateMenuPanel ();
	}

	public void HideMenuPanel ()
	{
		menuPanelComponent.Hide ();
		ResumeStageState ();
	}

	private void UpdateMenuPanel ()
	{
		// 開くたびに作り直して現在の所持数を表示する
		menuPanelComponent.DeleteAllMenuItemObjs ();

		// 持っている素材のみ表示
		foreach (MaterialMaster master in MaterialMasterManager.Instance.GetAll ()) {
			// A threshold of 1 leaves out materials whose stored count is 0 or below.
			if (!IsHaveMaterial (master.material_id, 1)) {
				continue;
			}
			ResourceContainer container = ResourceContainer.CreateInstance ();
			menuPanelComponent.AddAndGetMenuItemFromGameObject (container.gameObject);
			container.SetMaterialHaveData (master);
		}
	}

	private void StopStageState ()
	{
		StageTimer.Instance.Pause (STAGE_STATE_FLAG_NAME);
		StageStateManager.Instance.SetDisableFlag (StageStateManager.TYPE.STAGE_OBJ_TAP, STAGE_STATE_FLAG_NAME);
		StageStateManager.Instance.SetDisableFlag (StageStateManager.TYPE.STAGE_UI_TAP, STAGE_STATE_FLAG_NAME);
	}

	private void ResumeStageState ()
	{
		StageTimer.Instance.Resume (STAGE_STATE_FLAG_NAME);
		StageStateManager.Instance.ClearDisableFlag (StageStateManager.TYPE.STAGE_OBJ_TAP, STAGE_STATE_FLAG_NAME);
		StageStateManager.Instance.ClearDisableFlag (StageStateManager.TYPE.STAGE_UI_TAP, STAGE_STATE_FLAG_NAME);
	}
	#endregion menu ui

	#region public api
	public void AddMaterial (int materialId, int num)
	{
		SetMaterialNum (materialId, GetMaterialNum (materialId) + num);
	}

	/// <summary>
	/// 所持数が足りない時は何もしない
	/// </summary>
	public void UseMaterial (int materialId, int num)
	{
		// A shortfall leaves the stored count unchanged and raises no change notification.
		if (!IsHaveMaterial (materialId, num)) {
			return;
		}
		SetMaterialNum (materialId, GetMaterialNum (materialId) - num);
	}

	public bool IsHaveMaterial (int materialId, int num)
	{
		return GetMaterialNum (materialId) >= num;
	}

	public int GetMaterialNum (int materialId)
	{
		// A material never stored reads as 0.
		return SaveWrapper.GetInt (GetMaterialNumSaveKey (materialId), 0);
	}
	#endregion public api

	#region low level data opration
	private void SetMaterialNum (int materialId, int num)
	{
		SaveWrapper.SetInt (GetMaterialNumSaveKey (materialId), num);

		// 下僕、秘宝のLVUPマーク更新用
		Hashtable hash = new Hashtable ();
		hash.Add ("MATERIAL_ID", materialId);
		hash.Add ("VALUE", num);
		// The table carries MATERIAL_ID and the new total as VALUE, not the difference.
		NotificationManager.Instance.Notify ("OnMaterialChanged", hash);
	}

	private string GetMaterialNumSaveKey (int materialId)
	{
		// E.g. material id 3 uses the key MATERIAL_NUM_SAVE_KEY_3.
		return MATERIAL_NUM_SAVE_KEY + "_" + materialId.ToString ();
	}
	#endregion low level data opration
}
