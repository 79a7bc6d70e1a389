/*
 * Connects the game to the Leanplum SDK on Android and in the editor. It sets up the SDK and its
 * variables, starts it with a user id and attributes, forwards install attribution, and reports
 * events and revenue once the SDK reports it has started. It also takes JSON payloads for promos,
 * coupons, dialogs, silent actions, push prompts and the news feed. Each payload is parsed and
 * kept, then handed to a UI callback through a coroutine that waits until that callback has been
 * assigned. Init must run before tracking, because Track and TrackRevenue drop events until the
 * Started event has fired with true.
 */
using DorveRo.NativeBridge;
using LeanplumSDK;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Analytics = DorveRo.Analytics;

namespace DorveRo.Segmentation {
	/// <summary>
	/// Singleton component, so its coroutines and the OnDestroy cleanup run on its own GameObject.
	/// </summary>
	public class LeanplumManager : Singleton<LeanplumManager> {
		private const string LOG_CLR = "fuchsia";
		/// <summary>
		/// Attributes reach Leanplum under their enum names from ToString, for example "Level". The
		/// numeric values are not sent.
		/// </summary>
		public enum UserAttribute {
			Level = 3,
			InitialLP = 2,
			InitialChips = 1,
			FacebookConnected = 0,
			UserLevel = 4,
			CreditsBalance = 5,
			LoyaltyBalance = 6,
			Facebook = 7,
		}

		/// <summary>
		/// Set at the end of Init. A later Init call only changes the user id and does not start
		/// the SDK again.
		/// </summary>
		private bool initialized = false;
		/// <summary>
		/// Comes from the Started event's flag. It gates Track, TrackRevenue and the unsubscribing
		/// in RemoveEvents.
		/// </summary>
		private bool hasLeanplumStarted = false;
		private string gcmSenderId;

		private Var<string> testMessage;

		/// <summary>
		/// Keyed by blockerId, so a payload that reuses an id replaces the earlier blocker instead
		/// of adding a second entry.
		/// </summary>
		public Dictionary<string, LeanplumPromoBlockerData> leanplumBlockerQueue = new Dictionary<string, LeanplumPromoBlockerData>();
		public LeanplumPromoBannerData leanplumBanner;
        public LeanplumPromoStoreData leanplumStore;
        public Var<Dictionary<string, object>> ActivationFlags;
        public LeanplumLowFundsData leanplumLowFundsData;

        public string GameCardOrder;
		#region StoreTesting
		public Var<string> LeanplumStoreABType;
		#endregion
		#region News Feed
		/// <summary>
		/// Split treats each character as its own separator, so every '*' or '$' in the feed string
		/// ends one message's JSON, and RemoveEmptyEntries drops the empty pieces between them.
		/// </summary>
		private static readonly char[] NEWSFEED_STR_SPLIT_CHARS = new char[7] {
		  '*',
		  '*',
		  '*',
		  '$',
		  '*',
		  '*',
		  '*'
		};
		public List<LeanplumNewsFeedData> leanplumNewsFeedList = new List<LeanplumNewsFeedData>();
		/// <summary>
		/// Replaced from the string given to OnUnreadCountChanged. Nothing in this class counts
		/// down as messages are read.
		/// </summary>
		public int leanplumUnreadNewsFeedCount = 0;
		#endregion

		/// <summary>
		/// The UI assigns these delegates. The matching coroutines poll once per frame while a
		/// delegate is null, so payloads that arrive before the UI subscribes are held and
		/// delivered later.
		/// </summary>
		public Action<List<LeanplumPromoBlockerData>, LeanplumPromoBannerData, LeanplumPromoStoreData> SetupCallback;
		public Action<List<LeanplumPromoBlockerData>> LPBlockerCallback;
		public Action<LeanplumPromoBannerData> LPBannerCallback;
		public Action<LeanplumPromoStoreData> LPStoreCallback;
		public Action<LeanplumCouponData> LPCouponCallback;
		public Action<LeanplumIMData> LPInstantMessageCallback;
		public Action<LeanplumAskForPushData> LPAskForPushCallback;
		public Action<LeanplumTriggerDialogData> LPTriggerDialogCallback;
		public Action<LeanplumLowFundsData> LPTriggerLowFundsCallback;
		public Action<LeanplumSPPData> LPTriggerSPPCallback;
		public Action<LeanplumSilentActionData> LPTriggerSilentActionCallback;

