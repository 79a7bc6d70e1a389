/*
 * Shows five count icons on the Atw slots bar and fills them as accumulation grows, alongside a
 * meter, a times-around-the-world label and a days-left countdown. Initialize2 sets up the base
 * accumulator, the label and the countdown. SetCountIcon must run before any call that touches
 * countIcons, since it builds that array. The accumulation coroutines fill the leftmost empty
 * icons and then the meter. A reset on a full bar bursts and empties the icons right to left and
 * closes the tray. showBar and hideBar slide the icon container by 370 units and fade the icons.
 */
using System.Collections;
using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.Atw
{
  public class AtwWorldAccumulator : BaseAccumulator
  {
    public AtwWorldAccumulator(): base()
    {
    }

    /// <summary>
    /// Also used as AccumulationTotal, so the meter is full after five filled icons.
    /// </summary>
    private const int iconCount = 5;

    public GameObject CountIconPrefab;
    protected GameObject daysLeftText;
    protected GameObject CountDown;
    protected int NumberOfTimesAroundTheWorld;
    /// <summary>
    /// Public, so a value set before Initialize2 is what the countdown first shows.
    /// </summary>
    public int daysLeft;

    private GameObject[] countIcons = null;
    private GameObject countIconContainer = null;
    private GameObject iconSparkleBurstPrefab = null;

    public void Initialize2(AtwSlotsSubView.Location cur, int numTimesAroundTheWorld, GameObject accumIconPrefab = null,
      GameObject emptyIconPrefab = null, GameObject meterEffectPrefab = null) 
    {
      base.Initialize(accumIconPrefab, meterEffectPrefab);
      this.NumberOfTimesAroundTheWorld = numTimesAroundTheWorld;
      SetDescriptionText("Times around the world: " + this.NumberOfTimesAroundTheWorld);
      AccumulationTotal = iconCount;

      daysLeftText = this.bar.transform.Find ("Accum_desc_text").gameObject;
      // The accumIconPrefab argument serves as the countdown object. changeDaysLeft needs an
      // AtwCountDown component on it, and Setup can replace it later.
      CountDown = accumIconPrefab;
      changeDaysLeft (daysLeft);

    }

    public void SetCountIcon (GameObject ctIconPrefab, GameObject ctIconEmptyPrefab, GameObject ctIconSparkleBurstPrefab)
    {
      countIcons = new GameObject[iconCount];
      countIconContainer = GameObjectUtils.AddNewObjectAndPosition(bar);
      // Icons sit in a container under the bar at (-310, 20), spaced 90 units apart, so their
      // local x offsets are 0, 90, 180, 270 and 360. All of them start hidden.
      countIconContainer.transform.localPosition = new Vector3( -310, 20, 0);
      this.iconSparkleBurstPrefab = ctIconSparkleBurstPrefab;

      for (int i = 0; i < iconCount; i++)
      {
        countIcons[i] = GameObjectUtils.AddAndPosition(this.CountIconPrefab, countIconContainer);
        countIcons[i].GetComponent<CountIcon>().Initialize(ctIconPrefab, ctIconEmptyPrefab, ctIconSparkleBurstPrefab);
        countIcons[i].transform.Translate(new Vector3(i * 90, 0, 0));
        countIcons[i].GetComponent<CountIcon>().SetVisible(false);
        // Icon i gets the sprites of location value i + 1.
        SetIconImage(countIcons[i], i+1);
      }
    }

    // Sets the countdown object
    public void Setup(GameObject countdown)
    {
      this.CountDown = countdown;
    }

    private void SetIconImage(GameObject icon, int location){
      string filled = string.Empty, empty = string.Empty;
      // The int is cast to Location. A value matching none of the five cases leaves both sprite
      // names empty and the icon unchanged.
      switch((AtwSlotsSubView.Location)location)
      {
      case AtwSlotsSubView.Location.AFRICA:
        filled = "ATW_Accum_train_gold";
        empty = "ATW_Accum_train_grey";
        break;
      case AtwSlotsSubView.Location.INDIA:
        filled = "ATW_Accum_boat_gold";
        empty = "ATW_Accum_boat_grey";
        break;
      case AtwSlotsSubView.Location.JAPAN:
        filled = "ATW_Accum_elephant_gold";
        empty = "ATW_Accum_elephant_grey";
        break;
      case AtwSlotsSubView.Location.SPAIN:
        filled = "ATW_Accum_plane_gold";
        empty = "ATW_Accum_plane_grey";
        break;
      case AtwSlotsSubView.Location.ENGLAND:
        filled = "ATW_Accum_balloon_gold";
        empty = "ATW_Accum_balloon_grey";
        break;
      default:
        break;
      }
      if (filled == string.Empty || empty == string.Empty) {
        return;
      }
      icon.transform.FindChild ("CountFilled(Clone)").GetComponent<tk2dSprite>().SetSprite(filled);
      icon.transform.FindChild ("CountEmpty(Clone)").GetComponent<tk2dSprite>().SetSprite(empty);
    }

    public void changeDaysLeft (int days) {
      daysLeft = days;
      // Stores the count and passes it to the countdown's setTime, so CountDown must already hold
      // an AtwCountDown.
      CountDown.GetComponent<AtwCountDown>().setTime(days);
    }
    
    #region private
    private IEnumerator fadeIcons(bool fadeIn, float delay=0)
    {
      // After the delay, every icon fades in or out together over 0.15 s.
      yield return new WaitForSeconds(delay);
      foreach (GameObject countObject in countIcons)
      {
        countObject.GetComponent<CountIcon>().Fade(fadeIn, 0.15f);
      }
    }
    #endregion
    
    #region public
    public override void SetAccumulation(int accumulation)
    {
      base.SetAccumulation(accumulation);
      
      // Fills the first accumulation icons from the left; the value must not exceed the five icons
      // in the array.
      for(int i = 0; i < accumulation; i++)
      {
        countIcons[i].GetComponent<CountIcon>().SetIcon(true);
      }
    }

    public void addTimesAroundTheWorld ()
    {
      NumberOfTimesAroundTheWorld ++;
      SetDescriptionText("Times around the world: " + this.NumberOfTimesAroundTheWorld);
    }

    protected override IEnumerator coResetAccumulation()
    {

      while(accumulateAnimRunning)
      {  yield return null;  }

      // The meter empties concurrently while the icons below are handled.
      this.StartCoroutine(meterFillTo(0));

      // A full bar is reset with an animation: it opens if closed, then each icon from right to
      // left bursts, waits 0.5 s and loses its filled sprite, about 3.2 s in all before the tray
      // closes. A partial bar empties all its icons instantly.
      if (this.CurrentAccumulation == this.AccumulationTotal)
      {
        if (!barIsOpen)
        {
          yield return this.StartCoroutine( showBar() );
        }

        yield return new WaitForSeconds(0.2f);
        for (int i = countIcons.Length - 1; i >= 0; i--)
        {
          GameObject countObj = countIcons[i];
          GameObject filledIcon = countObj.transform.FindChild("CountFilled(Clone)").gameObject;
          //play burst on the icon we're about to dematerialize
          if ( null != this.iconSparkleBurstPrefab )
          {
            GameObject iconParticle = GameObjectUtils.AddAndPosition(this.iconSparkleBurstPrefab, countObj);
            iconParticle.transform.Translate(new Vector3(0, 0, -100));
          }
          yield return new WaitForSeconds(0.4f);
          yield return new WaitForSeconds(0.1f);
          tk2dSpriteUtils.AlphaTo(filledIcon.GetComponent<tk2dSprite>(), 0);
          countObj.GetComponent<CountIcon>().SetIcon(false);
        }
        yield return new WaitForSeconds(0.5f);
        this.CloseTray();
      }
      else
      {
        foreach (GameObject countObj in countIcons)
        {
          countObj.GetComponent<CountIcon>().SetIcon(false);
        }
      }
      // Zeroed only after the icon sequence, so CurrentAccumulation still reads full while it
      // plays.
      this.CurrentAccumulation = 0;
    }

    // For now, accumulate
    // accumulate a single token to the token bar
    public override IEnumerator Accumulate()
    {
      // Always waits 1 s first, then for any running animation. Once five icons are filled,
      // further calls do nothing.
      yield return new WaitForSeconds(1);
      while(accumulateAnimRunning)
      {
        yield return null;
      }
      if(this.CurrentAccumulation < this.AccumulationTotal)
      {
        this.CurrentAccumulation++;
        yield return this.StartCoroutine(accumulateAnimations(1));
      }
    }
    
    public IEnumerator AccumulateAll()
    {
      // Animates every still-missing icon in one sequence; when the bar is already full it returns
      // without animating.
      int iconsAccumulated = this.AccumulationTotal - this.CurrentAccumulation;
      this.CurrentAccumulation = this.AccumulationTotal;
      if(iconsAccumulated > 0)
      {
        yield return this.StartCoroutine(accumulateAnimations(iconsAccumulated));
      }
    }
    #endregion
    
    protected override IEnumerator accumulateAnimations(int IconsAccumulated)
    {
      this.accumulateAnimRunning = true;

      this.StartCoroutine(showBar());
      yield return new WaitForSeconds(transitionTime);
      // Walks the icons left to right and fills only empty ones until IconsAccumulated is used up,
      // so filled icons are skipped. With icons 0 and 1 filled and 2 to add, icons 2 and 3 fill.
      foreach(GameObject icon in countIcons)
      {
        if(IconsAccumulated > 0)
        {
          if(!icon.GetComponent<CountIcon>().IsFilled)
          {
            icon.GetComponent<CountIcon>().FillIcon();
            IconsAccumulated--;
          }
        }
        else { break;}
      }
      yield return new WaitForSeconds(0.3f);
      if (null != this.meterEffectPrefab)
      {
        GameObject meterEffect = GameObjectUtils.AddAndPosition(this.meterEffectPrefab, this.meter);
        meterEffect.transform.Translate(new Vector3(-103, 0, -100));
      }
      yield return new WaitForSeconds(0.4f);
      // The meter fill is the count over five, so 3 filled icons give 0.6.
      yield return this.StartCoroutine(meterFillTo(this.CurrentAccumulation / (float)this.AccumulationTotal));
      
      if (!this.barInTransition)
      {
        yield return this.StartCoroutine(waitThenCloseBar(0.2f));
      }
      
      this.accumulateAnimRunning = false;
    }
    
    // overwritten for bargames, times are shorter
    protected override IEnumerator showBar()
    {
      // Opening is skipped while the bar is open, moving or locked, so the relative +370 slide
      // below is not applied twice.
      if (this.barIsOpen || this.barInTransition || this.barLocked)
          yield break;			// trying to open when it is already open, do nothing
      
      SoundManager.GetInstance().PlaySoundEffect("main",SoundList.SFX_settings_button_toggle, 0.5f);
      this.StartCoroutine (fadeIcons (true, 0.2f));
      // The target is relative to the container's current position, so each showBar slide must be
      // matched by one hideBar to bring it back.
      GoTween tweenFrame = countIconContainer.transform.localPositionTo(transitionTime, 
                                                                        new Vector3( countIconContainer.transform.localPosition.x + 370, countIconContainer.transform.localPosition.y, countIconContainer.transform.localPosition.z));
      yield return this.StartCoroutine(Base_BaseAccumulator_showBar());

    }

    // overwritten for bargames, times are shorter
    protected override void hideBar()
    {
      // Slides 370 left from wherever the container is and fades the icons out at once; unlike
      // showBar, there is no guard here.
      GoTween tweenFrame = countIconContainer.transform.localPositionTo(transitionTime, 
        new Vector3( countIconContainer.transform.localPosition.x - 370, countIconContainer.transform.localPosition.y, countIconContainer.transform.localPosition.z));
      this.StartCoroutine (fadeIcons (false));
      base.hideBar();
    }
  }
}
