/*
 * Builds a scrolling list of prefab instances on a Slider, keeping at most twelve objects alive
 * and reusing them as the content moves. A subclass gives the layout through the protected
 * setters: column width, row height, entry count and objects per line across the non-scrolling
 * axis. It also gives card data: a default bundle name and asset path, plus per-index overrides.
 * It then fills each object for its data index in DecorateIndex. coBuildSlider runs from Awake or
 * ReloadSliderArea; it clears old objects, calls the two setup hooks, sizes the slider's travel
 * bounds from the content size, loads prefabs through AssetBundleManager with a cache, and places
 * and decorates each instance. Each slider move calls HandleCardRecycling, which moves objects
 * that left the collider's screen area to the other end of the linked list and shifts the shared
 * low/high index window to match.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
  This script will create a UI Scroll View with pooling using game objects supplied for each index.

  The secret sauce of the SliderArea is that it's generic and just creates any GameObjects passed in.
*/

public abstract class GameObjectSliderArea : MonoBehaviour
{
	/// <summary>
	/// When false, Awake only disables sliding, and nothing is built until ReloadSliderArea is
	/// called.
	/// </summary>
	[SerializeField] private bool m_isBuiltOnAwake = true;

	/// <summary>
	/// If left unassigned, Awake looks it up as the Slider component on a child object named
	/// "Slider".
	/// </summary>
	[SerializeField] private Slider m_slider;
	/// <summary>
	/// After each build this layer is applied recursively to the slider's UI transform and all
	/// created objects.
	/// </summary>
	[SerializeField] private int m_createdObjectLayer;

	/// <summary>
	/// The base SetupLayoutConfig resets the layout values at the start of every build, so
	/// subclasses must set them in an override of it or in SetupDisplayObjectConfig, which runs
	/// afterwards.
	/// </summary>
	protected bool IsBuiltOnAwake									{set{m_isBuiltOnAwake = value;}}
	protected int ColumnWidth										{set{m_columnWidth = value;}}
	protected int RowHeight	   										{set{m_rowHeight = value;}}
	protected int NumObjectDataEntries								{get{return m_numObjectDataEntries;} set{m_numObjectDataEntries = value;}}

	/// <summary>
	/// For example, 3 in a horizontal slider stacks three objects in each column, and the list
	/// scrolls column by column.
	/// </summary>
	protected int NumObjectsInStaticDirection	   					{set{m_numObjectsInStaticDirection = value;}}
	/// <summary>
	/// Gives the bundle, asset path and anchor for every index; any field that SpecificCardData
	/// sets to non-null replaces it for that index.
	/// </summary>
	protected SliderAreaGameObjectData DefaultCardData 				{set{m_defaultCardData = value;}}
	protected Dictionary<int, SliderAreaGameObjectData> SpecificCardData 	{set{m_specificCardData = value;}}

	/// <summary>
	/// Caps the number of live objects; larger data sets reuse these same objects as the list
	/// scrolls.
	/// </summary>
	const int const_MIN_NUM_OBJS_FOR_RECYCLE = 12;

	private int m_columnWidth;
	private int m_rowHeight; // Height of each row

	private int m_numObjectDataEntries; // the size of the array of data to construct the view from

	private int m_numObjectsInStaticDirection = 1; // number of objects to create linearly in a static direction

	private SliderAreaGameObjectData m_defaultCardData;
	private Dictionary<int, SliderAreaGameObjectData> m_specificCardData = new Dictionary<int, SliderAreaGameObjectData>();

	private Vector3 m_sliderOriginalPos;

	/// <summary>
	/// Together with m_highestRecycleDataIndex, this is the inclusive range of data indices held by
	/// m_objectList from First to Last. While scrolling, the range can drop below 0 or pass the
	/// entry count, and the objects at those indices are hidden.
	/// </summary>
	private int m_lowestRecycleDataIndex;
	private int m_highestRecycleDataIndex = 11;
	/// <summary>
	/// Node order always follows data index order, which lets recycling take from one end and add
	/// at the other.
	/// </summary>
	private LinkedList<GameObject> m_objectList = new LinkedList<GameObject>();

	/// <summary>
	/// Screen bounds of the first created object, used as the size of every object in the recycling
	/// edge tests.
	/// </summary>
	private Bounds m_objScreenBounds = new Bounds();

