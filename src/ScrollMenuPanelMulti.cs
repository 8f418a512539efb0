/*
 * Gives the scrolling menu several content nodes, each with its own item list. The lists in
 * menuItemObjListList line up by index with contentNodeObjList and are created once in Awake, so
 * contentNodeObjList has to be filled before then. Item methods take that index to pick the node
 * and list. The sort button cycles labels the same way as in the single-list panel.
 * SetGridLayoutCellSize lets one grid take its cell size from a different prefab.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollMenuPanelMulti : MenuPanel
{
	public GameObject scrollItemContainerPrefab;
	public ScrollRect scrollRect;
	public bool isCanScroll = true;
	public List<GameObject> contentNodeObjList = new List<GameObject>();
	private List<List<GameObject>> menuItemObjListList = new List<List<GameObject>>();
	public List<GridLayoutGroup> gridLayoutGroupList = new List<GridLayoutGroup>();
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

		if(scrollItemContainerPrefab != null) {
			foreach(GridLayoutGroup lg in gridLayoutGroupList) {
				lg.cellSize = scrollItemContainerPrefab.GetComponent<UnityEngine.RectTransform>().sizeDelta;
			}
		}

		// A content node added after Awake gets no item list, so using its index with
		// menuItemObjListList throws ArgumentOutOfRangeException.
		for (int i = 0; i < contentNodeObjList.Count; i++) {
			menuItemObjListList.Add(new List<GameObject>());
		}
	}

	public void CreateMenuItems(int createNum, int index = 0)
	{
		// Only an index that is too large is caught here, and it returns quietly. The other
		// index-taking item methods index the lists directly, with no check.
		if(index >= contentNodeObjList.Count) {
			return;
		}

		for (int i = 0; i < createNum; i++) {
			GameObject obj = Instantiate(scrollItemContainerPrefab);
			menuItemObjListList[index].Add(obj);

			var parentTrans = contentNodeObjList[index].transform;
			obj.transform.SetParent(parentTrans, false);
		}
	}

	/// <summary>
	/// The index comes first, so a caller who passes only a prefab has to give an index too.
	/// </summary>
	public GameObject CreateAndGetMenuItemFromPrefab(int index = 0, GameObject prefab = null)
	{
		if (prefab == null) {
			prefab = scrollItemContainerPrefab;
		}
		GameObject obj = Instantiate(prefab);
		menuItemObjListList[index].Add(obj);

		var parentTrans = contentNodeObjList[index].transform;
		obj.transform.SetParent(parentTrans, false);

		return obj;
	}

	public GameObject AddAndGetMenuItemFromGameObject(int index, GameObject menuItemObj)
	{
		menuItemObjListList[index].Add(menuItemObj);

		var parentTrans = contentNodeObjList[index].transform;
		menuItemObj.transform.SetParent(parentTrans, false);

		return menuItemObj;
	}

	public void DestroyMenuItems(int destroyNum, int index = 0)
	{
		if(index >= contentNodeObjList.Count) {
			return;
		}

		// Removes items from the front of the chosen list until destroyNum runs out or the list is
		// empty.
		for (; destroyNum > 0 && menuItemObjListList[index].Count > 0; --destroyNum) {
			Destroy(menuItemObjListList[index][0].gameObject);
			menuItemObjListList[index].RemoveAt(0);
		}
	}

	public List<GameObject> GetMenuItemObjList(int index)
	{
		return menuItemObjListList[index];
	}

	/// <summary>
	/// Builds a new list that joins every group in content-node order. Unlike GetMenuItemObjList,
	/// changing the result does not affect what the panel tracks.
	/// </summary>
	public List<GameObject> GetAllMenuItemObjList()
	{
		var ret = new List<GameObject>();
		foreach(var objList in menuItemObjListList) {
			ret.AddRange(objList);
		}
		return ret;
	}

	public void DeleteAllMenuItemObjs(int index)
	{
		foreach (GameObject obj in menuItemObjListList[index]) {
			Destroy(obj);
		}

		menuItemObjListList[index].Clear();
	}

	public void DeleteAllMenuItemObjs()
	{
		// Each inner list is cleared rather than removed, so every index stays valid for later
		// item calls.
		for(int j = 0 ; j < menuItemObjListList.Count ; j++)
		{
			var itemObjList = menuItemObjListList[j];
			for (int i = 0; i < itemObjList.Count; i++)
			{
				GameObject obj = itemObjList[i];
				Destroy(obj);
			}
			menuItemObjListList[j].Clear();
		}
	}

	public void OnSortButtonClick()
	{
		++sortButtonIndex;
		// Wraps like the single panel: with two labels, index 1 advances to 2 and becomes 0.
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
		// A default index beyond the labels falls back to 0.
		sortButtonIndex = sortButtonTextList.Count <= defaultIndex ? 0 : defaultIndex;

		SetSortButtonText(sortButtonIndex);
	}

	private void SetSortButtonText(int index)
	{
		if(sortButtonTextList.Count > index) {
			sortButtonText.text = sortButtonTextList[index];
		}
	}

	public int GetSortButtonIndex()
	{
		return sortButtonIndex;
	}

	public void SetGridLayoutCellSize(int index, GameObject prefab)
	{
		// An index with no matching grid is ignored.
		if(gridLayoutGroupList.Count <= index) {
			return;
		}

		gridLayoutGroupList[index].cellSize = prefab.GetComponent<UnityEngine.RectTransform>().sizeDelta;
	}
}
