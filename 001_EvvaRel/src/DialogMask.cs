/*
 * Builds a dark frame around this GameObject: the mask prefab's four sub-masks, TopMask,
 * BottomMask, LeftMask and RightMask, are placed around a rectangular cutout. coCreate works out
 * the cutout from the object's bounds, minus the insets, and from its position relative to the
 * centre of the screen. It then loads the mask prefab, parents it to an anchor chosen by
 * AnchorType, and lays out each sub-mask around the cutout. OnDestroy removes the mask along with
 * this component.
 */
using System.Collections;
using System;
using UnityEngine;


public class DialogMask : MonoBehaviour
{
	public enum AnchorType
	{
   		DIALOG,
		ALERT,
		GAMEOBJECT
	}
	
	private GameObject maskGO;
	public float insetLeft;
	public float insetRight;
	public float insetTop;
	public float insetBottom;
	public AnchorType anchorType;
	
	/// <summary>
	/// All cutout values are measured before the prefab loads, so moving the object afterwards does
	/// not move the cutout. A missing sub-mask is logged and skipped, and the others are still
	/// placed.
	/// </summary>
	public IEnumerator coCreate(AnchorType anchorType, float insetLeft = 0f, float insetRight = 0f, float insetTop = 0f, float insetBottom = 0f, Vector3 offset = new Vector3(), Action<GameObject> loadedCallback = null)
	{
		this.anchorType = anchorType;
		this.insetLeft = insetLeft;
		this.insetRight = insetRight;
		this.insetTop = insetTop;
		this.insetBottom = insetBottom;
		
		// worldPos is the transform's position passed through TransformDirection; only its x and y
		// are used below.
		Vector3 worldPos = this.transform.TransformDirection(this.transform.position);
		Vector2 scaledResolution = CameraUtils.GetScaledResolution();
		Vector3 maskGOExtents = GameObjectUtils.GetGameObjectBounds(gameObject, null).extents;
		// Extents are half-sizes, so the cutout is twice the extents minus the insets. For
		// example, extents (200, 100) with 10 on every side give a cutout width of (200-20)*2 =
		// 360 and a height of (100-20)*2 = 160.
		float maskCutoutWidth = (maskGOExtents.x - insetLeft - insetRight) * 2.0f;
		float maskCutoutHeight = (maskGOExtents.y - insetTop - insetBottom) * 2.0f;
		// This is the distance from the screen centre, doubled. With a scaled resolution width of
		// 1280 and worldPos.x + offset.x of 640, the offset is 0.
		float maskCutoutOffsetX = ((worldPos.x + offset.x) - (scaledResolution.x / 2.0f)) * 2.0f;
		float maskCutoutOffsetY = ((worldPos.y + offset.y) - (scaledResolution.y / 2.0f)) * 2.0f;
		
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main",
			"Prefabs/Dialogs/DialogMask",
			delegate(GameObject maskPrefab){
				
				maskGO = GameObject.Instantiate(maskPrefab);
				Transform maskTransform = maskGO.transform;
				
				switch(this.anchorType)
				{
					case AnchorType.DIALOG:
						maskTransform.parent = ViewManager.GetInstance().GetDialogAnchor().transform;
						break;
					case AnchorType.ALERT:
						maskTransform.parent = ViewManager.GetInstance().GetAlertAnchor().transform;
						break;
					case AnchorType.GAMEOBJECT:
						maskTransform.parent = ViewManager.GetInstance().GetDialogAnchor().transform;
						break;
				}
				// The mask is placed 25 units back in z from where it ends up after parenting, so
				// that it sits behind the anchored content.
				maskTransform.localPosition = new Vector3(0.0f, 0.0f, maskTransform.localPosition.z + -25.0f); // Send it backwards
				maskTransform.localScale = Vector3.one;
				
				// Get the sub-masks
				Transform topMaskTransform = maskTransform.Find("TopMask");
				Transform bottomMaskTransform = maskTransform.Find("BottomMask");
				Transform leftMaskTransform = maskTransform.Find("LeftMask");
				Transform rightMaskTransform = maskTransform.Find("RightMask");
				
				if(topMaskTransform == null){
					PSLog.LogError(this, "TopMask for CameraMask Component on GameObject[" + gameObject.name + "] is missing!", true);
				} else {
					// Each sub-mask is scaled to twice the scaled resolution, so it covers the
					// screen on its side. Continuing the example with a resolution height of 720:
					// scale.y is 1440, and TopMask's y is (160+0)/2 + 1440 = 1520.
					topMaskTransform.localScale = new Vector3(scaledResolution.x * 2.0f, scaledResolution.y * 2.0f, topMaskTransform.localScale.z);
					topMaskTransform.localPosition = new Vector3(	0.0f,
					                                             ((maskCutoutHeight + maskCutoutOffsetY) / 2.0f) + topMaskTransform.localScale.y,
					                                             topMaskTransform.localPosition.z);
				}
				
				if(bottomMaskTransform == null){
					PSLog.LogError(this, "BottomMask for CameraMask Component on GameObject[" + gameObject.name + "] is missing!", true);
				} else {
					bottomMaskTransform.localScale = new Vector3(scaledResolution.x * 2.0f, scaledResolution.y * 2.0f, bottomMaskTransform.localScale.z);
					bottomMaskTransform.localPosition = new Vector3(0.0f,
					                                                -((maskCutoutHeight - maskCutoutOffsetY) / 2.0f) - bottomMaskTransform.localScale.y,
					                                                bottomMaskTransform.localPosition.z);
				}
				
				if(leftMaskTransform == null){
					PSLog.LogError(this, "LeftMask for CameraMask Component on GameObject[" + gameObject.name + "] is missing!", true);
				} else {
					leftMaskTransform.localScale = new Vector3(scaledResolution.x * 2.0f, scaledResolution.y * 2.0f, leftMaskTransform.localScale.z);
					leftMaskTransform.localPosition = new Vector3(-((maskCutoutWidth - maskCutoutOffsetX) / 2.0f) - leftMaskTransform.localScale.x,
					                                              maskCutoutOffsetY / 2.0f,
					                                              leftMaskTransform.localPosition.z);
				}
				
				if(rightMaskTransform == null){
					PSLog.LogError(this, "RightMask for CameraMask Component on GameObject[" + gameObject.name + "] is missing!", true);
				} else {
					rightMaskTransform.localScale = new Vector3(scaledResolution.x * 2.0f, scaledResolution.y * 2.0f, rightMaskTransform.localScale.z);
					rightMaskTransform.localPosition = new Vector3(((maskCutoutWidth + maskCutoutOffsetX) / 2.0f) + rightMaskTransform.localScale.x,
					                                               maskCutoutOffsetY / 2.0f,
					                                               rightMaskTransform.localPosition.z);
				}
				
				if (this.anchorType == AnchorType.GAMEOBJECT)
				{
					// For GAMEOBJECT, the mask is first laid out under the dialog anchor and then
					// moved under this object. Assigning Transform.parent keeps its world
					// placement, and from then on the mask follows this object.
					maskTransform.parent = this.gameObject.transform;
				}

			// If the callback isnt null
			if(loadedCallback != null)
			{
				// Call the assetsLoaded Callback
				loadedCallback(maskGO);
			}
			});
	}
	
	/// <summary>
	/// The mask is a separate object under an anchor, so it has to be destroyed here along with
	/// this component.
	/// </summary>
	void OnDestroy()
	{
		if(maskGO != null)
		{
			Destroy(maskGO);
			maskGO = null;
		}
	}
}
