/*
 * Keeps the master data tables on the device in step with the server: the version check compares
 * the server's asset_version with the last fully downloaded one, the download fetches every table
 * CSV into persistent storage, and loading builds a table object from the downloaded CSV or the
 * copy shipped with the app. The check stores the server version in a field that the download
 * later saves, so CheckAssetVersion must complete before StartDownloadAssetBundle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using LitJson;

/// <summary>
/// マスターデータ (アセット) のバージョン確認、ダウンロード、読み込み
/// サーバーの各テーブル (&lt;テーブル名&gt;.csv) を端末に保存し、保存したものから ScriptableObject を作る
/// </summary>
public class AssetBundleManager : MonoBehaviour
{
	private static AssetBundleManager _instance;

	public static AssetBundleManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameObject("AssetBundleManager").AddComponent<AssetBundleManager>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}

	public enum RESULT_TYPE
	{
		VERSION_UP,		// アセットの更新あり
		NOT_VERSION_UP,
	}

	const string ASSET_VERSION_SAVE_KEY = "ASSET_VERSION_SAVE_KEY";	// ダウンロード済みのアセットバージョン
	const string TABLE_FOLDER = "MasterData/";
	const string TABLE_EXTENSION = ".csv";

	int serverAssetVersion;
	/// <summary>
	/// Set while a download coroutine runs; further start requests are ignored until it finishes.
	/// </summary>
	bool isDownloading;

	/// <summary>
	/// アセットのバージョン確認。未ダウンロードかサーバーの方が新しければ VERSION_UP
	/// 通信できなかった時は NOT_VERSION_UP (端末にあるもので続ける)
	/// </summary>
	public void CheckAssetVersion(Action<RESULT_TYPE> callback)
	{
		StartCoroutine(ExecCheckAssetVersion(callback));
	}

	IEnumerator ExecCheckAssetVersion(Action<RESULT_TYPE> callback)
	{
		var www = new WWW(Define.SERVER_URL + VersionChecker.VERSION_FILE_NAME);
		yield return www;

		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogWarning("asset version check failed: " + www.error);
			callback(RESULT_TYPE.NOT_VERSION_UP);
			yield break;
		}

		serverAssetVersion = (int)JsonMapper.ToObject(www.text)["asset_version"];
		// A missing saved version counts as out of date, so a device that has never finished a
		// download gets VERSION_UP.
		bool isVersionUp = !SaveWrapper.HasKey(ASSET_VERSION_SAVE_KEY) || SaveWrapper.GetInt(ASSET_VERSION_SAVE_KEY) < serverAssetVersion;
		callback(isVersionUp ? RESULT_TYPE.VERSION_UP : RESULT_TYPE.NOT_VERSION_UP);
	}

	/// <summary>
	/// 全テーブルをダウンロードして保存し、呼び出し元に応じたシーンへ進む
	/// </summary>
	public void StartDownloadAssetBundle(SceneManager.FROM_TYPE fromType)
	{
		if (isDownloading)
			return;
		isDownloading = true;
		StartCoroutine(ExecDownload(fromType));
	}

	IEnumerator ExecDownload(SceneManager.FROM_TYPE fromType)
	{
		var progressCanvas = new GameObject("ProgressCanvas").AddComponent<ProgressCanvas>();
		Directory.CreateDirectory(GetLocalFolder());

		var tableNames = GetAllTableNames();
		bool isAllSaved = true;
		for (int i = 0; i < tableNames.Count; i++)
		{
			progressCanvas.SetDescText(tableNames[i]);
			progressCanvas.SetPer((float)i / tableNames.Count);

			var www = new WWW(Define.SERVER_URL + tableNames[i] + TABLE_EXTENSION);
			yield return www;

			if (string.IsNullOrEmpty(www.error))
			{
				File.WriteAllBytes(GetLocalFolder() + tableNames[i] + TABLE_EXTENSION, www.bytes);
			}
			else
			{
				// 失敗したテーブルは次回の起動でもう一度取りに行く
				Debug.LogWarning("download failed: " + tableNames[i] + " " + www.error);
				isAllSaved = false;
			}
		}
		progressCanvas.SetPer(1f);

		// The version is saved only when every table was written, so a partial download leaves the
		// check reporting VERSION_UP next time.
		if (isAllSaved)
			SaveWrapper.SetInt(ASSET_VERSION_SAVE_KEY, serverAssetVersion);

		// 読み込み済みのマスターは破棄して、次に使う時に新しいテーブルを読ませる
		foreach (var tableName in tableNames)
		{
			// Manager objects are matched by name, e.g. a table type FooMasterTable matches an
			// object named FooMasterManager.
			var manager = GameObject.Find(tableName.Replace("MasterTable", "MasterManager"));
			if (manager != null)
				Destroy(manager);
		}

		progressCanvas.Hide();
		isDownloading = false;

		switch (fromType)
		{
			case SceneManager.FROM_TYPE.TITLE:
				// From the title, the push registration state chooses between the title scene and
				// the push registration scene.
				if (PushRegistManager.GetPushRegistState())
					Application.LoadLevel("title");
				else
					Application.LoadLevel("push_scene");
				break;
			default:
				// ステージを読み込み直す
				SceneManager.Instance.ExecSecneChange(SceneManager.FROM_TYPE.STAGE);
				break;
		}
	}

	/// <summary>
	/// テーブルを作って読み込む。ダウンロードしていないテーブルはアプリ同梱のものを読む
	/// </summary>
	public ScriptableObject LoadBundleDataForScriptableObject(string assetName)
	{
		// assetName must be the exact name of a type in this assembly; its reflected Import is
		// called with the table's All field and the CSV path.
		var type = typeof(AssetBundleManager).Assembly.GetType(assetName);
		var table = ScriptableObject.CreateInstance(type);

		string path = GetLocalFolder() + assetName + TABLE_EXTENSION;
		if (!File.Exists(path))
			path = AppDomain.CurrentDomain.BaseDirectory + TABLE_FOLDER + assetName + TABLE_EXTENSION;

		if (File.Exists(path))
			type.GetMethod("Import").Invoke(table, new object[] { type.GetField("All").GetValue(table), path });
		else
			Debug.LogWarning("table not found: " + assetName);

		return table;
	}

	string GetLocalFolder()
	{
		// TABLE_FOLDER ends with a slash, so the result can be joined to a file name by plain
		// concatenation.
		return Path.Combine(Application.persistentDataPath, TABLE_FOLDER);
	}

	/// <summary>
	/// 全テーブル名 (SOClassBase を継承したクラス)
	/// </summary>
	List<string> GetAllTableNames()
	{
		var names = new List<string>();
		foreach (var type in typeof(AssetBundleManager).Assembly.GetTypes())
		{
			if (type.BaseType != null && type.BaseType.IsGenericType && type.BaseType.GetGenericTypeDefinition() == typeof(SOClassBase<>))
				names.Add(type.Name);
		}
		// Ordinal sorting gives a fixed download order that depends on neither reflection order
		// nor culture.
		names.Sort(StringComparer.Ordinal);
		return names;
	}
}
