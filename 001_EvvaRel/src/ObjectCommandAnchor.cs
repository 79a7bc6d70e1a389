/*
 * Keeps a chosen object at one of nine anchor points exposed by the ViewManager main controller's
 * subview. Start runs SetInstructions once to cache the selected anchor's world position and set
 * ready. While toggle is on, Update re-reads the middle-center anchor each frame. If that anchor,
 * the selected anchor or positionOffset has changed, it recomputes the cached position; otherwise
 * it moves the object there.
 */
using UnityEngine;

public class ObjectCommandAnchor : MonoBehaviour
{
	public enum Anchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight
	}

	public Anchor anchor = Anchor.MiddleCenter;

	public Vector3 positionOffset = new Vector3(0f, 0f, 300f);

	[Space(10f)]
	public bool toggle;

	[Space(10f)]
	public GameObject objectToCommand;

	/// <summary>
	/// World position cached by SetInstructions and copied onto objectToCommand on each frame where
	/// nothing changed.
	/// </summary>
	private Vector3 anchorLocation;

	private Vector3 center;

	/// <summary>
	/// Last-seen values for change detection. They start at their defaults, so the first toggled
	/// frame usually differs and forces a recompute.
	/// </summary>
	private Vector3 centerHolder;

	private Vector3 offsetHolder;

	private Anchor anchorHolder;

	private bool ready;

	private void Start()
	{
		// If the object is missing at Start, ready never becomes true, and Update stays idle even
		// if the field is assigned later.
		if (objectToCommand != null)
		{
			SetInstructions();
		}
		else
		{
			Debug.Log("WARNING: Object to anchor is missing! Try dragging the object you want to anchor to the 'Object To Command' field in the inspector");
		}
	}

	private void Update()
	{
		if (toggle && ready && objectToCommand != null)
		{
			center = ViewManager.GetInstance().GetMainController().GetSubview().viewAnchors.middleCenter.transform.position;
			// Only the middle-center anchor is watched as the sign that the layout moved,
			// whichever anchor is selected.
			if (center != centerHolder || anchor != anchorHolder || positionOffset != offsetHolder)
			{
				// On a frame where a change is found, the object is not moved; the new position is
				// applied on the next unchanged frame.
				ready = false;
				SetInstructions();
				centerHolder = center;
				anchorHolder = anchor;
				offsetHolder = positionOffset;
			}
			else
			{
				objectToCommand.transform.position = anchorLocation;
			}
		}
	}

	private void SetInstructions()
	{
		// Each case fetches the subview again, so the result reflects the anchors as they are now.
		// ready is set even if no case matches.
		switch (anchor)
		{
		case Anchor.UpperLeft:
			anchorLocation = ViewManager.GetInstance().GetMainController().GetSubview().viewAnchors.upperLeft.transform.position;
			break;
		case Anchor.UpperCenter:
			anchorLocation = ViewManager.GetInstance().GetMainController().GetSubview().viewAnchors.upperCenter.transform.position;
			break;
		case Anchor.UpperRight:
			anchorLocation = ViewManager.GetInstance().GetMainController().GetSubview().viewAnchors.upperRight.transform.position;
			break;
		case Anchor.MiddleLeft:
			anchorLocation = ViewManager.GetInstance().GetMainController().GetSubview().viewAnchors.middleLeft.transform.position;
			break;
		case Anchor.MiddleCenter:
			anchorLocation = ViewManager.GetInstance().GetMainController().GetSubview().viewAnchors.middleCenter.transform.position;
			break;
		case Anchor.MiddleRight:
			anchorLocation = ViewManager.GetInstance().GetMainController().GetSubview().viewAnchors.middleRight.transform.position;
			break;
		case Anchor.LowerLeft:
			anchorLocation = ViewManager.GetInstance().GetMainController().GetSubview().viewAnchors.lowerLeft.transform.position;
			break;
		case Anchor.LowerCenter:
			anchorLocation = ViewManager.GetInstance().GetMainController().GetSubview().viewAnchors.lowerCenter.transform.position;
			break;
		case Anchor.LowerRight:
			anchorLocation = ViewManager.GetInstance().GetMainController().GetSubview().viewAnchors.lowerRight.transform.position;
			break;
		}
		ready = true;
	}
}
