/*
 * Runs the hourly bonus widget. It counts down the time until the bonus can be collected, sliding
 * two chip stacks and showing hour, minute and second digits, then swaps the not-ready button for
 * a collect button with a pinwheel effect. Start finds the readout children, records the stacks'
 * starting heights and subscribes to login, logout and view-lock events. Each of these paths goes
 * through OnResetCollectButton, which picks between ReadyToAward and the TickDown coroutine from
 * TimedBonusManager's remaining seconds. OnCollect sends the server request; on success it raises
 * the VIP event, restarts the countdown and logs analytics, and on failure it re-enables
 * collecting.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DorveRo.Network;
using DorveRo.Network.Models;
using DorveRo.Network.Models.Responses;
using DorveRo.Analytics;
using DorveRo.Segmentation;
using DorveRo.Social;
using System.Diagnostics;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class HourlyBonusTickerController : MonoBehaviour, IVIPEventController
{   
    public GameObject[] chipStacks;
    public GameObject collectButton;
    public GameObject notReadyButton;
    
    protected GameObject timeReadout;
    
    protected tk2dTextMesh hoursText;
    protected tk2dTextMesh minutesText;
    protected tk2dTextMesh secondsText;
    
    /// <summary>
    /// Local y of the two chip stacks as captured in Start; GetChipPosition offsets downward from
    /// these, so chipStacks needs at least two entries and Start must run before any stack reset.
    /// </summary>
    protected float[] chipStackOriginY;
    
    protected GameObject pinwheelEffect;

    /// <summary>
    /// Starts far in the past so the first OnCollect clears the 8 second gap check, since Time.time
    /// - (-100) is at least 100.
    /// </summary>
    protected float lastCollectTime = -100f;

    /// <summary>
    /// Set at the end of Start; OnEnable checks it because on first activation OnEnable runs before
    /// Start has found the readout objects.
    /// </summary>
    protected bool started = false;
    protected bool _canAward = false;

    /// <summary>
    /// viewLocked blocks button enabling while a view lock is active, and collectEnabled remembers
    /// the wanted state so OnUnLockView can restore it.
    /// </summary>
    protected bool viewLocked;
    protected bool collectEnabled;
    
    object objectLock = new object();
    
    private event EventHandler OnVIPEventOccured;
    /// <summary>
    /// Explicit interface event whose add and remove change the private delegate under objectLock;
    /// OnCollect raises it only when it has subscribers.
    /// </summary>
    event EventHandler IVIPEventController.OnVIPEventOccured
    {
        add
        {
            lock (objectLock)
            {
                OnVIPEventOccured += value;
            }
        }
        remove
        {
            lock (objectLock)
            {
                OnVIPEventOccured -= value;
            }
        }
    }
    
    /// <summary>
    /// Set by EnableCollect and cleared in OnCollect before the server replies; Update polls it
    /// through CanAwardBonus.
    /// </summary>
    protected virtual bool canAward
    {
        get { return _canAward; }
        set { _canAward = value; }
    }
    
    protected virtual void Start()
    {
        timeReadout = transform.FindChild("TimeReadout").gameObject;
        hoursText = timeReadout.transform.FindChild("HoursText").GetComponent<tk2dTextMesh>();
        minutesText = timeReadout.transform.FindChild("MinutesText").GetComponent<tk2dTextMesh>();
        secondsText = timeReadout.transform.FindChild("SecondsText").GetComponent<tk2dTextMesh>();
        
        chipStackOriginY = new float[] {chipStacks[0].transform.localPosition.y, chipStacks[1].transform.localPosition.y};
        
        // Applies the correct ready or countdown state at once, before the login, logout and
        // view-lock events are hooked up.
        OnResetCollectButton();
        FacebookManager.Instance.OnLogin += OnResetCollectButton;
        FacebookManager.Instance.OnLogout += OnResetCollectButton;
        EventManager.LockView += OnLockView;
        EventManager.UnlockView += OnUnLockView;
        started = true;
    }
    
    /// <summary>
    /// Removes the same four handlers added in Start so the managers stop calling into a destroyed
    /// object.
    /// </summary>
    void OnDestroy()
    {
        FacebookManager.Instance.OnLogin -= OnResetCollectButton;
        FacebookManager.Instance.OnLogout -= OnResetCollectButton;
        EventManager.LockView -= OnLockView;
        EventManager.UnlockView -= OnUnLockView;
    }
    
    protected virtual void Update()
    {
        if (pinwheelEffect != null)
        {
            // Above a world y of 20 the pinwheel moves to the Background layer, otherwise it uses
            // UI_3D; the layer checks avoid walking the hierarchy again every frame.
            if (pinwheelEffect.transform.position.y > 20.0f)
            {
                if (pinwheelEffect.layer != (int)CameraUtils.Layers.Background)
                {
                    CameraUtils.SetLayerRecursively(pinwheelEffect, (int)CameraUtils.Layers.Background);
                }
            }
            else
            {
                if (pinwheelEffect.layer != (int)CameraUtils.Layers.UI_3D)
                {
                    CameraUtils.SetLayerRecursively(pinwheelEffect, (int)CameraUtils.Layers.UI_3D);
                }
            }
        }

        // While awardable, EnableCollect(true) is reapplied every frame, which keeps the readout
        // hidden and the collect button shown and active.
        if (CanAwardBonus())
        {
            EnableCollect(true);
        }
    }

    void OnLockView(bool lockBackButton)
    {
        viewLocked = true;
	    // The collect button can be enabled and not active if the player logs out.
        if (collectButton.gameObject.activeSelf)
            collectButton.GetComponent<ScalingButton>().SetButtonEnabled(false);
    }
	/// <summary>
	/// Restores collectEnabled, the value last passed to EnableCollect, but only on an active
	/// button, as in OnLockView.
	/// </summary>
	void OnUnLockView()
    {
	    viewLocked = false;
	    if (collectButton.gameObject.activeSelf)
            collectButton.GetComponent<ScalingButton>().SetButtonEnabled(collectEnabled);
    }
    
    void OnResetCollectButton()
    {
        OnResetCollectButton(true);
    }
    
    void OnResetCollectButton(bool playRewardSound)
    {
        // StopCoroutine by name stops the coroutine started with StartCoroutine("TickDown"), so
        // two countdowns never run at once.
        StopCoroutine("TickDown");

        // always try to tick back down to give the server a chance to say we're awardable or not
        if (TimedBonusManager.GetInstance().SecondsToHourlyBonus() < 0)
        {
            // Only a negative remaining time goes straight to ready; at exactly 0 TickDown skips
            // its loop and calls ReadyToAward(true), so the shimmer plays even when
            // playRewardSound is false.
            ReadyToAward(playRewardSound);
        }
        else
        {
            EnableCollect(false);
            StartCoroutine("TickDown");
        }
    }
    
    void OnEnable()
    {
        if (started)
        {
            // Passes false so re-enabling the widget while the bonus is ready does not replay the
            // shimmer sound.
            OnResetCollectButton(false);
        }
    }
    
    protected virtual void ResetChipStacks(int minutes)
    {
        chipStacks[0].transform.localPosition = GetChipPosition(minutes, 0);
        chipStacks[1].transform.localPosition = GetChipPosition(minutes, 1);
    }
    
    /// <summary>
    /// Moves a stack down 13 units for each ten minutes, with an extra 70 past 55 minutes. For
    /// minutes 37, stack 0 sits at origin minus 39 and stack 1, shifted to 42, at origin minus 52.
    /// For minutes 56, stack 0 gets 65 plus 70, which is minus 135.
    /// </summary>
    Vector3 GetChipPosition(int minutes, int stack)
    {
        // Offset every other stack to an in-between value.
        if(stack == 1)
            minutes += 5;

        // Tens space is 13px
        int tens = minutes / 10;
        int yAdjust = tens * 13;
        
        // Fifty's is different, so make up for the different chip spacing.
        int fifty = minutes > 55 ? 70 : 0;
            
        return new Vector3(
            chipStacks[stack].transform.localPosition.x, 
            chipStackOriginY[stack] - (yAdjust + fifty), 
            chipStacks[stack].transform.localPosition.z);
    }
    
    /// <summary>
    /// Snaps both stacks to the current minute once. Then, once per second, it recomputes the time
    /// parts, eases the stacks, writes zero-padded digits and waits, until the remaining time is 0
    /// or less, which hands over to ReadyToAward(true).
    /// </summary>
    IEnumerator TickDown()
    {
        float timeleft = TimedBonusManager.GetInstance().SecondsToHourlyBonus();
        
        // Minutes wrap within the hour, e.g. 3725 s gives floor(62.08) = 62, and 62 % 60 = 2; Max
        // clamps a negative time to 0.
        int minutes = Mathf.Max(Mathf.FloorToInt(timeleft / 60) % 60, 0);
        
        ResetChipStacks(minutes);
        
        while (timeleft > 0f)
        {
            timeleft = TimedBonusManager.GetInstance().SecondsToHourlyBonus();
            
            int hours = Mathf.Max(Mathf.FloorToInt(timeleft / (60f * 60f)), 0);
            minutes = Mathf.Max(Mathf.FloorToInt(timeleft / 60) % 60, 0);
            // For 3725 s this gives hours 1, minutes 2 and seconds 3725 - 3720 = 5, shown as 01,
            // 02 and 05.
            int seconds = Mathf.Max(Mathf.FloorToInt(timeleft - (hours * 60 * 60 + minutes * 60)), 0);

            // The lerp runs only once per second with Time.deltaTime * 10 as its factor, so at 60
            // fps each tick closes about 16% of the remaining gap.
            chipStacks[0].transform.localPosition = Vector3.Lerp(chipStacks[0].transform.localPosition, GetChipPosition(minutes, 0), Time.deltaTime * 10f);
            chipStacks[1].transform.localPosition = Vector3.Lerp(chipStacks[1].transform.localPosition, GetChipPosition(minutes, 1), Time.deltaTime * 10f);
            
            // Pads single digits with a leading zero; 100 or more hours shows three digits.
            tk2dTextMeshUtils.SetText(hoursText, (hours < 10 ? "0" : string.Empty) + hours.ToString());
            tk2dTextMeshUtils.SetText(minutesText, (minutes < 10 ? "0" : string.Empty) + minutes.ToString());
            tk2dTextMeshUtils.SetText(secondsText, (seconds < 10 ? "0" : string.Empty) + seconds.ToString());
            
            yield return new WaitForSeconds(1f);
        }
        
        ReadyToAward(true);
    }
    
    /// <summary>
    /// The readout and not-ready button are always shown opposite to the collect button. The
    /// ScalingButton enabled flag is only touched when the button is active and the view is not
    /// locked, and this happens before the active state changes.
    /// </summary>
    protected virtual void EnableCollect(bool enable)
    {
        timeReadout.SetActive(!enable);
        collectEnabled = enable;
        if (collectButton.gameObject.activeSelf && !viewLocked)
            collectButton.GetComponent<ScalingButton>().SetButtonEnabled(enable);
        
        collectButton.SetActive(enable);
        notReadyButton.SetActive(!enable);
        
        canAward = enable;
    }
    
    public virtual void ReadyToAward(bool playRewardSound)
    {
        EnableCollect(true);
        
        // The pinwheel is created only once, as a child of the collect button, and is kept until
        // OnCollect destroys it.
        if (pinwheelEffect == null)
        {
            pinwheelEffect = new GameObject("pinwheelEffect");
            pinwheelEffect.transform.parent = collectButton.transform;
            pinwheelEffect.transform.localPosition = Vector3.zero;
            EffectsManager.GetInstance().CreateAndAttachEffects("main", "Prefabs/Widgets/HourlyBonusEffect", pinwheelEffect, Vector3.zero);
        }
        
        if (playRewardSound)
        {
            SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_hourly_bonus_shimmer_loop, 0.5f);
        }

        // Blocks video ads while the bonus waits; a successful collect later runs
        // Check2AllowVideoAd.
        DorveRo.Ads.UniversalAdManager.Instance.VideoAdAllowed = false;
    }
    
    public bool CanAwardBonus()
    {
        return canAward;
    }

    /// <summary>
    /// The button is disabled before the 8 second guard, so an early repeat click returns with the
    /// button left disabled.
    /// </summary>
    public virtual void OnCollect()
    {
        // Prevent multiple click throughs before it can completely disable the button.
        collectButton.GetComponent<ScalingButton>().ChangeState(BaseButton.ButtonStateEnum.Disabled, true, true);

        float fTimeBetweenCollects = Time.time - lastCollectTime;
        if ( fTimeBetweenCollects < 8.0f )
            return;

        // The time is recorded and canAward cleared before the request, so Update stops
        // re-enabling the button while the call is pending.
        lastCollectTime = Time.time;
        // stop particle immediately on a successful collection
        UnityEngine.Object.Destroy(pinwheelEffect);
        pinwheelEffect = null;
        canAward = false;
       
        DotNetMobileServer.GetInstance().HourlyBonus_Collect((response) => {
            TriggerCommonDtoEvents.TriggerAllEvents(response.Common);

            SlotsMetaControllers controllers = SlotsMetaControllers.GetInstance();
            bool isVipEvent = response != null && response.VIPEvent != null;
            // The VIP event fires only when the response carries a VIPEvent, someone has
            // subscribed and VIP is enabled.
            if (isVipEvent && OnVIPEventOccured != null && controllers != null && controllers.VIPIsEnabled)
            {
                VIPBonusInfo vipBonus = response.VipBonusInfo;
                VIPEventArgs eventArgs = new VIPEventArgs(response.VIPEvent, null, vipBonus);
                OnVIPEventOccured(this, eventArgs);
            }

            // Restarts the countdown, which reads the timer again from TimedBonusManager.
            EnableCollect(false);
            StartCoroutine("TickDown");

            // New Tracking for FB install ad campaign.
            Facebook.Unity.FB.LogAppEvent("HourlyBonus");
            // track chips earned in hourly
            // New Tracking
            UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.HourlyBonus_Collect), new Dictionary<string, string>()
            {

                {"st3", "chips"},
                {"v", response.CreditsCollected.ToString()}
            });

            // leanplum
            LeanplumManager.Instance.Track
                (
                    LeanplumEventId.HourlyBonus,
                    new Dictionary<string, object>()
                    {
                        { "chips_base" , response.BaseCreditsCollected },
                        { "chips_bonus" , response.VipBonusInfo.BonusValue},
                        { "chips_total" , response.TotalCreditsCollected}
                    }
                );
                
            // track the 1st time this user collects an hourly bonus set by keyword for stats purposes
            // individual users will trigger this event only once
            if (PlayerPrefs.GetInt("FirstHourlyBonusCollected") == 0)
            {
                // The PlayerPrefs flag makes the first-collect analytics event fire only once per
                // device install.
                PlayerPrefs.SetInt("FirstHourlyBonusCollected", 1);
                PlayerPrefs.Save();
                // New Tracking
                UniversalAnalyticsManager.Instance.LogEvent(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Adjust_FirstHourlyBonusCollect));
            }

            EffectsManager.GetInstance().CreateHourlyDoobers();
            // With no VIP event, the displayed VIP point delta stays 0.
            long deltaBonusPointsForDisplay = 0;
            if (response.VIPEvent != null)
            {
                deltaBonusPointsForDisplay = (long)response.VIPEvent.VipPointsDelta;
            }
            EffectsManager.GetInstance().ShowHourlyBonusText((long)response.TotalCreditsCollected, deltaBonusPointsForDisplay, true);
            
            StartCoroutine(RatingManager.GetInstance().Check2ShowRatingDialog(RatingManager.WinningEnum.HourlyBonus));
            StartCoroutine(DorveRo.Ads.UniversalAdManager.Instance.Check2AllowVideoAd());
        }, () => {
            Trace.TraceWarning("Server messaging failure to Collect HourlyBonus");
            // Re-enables collecting so the player can retry; lastCollectTime is already set, so a
            // retry within 8 seconds of the first click returns early.
            EnableCollect(true);
        });
    }
}
