/*
 * Drives the per-location progress bar for the Atw slots: a sliding frame holding a tiled fill
 * sprite, a moving coin sprite, particle effects and one visible country flag. Setup stores the
 * metadata and location and loads the meter effect prefab from the Atw bundle. In the load
 * callback it runs Initialize, then either clears the count or restores it from BonusSymbolCount.
 * The location sets both AccumulationTotal and the divisor that turns counts into a fill fraction,
 * and UpdateTo switches location and animates the bar back to empty. The accumulation coroutines
 * set accumulateAnimRunning, so resets and new accumulations wait for the running animation.
 */
using System.Collections;
using UnityEngine;   // for Vector3

namespace EvvaRel.Games.Atw
{
  public class AtwTravelAccumulator: BaseAccumulator
  {
    public AtwTravelAccumulator (): base()
    {
    }

    /// <summary>
    /// Size of the fill sprite at 100%. setBarFill scales only the width, so a fill of 0.5 gives a
    /// 220 x 27 sprite.
    /// </summary>
    private const float barFullHeight = 27f;
    private const float barFullWidth = 440f;
    /// <summary>
    /// In barFillTo the step is divided by the distance to travel, so the bar always moves half its
    /// length per second: going from 0.2 to 0.7 takes about one second.
    /// </summary>
    private const float coinFillRate = 0.5f; // changes the speed of the fill to the passed in position
    private MetaData TheMetaData;
    private GameObject progressFrame;
    private GameObject progressFill;
    private GameObject progressCoin;
    private GameObject FlagAfrica;
    private GameObject FlagEngland;
    private GameObject FlagIndia;
    private GameObject FlagJapan;
    private GameObject FlagSpain;

    //Particles
    private ParticleSystem staticEffect;
    private ParticleSystem barglowEffect;
    private ParticleSystem coinGlowEffect;
    private ParticleSystem coinPulseEffect;

    /// <summary>
    /// The open position is whatever the frame had in the prefab; the closed one is 370 units to
    /// its left.
    /// </summary>
    private Vector3 openProgressPos;
    private Vector3 closedProgressPos;
    private AtwSlotsSubView.Location currentLocation;
    /// <summary>
    /// Start value for the fill lerps. Only barFillTo and barFillInTime update it, when they
    /// finish; setBarFill alone leaves it unchanged.
    /// </summary>
    private float currentBarFill;       // percentage of bar covered

    /// <summary>
    /// Needs Setup to have set currentLocation and TheMetaData first, since both are read here.
    /// </summary>
    public override void Initialize(GameObject accumIconPrefab = null, GameObject meterEffectPrefab = null) 
    {
      this.gameObject.SetActive (true);

      base.Initialize (accumIconPrefab, meterEffectPrefab);
      // The 100 stays only if currentLocation is none of the five cases, because
      // ResetAccumulationTotal leaves the total untouched then.
      this.AccumulationTotal = 100;

      // The total must be set before GetAtwAccumulation below, which clamps the symbol count to
      // it.
      this.ResetAccumulationTotal (currentLocation);

      progressFrame = this.bar.transform.Find ("Accum_frame_progressframe").gameObject;
      progressFill = progressFrame.transform.Find("Accum_frame_progressbar").gameObject;
      progressCoin = progressFrame.transform.Find ("Accum_frame_progresscoin").gameObject;

      //Acquire First level of Children
      staticEffect = progressCoin.transform.Find ("Static").gameObject.GetComponent<ParticleSystem> ();
      barglowEffect = progressCoin.transform.Find ("BarGlow").gameObject.GetComponent<ParticleSystem> ();
      coinGlowEffect = progressCoin.transform.Find ("Glow").gameObject.GetComponent<ParticleSystem> ();
      coinPulseEffect = progressCoin.transform.Find ("Pulse").gameObject.GetComponent<ParticleSystem> ();

      this.FlagAfrica = this.gameObject.transform.Find ("AccumRoundel/FlagAfrica").gameObject;
      this.FlagEngland = this.gameObject.transform.Find ("AccumRoundel/FlagEngland").gameObject;
      this.FlagIndia = this.gameObject.transform.Find ("AccumRoundel/FlagIndia").gameObject;
      this.FlagJapan = this.gameObject.transform.Find ("AccumRoundel/FlagJapan").gameObject;
      this.FlagSpain = this.gameObject.transform.Find ("AccumRoundel/FlagSpain").gameObject;

      // Runs after the flag lookups because SwitchActiveCountry toggles those objects.
      this.SwitchActiveCountry (currentLocation);

      openProgressPos = progressFrame.transform.localPosition;
      closedProgressPos = new Vector3 (openProgressPos.x - 370, openProgressPos.y, openProgressPos.z);
      // The bar starts closed, transparent and with its particle emission off; showBar brings it
      // in.
      progressFrame.transform.localPosition = closedProgressPos;

      setProgressAlpha (0f);

      // Example: JAPAN with 12 bonus symbols clamps to 9 and fills 9/9 = 1.0, while 3 symbols give
      // a fill of 3/9 ≈ 0.33.
      float desiredPercentage = this.GetAtwAccumulation (currentLocation, TheMetaData.BonusSymbolCount);
      this.setBarFill(desiredPercentage);
      currentBarFill = desiredPercentage; //Start Points
      this.toggleBarEffects (false);
      this.SetOffset (new Vector3 (-11.8f, 300f, -8f));
    }

