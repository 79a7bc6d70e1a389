using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// Places interface items down the right-hand sidebar of the game screen, spaced vertically, and
/// shows or hides them together.
/// </summary>
public class GameSidebarController : MonoBehaviour
{
	private const float SIDEITEM_HIDING_X = -150f; // X position items will spawn on, and return to when they're hidden
	private const float SIDEITEM_HIDING_Z = -150f; // items look terrible if they spin into view, so we use a Z value that's greater than the distance from the viewing camera
	private const float SIDEITEM_VISIBLE_X = 150f; // X position items will be at when they're fully visible
	private const float SIDEITEM_VISIBLE_Z = -225f; // Though the items are anchored to SidebarCamera pretty closely, some of them overlap the screen a little bit and need to be pulled back slightly

	private SubViewController subView;
	private List<HUDItem> sideItems;	// the list of anything that shows in the sidebar
	
	private float SIDE_ITEM_START_Y_POS = -355f; // how far from the top of the sidebar the next item will spawn
	private float SIDE_ITEM_Y_SPACING = 300f; // how much distance we'll put between sidebar items
	/// <summary>
	/// Decreases by SIDE_ITEM_Y_SPACING after each AddSideItem, so with the defaults items sit at
	/// -355, -655, -955 and so on.
	/// </summary>
	private float sideItemYPos = -355f;	// the running y position data for each item as we spawn it around the sidebar

	/// <summary>
	/// Clone the prefab GO, set it's parent to THIS and return it.
	/// </summary>
	/// <param name="prefab"></param>
	/// <returns></returns>
	private GameObject AddAndPosition(GameObject prefab)
	{
		GameObject item = Instantiate(prefab, Vector3.zero, Quaternion.identity);
		item.transform.parent = this.gameObject.transform;
		item.transform.position = this.gameObject.transform.position;
		return item;
	}

	/// <summary>
	/// Must be called before any add method, since it creates the item list. StartingY also becomes
	/// the base used by AddSideItemToIndex.
	/// </summary>
	public void Initialize(SubViewController subView, float StartingY = -355f)
	{
		sideItemYPos = StartingY;
		SIDE_ITEM_START_Y_POS = StartingY;
		
		this.subView = subView;
		sideItems = new List<HUDItem>();
		
		
	}
	
	// Init for custom features

	/// <summary>
	/// Build UI for an Accumulator with its base and decorations
	/// </summary>
	/// <returns>
	/// The accumulator with base and decor.
	/// </returns>
	/// <param name='accumulatorPrefab'>
	/// Accumulator with base UI prefab.
	/// </param>
	/// <param name='bundle'>Bundle.</param>
	/// <param name='accumulatorIconPrefabPath'>Accumulator icon prefab path.</param>
	/// <param name='meterEffectPrefabPath'>Meter effect prefab path.</param>
	/// <param name='buildCompleteCallback'>Build complete callback.</param>
	public IEnumerator BuildAccumulatorWithBaseAndDecor(GameObject accumulatorPrefab, string bundle, string accumulatorIconPrefabPath, string meterEffectPrefabPath, System.Action<GameObject> buildCompleteCallback = null)
	{
		// Add accumulator to side items
		GameObject sideItem = AddSideItem(accumulatorPrefab);

		// Get accumulator icon component
		AccumulatorIcon accumulatorIcon = sideItem.GetComponent<AccumulatorIcon>();
		if (accumulatorIcon != null) 
		{
			accumulatorIcon.ActiveCamera = CameraManager.GetInstance().ActiveCamera();

			// Load  accumulator and meter prefabs
			GameObject accumulatorIconPrefab = null;
			GameObject meterEffectPrefab = null;

			yield return AssetBundleManager.GetAssetsFromBundle<GameObject>(bundle, new List<string>{ accumulatorIconPrefabPath, meterEffectPrefabPath},
			delegate(List<GameObject> prefabs) {
				accumulatorIconPrefab = prefabs[0];
				meterEffectPrefab = prefabs[1];
			}
			);

			// Initialize if we have the prefabs
			if (accumulatorIconPrefab != null)
			{
				accumulatorIcon.Initialize(accumulatorIconPrefab, meterEffectPrefab);
			}
		}
		
		// Run callback if it exists
		if (buildCompleteCallback != null)
		{
			buildCompleteCallback(sideItem);
		}
	}