		/// <summary>
		/// Used by the string Track overloads to parse "key1:value1;key2:value2" into pairs.
		/// </summary>
		private static readonly char[] PARAMETERS_STR_SPLIT_CHARS = new char[1] {
		  ';'
		};
		private static readonly char[] PARAMETER_STR_SPLIT_CHARS = new char[1] {
		  ':'
		};

		// ----------------
		// PUBLIC METHODS:
		// ----------------
		public void Init(bool useProd, string appId, string accessKey, string gcmSenderId, string userId, Dictionary<UserAttribute, object> userAttributes) {
			// Repeat calls, for example after switching account, only point the SDK at the new
			// user id.
			if(initialized) {
				Leanplum.SetUserId(userId);
				return;
			}
			
			TraceInfo("Initializing");
			// The editor uses the native C# SDK and every other platform uses the Android bridge.
			// The factory must be set before any other Leanplum call.
			if (UnityEngine.Application.isEditor)
				LeanplumFactory.SDK = new LeanplumNative();
            else 
				LeanplumFactory.SDK = new LeanplumAndroid();
			SocketUtilsFactory.Utils = new SocketUtils();

			// Production and development modes send data to separate Leanplum environments for the
			// same app id.
			if(useProd) {
				Leanplum.SetAppIdForProductionMode(appId, accessKey);
			} else {
				Leanplum.SetAppIdForDevelopmentMode(appId, accessKey);
			}

			TraceInfo("Configuring Variables");
			// Variables are defined before Start so their default values are registered with the
			// first session.
			this.testMessage = Var.Define("TestMessage", "Welcome DorveRo!");
            ActivationFlags = Var.Define("ActivationFlags", 
                new Dictionary<string, object> 
                { 
                    { "GambleTest", true }, 
                    { "ShareFreeSpin", false }, 
                    { "ShareBonusGame", false } 
                }
            );
            LeanplumStoreABType = Var.Define("StoreTestType", "Original");

            // Handlers are attached before Start so the Started and VariablesChanged events cannot
            // fire before anything is listening.
            AddEvents();
			this.RegisterForPushNotification(gcmSenderId);

			TraceInfo("Starting Leanplum SDK: userId[" + userId + "] appVersion["+NativeBridgeManager.AppVersion()+"] buildNumber["+NativeBridgeManager.AppBuildNumber()+"]");

			// With attributes given, each enum key becomes its name string. For example, {Level:
			// 5} is sent as {"Level": 5}.
			if(userAttributes == null) {
				Leanplum.Start(userId);
			} else {
				Dictionary<string, object> attributes = new Dictionary<string, object>();
				foreach(var attribute in userAttributes) {
					attributes.Add(attribute.Key.ToString(), attribute.Value);
				}
				Leanplum.Start(userId, attributes);
			}

			initialized = true;
		}

		public void RegisterForPushNotification(string gcmSenderId) {
			TraceInfo("Configuring Push Notifications for Android");
			Leanplum.SetGcmSenderId(gcmSenderId);
		}
		
		void OnDestroy() {
			RemoveEvents();
		}

		// ----------------
		// PRIVATE METHODS:
		// ----------------
		private static void TraceInfo(string msg, string logColor = LOG_CLR) {
			// logColor is accepted but does not affect the output. Every message gets the
			// "[Leanplum] " prefix and a trailing newline.
			msg ="[Leanplum] " + msg;
			msg += "\n";
			Trace.TraceInformation(msg);
		}
		/// <summary>
		/// Waits one frame at a time until SetupCallback is assigned, then passes the blocker
		/// queue, banner and store state as they are at that moment.
		/// </summary>
		private IEnumerator StartCallbackWhenReady() {
            while (SetupCallback == null)
				yield return null;
            SetupCallback(leanplumBlockerQueue.Values.ToList(), leanplumBanner, leanplumStore);
		}

		/// <summary>
		/// The blocker list is copied when the callback finally runs, so it includes blockers
		/// queued while this coroutine was waiting. If several payloads arrive before the callback
		/// is set, each started coroutine calls it once.
		/// </summary>
		private IEnumerator coUpdateBlocker() {
			while (LPBlockerCallback == null)
				yield return null;
			LPBlockerCallback(leanplumBlockerQueue.Values.ToList());
		}

