using System.Collections.Generic;
using System.Collections;
using System;
using System.Diagnostics;
using UnityEngine;

public class BonusPurchaseWheelCore : WheelBonusCore {
	public static string SHOW_SPIN_AFTER_PURCHASE_RECOVER = "showSpinBonusAfterBonusRecover";

	private GameObject wheelTextPrefab;
	private GameObject wedgePrefab;
	private Color maxMultiplierSliceColor = Util.col(0xFFB022); // Equivalent of Color.NGUIParse("#FFB022");

	// Indexed with wedgebonus WedgeValues, create an array of colors to be applied at specific indices
	private Color[] defaultColors = 
	{
		Util.col(0xFFB022),	
		Util.col(0xA629FF),
		Util.col(0x58127E), 
		Util.col(0x855DDB),
		Util.col(0xA01F9B),
		Util.col(0xA629FF), 
		Util.col(0x855DDB), 
		Util.col(0x58127E), 
		Util.col(0xA01F9B), 
		Util.col(0x855DDB), 
	};

	/// <summary>
	/// The wedges are held by index, so the wheel must have exactly ten sections; higher indices
	/// are rejected by the range checks.
	/// </summary>
	private GameObject[] wedges = new GameObject[10]; // hard coded, if we were to increase the number of wedges to 12 or 16, logic will have to change.

	private void Awake()
	{
		// horizontal display
		horizontalDisplay = true;
		this.wheelStartOffsetAngle = 0;
		// This allows us to start the wedges on any specific default color, doing this now because the
		// setWedgColors called by the base class is to sloppy for Byzantine machine colors
		// if we want to change this wedge layout .. then this will need to be upadated
		this.wedgeIndexColors = defaultColors;
	}

	/// <summary>
	/// Left empty on purpose, so the base class does not overwrite the colours set in Awake.
	/// </summary>
	public override void setWedgeIndexColors()
    {

    }

	public void PrepareMaxWedgeColors()
	{
		foreach (int index in this.MaxWedgeIndices)
		{
			if(index >= 0 && index < this.wheelTexts.Length && this.wheelTexts[index] != null)
			{
				this.wheelTexts[index].color = Util.col(255, 244, 90);
			}

			// This runs even when the text check fails; UpdateWedgeIndexColor does its own range
			// check.
			this.UpdateWedgeIndexColor (index, maxMultiplierSliceColor);
		}
	}

	public IEnumerable<int> MaxWedgeIndices { get;set; }

    public override float HorizontalTextScale
    {
        get
        {
            return .54f;
        }
    }

	/// <summary>
	/// Gets the glint offset.
	/// </summary>
	/// <returns>The glint offset.</returns>
	public override Vector3 getGlintOffset()
	{
		// The glint is placed far off screen, which keeps it out of view.
		return new Vector3(0, -1000000, 0);
	}

	/// <summary>
	/// Gets the wedge prefab.
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="callback">Callback.</param>
	public override IEnumerator GetWedgePrefab(int index, AssetBundleManager.AssetLoadedCallback<GameObject> callback)
	{
		yield return null;
		if (wedgePrefab != null)
		{
			callback(wedgePrefab);
		}
		else
		{
			Coroutine<GameObject> coGetView =  AssetBundleManager.GetAssetFromBundle<GameObject>("dailybonus", "prefabs/Wedge");
			yield return coGetView.coroutine;

			// The loaded prefab is cached and its layer is changed once; later wedges reuse it.
			wedgePrefab = coGetView.Value;
			ViewManager.ChangeLayersRecursively(wedgePrefab, "Dialog");
			callback(wedgePrefab);
		}
	}

	public override void updateWedgeColor(int i)
	{
		if(i < 0 || i >= this.wedgeIndexColors.Length || i >= this.wedges.Length)
		{
			Trace.TraceError("Index: " + i + " is out of range for updating wedge color of bonus purchase wheel!");
			return;
		}

		this.wedges[i].GetComponentInChildren<tk2dBaseSprite>().color = this.wedgeIndexColors[i]; 
	}

	public void UpdateWedgeIndexColor(int wedgeIndex, Color newColor)
	{
		if(wedgeIndex < 0 || wedgeIndex >= this.wedgeIndexColors.Length || wedgeIndex >= this.wedges.Length)
		{
			Trace.TraceError("Index: " + wedgeIndex + " is out of range for updating wedge color of bonus purchase wheel!");
			return;
		}

		this.wedgeIndexColors[wedgeIndex] = newColor;

		this.updateWedgeColor(wedgeIndex);
	}

