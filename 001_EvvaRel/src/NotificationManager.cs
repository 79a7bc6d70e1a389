/*
 * Schedules and cancels device local notifications and routes incoming push messages. When the app
 * resigns active it schedules an inactivity reminder for each configured idle day, plus hourly and
 * daily bonus reminders. Each message key is mapped to its native notification id in
 * activeNotificationLookup, and that map is saved to PlayerPrefs as JSON. When the app becomes
 * active, every recorded notification is cancelled and the map is emptied. A push token is polled
 * from PlayerPrefs until a registered callback receives it, and a push payload is held until the
 * Home view is on top, then redeemed as a coupon. On Android, the intent that launched or resumed
 * the game is checked for a notification id, which is logged as an analytics trace.
 */
using UnityEngine;
using System.Collections;
using System.Diagnostics;
using System.Xml.Serialization; 

using System;
using System.Text;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using DorveRo.Network;
using DorveRo.NativeBridge;
using DorveRo.Helpshift;
using SimpleJSON;


using Trace = System.Diagnostics.Trace;

public class NotificationManager : Manager
{
    /// <summary>
    /// Selects the branch taken in ProcessNotif; UNKNOWN_NOTIF matches neither branch, so such a
    /// message is ignored.
    /// </summary>
    public enum NotifType
    {
        PROMO_NOTIF,
        HELPSHIFT_NOTIF,
        UNKNOWN_NOTIF,
    };

    /// <summary>
    /// PlayerPrefs key holding activeNotificationLookup as JSON; it is read back by
    /// LoadStoredLocalNotifications and by CheckGameOpenedByLocalNotification.
    /// </summary>
    private const string  STORED_LOCAL_NOTIFS               = "STORED_LOCAL_NOTIFS";

    /// <summary>
    /// Message keys; an inactivity key gets its idle day appended (day 3 gives "inactivity3"), and
    /// GetLocalNotificationTypeLogEventParameter maps keys back to labels by substring.
    /// </summary>
    private const string NOTIF_MSG_INACTIVITY_KEY           = "inactivity";
    private const string NOTIF_MSG_HOURLY_BONUS_KEY         = "hourly_bonus";
    private const string NOTIF_MSG_DAILY_BONUS_KEY          = "daily_wheel_bonus";

    /// <summary>
    /// Multiplied by an idle day to get a reminder delay; for example, day 3 gives 259200 seconds.
    /// </summary>
    private int SECS_PER_DAY                                = 86400;
    private const int SECS_PER_MIN                          = 60;
    private const int MINS_PER_DAY                          = 1440;

    /// <summary>
    /// Passed to OtherLevelsSDK as both the device owner and the tracking id in
    /// SetupPushNotifOtherLevels.
    /// </summary>
    private string accountSupportCode;
    /// <summary>
    /// Multicast delegate that collects callbacks from RegisterForNotifications;
    /// CheckForPushNotificationToken invokes all of them once a token is found.
    /// </summary>
    private Action<string> NotifyTokenReady;
    /// <summary>
    /// Ends the CheckForToken loop once set; RecheckSupportCode clears it to start polling again.
    /// </summary>
    private bool bTokenReady = false;

    /// <summary>
    /// Filled by LoadConfig but created in Awake, so LoadConfig must run after Awake.
    /// </summary>
    public List<int> IdleDays;
    public bool ShouldForceNotification;
    
    protected static NotificationManager instance;

    public static NotificationManager GetInstance()
    {
        return GetInstance<NotificationManager>(ref instance);
    }

    /// <summary>
    /// Set when a push message arrives and cleared by ClearRemoteNotifications; Init recomputes it
    /// from whether a payload is already pending.
    /// </summary>
    [SerializeField]
    private bool        bHasRemoteNotification = false;

    /// <summary>
    /// Maps a message key to its native notification id, stored as a string and parsed back with
    /// Convert.ToInt32 when cancelling.
    /// </summary>
    Dictionary<string, object> activeNotificationLookup = new Dictionary<string, object>();