	/// <summary>
	/// Loaded prefabs keyed "bundle:assetPath", so indices sharing a prefab load it once; the cache
	/// is not cleared on rebuild.
	/// </summary>
	private Dictionary<string, GameObject> m_cachedCardPrefabDict = new Dictionary<string, GameObject>();	

	protected virtual void Awake()
	{
		if (null == m_slider)
		{
		  	GameObject child = GameObjectUtils.GetChildGameObjectByName(gameObject, "Slider");
			if (null != child)
			{
				m_slider = child.GetComponent<Slider>();
			}

			if (null == m_slider)
			{
				PSLog.LogError(this, "No Slider found on this SliderArea named: \"" + name + "\".");
			}
		}

		// Remembered so each build can put the slider back where the scene placed it.
		m_sliderOriginalPos = m_slider.transform.localPosition;

		// Subscribed once per component; of these handlers, only the moving handler does work
		// here, and end-drag is left for subclasses to override.
		m_slider.notDraggingEvent += OnSliderNotDragging;
		m_slider.draggingEvent += OnSliderDragging;
		m_slider.endDragEvent += OnSliderEndDrag;
		m_slider.OnSliderMovingEvent += OnSliderMovingHandler;

		if (m_isBuiltOnAwake)
		{
			StartCoroutine(coBuildSlider());
		}
		else
		{
			SetSliderEnabled(false);
		}

	}
	
	/// <summary>
	/// Rebuilds everything with freshly gathered config, for example after a subclass changes its
	/// data.
	/// </summary>
	public void ReloadSliderArea()
	{
		StartCoroutine(coBuildSlider());
	}
	
	private IEnumerator coBuildSlider()
	{
		// Sliding stays off while the list is incomplete, so no recycling runs against a partial
		// list.
		SetSliderEnabled(false);

		DestroyAllObjects();
		SetupLayoutConfig();
		// Runs after the layout reset, so values set here survive into GetContentDimensions below.
		SetupDisplayObjectConfig();

		Vector2 contentDimensions = GetContentDimensions();

		CheckSliderOnlyEnabledInOneDir();

		// If the content fits inside the collider (extents times two), the bounds are zero and the
		// content cannot move. Otherwise the travel is the content size minus the collider size:
		// content 1200 wide in a 400 wide collider gives 800.
		if (m_slider.horizontalEnabled)
		{
			if (contentDimensions.x <= m_slider.SliderCollider.bounds.extents.x * 2)
			{
				m_slider.SetUIAnchorPosition(new Vector3(0,0,0));
				m_slider.SetUIBounds(0, 0, 0, 0);		
			}
			else
			{
				m_slider.SetUIAnchorPosition(new Vector3(0,0,0));
				m_slider.SetUIBounds(0, 0, contentDimensions.x - m_slider.SliderCollider.bounds.extents.x * 2, contentDimensions.y - m_slider.SliderCollider.bounds.extents.y * 2);		
			}
		}
		else
		{
			if (contentDimensions.y <= m_slider.SliderCollider.bounds.extents.y * 2)
			{
				m_slider.SetUIAnchorPosition(new Vector3(0,0,0));			
				m_slider.SetUIBounds(0, 0, 0, 0);		
			}
			else
			{
				m_slider.SetUIAnchorPosition(new Vector3(0,0,0));
				m_slider.SetUIBounds(0, 0, contentDimensions.x - m_slider.SliderCollider.bounds.extents.x * 2, contentDimensions.y - m_slider.SliderCollider.bounds.extents.y * 2);		
			}
		}

		m_slider.ResetUIPosToStart();

		//restore the slider's original position
		m_slider.transform.localPosition = m_sliderOriginalPos;

		// Create up to const_MIN_NUM_OBJS_FOR_RECYCLE 'number' of objects
		int numObjectsToCreate = Mathf.Min(m_numObjectDataEntries, const_MIN_NUM_OBJS_FOR_RECYCLE);

		m_lowestRecycleDataIndex = 0;
		m_highestRecycleDataIndex = numObjectsToCreate - 1; // index is inclusive so -1 from count

		for (int i = 0; i < numObjectsToCreate; i++) 
		{		
			// On a cache miss, the load coroutine is awaited and its callback stores the prefab,
			// so the second lookup below can find it.
			GameObject objPrefab = TryGetCachedCardPrefabForIndex(i);
			if (null == objPrefab)
			{
				yield return StartCoroutine(GetCardPrefabForIndex(i, 
                    delegate(GameObject loadedObj)
					{
						// The loop stays suspended on this load, so the callback sees the current
						// value of i.
						string cacheKey = GetCachedPrefabKeyForIndex(i);
						// Null results and keys already present are not stored; a failed load
						// leaves objPrefab null and the index is logged and skipped.
						if (null != cacheKey && null != loadedObj && !m_cachedCardPrefabDict.ContainsKey(cacheKey))
						{
							m_cachedCardPrefabDict.Add(cacheKey, loadedObj);
						}
					}));
				
				objPrefab = TryGetCachedCardPrefabForIndex(i);
			}

			if (null != objPrefab)
			{
				GameObject obj = Instantiate(objPrefab);		
			  	obj.transform.parent = m_slider.GetUITransform();
	
				// Set position based on index
				obj.transform.localPosition = GetPositionForIndex(i);
	
				// Add to list
				m_objectList.AddLast(obj);
				
				// Decorate it with anyone subscribing
				DecorateIndex(i, obj);
			}
			else
			{
				PSLog.LogError(this, "Can't get prefab for index: " + i);
			}
			
			// Pause every so often to allow the scrollbox to appear as built in small chunks
			if (0 == i % 10)
			{
				yield return null;
			}
		}
		
		CameraUtils.SetLayerRecursively(m_slider.GetUITransform().gameObject, m_createdObjectLayer);

		//if we have any objects, set the slider based on whether the content dimensions exceed the slider's bounds
		if (numObjectsToCreate > 0)
		{
			// Only the first object is measured; HandleCardRecycling assumes all objects share its
			// size.
			m_objScreenBounds = GameObjectUtils.GetObjectScreenRenderBounds(m_objectList.First.Value);
			
			// Same fit test as the bounds setup: sliding is enabled only when the content is
			// larger than the collider on the scrolling axis.
			if (m_slider.horizontalEnabled)
			{
				if (contentDimensions.x <= m_slider.SliderCollider.bounds.extents.x * 2)
				{
					SetSliderEnabled(false);
				}	
				else
				{
					SetSliderEnabled(true);
				}
			}
			else
			{
				if (contentDimensions.y <= m_slider.SliderCollider.bounds.extents.y * 2)
				{
					SetSliderEnabled(false);
				}	
				else
				{
					SetSliderEnabled(true);
				}
			}	
		}
		else
		{
			SetSliderEnabled(false);
		}
	}

