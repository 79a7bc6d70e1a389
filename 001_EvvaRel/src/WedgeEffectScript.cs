/*
 * Flies a copy of a won wedge from the wheel into the next free slot of the calculation window,
 * then animates the text it carries. Init registers the object for clearing and reserves a slot
 * through getDestination, which must run before startAnimation because the flight reads
 * destinationWedge. WedgeFlyAnimation waits on the transparent layer, then sets updatePostion so
 * Update moves the object along a curved path each frame while Go tweens turn and rescale it. When
 * the flight time ends it starts playPostLandingAnimation. HasBeenCleared is set by the effects
 * controller and keeps a cleared wedge off the main layer.
 */
using System;
using UnityEngine;

public class WedgeEffectScript : MonoBehaviour
{
	private bool instant;

	private GameObject windowObj;

	private WheelCalculationWindowScript windowScript;

	private GameObject destinationWedge;

	private tk2dTextMesh textMesh;

	private bool updatePostion;

	private bool shouldShowAnimation = true;

	private float startTime;

	private float wedgeWaitTime = 1f;

	/// <summary>
	/// Overwritten with 0.01 or 0.6 in WedgeFlyAnimation before updatePostion turns on, so Update
	/// never divides by this starting value.
	/// </summary>
	private float wedgeFlyTime = 19.40f;

	/// <summary>
	/// Height of the early rise in Update's vertical curve. It cancels out at the end of the
	/// flight, so the wedge still lands on the slot.
	/// </summary>
	private float startingYoffset = 750f;

	private Vector3 startPos;

	public bool HasBeenCleared;

	public WedgeEffectScript()
	{
	}

	/// <summary>
	/// _wedgeOrigin is not read here. If the window object or its script is missing, the wedge is
	/// still registered for clearing but gets no slot, no animation and no text setup.
	/// </summary>
	public void Init(GameObject _windowObj, GameObject _wedgeOrigin, bool _instant = false, bool _shouldShowAnimation = true)
	{
		this.windowObj = _windowObj;
		this.instant = _instant;
		this.shouldShowAnimation = _shouldShowAnimation;

		EffectsManager.GetInstance().WheelGameEffectsCtrller.AddObjToClearList(base.gameObject);
		if (this.windowObj != null)
		{
			this.windowScript = this.windowObj.GetComponent<WheelCalculationWindowScript>();
			if (this.windowScript != null)
			{
				this.getDestination();
				this.startAnimation();
				this.setTextMaterial();
			}
		}
	}

	private void setTextMaterial()
	{
		this.textMesh = base.gameObject.GetComponentInChildren<tk2dTextMesh>();
		if (this.textMesh != null)
		{
			// The wrap width depends only on whether the text holds an upper-case X, because
			// Contains is case-sensitive.
			if (this.textMesh.text.Contains("X"))
			{
				this.textMesh.wordWrapWidth = 1000;
			}
			else
			{
				this.textMesh.wordWrapWidth = 1;
			}
			// COLLECT text is committed only inside the load callback, after its material is
			// swapped. Any other text is committed at once.
			if (!this.textMesh.text.Contains("COLLECT"))
			{
				this.textMesh.Commit();
			}
			else
			{
				AssetBundleManager.GetAssetFromBundle<Material>("main", "FontData/System_CoopBlackShaded-Whitematerial", delegate(Material material)
				{
					this.textMesh.GetComponent<Renderer>().material = material;
					this.textMesh.Commit();
				}, false, false, false, true);
			}
		}
	}

	private void startAnimation()
	{
		// instant skips only the highlight particles. If shouldShowAnimation is false, there is no
		// flight at all and the wedge stays where it was spawned.
		if (!this.instant)
		{
			base.StartCoroutine(this.SpawnHighlightParticles());
		}
		if (this.shouldShowAnimation)
		{
			base.StartCoroutine(this.WedgeFlyAnimation());
		}
	}

