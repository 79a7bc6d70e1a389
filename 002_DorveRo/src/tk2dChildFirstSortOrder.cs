using UnityEngine;

public class tk2dChildFirstSortOrder : MonoBehaviour {
    /**
     * This sorter will bump a tk2d UI's sort order so that all this object's tk2ds will appear
     * in front of sibling objects and behind object's parent. It's useful for guaranteeing this object's 
     * Tk2d sprites will be sorted in front of its parent sprites, even if those parent sprites are
     * individual sprites, and not a spite collection.
     */
	
	void Awake ()
	{
	}
	
	// Update is called once per frame
	void Update () {
		// Depth becomes sort order as z times 10, negated and truncated: z = -1.5 gives 15, so
		// nearer objects draw later.
		SetTransformChildrenSort(-(int)(transform.position.z * 10), transform);
	}
	
	void SetTransformChildrenSort(int increasedOrder, Transform tran)
	{
		int sortOrder = -(int)(tran.position.z * 10);
		if(sortOrder > increasedOrder)
		{
			sortOrder = increasedOrder++;
		}
		else
		{
			sortOrder = increasedOrder--;
		}
		if(tran.GetComponent<tk2dBaseSprite>() != null || tran.GetComponent<tk2dTextMesh>() != null)
		{
			// Only tk2d sprites and text meshes get their renderer order set.
			tran.GetComponent<Renderer>().sortingOrder = sortOrder;
		}
		
		foreach(Transform child in tran)
		{
			// Each following child starts one order higher than the one before it.
			sortOrder++;
			SetTransformChildrenSort(sortOrder, child);
		}
	}
}
