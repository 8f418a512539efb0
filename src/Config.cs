/// <summary>
/// コンフィグ設定 (各項目の無効フラグを端末に保存する)
/// </summary>
public static class Config
{
	const string DISABLE_FLAG_SAVE_KEY = "CONFIG_DISABLE_FLAG_SAVE_KEY_";

	// ConfigMaster の type と同じ名前
	public enum CONFIG_TYPE
	{
		BGM,
		SE,
		NOTIFICATION,
		LOW_BATTERY,	// 無効フラグ true = 省電力モード ON
	}

	/// <summary>
	/// 無効フラグを取得 (未設定は false)
	/// </summary>
	public static bool GetDisableFlag(CONFIG_TYPE type)
	{
		return SaveWrapper.GetBool(DISABLE_FLAG_SAVE_KEY + type.ToString());
	}

	/// <summary>
	/// 無効フラグを保存
	/// </summary>
	public static void SetDisableFlag(CONFIG_TYPE type, bool disable)
	{
		SaveWrapper.SetBool(DISABLE_FLAG_SAVE_KEY + type.ToString(), disable);
	}
}