	/// <summary>
	/// Hooks for subclasses: the first gives card data and entry count, and the second fills an
	/// object for a data index. DecorateIndex is called at build, on each recycle into range, and
	/// by RedecorateShownObjects.
	/// </summary>
	protected abstract void SetupDisplayObjectConfig();
	protected abstract void DecorateIndex(int index, GameObject go);
	
	/// <summary>
	/// The static axis is count times cell size; the scrolling axis is ceil(entries / count) times
	/// cell size. Vertical example with 10 entries, 3 per row and rows 100 high: 10/3 = 3,
	/// remainder 1, so 4 rows give a height of 400 and a width of 3 columns.
	/// </summary>
	private Vector2 GetContentDimensions()
	{
		Vector2 contentDimensions = new Vector2();

		CheckSliderOnlyEnabledInOneDir();

		if (m_slider.horizontalEnabled)
		{
			contentDimensions.y = m_numObjectsInStaticDirection * m_rowHeight;

			if (1 == m_numObjectsInStaticDirection)
			{
				contentDimensions.x = m_numObjectDataEntries * m_columnWidth;
			}
			else
			{
				int totalRowsInDataset = m_numObjectDataEntries / m_numObjectsInStaticDirection;
				totalRowsInDataset = (0 == m_numObjectDataEntries % m_numObjectsInStaticDirection) ? totalRowsInDataset : totalRowsInDataset + 1;
				contentDimensions.x = totalRowsInDataset * m_columnWidth;
			}
		}
		else
		{
			contentDimensions.x = m_numObjectsInStaticDirection * m_columnWidth;

			if (1 == m_numObjectsInStaticDirection)
			{
				contentDimensions.y = m_numObjectDataEntries * m_rowHeight;
			}
			else
			{
				int totalRowsInDataset = m_numObjectDataEntries / m_numObjectsInStaticDirection;
				totalRowsInDataset = (0 == m_numObjectDataEntries % m_numObjectsInStaticDirection) ? totalRowsInDataset : totalRowsInDataset + 1;
				contentDimensions.y = totalRowsInDataset * m_rowHeight;
			}
		}

		return contentDimensions;
	}

