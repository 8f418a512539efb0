using UnityEngine;

/// <summary>
/// One in-app purchase with separate store product IDs for iOS and Android.
/// </summary>
[System.Serializable]
public class IAPMaster
{
	public int iap_id; // IAPＩＤ
	public string title_key; // 表示用テキスト
	public string iap_type; // IAPタイプ
	public int iap_type_arg; // IAPタイプ参照値
	public string image;
	public string pop_image; // ポップアップ画像
	public string pop_text_key; // ポップアップテキスト
	public string product_id_ios; // MarketID IOS-Appstore
	public string product_id_an; // MarketID Android-GooglePlay
}
