using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// Places interface items down the left-hand sidebar of meta screens, plus a separate row of top
/// items, and shows or hides them together.
/// </summary>
public class MetaSidebarController : MonoBehaviour
{
	private const float SIDEITEM_HIDING_X = 150f; // X position items will spawn on and return to when they're hidden
	private const float SIDEITEM_HIDING_Z = -150f; // items look terrible if they spin into view, so we use a Z value that's greater than the distance from the viewing camera
	private const float SIDEITEM_VISIBLE_X = -140f; // X position items will be at when they're fully visible
	private const float SIDEITEM_VISIBLE_Z = -150f; // Though the items are anchored to SidebarCamera pretty closely, some of them overlap the screen a little bit and need to be pulled back slightly

	private SubViewController subView;
	private List<HUDItem> sideItems;	// the list of anything that shows in the sidebar
	private List<HUDItem> topItems; // top row items that show up at the top
	
	private float SIDE_ITEM_START_Y_POS = -355f; // how far from the top of the sidebar the next item will spawn
	private float SIDE_ITEM_Y_SPACING = 300f; // how much distance we'll put between sidebar items
	private float sideItemYPos = -355f;	// the running y position data for each item as we spawn it around the sidebar


	/// <summary>
	/// Must be called before any add method, since it creates both item lists and sets the start Y
	/// and spacing.
	/// </summary>
	public void Initialize(SubViewController subview, float StartingY = -355f, float spacing = 300)
	{
		subView = subview;
		sideItems = new List<HUDItem>();
		topItems = new List<HUDItem>();
		SIDE_ITEM_START_Y_POS = StartingY;
		sideItemYPos = SIDE_ITEM_START_Y_POS;
		SIDE_ITEM_Y_SPACING = spacing;
	}

	// Adds a side item below the ones already added
	public GameObject AddSideItem(GameObject prefab, string itemName = "", System.Action itemPressedCallback = null, bool isPrefab = true)
	{

		GameObject sideItem = null;

		if (isPrefab) {
			// Items are anchored TOP_LEFT and slide from a positive hiding X to a negative visible
			// X, mirroring the game sidebar.
			sideItem = subView.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.TOP_LEFT, new Vector3(SIDEITEM_HIDING_X, sideItemYPos, SIDEITEM_HIDING_Z));
		}
		else {
			sideItem = prefab;
			sideItem.transform.localPosition = new Vector3(SIDEITEM_HIDING_X, sideItemYPos, SIDEITEM_HIDING_Z);
		}
		// The slot comes from the count before this item is added. With defaults, the first item
		// goes to -355 and the second to -655. The instance itself was spawned at the previous
		// running Y.
		sideItemYPos = SIDE_ITEM_START_Y_POS - (SIDE_ITEM_Y_SPACING * sideItems.Count);
		sideItem.name = itemName;

		HUDItem hudItem = sideItem.AddComponent<HUDItem>();
		hudItem.showingPosition = new Vector3(sideItem.transform.localPosition.x, sideItemYPos, SIDEITEM_VISIBLE_Z);
		hudItem.hidingPosition = hudItem.showingPosition;
		hudItem.visiblePosition = new Vector3(SIDEITEM_VISIBLE_X, sideItemYPos, SIDEITEM_VISIBLE_Z);
		hudItem.Hide(null, 0.25f);
		subView.AddSubViewHUDItem(hudItem);
		
		ScalingButton button = sideItem.GetComponent<ScalingButton>();
		
		if ( (bool) button )
		{
			button.viewCamera = CameraManager.GetInstance().ActiveCamera();

			if (itemPressedCallback != null)
			{
				button.ButtonPressedEvent += delegate(BaseButton scale)
				{
					itemPressedCallback();
				};
			}
		}
		
		sideItems.Add(hudItem);
		
