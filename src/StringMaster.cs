using UnityEngine;

/// <summary>
/// Localized text looked up by key.
/// </summary>
[System.Serializable]
public class StringMaster
{
	public string key; // キー
	public string ja; // 日本語ワーディング
	public string en; // 英語ワーディング
	public string tc; // 繁体字ワーディング
	public string sc; // 簡体字ワーディング
	public string ko; // 韓国語ワーディング
}
