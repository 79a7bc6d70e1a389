using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DorveRo.Ads;
using DorveRo.Analytics;
using DorveRo.Network.Models;
using DorveRo.Network;

/// <summary>
/// Tracks when each timed bonus becomes collectable. Every target time is kept in UTC and compared
/// against device UTC plus serverTimeDelta, so a wrong device clock does not shift availability.
/// </summary>
public class TimedBonusManager : Manager, IVIPEventController
{

	public TimedBonusManager()
	{
	}

	protected const int ERROR_DIALOG_SECS = 5;

	/// <summary>Singleton; the first instance.</summary>
	protected static TimedBonusManager instance;

	/// <summary>Returns the existing "first instance."</summary>
	public static TimedBonusManager GetInstance()
	{
		return GetInstance<TimedBonusManager>(ref instance);
	}

    /// <summary>
    /// Server UTC minus device UTC at the moment SetServerTime ran. Example: server 12:00:05,
    /// device 12:00:00 gives +5s, so a target of 12:00:05 is reached when the device reads
    /// 12:00:00.
    /// </summary>
    protected TimeSpan serverTimeDelta;     // timespan from UtcNow to server UtcNow

    protected DateTime nextDaily;           // target datetime for next daily collectable
    protected DateTime nextHourly;          // target datetime for next hourly collectable
    protected DateTime nextHourlyBonusWheel;// target datetime for next hourly Bonus Wheel
    protected DateTime nextVideoAd;         // target datetime for next video ad collectable

    protected bool dailyAvailable = false;  // time for daily collectable
    protected bool hourlyAvailable = false; // time for hourly collectable
    protected bool hourlyBonusWheelAvailable = false; // time for hourly bonus wheel

	public bool hasUnclaimedDailyBonusResult { get; protected set; }
	public bool hasUnclaimedHourlyBonusWheelResult { get; protected set; }

	protected DateTime DoubleXPBuff;
	protected bool DoubleXPActive = false;
	private object objectLock = new object();
	// Variables needed for daily bonus spin
	public DailyBonusSpin dailyBonusState;

	public enum BuffTypes
	{
		DoubleXP = 0,
	}

    protected void Awake()
    {
		hasUnclaimedDailyBonusResult = false;
		hasUnclaimedHourlyBonusWheelResult = false;
    }

    private bool serverTimeIsSet = false;

	private void Start()
	{
        StartCoroutine( UpdateVideoAdBonus() );
	}

    // Sets up the running coroutine flow when VIP status has been confirmed
    protected void OnSuccess()
    {
        StartCoroutine( UpdateDailyBonus() );
        StartCoroutine( UpdateHourlyBonus() );
    }

    /// <summary>Updates the daily bonus.  Forms a cycle:
    /// collect, wait for a recharge, then become available for collection again.</summary>
    protected IEnumerator UpdateDailyBonus()
    {
        while( true )
        {
            float timeToDaily = SecondsToDailyBonus();
            // A negative value means the target has passed; zero still counts as waiting, although
            // CanShowDaily already allows it.
            if( timeToDaily < 0 )
            {
                dailyAvailable = true;   // show availability
				hasUnclaimedDailyBonusResult = false;

                // wait until collected
                while( dailyAvailable )
                {
                    yield return new WaitForSeconds( 1f );
                }

                // Pause after collection so a new nextDaily from the server can arrive before the
                // next check; otherwise the old past time would mark it available again at once.
                yield return new WaitForSeconds( 10f );
            }
            else
            {
                // Floor of one second keeps the loop from spinning when the target is only moments
                // away.
                yield return new WaitForSeconds( Mathf.Max( timeToDaily, 1f ) );
            }
        }
    }

	/// <summary>Updates the video ad bonus.  Forms a cycle:
	/// collect, wait for a recharge, then become available for collection again.</summary>
	protected IEnumerator UpdateVideoAdBonus()
	{
		while (true)
		{
			float timeToVideoAd = SecondsToVideoAdBonus();
			if(timeToVideoAd < 0)
			{
				// Availability for video ads lives on the ad manager, so collection is detected
				// when that flag goes false there.
				UniversalAdManager adManager = DorveRo.Ads.Singleton<UniversalAdManager>.Instance;

				adManager.VideoAdAvailable = true;   // show availability

				// wait until collected
				while (adManager.VideoAdAvailable)
				{
					yield return new WaitForSeconds(1);						
				}
					
				yield return new WaitForSeconds( 10f );
			}
			else
			{
				yield return new WaitForSeconds( Mathf.Max( timeToVideoAd, 1f ) );
			}
		}
	}

