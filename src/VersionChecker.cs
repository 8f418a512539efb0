/*
 * Downloads version.json from the server and compares its app_version with the running version. It
 * reports VERSION_UP or NOT_VERSION_UP through a callback. When an update is required it also
 * opens a single-button dialog whose OK opens the store page. The singleton survives scene loads.
 */
using System;
using System.Collections;
using UnityEngine;
using LitJson;

/// <summary>
/// アプリのバージョン確認 (サーバーのバージョンファイルの app_version と比べる)
/// </summary>
public class VersionChecker : MonoBehaviour
{
	private static VersionChecker _instance;

	public static VersionChecker Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameObject("VersionChecker").AddComponent<VersionChecker>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}

	public enum RESULT_TYPE
	{
		VERSION_UP,		// アプリの更新が必要
		NOT_VERSION_UP,
	}

	public const string VERSION_FILE_NAME = "version.json";

	MenuDialog versionUpDialog;

	/// <summary>
	/// バージョン確認。更新が必要な時はストアへの誘導ダイアログを出して VERSION_UP を返す
	/// 通信できなかった時は NOT_VERSION_UP
	/// </summary>
	public void CheckVersion(Action<RESULT_TYPE> callback)
	{
		StartCoroutine(ExecCheckVersion(callback));
	}

	IEnumerator ExecCheckVersion(Action<RESULT_TYPE> callback)
	{
		var www = new WWW(Define.SERVER_URL + VERSION_FILE_NAME);
		yield return www;

		// The default also covers request errors and versions that fail to parse.
		var result = RESULT_TYPE.NOT_VERSION_UP;
		if (string.IsNullOrEmpty(www.error))
		{
			string requiredVersion = (string)JsonMapper.ToObject(www.text)["app_version"];
			Version required, current;
			// System.Version compares component by component, so a required "1.2.10" beats a
			// current "1.2.9"; equal versions give NOT_VERSION_UP.
			if (Version.TryParse(requiredVersion, out required) && Version.TryParse(Application.version, out current) && required > current)
			{
				result = RESULT_TYPE.VERSION_UP;
				ShowVersionUpDialog();
			}
		}
		else
		{
			Debug.LogWarning("version check failed: " + www.error);
		}

		// Runs right after the dialog opens, not when it closes.
		callback(result);
	}

	/// <summary>
	/// アップデートのお願いダイアログ。OKでストアを開く
	/// </summary>
	void ShowVersionUpDialog()
	{
		// 表示中なら重ねない
		if (versionUpDialog != null)
			return;

		versionUpDialog = MenuDialog.CreateInstance();
		versionUpDialog.SetDataSingleButtonDialog(string.Empty, StringMasterManager.Instance.Get("UI_DIALOG_VERSION_UP"), StringMasterManager.Instance.Get("UI_BUTTON_OK"));
		versionUpDialog.Show((int buttonIndex) =>
		{
			// OK opens the Android market page for this app's bundle identifier.
			Application.OpenURL("market://details?id=" + Application.bundleIdentifier);
		});
	}
}
