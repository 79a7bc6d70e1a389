/*
 * Spawns prefabs under one of nine tk2d camera anchors, chosen by Location, and places them at an
 * offset from that anchor. Both InstantiateAndAnchorPrefab overloads instantiate at the origin,
 * then call SetParent and then Position, so the offset becomes local to the anchor.
 */
using UnityEngine;

public class NinePointAnchor : MonoBehaviour {
	
	public enum Location
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerLeft = 6,
		LowerCenter = 7,
		LowerRight = 8
	}
	
	public tk2dCameraAnchor upperLeft;
	public tk2dCameraAnchor upperCenter;
	public tk2dCameraAnchor upperRight;
	public tk2dCameraAnchor middleLeft;
	public tk2dCameraAnchor middleCenter;
	public tk2dCameraAnchor middleRight;
	public tk2dCameraAnchor lowerLeft;
	public tk2dCameraAnchor lowerCenter;
	public tk2dCameraAnchor lowerRight;
	
	public GameObject InstantiateAndAnchorPrefab(string prefabPath, Location anchorLocation, Vector3 offset)
	{
		// The path is loaded through Resources, so it must name an asset under a Resources folder.
		GameObject go = Instantiate(Resources.Load(prefabPath), Vector3.zero, Quaternion.identity) as GameObject;
		
		SetParent(go, anchorLocation);
		Position (go, offset);
		
		return go;
	}
	
	public GameObject InstantiateAndAnchorPrefab(GameObject prefab, Location anchorLocation, Vector3 offset)
	{
		GameObject go = Instantiate(prefab, Vector3.zero, Quaternion.identity);
		
		SetParent(go, anchorLocation);
		Position (go, offset);
		
		return go;
	}
	
	public void Position(GameObject go, Vector3 offset)
	{
		if(go == null)
		{
			return;
		}
		
		// This sets local position, so with no anchor assigned the offset acts as a world
		// position.
		go.transform.localPosition = offset;
	}
	
	public void SetParent(GameObject prefab, Location anchorLocation)
	{
		if(prefab != null)
		{
			tk2dCameraAnchor anchor = null;
			// Each enum value maps to the field of the same name, and the enum's numbers are not
			// used here.
			switch(anchorLocation)
			{
				case Location.UpperLeft:
					anchor = upperLeft;
				break;
				
				case Location.UpperCenter:
					anchor = upperCenter;
				break;
				
				case Location.UpperRight:
					anchor = upperRight;
				break;
				
				case Location.MiddleLeft:
					anchor = middleLeft;
				break;
				
				case Location.MiddleCenter:
					anchor = middleCenter;
				break;
				
				case Location.MiddleRight:
					anchor = middleRight;
				break;
				
				case Location.LowerLeft:
					anchor = lowerLeft;
				break;
				
				case Location.LowerCenter:
					anchor = lowerCenter;
				break;
				
				case Location.LowerRight:
					anchor = lowerRight;
				break;
			}
			
			// An unassigned anchor field leaves the object where it is, unparented.
			if (anchor != null) 
			{
				prefab.transform.parent = anchor.transform;
			}
		}
	}
}