	protected void SetSliderEnabled(bool isEnabled)
	{
		m_slider.SetSlideable(isEnabled);	
	}
	
	/// <summary>
	/// Destroy is applied at the end of the frame, so each object is detached first to keep it out
	/// of the slider's hierarchy while the new set is built.
	/// </summary>
	protected void DestroyAllObjects()
	{
		foreach (GameObject obj in m_objectList)
		{
			obj.gameObject.transform.parent = null;
			Destroy(obj.gameObject);
		}
		
		m_objectList.Clear();
	}
	
	/// <summary>
	/// Defaults for every build; an override that calls base must set its values after the call.
	/// </summary>
	protected virtual void SetupLayoutConfig()
	{
		m_numObjectDataEntries = 0;
		m_columnWidth = 0;
		m_rowHeight = 0;
		m_numObjectsInStaticDirection= 1;
	}
	
	/// <summary>
	/// Returns null when either part is missing, and nothing is then cached for that index.
	/// </summary>
	private string GetCachedPrefabKeyForIndex(int index)
	{
		string bundleName = GetBundleNameForIndex(index);
		string assetPath = GetAssetPathForIndex(index);
		if (null != bundleName && null != assetPath)
		{
			return bundleName + ":" + assetPath; // this is a universally unique identifier
		}
		else
		{
			PSLog.LogError(this, "Card configuration for index[" + index + "] missing bundleName[" + bundleName + "] or assetPath[" + assetPath + "]");		
			return null;
		}
	}

	private GameObject TryGetCachedCardPrefab(string cacheKey)
	{
		if (m_cachedCardPrefabDict.ContainsKey(cacheKey))
		{
			return m_cachedCardPrefabDict[cacheKey];	
		}
		
		return null;
	}

	private GameObject TryGetCachedCardPrefabForIndex(int index)
	{
		string bundleName = GetBundleNameForIndex(index);
		string assetPath = GetAssetPathForIndex(index);
		if (null != bundleName && null != assetPath)
		{
			return TryGetCachedCardPrefab(GetCachedPrefabKeyForIndex(index));		
		}
		else
		{
			PSLog.LogError(this, "Card configuration for index[" + index + "] missing bundleName[" + bundleName + "] or assetPath[" + assetPath + "]");		
			return null;	
		}		
	}

	/// <summary>
	/// On missing config the callback gets null instead of a load, so coBuildSlider can go on to
	/// its error branch.
	/// </summary>
	protected virtual IEnumerator GetCardPrefabForIndex(int index, AssetBundleManager.AssetLoadedCallback<GameObject> callback)
	{
		string bundleName = GetBundleNameForIndex(index);
		string assetPath = GetAssetPathForIndex(index);
		if (null != bundleName && null != assetPath)
		{
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(bundleName, assetPath, callback, false);
		}
		else
		{
			PSLog.LogError(this, "Card configuration for index[" + index + "] missing bundleName[" + bundleName + "] or assetPath[" + assetPath + "]");
			callback.Invoke(null);
		}
		
		yield break;
	}

	/// <summary>
	/// A per-index non-null value wins over the default; if default is "A" and index 3 has a null
	/// BundleName, index 3 still gets "A".
	/// </summary>
	private string GetBundleNameForIndex(int index)
	{
		string bundleName = null;
		
		if (null != m_defaultCardData && null != m_defaultCardData.BundleName)
		{
			bundleName = m_defaultCardData.BundleName;			
		}
		
		if (m_specificCardData.ContainsKey(index))
		{
			SliderAreaGameObjectData data = m_specificCardData[index];
			
			if (null != data.BundleName)
			{
				bundleName = data.BundleName;
			}
		}
		
		return bundleName;
	}

	private string GetAssetPathForIndex(int index)
	{
		string assetPath = null;
		
		if (null != m_defaultCardData && null != m_defaultCardData.AssetPath)
		{
			assetPath = m_defaultCardData.AssetPath;			
		}
		
		if (m_specificCardData.ContainsKey(index))
		{
			SliderAreaGameObjectData data = m_specificCardData[index];
			
			if (null != data.AssetPath)
			{
				assetPath = data.AssetPath;
			}
		}
		
		return assetPath;
	}
	