		private IEnumerator coUpdateBanner() {
			while (LPBannerCallback == null)
				yield return null;
			LPBannerCallback(leanplumBanner);
		}

        private IEnumerator coUpdateStore() {
			while (LPStoreCallback == null)
				yield return null;
            LPStoreCallback(leanplumStore);
		}

        private IEnumerator coRedeemCoupon(LeanplumCouponData data) {
			while (LPCouponCallback == null)
				yield return null;
            LPCouponCallback(data);
        }

		private IEnumerator coBubbleInstantMessage(LeanplumIMData data) {
			while (LPInstantMessageCallback == null)
				yield return null;
            LPInstantMessageCallback(data);
        }

		private IEnumerator coTriggerAskForPush(LeanplumAskForPushData data) {
			while (LPAskForPushCallback == null)
				yield return null;
			LPAskForPushCallback(data);
		}

		private IEnumerator coTriggerDialog(LeanplumTriggerDialogData data) {
			while (LPTriggerDialogCallback == null)
				yield return null;
			LPTriggerDialogCallback(data);
		}
        
		private IEnumerator coTriggerLowFunds(LeanplumLowFundsData data) {
			while (LPTriggerLowFundsCallback == null)
				yield return null;
			LPTriggerLowFundsCallback(data);
		}

		private IEnumerator coTriggerSPP(LeanplumSPPData data) {
			while (LPTriggerSPPCallback == null)
				yield return null;
			LPTriggerSPPCallback(data);
		}

		private IEnumerator coTriggerSilentAction(LeanplumSilentActionData data) {
			while (LPTriggerSilentActionCallback == null)
				yield return null;
			LPTriggerSilentActionCallback(data);
		}

		#region LEANPLUM EVENT AND VARIABLE HANDLING
		/// <summary>
		/// Subscribed once, from the first Init. RemoveEvents detaches these handlers together with
		/// the attribution handler.
		/// </summary>
		private void AddEvents() {
			Leanplum.Started += OnLeanplumStarted;
			Leanplum.VariablesChanged += OnLeanplumOnVariablesChanged;
		}

		private void RemoveEvents() {
			// Unsubscribing happens only after a successful start. Before that, the handlers stay
			// attached when this component is destroyed.
			if (this.hasLeanplumStarted) {
				Leanplum.Started -= OnLeanplumStarted;
				Leanplum.VariablesChanged -= OnLeanplumOnVariablesChanged;
				DorveRo.Analytics.UniversalAnalyticsManager.InstallAttributionAvailable -= OnInstallAttributionAvailable;
			}
		}

		/// <summary>
		/// Runs on failure as well, with started false. In that case tracking stays disabled, but
		/// attribution is still forwarded.
		/// </summary>
		private void OnLeanplumStarted(bool started) {
			hasLeanplumStarted = started;
			var successful = started ? string.Empty : "NOT ";
			TraceInfo("Leanplum SDK has " + successful + "started");

			// If attribution is already known it is applied now. Otherwise the handler waits for
			// the analytics manager's event, which covers both orders in which start and
			// attribution can finish.
			if(Analytics.Singleton<Analytics.UniversalAnalyticsManager>.Instance.Adjust_HasAttribution()) {
				OnInstallAttributionAvailable();
			} else {
				Analytics.UniversalAnalyticsManager.InstallAttributionAvailable += OnInstallAttributionAvailable;
			}
		}