	// Adds a side item that takes any given prefab or prefab name
	public GameObject AddSideItem(GameObject prefab, string itemName = "", System.Action itemPressedCallback = null)
	{
		GameObject sideItem = null;
		
		// Spawned at the hiding position, so the hide call below has an on-screen starting point.
		sideItem = subView.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.TOP_RIGHT, new Vector3(SIDEITEM_HIDING_X, sideItemYPos, SIDEITEM_HIDING_Z));
		
		sideItem.name = itemName;

		HUDItem hudItem = sideItem.AddComponent<HUDItem>();
		hudItem.showingPosition = sideItem.transform.localPosition;
		// Showing and hiding positions are the same; the slide target when shown is
		// visiblePosition.
		hudItem.hidingPosition = hudItem.showingPosition;
		hudItem.visiblePosition = new Vector3(SIDEITEM_VISIBLE_X, sideItemYPos, SIDEITEM_VISIBLE_Z);
		// New items start hidden and only appear when ShowSideBar(true) is called.
		hudItem.Hide(null, 0.25f);
		subView.AddSubViewHUDItem(hudItem);
		
		ScalingButton button = sideItem.GetComponent<ScalingButton>();
		
		if ( (bool) button )
		{
			button.viewCamera = CameraManager.GetInstance().ActiveCamera();

			if (itemPressedCallback != null)
			{
				// The callback is wrapped, so callers never see the BaseButton argument.
				button.ButtonPressedEvent += delegate(BaseButton scale)
				{
					itemPressedCallback();
				};
			}
		}
		
		// Advances the running Y only after the item has been placed at the current slot.
		sideItemYPos -= SIDE_ITEM_Y_SPACING;
		
		sideItems.Add(hudItem);
		
		return sideItem;
	}

	// Adds a side item and insert at index location
	public GameObject AddSideItemToIndex(GameObject prefab, int index, string itemName = "", System.Action itemPressedCallback = null, bool isPrefab = true)
	{
		GameObject sideItem = null;
		
		if (isPrefab) {
			sideItem = subView.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.TOP_RIGHT, new Vector3(SIDEITEM_HIDING_X, sideItemYPos, SIDEITEM_HIDING_Z));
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
		sideItemYPos -= SIDE_ITEM_Y_SPACING;
		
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

	// Removes a side bar item
	public void RemoveSideItem(HUDItem sideItemToRemove)
	{
		// Sets the item's local position to the origin and removes the HUDItem component; the
		// GameObject itself stays.
		sideItems.Remove(sideItemToRemove);
		sideItemToRemove.transform.localPosition = new Vector3(0, 0, 0);
		HUDItem sideHUDItem = sideItemToRemove.GetComponent<HUDItem>();
		subView.RemoveSubViewHUDItem(sideHUDItem);
		Destroy(sideHUDItem);
	}
	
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
	}

	// Returns a GameObject from a SubView that contains the sidebar based on particular name
	public GameObject GetSideItemByName(string sideItemName)
	{
		// Matches on the GameObject name set through itemName. Throws when no item matches,
		// because Find returns null.
		return sideItems.Find(item => item.gameObject.name == sideItemName).gameObject;
	}

	// Returns an object or null from HUDItems that has a matching component
	public T GetSideItem<T>()
		where T:MonoBehaviour
	{
		// Returns the first item in insertion order that has a T component, or null if none does.
		IEnumerable<T> cs =
			from it in sideItems
			where it.gameObject.GetComponent<T>() != null
			select it.gameObject.GetComponent<T>();
		T c = cs.FirstOrDefault();
		
		return c;
	}

}
