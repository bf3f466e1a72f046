/*
 * Rebuilds a UI list from a JSON array. Each RenderList destroys the previous items, then
 * instantiates one prefab per element under this transform and lets it render its element.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ListBase : MonoBehaviour
{
	public GameObject itemPrefab;
	public JsonData listData;
	public List<ListItem> items;

	void Start()
	{
	}

	void Update()
	{
	}
	
	public void RenderList(JsonData _listData)
	{
		listData = _listData;
		
		// Items is null before the first render, so old items are only destroyed when a list
		// exists.
		if (items != null)
		{
			for (int i = 0; i < items.Count; i ++)
			{
				Destroy(items[i].gameObject);
			}
			items.Clear();
		}
		
		// With null data the old items are gone and the list stays empty.
		if (listData == null)
			return;
		
		items = new List<ListItem>();
		
		for (int i = 0; i < listData.Count; i ++)
		{
			ListItem item = Instantiate(itemPrefab).GetComponent<ListItem>();
			item.transform.SetParent(transform);
			// Resets scale after reparenting so each item keeps the prefab's size.
			item.transform.localScale = Vector3.one;
			item.RenderItem(listData[i]);
			items.Add(item);
			GUIManager.AttachUIAudio(item.gameObject);
		}
	}
	
	public void UpdateItemAt(int index, JsonData itemData)
	{
		// Re-renders one existing item in place; index must be within the current items.
		items[index].RenderItem(itemData);
	}
}