		// Reference: https://github.com/Adjust/unity_sdk#sdk-install-session-attribution
		private void OnInstallAttributionAvailable() {
			// The check is repeated because the analytics event could fire before attribution data
			// is actually present. In that case only a log line is written.
			if(Analytics.Singleton<Analytics.UniversalAnalyticsManager>.Instance.Adjust_HasAttribution()) {
				string attributionValue;
				Dictionary<string, string> trafficSourceInfo = new Dictionary<string, string>();

				// Reference Adjust Network
				attributionValue = Analytics.Singleton<Analytics.UniversalAnalyticsManager>.Instance.Adjust_GetAttributionValue(
						Analytics.UniversalAnalyticsManager.AdjustAttributions.Network);
				if(attributionValue != null) { trafficSourceInfo.Add("publisherName", attributionValue); }

				// Reference Adjust Campaign
				attributionValue = Analytics.Singleton<Analytics.UniversalAnalyticsManager>.Instance.Adjust_GetAttributionValue(
						Analytics.UniversalAnalyticsManager.AdjustAttributions.Campaign);
				if(attributionValue != null) { trafficSourceInfo.Add("publisherSubCampaign", attributionValue); }

				// Reference Adjust AdGroup
				attributionValue = Analytics.Singleton<Analytics.UniversalAnalyticsManager>.Instance.Adjust_GetAttributionValue(
						Analytics.UniversalAnalyticsManager.AdjustAttributions.AdGroup);
				if(attributionValue != null) { trafficSourceInfo.Add("publisherSubAdGroup", attributionValue); }

				// Reference Adjust Creative
				attributionValue = Analytics.Singleton<Analytics.UniversalAnalyticsManager>.Instance.Adjust_GetAttributionValue(
						Analytics.UniversalAnalyticsManager.AdjustAttributions.Creative);
				if(attributionValue != null) { trafficSourceInfo.Add("publisherSubAd", attributionValue); }

				// Only the attribution fields that are not null are sent. When all four are null,
				// SetTrafficSourceInfo is not called.
				if(trafficSourceInfo != null && trafficSourceInfo.Count > 0) {
					Leanplum.SetTrafficSourceInfo(trafficSourceInfo);
				}
			} else {
				TraceInfo("OnInstallAttributionAvailable called prior to attribution information being available!", "red");
			}
		}

		/// <summary>
		/// Only logs the current TestMessage value. The flags and store test variables are read by
		/// callers through their public Var fields.
		/// </summary>
		private void OnLeanplumOnVariablesChanged() {
			TraceInfo("TestMessage Variable: " + testMessage.Value);
		}
		#endregion


		#region LEANPLUM EVENT REPORTING
		public void SetUserAttributes(Dictionary<UserAttribute, object> userAttributes) {
			// A null dictionary does nothing. Keys become enum names, as in Init.
			if(userAttributes != null) {
				Dictionary<string, object> attributes = new Dictionary<string, object>();
				foreach(var attribute in userAttributes) {
					attributes.Add(attribute.Key.ToString(), attribute.Value);
				}
				Leanplum.SetUserAttributes(attributes);
			}
		}
		public void SetUserAttribute(UserAttribute key, object value) {
			// Wraps one pair in a dictionary so a single attribute uses the same conversion path
			// as a batch.
			Dictionary<UserAttribute, object> item = new Dictionary<UserAttribute, object>();
			item.Add(key, value);
			SetUserAttributes(item);
		}

		public void Track(LeanplumEventId eventId, Dictionary<string, object> parameters = null) {
			// Events tracked before the SDK has started are logged and dropped, not queued. A null
			// or empty dictionary uses the overload without parameters.
			if(this.hasLeanplumStarted) {
				if(parameters == null || parameters.Count == 0) {
					Leanplum.Track(eventId.ToString());
				} else {
					Leanplum.Track(eventId.ToString(), parameters);
				}
			} else {
				TraceInfo("Unable to track Leanplum Event id[" + eventId.ToString() + "] because Leanplum SDK has not started yet");
			}
		}
		/// <summary>
		/// Track the specified event using the supplied parameters string. If this string is
		/// null/empty, then this method is essentially a simple method call to
		/// Track(LeanplumEventId eventId, Dictionary-string-object- parameters = null)
		/// </summary>
		/// <param name="eventId">The LeanplumEventId to track</param>
		/// <param name="parametersStr">The Event parameters in the format
		/// key1:value1;key2:value2;etc</param>
		public void Track(LeanplumEventId eventId, string parametersStr) {
			if(string.IsNullOrEmpty(parametersStr)) {
				Track(eventId);
			} else {
				Dictionary<string, object> parameters = new Dictionary<string, object>();
				// Example: "level:5;bet:;mode:fast" splits into "level:5", "bet:" and "mode:fast".
				// "bet:" leaves only "bet" after splitting, and "a:b:c" gives three pieces, so the
				// length check drops both. The kept values stay strings, for example "5".
				string[] araParamStrs = parametersStr.Split(PARAMETERS_STR_SPLIT_CHARS, StringSplitOptions.RemoveEmptyEntries);
				foreach(string paramStr in araParamStrs) {
					string[] araParam = paramStr.Split(PARAMETER_STR_SPLIT_CHARS, StringSplitOptions.RemoveEmptyEntries);
					if (araParam.Length == 2) {
						// If the parameter value is null/empty, discard the parameter
						if(string.IsNullOrEmpty(araParam[1])) {
							TraceInfo("Excluding null or empty event tracking parameter for key[" + araParam[0] + "]");
						} else {
							// Dictionary.Add throws if a key appears twice in the string, for
							// example "a:1;a:2".
							parameters.Add(araParam[0], araParam[1]);
						}
					}
				}
				Track(eventId, parameters);
			}
		}