    /// <summary>Updates the hourly bonus.  Forms a cycle:
    /// collect, wait for a recharge, then become available for collection again.</summary>
    protected IEnumerator UpdateHourlyBonus()
    {
        while( true )
        {
            float timeToHourly = SecondsToHourlyBonus();
            if( timeToHourly < 0 )
            {
                hourlyAvailable = true;   // show availability

                // wait until collected
                while( hourlyAvailable )
                {
                    yield return new WaitForSeconds( 1f );
                }

                yield return new WaitForSeconds( 10f );
            }
            else
            {
                yield return new WaitForSeconds( Mathf.Max( timeToHourly, 1f ) );
            }
        }
    }

    // NOTE: situation where this is called every aspin if dailyAvailable is stuck
    // happens with force daily bonus from inside client - perhaps a conflict w/ server?
    public virtual bool TryShowDaily(System.Action serverfailureAction = null)
    {
        // Returns false when an unclaimed result is pending, so that case falls through to the
        // recovery branch below.
        if (CanShowDaily())
		{
            // set next time available before processing because if we set it after
            // there's a chance that the server will give us the next one before we've
            // processed this one causing us to overwrite the next bonus time
            SetDailyBonus(DateTime.Now.AddDays(1));

			DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEvent(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.DailyBonus_Loading));
			float dailyLoadStartTime = Time.realtimeSinceStartup;

			DotNetMobileServer.GetInstance().DailyBonus_Spin(obj =>
			{
				TriggerCommonDtoEvents.TriggerAllEvents(obj.Common);

				//Check if there is a VIP Event on the Daily Bonus wheel also.
				SlotsMetaControllers controllers = SlotsMetaControllers.GetInstance();

				dailyBonusState = obj;
				// Every link is null-checked because the server may send a spin result with no
				// wheel or no VIP event.
				bool hasVIPEvent = (dailyBonusState != null && dailyBonusState.BonusWheelResult != null && dailyBonusState.BonusWheelResult.VIPEvent != null);
				// Raised only when a listener exists and VIP is enabled on the controllers.
				if (OnVIPEventOccured != null && hasVIPEvent && controllers != null && controllers.VIPIsEnabled)
				{
					VIPEventArgs eventArgs = new VIPEventArgs(dailyBonusState.BonusWheelResult.VIPEvent, null, dailyBonusState.BonusWheelResult.VipBonusInfo);
					OnVIPEventOccured(this, eventArgs);
				}

				EventManager.OnTransitionToDailyBonus();
				// Load time in whole milliseconds measured from the request start, e.g. 0.4235s
				// gives "423".
				DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.DailyBonus_Loaded), new Dictionary<string, string>()
					{
						{"v", ((int)((Time.realtimeSinceStartup - dailyLoadStartTime)*1000)).ToString()}
					});
			},
			() =>
			{
				System.Diagnostics.Trace.TraceInformation("DBWFail: device dateTime: " + DateTime.UtcNow, true);
				System.Diagnostics.Trace.TraceInformation("nextDailyTime: " + nextDaily, true);
				System.Diagnostics.Trace.TraceInformation("serverTimeDelta: " + serverTimeDelta + DateTime.UtcNow, true);
				PSLog.LogWarning(DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance, "DBWFail: device dateTime: " + DateTime.UtcNow + ", nextDailyTime: " + nextDaily + ", serverTimeDelta: " + serverTimeDelta, false, false);
				if (serverfailureAction != null) {
					serverfailureAction ();
				}

			});
			// Cleared straight away, before the asynchronous spin result comes back.
			hasUnclaimedDailyBonusResult = false;
            return true;
        }
		else if (hasUnclaimedDailyBonusResult)
		{
			HandleRecoveryForDailyBonus();
		}
        return false;
    }

	public virtual void HandleRecoveryForDailyBonus()
	{
		// Cleared first so a second TryShowDaily does not open another recovery dialog.
		hasUnclaimedDailyBonusResult = false;
		DialogManager.GetInstance().DismissAllDialogs(); //Lets make sure other modals are not on top
		DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/GenericError", (d) =>
			{
				d.SetTitle(false, Language.Get("DIALOG_DAILY_BONUS_RECOVERY_TITLE").ToUpper());
				d.SetMessage(false, Language.Get("DIALOG_DAILY_BONUS_RECOVERY_TEXT"));	
				d.SetOkCallback((obj) =>
					{
						DotNetMobileServer.GetInstance().DailyBonus_Claim((common) =>
							{
								TriggerCommonDtoEvents.TriggerAllEvents(common);
								System.Diagnostics.Trace.TraceWarning("Daily Bonus recovery claimed.");
							});						
					});

				SimpleTimer timer = null;
				// Presses OK by itself after ERROR_DIALOG_SECS, which claims the bonus even when
				// the player never taps.
				timer = SimpleTimer.CreateSimpleTimer("DailyBonusRecoveryDialogTimer",new TimeSpan(0, 0, ERROR_DIALOG_SECS),()=> {
					// The timer is destroyed only once, even if the callback fires more than once.
					if(timer != null)
					{
						timer.Destroy();
						timer = null;
					}
					d.OnOk();
				}, 1);
				timer.StartTimer();
			});

	}

    /// <summary>Check status of given buff type.  Use this because it will set the value
    /// of the buffActive flag.</summary>
    public bool CheckIfBuffActive( TimedBonusManager.BuffTypes buff )
    {
        switch( buff )
        {
            case BuffTypes.DoubleXP:
                // The flag has to be true first, or SecondsUntilBuffExpires returns 0 and the buff
                // could never be reported active again.
                DoubleXPActive = true;
                // Expired or unset buff times give a non-positive result and clear the flag.
                DoubleXPActive = (SecondsUntilBuffExpires( buff ) > 0);
                return DoubleXPActive;
        }
        return false;
    }

	public float SecondsUntilBuffExpires( TimedBonusManager.BuffTypes buff )
    {
        switch( buff )
        {
			// Returns 0 unless DoubleXPActive is already true, which is why CheckIfBuffActive and
			// SetBuffTime set the flag before asking.
			case TimedBonusManager.BuffTypes.DoubleXP:
                if (DoubleXPActive) { return (float)(DoubleXPBuff - DateTime.UtcNow - this.serverTimeDelta).TotalSeconds; }
                break;
        }
        return 0f;
    }

	public TimeSpan TimeSpanUntilBuffExpires( TimedBonusManager.BuffTypes buff )
    {
        switch (buff)
        {
            case TimedBonusManager.BuffTypes.DoubleXP:
                if (DoubleXPActive) { return DoubleXPBuff - DateTime.UtcNow - this.serverTimeDelta; }
                break;
        }
        return new TimeSpan();
    }

    /// <summary>Compute seconds until next daily from server time.</summary>
    public virtual float SecondsToDailyBonus()
    {
        return (float)(nextDaily - DateTime.UtcNow - this.serverTimeDelta).TotalSeconds;
    }

	/// <summary>Compute TimeSpan until next daily from server time.</summary>
	public virtual TimeSpan TimeSpanToDailyBonus()
	{
		// Same result as SecondsToDailyBonus, returned as a TimeSpan.
		TimeSpan ts = nextDaily.Subtract( DateTime.UtcNow );    // diff from device
		ts = ts.Subtract( serverTimeDelta );	// diff from server
		return ts;
	}

    /// <summary>Compute seconds until next hourly from server time.</summary>
    public virtual float SecondsToHourlyBonus()
    {
        return (float)(nextHourly - DateTime.UtcNow - this.serverTimeDelta).TotalSeconds;
    }

	public virtual float SecondsToHourlyBonusWheel()
	{
		return (float)(nextHourlyBonusWheel - DateTime.UtcNow - this.serverTimeDelta).TotalSeconds;
	}

	/// <summary>Compute seconds until next video ad from server time.</summary>
	public float SecondsToVideoAdBonus()
	{
		return (float)(nextVideoAd - DateTime.UtcNow - this.serverTimeDelta).TotalSeconds;
	}


    /// <summary>Estimates server time delta by subtracting local time from the given
    /// server time.  Since the actual request took some period of time to make, the
    /// result will be somewhat in error, the amount of error depends on the lag between
    /// when the server sent back the time and when we received it.</summary>
    public void SetServerTime( DateTime serverTime )
    {
        // Request latency is folded into this delta, so every countdown can be off by that
        // round-trip share.
        this.serverTimeDelta = serverTime.ToUniversalTime() - DateTime.UtcNow;
        serverTimeIsSet = true;
    }

    public DateTime GetServerTime()
    {
        if( !this.serverTimeIsSet )
        {
            // Callers must treat MinValue as "server time not yet known".
            return DateTime.MinValue;
        }
        return DateTime.UtcNow + serverTimeDelta;
    }

    /// <summary>Sets the specified time targeting a buff end time.</summary>
    public void SetBuffTime( BuffTypes buff, string date )
    {
        DateTime dt = new DateTime();
        if( DateTime.TryParse( date, null, System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal, out dt ) )
        {
            // A string without an offset is read as UTC and one with an offset is converted, so
            // dt is already of Utc kind and comparable with the UTC targets. An unparsable string
            // leaves the buff unchanged.
            // treat incoming string buffer time as UTC
            SetBuffTime( buff, dt );
        }
    }

    /// <summary>Sets the specified time targeting the end time of the specified buff.</summary>
    public void SetBuffTime( TimedBonusManager.BuffTypes buff, DateTime newBuffTime )
    {
        switch( buff )
        {
            case BuffTypes.DoubleXP:
                DoubleXPBuff = newBuffTime;
                // Same ordering as in CheckIfBuffActive: raise the flag so the expiry check
                // measures the real remaining time.
                DoubleXPActive = true;
                DoubleXPActive = (SecondsUntilBuffExpires( buff ) > 0);
                break;
        }
    }

    /// <summary>Sets the time targeting the hourly bonus.</summary>
    public void SetHourlyBonus( DateTime newHourlyTargetTime )
    {
        this.nextHourly = newHourlyTargetTime.ToUniversalTime();
        int howlong = (int)SecondsToHourlyBonus();
        // Truncation to int means anything under one second remaining already counts as available.
        hourlyAvailable = (howlong <= 0);
    }

	/// <summary>Sets the time targeting the next hourly bonus wheel.</summary>
	public void SetHourlyBonusWheel(DateTime newHourlyTargetTime)
	{	
		this.nextHourlyBonusWheel = newHourlyTargetTime.ToUniversalTime();
		int howlong = (int)SecondsToHourlyBonusWheel();
		hourlyBonusWheelAvailable = (howlong <= 0);
	}


	public virtual void SetUnclaimedHourlyBonusWheel(bool unclaimed)
	{
		hasUnclaimedHourlyBonusWheelResult = unclaimed;
	}

	/// <summary>Sets the time targeting the next video ad bonus.</summary>
	public void SetVideoAdBonus( DateTime newVideoAdTargetTime )
	{
		nextVideoAd = newVideoAdTargetTime.ToUniversalTime();
		int howlong = (int)SecondsToVideoAdBonus();

		System.Diagnostics.Trace.TraceInformation( string.Format( "Next video AD collection will be in {0} seconds.", howlong ) );

		DorveRo.Ads.Singleton<UniversalAdManager>.Instance.VideoAdAvailable = (howlong <= 0);
	}

    /// <summary>Sets the time targeting the daily bonus.</summary>
    public virtual void SetDailyBonus( DateTime newDailyTargetTime )
    {
        // Availability is left to the UpdateDailyBonus loop to pick up on its next check.
        nextDaily = newDailyTargetTime.ToUniversalTime();
    }

	public virtual void SetUnclaimedDailyBonus(bool unclaimed)
	{
		hasUnclaimedDailyBonusResult = unclaimed;
	}

	public virtual bool CanShowDaily()
	{
		if (hasUnclaimedDailyBonusResult)
		{
			return false;
		}

		float tt = SecondsToDailyBonus();
        // Any stored "SendGift" key blocks the daily bonus, whatever the time.
        bool canShow = (tt <= 0f) && !PlayerPrefs.HasKey( "SendGift" );
        return canShow;
	}

    /// <summary>Can the timer dialog show the hourly bonus button?</summary>
    public bool CanShowHourly()
    {
        float tt = SecondsToHourlyBonus();
        bool canShow = (tt <= 0f);
        return canShow;
    }

	public bool CanShowHourlyBonusWheel()
	{
		float tt = SecondsToHourlyBonusWheel();
		bool canShow = (tt <= 0f);
		return canShow;
	}

    /// <summary>Returns true if the given buff is currently active.</summary>
    public bool IsBuffActive( TimedBonusManager.BuffTypes buff )
    {
        return CheckIfBuffActive( buff );
    }
	/// <summary>Event handlers for VIP handoff code</summary>
	private event EventHandler OnVIPEventOccured;
	/// <summary>
	/// Adding and removing under objectLock keeps concurrent subscribers from losing updates to the
	/// delegate.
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
}
