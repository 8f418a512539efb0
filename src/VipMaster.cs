/*
 * Serializable row pairing a VIP rank with its vip_pt threshold, text keys and effect id.
 */
using UnityEngine;

[System.Serializable]
public class VipMaster
{
	public int rank; // ランク
	public int vip_pt; // ランク維持に必要なポイント
	public string desc_key; // リサーチ不要、誰も使っていない
	public string desc_all_key;
	public string comment_key;
	public int effect_id; // エフェクトＩＤ
}
