/*
 * Places instantiated prefabs under one of nine tk2d camera anchors assigned in the inspector.
 * Each InstantiateAndAnchorPrefab overload clones at the origin, reparents through SetParent, then
 * sets the local position to the offset, so the offset is measured from the chosen anchor. If that
 * anchor field is unassigned, the object stays unparented and the offset ends up as a world
 * position.
 */
using UnityEngine;

public class NinePointAnchor : MonoBehaviour {

	/// <summary>
	/// The aliases share the nine base values, so the switch in SetParent needs only the nine base
	/// cases; TOP_LEFT, for example, equals UpperLeft and takes its branch.
	/// </summary>
	public enum Location { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight,
		// The other spellings callers use for the same nine places.
		TopLeft = UpperLeft, TOP_LEFT = UpperLeft, TOP_CENTER = UpperCenter, CenterTop = UpperCenter, TOP_RIGHT = UpperRight,
		MIDDLE_LEFT = MiddleLeft, Center = MiddleCenter, CENTER = MiddleCenter, MIDDLE = MiddleCenter, MIDDLE_CENTER = MiddleCenter, MIDDLE_RIGHT = MiddleRight, ANCHOR_RIGHT_MIDDLE = MiddleRight,
		BottomLeft = LowerLeft, BOTTOM_LEFT = LowerLeft, BottomCenter = LowerCenter, BOTTOM_CENTER = LowerCenter, Bottom_Centered = LowerCenter, CENTER_BOTTOM = LowerCenter, BottomRight = LowerRight, BOTTOM_RIGHT = LowerRight};
	
	public tk2dCameraAnchor upperLeft;
	public tk2dCameraAnchor upperCenter;
	public tk2dCameraAnchor upperRight;
	public tk2dCameraAnchor middleLeft;
	public tk2dCameraAnchor middleCenter;
	public tk2dCameraAnchor middleRight;
	public tk2dCameraAnchor lowerLeft;
	public tk2dCameraAnchor lowerCenter;
	public tk2dCameraAnchor lowerRight;

	//path is path to prefab in resources folder
	public GameObject InstantiateAndAnchorPrefab(string prefabPath, Location anchorLocation, Vector3 offset)
	{
		// The path is relative to a Resources folder; the clone is cast with as, so go is null if
		// it is not a GameObject, and SetParent and Position both skip a null object.
		GameObject go = Instantiate(Resources.Load(prefabPath), Vector3.zero, Quaternion.identity) as GameObject;
		SetParent (go, anchorLocation);
		Position (go, offset);
		return go;
	}

	public GameObject InstantiateAndAnchorPrefab(GameObject prefab, Location anchorLocation, Vector3 offset)
	{
		GameObject go = Instantiate(prefab, Vector3.zero, Quaternion.identity);
		SetParent (go, anchorLocation);
		Position (go, offset);
		return go;
	}

	public void Position(GameObject go, Vector3 offset)
	{
		if(go == null) return;
		go.transform.localPosition = offset;
	}

	public void SetParent(GameObject prefab, Location anchorLocation)
	{	
		if(prefab != null)
		{
			tk2dCameraAnchor anchor = null;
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

			if(anchor != null)
			{
				// Only the parent changes here and the object keeps its world position; Position
				// then sets the local position relative to the anchor.
				prefab.transform.parent = anchor.transform;
			}
		}
	}
}