    public AtwSlotsSubView.Location GetCurrentLocation () {
      return currentLocation;
    }
    /// <summary>
    /// Sets how many objects each location needs; any other value keeps the previous total.
    /// </summary>
    private void ResetAccumulationTotal (AtwSlotsSubView.Location currentLocation) 
    {
      switch (currentLocation) {
      case AtwSlotsSubView.Location.AFRICA:
        this.AccumulationTotal = 6;
        break;
      case AtwSlotsSubView.Location.INDIA:
        this.AccumulationTotal = 8;
        break;
      case AtwSlotsSubView.Location.JAPAN:
        this.AccumulationTotal = 9;
        break;
      case AtwSlotsSubView.Location.SPAIN:
        this.AccumulationTotal = 11;
        break;
      case AtwSlotsSubView.Location.ENGLAND:
        this.AccumulationTotal = 14;
        break;
      }
    }
    public override void SetIconScale(Vector3 newScale)   // this is a base class baseAccumulator method
    {
      if (this.accumIconInstance != null) {
      }
    }
    
    /// <summary>
    /// Shows the coin sprite for the location and activates only the matching flag. An unknown
    /// location keeps the current coin sprite and hides all five flags.
    /// </summary>
    private void SwitchActiveCountry(AtwSlotsSubView.Location cur) {
      switch (cur) 
      {
      case AtwSlotsSubView.Location.AFRICA:
        this.progressCoin.GetComponent<tk2dSprite> ().SetSprite ("ATW_Accum_train_gold");
        break;
      case AtwSlotsSubView.Location.INDIA:
        this.progressCoin.GetComponent<tk2dSprite> ().SetSprite ("ATW_Accum_boat_gold");
        break;
      case AtwSlotsSubView.Location.JAPAN:
        this.progressCoin.GetComponent<tk2dSprite> ().SetSprite ("ATW_Accum_elephant_gold");
        break;
      case AtwSlotsSubView.Location.SPAIN:
        this.progressCoin.GetComponent<tk2dSprite> ().SetSprite ("ATW_Accum_plane_gold");
        break;
      case AtwSlotsSubView.Location.ENGLAND:
        this.progressCoin.GetComponent<tk2dSprite> ().SetSprite ("ATW_Accum_balloon_gold");
        break;
      default:
        break;
      }
      this.FlagAfrica.SetActive (cur == AtwSlotsSubView.Location.AFRICA);
      this.FlagEngland.SetActive (cur == AtwSlotsSubView.Location.ENGLAND);
      this.FlagIndia.SetActive (cur == AtwSlotsSubView.Location.INDIA);
      this.FlagJapan.SetActive (cur == AtwSlotsSubView.Location.JAPAN);
      this.FlagSpain.SetActive (cur == AtwSlotsSubView.Location.SPAIN);
    }
    /// <summary>
    /// Writes, for example, Next Location: Japan; an unlisted location gives Next Location: BAD
    /// INPUT.
    /// </summary>
    public void SetText(AtwSlotsSubView.Location cur) 
    {
      string str = "BAD INPUT"; 
      switch (cur) {
      case AtwSlotsSubView.Location.AFRICA:
        str = "Africa";
        break;
      case AtwSlotsSubView.Location.ENGLAND:
        str = "England";
        break;
      case AtwSlotsSubView.Location.INDIA:
        str = "India";
        break;
      case AtwSlotsSubView.Location.JAPAN:
        str = "Japan";
        break;
      case AtwSlotsSubView.Location.SPAIN:
        str = "Spain";
        break;
      default:
        str = "BAD INPUT";
        break;
      }
      this.SetDescriptionText ("Next Location: " + str);
    }