		return sideItem;

	}

	// Adds a side item and insert at index location
	public GameObject AddSideItemToIndex(GameObject prefab, int index, string itemName = "", System.Action itemPressedCallback = null, bool isPrefab = true)
	{
		GameObject sideItem = null;
		
		if (isPrefab) {
			sideItem = subView.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.TOP_LEFT, new Vector3(SIDEITEM_HIDING_X, sideItemYPos, SIDEITEM_HIDING_Z));
		}
		else {
			sideItem = prefab;
			sideItem.transform.localPosition = new Vector3(SIDEITEM_HIDING_X, sideItemYPos, SIDEITEM_HIDING_Z);
		}
		
		sideItem.name = itemName;

		// Reset y position and add incremental spacing for each index
		sideItemYPos = SIDE_ITEM_START_Y_POS - (SIDE_ITEM_Y_SPACING * index);

		HUDItem hudItem = sideItem.AddComponent<HUDItem>();
		hudItem.showingPosition = new Vector3(sideItem.transform.localPosition.x, sideItemYPos, SIDEITEM_VISIBLE_Z);
		hudItem.hidingPosition = hudItem.showingPosition;
		hudItem.visiblePosition = new Vector3(SIDEITEM_VISIBLE_X, sideItemYPos, SIDEITEM_VISIBLE_Z);
		subView.AddSubViewHUDItem(hudItem);
		
		ScalingButton button = sideItem.GetComponent<ScalingButton>();
		
		if ( (bool) button )
		{
			button.viewCamera = CameraManager.GetInstance().ActiveCamera();

			if (itemPressedCallback != null)
			{
				button.ButtonPressedEvent += delegate(BaseButton scale)
				{
					itemPressedCallback();
				};
			}
		}
		
		sideItems.Add(hudItem);
		
		return sideItem;
	}

	// Adds a top item to the top group of meta sidebar UI items and positions it to either a default token position
	// or a specified positio and adds a callback button.
	public GameObject AddTopItem(GameObject prefab, string itemName = "", System.Action itemPressedCallback = null, bool isPrefab = true, Vector3 visiblePos = default(Vector3))
	{
		GameObject topItem = null;
		
		if (isPrefab) {
			topItem = subView.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.TOP_CENTER, new Vector3(0f, 0f, 0f));
		}
		else {
			topItem = prefab;
			topItem.transform.localPosition = new Vector3(0f, 0f, 0f);
		}
		// Activated before being positioned and hidden, so inactive instances passed with isPrefab
		// false also take part.
		topItem.SetActive(true);
		topItem.name = itemName;
		
		// Unlike side items, the prefab must already carry a HUDItem; none is added here.
		HUDItem hudItem = topItem.GetComponent<HUDItem>();
		hudItem.showingPosition = new Vector3(0f, 400f, -10f);
		hudItem.hidingPosition = hudItem.showingPosition;

		if (visiblePos != default(Vector3)) 
		{
			hudItem.visiblePosition = visiblePos;
		}
		else {
			hudItem.visiblePosition = new Vector3(0f, -227f, -10f);
		}
		
		hudItem.Hide(null, 0.25f);
		subView.AddSubViewHUDItem(hudItem);
		
		ScalingButton button = topItem.GetComponent<ScalingButton>();
		
		if ( (bool) button )
		{
			button.viewCamera = CameraManager.GetInstance().ActiveCamera();

			if (itemPressedCallback != null)
			{
				button.ButtonPressedEvent += delegate(BaseButton scale)
				{
					itemPressedCallback();
				};
			}
		}
		
		topItems.Add(hudItem);
		
		return topItem;
			
	}
	
	/// <summary>
	/// Shows or hides both the side items and the top items.
	/// </summary>
	public void ShowSideBar(bool show)
	{
		foreach (HUDItem sideItemHUDItem in sideItems)
		{
			if (show)
			{
				sideItemHUDItem.Show(0.25f);
			}
			else {
				sideItemHUDItem.Hide(null, 0.25f);
			}
		}

		// top bar items
		foreach (HUDItem topItemHUDItem in topItems)
		{
			if (show)
			{
				topItemHUDItem.Show(0.25f);
			}
			else {
				topItemHUDItem.Hide(null, 0.25f);
			}
		}
	}

	// Returns an object or null from HUDItems that has a matching component
	public T GetSideItem<T>()
		where T:MonoBehaviour
	{
		IEnumerable<T> cs =
			from it in sideItems
			where it.gameObject.GetComponent<T>() != null
			select it.gameObject.GetComponent<T>();
		T c = cs.FirstOrDefault();
		
		return c;
	}

}
