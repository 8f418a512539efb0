using UnityEngine;

/// <summary>
/// Per-stage boss settings; hp and money_per_coin are strings, so they can hold values too large
/// for numeric fields.
/// </summary>
[System.Serializable]
public class BossMaster
{
	public int stage; // ステージ数
	public string boss_name_key; // ボス名
	public string prefab; // ボスプレハブ
	public string sprite; // ボス画像
	public string effect_prefab; // ボスエフェクト
	public string hp;
	public int coin; // ボスが持っているコインの量
	public int relic; // リサーチ不要
	public int limit_sec; // ボス戦経過時間（秒）
	public string bgm; // BGMファイル
	public int prestage_relic; // プレステージ猶予中にボスを倒した際に得られる宝石の量
	public float enemy_hp; // 敵HP
	public int drop_table_id;
	public string money_per_coin; // リサーチ不要、０向けパーと同じだけの宝⽯が得られない
}