    public void Setup(MetaData theMetaData, AtwSlotsSubView.Location location)
    {
      currentLocation = location;
      this.TheMetaData = theMetaData;
      
      // Initialize and everything after it run inside the asset callback, so the bar's objects are
      // looked up only once the MeterEffect prefab has been delivered.
      AssetBundleManager.GetAssetFromBundle<GameObject> (ConfigManager.Config.GetBundleForGame("Atw"), "Prefabs/Slots/Accumulators/MeterEffect", fx => {
        Initialize(null, fx);

        // && binds tighter than ||, so the count is cleared when GameOver has entries, when
        // NonGameOver is non-null, or when the hog bonus has a location name. Only if none of
        // these hold is the fill restored from BonusSymbolCount.
        if (TheMetaData.GameOver != null && TheMetaData.GameOver.Count > 0 ||
          TheMetaData.NonGameOver != null || // added to fix a bug
          TheMetaData.HogBonusState.LocationName != null)
        {
          ResetAccumulation();
        }
        else
        {
          SetAtwAccumulation(GetAtwAccumulation(currentLocation, TheMetaData.BonusSymbolCount));
        }
        
        SetText(currentLocation);
      }, false, false, false, true);
    }

    public void UpdateTo(AtwSlotsSubView.Location location)
    {
      currentLocation = location;

      SwitchActiveCountry (currentLocation);

      // coResetAccumulation is only started here and waits for any running animation, while the
      // next line snaps the bar to 0 at once. GetAtwAccumulation with 0 always yields 0 and zeroes
      // CurrentAccumulation, so it does not depend on the total updated on the last line.
      this.StartCoroutine (coResetAccumulation ());
      this.SetAtwMaxAccumulation(GetAtwAccumulation(currentLocation, 0));
      SetText (currentLocation);

      this.ResetAccumulationTotal (currentLocation);
    }

    // returns the current percentage of accumulation and sets the current accumulation.
    public float GetAtwAccumulation(AtwSlotsSubView.Location cur, int accumulation)
    {
      int numObjInZone;
      // The divisor repeats the per-location totals, with 14 as the fallback, while the clamp uses
      // the current AccumulationTotal. When that total was set for the same location, the result
      // is at most 1. Example: INDIA with total 8 and accumulation 5 gives 5/8 = 0.625.
      switch (cur) 
      {
      case AtwSlotsSubView.Location.AFRICA:
        numObjInZone = 6;
        break;
      case AtwSlotsSubView.Location.INDIA:
        numObjInZone = 8;
        break;
      case AtwSlotsSubView.Location.JAPAN:
        numObjInZone = 9;
        break;
      case AtwSlotsSubView.Location.SPAIN:
        numObjInZone = 11;
        break;
      case AtwSlotsSubView.Location.ENGLAND:
        numObjInZone = 14;
        break;
      default:
        numObjInZone = 14;
        break;
      }
      // Side effect: CurrentAccumulation is overwritten with the clamped value.
      this.CurrentAccumulation = accumulation > this.AccumulationTotal ? this.AccumulationTotal : accumulation;
      return this.CurrentAccumulation / (float)numObjInZone;
    }

    public void SetAtwAccumulation(float target)
    {
      // Meter and bar jump to the target with no animation, and currentBarFill is left unchanged.
      this.setMeterFill(target);
      this.setBarFill(target);
    }
    public void SetAtwMaxAccumulation(float target)
    {
      this.setBarFill(target);
    }

    protected override System.Collections.IEnumerator coResetAccumulation()
    {
      
      // Waits for a running accumulate animation so the reset does not race it. It then animates
      // meter and bar to 0 side by side without waiting for them.
      while(accumulateAnimRunning)
      {  
        yield return null;  
      }

      this.CurrentAccumulation = 0;
      this.StartCoroutine(meterFillTo(0));
      this.StartCoroutine(barFillTo(0));
    }