	private System.Collections.IEnumerator SpawnHighlightParticles()
	{
		// Each load is awaited in turn, so the two highlights spawn one after the other. Both copy
		// the wedge's pose at load time and are registered for clearing.
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/wheelbonus/effects/WedgeEffects/Winning_Wedge_01", delegate(GameObject prefab)
		{
			GameObject highlight = UnityEngine.Object.Instantiate(prefab);
			highlight.transform.position = base.transform.position;
			highlight.transform.rotation = base.transform.rotation;
			EffectsManager.GetInstance().WheelGameEffectsCtrller.AddObjToClearList(highlight);
		}, false, false, false, true);
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/wheelbonus/effects/WedgeEffects/WedgeEffect", delegate(GameObject prefab)
		{
			GameObject highlight = UnityEngine.Object.Instantiate(prefab);
			highlight.transform.position = base.transform.position;
			highlight.transform.rotation = base.transform.rotation;
			EffectsManager.GetInstance().WheelGameEffectsCtrller.AddObjToClearList(highlight);
		}, false, false, false, true);
		yield break;
	}

	private void getDestination()
	{
		try
		{
			// Reads the window's shared counter and then advances it, so each wedge takes the next
			// slot. If the index is out of range, the exception is swallowed, the counter is not
			// advanced and destinationWedge stays null.
			this.destinationWedge = this.windowScript.Wedges[this.windowScript.NumOfWedgesHaveBeenShown];
			this.windowScript.NumOfWedgesHaveBeenShown++;
			this.destinationWedge.gameObject.SetActive(true);
		}
		catch
		{
		}
	}

	// Update is called once per frame
	private void Update()
	{
		if (this.updatePostion)
		{
			// Fraction of the flight elapsed since startTime. For example, 0.3 s into a 0.6 s
			// flight gives 0.5.
			float progress = (Time.time - this.startTime) / this.wedgeFlyTime;
			if (progress > 1f)
			{
				// Once past the end, the wedge snaps onto the slot, 10 units nearer the camera,
				// and per-frame movement stops.
				base.transform.position = this.destinationWedge.transform.position + Vector3.back * 10f;
				this.updatePostion = false;
			}
			else
			{
				Vector3 flightDistance = this.destinationWedge.transform.position - this.startPos;
				float increasedX = flightDistance.x * progress;
				// Rises linearly by startingYoffset, while the quartic term pulls it toward the
				// target late in the flight. For a target 200 above the start at progress 0.5: 375
				// + (200 − 750) × 0.0625 = 340.6. At progress 1 the sum is exactly 200.
				float increasedY = this.startingYoffset * progress + (flightDistance.y - this.startingYoffset) * progress * progress * progress * progress;
				base.transform.position = this.startPos + new Vector3(increasedX, increasedY, 0f);
			}
		}
	}

	private void LateUpdate()
	{
		if (this.textMesh != null)
		{
			// Runs after all Update calls, so the text's local z is forced back to −3 every frame
			// whatever changed it.
			this.textMesh.transform.localPosition = new Vector3(this.textMesh.transform.localPosition.x, this.textMesh.transform.localPosition.y, -3);
		}
	}

	private System.Collections.IEnumerator CreateTrailEffects()
	{
		// The trail is parented to the wedge so it follows the flight. It is placed 50 units up
		// and 10 units nearer.
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "Prefabs/WheelBonus/Effects/WinningTrailEffect", delegate(GameObject prefab)
		{
			GameObject trail = UnityEngine.Object.Instantiate(prefab);
			trail.transform.parent = base.transform;
            Vector3 trailPosition = base.transform.position + Vector3.up*50f;
            trailPosition.z = trailPosition.z - 10;
			trail.transform.position = trailPosition;
			trail.transform.rotation = base.transform.rotation;
		}, false, false, false, true);
		yield break;
	}

	private System.Collections.IEnumerator CreateFinalBurstEffects()
	{
		// A wedge left on the transparent layer, which is what happens once it has been cleared,
		// gets no burst. The burst goes under the subview, not the wedge.
		if (base.gameObject.layer == CommonConfig.LAYER_INDEX_MAIN)
		{
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "Prefabs/WheelBonus/Effects/WinningBurstEffect", delegate(GameObject prefab)
			{
				GameObject burst = UnityEngine.Object.Instantiate(prefab);
				burst.transform.parent = ScreenUtils.GetSubview();
                Vector3 burstPosition = base.transform.position + Vector3.up * 50f;
                burstPosition.z = burstPosition.z - 10;
				burst.transform.position = burstPosition;
				burst.transform.rotation = base.transform.rotation;
			}, false, false, false, true);
		}
		yield break;
	}

	private System.Collections.IEnumerator WedgeFlyAnimation()
	{
		if (!this.instant)
		{
			base.StartCoroutine(this.CreateTrailEffects());
		}
		if (this.instant)
		{
			this.wedgeFlyTime = 0.01f;
		}
		else
		{
			this.wedgeFlyTime = 0.6f;
		}
		CameraUtils.SetLayerRecursively(base.gameObject, CommonConfig.LAYER_INDEX_TRANSPARENT);
		// The wedge waits wedgeWaitTime on the transparent layer. It returns to the main layer
		// only if it was not cleared in the meantime.
		yield return new WaitForSeconds(this.wedgeWaitTime);
		if (!this.HasBeenCleared)
		{
			CameraUtils.SetLayerRecursively(base.gameObject, CommonConfig.LAYER_INDEX_MAIN);
		}
		this.updatePostion = true;
		this.startTime = Time.time;
		this.startPos = base.transform.position;
		// The difference is wrapped into −180..180 so the turn takes the short way. For example, a
		// slot at 350° and a wedge at 10° give 340, which becomes −20.
		float zRotation = this.destinationWedge.transform.rotation.eulerAngles.z - base.transform.rotation.eulerAngles.z;
		while (zRotation > 180f)
		{
			zRotation -= 360f;
		}
		while (zRotation < -180f)
		{
			zRotation += 360f;
		}
		// The wedge is reparented before its scale tween, so its final scale is relative to the
		// slot.
		base.transform.parent = this.destinationWedge.transform;
		GoTween turn = base.transform.eularAnglesTo(this.wedgeFlyTime, base.transform.rotation.eulerAngles + Vector3.forward * zRotation);
		turn.easeType = GoEaseType.Linear;
		float scaleMultiplier = 1f;
		tk2dSprite wedgeSprite = base.GetComponentInChildren<tk2dSprite>();
		if (wedgeSprite != null)
		{
			// The target scale is the inverse of the child sprite's x scale, which offsets that
			// scale. A sprite at 2 ends at 0.5; without a sprite the target is 1.
			scaleMultiplier = 1f / wedgeSprite.scale.x;
		}

		GoTween scale = base.transform.scaleTo(this.wedgeFlyTime, Vector3.one * scaleMultiplier);
		scale.easeType = GoEaseType.Linear;
		yield return new WaitForSeconds(this.wedgeFlyTime);
		base.StartCoroutine(this.playPostLandingAnimation());
		yield break;
	}

	/// <summary>
	/// The grow, move and shrink tweens are all relative. A four-character value grows by 4 and
	/// later shrinks by 3.1, ending 0.9 above its starting scale.
	/// </summary>
	private System.Collections.IEnumerator playPostLandingAnimation()
	{
		base.StartCoroutine(this.CreateFinalBurstEffects());
		if (this.textMesh != null)
		{
			float textAnimateTime = 0.2f;
			GoTween textScale;
			if(this.textMesh.text.Contains("COLLECT"))
			{
				textScale = this.textMesh.gameObject.transform.scaleTo(textAnimateTime, 3.5f, true);
			}
			else
			{
				textScale = this.textMesh.gameObject.transform.scaleTo(textAnimateTime, 4f, true);
			}
			textScale.easeType = GoEaseType.Linear;
			if(!this.textMesh.text.Contains("COLLECT"))
			{
				Vector3 offset = Vector3.up * 15.5f;
				GoTween textMove = this.textMesh.gameObject.transform.positionTo(textAnimateTime, offset, true);
				textMove.easeType = GoEaseType.Linear;
			}
			// Holds the enlarged text for 0.6 s, three times the grow time, before shrinking it in
			// half the grow time.
			yield return new WaitForSeconds(textAnimateTime * 3);
			// COLLECT text and values of up to three characters shrink by 2.9. Four characters
			// shrink by 3.1, and five or more by 3.7.
			float tScale = -2.9f;
			if(!this.textMesh.text.Contains("COLLECT"))
			{
				if (this.textMesh.text.Length > 3)
				{
					tScale = -3.1f;
				}
				if (this.textMesh.text.Length > 4)
				{
					tScale = -3.7f;
				}
			}
			GoTween textShrink = this.textMesh.gameObject.transform.scaleTo(textAnimateTime * 0.5f, tScale, true);
			textShrink.easeType = GoEaseType.Linear;
		}
		yield break;
	}
}
