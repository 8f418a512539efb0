/*
 * Serializable row for one item: name key, image, type, level cap with 0 as no limit, effect id,
 * price and price_coef.
 */
using UnityEngine;

[System.Serializable]
public class ItemMaster
{
	public int item_id; // itemのＩＤ
	public string name_key;
	public string image;
	public string item_type; // アイテムタイプ
	public int max_lv; // 最大レベル。「0」は無制限
	public int effect_id; // エフェクトテーブルＩＤ
	public int price; // 基礎の購入コスト（リアルタイム進行での商品標準価格×16
	public int price_coef; // 購入するにつれて購入コストが上昇する係数【初めて購入する時の価格】
}
