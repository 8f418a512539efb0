/*
 * Adds a title-scene debug menu with scene jumps, a switch that turns debug mode off globally, a
 * hide button and a save-data move. Unlike the other panels, it reads Define.DEBUG_MODE directly,
 * so it stops drawing as soon as that flag is cleared.
 */
using UnityEngine;

public class TitleDebugManager : MonoBehaviour {
	private void Start() {
		if (!Define.DEBUG_MODE) {
			Destroy(gameObject);
			return;
		}
	}

	public void OnGUI() {
		if (!Define.DEBUG_MODE) {
			return;
		}
		int startX = 10;
		int startY = 10;
		int height = Screen.height / 20;
		int marginHeight = height + 5;
		int width = Screen.width / 2;
		int cnt = 1;

		if (GUI.Button(new Rect(startX, startY + cnt++ * marginHeight, width, height), "stage")) {
			Application.LoadLevel("stage");
		}
		if (GUI.Button(new Rect(startX, startY + cnt++ * marginHeight, width, height), "story")) {
			Application.LoadLevel("story");
		}
		if (GUI.Button(new Rect(startX, startY + cnt++ * marginHeight, width, height), "test")) {
			Application.LoadLevel("test");
		}
		cnt++;

		if (GUI.Button(new Rect(startX, startY + cnt++ * marginHeight, width, height), "Disable Debug Mode")) {
			// This also turns off Unity logging. Other debug managers read the flag when they are
			// created, so they disappear once a new scene loads.
			Define.DEBUG_MODE = false;
			Debug.logger.logEnabled = false;
		}
		cnt++;

		if (GUI.Button(new Rect(startX, startY + cnt++ * marginHeight, width, height), "Hide Debug Menu")) {
			Destroy(this.gameObject);
		}
		cnt++;

		cnt++;

		if (GUI.Button(new Rect(startX, startY + cnt++ * marginHeight, width, height), "Move SaveData Dir")) {
			// The data is moved only after Yes is chosen; the title scene then reloads.
			Dialog.ShowSelectDialog("旧セーブデータを新セーブデータに移行しますか？", "Yes", "NO",
				result => {
					if (result) {
						EasySaveHelper.Instance.DebugMoveSaveData(string.Empty, "es2/");
						Dialog.ShowTitleDialog("完了");
						Application.LoadLevel("title");
					}
				}
			);
		}
	}
}
