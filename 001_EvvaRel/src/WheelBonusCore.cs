/*
 * Spins a wheel made of wheelSections wedges and stops it on a chosen wedge. BuildWheel loads and
 * places the wedges and starts an idle glint loop. Spin ramps up with an eased tween and then
 * turns at a constant rate. StopSpinAtWedgeIndex sets the stopping flag that ends the constant
 * turning, then coasts, decelerates onto the target and settles with a short bounce. Every stage
 * writes the shared currentAngle, offsetAngle, rotationalVelocity and lastTime fields and applies
 * currentAngle + offsetAngle as the Z rotation. updateDisplayValues writes wedge labels and
 * colours into wheelTexts and wedgeIndexColors, which subclasses provide.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Audio;
using EvvaRel.Framework;

public abstract class WheelBonusCore : MonoBehaviour
{

    /// <summary>
    /// Seconds the ramp-up tween takes before the wheel turns at constant speed.
    /// </summary>
    public float rampUpTime = 1.0f;
    /// <summary>
    /// Degrees the ramp-up tween turns the wheel beyond its starting angle.
    /// </summary>
    public float rampUpTargetAngle = 90f;
    public int wheelSections = 10;
    /// <summary>
    /// Degrees before the target angle at which the stop sequence switches from coasting to slowing
    /// down.
    /// </summary>
    public float wheelStopAnglePad = 90f;
    /// <summary>
    /// Multiplier applied to the slowing-down velocity; the result is capped at the coasting
    /// velocity.
    /// </summary>
    public float excessVelocityScale = 1f;
    public float rampDownSectionsDelta = 6f;
    /// <summary>
    /// Z rotation given to the wheel once BuildWheel has finished.
    /// </summary>
    public float wheelStartOffsetAngle = 4.5f;
	
	
	public abstract void setWedgeIndexColors();
	public abstract Vector3 getGlintOffset();
	public abstract void updateWedgeColor(int i);

	protected Color[] wedgeIndexColors;
	protected tk2dTextMesh[] wheelTexts;

	/// <summary>
	/// Set by SpinHelper; it is cleared only by SetStatusStopped, not when a stop sequence ends.
	/// </summary>
	protected bool isSpinning;
	protected float rotationalVelocity;
    /// <summary>
    /// Time.time of the last frame applied to the rotation; every stage measures its frame step
    /// from it.
    /// </summary>
    protected float lastTime;

    /// <summary>
    /// Set by StopSpinAtWedgeIndex; it ends SpinHelper's constant-speed loop.
    /// </summary>
    protected bool stopping;

    /// <summary>
    /// Optional callback giving the extra degrees and duration of the final settle in
    /// StopSpinAtWedgeIndex.
    /// </summary>
    protected Func<float> requestRotateBackValue;

    /// <summary>
    /// Creates the list on first access, so wedges can be added from BuildWheel without prior
    /// setup.
    /// </summary>
    public List<GameObject> WheelPiecesReference
    {
        get
        {
            if (this.wheelPiecesReference == null)
            {
                this.wheelPiecesReference = new List<GameObject>();
            }
            return this.wheelPiecesReference;
        }
    }

    protected List<GameObject> wheelPiecesReference;

    protected float _currentAngle;
    /// <summary>
    /// The spin tweens set this through the property name "currentAngle", so renaming it breaks
    /// them. It is measured relative to offsetAngle.
    /// </summary>
    public float currentAngle
    {
        get
        {
            return this._currentAngle;
        }
        set
        {
            this._currentAngle = value;
        }
    }

    public float offsetAngle;

    public bool horizontalDisplay = false;

    public virtual float HorizontalTextScale
    {
        get
        {
            return 0.34f;
        }
    }

    public virtual float VerticalTextScale
    {
        get
        {
            return 0.24f;
        }
    }

    public float DefaultAngle;

    protected int lastLargestSlice;

	/// <summary>
	/// Moves the colour at largestIndex into the slot of the previous largest index, then sets
	/// largestIndex to Util.col(255) on each channel. Example: with colours [A, B, C] and
	/// lastLargestSlice 0, calling it with 2 gives [C, B, col(255)]. Repeating the same index does
	/// nothing. wedgeIndexColors must already exist, which setWedgeIndexColors provides during
	/// BuildWheel.
	/// </summary>
	public void SetMaxWedgeColor(int largestIndex)
	{
		if (largestIndex == lastLargestSlice)
		{
			return;
		}
		Color tempColor = wedgeIndexColors[largestIndex];
		wedgeIndexColors[lastLargestSlice] = tempColor;
		
		wedgeIndexColors[largestIndex] = new Color(Util.col(255), Util.col(255), Util.col(255));
		lastLargestSlice = largestIndex;
	}

    public float targetAngle = 0f;

    public void setRotateBackRequest(Func<float> cbk)
    {
        requestRotateBackValue = cbk;
    }

    public virtual IEnumerator BuildWheel()
    {
        // The idle glint loop starts at once and keeps running for as long as this component runs
        // coroutines.
        this.StartCoroutine(this.IdlePass());
        this.wheelTexts = new tk2dTextMesh[this.wheelSections];
        this.setWedgeIndexColors();
        for (int i = 0; i < this.wheelSections; i++)
        {
            GameObject go = null;
            // Waits for the prefab callback before placing the wedge. A null prefab adds nothing
            // to WheelPiecesReference, so list positions match section indices only when every
            // prefab loads.
            yield return StartCoroutine(GetWedgePrefab(i, delegate(GameObject obj)
            {
                GameObject wedgePrefab = obj;
                if (wedgePrefab != null)
                {
                    go = Instantiate(wedgePrefab, Vector3.zero, Quaternion.identity);

                    go.transform.parent = transform;
                    go.transform.localPosition = new Vector3(0f, 0f, 5f);
                    // Wedges are spaced evenly clockwise; with 10 sections, wedge 3 sits at -108
                    // degrees.
                    go.transform.eulerAngles = new Vector3(0f, 0f, -i * (360f / wheelSections));
                    this.WheelPiecesReference.Add(go);
                }
            }));

            // go can still be null here if the prefab failed to load.
            yield return StartCoroutine(ApplyTreatmentToWedgeAtIndex(go, i));
        }

        yield return StartCoroutine(this.BuildDecor());

        base.transform.eulerAngles = new Vector3(base.transform.eulerAngles.x, base.transform.eulerAngles.y, this.wheelStartOffsetAngle);

		yield break;
	}
	
    /// <summary>
    /// Out-of-range indices log an error and return null. It reads the backing field, which is only
    /// filled once WheelPiecesReference has been used.
    /// </summary>
    public GameObject GetWedge(int i)
    {
        if (i < 0 || i >= this.wheelPiecesReference.Count)
        {
            System.Diagnostics.Trace.TraceError("The index you're trying to retrieve is out of bounds for wheel bonus, tried with: " + i + " but count is: " + wheelPiecesReference.Count);
            return null;
        }
        return this.wheelPiecesReference[i];
    }

    /// <summary>
    /// Lazily maps each index through GetWedge. A null sequence yields nothing, and invalid indices
    /// yield null entries.
    /// </summary>
    public IEnumerable<GameObject> GetWedges(IEnumerable<int> wedgeIndices)
    {
        if (wedgeIndices == null)
        {
            yield break;
        }
        foreach (int wedgeIndex in wedgeIndices)
        {
            yield return GetWedge(wedgeIndex);
        }
    }

    /// <summary>
    /// Default version waits one frame, logs an error and reports null, so no wedge is created
    /// unless a subclass overrides it.
    /// </summary>
    public virtual IEnumerator GetWedgePrefab(int index, AssetBundleManager.AssetLoadedCallback<UnityEngine.GameObject> callback)
    {
        yield return null;
        PSLog.LogError(this, "GetWedgePrefab needs to be overridden in subclass!");
        callback(null);
    }

    public virtual IEnumerator ApplyTreatmentToWedgeAtIndex(GameObject wedgeGO, int index)
    {
        yield return null;
    }

    public virtual IEnumerator BuildDecor()
    {
        yield return null;
        PSLog.LogError(this, "BuildDecor needs to be overridden in subclass!");
    }

    public bool IsSpinning()
    {
        return this.isSpinning;
    }

    public void SetStatusStopped()
    {
        isSpinning = false;
        stopping = false;
    }

    public virtual void Spin()
    {
        StartCoroutine(SpinHelper());
    }

    protected virtual IEnumerator SpinHelper()
    {
        isSpinning = true;

        WheelBonusCore core = this;
        // Records the current Z rotation as offsetAngle and restarts currentAngle from 0, so
        // currentAngle only counts rotation made by this spin.
        float lastAngle = (core.offsetAngle = core.transform.eulerAngles.z);
        float startTime = (core.lastTime = Time.time);
        currentAngle = 0f;

        // Because lastAngle equals offsetAngle here, the tween target is simply rampUpTargetAngle.
        // BackIn easing pulls back slightly before turning forward.
        GoTween rampUpTween = Go.to(this, this.rampUpTime, new GoTweenConfig().floatProp("currentAngle", lastAngle + this.rampUpTargetAngle - this.offsetAngle));
        rampUpTween.easeType = GoEaseType.BackIn;
        // The tween is paused and advanced by hand with the time since lastTime, so rotation and
        // timing stay under this loop's control.
        rampUpTween.pause();
        while(rampUpTween.completedIterations == 0)
        {
            // Holds the angle from before this frame's step, so the final step can be turned into
            // a velocity.
            lastAngle = currentAngle + offsetAngle;
            rampUpTween.update(Time.time - lastTime);
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, currentAngle + offsetAngle);
            // lastTime stays at the previous frame once the tween completes, which the velocity
            // formula below relies on.
            if (rampUpTween.completedIterations == 0 )
            {
                lastTime = Time.time;
            }
            yield return null;
        }

        if (rampUpTween != null)
        {
            rampUpTween.destroy();
        }

        // The final frame's angle change divided by the time left to the nominal ramp end gives
        // the degrees per second to keep turning at. Example: a final step of 6 degrees with 0.05
        // s left gives 120 degrees per second.
        rotationalVelocity = (currentAngle + this.offsetAngle - lastAngle) / (startTime + this.rampUpTime - this.lastTime);

        // Constant-speed spin that continues until StopSpinAtWedgeIndex sets stopping.
        while (!this.stopping)
        {
            currentAngle += rotationalVelocity * (Time.time - lastTime);
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, currentAngle + offsetAngle);
            lastTime = Time.time;
            yield return null;
        }
    }

    public virtual IEnumerator StopSpinAtWedgeIndex(int index)
    {
        this.stopping = true;
        // Sign of the spin, +1 or -1, used to make every comparison below work in the spin
        // direction.
        float direction = this.rotationalVelocity / Mathf.Abs(this.rotationalVelocity);
        float initialAngle = base.transform.eulerAngles.z;
        float newAngle = initialAngle;
        // Random offset within a third of a wedge, with a random sign, so the wheel does not stop
        // at the same spot in the wedge each time. With 10 sections it is under 12 degrees either
        // way.
        float randPadOnOneSide = UnityEngine.Random.Range(0f, 360f / this.wheelSections / 3.0f) * (UnityEngine.Random.Range(0, 10) % 2 == 0 ? 1 : -1);
        // Example: 10 sections, index 3, offset 5 and DefaultAngle 0 give 113, and with a pad of
        // 90 the slow-down starts at 23.
        this.targetAngle = index * (360f / this.wheelSections) + randPadOnOneSide + this.DefaultAngle;
        float targetStopAngle = this.targetAngle - this.wheelStopAnglePad * direction;
        // Adds whole turns until the slow-down point is ahead of the current angle. Example: from
        // 200 degrees, 23 becomes 383 and the target becomes 473.
        while (targetStopAngle * direction < newAngle)
        {
            this.targetAngle += 360 * direction;
            targetStopAngle += 360 * direction;
        }
        // Coasts at the spin velocity until the slow-down point is reached. newAngle is kept
        // separately because currentAngle is relative to offsetAngle.
        while (newAngle * direction < targetStopAngle * direction)
        {
            this.currentAngle = currentAngle + this.rotationalVelocity * (Time.time - this.lastTime);
            newAngle += this.rotationalVelocity * (Time.time - this.lastTime);
            this.transform.eulerAngles = new Vector3(this.transform.eulerAngles.x, this.transform.eulerAngles.y, this.currentAngle + this.offsetAngle);
            this.lastTime = Time.time;
            yield return null;
        }
        float deltaAngle = (this.targetAngle - newAngle) * direction;
        float initialVelocity = this.rotationalVelocity;
        // Slows down until less than 1 degree remains before the target.
        while (deltaAngle > 1.0f)
        {
            // The Lerp fraction works out to 1 minus the remaining angle divided by the pad.
            // Example: with a pad of 90 and 45 degrees left, velocity is half the coasting value,
            // so speed falls in proportion to the remaining distance.
            this.rotationalVelocity = Mathf.Lerp(initialVelocity, 0.0f, 1 - (deltaAngle / (this.targetAngle - targetStopAngle) * direction));
            this.rotationalVelocity = this.rotationalVelocity * this.excessVelocityScale;
            if (this.rotationalVelocity * direction > initialVelocity * direction)
            {
                this.rotationalVelocity = initialVelocity;
            }
            currentAngle += this.rotationalVelocity * Time.deltaTime;
            newAngle += this.rotationalVelocity * Time.deltaTime;
            this.transform.eulerAngles = new Vector3(this.transform.eulerAngles.x, this.transform.eulerAngles.y, currentAngle + offsetAngle);
            deltaAngle = (this.targetAngle - newAngle) * direction;
            this.lastTime = Time.time;
            yield return null;
        }

        // Restarts from the wheel's actual rotation and adds the settle amount. It uses the
        // callback's degrees with a duration of 1.6 * value / 9, so 9 degrees take 1.6 s; without
        // a callback it uses 2 degrees over 0.5 s.
        targetAngle = currentAngle + this.offsetAngle;
        float timeGiven = 0.5f;

        if (requestRotateBackValue != null)
        {
            targetAngle += requestRotateBackValue();
            timeGiven = 1.6f*(requestRotateBackValue() / 9);
        }
        else
        {
            targetAngle += 2;
        }

        GoTween rampUpTween = Go.to(this, timeGiven, new GoTweenConfig().floatProp("currentAngle", targetAngle - this.offsetAngle));
        // The settle tween is driven frame by frame in the same way as the ramp-up, with bounce
        // easing.
        rampUpTween.easeType = GoEaseType.BounceInOut;
        rampUpTween.pause();
        while (rampUpTween.completedIterations == 0)
        {
            rampUpTween.update(Time.time - lastTime);
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, currentAngle + offsetAngle);
            if (rampUpTween.completedIterations == 0)
            {
                lastTime = Time.time;
            }
            yield return null;
        }

        if (rampUpTween != null)
        {
            rampUpTween.destroy();
        }
    }
    
    /// <summary>
    /// values may not be longer than wheelTexts, and each wheelTexts entry must already exist. With
    /// effects on, a sound plays and each wedge waits 0.05 s after the one before it.
    /// </summary>
    public virtual IEnumerator updateDisplayValues(string[] values, bool shouldShowEffects = false)
    {
        if (shouldShowEffects == true)
        {
            SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_xcal_bonuswheel_sliceflash, 0.5f, 0f, false, true, null, null);
        }

		for (int i = 0; i < values.Length; i++)
		{
			this.updateWedgeColor(i);
			tk2dTextMeshUtils.SetText(this.wheelTexts[i], values[i]);
			// Vertical labels get a wrap width of 1. Horizontal labels, and any label containing
			// "X" such as multiplier text, get 100000, which keeps them on one line.
			this.wheelTexts[i].wordWrapWidth = ((!this.horizontalDisplay) ? 1 : 100000);
			if (this.wheelTexts[i].text.Contains("X"))
			{
				this.wheelTexts[i].wordWrapWidth = 100000;
			}

            this.wheelTexts[i].scale = Vector3.one * (this.horizontalDisplay ? this.HorizontalTextScale : this.VerticalTextScale);

			// Labels containing "COLLECT" are drawn smaller and black with a material loaded from
			// the asset bundle, and are moved to a fixed local position.
			if (this.wheelTexts[i].text.Contains("COLLECT"))
			{
				this.wheelTexts[i].scale = Vector3.one * 0.2f;
				yield return AssetBundleManager.GetAssetFromBundle<Material>("main", "FontData/System_CoopBlackShaded-Whitematerial", delegate(Material material)
				{
					this.wheelTexts[i].GetComponent<Renderer>().material = material;
				}, false, false, false, true);
				this.wheelTexts[i].color = Color.black;
				this.wheelTexts[i].transform.localPosition = new Vector3(0f, 350f, -1f);
			}
			// Applies the text, wrap, scale and colour changes to the mesh.
			this.wheelTexts[i].Commit();

            if (shouldShowEffects)
            {
                yield return new WaitForSeconds(0.05f); 
            }
		}
        yield break;
	}

    /// <summary>
    /// Changes only the label text; colour, wrap, scale and commit are left as they are.
    /// </summary>
    public virtual void updateDisplayValue(string val, int index)
    {
        tk2dTextMeshUtils.SetText(this.wheelTexts[index], val);
    }

    /// <summary>
    /// Shows a glint each time the wheel has stayed still for more than 5 seconds; any change in
    /// currentAngle resets the timer. The loop does not end by itself.
    /// </summary>
    protected virtual IEnumerator IdlePass()
    {
        float timePassed = 0f;
        float lastCurrentAngle = currentAngle;

        while (true)
        {
            if (timePassed > 5f)
            {
                EffectsManager.GetInstance().ShowWheelGlint(getGlintOffset());

                timePassed = 0f;
            }
            if (lastCurrentAngle != currentAngle)
            {
                timePassed = 0f;
            }
            lastCurrentAngle = currentAngle;
            yield return null;
            timePassed += Time.deltaTime;
        }
    }
}
