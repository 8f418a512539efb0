/// <summary>
/// ゲーム共通の定数
/// </summary>
public static class GAME_CONST
{
	public const int SEC_30_DAYS = 30 * 24 * 60 * 60;	// 30日の秒数
}
