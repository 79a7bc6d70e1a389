/*
 * Runs the wheel bonus effects: the calculation window, flying wedges, hint text, glints and the
 * final move of the total. coTryCreateWindow builds the window once and stores window and
 * windowObj, which the other methods read. coCreateWedgeEffect waits for that window before
 * attaching a WedgeEffectScript, then raises or hides the window and adds the wedge's value.
 * coSetTextValue must run before PlayTextAnimation, since it records the text object that gets
 * moved. ClearWheelEffects removes the hint, marks the current flying wedge as cleared and snaps
 * the roll-up.
 */
using System;
using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class WheelGameEffectsController : EffectsControllerBase
{
	protected const float CELEBRATION_AMOUNT_Z_OFFSET = -10f;

	protected WheelCalculationWindowScript window;

	protected GameObject windowObj;

	protected GameObject flyingWedge;

	protected GameObject textObj;

	protected GoTween move;

	protected tk2dTextMesh hintScript;

	protected float originalHintPosY;

	/// <summary>
	/// The window is pushed down by this amount when created, then raised and lowered by it with
	/// relative tweens.
	/// </summary>
	protected float windowMovingOffset;

	protected float windowMovingTime;

	protected float windowWaitingTime;

	protected Vector3 windowDefaultPos;

	public WheelGameEffectsController()
	{
		this.windowMovingOffset = 450f;
		this.windowMovingTime = 1f;
		this.windowWaitingTime = 3.5f;
		this.windowDefaultPos = Vector3.zero;
	}

	protected System.Collections.IEnumerator coGlint(Vector3 offset)
	{
		GameObject children = null;
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/wheelbonus/effects/WheelEffects/AmbientWheelIdleEffect", delegate(GameObject go)
		{
            children = ViewManager.GetInstance().GetMainView().InstantiateAndAnchorPrefab(go, NinePointAnchor.Location.MiddleCenter, offset);
		}, false, false, false, true);
		// The glint lives for 1.1 s. It is destroyed only if this controller still exists, which
		// Unity's overloaded null check tests.
		yield return new WaitForSeconds(1.1f);
		if (this != null)
		{
			UnityEngine.Object.Destroy(children);
		}
		yield break;
	}

	protected System.Collections.IEnumerator coTryCreateWindow(string bundle, string path)
	{
		// The window is created only once; later calls reuse it.
		if (this.windowObj == null)
		{
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(bundle, path, delegate(GameObject prefab)
			{
				this.windowObj = UnityEngine.Object.Instantiate(prefab);
				this.window = this.windowObj.GetComponent<WheelCalculationWindowScript>();
				if (this.window.MovingRoot != null)
				{
					// Lowered so that the relative raise in coWindowAnimation brings it back to
					// its prefab position.
					this.window.MovingRoot.transform.Translate(Vector3.down * this.windowMovingOffset);
				}
                AddObjToClearList(windowObj);
				// Recorded only while still zero, so only the first lowered position is kept.
				if (this.window != null && this.window.MovingRoot != null && this.windowDefaultPos == Vector3.zero)
				{
					this.windowDefaultPos = this.window.MovingRoot.transform.position;
				}
			}, false, false, false, true);
		}
		yield break;
	}

	protected System.Collections.IEnumerator coWindowAnimation()
	{
		if (this.window != null && this.window.MovingRoot != null)
		{
			CameraUtils.SetLayerRecursively(this.window.MovingRoot, CommonConfig.LAYER_INDEX_MAIN);
			// Bounces up over 1 s, stays 3.5 s, then drops back in half the time. Errors from the
			// drop tween are swallowed.
			GoTween raiseTween = this.window.MovingRoot.transform.positionTo(this.windowMovingTime, Vector3.up * this.windowMovingOffset, true);
			raiseTween.easeType = GoEaseType.BounceInOut;
			yield return new WaitForSeconds(this.windowWaitingTime);
			if (this != null && base.gameObject != null && this.window != null && this.window.MovingRoot != null)
			{
				try
				{
					GoTween lowerTween = this.window.MovingRoot.transform.positionTo(this.windowMovingTime * 0.5f, Vector3.down * this.windowMovingOffset, true);
					lowerTween.easeType = GoEaseType.BackIn;
				}
				catch
				{
				}
			}
		}
		yield break;
	}

	protected System.Collections.IEnumerator coHideTotal()
	{
		if (this != null && base.gameObject != null && this.window != null && this.window.MovingRoot != null)
		{
			// Waits 4.5 s, then lowers the whole window transform rather than MovingRoot.
			yield return new WaitForSeconds(this.windowWaitingTime + 1f);
			if (this != null && base.gameObject != null && this.window != null && this.window.MovingRoot != null)
			{
				try
				{
					GoTween lowerTween = this.window.transform.positionTo(this.windowMovingTime * 0.5f, Vector3.down * this.windowMovingOffset, true);
					lowerTween.easeType = GoEaseType.BackIn;
				}
				catch
				{
				}
			}
		}
		yield break;
	}

	public override System.Collections.IEnumerator coClearEffects()
	{
		// One frame passes before the move tween is destroyed and the base clearing runs.
		yield return null;
		if (this.move != null)
		{
			this.move.destroy();
		}
		yield return base.StartCoroutine(base.coClearEffects());
		yield break;
	}

	public void PlayGlintAnimation(Vector3 offset)
	{
		base.StartCoroutine(this.coGlint(offset));
	}

	public System.Collections.IEnumerator coCreateWedgeEffect(GameObject wedgeObj, string gameName = null, bool instant = false, bool shouldShowAnimation = true, bool shouldAdd = true)
	{
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_melribex_bonuswhee_slice_flyout, 0.5f, 0f, false, true, null, null);
		if (wedgeObj != null)
		{
			// flyingWedge is replaced on every call, so ClearWheelEffects reaches only the latest
			// wedge.
			this.flyingWedge = UnityEngine.Object.Instantiate(wedgeObj);
			this.flyingWedge.transform.position = wedgeObj.transform.position + Vector3.back * 10f;
			this.flyingWedge.transform.rotation = wedgeObj.transform.rotation;
			CameraUtils.SetLayerRecursively(this.flyingWedge, CommonConfig.LAYER_INDEX_TRANSPARENT);
			// Waits for the window to exist before the wedge script needs it; only "Melribex" uses
			// its game-specific bundle.
			yield return base.StartCoroutine(this.coTryCreateWindow((gameName != "Melribex") ? "main" : ConfigManager.Config.GetBundleForGame("Melribex"), "Prefabs/WheelBonus/WheelCalculationWindow"));
			// Checks that the controller survived the wait for the window.
			if (this != null && base.gameObject != null)
			{
				WedgeEffectScript wedgeScript = this.flyingWedge.AddComponent<WedgeEffectScript>();
				wedgeScript.Init(this.windowObj, wedgeObj, instant, shouldShowAnimation);
				if (shouldShowAnimation)
				{
					base.StartCoroutine(this.coWindowAnimation());
				}
				else
				{
					base.StartCoroutine(this.coHideTotal());
				}
				if (shouldAdd)
				{
					// Adds the value parsed from the copied wedge's text to the running total.
					base.StartCoroutine(this.window.coTryAddToTotal(this.flyingWedge));
				}
			}
		}
		yield break;
	}

	/// <summary>
	/// Sets the total to this value rather than adding to it. It also records NumberText, which
	/// PlayTextAnimation needs; if there is no window yet, neither happens.
	/// </summary>
	public System.Collections.IEnumerator coSetTextValue(long text)
	{
		if (this.window != null)
		{
			base.StartCoroutine(this.window.coTryAddToTotal(text));
			if (this.window.NumberText != null)
			{
				this.textObj = this.window.NumberText.gameObject;
			}
		}
		yield return null;
		yield break;
	}

	public void PlayTextAnimation()
	{
		if (this.textObj == null)
		{
			return;
		}
		CameraUtils.SetLayerRecursively(this.textObj, CommonConfig.LAYER_INDEX_EFFECTS);
		AddObjToClearList(this.textObj);
		// The roll-up is finished before the total text is reattached and measured, so the width
		// used below belongs to the final value.
		this.textObj.transform.localPosition = new Vector3(this.textObj.transform.localPosition.x, this.textObj.transform.localPosition.y, 325f);
		this.window.CutOffRollUp();
        this.window.ReAttachTotalText();
        float textWidth = this.window.NumberText.GetEstimatedMeshBoundsForString(this.window.NumberText.text).size.x;
        // Centres the text horizontally. For example, a width of 200 targets screen-centre x −
        // 100.
        this.move = this.textObj.transform.positionTo(0.4f, new Vector3(ScreenUtils.ScreenCenterPosition.x - textWidth / 2f, ScreenUtils.ScreenCenterPosition.y, this.textObj.transform.localPosition.z), false);
		this.move.easeType = GoEaseType.Linear;
	}

	/// <summary>
	/// The first call loads the prefab and records its Y. Later calls reuse that object and place
	/// it at originalHintPosY + offset, so offsets do not add up. For example, 100 + 20 gives 120,
	/// and a later offset of 0 gives 100 again.
	/// </summary>
	public System.Collections.IEnumerator coDisplayHintText(string s, bool goAway, int textSize, int offset = 0)
	{
		if (this.hintScript == null)
		{
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "Prefabs/WheelBonus/HintText", delegate(GameObject prefab)
			{
				GameObject hintObject = UnityEngine.Object.Instantiate(prefab);
				this.hintScript = hintObject.GetComponent<tk2dTextMesh>();
				tk2dTextMeshUtils.SetText(this.hintScript, s);
				this.hintScript.formatting = true;
				this.hintScript.wordWrapWidth = textSize;
				this.hintScript.Commit();
				GameObject dialogAnchor = ViewManager.GetInstance().GetDialogAnchor();
				this.originalHintPosY = hintObject.transform.position.y;
				hintObject.transform.position = new Vector3(dialogAnchor.transform.position.x, hintObject.transform.position.y + offset, hintObject.transform.position.z);
				HintTextScript animationController = hintObject.GetComponent<HintTextScript>();
				if (animationController != null)
				{
					animationController.StartAnimation(goAway);
				}
				this.AddObjToClearList(hintObject);
			}, false, false, false, true);
		}
		else
		{
			GameObject hintText = this.hintScript.gameObject;
			tk2dTextMeshUtils.SetText(this.hintScript, s);
			this.hintScript.formatting = true;
			this.hintScript.wordWrapWidth = textSize;
			this.hintScript.Commit();
			GameObject dialogAnchor = ViewManager.GetInstance().GetDialogAnchor();
			hintText.transform.position = new Vector3(dialogAnchor.transform.position.x, this.originalHintPosY + offset, hintText.transform.position.z);
			HintTextScript animationController = hintText.GetComponent<HintTextScript>();
			if (animationController != null)
			{
				animationController.StartAnimation(goAway);
			}
		}
		yield break;
	}

	/// <summary>
	/// The effect goes under the subview, 10 units nearer the camera, using the target's rotation.
	/// </summary>
	public void SpawnPassedEffectOnPassedWedge(GameObject targetObject, GameObject effectPrefab)
	{
		GameObject effect = UnityEngine.Object.Instantiate(effectPrefab);
		effect.transform.parent = ScreenUtils.GetSubview();
        Vector3 effectPosition = targetObject.transform.position;
        effectPosition.z = effectPosition.z - 10;
		effect.transform.position = effectPosition;
		effect.transform.rotation = targetObject.transform.rotation;
	}

	public void ClearWheelEffects()
	{
		if (this.hintScript != null)
		{
			UnityEngine.Object.Destroy(this.hintScript.gameObject);
			// Set to null so the next hint loads a fresh prefab.
			this.hintScript = null;
		}
		if (this.flyingWedge != null)
		{
			CameraUtils.SetLayerRecursively(this.flyingWedge.gameObject, CommonConfig.LAYER_INDEX_TRANSPARENT);
			if (this.flyingWedge.GetComponent<WedgeEffectScript>() != null)
			{
				// Stops the wedge's flight from returning it to the main layer, which also
				// prevents its landing burst.
				this.flyingWedge.GetComponent<WedgeEffectScript>().HasBeenCleared = true;
			}
		}
		if (this.window != null && this.window.MovingRoot != null)
		{
			CameraUtils.SetLayerRecursively(this.window.MovingRoot, CommonConfig.LAYER_INDEX_TRANSPARENT);
			// ShowTotal starts the roll-up and CutOffRollUp jumps to the total, so the next Update
			// shows the final value.
			this.window.ShowTotal();
			this.window.CutOffRollUp();
		}
	}
}
