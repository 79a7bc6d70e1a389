using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using Helpshift;
using Ninject;
using DorveRo.Notifications;
using DorveRo.NativeBridge;
using DorveRo.Social;
using UnityEngine;

namespace DorveRo.Helpshift
{
    public class HelpshiftManager : Singleton<IHelpshift, HelpshiftManager>, IHelpshift
    {
        #region ConstFields
        private const string hsUserAcceptedSolution = "User accepted the solution";

        private const string hsUserRejectedSolution = "User rejected the solution";

        private const string hsUserSentScreenShot = "User sent a screenshot";
        #endregion
        #region InjectedChecks
        /// <summary>
        /// VIP object injected from ioc
        /// </summary>
        private IVIPController _vip;
        #endregion

        private HelpshiftSdk helpSdkInstance;
        private static bool isHelpshiftInitialized = false;
 
        Dictionary<string, object> metaDataConfig;
        Dictionary<string, object> faqConfig;

        public HelpshiftManager()
        {
        }

        /// <summary>
        /// Injects the vip controller into the HelpShiftManager
        /// </summary>
        /// <param name="vip"></param>
        [Inject]
        public void OnIoCInit(VIPController vip)
        {
            if (_vip == null)
            {
                _vip = vip;
                Trace.TraceInformation("VIP Injected into Helpshift Manager");   
            }
        }


        void Awake()
        {
            FacebookManager.Instance.OnLogin += FacebookLoginSuccess;
            FacebookManager.Instance.OnLogout += FacebookLogoutSuccess;
            FacebookManager.Instance.OnLoginCancelled += FacebookLogoutSuccess;
        }

        // Use this for initialization
        void Start()
        {
            if (!isHelpshiftInitialized)
            {
                InitializeHelpshiftSDK();
            }
            NotificationManager.GetInstance().RegisterForNotifications(SetupPushNotifHelpshift);
            UnityEngine.Debug.Log("Helpshift Manager Notifications set...");
        }

        private List<KeyValuePair<string, object>> ExtractHelpshiftMetaData(object toExtract)
        {
            List<KeyValuePair<string, object>> metaData = new List<KeyValuePair<string, object>>();
            System.Type t = toExtract.GetType();
            PropertyInfo[] properties = t.GetProperties();
            string newkey = string.Empty;
            object newValue = null;
            foreach (PropertyInfo pi in properties)
            {
                foreach (var attr in pi.GetCustomAttributes(false))
                {
                    if (attr is IsHelpshiftMetaDataAttribute)
                    {
                        newValue = pi.GetValue(toExtract, null);
                        newkey = pi.Name;
                        metaData.Add(new KeyValuePair<string, object>(newkey, newValue.ToString()));
                    }
                }
            }
            return metaData;
        }

        void SetupPushNotifHelpshift(string devToken)
        {
        }
        void InitializeHelpshiftSDK()
        {
            if (isHelpshiftInitialized)
            {
                return;
            }
#if UNITY_ANDROID || UNITY_IPHONE
            helpSdkInstance = HelpshiftSdk.getInstance();

            helpSdkInstance.install();

            // set default facebook user
            if (!FacebookManager.Instance.IsLoggedIn)
            {
                helpSdkInstance.setNameAndEmail("AnonymousUser", string.Empty);
            }
            else
            {
                SetFacebookUserInfoForm();
            }

            metaDataConfig = new Dictionary<string, object>();
            faqConfig = new Dictionary<string, object>();
            isHelpshiftInitialized = true;
#endif
        }


        void FacebookLoginSuccess()
        {
            if (isHelpshiftInitialized)
            {
                SetFacebookUserInfoForm();
            }
            else
            {
                StartCoroutine(WaitForHelpshiftInit(() =>
               {
                   SetFacebookUserInfoForm();
               }));
            }
        }

        void FacebookLogoutSuccess()
        {
            if(isHelpshiftInitialized)
            {
                helpSdkInstance.setNameAndEmail("AnonymousUser", string.Empty);
            }
            else
            {
                StartCoroutine(WaitForHelpshiftInit(() =>
                {
                    helpSdkInstance.setNameAndEmail("AnonymousUser", string.Empty);
                }));
            }
        }

        void SetFacebookUserInfoForm()
        {
            if(helpSdkInstance == null)
            {
                return;
            }

            var fbUi = FacebookManager.Instance.CurrentUser;
            if (fbUi != null)
            {
                helpSdkInstance.setNameAndEmail(fbUi.Name, fbUi.Email);
            }
            else
            {
                Trace.TraceError("Failed to register facebook info in helpshift, userinfo object was null!");
            }
        }

        IEnumerator WaitForHelpshiftInit(Action callback)
        {
            while(!isHelpshiftInitialized)
            {
                yield return null;
            }
            if(callback != null)
            {
                callback();
            }
        }

        void PopulateMetadataConfig()
        {
            metaDataConfig.Clear();

            List<KeyValuePair<string, object>> items = new List<KeyValuePair<string, object>>();

            items.AddRange(PlayerProgressManager.GetInstance().ExtractHelpshiftMetaData());

            if (FacebookManager.Instance.IsLoggedIn)
            {
                items.AddRange(ExtractHelpshiftMetaData((DorveRo.Social.FacebookUserInfo)FacebookManager.Instance.CurrentUser));

                items.AddRange(ExtractHelpshiftMetaData(((DorveRo.Social.FacebookUserInfo)FacebookManager.Instance.CurrentUser).Permissions));
            }

            // VIP Version for Game
            if (_vip != null)
            {
                items.Add(new KeyValuePair<string, object>("VIP_Economy_Version", _vip.IsActive ? "inflated_economy" : "original_economy"));
                items.Add(new KeyValuePair<string, object>("VIP_Tier_Level", _vip.Status.Tier));
            }

            string appVersion = NativeBridgeManager.AppVersion();
            int buildNumber = NativeBridgeManager.AppBuildNumber();
            string environment = ConfigManager.Network.GetEnvironment();
            string clientVersionStr = appVersion + "." + buildNumber + " [" + environment + "]";
            items.Add(new KeyValuePair<string, object>("clientversion", clientVersionStr));

            foreach (var kvp in items)
            {
                metaDataConfig.Add(kvp.Key, kvp.Value);
            }
        }

