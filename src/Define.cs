/// <summary>
/// ビルド設定とサーバー設定
/// </summary>
public static class Define
{
	// デバッグモード (リリースでは常に false)
	public static bool DEBUG_MODE = false;
	// 即退治・ストーリースキップのデバッグモード
	public static bool DEBUG_SKIP_MODE = false;

	// バージョン・アセットサーバーのURL (この端末の出力フォルダに同梱した MasterData を指す)
	public static string SERVER_URL = "file://" + System.AppDomain.CurrentDomain.BaseDirectory + "MasterData/";
}
