/*
 * Manages a scrolling list of menu items parented under contentNodeObj. menuItemObjList tracks
 * them so they can be counted, removed oldest first or all destroyed. Awake applies the scroll
 * setting and sizes grid cells from the item prefab. A sort button cycles through labels:
 * SetSortButtonData stores the labels and a start index, and each click advances the index,
 * reports it to onSortButtonClickCallback and updates the label.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ScrollMenuPanel : MenuPanel
{
	public GameObject scrollItemContainerPrefab;
	public ScrollRect scrollRect;
	public GridLayoutGroup gridLayoutGroup;
	public bool isCanScroll = true;
	private List<GameObject> menuItemObjList = new List<GameObject>();
	public Action<int> onSortButtonClickCallback;
	private int sortButtonIndex;
	private List<string> sortButtonTextList = new List<string>();
	private Text sortButtonText;

	private void Awake()
	{
		base.Awake();

		if (scrollRect != null) {
			scrollRect.vertical = this.isCanScroll;
		}

		if(gridLayoutGroup != null && scrollItemContainerPrefab != null) {
			// The prefab's RectTransform sizeDelta becomes the grid's cell size, so every cell
			// matches the item prefab's size.
			gridLayoutGroup.cellSize = scrollItemContainerPrefab.GetComponent<UnityEngine.RectTransform>().sizeDelta;
		}

	}

	public void CreateMenuItems(int createNum)
	{
		for (int i = 0; i < createNum; i++) {
			GameObject obj = Instantiate(scrollItemContainerPrefab);
			obj.transform.SetParent(contentNodeObj.transform, false);
			menuItemObjList.Add(obj);
		}
	}

	public void DestroyMenuItems(int destroyNum)
	{
		// Items are removed from the front of the list. A destroyNum larger than the count just
		// empties the list, and zero or a negative value removes nothing.
		for (; destroyNum > 0 && menuItemObjList.Count > 0; --destroyNum) {
			Destroy(menuItemObjList[0].gameObject);
			menuItemObjList.RemoveAt(0);
		}
	}

	public GameObject CreateAndGetMenuItemFromPrefab(GameObject prefab = null)
	{
		if (prefab == null) {
			prefab = scrollItemContainerPrefab;
		}
		GameObject obj = Instantiate(prefab);
		obj.transform.SetParent(contentNodeObj.transform, false);
		menuItemObjList.Add(obj);

		return obj;
	}

	public GameObject AddAndGetMenuItemFromGameObject(GameObject menuItemObj)
	{
		menuItemObj.transform.SetParent(contentNodeObj.transform, false);
		menuItemObjList.Add(menuItemObj);

		return menuItemObj;
	}

	public List<GameObject> GetMenuItemObjList()
	{
		// This returns the panel's own list rather than a copy, so a caller's changes alter what
		// the panel tracks.
		return menuItemObjList;
	}

	public int GetMenuItemObjCount()
	{
		return menuItemObjList.Count;
	}

	public void DeleteAllMenuItemObjs()
	{
		foreach (GameObject obj in menuItemObjList) {
			Destroy(obj);
		}

		menuItemObjList.Clear();
	}

	public void OnSortButtonClick()
	{
		// Advances and wraps. With three labels, index 2 becomes 3 and then 0. With no labels the
		// index stays at 0.
		++sortButtonIndex;
		if (sortButtonIndex >= sortButtonTextList.Count) {
			sortButtonIndex = 0;
		}

		if (onSortButtonClickCallback != null) {
			onSortButtonClickCallback(sortButtonIndex);
		}

		SetSortButtonText(sortButtonIndex);
	}

	public void SetSortButtonData(List<string> textList, int defaultIndex = 0)
	{
		sortButtonTextList = textList;
		// A default index past the end falls back to 0; with two labels, a default of 5 gives 0.
		sortButtonIndex = sortButtonTextList.Count <= defaultIndex ? 0 : defaultIndex;

		SetSortButtonText(sortButtonIndex);
	}

	private void SetSortButtonText(int index)
	{
		// An index with no matching label leaves the current text unchanged.
		if(sortButtonTextList.Count > index) {
			sortButtonText.text = sortButtonTextList[index];
		}
	}

	public int GetSortButtonIndex()
	{
		return sortButtonIndex;
	}
}
