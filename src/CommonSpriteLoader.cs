/*
 * Loads currency and resource icons from Resources by lowercased enum name plus a size suffix.
 */
using System;
using UnityEngine;

/// <summary>
/// 通貨・リソースのアイコン画像の読み込み
/// </summary>
public static class CommonSpriteLoader
{
	const string SPRITE_PATH = "Sprite/common_icon/";

	public enum SIZE_TYPE
	{
		SMALL,
		BIG,
	}

	public enum RESOURCE_TYPE
	{
		RELIC,
		DUNGEON_PT,
	}

	/// <summary>
	/// ゲームマネーのアイコン (例: Sprite/common_icon/relic_l)
	/// </summary>
	public static Sprite Load(GameMoney.TYPE moneyType, SIZE_TYPE size)
	{
		return Resources.Load<Sprite>(SPRITE_PATH + moneyType.ToString().ToLower() + (size == SIZE_TYPE.BIG ? "_l" : "_s"));
	}

	/// <summary>
	/// リソースのアイコン (同名のゲームマネーと同じ画像)
	/// </summary>
	public static Sprite Load(RESOURCE_TYPE resourceType, SIZE_TYPE size)
	{
		// Works only while each RESOURCE_TYPE name also exists in GameMoney.TYPE; otherwise
		// Enum.Parse throws ArgumentException.
		return Load((GameMoney.TYPE)Enum.Parse(typeof(GameMoney.TYPE), resourceType.ToString()), size);
	}
}