    public System.Collections.IEnumerator coAccumulateTo(int targetFill, bool openTray = false)
    {
      // Filling to the exact total goes through AccumulateAll, which animates the remaining count.
      // Any other target, higher or lower, is written straight to CurrentAccumulation and animated
      // once through Accumulate.
      if (targetFill == this.AccumulationTotal) {
        yield return this.StartCoroutine (this.AccumulateAll ());
      } else {
        this.CurrentAccumulation = targetFill;
        yield return this.StartCoroutine (this.Accumulate());
      }
    }
////////////////////////// private //////////////////////////
    private System.Collections.IEnumerator waitThenAction (float waitTime, System.Action postWaitAction)
    {
      yield return new WaitForSeconds(waitTime);
      postWaitAction();
    }

    // changes the fill percentage of the bar based upon a plane 
    private System.Collections.IEnumerator barFillTo(float newFill)
    {
      // Edge case: if newFill equals currentBarFill, fillDiff is 0 and the step becomes infinite
      // or NaN, so the loop ends after one frame and the bar snaps to newFill.
      float fillDiff = System.Math.Abs(newFill - currentBarFill);
      float currentLerp = 0;
      float fillGrowth = 0;

      while (currentLerp < 1){
        fillGrowth = Mathf.Lerp(currentBarFill, newFill, currentLerp);

        currentLerp += (Time.deltaTime * coinFillRate) / fillDiff;
        setBarFill(fillGrowth);
        yield return null;
      }
      currentBarFill = newFill;
      setBarFill(currentBarFill);
    }
    
    // changes the fill percentage of the bar liearly in duration seconds
    private System.Collections.IEnumerator barFillInTime(float newFill, float duration)
    {
      // Uses Time.time so the fill is linear over duration seconds whatever the frame rate. A
      // duration of 0 skips the loop and sets the final value directly.
      float startTime = Time.time;
      
      while (Time.time < startTime + duration)
      {
        float lerpPercent = System.Math.Abs((Time.time - startTime)/duration);
        this.setBarFill(Mathf.Lerp(currentBarFill, newFill, lerpPercent));
        yield return null;
      }
      currentBarFill = newFill;
      this.setBarFill(currentBarFill);
    }
    
    // Animates the accumulator bar
    // percentage: percentage to fill the bar
    private void setBarFill(float barFill)
    {
      ParticleSystemRenderer renderedEffect = barglowEffect.GetComponent<ParticleSystem>().GetComponent<Renderer>() as ParticleSystemRenderer;
      // Glow length follows the fill but stays within 1.5 to 3.5: a fill of 0.2 gives 0.7, which
      // is raised to 1.5, and a fill of 1 gives 3.5.
      renderedEffect.lengthScale = Mathf.Clamp(barFill*3.5f, 1.5f, 3.5f);
      this.staticEffect.transform.localScale = new Vector3(-1*barFill, 1f, 1f);
      Vector3 dif = progressCoin.transform.position - progressFill.transform.position;
      // The static effect is mirrored with width -fill and placed halfway along the x gap between
      // the fill sprite and the coin.
      this.staticEffect.transform.position = progressFill.transform.position + new Vector3(dif.x/2, 0, 0);

      progressFill.GetComponent<tk2dTiledSprite>().dimensions = new Vector2(barFullWidth*barFill, barFullHeight);
      progressFill.GetComponent<tk2dTiledSprite>().Build();
      // In the frame's local space the coin travels from x = -200 at fill 0, through 0 at 0.5, to
      // 200 at 1.
      progressCoin.transform.localPosition = new Vector3(barFill*400-200, progressCoin.transform.localPosition.y, progressCoin.transform.localPosition.z);
    }

    #region Accumulation
    // For now, accumulate
    // accumulate a single token to the token bar
    public override IEnumerator Accumulate()
    {
      // Only one accumulate animation runs at a time, so this waits for the previous one.
      // CurrentAccumulation is not changed here, so callers set it first, as coAccumulateTo does.
      while(accumulateAnimRunning)
      {
        yield return null;
      }
      
      yield return this.StartCoroutine(this.accumulateAnimations(1));
    }
    