    /// <summary>
    /// Remembers the last pause state so OnApplicationPause can spot the paused-to-resumed
    /// transition.
    /// </summary>
    bool bPaused = false;
    /// <summary>
    /// Marks a resume from background until OnRemoteMessagesReceived consumes it by requesting the
    /// move to Home.
    /// </summary>
    bool bReactivated = false;

    // Start Sub management section
    private string mReceivedPushMessage = String.Empty;

    /// <summary>
    /// The stored map is loaded first so that OnAppDidBecomeActive at the end can cancel
    /// notifications scheduled in an earlier session. Only the OtherLevels path registers a token
    /// callback here; with Helpshift alone, polling continues until some caller uses
    /// RegisterForNotifications.
    /// </summary>
    public void Init(bool isOtherLevelsEnabled, bool isHelpshiftEnabled, string accountSupportCode)
    {
        this.accountSupportCode = accountSupportCode;
        LoadStoredLocalNotifications();

        if (isOtherLevelsEnabled)
        {
            RegisterForNotifications(SetupPushNotifOtherLevels);
        }

        // On a fresh launch bReactivated is still false, so the launch is tagged "Open".
        CheckGameOpenedByLocalNotification(bReactivated);

        if (isOtherLevelsEnabled || isHelpshiftEnabled)
        {
            StartCoroutine(CheckForToken());
        }
        OnAppDidBecomeActive();

        bHasRemoteNotification = CheckRemoteNotification();
    }