	/// <summary>
	/// Changes the slider itself, so after the first call every later check sees horizontal-only.
	/// </summary>
	private void CheckSliderOnlyEnabledInOneDir()
	{
		if (m_slider.horizontalEnabled && m_slider.verticalEnabled)
		{
			PSLog.LogError(this, "Both verticalEnabled and horizontalEnabled are set, GameObjectSliderArea supports only one of these at a time!  Defaulting to horizontal scrolling.");
			m_slider.verticalEnabled = false;
		}
	}

	/// <summary>
	/// Without an override for the index, m_defaultCardData must be set, because it is read
	/// directly.
	/// </summary>
	private NinePointAnchor.Location GetObjectPositionLocationForIndex(int index)
	{
		if (m_specificCardData.ContainsKey(index))
		{		
			return m_specificCardData[index].ObjectPositionLocation;
		}
		else
		{
			return m_defaultCardData.ObjectPositionLocation;
		}	
	}

	/// <summary>
	/// Returns a local position under the slider's UI transform, with y centred inside its row.
	/// Horizontal example with 3 per column, columns 200 wide, rows 100 high and index 7: column 2
	/// gives x 400, slot 1 gives y -100 - 50 = -150. Mathf.Abs is there because C# % keeps the sign
	/// of negative recycled indices.
	/// </summary>
	private Vector2 GetPositionForIndex(int index)
	{
		Vector2 position = new Vector2();
		
		CheckSliderOnlyEnabledInOneDir();			
		
		if(m_slider.horizontalEnabled)
		{
			if (1 == m_numObjectsInStaticDirection)
			{
				position.x = index * m_columnWidth;
				position.y = -(m_rowHeight / 2f);
			}
			else
			{
				int column = index / m_numObjectsInStaticDirection;
				position.x = column * m_columnWidth;
				position.y = ((Mathf.Abs(index % m_numObjectsInStaticDirection)) * -m_rowHeight) - (m_rowHeight / 2f);
			}
		}
		else
		{
			if (1 == m_numObjectsInStaticDirection)
			{
				position.x = 0;
				position.y = (index * -m_rowHeight) - (m_rowHeight / 2f);
			}
			else
			{
				int row = index / m_numObjectsInStaticDirection;
				position.x = (Mathf.Abs(index % m_numObjectsInStaticDirection)) * m_columnWidth;
				position.y = (row * -m_rowHeight) - (m_rowHeight / 2f);
			}
		}

		return position;
	}

	protected virtual void OnSliderEndDrag(Slider slider, Vector2 dragOffset)
	{}

	private void OnSliderNotDragging(Slider slider)
	{
	}

	private void OnSliderDragging(Slider slider, Vector2 dragOffset)
	{
	}

	#region UI Observers
	/// <summary>
	/// The sign of the delta decides which end of the list is recycled.
	/// </summary>
	private void OnSliderMovingHandler(Vector3 newPos, Vector3 oldPos)
	{
		HandleCardRecycling(newPos - oldPos);
	}
	#endregion

	/// <summary>
	/// Walks the list from First, pairing each node with the next index up from the low end of the
	/// window. Indices outside the data are skipped because their objects are hidden.
	/// </summary>
	public void RedecorateShownObjects()
	{
		LinkedListNode<GameObject> node = m_objectList.First;
		GameObject obj = null;
		for(int i = m_lowestRecycleDataIndex; i <= m_highestRecycleDataIndex && null != node; i++)
		{
			obj = node.Value;
			if (i >= 0 && i < m_numObjectDataEntries)
			{
				DecorateIndex(i, obj);
			}
		    node = node.Next;
		}
	}