    public IEnumerator AccumulateAll()
    {
      // Counts how many objects are still missing and fills straight to the total; when the bar is
      // already full, no animation plays.
      int iconsAccumulated = this.AccumulationTotal - this.CurrentAccumulation;
      this.CurrentAccumulation = this.AccumulationTotal;
      
      if (iconsAccumulated > 0)
      {
        yield return this.StartCoroutine(this.accumulateAnimations(iconsAccumulated));
      }
    }
    
    protected override IEnumerator accumulateAnimations(int IconsAccumulated)
    {
      // Holds accumulateAnimRunning for the whole sequence. It starts opening the bar, waits for
      // that and 0.3 s more, and spawns the meter effect. It then fills the meter, fills the bar
      // over 1 s, and closes the bar unless it is mid-transition.
      this.accumulateAnimRunning = true;
      
      this.StartCoroutine(this.showBar());
      
      yield return new WaitForSeconds(transitionTime);
      
      yield return new WaitForSeconds(0.3f);
      
      if (null != this.meterEffectPrefab)
      {
        GameObject meterEffect = GameObjectUtils.AddAndPosition(this.meterEffectPrefab, this.meter);
        meterEffect.transform.Translate(new Vector3(-103, 0, -100));
      }
      // The fill uses AccumulationTotal here, not the location divisor: SPAIN with 4 of 11 gives
      // about 0.36.
      float fill = this.CurrentAccumulation / (float)this.AccumulationTotal;
      yield return this.StartCoroutine (this.meterFillTo (fill));
      yield return this.StartCoroutine (this.barFillInTime (fill, 1f));
      
      if (!this.barInTransition)
      {
        yield return this.StartCoroutine(this.waitThenCloseBar(0.2f));
      }
      
      this.accumulateAnimRunning = false;
    }
    #endregion

    private void setProgressAlpha(float alpha)
    {
      tk2dSpriteUtils.AlphaTo(progressFrame.GetComponent<tk2dBaseSprite>(), alpha);
      tk2dSpriteUtils.AlphaTo(progressFill.GetComponent<tk2dBaseSprite>(), alpha);
      tk2dSpriteUtils.AlphaTo(progressCoin.GetComponent<tk2dBaseSprite>(), alpha);
    }

    private void tweenProgressAlpha(float alpha, float time)
    {
      // The three fades run concurrently as separate coroutines over transitionTime.
      this.StartCoroutine (tk2dSpriteUtils.AlphaTweenTo(progressFrame.GetComponent<tk2dBaseSprite>(), alpha, transitionTime));
      this.StartCoroutine (tk2dSpriteUtils.AlphaTweenTo(progressFill.GetComponent<tk2dBaseSprite>(), alpha, transitionTime));
      this.StartCoroutine (tk2dSpriteUtils.AlphaTweenTo(progressCoin.GetComponent<tk2dBaseSprite>(), alpha, transitionTime));
    }

    private void toggleBarEffects(bool activate)
    {
      // Emission is a module handle, so setting enabled on the local variable changes the particle
      // system itself.
      var emissionModule = staticEffect.emission;
      emissionModule.enabled = activate;

      emissionModule = barglowEffect.emission;
      emissionModule.enabled = activate;

      emissionModule = coinGlowEffect.emission;
      emissionModule.enabled = activate;

      emissionModule = coinPulseEffect.emission;
      emissionModule.enabled = activate;
    }

    protected override IEnumerator showBar()
    {
      // Does nothing when the bar is open, moving or locked, so repeated accumulate calls don't
      // replay the slide.
      if (this.barIsOpen || this.barInTransition || this.barLocked)
        yield break;            // trying to open when it is already open, do nothing

      // Slide, fade-in and effects start together, and the base showBar coroutine is awaited for
      // the rest of the opening.
      GoTween tweenFrame = progressFrame.transform.localPositionTo(transitionTime, openProgressPos);
      tweenProgressAlpha (1f, transitionTime);
      this.toggleBarEffects (true);
      yield return this.StartCoroutine(Base_BaseAccumulator_showBar());

    }

    protected override void hideBar()
    {
      // Mirrors showBar: slides back to the closed position, fades out and stops particle emission
      // before the base hide.
      GoTween tweenFrame = progressFrame.transform.localPositionTo(transitionTime, closedProgressPos);
      tweenProgressAlpha (0f, 0.15f);
      this.toggleBarEffects (false);
      base.hideBar();
    }
  }
}
