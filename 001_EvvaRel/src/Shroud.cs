/*
 * Shows one overlay at a time over a target object. Show loads the prefab from an asset bundle,
 * parents it under shroudData.target and starts a coroutine that configures the overlay, fades it
 * in and polls each frame until Hide clears active. The coroutine then fades out, destroys the
 * effect and its own GameObject, and runs the completion callback. The static methods forward to
 * the most recently created instance and do nothing until the load callback has assigned it; once
 * that instance is destroyed, Unity's overloaded null check also turns them into no-ops.
 */
using UnityEngine;
using System;
using System.Collections;

public class Shroud : MonoBehaviour 
{
	/// <summary>
	/// Holds the settings for one showing. alpha is the faded-in opacity, and alphaInterval is the
	/// duration in seconds of both the fade in and the fade out.
	/// </summary>
	public class ShroudData
	{
		public GameObject target;
		public Vector3 offset;
		public Vector3 scale;
		public GameObject effectPrefab;
		public Vector3 effectOffset;
		public Vector3 effectRotation;
		public Vector3 effectScale;
		public int effectLayer;
		public bool showHole = true;
		public float alpha = DEFAULT_SHROUD_ALPHA;
		public float alphaInterval = DEFAULT_SHROUD_ALPHA_INTERVAL;
		public bool fadeIn = true;
		public bool fadeOut = true;
	}
	private const float DEFAULT_SHROUD_ALPHA = 0.4f;
	private const float DEFAULT_SHROUD_ALPHA_INTERVAL = 0.4f;
	
	private static Shroud shroudInstance;
	
	private bool active = false;
	/// <summary>
	/// Each showing sets this to true. If it is cleared through SetShouldHide, coHide skips both
	/// the fade-out and the destruction, but the completion callback still runs.
	/// </summary>
	private bool shouldHide = false;
	private Action completionCallback = null;
	private GameObject effectGO;
	private GameObject backgroundGO;
	private GameObject circleGO;
	private ShroudData shroudData;
	
	#region Interface
	private void SetShroudDataInternal(ShroudData shroudData)
	{
		StartCoroutine(coSetShroudDataInternal(shroudData));
	}
	
	private void ShowInternal(ShroudData shroudData, Action completionCallback = null)
	{
		StartCoroutine(coShowInternal(shroudData, completionCallback));
	}
	
	private void HideInternal()
	{
		active = false;
	}
	
	private void SetShouldHideInternal(bool shouldHide)
	{
		this.shouldHide = shouldHide;
	}
	
	private void SetCompletionCallbackInternal(Action completionCallback)
	{
		this.completionCallback = completionCallback;
	}

	private void ShowHoleInternal(bool showHole)
	{
		// When the hole is shown, the circle is enabled and the background sprite draws only its
		// border.
		GameObjectUtils.SetActiveRecursively(circleGO, showHole);
		backgroundGO.GetComponent<tk2dSlicedSprite>().BorderOnly = showHole;
	}
	#endregion
	
	#region Internals
	private IEnumerator coSetShroudDataInternal(ShroudData shroudData)
	{
		this.shroudData = shroudData;
		transform.localScale = shroudData.scale;
		transform.localPosition = shroudData.offset;
		
		// Set the hole alpha.
		ShowHoleInternal(shroudData.showHole);
		
		// Create the effect.
		if(effectGO != null)
		{
			Destroy(effectGO);
		}
		if(shroudData.effectPrefab != null)
		{
			effectGO = GameObjectUtils.AddAndPosition(shroudData.effectPrefab, shroudData.target);
			effectGO.transform.localPosition = shroudData.effectOffset;
			effectGO.transform.eulerAngles = shroudData.effectRotation;
			// The effect takes the layer of the object it was parented to.
			CameraUtils.SetLayerRecursively(effectGO, effectGO.transform.parent.gameObject.layer);
		}
		
		// Alpha in the shroud.
		if(shroudData.fadeIn)
		{
			AlphaShroud(0.0f);
			yield return StartCoroutine(coAlphaShroudTween(shroudData.alpha, shroudData.alphaInterval));
		}
		else
		{
			AlphaShroud(shroudData.alpha);
		}
	}
	