		public void TrackRevenue(double value, Dictionary<string, object> parameters = null) {
			// Every revenue call is sent under the Revenue_Purchase event name, with the amount
			// passed as the event value.
			string eventId = LeanplumEventId.Revenue_Purchase.ToString();
			if(this.hasLeanplumStarted) {
				if(parameters == null || parameters.Count == 0) {
					Leanplum.Track(eventId, value);
				} else {
					Leanplum.Track(eventId, value, parameters);
				}
			} else {
				TraceInfo("Unable to track Leanplum Revenue Event id[" + eventId + "] because Leanplum SDK has not started yet");
			}
		}
		/// <summary>
		/// Track the specified revenue event using the supplied parameters string. If this string is
		/// null/empty, then this method is essentially a simple method call to
		/// TrackRevenue(double value, Dictionary-string-object- parameters = null)
		/// </summary>
		/// <param name="value">The revenue value</param>
		/// <param name="parametersStr">The Event parameters in the format
		/// key1:value1;key2:value2;etc</param>
		public void TrackRevenue(double value, string parametersStr) {
			// Parses the parameter string the same way as the string Track overload, then sends it
			// through TrackRevenue so the started check still applies.
			if(string.IsNullOrEmpty(parametersStr)) {
				TrackRevenue(value);
			} else {
				Dictionary<string, object> parameters = new Dictionary<string, object>();
				string[] araParamStrs = parametersStr.Split(PARAMETERS_STR_SPLIT_CHARS, StringSplitOptions.RemoveEmptyEntries);
				foreach(string paramStr in araParamStrs) {
					string[] araParam = paramStr.Split(PARAMETER_STR_SPLIT_CHARS, StringSplitOptions.RemoveEmptyEntries);
					if (araParam.Length == 2) {
						// If the parameter value is null/empty, discard the parameter
						if(string.IsNullOrEmpty(araParam[1])) {
							TraceInfo("Excluding null or empty revenue event tracking parameter for key[" + araParam[0] + "]");
						} else {
							parameters.Add(araParam[0], araParam[1]);
						}
					}
				}
				TrackRevenue(value, parameters);
			}
		}
		#endregion
		#region LEANPLUM REGION ON VARIABLES CHANGED
		/// <summary>
		/// GameCardOrder is only what OnGameCardOrderChanged last stored. It is null until that
		/// method is called.
		/// </summary>
		public string getGameCardOrder() {
			return this.GameCardOrder;
		}
		public void OnGameCardOrderChanged(string gamecardorder) {
			this.GameCardOrder = gamecardorder;
		}
		#endregion

        #region LEANPLUM PROMO
		public void OnPromoBlockerReady(string serializedContext) {
			// Each handler here ignores null or empty JSON. Otherwise it parses the JSON with
			// JsonUtility and either stores the result or hands it to the waiting UI callback.
			if(!string.IsNullOrEmpty(serializedContext)) {
				var data = JsonUtility.FromJson<LeanplumPromoBlockerData>(serializedContext);
				// Stored before the coroutine starts, so the list the callback receives includes
				// this blocker.
				leanplumBlockerQueue[data.blockerId] = data;
				StartCoroutine(coUpdateBlocker());
			}
		}
        public void OnInstantMessageReady(string serializedContext) {
			if(!string.IsNullOrEmpty(serializedContext)) {
				var data = JsonUtility.FromJson<LeanplumIMData>(serializedContext);
				StartCoroutine(coBubbleInstantMessage(data));
			}
		}
		public void OnPromoBannerReady(string serializedContext) {
			if(!string.IsNullOrEmpty(serializedContext)) {
				var data = JsonUtility.FromJson<LeanplumPromoBannerData>(serializedContext);
				leanplumBanner = data;
				StartCoroutine(coUpdateBanner());
			}
		}

