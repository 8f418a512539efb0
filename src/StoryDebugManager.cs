/*
 * Adds a story debug panel. It steps through story ids taken from the story condition master,
 * plays the selected story, and offers shortcuts for text speed, ending the story and jumping to
 * the stage scene. The arrow keys repeat the selector every 0.05 seconds while held.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StoryDebugManager : MonoBehaviour {
	private bool DebugMode = Define.DEBUG_MODE;
	private List<int> storyIdList = new List<int>();
	private int storyId = 1;

	private float timer = 0;

	private void Start() {
		if (!DebugMode) {
			Destroy(gameObject);
			return;
		}

		foreach (var master in StoryConditionMasterManager.Instance.GetAll()) {
			this.storyIdList.Add(master.story_id);
		}
		// The selection starts at the story that is currently playing.
		this.storyId = SceneManager.Instance.GetPlayingStoryId();
	}

	private void Update() {
		if (!DebugMode) {
			return;
		}
		// While the cooldown runs, key input is ignored. Holding both arrows steps back and then
		// forward within the same frame.
		if (this.timer > 0) {
			this.timer -= Time.deltaTime;
			return;
		}
		if (Input.GetKey(KeyCode.LeftArrow)) {
			this.BackStoryId();
			this.timer = 0.05f;
		}
		if (Input.GetKey(KeyCode.RightArrow)) {
			this.ProgressStoryId();
			this.timer = 0.05f;
		}
	}

	public void OnGUI() {
		if (!DebugMode) {
			return;
		}
		int startX = 10;
		int startY = 10;
		int height = Screen.height / 25;
		int marginHeight = height + 2;
		int width = Screen.width / 4;
		int cnt = 1;

		// The selector row starts at row 1, so row 0 is left blank.
		if (GUI.Button(new Rect(startX, startY + cnt * marginHeight, width / 5, height), "<<")) {
			this.BackStoryId();
		}
		if (GUI.Button(new Rect(startX + width / 5, startY + cnt * marginHeight, width / 5 * 3, height), "Play " + this.storyId.ToString())) {
			SceneManager.Instance.DebugPlayStory(this.storyId);
		}
		if (GUI.Button(new Rect(startX + width / 5 * 4, startY + cnt * marginHeight, width / 5, height), ">>")) {
			this.ProgressStoryId();
		}
		cnt++;

		if (GUI.Button(new Rect(startX, startY + cnt++ * marginHeight, width, height), "Text Speed Max")) {
			FindObjectOfType<StoryManager>().textDispSec = 0;
		}
		if (GUI.Button(new Rect(startX, startY + cnt++ * marginHeight, width, height), "Skip to End")) {
			// Setting the state directly jumps the story manager to its scene-change state.
			FindObjectOfType<StoryManager>().state = StoryManager.STATE.SCENE_CHANGE;
		}
		if (GUI.Button(new Rect(startX, startY + cnt++ * marginHeight, width, height), "Go to Stage")) {
			Application.LoadLevel("stage");
		}
		if (GUI.Button(new Rect(startX, startY + cnt++ * marginHeight, width, height), "Hide")) {
			this.DebugMode = false;
		}
	}

	private void BackStoryId() {
		int currentIndex = this.storyIdList.IndexOf(this.storyId);
		// An id not in the list (-1) wraps to the last entry too.
		if (currentIndex > 0) {
			currentIndex--;
		} else {
			currentIndex = this.storyIdList.Count - 1;
		}
		this.storyId = this.storyIdList[currentIndex];
	}

	private void ProgressStoryId() {
		// An id missing from the list gives -1, and stepping forward from -1 lands on the first
		// entry.
		int currentIndex = this.storyIdList.IndexOf(this.storyId);
		if (currentIndex + 1 < this.storyIdList.Count) {
			currentIndex++;
		} else {
			currentIndex = 0;
		}
		this.storyId = this.storyIdList[currentIndex];
	}
}
