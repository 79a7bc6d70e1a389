/*
 * Schedules and tracks this game's local notifications and routes incoming remote pushes, running
 * as a Unity component reached through GetInstance. Init reads notification text, idle-day offsets
 * and banner images from the lite config data model, then loads the persisted map from message key
 * to scheduled notification id. It also starts polling for a push token and checks whether a local
 * notification launched the app. When the app resigns active, it schedules inactivity reminders
 * and hourly and daily bonus reminders. When the app becomes active, it clears pending
 * notifications. Remote messages are stored, then processed when the Home view is on top, either
 * at once or once a Home subview loads.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using DorveRo.LiteConfig;
using DorveRo.Helpshift;
using DorveRo.NativeBridge;
using DorveRo.Network;
using DorveRo.Segmentation;
using System.Diagnostics;

namespace DorveRo.Notifications
{
	public class NotificationManager : Manager
	{
		/// <summary>
		/// Notification type names matched case-insensitively against each configured local
		/// notification's Type in LoadConfig.
		/// </summary>
		public enum NotifMetaKeys {
			inactivity,
			daily_banner,
			hourly_banner
		}
		
		/// <summary>
		/// Config keys read by enum name in LoadConfig; NOTIF_KEY_TOTAL is only the loop bound, so
		/// a new key must be declared before it to be loaded.
		/// </summary>
		public enum NotifConfigKeys {
			NOTIF_TITLE,
			NOTIF_DAILY_BONUS_MESSAGE,
			NOTIF_HOURLY_BONUS_MESSAGE,
			NOTIF_INACTIVITY_MESSAGE,
			NOTIF_INACTIVITY_MESSAGE1,
			NOTIF_INACTIVITY_MESSAGE2,
			NOTIF_INACTIVITY_MESSAGE3,
			NOTIF_KEY_TOTAL,
		}

		public enum NotifType {
			PROMO_NOTIF,
			HELPSHIFT_NOTIF,
			UNKNOWN_NOTIF
		}
		private string accountSupportCode;
		private string OL_Campaign_Token;

		private const string STORED_LOCAL_NOTIFS = "STORED_LOCAL_NOTIFS";
		private const string NOTIF_MSG_INACTIVITY_KEY = "inactivity";
		private const string NOTIF_MSG_HOURLY_BONUS_KEY = "hourly_bonus";
		private const string NOTIF_MSG_DAILY_BONUS_KEY = "daily_wheel_bonus";

		//Time Conversion
		private const int SECS_PER_MIN = 60;
		private const int MINS_PER_DAY = 1440;
		/// <summary>
		/// 60 * 1440 = 86400 seconds, used to turn an idle-day count into a notification delay.
		/// </summary>
		private int SECS_PER_DAY = SECS_PER_MIN * MINS_PER_DAY;

		/// <summary>
		/// Maps a message key such as "hourly_bonus" or "inactivity0" to the id returned by the
		/// notification SDK when it was scheduled; persisted as JSON under STORED_LOCAL_NOTIFS.
		/// </summary>
		private Dictionary<string, object> activeNotificationLookup = new Dictionary<string, object>();

		private bool initialized = false;

		/// <summary>
		/// Receives the push token once CheckForPushNotificationToken finds it; filled through
		/// RegisterForNotifications.
		/// </summary>
		private Action<string> NotifyTokenReady;
		/// <summary>
		/// Ends the CheckForToken polling loop once set; RecheckSupportCode clears it to poll
		/// again.
		/// </summary>
		private bool bTokenReady = false;
		
		/// <summary>
		/// Upper-cased body of the last remote push, empty when none is pending.
		/// </summary>
		private string mReceivedPushMessage = string.Empty;

		protected static NotificationManager instance = null;

		/// <summary>
		/// Init overwrites this with CheckRemoteNotification, so any serialized value only lasts
		/// until Init.
		/// </summary>
		[SerializeField]
		private bool bHasRemoteNotification = false;

		private bool appPaused = false;
		private bool appReactivated = false;

		private Dictionary<NotifConfigKeys, string> NotifConfigDict = new Dictionary<NotifConfigKeys, string>();
		
		private string DailyBanner = String.Empty;
		private string HourlyBanner = String.Empty;

		/// <summary>
		/// Idle-day offsets from the inactivity entry; one inactivity reminder is scheduled per
		/// entry.
		/// </summary>
		private List <int> IdleDays = new List<int>();

		//constructor
		public NotificationManager () 
		{}
		#region Unity Lifecycle
		public static NotificationManager GetInstance()
		{
			return GetInstance<NotificationManager>(ref instance);
		}


		/// <summary>
		/// Awake this instance.
		/// </summary>
		void Awake()
		{
			// The native bridge drives scheduling on resign and clearing on activation;
			// OnAppWillResignActive ignores events until Init has finished.
			DorveRo.NativeBridge.NativeBridgeManager.appResignActiveEvent += OnAppWillResignActive;
			DorveRo.NativeBridge.NativeBridgeManager.appBecameActiveEvent += OnAppDidBecomeActive;

			NativeBridgeManager.ClearBadgeCount();

			GCMReceiver._onMessage += OnRemoteMessage;

		}

		/// <summary>
		/// Order matters: config must load before any scheduling uses NotifConfigDict, and
		/// initialized is set last so resign events before then schedule nothing.
		/// </summary>
		public void Init(bool isOtherLevelsEnabled, bool isHelpshiftEnabled, string accountSupportCode, DorveRo.LiteConfig.SlotsDataModel dataModel)
		{
			// Load and initialize from Lite Config data
			if (dataModel != null) {
				Trace.TraceInformation("LOADING PROMO CONFIG FROM LITE CONFIG");
				LoadConfig(dataModel);
			}
			
			this.accountSupportCode = accountSupportCode; 
			LoadStoredLocalNotifications();

			// Only for OtherLevels push.
			if (isOtherLevelsEnabled)
			{
				RegisterForNotifications(SetupPushNotifOtherLevels);
			}
					
			// Catch the case when the app is opened due to a local notification.
			CheckAppOpenedViaLocalNotification(appReactivated);

			// Only poll for the token if notifications need to be set up
			if (isOtherLevelsEnabled || isHelpshiftEnabled)
			{
				// Without a subscriber on NotifyTokenReady, each poll does nothing and the
				// coroutine keeps looping.
				StartCoroutine(CheckForToken());
			}

			// in case we are restoring and not reactivating.
			OnAppDidBecomeActive ();			

			bHasRemoteNotification = CheckRemoteNotification();

			// Load the campaign token from local storage.
			var otherLevelsPreferences = OtherLevelsPreferences.Load();
			// Passed to the SDK as the campaign token for every local notification scheduled
			// later.
			OL_Campaign_Token = otherLevelsPreferences.localnotif_token;
			
			initialized = true;
		}

		/// <summary>
		/// Reads the promo config once; when it is null, neither IdleDays nor NotifConfigDict is
		/// filled, so no inactivity reminders are scheduled.
		/// </summary>
		private void LoadConfig(DorveRo.LiteConfig.SlotsDataModel dataModel)
		{
			PromosConfig promoConfig = dataModel.PromosConfig;
			if (promoConfig == null)
			{
				Trace.TraceError("PROMO CONFIG FROM LITECONFIG WAS NULL");
				return ;
			}
			
			int length = promoConfig.LocalNotificationsLength;
			for (int n = 0; n<length; ++n) {
				LocalNotification local_notif = promoConfig.GetLocalNotifications(n);
				if (local_notif.Type.Equals(NotifMetaKeys.inactivity.ToString(), StringComparison.OrdinalIgnoreCase)) {
					int daysLength = local_notif.DaysLength;
					for (int i = 0; i<daysLength; ++i) {
						// Each day value is converted through float and truncated toward zero, so
						// 2.9 becomes day 2.
						int day = (int)Convert.ToSingle(local_notif.GetDays(i));
						IdleDays.Add(day);
					}
				} else if (local_notif.Type.Equals(NotifMetaKeys.hourly_banner.ToString(), StringComparison.OrdinalIgnoreCase)) {
					HourlyBanner = local_notif.Image;
					Trace.TraceInformation(local_notif.Type + " ==> " + local_notif.Image);
				} else if (local_notif.Type.Equals(NotifMetaKeys.daily_banner.ToString(), StringComparison.OrdinalIgnoreCase)) {
					DailyBanner = local_notif.Image;
					Trace.TraceInformation(local_notif.Type + " ==> " + local_notif.Image);
				}
			}

			// local notif config values default from promotion Config
			for(NotifConfigKeys notfKey = NotifConfigKeys.NOTIF_TITLE; notfKey < NotifConfigKeys.NOTIF_KEY_TOTAL; notfKey++)
			{
				// The enum name is the lookup key, for example "NOTIF_DAILY_BONUS_MESSAGE"; a
				// missing key is stored as whatever the data model returns and is logged as not
				// found.
				NotifConfigDict[notfKey] = dataModel.GetKeyValueParameter(notfKey.ToString());
				Trace.TraceInformation(notfKey.ToString() + " ==> " + (NotifConfigDict[notfKey] == null ? "NOT FOUND" : NotifConfigDict[notfKey]));
			}
		}

		#endregion

		/// <summary>
		/// Checks the token, which has been requested from the server
		/// </summary>
		/// <returns>The token.</returns>
		System.Collections.IEnumerator CheckForToken ()
		{
			// Polls every half second; this stops only after a token callback has actually been
			// invoked.
			while (!bTokenReady) {

				CheckForPushNotificationToken ();
				yield return new WaitForSeconds (0.5f);
			}
		}

		void SetupPushNotifOtherLevels (string devtoken)
		{
			Trace.TraceInformation ("REMOTE_NOTIF_ENABLE (OtherLevels Push enabled), devtoken = " + devtoken);

			OtherLevelsSDK.RegisterDevice (devtoken);

			Trace.TraceInformation ("OtherLevelsSDK registered device( " + accountSupportCode + " )");
			OtherLevelsSDK.SetTrackingID (accountSupportCode);
			OtherLevelsSDK.RegisterEvent ("Startup", "Startup");
			Trace.TraceInformation ("OtherLevelsSDK finished Init");

		}

		void CheckForPushNotificationToken ()
		{
			if (NotifyTokenReady != null) {
					
				// The token is taken from PlayerPrefs under "OL_AndroidToken"; an empty value
				// means keep waiting.
				string push_token = PlayerPrefs.GetString ("OL_AndroidToken");

				if (!string.IsNullOrEmpty (push_token)) {
						
					if (NotifyTokenReady != null) {
						NotifyTokenReady (push_token);
					}
					
					bTokenReady = true;
				}
			}
		}

		/// <summary>
		/// A stored value that fails to parse is ignored and leaves the current lookup in place.
		/// </summary>
		private void LoadStoredLocalNotifications()
		{
			string activeNotifJson = PlayerPrefs.GetString(STORED_LOCAL_NOTIFS, null);
			if (!System.String.IsNullOrEmpty(activeNotifJson))
			{
				try {
					activeNotificationLookup = JSONWrapper.Deserialize(activeNotifJson, JSONWrapper.JSONLibrary.MiniJSON) as Dictionary<string, object>;
				} catch (Exception) {
				}
			}
		}
		
		/// <summary>
		/// Called after each successful schedule, so the persisted JSON mirrors the in-memory map
		/// at that moment.
		/// </summary>
		private void RefreshStoredLocalNotifications()
		{
			string activeNotifJson = JSONWrapper.Serialize(activeNotificationLookup, JSONWrapper.JSONLibrary.MiniJSON);
			PlayerPrefs.SetString(STORED_LOCAL_NOTIFS, activeNotifJson);
		}

		void OnAppWillResignActive()
		{
			if (!initialized)
			{
				Trace.TraceWarning("Notification Manager has not been initialized yet, OnAppWillResignActive()");
				return;
			}

			// Uses a fixed fallback title when the config carried no title entry.
			string title = NotifConfigDict.ContainsKey(NotifConfigKeys.NOTIF_TITLE) ? NotifConfigDict[NotifConfigKeys.NOTIF_TITLE] : "MyVegas";

			// Inactivity Local Notification
			for (int i = 0; i<IdleDays.Count; ++i) {
				// For IdleDays [1, 3, 7] the delays are 86400, 259200 and 604800 seconds, under
				// keys "inactivity0", "inactivity1" and "inactivity2".
				int goesOffInSeconds = SECS_PER_DAY * IdleDays[i];
				// The message key cycles through the four inactivity texts: i = 0..3 picks
				// NOTIF_INACTIVITY_MESSAGE through MESSAGE3, and i = 4 wraps back to
				// NOTIF_INACTIVITY_MESSAGE.
				ScheduleLocalNotification(NOTIF_MSG_INACTIVITY_KEY + i, title, NotifConfigDict[(NotifConfigKeys.NOTIF_INACTIVITY_MESSAGE + i % 4)], goesOffInSeconds, string.Empty);
			}

			ScheduleBonusNotif();
		}

		/// <summary>
		/// A bonus reminder is scheduled only while that bonus is still in the future and its
		/// message is configured; the remaining seconds are truncated to an int.
		/// </summary>
		private void ScheduleBonusNotif(){

			string title = NotifConfigDict.ContainsKey(NotifConfigKeys.NOTIF_TITLE) ? NotifConfigDict[NotifConfigKeys.NOTIF_TITLE] : "MyVegas";

			// Hourly Bonus Local Notification
			if (TimedBonusManager.GetInstance().SecondsToHourlyBonus() > 0f && NotifConfigDict.ContainsKey(NotifConfigKeys.NOTIF_HOURLY_BONUS_MESSAGE))
			{
				ScheduleLocalNotification(NOTIF_MSG_HOURLY_BONUS_KEY, title, NotifConfigDict[NotifConfigKeys.NOTIF_HOURLY_BONUS_MESSAGE], (int)TimedBonusManager.GetInstance().SecondsToHourlyBonus(), getBannerJson(NotifMetaKeys.hourly_banner));
			}
			// Daily Bonus Local Notification
			if (TimedBonusManager.GetInstance().SecondsToDailyBonus() > 0f && NotifConfigDict.ContainsKey(NotifConfigKeys.NOTIF_DAILY_BONUS_MESSAGE))
			{
				ScheduleLocalNotification(NOTIF_MSG_DAILY_BONUS_KEY, title, NotifConfigDict[NotifConfigKeys.NOTIF_DAILY_BONUS_MESSAGE], (int)TimedBonusManager.GetInstance().SecondsToDailyBonus(), getBannerJson(NotifMetaKeys.daily_banner));
			}

		}

		void OnAppDidBecomeActive()
		{
				// Replaces the map without persisting it, so the stored JSON keeps the last
				// scheduled ids for CheckAppOpenedViaLocalNotification.
				activeNotificationLookup = new Dictionary<string, object>();
				OtherLevelsSDK.ClearLocalNotificationsPending ();
		}


		/// <summary>
		/// If the Home view is on top, the push is handled now; otherwise a one-shot Home listener
		/// is attached, but only when no view transition is running.
		/// </summary>
		void OnRemoteMessagesReceived()
		{
			bHasRemoteNotification = true;

			if (ViewManager.GetInstance().GetTopViewName() == "Home")
			{
				HandleRemoteNotification(null);
			}
			else if (!ViewManager.GetInstance().GetMainController().IsTransitioning())
			{
				EventManager.SubViewLoaded += OnSubViewLoaded;
				
				if(appReactivated)
				{
					// After a resume, the app is sent back to Home so that the listener set just
					// above fires.
					EventManager.OnTransitionToHome();
					appReactivated = false;
				}
			}
		}

		private void OnRemoteMessage(string message)
		{
			// Upper-casing means ProcessNotif looks up "COUPON", and the coupon code it passes on
			// is upper case too.
			mReceivedPushMessage = message.ToUpper();
			OnRemoteMessagesReceived();
		}

		void OnApplicationPause(bool pauseStatus)
		{
			// Only a change from paused to unpaused counts as a reactivation; repeated unpause
			// events do nothing.
			if (appPaused && !pauseStatus)
			{
				appReactivated = true;
				CheckAppOpenedViaLocalNotification(appReactivated);
			}
			appPaused = pauseStatus;
		}

		void OnSubViewLoaded(SubViewController subView)
		{
			switch (subView.GetSubviewName())
			{
				case ("Home"):
					// Unsubscribes before handling so that each stored push is handled only once.
					EventManager.SubViewLoaded -= OnSubViewLoaded;
					HandleRemoteNotification();
					break;		
			}
		}

		/// <summary>
		/// Rechecks the support code.
		/// </summary>
		public void RecheckSupportCode()
		{
			// Does nothing while the first poll is still running; otherwise it restarts polling,
			// and the registered callbacks are invoked again with the token.
			if (bTokenReady == true)
			{
				bTokenReady = false;
				StartCoroutine(CheckForToken());
			}
		}
		
		//Catch the case when the app is opened due to a local notification
		private void CheckAppOpenedViaLocalNotification(bool appReactivated)
		{
			// -1 means "not opened from a local notification"; any JNI failure, including running
			// off Android, leaves it at -1 through the empty catch.
			int notifId = -1;
			try
			{
		 		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		 		AndroidJavaObject activityObject = playerClass.GetStatic<AndroidJavaObject>("currentActivity");

				AndroidJavaObject intent = activityObject.Call<AndroidJavaObject>("getIntent");
				
				AndroidJavaObject extras = intent.Call<AndroidJavaObject>("getExtras");

				if (extras.Call<bool>("containsKey", "com.dorvero.myvegas.NOTIFID"))
				{
					notifId = extras.Call<int>("getInt", "com.dorvero.myvegas.NOTIFID");
					// The extra is removed so that a later resume with the same intent does not
					// report the same tap again.
					intent.Call("removeExtra", "com.dorvero.myvegas.NOTIFID");
				}
 			}
 			catch
 			{
 			}
 			
 			if (notifId != -1)
 			{
				// Stays "hourly" when the tapped id matches none of the stored entries.
				var notificationSubtype = "hourly";
				var activationType = appReactivated ? "reactivate" : "open";
				string activeNotifJson = PlayerPrefs.GetString(STORED_LOCAL_NOTIFS, null);
				if (activeNotifJson != null)
				{
					try {
						// This local copy comes from the persisted JSON, not the in-memory field,
						// which OnAppDidBecomeActive may already have emptied.
						var activeNotificationLookup = JSONWrapper.Deserialize(activeNotifJson, JSONWrapper.JSONLibrary.MiniJSON) as Dictionary<string, object>;
						foreach (KeyValuePair<string, object> kv in activeNotificationLookup)
						{
							if (notifId == Convert.ToInt32(kv.Value.ToString()))
							{
								notificationSubtype = GetLocalNotificationSubtype(kv.Key);
								break ;
							}
						}
					} catch (Exception) {
					}
				}

				TagAppOpenedViaLocalNotificationEvent(notificationSubtype, activationType);
 			}
		}

		/// <summary>
		/// Matches by substring, so "inactivity2" maps to "inactivity"; unknown keys are logged and
		/// returned as they are.
		/// </summary>
		private string GetLocalNotificationSubtype(string localNotifMsgKey)
		{
			if (localNotifMsgKey.Contains(NOTIF_MSG_HOURLY_BONUS_KEY))
			{
				return "hourly";
			}
			else if (localNotifMsgKey.Contains(NOTIF_MSG_DAILY_BONUS_KEY))
			{
				return "daily";
			}
			else if (localNotifMsgKey.Contains(NOTIF_MSG_INACTIVITY_KEY))
			{
				return NOTIF_MSG_INACTIVITY_KEY;
			}
			else
			{
				Trace.TraceInformation("This localNotifMsgKey: [" + localNotifMsgKey + "] shouldn't exist. (Should be: " + NOTIF_MSG_HOURLY_BONUS_KEY +"/"+ NOTIF_MSG_DAILY_BONUS_KEY +"/"+ NOTIF_MSG_INACTIVITY_KEY + ")");
				return localNotifMsgKey;
			}
		}
		
		#region Local Notification

		// [notificationType]: "local"
		// [notificationSubtype]: "hourly"/"daily"/"inactivity"
		// [activationType]: "open"/"reactivate"

		private void TagAppOpenedViaLocalNotificationEvent(string notificationSubtype, string activationType)
		{
			// For subtype "daily" on resume this writes
			// "st1:Notification;st2:local-daily;st3:reactivate;n:click".
			Trace.Write(
				string.Format("st1:Notification;st2:{0};st3:{1};n:click",
					("local-" + notificationSubtype).ToLower(),
					activationType.ToLower()),
				string.Format("analytics/{0}", DorveRo.Analytics.TrackingCommon.OTHER.ToString())
			);

			Singleton<LeanplumManager>.Instance.Track(LeanplumEventId.NOTIFICATION_ACTIVATION_NON_LP, new Dictionary<string, object>
			{
				{ "notificationType", "local" },
				{ "notificationSubtype", notificationSubtype },
				{ "activationType", activationType }
			});
		}
		
		/// <summary>
		/// Returns {"banner":"&lt;image&gt;"} with the image inserted as is, or an empty string
		/// when no banner was configured.
		/// </summary>
		private string getBannerJson(NotifMetaKeys key) {
			string res = string.Empty;
			switch (key) {
			case NotifMetaKeys.daily_banner :
				if (DailyBanner != string.Empty) {
					res = "{\"banner\":\"" + DailyBanner + "\"}";
				}
				break;
			case NotifMetaKeys.hourly_banner :
				if (HourlyBanner != string.Empty) {
					res = "{\"banner\":\"" + HourlyBanner + "\"}";
				}
				break;
			}
			return res;
		}

		/// <summary>
		/// wrapper to register for notifications up top..registers and assigns callback for timeout handling of listener
		/// </summary>
		public void RegisterForNotifications(Action<string> callback)
		{
			NotifyTokenReady += callback;
			OtherLevelsSDK.SetupNotificationColor(ConfigManager.Config.ANDROID_NOTIF_ICON_BACKGROUND_COLOR);

			GCMReceiver._onRegistered += callback;
		}

		/// <summary>
		/// wrapper to schedule a local notification for a given UTC time
		/// </summary>
		public void ScheduleLocalNotificationForDateTime(string msgKey, string title, string message, DateTime triggerTime)
		{
			// triggerTime is compared with UtcNow, so it must be a UTC time; a time already past
			// gives a negative delay, and 90.7 seconds becomes 90.
			TimeSpan delay = triggerTime - DateTime.UtcNow;
			int secondsIntoFuture = (int)delay.TotalSeconds;
	
			ScheduleLocalNotification(msgKey, title, message, secondsIntoFuture, string.Empty);
		}


		/// <summary>
		/// wrapper to schedule a local notification, sets it up with a secondsIntoFuture trigger and looks for click again
		/// </summary>
		public void ScheduleLocalNotification(string msgKey, string title, string message, int secondsIntoFuture, string metaData = "")
		{        
			// In the editor and on other platforms this only logs a warning and schedules nothing.
			if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
			{
				PSLog.LogWarning(this, "Notifications can only be used on device.");
				return;
			}

			// clear any existing scheduled notification with this key
			CancelNotificationWithIdentifier (msgKey);
	
			string notID = OtherLevelsSDK.ScheduleLocalNotificationWithMetadata (message, OL_Campaign_Token, secondsIntoFuture, metaData);

			if (notID != null) {				
				// Only a successful schedule is recorded and persisted; on a null id the map and
				// PlayerPrefs stay unchanged.
				activeNotificationLookup[msgKey] = notID;
			} else {
				Trace.TraceWarning ("NOTIF LOCAL========> Unable to schedule local notificaiton: " + message);
				return;
			}
	
			RefreshStoredLocalNotifications ();
		}

		/// <summary>
		/// removes a notification with the specified Id and removes it from the idList
		/// </summary>
		public void CancelNotificationWithIdentifier(string notifIdentifier, bool remove = true)
		{
			
			try {
				
				
				if (activeNotificationLookup.ContainsKey (notifIdentifier)) {
					
					string activeNotifID = activeNotificationLookup [notifIdentifier].ToString();
					
					OtherLevelsSDK.CancelScheduledLocalNotification(activeNotifID);
						
					if(remove)
					{activeNotificationLookup.Remove (notifIdentifier);}
				}
					
			}
			catch(Exception e) {
				
				Trace.TraceInformation ("Error cancelling local notification. " + e);
			}
			
		}

		#endregion

		#region RemoteNotification

		/// <summary>
		/// tells you whether there is a remote notification that has been queued up to be acted on
		/// </summary>
		public bool HasRemoteNotification()
		{
			return bHasRemoteNotification;			
		}

		/// <summary>
		/// checks whether there is a remote notification in the receivedPushMsg instance
		/// </summary>
		public bool CheckRemoteNotification()
		{
			return !string.IsNullOrEmpty(mReceivedPushMessage);
		}

		/// <summary>
		/// Clears the remote notifications - since no trigger has been set..notifs are just stored in receivedPush
		/// </summary>
		public void ClearRemoteNotifications()
		{
			bHasRemoteNotification = false;	
			mReceivedPushMessage = string.Empty;
		}

		/// <summary>
		/// processes the notification according to the message content and notif type, currently only two are handled via NotifType enum
		/// </summary>
		public void ProcessNotif(string notif, NotifType notifType)
		{		
			Trace.TraceInformation("Remote push notification for coupon received with message: msg = " + notif);
		
			if (string.IsNullOrEmpty(notif))
			{
				PSLog.LogWarning(this, "push msg data is bad, skip it.");
				return;
			}		
			
			try
			{
				if (notifType == NotifType.PROMO_NOTIF)
 				{
					DorveRo.Analytics.Singleton<DorveRo.Analytics.UniversalAnalyticsManager>.Instance.LogEvent(ConfigManager.Analytics.GetCommonTrackingEvent(DorveRo.Analytics.TrackingCommon.TRACK_REMOTE_NOTIFICATION_RECEIVED));
				
					var msg = JSONWrapper.Deserialize(notif, JSONWrapper.JSONLibrary.MiniJSON) as Dictionary<string, object>;		// push msg which contains a coupon
					// A push without a COUPON key throws here, which the catch below handles by
					// clearing the stored push and logging the error event.
					var coupon = msg["COUPON"] as string;
					CouponManager.GetInstance().RedeempCoupon(coupon, null, CouponManager.CouponSourceTyp.Notification);

					Singleton<LeanplumManager>.Instance.Track(LeanplumEventId.NOTIFICATION_ACTIVATION_LP, new Dictionary<string, object>
					{
						{ "notificationType", "remote" },
						{ "couponCode", coupon }
					});
				}
				else if (notifType == NotifType.HELPSHIFT_NOTIF)
				{
					Singleton<IHelpshift, HelpshiftManager>.Instance.HandleRemoteNotification(notif);
				}
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogError(e.ToString());
				ClearRemoteNotifications ();
				if (notifType == NotifType.PROMO_NOTIF)
 				{
					DorveRo.Analytics.Singleton<DorveRo.Analytics.UniversalAnalyticsManager>.Instance.LogEvent(ConfigManager.Analytics.GetCommonTrackingEvent(DorveRo.Analytics.TrackingCommon.TRACK_REMOTE_NOTIFICATION_RECEIVED_ERROR));
 				}
			}						
		}

		/// <summary>
		/// Handles the received remote notification, clears it and runs the callback.
		/// </summary>
		public void HandleRemoteNotification(Action callback = null)
		{
			DorveRo.Analytics.Singleton<DorveRo.Analytics.UniversalAnalyticsManager>.Instance.LogEvent (ConfigManager.Analytics.GetCommonTrackingEvent (DorveRo.Analytics.TrackingCommon.TRACK_REMOTE_NOTIFICATION_CLICKED));
			// Steps run in order: log the click, tag the activation, process the coupon, clear the
			// stored push, then call the callback.
			TagAppOpenedViaRemoteNotificationEvent(appReactivated ? "reactivate" : "open");
			ProcessNotif (mReceivedPushMessage, NotifType.PROMO_NOTIF);				
			ClearRemoteNotifications ();
			if(callback != null)
			{
				callback();
			}
		}

		#endregion

		private void TagAppOpenedViaRemoteNotificationEvent(string activationType)
		{
			Trace.Write(
				string.Format("st1:Notification;st2:{0};st3:{1};n:click",
					"remote",
					activationType.ToLower()),
				string.Format("analytics/{0}", DorveRo.Analytics.TrackingCommon.OTHER.ToString())
			);

			Singleton<LeanplumManager>.Instance.Track(LeanplumEventId.NOTIFICATION_ACTIVATION_NON_LP, new Dictionary<string, object>
			{
				{ "notificationType", "remote" },
				{ "activationType", activationType }
			});
		}
	}
}