        public void OnPromoStoreReady(string serializedContext) {
			if(!string.IsNullOrEmpty(serializedContext)) {
				var data = JsonUtility.FromJson<LeanplumPromoStoreData>(serializedContext);
                leanplumStore = data;
                StartCoroutine(coUpdateStore());
			}
		}
        #endregion

        #region LEANPLUM VIP
		public void OnCouponCodeCollect(string serializedContext) {
			if(!string.IsNullOrEmpty(serializedContext)) {
				var data = JsonUtility.FromJson<LeanplumCouponData>(serializedContext);
				// Upper-cases the title before delivery, so a payload without titleText would
				// throw here.
				data.titleText = data.titleText.ToUpper();
				StartCoroutine(coRedeemCoupon(data));
			}
		}
		#endregion
		#region LEANPLUM TRIGGERS
		public void OnTriggerDialog(string serializedContext) {
			if(!string.IsNullOrEmpty(serializedContext)) {
				var data = JsonUtility.FromJson<LeanplumTriggerDialogData>(serializedContext);
				StartCoroutine(coTriggerDialog(data));
			}
		}
		public void OnLowFundsDialog(string serializedContext) {
			if(!string.IsNullOrEmpty(serializedContext)) {
				var data = JsonUtility.FromJson<LeanplumLowFundsData>(serializedContext);
				// Only stores the data for later reads of leanplumLowFundsData. No coroutine runs,
				// so LPTriggerLowFundsCallback is not invoked from here.
				leanplumLowFundsData = data;
			}
		}
		public void OnSPPDialog(string serializedContext) {
			if(!string.IsNullOrEmpty(serializedContext)) {
				var data = JsonUtility.FromJson<LeanplumSPPData>(serializedContext);
				data.titleText = data.titleText.ToUpper();
				StartCoroutine(coTriggerSPP(data));
			}
		}
		#endregion
		#region LEANPLUM SILENT ACTIONS
		public void OnSilentAction(string serializedContext) {
			if(!string.IsNullOrEmpty(serializedContext)) {
				var data = JsonUtility.FromJson<LeanplumSilentActionData>(serializedContext);
				StartCoroutine(coTriggerSilentAction(data));
			}
		}
		#endregion
		#region LEANPLUM PUSH NOTIFICATION SETTINGS
		public void OnAskForPush(string serializedContext) {
			if(!string.IsNullOrEmpty(serializedContext)) {
				var data = JsonUtility.FromJson<LeanplumAskForPushData>(serializedContext);
                StartCoroutine(coTriggerAskForPush(data));
			}
		}
		#endregion

		#region NEWS FEED
		public void OnNewsFeedChanged(string serializedData) {
			if(!string.IsNullOrEmpty(serializedData)) {
				// The previous list is cleared only when the payload is not empty. After parsing,
				// the first message is marked as read.
				string[] arrMessageData = serializedData.Split(NEWSFEED_STR_SPLIT_CHARS, StringSplitOptions.RemoveEmptyEntries);
				leanplumNewsFeedList.Clear();
				for(int i = 0; i < arrMessageData.Length; ++i) {
					LeanplumNewsFeedData data = JsonUtility.FromJson<LeanplumNewsFeedData>(arrMessageData[i]);
					leanplumNewsFeedList.Add(data);
				}
				// Marks only the message at index 0 as read on the Android side. Other messages
				// keep their state.
				SetMessageToRead(leanplumNewsFeedList[0].messageId);
			}
		}

		public void OnUnreadCountChanged(string unreadCount) {
			// Int32.Parse throws on null or non-numeric text, so the caller must pass a plain
			// integer string.
			leanplumUnreadNewsFeedCount = Int32.Parse(unreadCount);
		}

		public void SetMessageToRead(string messageId) {
			// Reaches the running Android activity through its static activityInstance field and
			// calls its setMessageToRead method. This only works in an Android player.
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.dorvero.myvegas.MyVegasActivity");
			AndroidJavaObject unityActivity = unityPlayer.GetStatic<AndroidJavaObject>("activityInstance");
			unityActivity.Call("setMessageToRead", messageId);
		}
        #endregion
    }
}
