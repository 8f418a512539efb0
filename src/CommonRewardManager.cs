/*
 * Turns a reward given as a resource type string, an argument and a count into granted items, a
 * display label and an icon. Materials use the argument as a material id, while the other known
 * types map to a GameMoney kind and ignore the argument; unknown types grant nothing and have no
 * icon.
 */
using UnityEngine;

/// <summary>
/// 報酬タイプ（ResourceTableManager.RESOURCE_TYPE）、引数、個数で表す共通報酬の受け取りと表示
/// ステージ到達報酬、プレゼントなどで使う
/// </summary>
public class CommonRewardManager
{
	// as single
	private static CommonRewardManager _instance;
	public static CommonRewardManager Instance {
		get {
			if (_instance == null) {
				_instance = new CommonRewardManager ();
			}
			return _instance;
		}
	}

	/// <summary>
	/// 報酬を受け取る、知らない報酬タイプは何もしない
	/// </summary>
	public void ExecRewardGet (string rewardType, int rewardTypeArg, int count)
	{
		if (rewardType == ResourceTableManager.RESOURCE_TYPE.MATERIAL) {
			MaterialManager.Instance.AddMaterial (rewardTypeArg, count);
			return;
		}

		// Any type without a GameMoney mapping, including an unknown string, comes back as NONE
		// and is skipped.
		GameMoney.TYPE moneyType = GetGameMoneyType (rewardType);
		if (moneyType != GameMoney.TYPE.NONE) {
			GameMoney.Add (count, moneyType);
		}
	}

	/// <summary>
	/// 表示用文字列（名前＋個数）
	/// </summary>
	public string GetRewardDispText (string rewardType, int rewardTypeArg, int count)
	{
		string name;
		if (rewardType == ResourceTableManager.RESOURCE_TYPE.MATERIAL) {
			// The material's display name comes from its master record's name_key, looked up in
			// the string master.
			name = StringMasterManager.Instance.Get (MaterialMasterManager.Instance.Get (rewardTypeArg).name_key);
		} else {
			// DEFINE_CRYSTAL, DEFINE_RELIC など
			name = StringMasterManager.Instance.Get ("DEFINE_" + rewardType);
		}
		// The count is formatted by the UI_NUM_COUNT string and appended directly to the name.
		return name + StringMasterManager.Instance.Get ("UI_NUM_COUNT", count);
	}

	/// <summary>
	/// アイコン画像、ない場合はnull
	/// </summary>
	public Sprite GetRewardSprite (string rewardType, int rewardTypeArg, int count)
	{
		if (rewardType == ResourceTableManager.RESOURCE_TYPE.MATERIAL) {
			// Material icons come from the material master's icon_sprite under
			// Sprite/material_icon/; money icons use the big size.
			return Resources.Load<Sprite> ("Sprite/material_icon/" + MaterialMasterManager.Instance.Get (rewardTypeArg).icon_sprite);
		}

		GameMoney.TYPE moneyType = GetGameMoneyType (rewardType);
		if (moneyType == GameMoney.TYPE.NONE) {
			return null;
		}
		return CommonSpriteLoader.Load (moneyType, CommonSpriteLoader.SIZE_TYPE.BIG);
	}

	private GameMoney.TYPE GetGameMoneyType (string rewardType)
	{
		switch (rewardType) {
		case ResourceTableManager.RESOURCE_TYPE.CRYSTAL:
			// クリスタルはIAP_ITEMとして持つ
			return GameMoney.TYPE.IAP_ITEM;
		case ResourceTableManager.RESOURCE_TYPE.GOD_BALL:
			return GameMoney.TYPE.GOD_BALL;
		case ResourceTableManager.RESOURCE_TYPE.RELIC:
			return GameMoney.TYPE.RELIC;
		case ResourceTableManager.RESOURCE_TYPE.GOD_JUICE:
			return GameMoney.TYPE.GOD_JUICE;
		case ResourceTableManager.RESOURCE_TYPE.DUNGEON_PT:
			return GameMoney.TYPE.DUNGEON_PT;
		case ResourceTableManager.RESOURCE_TYPE.VIP_PT:
			return GameMoney.TYPE.VIP_PT;
		}
		return GameMoney.TYPE.NONE;
	}
}