	//This is now the main wedge setup function in wedges
	/// <summary>
	/// Applies the treatment to wedge object at the given index.
	/// </summary>
	/// <returns>The to wedge game object.</returns>
	/// <param name="wedgeGO">Wedge game object.</param>
	/// <param name="index">Index.</param>
	public override IEnumerator ApplyTreatmentToWedgeAtIndex(GameObject wedgeGO, int index)
	{
		wedges[index] = wedgeGO;
		tk2dBaseSprite wedgeSprite = wedgeGO.GetComponentInChildren<tk2dBaseSprite>();
		// Colours must be set in Awake before the wedges are built, since this reads
		// wedgeIndexColors[index].
		wedgeSprite.color = wedgeIndexColors[index];

	    //handle text prefab
        if (!wheelTextPrefab)
        {
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
                "dailybonus",
                "Prefabs/Text/WheelText",
                 (GameObject prefab) =>
                 {
                     wheelTextPrefab = prefab;
                 });

        }

        GameObject textGo = Instantiate(wheelTextPrefab, Vector3.zero, Quaternion.identity);
        textGo.name = "WheelText_" + index;

        textGo.transform.parent = wedgeGO.transform;
        textGo.transform.localPosition = new Vector3(30f, 428f, -10);
        textGo.layer = LayerMask.NameToLayer("Dialog");

		// Text rotation counters the wedge angle, e.g. index 2 of ten, horizontal: -90 + 72 = -18,
		// applied as 18.
		float rot = ((this.horizontalDisplay) ? -90 : 0) + (360f / wheelSections * index);
        textGo.transform.eulerAngles = new Vector3(0, 0, -rot);