    /// <summary>
    /// Uses the first LocalNotifications entry whose Type equals "inactivity", ignoring case, and
    /// appends each of its Days; Days [1, 3, 7] yields three reminders. Days are appended, not
    /// replaced, and a repeated day reuses the same key, so its later scheduling cancels the
    /// earlier one.
    /// </summary>
    public void LoadConfig(IDictionary<string, object> promoConfig)
    {
        if (promoConfig == null)
        {
            PSLog.LogWarning(this, "Promo config was not parsed from the bundle");
            return;
        }

        if (promoConfig.ContainsKey("LocalNotifications"))
        {
            foreach(IDictionary<string, object> entry in promoConfig.GetEnumerable("LocalNotifications"))
            {
                if (entry.ContainsKey("Type") && entry.GetString("Type").Equals(NOTIF_MSG_INACTIVITY_KEY, StringComparison.OrdinalIgnoreCase))
                {
                    IList<object> dayList = entry.GetList("Days");

                    foreach(object day in dayList)
                    {
                        IdleDays.Add(day.AsInt());
                    }

                    // Only the first matching entry is read.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Hooks the native lifecycle events and push messages before Init runs, and creates IdleDays
    /// so that LoadConfig can append to it.
    /// </summary>
    void Awake()
    {
        NativeBridgeManager.appResignActiveEvent += OnAppWillResignActive;
        NativeBridgeManager.appBecameActiveEvent += OnAppDidBecomeActive;

        IdleDays = new List<int>();

        NativeBridgeManager.ClearBadgeCount();

        GCMReceiver._onMessage += OnRemoteMessage;
    }

	/// <summary>
	/// Polls every half second, because a token may not be available right at startup.
	/// </summary>
	private IEnumerator CheckForToken()
	{
        // we need to try this, because for some goofy goobery reason,
        // the plugin version at startup may not have everything we need...
        while (!bTokenReady)
        {
            CheckForPushNotificationToken();
            yield return new UnityEngine.WaitForSeconds(0.5f);
        }
	}

    /// <summary>
    /// Token callback registered by Init; it registers the device, sets tracking and sends the
    /// Startup event the SDK needs.
    /// </summary>
    private void SetupPushNotifOtherLevels(string devtoken)
    {
        Trace.TraceInformation("REMOTE_NOTIF_ENABLE (OtherLevels Push enabled), devtoken = " + devtoken);
        OtherLevelsSDK.RegisterDevice(this.accountSupportCode, devtoken);
        Trace.TraceInformation("OtherLevelsSDK registered device( " + this.accountSupportCode + " )");
        OtherLevelsSDK.SetTrackingID(this.accountSupportCode);

        // Set the Startup event -- without this is really doesn't work.
        OtherLevelsSDK.RegisterEvent("Startup", "Startup");
        Trace.TraceInformation("OtherLevelsSDK finished Init");
    }

    /// <summary>
    /// Acts only once a callback is registered, so a token found earlier is not marked as consumed
    /// with no one listening. The loop stops only after a non-empty token has been read.
    /// </summary>
    private void CheckForPushNotificationToken()
    {
        if (NotifyTokenReady != null)
        {
            string sToken =  PlayerPrefs.GetString("OL_AndroidToken");
            if (!string.IsNullOrEmpty(sToken)) 
            {
                if (NotifyTokenReady != null)
                {
                    NotifyTokenReady(sToken);
                }
                bTokenReady = true;
            }
        }
    }

    /// <summary>
    /// A parse exception is swallowed, which leaves the current empty map in place.
    /// </summary>
    private void LoadStoredLocalNotifications()
    {
        string serializedStoredRemoteNotifs = PlayerPrefs.GetString(STORED_LOCAL_NOTIFS, null);
        if (!string.IsNullOrEmpty(serializedStoredRemoteNotifs))
        {
            try
            {
                activeNotificationLookup = JSONWrapper.Deserialize(serializedStoredRemoteNotifs, JSONWrapper.JSONLibrary.SimpleJSON) as Dictionary<string, object>;

            }
            catch (Exception) { }
        }
    }

    /// <summary>
    /// Rewrites the whole map on each change so that a later session can cancel these ids.
    /// </summary>
    private void RefreshStoredLocalNotifications()
    {
        string serializedNotifs = JSONWrapper.Serialize(activeNotificationLookup, JSONWrapper.JSONLibrary.SimpleJSON);
        PlayerPrefs.SetString(STORED_LOCAL_NOTIFS, serializedNotifs); 
    }

    /// <summary>
    /// For idle day 7 this schedules key "inactivity7" at 604800 seconds. Bonus reminders are
    /// scheduled only while time remains, and the remaining seconds are truncated to an int.
    /// </summary>
    private void OnAppWillResignActive()
    {
        foreach (int idleDay in IdleDays)
        {
            int delayInSeconds = SECS_PER_DAY * idleDay;
            string title = Language.Get("NOTIF_INACTIVITY_TITLE");
            string body = Language.Get("NOTIF_INACTIVITY_MESSAGE");
            string msgKey = NOTIF_MSG_INACTIVITY_KEY + idleDay;
            
            ScheduleLocalNotification(msgKey, title, body, delayInSeconds);
        }

        if (TimedBonusManager.GetInstance ().SecondsToHourlyBonus () > 0)
        {
            string title = Language.Get("NOTIF_HOURLY_BONUS_TITLE");
            string body = Language.Get("NOTIF_HOURLY_BONUS_MESSAGE");
            ScheduleLocalNotification(NOTIF_MSG_HOURLY_BONUS_KEY, title, body, (int) TimedBonusManager.GetInstance ().SecondsToHourlyBonus ());
        }

        if (TimedBonusManager.GetInstance ().SecondsToDailyBonus () > 0)
        {
            string tittle = Language.Get("NOTIF_DAILY_BONUS_TITLE");
            string body = Language.Get("NOTIF_DAILY_BONUS_MESSAGE");
            ScheduleLocalNotification(NOTIF_MSG_DAILY_BONUS_KEY, tittle, body, (int) TimedBonusManager.GetInstance ().SecondsToDailyBonus ());
        }
    }

    /// <summary>
    /// Cancels with remove set to false, because removing entries while enumerating the dictionary
    /// would throw. The emptied map is not written back, so PlayerPrefs keeps the old ids that
    /// CheckGameOpenedByLocalNotification uses to find the key of the launching notification.
    /// </summary>
    private void OnAppDidBecomeActive()
    {
        foreach (KeyValuePair<string, object>notif in activeNotificationLookup)
        {
            CancelNotificationWithIdentifier(notif.Key, false);
        }
        activeNotificationLookup = new Dictionary<string, object>();
        ELANManager.CancelAllNotifications();
    }
        
    /// <summary>
    /// Handles the push at once if Home is on top. Otherwise, when no transition is running, it
    /// waits for the Home subview to load and, after a resume, asks to go Home. During a transition
    /// nothing subscribes, so the payload stays pending.
    /// </summary>
    private void OnRemoteMessagesReceived()
    {   
        bHasRemoteNotification = true;

        if (ViewManager.GetInstance().GetTopViewName () == "Home")
        {
            HandleRemoteNotification();
        }
        else 
        {
         if (!ViewManager.GetInstance ().GetMainController ().IsTransitioning ())
            {
                EventManager.SubViewLoaded += OnSubViewLoaded;
                if (bReactivated)
                {
                    EventManager.OnTransitionToHome();
                    bReactivated = false;
                }
            }
        }
    }

    public void OnRemoteMessage(string message)
    {
        // Uppercasing lets a lower-case "coupon" key match the "COUPON" lookup in ProcessNotif;
        // the coupon code is uppercased too.
        mReceivedPushMessage = message.ToUpper();
        OnRemoteMessagesReceived();
    }

    void OnApplicationPause(bool pauseStatus) 
    {
        Trace.TraceInformation("App Paused= " + pauseStatus.ToString());

        // True only on the resume that follows a pause.
        if (bPaused && !pauseStatus)
        {
            bReactivated = true;
            CheckGameOpenedByLocalNotification(bReactivated);
        }

        bPaused = pauseStatus;
    }

    /// <summary>
    /// Unsubscribes on the first Home load, so each subscription handles the push once.
    /// </summary>
    private void OnSubViewLoaded(SubViewController subView)
    {
        switch (subView.GetSubviewName())
        {
        case "Home":
            EventManager.SubViewLoaded -= OnSubViewLoaded;
            HandleRemoteNotification();
            break;
        }
    }

	/// <summary>
	/// Restarts polling only when the previous loop has finished; a loop that is still running will
	/// pick up the token anyway.
	/// </summary>
	public void RecheckSupportCode()
	{
		if (bTokenReady)
        {
            bTokenReady = false;
            StartCoroutine(CheckForToken());
        }
	}

    /// <summary>
    /// Reads the notification id from the Android intent extras through JNI. Any failure, such as a
    /// non-Android platform or missing extras, is swallowed and leaves -1. The extra is removed so
    /// the next resume does not count it again.
    /// </summary>
    private void CheckGameOpenedByLocalNotification(bool isBackFromBackground)
    {
        int localNotifIdLaunchedGame = -1;
        try
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject intent = currentActivity.Call<AndroidJavaObject>("getIntent");
            AndroidJavaObject extras = intent.Call<AndroidJavaObject>("getExtras");
            if(extras.Call<bool>("containsKey", "com.dorvero.myvegas.NOTIFID"))
            {
                localNotifIdLaunchedGame = extras.Call<int>("getInt", "com.dorvero.myvegas.NOTIFID");
                intent.Call("removeExtra", "com.dorvero.myvegas.NOTIFID");
            }
        } 
        catch { }

        if(localNotifIdLaunchedGame != -1)
        {
            // Default label used when no stored key matches the id.
            string sendParam2L = "Hourly";
            string sendParam3L = isBackFromBackground ? "Re_Enter" : "Open";            
            string serializedStoredRemoteNotifs = PlayerPrefs.GetString(STORED_LOCAL_NOTIFS, null);
            // GetString returns the given null default when the key is absent.
            if (serializedStoredRemoteNotifs != null)
            {
                try
                {
                    Dictionary<string, object> storedLocalNotifs = JSONWrapper.Deserialize(serializedStoredRemoteNotifs, JSONWrapper.JSONLibrary.SimpleJSON) as Dictionary<string, object>;
                    foreach(var item in storedLocalNotifs)
                    {
                        // Values were stored as strings such as "42", so they are converted before
                        // comparing with the extra's id. For example, id 42 stored under
                        // "daily_wheel_bonus" on a resume produces Daily and Re_Enter.
                        if(localNotifIdLaunchedGame == Convert.ToInt32(item.Value.ToString()))
                        {
                            //key will contain localNotifMsgKey, 
                            //which will be equal to: "hourly_bonus", ""daily_wheel_bonus" or "inactivity[Day Number#]"
                            sendParam2L = GetLocalNotificationTypeLogEventParameter(item.Key);
                            break;
                        }
                    }                 
                }
                catch (Exception) { }    
            }
            TagGameLaunchedByLocalNotificationEvent(sendParam2L, sendParam3L);
        }
    }


    /// <summary>
    /// Checks in the order hourly, daily, inactivity; an unknown key is returned unchanged as the
    /// label.
    /// </summary>
    private string GetLocalNotificationTypeLogEventParameter(string localNotifMsgKey)
    {
        if(localNotifMsgKey.Contains(NOTIF_MSG_HOURLY_BONUS_KEY))
        {
            return "Hourly";
        }
        if(localNotifMsgKey.Contains(NOTIF_MSG_DAILY_BONUS_KEY))
        {
            return "Daily";
        }
        if(localNotifMsgKey.Contains(NOTIF_MSG_INACTIVITY_KEY))
        {
            return "Inactivity";
        }
        Trace.TraceInformation("This localNotifMsgKey: [" + localNotifMsgKey + "] shouldn't exist. (Should be: hourly_bonus/daily_wheel_bonus/inactivity)");
        return localNotifMsgKey;
    }

    private void TagGameLaunchedByLocalNotificationEvent(string eventParamSt2, string eventParamSt3)
    {
        // Produces, for example, "st1:Notification;st2:Daily;st3:Open;n:click" under the analytics
        // category.
        Trace.Write(string.Format("st1:Notification;st2:{0};st3:{1};n:click", eventParamSt2, eventParamSt3), "analytics/GameOpenedViaLocalNotification");
    }

    /// <summary>
    /// The same callback receives tokens both from polling and from GCMReceiver registration.
    /// </summary>
    public void RegisterForNotifications(Action<string> callback)
	{
        NotifyTokenReady += callback;

        GCMReceiver._onRegistered += callback;
	}
    /// <summary>
    /// Subtracts DateTime.UtcNow, so triggerTime is treated as UTC; the seconds are truncated, and
    /// a past time gives a negative delay that is passed on unchanged.
    /// </summary>
    public void ScheduleLocalNotificationForDateTime(string msgKey, string title, string message, DateTime triggerTime)
    {
        TimeSpan difference = triggerTime - DateTime.UtcNow;
        int seconds = (int) difference.TotalSeconds;
        ScheduleLocalNotification(msgKey, title, message, seconds);
    }

    /// <summary>
    /// Cancelling the same key first keeps at most one pending notification per key, and the new id
    /// is saved right away.
    /// </summary>
    public void ScheduleLocalNotification(string msgKey, string title, string message, int secondsIntoFuture)
    {
        if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
        {
            PSLog.LogWarning(this, "Notifications can only be used on device.");
            return;
        }
            
        CancelNotificationWithIdentifier(msgKey);
    
        int uid = ELANManager.SendNotification(title, message, secondsIntoFuture);
        activeNotificationLookup[msgKey] = uid + string.Empty;
        RefreshStoredLocalNotifications();
    }

    /// <summary>
    /// Pass remove as false while enumerating activeNotificationLookup. Failures are logged rather
    /// than thrown, and an unknown key does nothing.
    /// </summary>
    public void CancelNotificationWithIdentifier(string notifIdentifier, bool remove = true)
    {
        try
        {
            if(activeNotificationLookup.ContainsKey(notifIdentifier))
            {
                string uid = activeNotificationLookup[notifIdentifier].ToString();
                ELANManager.CancelLocalNotification(Convert.ToInt32(uid));

                if (remove)
                    activeNotificationLookup.Remove(notifIdentifier);
            }
        }
        catch (Exception e)
        {
            Trace.TraceInformation("Error cancelling local notification. " + e);
        }
    }

    public bool HasRemoteNotification()
    {
        return bHasRemoteNotification;
    }

    public bool CheckRemoteNotification()
    {
        return !String.IsNullOrEmpty(mReceivedPushMessage);
    }

    public void ClearRemoteNotifications()
    {
        bHasRemoteNotification = false;
        mReceivedPushMessage = string.Empty;
    }

    /// <summary>
    /// For a promo, the payload is parsed as JSON and its COUPON value is redeemed. Any exception
    /// clears the pending push and, for a promo, logs an invalid-push event instead.
    /// </summary>
    public void ProcessNotif(string notif, NotifType notifType) {
        Trace.TraceInformation("Remote push notification for coupon received with message: msg = " + notif);

        if(String.IsNullOrEmpty(notif))
        {
            PSLog.LogWarning(this, "push msg data is bad, skip it.");
            return;
        }

        try
        {
            if (notifType == NotifType.PROMO_NOTIF)
            {
                DorveRo.Analytics.Singleton<DorveRo.Analytics.UniversalAnalyticsManager>.Instance.LogEvent(
                    ConfigManager.Analytics.GetCommonTrackingEvent(DorveRo.Analytics.TrackingCommon.PushNotificationReceived)
                );
                
                // This will be a promo notification (a push with COUPON:<code>)
                JSONNode globals = JSON.Parse(notif);
                string couponCode = (string) globals["COUPON"];
    
                // Always try to save it...
                // If it's super old, it will kick out...
                CouponManager.GetInstance().RedeempCoupon(couponCode, null, CouponManager.CouponSourceTyp.Notification);
            }
            else if (notifType == NotifType.HELPSHIFT_NOTIF)
            {
                Singleton<IHelpshift, HelpshiftManager>.Instance.HandleRemoteNotification(notif);
            }
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError(ex.ToString());

            // bad push notification!
            ClearRemoteNotifications();

            if (notifType == NotifType.PROMO_NOTIF)
            {
                DorveRo.Analytics.Singleton<DorveRo.Analytics.UniversalAnalyticsManager>.Instance.LogEvent(
                    ConfigManager.Analytics.GetCommonTrackingEvent(DorveRo.Analytics.TrackingCommon.InvalidPushNotification)
                );
            }
        }
    }
    
    /// <summary>
    /// Always processes the stored payload as a promo; an empty payload is only warned about in
    /// ProcessNotif. The payload is cleared, and the callback runs even when processing failed,
    /// because ProcessNotif catches its own errors.
    /// </summary>
    public void HandleRemoteNotification(Action callback = null)
    {
        DorveRo.Analytics.Singleton<DorveRo.Analytics.UniversalAnalyticsManager>.Instance.LogEvent(
            ConfigManager.Analytics.GetCommonTrackingEvent(DorveRo.Analytics.TrackingCommon.PushNotificationOpened)
        );
        ProcessNotif(mReceivedPushMessage, NotifType.PROMO_NOTIF);

        ClearRemoteNotifications();
        if (callback != null)
        {
            callback();
        }
    }
}
