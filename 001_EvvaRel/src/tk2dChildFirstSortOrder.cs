/*
 * Every frame, walks this object's transform tree and sets sorting orders on tk2d sprite and text
 * renderers, counting up from the object's depth.
 */
using UnityEngine;

public class tk2dChildFirstSortOrder : MonoBehaviour {

	void Awake () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
		// Depth becomes order as negated z times ten, truncated: z = -0.5 gives 5, and its
		// children get 6, 7 and so on.
		SetTransformChildrenSort( -(int)(transform.position.z * 10.0f), transform );

	}

	private void SetTransformChildrenSort( int increasedOrder, Transform tran )
	{
		int sortOrder = -(int)(tran.position.z * 10.0f);
		if( sortOrder > increasedOrder )
		{
			sortOrder = increasedOrder++;
		}
		else
		{
			sortOrder = increasedOrder--;
		}

		if( tran.GetComponent<tk2dBaseSprite>() != null || tran.GetComponent<tk2dTextMesh>() != null )
			tran.GetComponent<Renderer>().sortingOrder = sortOrder;
		
		foreach( Transform childtran in tran )
		{
			++sortOrder;
			SetTransformChildrenSort( sortOrder, childtran );
		}
	}
}
