/*
 * Serializable row for one story scene: character and effect prefabs, background, BGM and body
 * text per language.
 */
using UnityEngine;

[System.Serializable]
public class StoryMaster
{
	public int story_id; // ストーリーＩＤ
	public string chara_prefab;
	public string effect_prefab;
	public string bg_sprite;
	public string bgm;
	public string body_ja;
	public string body_en;
	public string body_tc;
}