        /// <summary>
        /// Returns a string representation of the Monetize level using "VIP Value" from the PPM.
        /// </summary>
        /// <returns></returns>
        string DetermineMonetizeLevelTag()
        {
            decimal vipVal = PlayerProgressManager.GetInstance().VipValue;
            if(vipVal <= 0)
            {
                return "non_mon";
            }
            else if(vipVal > 0 && vipVal <= 499.99M)
            {
                return "c_mon";
            }
            else if (vipVal >= 500.0M && vipVal < 1999.99M)
            {
                return "b_mon";
            }else if(vipVal >= 2000.0M && vipVal < 4999.99M)
            {
                return "a_mon";
            }
            return "vip";
        }

        string[] PopulateTagsData()
        {
            List<string> tempDataTagsList = new List<string>();

            if (FacebookManager.Instance.IsLoggedIn)
            {
                tempDataTagsList.Add("fb_connect");
            }
            else
            {
                tempDataTagsList.Add("anon");
            }

            tempDataTagsList.Add(DetermineMonetizeLevelTag());

            if (PlayerPrefs.GetInt("SessionCount", 0) <= 5)
            {
                tempDataTagsList.Add("new_player");
            }

#if UNITY_ANDROID
            tempDataTagsList.Add("googleplay");
#elif UNITY_IPHONE
			tempDataTagsList.Add("apple");
#endif

            return tempDataTagsList.ToArray();
        }

        /// <summary>
        /// Method to log a human-readable version of the Faq Config Settings to the Helpshift window.
        /// </summary>
        void LogFaqConfig()
        {
            StringBuilder sb = new StringBuilder("");
            foreach (var item in faqConfig)
            {
                if(item.Value is IDictionary)
                {
                    sb.AppendFormat("\n\t{0} : ", item.Key);
                    var dic = item.Value as Dictionary<string, object>;
                    foreach (var pair in dic)
                    {
                        sb.AppendFormat("\n\t\t{0} : {1} ",pair.Key, pair.Value.ToString());
                    }
                }
                else if (item.Value is Array)
                {
                    sb.AppendFormat("\n\t{0} : ", item.Key);
                    var arr = item.Value as Array;
                    foreach (var val in arr)
                    {
                        sb.AppendFormat("{0}, ", val);
                    }
                }
                else
                {
                    sb.AppendFormat("\n\t{0} : {1} ", item.Key, item.Value.ToString());
                }
            }
            Trace.TraceWarning("Starting faq in helpshift with config " + sb.ToString());
        }

        void PopulateFaqConfigSettings()
        {
            Trace.TraceInformation("Populating faq config settings.\n Session count is currently at: " + PlayerPrefs.GetInt("SessionCount"));

            if (PlayerPrefs.GetInt("SessionCount", 0) <= 5 || PlayerProgressManager.GetInstance().VipValue > 5000.0M)
            {
                faqConfig.Add("enableContactUs", "always"); // allow support contact during first 5 sessions
            }
            else if (PlayerProgressManager.GetInstance().VipValue <= 0.0M)
            {
                faqConfig.Add("enableContactUs", "after_viewing_faqs"); // after 5 sessions, require faq viewing
            }

            faqConfig.Add("requireEmail", "yes"); // require email for anon users
            faqConfig.Add("showSearchOnNewConversation", "yes"); // show faqs on support contact
        }

        public void InitializeFAQ()
        {
            Trace.TraceInformation("HelpShiftManager:InitializeFAQ() - Real call, opening helpshift view, setting user id to " + PlayerProgressManager.GetInstance().accountId, true);

            helpSdkInstance.setUserIdentifier(PlayerProgressManager.GetInstance().accountSupportCode);

            faqConfig.Clear();
            PopulateFaqConfigSettings();
            PopulateMetadataConfig();
            metaDataConfig.Add("hs-tags", PopulateTagsData());
            faqConfig.Add("hs-custom-metadata", metaDataConfig);

            helpSdkInstance.showFAQs(faqConfig);
        }
        
        public void HandleRemoteNotification(string issueId)
        {
            HelpshiftSdk.getInstance().handlePushNotification(issueId);
        }

        //HelpShift callback.. needs to be here to recieve messages...
        public void helpshiftSessionBegan(string message)
        {
        }

        //HelpShift callback.. needs to be here to recieve messages...
        public void alertToRateAppAction(string result)
        {
        }

        //HelpShift callback.. needs to be here to recieve messages...
        public void didReceiveNotificationCount(string count)
        {

        }

        //HelpShift callback.. needs to be here to recieve messages...
        public void didReceiveInAppNotificationCount(string count)
        {

        }

        //HelpShift callback.. needs to be here to recieve messages...
        public void updateMetaData(string someString)
        {


        }

        //HelpShift callback.. needs to be here to recieve messages...
        public void newConversationStarted(string message)
        {
            
        }

        //HelpShift callback.. needs to be here to recieve messages...
        public void userRepliedToConversation(string newMessage)
        {
            if (string.IsNullOrEmpty(newMessage))
                return;
        }

    }
}
