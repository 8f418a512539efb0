/*
 * Serializable weighted entry placing one skill inside a random skill group, plus force-pop
 * fields.
 */
using UnityEngine;

[System.Serializable]
public class SkillRandomMaster
{
	public int group_id; // スキルランダムグループＩＤ
	public int skill_id; // スキルＩＤ
	public int weight; // 重み
	public int force_pop_prestage_count; // リサーチ不要。DBを見て強制出現判定
	public int force_pop_skill_no; // リサーチ不要。誰も使っていない
}
