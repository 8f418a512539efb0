/*
 * Serializable fields that JsonMapper fills from each entry of the server's present list.
 */
using System;

/// <summary>
/// サーバーから届くプレゼント1件
/// </summary>
[Serializable]
public class PresentData
{
	public string id;
	public string text;
	public string limit_date; // 受け取り期限
	public string present_type;
	public int present_type_arg;
	public int present_count;
}
