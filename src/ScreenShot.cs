/*
 * Saves screenshots to fixed files under persistentDataPath and passes the path to a callback, or
 * null on timeout, through coroutines on a lazily created singleton that survives scene loads.
 * Each capture first deletes the previous file and waits until it is gone, so the later existence
 * check can only find the new image. Full-screen captures go through
 * Application.CaptureScreenshot, while rectangle captures read the pixels and write the PNG
 * directly.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System;

public class ScreenShot : MonoBehaviour {

	private static ScreenShot _instance;

	private string fileNameNormal = "screenShotNormal.png";
	private string fileNameRect = "screenShotRect.png";

	public static ScreenShot Instance {
		get {
			if (_instance == null) {
				GameObject gameObj = new GameObject ("ScreenShot");
				_instance = gameObj.AddComponent<ScreenShot> ();
				GameObject.DontDestroyOnLoad (_instance.gameObject);
			}
			return _instance;
		}
	}

	/// <summary>
	/// スクリーンショットを撮る
	/// </summary>
	/// <param name="callback">Callback with the saved path.</param>
	public void Take(Action<String> callback)
	{
		StartCoroutine (_takePicture(path=>{
			callback(path);
		}));
	}
		
	//invoke action and delete screenShot.png and save it
	IEnumerator _takePicture(Action<string> callback) {
		string screenShotPath = _getNormalScreenShotPath();
		File.Delete(screenShotPath);

		while(true)
		{
			if (!File.Exists(screenShotPath)) {
				break;
			}
			yield return null;
		}

		// Only the file name is passed here; the poll below looks for the file under
		// persistentDataPath and gives up after 3 seconds of summed deltaTime, calling back with
		// null.
		Application.CaptureScreenshot(fileNameNormal);

		float timer = 0;
		while(true)
		{
			if (File.Exists(screenShotPath)) {
				callback (screenShotPath);
				break;
			}
			timer += Time.deltaTime;
			if (timer > 3) {
				callback(null);
				break;
			}
			yield return null;
		}
	}

	//指定した範囲のスクリーンショットを撮る
	public void TakeRect(Rect rect, Action<string> callback) {
		StartCoroutine (_takeRect(rect, (path)=>{
			Debug.Log("path:"+path);
			callback(path);
		}));
	}

	//invoke action and delete rectScreenShot.png and save it
	IEnumerator _takeRect(Rect rect, Action<string> callback) {
		// ReadPixels has to run after the frame is rendered, so the copy waits for the end of the
		// frame.
		yield return new WaitForEndOfFrame();
		Texture2D tex = new Texture2D ((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
		tex.ReadPixels (rect, 0, 0);
		tex.Apply ();

		byte[] pngData = tex.EncodeToPNG();
		Destroy(tex);

		string screenShotPath = _getRectScreenShotPath();
		File.Delete(screenShotPath);
		while(true)
		{
			if (!File.Exists(screenShotPath)) {
				break;
			}
			yield return null;
		}
		File.WriteAllBytes(screenShotPath, pngData);

		float timer = 0;
		while(true)
		{
			if (File.Exists(screenShotPath)) {
				callback(screenShotPath);
				break;
			}
			timer += Time.deltaTime;
			// The write above is synchronous, so this short 0.5-second poll normally succeeds on
			// its first check.
			if (timer > 0.5f) {
				callback(null);
				break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// 現在のスクリーンショットのパスを返す
	/// </summary>
	/// <returns>The normal screen shot path.</returns>
	private string _getNormalScreenShotPath(){
		return Application.persistentDataPath + "/" + fileNameNormal;
	}

	/// <summary>
	/// 現在のエリアのスクリーンショットパスを返す
	/// </summary>
	/// <returns>The rect screen shot path.</returns>
	private string _getRectScreenShotPath(){
		return Application.persistentDataPath + "/" + fileNameRect;
	}
}