	// recycle cards that leave the view to the opposite end of the list
	private void HandleCardRecycling(Vector3 movement)
	{	
		GameObject moveObject = null;
		
		CheckSliderOnlyEnabledInOneDir();
		
		// Content moving right: while the last object's left edge is at or past the collider's
		// right edge on screen, it goes to the front at one index lower. Each loop pass moves one
		// object, so a large jump recycles several.
		if (m_slider.horizontalEnabled)
		{	
			if (movement.x > 0)	
			{	
				while (Camera.main.WorldToScreenPoint(m_objectList.Last.Value.transform.position).x - m_objScreenBounds.extents.x >= Camera.main.WorldToScreenPoint(m_slider.SliderCollider.bounds.center + m_slider.SliderCollider.bounds.extents).x)
				{		
					moveObject = m_objectList.Last.Value;
					m_objectList.RemoveLast();
					m_highestRecycleDataIndex--;
					m_lowestRecycleDataIndex--;
					moveObject.gameObject.transform.localPosition = GetPositionForIndex(m_lowestRecycleDataIndex);
					m_objectList.AddFirst(moveObject);
					
					// Negative indices stay in the pool as hidden slots, so the window keeps the
					// pool's size.
					if (m_lowestRecycleDataIndex >= 0)
					{
						moveObject.gameObject.SetActive(true);
						DecorateIndex(m_lowestRecycleDataIndex, moveObject);
					}
					else
					{
						moveObject.gameObject.SetActive(false);
					}
				}
			}
			else if (movement.x < 0) 
			{	
				// Content moving left: while the first object's right edge is at or before the
				// collider's left edge, it goes to the end at one index higher.
				while (Camera.main.WorldToScreenPoint(m_objectList.First.Value.transform.position).x + m_objScreenBounds.extents.x <= Camera.main.WorldToScreenPoint(m_slider.SliderCollider.bounds.center - m_slider.SliderCollider.bounds.extents).x)
				{	
					moveObject = m_objectList.First.Value;
					m_objectList.RemoveFirst();
					m_highestRecycleDataIndex++;
					m_lowestRecycleDataIndex++;
					moveObject.gameObject.transform.localPosition = GetPositionForIndex(m_highestRecycleDataIndex);
					m_objectList.AddLast(moveObject);
					
					// Indices at or past the entry count are hidden instead of decorated.
					if (m_highestRecycleDataIndex < m_numObjectDataEntries)
					{
						moveObject.gameObject.SetActive(true);
						DecorateIndex(m_highestRecycleDataIndex, moveObject);
					}
					else
					{
						moveObject.gameObject.SetActive(false);
					}
				}
			}
		}
		else
		{
			if (movement.y > 0) 	
			{	
				// Content moving up: while the first object's bottom edge is at or above the
				// collider's top, it goes to the end at one index higher.
				while (Camera.main.WorldToScreenPoint(m_objectList.First.Value.transform.position).y - m_objScreenBounds.extents.y >= Camera.main.WorldToScreenPoint(m_slider.SliderCollider.bounds.center + m_slider.SliderCollider.bounds.extents).y)
				{	
					moveObject = m_objectList.First.Value;
					m_objectList.RemoveFirst();
					m_highestRecycleDataIndex++;
					m_lowestRecycleDataIndex++;
					moveObject.gameObject.transform.localPosition = GetPositionForIndex(m_highestRecycleDataIndex);
					m_objectList.AddLast(moveObject);
					
					if (m_highestRecycleDataIndex < m_numObjectDataEntries)
					{
						moveObject.gameObject.SetActive(true);
						DecorateIndex(m_highestRecycleDataIndex, moveObject);
					}
					else
					{
						moveObject.gameObject.SetActive(false);
					}
				}
			}
			else if (movement.y < 0) 
			{	
				// Content moving down: while the last object's top edge is at or below the
				// collider's bottom, it goes to the front at one index lower.
				while (Camera.main.WorldToScreenPoint(m_objectList.Last.Value.transform.position).y + m_objScreenBounds.extents.y <= Camera.main.WorldToScreenPoint(m_slider.SliderCollider.bounds.center - m_slider.SliderCollider.bounds.extents).y)
				{	
					moveObject = m_objectList.Last.Value;
				m_objectList.RemoveLast();
					m_highestRecycleDataIndex--;
					m_lowestRecycleDataIndex--;
					moveObject.gameObject.transform.localPosition = GetPositionForIndex(m_lowestRecycleDataIndex);
					m_objectList.AddFirst(moveObject);
					
					if (m_lowestRecycleDataIndex >= 0)
					{
						moveObject.gameObject.SetActive(true);
						DecorateIndex(m_lowestRecycleDataIndex, moveObject);
					}
					else
					{
						moveObject.gameObject.SetActive(false);
					}
				}
			}
		}
	}
}