        tk2dTextMesh mesh = textGo.GetComponent<tk2dTextMesh>();
        tk2dTextMeshUtils.SetText(mesh, index.ToString());
        mesh.LineSpacing = -100;
        mesh.Commit();
        wheelTexts[index] = mesh;
	}

	public override IEnumerator BuildDecor()
	{
		// Create the new Flipper
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
            "Main",
            "Prefabs/Dialogs/PB_Flipper",
            (GameObject prefab) =>
            {
                GameObject flipper = Instantiate(prefab, Vector3.zero, Quaternion.identity);
                flipper.layer = LayerMask.NameToLayer("Dialog");
                flipper.transform.parent = transform.parent;
                flipper.GetComponent<WheelBonusFlipper>().setTargetWheel(this);
                flipper.SetActive(false);
            });


	}

	/// <summary>
	/// Spins the helper.
	/// Spin the wheel around until we are told to stop.
	/// </summary>
	/// <returns>The helper.</returns>
	protected override IEnumerator SpinHelper()
	{
		isSpinning = true;

		float lastAngle = offsetAngle = this.transform.eulerAngles.z;
		float startTime = lastTime = Time.unscaledTime;
		currentAngle = 0;

		// The tween moves currentAngle relative to the start, so the wheel first swings back by
		// rampUpTargetAngle with a BackIn ease.
		GoTween rampUpTween = Go.to(this, rampUpTime, new GoTweenConfig().floatProp("currentAngle", lastAngle + rampUpTargetAngle - offsetAngle));		
		rampUpTween.easeType = GoEaseType.BackIn;
		// The tween is paused and stepped by hand with unscaled time, so the spin ignores
		// Time.timeScale.
		rampUpTween.pause();

		// ramp up velocity
		while (rampUpTween.completedIterations == 0)
		{
			lastAngle = currentAngle + offsetAngle;
			rampUpTween.update(Time.unscaledTime - lastTime);

			this.transform.eulerAngles = new Vector3(this.transform.eulerAngles.x, this.transform.eulerAngles.y, currentAngle + offsetAngle);

			if(rampUpTween.completedIterations == 0) //this ensures the currentAngle and lastAngle will be different to avoid division by zero below
				lastTime = Time.unscaledTime;
			yield return null;
		}

		if (rampUpTween != null)
		{
			rampUpTween.destroy();
		}
		
		// The cruising speed is taken from the last ramp frame, so the hand-off to constant speed
		// keeps the same speed without a jump.
		rotationalVelocity = (currentAngle + offsetAngle - lastAngle) / ((startTime + rampUpTime) - lastTime);

		// spin wheel at const velocity until we are told to stop
		while (!stopping)
		{
			currentAngle += rotationalVelocity * (Time.unscaledTime - lastTime);
			this.transform.eulerAngles = new Vector3(this.transform.eulerAngles.x, this.transform.eulerAngles.y, currentAngle + offsetAngle);
			lastTime = Time.unscaledTime;
			yield return null;
		}

		// when we are told to stop we will fall thru here
	}

	/// <summary>
	/// Stops the spin at wedge index.
	/// Called when we know what wedge index the player is going to land on and is
	/// used to finish off the spin at said index target.
	/// </summary>
	/// <returns>The spin at wedge index.</returns>
	/// <param name="index">Index.</param>
	public override IEnumerator StopSpinAtWedgeIndex(int index)
	{
		stopping = true;

		// Only the sign of the velocity is used; a zero velocity would give NaN here.
		float direction = rotationalVelocity / Mathf.Abs(rotationalVelocity);
		float initialAngle = this.transform.eulerAngles.z;
		float newAngle = initialAngle;

		// A random pad of up to a third of a wedge on either side, e.g. up to 12 degrees for ten
		// wedges, so the wheel does not always land in the wedge's centre.
		float randPadOnOneSide = UnityEngine.Random.Range(0.0f,(360f / wheelSections) / 3) * ((UnityEngine.Random.Range(0,10) % 2 == 0) ? 1 : -1);

		this.targetAngle = index * (360f / wheelSections) + randPadOnOneSide + this.DefaultAngle;
		// Slowdown starts wheelStopAnglePad degrees before the target, so with a pad of 720 the
		// wheel turns two more times while slowing.
		float targetStopAngle = (this.targetAngle - wheelStopAnglePad * direction);

		// if its aint at the current speed ..... increase target 1 rotation en toto
		while(targetStopAngle * direction < newAngle) 
		{
			this.targetAngle += 360f * direction;
			targetStopAngle += 360f * direction;
		}

		while (newAngle * direction < targetStopAngle * direction)
		{
			currentAngle = currentAngle + rotationalVelocity * (Time.unscaledTime - lastTime);
            newAngle += rotationalVelocity * (Time.unscaledTime - lastTime);
            this.transform.eulerAngles = new Vector3(this.transform.eulerAngles.x, this.transform.eulerAngles.y, currentAngle + offsetAngle);
            lastTime = Time.unscaledTime;
			yield return null;
		}
		
		float deltaAngle = (targetAngle - newAngle) * direction;	
		float initialVelocity = rotationalVelocity;

		while(deltaAngle > 1f)
		{
			// Speed falls from the cruise value toward zero as the remaining angle shrinks, and
			// the scale keeps it from stalling early. It is capped at the cruise speed, and the
			// loop ends within one degree of the target.
			rotationalVelocity = Mathf.Lerp(initialVelocity, 0, 1-deltaAngle/(targetAngle-targetStopAngle) * direction);
			rotationalVelocity *= excessVelocityScale;

			if(rotationalVelocity * direction > initialVelocity * direction)
			{
				rotationalVelocity = initialVelocity;
			}

			currentAngle += rotationalVelocity * Time.unscaledDeltaTime;
			newAngle += rotationalVelocity * Time.unscaledDeltaTime;
			this.transform.eulerAngles = new Vector3(this.transform.eulerAngles.x, this.transform.eulerAngles.y, currentAngle + offsetAngle);
			deltaAngle = (targetAngle - newAngle) * direction;
			lastTime = Time.unscaledTime;

			yield return null;
		}

        targetAngle = currentAngle + offsetAngle;

		float timeGiven = .5f;

		if (requestRotateBackValue != null)
		{	
			// lets give a little rotation back for all the extra juice
			targetAngle += requestRotateBackValue();
			// The settle time grows with the rotate-back amount, e.g. 9 degrees gives 1.6 seconds.
			timeGiven = 1.6f * (requestRotateBackValue() / 9);
		}
		else
		{
			targetAngle += 2;
		}

		GoTween rampUpTween = Go.to(this, timeGiven, new GoTweenConfig().floatProp("currentAngle", targetAngle - offsetAngle));		
		rampUpTween.easeType = GoEaseType.BounceInOut;
		rampUpTween.pause();

		while (rampUpTween.completedIterations == 0)
		{
			rampUpTween.update(Time.unscaledTime - lastTime);
			this.transform.eulerAngles = new Vector3(this.transform.eulerAngles.x, this.transform.eulerAngles.y, currentAngle + offsetAngle);
			if(rampUpTween.completedIterations == 0) //this ensures the currentAngle and lastAngle will be different to avoid division by zero below
				lastTime = Time.unscaledTime;
			yield return null;
		}

		if (rampUpTween != null)
		{
			rampUpTween.destroy();                 
		}
	}
}
