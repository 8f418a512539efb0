/*
 * Serializable weighted reward row for a video type, with force_time and freebie_crystal amounts.
 */
using UnityEngine;

[System.Serializable]
public class VideoRewardMaster
{
	public int id;
	public string video_type;
	public string reward_type;
	public int reward_arg;
	public int weight;
	public int force_time; // 連続視聴時でも強制的に出るもの
	public int freebie_crystal; // 動画視聴時に増えるフリークリスタルの量
}
