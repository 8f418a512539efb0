/*
 * Serializable row mapping a type and percent to a cost value.
 */
using UnityEngine;

[System.Serializable]
public class LvUpPercentCostMaster
{
	public string type; // リミットブレイクタイプ
	public int percent; // リミットブレイク比率
	public int cost; // リミットブレイクコスト 
}
