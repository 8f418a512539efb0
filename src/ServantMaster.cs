using UnityEngine;

/// <summary>
/// Static servant definition; the level cap grows by max_lv_coef from max_lv_base.
/// </summary>
[System.Serializable]
public class ServantMaster
{
	public int servant_id; // 君主のＩＤ
	public int sort_id; // ソート用ＩＤ
	public int rarity;
	public string name_key; // 君主の名前
	public string desc_key;
	public string prefab; // プレハブ
	public string icon_sprite; // アイコン
	public string bg_sprite; // 背景
	public string frame_sprite; // フレーム
	public float attack_coef; // 基礎攻撃力
	public float attack_interval; // ゲーム画面に対して１００％の距離を歩く場合の標準時間
	public int max_lv_base; // レベル上限の初期値
	public int max_lv_coef; // レベル上限の成長値
	public int max_limit_break_count; // リミットブレイク可能回数
	public int limit_break_cost; // リミットブレイクコスト
	public int effect_id; // エフェクトテーブルＩＤ
	public int duplicate_reward;
	public int attribute;
	public int battle_type;
}