	private IEnumerator coShowInternal(ShroudData shroudData, Action completionCallback = null)
	{
		active = true;
		shouldHide = true;
		this.completionCallback = completionCallback;
		
		// Get render components.
		backgroundGO = GameObjectUtils.GetChildGameObjectByName(gameObject, "background");
		circleGO = GameObjectUtils.GetChildGameObjectByName(gameObject, "circle");
		
		// Ensure layer.
		Util.SetLayerRecursively(gameObject, CommonConfig.LAYER_INDEX_TOPUI);
		
		// Runs as its own coroutine, so the wait loop below starts while the fade-in may still be
		// running.
		SetShroudDataInternal(shroudData);
		
		// Wait for a hide message.
		while(active)
		{
			yield return null;
		}
		
		// Hide the shroud.
		yield return StartCoroutine(coHide());
		
		// Call the completion callback if non-null.
		if(this.completionCallback != null)
		{
			this.completionCallback();
			SetCompletionCallbackInternal(null);
		}
	}
	
	private IEnumerator coHide()
	{
		if(!shouldHide)
		{
			yield break;
		}
		
		// Alpha out the shroud.
		if(shroudData.fadeOut)
		{
			yield return StartCoroutine(coAlphaShroudTween(0.0f, shroudData.alphaInterval));
		}
		else
		{
			AlphaShroud(0.0f);
		}
		
		// Clean up.
		if(effectGO != null)
		{
			Destroy(effectGO);
			effectGO = null;
		}
		Destroy(gameObject);
	}
	
	private void AlphaShroud(float alpha)
	{
		tk2dSpriteUtils.AlphaTo(backgroundGO.GetComponent<tk2dBaseSprite>(), alpha);
		tk2dSpriteUtils.AlphaTo(circleGO.GetComponent<tk2dBaseSprite>(), alpha);
	}
	
	private IEnumerator coAlphaShroudTween(float alpha, float duration)
	{
		StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(backgroundGO.GetComponent<tk2dBaseSprite>(), alpha, duration));
		StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(circleGO.GetComponent<tk2dBaseSprite>(), alpha, duration));
		// Both tweens run in parallel, and this wait adds 0.02 s to their duration before the
		// caller resumes.
		yield return new WaitForSeconds(duration + 0.02f);
	}
	#endregion

	#region Static interface
	public static void SetShroudData(ShroudData shroudData)
	{
		if(shroudInstance != null) 
		{
			shroudInstance.SetShroudDataInternal(shroudData);
		}
	}
	
	public static void Show(ShroudData shroudData, Action completionCallback = null)
	{
		AssetBundleManager.GetAssetFromBundle<GameObject>("main", "Prefabs/Widgets/Shroud", delegate(GameObject prefab) 
		{
			GameObject r = GameObjectUtils.AddAndPosition(prefab, shroudData.target);
			r.name = "Shroud";
			shroudInstance = r.GetComponent<Shroud>();
			shroudInstance.ShowInternal(shroudData, completionCallback);
		}, false, false, false, true);
	}
	
	public static void Hide()
	{
		if(shroudInstance != null)
		{
			shroudInstance.HideInternal();
		}
	}
	
	public static void SetShouldHide(bool shouldHide)
	{
		if(shroudInstance != null)
		{
			shroudInstance.SetShouldHideInternal(shouldHide);
		}
	}
	
	public static void SetCompletionCallback(Action completionCallback)
	{
		if(shroudInstance != null)
		{
			shroudInstance.SetCompletionCallbackInternal(completionCallback);
		}
	}

	public static void ShowHole(bool showHole)
	{
		if(shroudInstance != null)
		{
			shroudInstance.ShowHoleInternal(showHole);
		}
	}
	#endregion
}
