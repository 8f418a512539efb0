using UnityEngine;

/// <summary>
/// Effect parameters: a base value plus a per-level coefficient, for both strength and duration.
/// </summary>
[System.Serializable]
public class EffectMaster
{
	public int effect_id; // エフェクトテーブルＩＤ
	public string desc_key; // テキスト用キー
	public string up_num_key; // テキスト用キー
	public string effect_type; // エフェクトの種類
	public float effect_arg_base; // 効果効果値の初期値 - エフェクトLＶによって変化しない値
	public float effect_arg_lv_coef; // 効果値の成長値 - エフェクトLＶによって変化する値
	public string effect_condition_type; // エフェクト効果条件
	public int effect_condition_type_arg; // エフェクト効果条件の値
	public float effect_sec_base; // 効果時間の初期値 - エフェクトLＶによって変化しない値
	public float effect_sec_lv_coef; // 効果時間の成長値　-　エフェクトLＶによって変化する値
	public int open_lv; // 解放条件
}
