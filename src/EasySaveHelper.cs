/*
 * Moves save files between folders under the persistent data path as a debug aid.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// Easy Save のセーブファイル操作 (デバッグ用)
/// </summary>
public class EasySaveHelper
{
	private static EasySaveHelper _instance;

	public static EasySaveHelper Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new EasySaveHelper();
			}
			return _instance;
		}
	}

	/// <summary>
	/// セーブファイルを別のフォルダへ移動する (フォルダは persistentDataPath からの相対、"" はその直下)
	/// 移動先に同名のファイルがある場合は上書きする
	/// </summary>
	public void DebugMoveSaveData(string fromFolder, string toFolder)
	{
		string fromPath = Path.Combine(Application.persistentDataPath, fromFolder);
		string toPath = Path.Combine(Application.persistentDataPath, toFolder);
		if (!Directory.Exists(fromPath))
			return;

		// Creates the target folder when absent; an existing one is left as is.
		Directory.CreateDirectory(toPath);
		// Only files directly in the source folder move; its subfolders stay where they are.
		foreach (var file in Directory.GetFiles(fromPath))
		{
			File.Move(file, Path.Combine(toPath, Path.GetFileName(file)), true);
		}
	}
}
