/*
 * Wraps the Facebook Unity SDK for the game. Start attaches internal handlers to the login events,
 * listens for a remote config flag and calls FB.Init; once a session exists, it fetches the
 * player's profile, permissions and friends. Login and Logout drive the SDK and raise the public
 * events, while a private isLoggingIn flag lets OnApplicationPause and CheckWeirdState recover a
 * login that never completes. Share methods log a Clicked event, post through ShareFeed, then map
 * the result to Shared, Cancelled or Error for a second event, and Graph responses flow through
 * HandleIGraphResult.
 */
using DorveRo.CacheDataManager;
using DorveRo.LiteConfig;
using DorveRo.Analytics;
using DorveRo.Network;
using DorveRo.Segmentation;
using Facebook.Unity;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using UnityEngine;
using EvvaRel.Audio;
using HttpMethod = Facebook.Unity.HttpMethod;

namespace DorveRo.Social
{
    /// <summary>
    /// Other code reaches this class through Singleton&lt;IFacebookManager,
    /// FacebookManager&gt;.Instance, and the share methods also call ShareFeed through that
    /// instance rather than through this.
    /// </summary>
    public class FacebookManager : Singleton<IFacebookManager, FacebookManager>, IFacebookManager
    {
        /// <summary>
        /// Raised once FB.Init has called back, after profile and friend loading has been started
        /// for a session that already exists.
        /// </summary>
        public event Action OnInitialized;

        public event Action OnLoginStart;
        /// <summary>
        /// Carries the error text and is raised by OnFBLoginComplete for SDK errors and by
        /// OnMyFacebookInfoError for Graph failures. Start subscribes a handler, so the event has a
        /// subscriber once Start has run, which the unchecked invocations depend on.
        /// </summary>
        public event Action<string> OnLoginFailed;
        public event Action OnLogin;
        /// <summary>
        /// Raised on an explicit cancel, after an SDK login error, and by CheckWeirdState when a
        /// stalled login is abandoned.
        /// </summary>
        public event Action OnLoginCancelled;
        public event Action OnLogout;

        /// <summary>
        /// Read permissions requested by Login; the permissions actually granted are fetched
        /// separately in RetrieveMyFacebookInfo.
        /// </summary>
        private static readonly string[] LoginPermissions = new string[] { "email", "user_friends" };

        #region IManagerInterfaces

        /// <summary>
        /// Set by callers before Login; both values are written into the login-click analytics
        /// trace as st2 and st3.
        /// </summary>
        public string LastFacebookConnectSource { get; set; }
        public string LastFacebookConnectLocation { get; set; }

        /// <summary>
        /// Null until the /me response has been parsed, and reset to null by Logout.
        /// </summary>
        public IFacebookUser CurrentUser
        {
            get
            {
                return facebookUserInfo;
            }
        }

        /// <summary>
        /// Reads FB.IsLoggedIn directly on each call, so no local login state can drift from the
        /// SDK.
        /// </summary>
        public bool IsLoggedIn
        {
            get
            {
                if(FB.IsLoggedIn == true)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Set only by UpdateGroup from remote activation flags, and false whenever those flags are
        /// unavailable.
        /// </summary>
        public bool IsSharingFreeSpin { get; private set; }
        public bool IsSharingBonusGame { get; private set; }
        /// <summary>
        /// Recomputed on each config change: true only when FB_SHARE_ENABLE equals "true" ignoring
        /// case, so a missing key or any other value gives false.
        /// </summary>
        private bool SharingEnabled { get; set; }

        #endregion IManagerInterfaces

        /// <summary>
        /// Fallback image for both free-spin and bonus-game shares when no game-specific image URL
        /// is found.
        /// </summary>
        private const string FREE_SPIN_IMAGE_URL = "http://cdn.example/wp-content/assets/Slots3601.jpg";

        /// <summary>
        /// Handlers are attached before FB.Init so that a login completing later already updates
        /// isLoggingIn and the share flags. The controllers are created only if they have not been
        /// set yet.
        /// </summary>
        private void Start()
        {
            if (friendController == null) friendController = new FriendController();
            if (appRequestController == null) appRequestController = new FBAppRequestController();

            // isLoggingIn is set before the SDK login dialog opens, and it is what
            // OnApplicationPause inspects to detect a login that stalls.
            OnLoginStart += () => { 
                Trace.TraceInformation("FBManager: OnLoginStart");
                isLoggingIn = true;
            };
            OnLoginFailed += (string error) => {
                isLoggingIn = false; 
            };
            // On success the flag is cleared, profile and friend fetches start, and the share
            // flags are refreshed.
            OnLogin += () => {
                Trace.TraceInformation("FBManager: OnSdkLoginSucceeded");
                isLoggingIn = false;
                GetInfoAndFriends();
                UpdateGroup();
            };
            OnLogout += () => {
                Trace.TraceInformation("FBManager: OnSdkLogout");
                UpdateGroup();
            };

            // Config changes can arrive at any time; each one recomputes SharingEnabled from the
            // latest value of the key.
            LiteConfigAdapter.Instance.OnConfigChange += dataModel => {
                var enableSharingStr = dataModel.GetKeyValueParameter("FB_SHARE_ENABLE");
                SharingEnabled = String.Compare(enableSharingStr, "true", true) == 0;
            };
            // OnFacebookInitializationComplete runs when the SDK is ready; until then Login
            // refuses to proceed because FB.IsInitialized is false.
            FB.Init(OnFacebookInitializationComplete);
        }

        /// <summary>
        /// Called after both login and logout. Both keys must be present and hold booleans, since
        /// the values are read by indexer and cast directly.
        /// </summary>
        public void UpdateGroup()
        {
            // Without the manager instance or its activation flags, both share options are turned
            // off.
            if (LeanplumManager.Instance != null && LeanplumManager.Instance.ActivationFlags != null)
            {
                IsSharingFreeSpin = (bool)LeanplumManager.Instance.ActivationFlags.Value["ShareFreeSpin"];
                IsSharingBonusGame = (bool)LeanplumManager.Instance.ActivationFlags.Value["ShareBonusGame"];
            }
            else
            {
                IsSharingFreeSpin = false;
                IsSharingBonusGame = false;
            }
        }

        /// <summary>
        /// For Fb sharing
        /// </summary>
        public void ShareFeed(string linkName, string linkCaption, string shareLink, string description, string image_url, Action<string> cb = null)
        {
            // When not logged in, nothing is posted and cb is never invoked, so completion logic
            // passed by callers runs only for logged-in users.
            if (FB.IsLoggedIn)
            {
                // The loaded user's id is passed as the target, or an empty string before the
                // profile is parsed. shareLink and image_url must be absolute URIs because the Uri
                // constructor throws otherwise.
                FB.FeedShare(facebookUserInfo != null ? facebookUserInfo.UserId.ToString() : String.Empty, new Uri(shareLink), linkName, linkCaption, description,
                    new Uri(image_url), String.Empty, result =>
                    {
                        // The result is reduced to one string: the post id, the literal
                        // "cancelled", the SDK error text, or an empty string when none is set.
                        // FillShareJsonDiction relies on these exact forms.
                        var resultStr = String.Empty;
                        if (result.PostId != null)
                        {
                            resultStr = result.PostId;
                        }
                        else if (result.Cancelled)
                        {

                            resultStr = "cancelled";
                        }
                        else if (result.Error != null)
                        {
                            resultStr = result.Error;
                        }

                        if (cb != null)
                            cb(resultStr);

                    });
            }
        }

        /// <summary>
        /// The profile coroutine and the friend request run concurrently. Friend results pass
        /// through HandleIGraphResult without onError, so their failures go to
        /// OnMyFacebookInfoError.
        /// </summary>
        private void GetInfoAndFriends()
        {
            StartCoroutine(RetrieveMyFacebookInfo());

            this.friendController.RetrieveFacebookFriends((result, parseData) =>
            {
                HandleIGraphResult(result, parseData, null);
            });
        }

        /// <summary>
        /// Covers a session the SDK restores by itself: if already logged in at init, profile and
        /// friends load without a Login call.
        /// </summary>
        private void OnFacebookInitializationComplete()
        {
            Trace.Write("OnFacebookInitializationComplete", "SOCIAL");
            if (this.IsLoggedIn)
            {
                GetInfoAndFriends();
            }

            if (this.OnInitialized != null)
            {
                this.OnInitialized();
            }
        }

        /// <summary>
        /// Logs a Clicked event first and then posts a reward link. The same jsonDict later gains
        /// PostId or Error and is sent with the outcome event, and fromWallet picks the
        /// wallet-inbox or inbox tracking event.
        /// </summary>
        public void ShareReward(string rewardName, string title, string caption, string description, string image_url, bool fromWallet, Action callback = null)
        {
            Dictionary<string, string> jsonDict = new Dictionary<string, string>()
                    {
                        {"reward_name", rewardName}
                    };

            //trigger st2:Clicked event
            UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(fromWallet ? TrackingCommon.FB_SHARE_WALLETINBOX : TrackingCommon.FB_SHARE_INBOX),
                    new Dictionary<string, string> { { "st2", "Clicked" } }, jsonDict
                );

            // The link is the configured deeplink redirect with a query tag marking reward shares;
            // callback runs only after the outcome event has been logged.
            Singleton<IFacebookManager, FacebookManager>.Instance.ShareFeed(title, caption,
                    ConfigManager.Config.DeeplinkRedirectURL + "/?f=facebookfeed_reward", description, image_url, result =>
                    {
                        string actionName = FillShareJsonDiction(jsonDict, result);

                        //trigger export revenue event
                        UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(fromWallet ? TrackingCommon.FB_SHARE_WALLETINBOX : TrackingCommon.FB_SHARE_INBOX),
                            new Dictionary<string, string> { { "st2", actionName } }, jsonDict
                        );

                        if (callback != null)
                            callback();
                    }
                );
        }

        /// <summary>
        /// Builds the caption, description, link label and image for a free-spin jackpot post, and
        /// logs analytics before and after sharing.
        /// </summary>
        public void ShareFreeSpin(string gameName, long jackpotAmount, Action callback = null)
        {
            string link = ConfigManager.Config.DeeplinkRedirectURL + "/?f=facebookfeed_fs";
            string description = string.Format("I just hit a free spin jackpot worth {0} chips! Play MyVegas for yourself!", NumberFormatter.FormatNumber(jackpotAmount, NumberFormatter.FORMATTING.SHORT, 2));
            string image = SocialContentUtil.GetFBShareImageURL(gameName);
            // A null from SocialContentUtil means no image exists for gameName, so the default
            // image is used.
            if (image == null)
                image = FREE_SPIN_IMAGE_URL;// if asset of real game name is not available, use default one

            // Get game public name. This is the name that we want to display on FB post.
            string game_public_name = DorveRo.CacheDataManager.Singleton<CachedDataManager, CachedDataManager>.Instance.GetController<GameListController>().getPublicNameByGameName(gameName);
            string caption = string.Format("{0} FREE SPIN Jackpot!", game_public_name);
            Trace.TraceInformation(string.Format("Sharing FS {0} -----------------------> image = {1} ", game_public_name, image));

            string linkName = string.Format("SEE MORE {0} GAMES", ConfigManager.Config.PRODUCT_NAME_SHORT.ToUpper());

            // The jackpot is recorded as the raw long value, unlike the short formatted amount
            // shown in the description.
            Dictionary<string, string> jsonDict = new Dictionary<string, string>()
                    {
                        {"chips", jackpotAmount.ToString()}
                    };

            //trigger st2:Clicked event
            UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.MW_SHARE_FREESPIN),
                    new Dictionary<string, string> { { "st2", "Clicked" } }, jsonDict
                );

            // When logged in, sound and game time are paused for the share dialog and resumed only
            // in the share callback, after the caller's callback has run.
            if (FB.IsLoggedIn)
            {
                // ShareFeed invokes its callback only when logged in, which is also the only case
                // where this pause happens, so pause and resume pair up whenever the SDK returns a
                // result.
                SoundManager.GetInstance().PauseAllSoundEffects();
                TimeManager.GetInstance().PauseGameTime(true);
            }
            Singleton<IFacebookManager, FacebookManager>.Instance.ShareFeed(caption,
                    linkName, link, description, image, result =>
                    {
                        string actionName = FillShareJsonDiction(jsonDict, result);

                        //trigger export revenue event
                        UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.MW_SHARE_FREESPIN),
                            new Dictionary<string, string> { { "st2", actionName } }, jsonDict
                        );

                        if (callback != null) callback();
                        // Time and sound resume only after callback, so code inside callback still
                        // runs while both are paused.
                        TimeManager.GetInstance().PauseGameTime(false);
                        SoundManager.GetInstance().ResumeAllSoundEffects();
                    }
                );
        }




        /// <summary>
        /// Follows the same flow as ShareFreeSpin, with bonus wording, a different link tag and the
        /// MW_SHARE_BONUS tracking event; it also falls back to the free-spin image.
        /// </summary>
        public void ShareBonusGame(string gameName, long jackpotAmount, Action callback = null)
        {
            string link = ConfigManager.Config.DeeplinkRedirectURL + "/?f=facebookfeed_bg";
            // Get game public name. This is the name that we want to display on FB post.
            string game_public_name = DorveRo.CacheDataManager.Singleton<CachedDataManager, CachedDataManager>.Instance.GetController<GameListController>().getPublicNameByGameName(gameName);
            string caption = string.Format("{0} Bonus Jackpot!", game_public_name);
            string description = string.Format("I just hit a bonus jackpot worth {0} chips! Play MyVegas for yourself!", NumberFormatter.FormatNumber(jackpotAmount, NumberFormatter.FORMATTING.SHORT, 2));
            string image = SocialContentUtil.GetFBShareImageURL(gameName);
            if (image == null)
                image = FREE_SPIN_IMAGE_URL;// if asset of real game name is not available, use default one

            string linkName = string.Format("SEE MORE {0} GAMES", ConfigManager.Config.PRODUCT_NAME_SHORT.ToUpper());

            Dictionary<string, string> jsonDict = new Dictionary<string, string>()
                    {
                        {"chips", jackpotAmount.ToString()}
                    };

            //trigger st2:Clicked event
            UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.MW_SHARE_BONUS),
                    new Dictionary<string, string> { { "st2", "Clicked" } }, jsonDict
                );

            if (FB.IsLoggedIn)
            {
                SoundManager.GetInstance().PauseAllSoundEffects();
                TimeManager.GetInstance().PauseGameTime(true);
            }

            Singleton<IFacebookManager, FacebookManager>.Instance.ShareFeed(caption,
                    linkName, link, description, image, result =>
                    {
                        string actionName = FillShareJsonDiction(jsonDict, result);

                        //trigger export revenue event
                        UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.MW_SHARE_BONUS),
                            new Dictionary<string, string> { { "st2", actionName } }, jsonDict
                        );

                        // Logs the raw string from ShareFeed, before it was classified.
                        Trace.TraceWarning("Share result:" + result);
                        if (callback != null) callback();
                        TimeManager.GetInstance().PauseGameTime(false);
                        SoundManager.GetInstance().ResumeAllSoundEffects();
                    }
                );
        }

        /// <summary>
        /// Classifies a ShareFeed result and records it in jsonDict. Example: "cancelled" gives
        /// Cancelled and leaves jsonDict unchanged, "Error: timeout" gives Error and sets
        /// jsonDict["Error"], and "12345_678" gives Shared and sets PostId. An empty result also
        /// falls through to Shared, with an empty PostId.
        /// </summary>
        private string FillShareJsonDiction(Dictionary<string, string> jsonDict, string result)
        {
            //record json
            string actionName = string.Empty;
            // Exact, case-sensitive match to the literal that ShareFeed produces for a cancelled
            // dialog.
            if (result == "cancelled")
            {
                actionName = "Cancelled";
            }
            else if (result.StartsWith("Error", StringComparison.CurrentCultureIgnoreCase))
            {
                // The prefix test before this branch ignores case using the current culture.
                actionName = "Error";
                jsonDict["Error"] = result;
            }
            else
            {
                actionName = "Shared";
                jsonDict["PostId"] = result;
            }

            return actionName;
        }

        /// <summary>
        /// Unity calls this on pause and on resume. The first call that sees a login in progress,
        /// the app pausing and no session yet sets isInWeirdState; the next call while the flag is
        /// set starts a CheckWeirdState pass instead of re-evaluating.
        /// </summary>
        private void OnApplicationPause(bool isPaused)
        {
            Trace.TraceWarning("FBManager: Entering OnApplicationPause, isPaused = {0}, isInWeirdState = {1}, isLoggingIn = {2}, isLoggedIn = {3}", isPaused, isInWeirdState, isLoggingIn, FB.IsLoggedIn);

            if (isInWeirdState)
            {
                StartCoroutine(CheckWeirdState());
            }
            else
            {
                // Example: isLoggingIn true, isPaused true and FB.IsLoggedIn false give true; a
                // resume, where isPaused is false, never sets the flag.
                isInWeirdState = isLoggingIn && isPaused && !FB.IsLoggedIn;
            }

            Trace.TraceWarning("FBManager: Exiting OnApplicationPause, isPaused = {0}, isInWeirdState = {1}, isLoggingIn = {2}, isLoggedIn = {3}", isPaused, isInWeirdState, isLoggingIn, FB.IsLoggedIn);
        }

        /// <summary>
        /// Waits about five seconds, then gives up on a login that still has no session: it logs
        /// out of the SDK, clears isLoggingIn and raises OnLoginCancelled. The flag is cleared in
        /// both branches, so later pauses are evaluated afresh.
        /// </summary>
        System.Collections.IEnumerator CheckWeirdState()
        {
            Trace.TraceWarning("-- POSSIBLE WEIRD STATE. WAITING 5 SECONDS TO CHECK -- isInWeirdState = {0}, isLoggingIn = {1}, isLoggedIn = {2}", isInWeirdState, isLoggingIn, FB.IsLoggedIn);
            DateTime start = DateTime.Now;
            // Measures system clock time, checking once per frame until five seconds have passed.
            while ((DateTime.Now - start).TotalSeconds < 5.0)
                yield return 0;

            if (isLoggingIn && !FB.IsLoggedIn)
            {
                Trace.TraceWarning("-- WEIRD STATE RECOVERY ACTIVATED --");
                FB.LogOut();
                isLoggingIn = false;
                if (OnLoginCancelled != null)
                {
                    this.OnLoginCancelled();
                }
            }
            else
                Trace.TraceWarning("-- NOT IN WEIRD STATE --");

            isInWeirdState = false;
        }


        /// <summary>
        /// Set by the OnLoginStart handler, and cleared by the OnLogin and OnLoginFailed handlers
        /// and by CheckWeirdState.
        /// </summary>
        private bool isLoggingIn = false;
        /// <summary>
        /// Set by OnApplicationPause and cleared at the end of each CheckWeirdState run.
        /// </summary>
        private bool isInWeirdState = false;

        /// <summary>
        /// Created in Start; the null checks in the friend helpers cover calls made before Start.
        /// </summary>
        private FriendController friendController;
        private FBAppRequestController appRequestController;

        #region FB INFO RETRIEVE
        /// <summary>
        /// Shared Graph response handler. An SDK error goes straight to OnMyFacebookInfoError,
        /// regardless of onError. A response that is not a JSON object, a Graph "error" object or
        /// an exception from parseData goes to onError when given, else to OnMyFacebookInfoError,
        /// and onParseComplete runs only after parseData succeeds.
        /// </summary>
        private void HandleIGraphResult(IGraphResult result, Action<IDictionary<string, object>> parseData, Action onParseComplete, Action<string> onError = null)
        {
            Trace.Write("HandleIGraphResult", "SOCIAL");

            if (result != null && result.Error != null)
            {
                OnMyFacebookInfoError(result.Error);
                return;
            }

            String response = result.RawResult;

            Trace.TraceInformation("Facebook SDK: {0}", response);

            // A top-level array, or anything else that is not an object, also ends up null through
            // the as cast.
            Dictionary<string, object> json = JSONWrapper.Deserialize(response, JSONWrapper.JSONLibrary.MiniJSON) as Dictionary<string, object>;
            if (json == null)
            {
                Trace.TraceError("Error deserializing user info from Facebook SDK: response[" + response + "]");

                if (onError != null)
                {
                    onError("Response deserialization failure");
                }
                else
                {
                    OnMyFacebookInfoError("Response deserialization failure");
                }

                return;
            }
            if (json.ContainsKey("error"))
            {
                // Graph error objects are expected to carry a string message field, which is what
                // gets reported.
                var error = (IDictionary<string, object>)json["error"];
                if (onError != null)
                {
                    onError((string)error["message"]);
                }
                else
                {
                    OnMyFacebookInfoError((string)error["message"]);
                }
                return;
            }

            // parseData may throw on unexpected data; the catch turns that into a "Parsing Error"
            // report instead of letting it propagate.
            try
            {
                parseData(json);
                if (onParseComplete != null)
                {
                    onParseComplete();
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("Error parsing user info from Facebook SDK: {0}", ex);
                if (onError != null)
                {
                    onError("Parsing Error");
                }
                else
                {
                    OnMyFacebookInfoError("Parsing Error");
                }

            }

        }

        /// <summary>
        /// Failures routed here are raised as OnLoginFailed, so login listeners also see data-fetch
        /// errors that happen after a successful login.
        /// </summary>
        private void OnMyFacebookInfoError(String error)
        {
            Trace.TraceError("Error obtaining user info from Facebook SDK: error[" + error + "]");
            OnLoginFailed(error);
        }

        //FB Callbacks

        private void OnFBLoginComplete(ILoginResult loginResult)
        {
            // An SDK error raises both OnLoginFailed and OnLoginCancelled, a plain cancel raises
            // only OnLoginCancelled, and anything else counts as success.
            if (!String.IsNullOrEmpty(loginResult.Error))
            {
                Trace.TraceError("Error in SDK auth response: {0}", loginResult.Error);

                OnLoginFailed(loginResult.Error);

                if (OnLoginCancelled != null)
                {
                    this.OnLoginCancelled();
                }
            }
            else if (loginResult.Cancelled)
            {
                if (OnLoginCancelled != null)
                {
                    this.OnLoginCancelled();
                }
            }
            else
            {
                //fb login completed successfully
                OnLogin();
            }
        }

        /// <summary>
        /// Empty when not logged in; each Graph call here passes this value as its access_token
        /// parameter.
        /// </summary>
        public String AccessToken
        {
            get
            {
                return (FB.IsLoggedIn ? Facebook.Unity.AccessToken.CurrentAccessToken.TokenString : String.Empty);
            }
        }

        /// <summary>
        /// Only signs out of the SDK and traces the logout click; clearing user info and raising
        /// OnLogout is left to Logout.
        /// </summary>
        private void LogoutClient()
        {
            Trace.TraceInformation("Logging user out of Facebook SDK");
            FB.LogOut();
            Trace.Write(string.Empty, $"analytics/{TrackingCommon.Facebook_LogoutClick.ToString()}");            
        }

        /// <summary>
        /// Stores the raw /me/permissions response on the current user. If the profile has not been
        /// parsed yet, the permissions are dropped, which is why RetrieveMyFacebookInfo waits for
        /// the profile call first.
        /// </summary>
        private void AquireFacebookPermissionsCallback(IGraphResult result)
        {
            Trace.Write("AquireFacebookPermissionsCallback", "SOCIAL");

            if (result != null && result.Error != null)
            {
                Trace.TraceError("Error retrieving user permissions: error[" + result.Error + "]");
            }
            else
            {
                String response = result.RawResult;

                if (facebookUserInfo != null)
                    facebookUserInfo.Permissions = new PermissionsComponent(response);
            }
        }

        /// <summary>
        /// Runs the two Graph calls in sequence: the profile request must finish, setting
        /// facebookUserInfo through ParseUserFacebookInfo, before the permissions request starts.
        /// Each wait polls a local flag once per frame, and the SDK callback sets it false.
        /// </summary>
        System.Collections.IEnumerator RetrieveMyFacebookInfo()
        {
            Trace.Write("RetrieveMyFacebookInfo", "SOCIAL");

            bool waitForFBCall = true;
            FB.API("/me?fields=id,name,email,picture.type(large),installed", HttpMethod.GET, result =>
            {
                Trace.TraceInformation(result.RawResult);

                // onError is passed explicitly, so failures from this call also reach
                // OnMyFacebookInfoError.
                HandleIGraphResult(result, ParseUserFacebookInfo, null, OnMyFacebookInfoError);

                waitForFBCall = false;
            }, new Dictionary<string, string> { { "access_token", AccessToken } });

            while (waitForFBCall)
            {
                yield return null;
            }

            waitForFBCall = true;
            FB.API("/me/permissions", HttpMethod.GET, x =>
            {

                AquireFacebookPermissionsCallback(x);

                waitForFBCall = false;
            }, new Dictionary<string, string> { { "access_token", AccessToken } });

            while (waitForFBCall)
            {
                yield return null;
            }
        }

        #endregion

        #region FacebookUserInfoRetrieval

        /// <summary>
        /// Replaces any previous user object with one built from the /me response dictionary.
        /// </summary>
        void ParseUserFacebookInfo(IDictionary<string, object> facebookData)
        {
            facebookUserInfo = new FacebookUserInfo(facebookData);
        }


        private FacebookUserInfo facebookUserInfo;

        #endregion

        #region IFacebookManager
        public void Login()
        {
            this.Login(false);
        }

        /// <summary>
        /// Before FB.Init has completed, this only logs an error. Otherwise it traces the login
        /// click with source and location, raises OnLoginStart, which sets isLoggingIn, and opens
        /// the SDK login with LoginPermissions.
        /// </summary>
        private void Login(bool force)
        {
            Trace.Write("Login", "SOCIAL");

            if (!FB.IsInitialized)
            {
                Trace.TraceError("Unable to login to Facebook SDK! Facebook SDK has not been initialized!");
                return;
            }

            Trace.Write(string.Format("st2:{0};st3:{1}", LastFacebookConnectSource, LastFacebookConnectLocation),
                $"analytics/{TrackingCommon.Facebook_LoginClick.ToString()}");            

            Trace.TraceInformation("Logging in to Facebook SDK with permissions[" + LoginPermissions + "]");

            if (OnLoginStart != null)
            {
                this.OnLoginStart();
            }

            FB.LogInWithReadPermissions(LoginPermissions, (result) =>
            {
                OnFBLoginComplete(result);
            });

        }

        /// <summary>
        /// Runs even when no session exists. facebookUserInfo is cleared before OnLogout, so
        /// handlers see CurrentUser as null.
        /// </summary>
        public void Logout()
        {
            Trace.Write("Logout", "SOCIAL");

            LogoutClient();
            facebookUserInfo = null;

            if (OnLogout != null)
            {
                this.OnLogout();
            }
        }
        #endregion

        #region FB Utility
        /// <summary>
        /// Returns an empty list before the friend controller exists; otherwise FriendController
        /// decides the count and selection.
        /// </summary>
        public List<IFacebookUser> GetFriendsForInvite(int howMany)
        {
            if (friendController == null)
                return new List<IFacebookUser>();
            return friendController.GetRandomFacebookFriendForInvite(howMany);
        }
        #endregion

        #region friend management

        private IFacebookUser GetFacebookUserFromFriends(long userID)
        {
            if (friendController == null) return null;
            return friendController.GetFacebookUser(userID);
        }

        private void AddFacebookUser(IFacebookUser user)
        {
            if (friendController == null) return;
            friendController.AddFacebookUser(user);
        }

        /// <summary>
        /// Checks the friend controller first and calls cb synchronously on a hit; otherwise the
        /// lookup continues asynchronously through GetPublicFacebookUserInfo.
        /// </summary>
        public void GetFacebookUser(long fbId, Action<IFacebookUser> cb)
        {
            var fbUser = GetFacebookUserFromFriends(fbId);

            if (fbUser != null)
            { cb(fbUser); }
            else
            {
                GetPublicFacebookUserInfo(fbId, cb);
            }
        }

        /// <summary>
        /// Returns without calling either callback when the id list is empty or no session exists.
        /// Otherwise it sends one batch POST containing a GET per id and gives successCallback one
        /// string dictionary per batch item, in response order.
        /// </summary>
        public void GetFacebookFriends(IList<long> facebookIDs, IList<string> fields, Action<IList<Dictionary<string, string>>> successCallback, Action<string> failureCallback = null)
        {
            if (facebookIDs.Count == 0 || !FB.IsLoggedIn) return;

            // Example: ids 12 and 34 with fields name and picture build [{"method":"GET",
            // "relative_url":"12?fields=name,picture"},{"method":"GET",
            // "relative_url":"34?fields=name,picture"}]; the trailing comma is trimmed before the
            // array is closed.
            string inStr = "[";
            foreach (long userID in facebookIDs)
            {
                inStr += (ConstructFacebookBatchRequestString(userID.ToString(), fields, "GET") + ",");
            }
            // remove the last ,
            inStr = inStr.Substring(0, (inStr.Length - 1));
            inStr += "]";
            Trace.TraceInformation("[RetrieveFacebookFriendInfoInBatch] - Batch Request string = " + inStr);

            FB.API("/", HttpMethod.POST, result =>
            {
                if (result != null && result.Error != null)
                {
                    Trace.TraceError("Error retrieveing Friend Info: error[" + result.Error + "]");
                    if (failureCallback != null)
                    {
                        failureCallback(result.Error);
                    }

                }
                else
                {
                    String response = result.RawResult;

                    /*
                     * 
                     * DictionaryFriends:
                     *  { 
                     *      Key = 0, id = TWUID, name = playername, picture = { data = { is_silhouette = [True or False], url = URL} }
                     *  }
                     */
                    List<Dictionary<string, string>> returnList = new List<Dictionary<string, string>>();

                    List<object> list = JSONWrapper.Deserialize(response, JSONWrapper.JSONLibrary.MiniJSON) as List<object>;
                    foreach (object l in list)
                    {
                        // Each batch item holds its own response as a JSON string under body, so
                        // it is deserialized a second time.
                        Dictionary<string, object> batchItem = l as Dictionary<string, object>;
                        Dictionary<string, object> resultDict = JSONWrapper.Deserialize(batchItem["body"] as string, JSONWrapper.JSONLibrary.MiniJSON) as Dictionary<string, object>;
                        Dictionary<string, string> tmpDict = new Dictionary<string, string>();
                        foreach (var d in resultDict)
                        {
                            // Values that are not strings, such as a nested picture object, become
                            // null in the flattened dictionary.
                            tmpDict.Add(d.Key, d.Value as string);
                        }
                        returnList.Add(tmpDict);

                    }
                    if (successCallback != null)
                    {
                        successCallback(returnList);
                    }
                }
            }, new Dictionary<string, string> { { "access_token", AccessToken }, { "batch", inStr } });
        }

        /// <summary>
        /// Builds one batch entry as JSON text. relativeURL and field names are inserted without
        /// escaping, so they must not contain quotes, and null or empty fields add no query string.
        /// </summary>
        static string ConstructFacebookBatchRequestString(string relativeURL, IList<string> fields, string method = "GET")
        {
            StringBuilder constructStr = new StringBuilder("{\"method\":\"");
            constructStr.Append(method);
            constructStr.Append("\", \"relative_url\":\"");
            constructStr.Append(relativeURL);
            if (fields != null && fields.Count > 0)
            {
                constructStr.Append("?fields=");
                foreach (string c in fields)
                {
                    constructStr.Append(c);
                    constructStr.Append(',');
                }
                // remove the last ','
                constructStr.Remove(constructStr.Length - 1, 1);
            }
            constructStr.Append("\"}");
            return constructStr.ToString();
        }

        /// <summary>
        /// Asynchronously gets user info for the provided Facebook ID.  This method returns minimal info whereas GetFacebookFriends returns the required info
        /// </summary>
        /// <param name="fbId">Facebook ID of the user you want info about.</param>
        /// <param name="cb">Callback with found user.</param>
        private void GetPublicFacebookUserInfo(long fbId, Action<IFacebookUser> cb)
        {
            // An id of 0 produces a Guest user at once without any request. A nonzero id without a
            // session makes no request and never calls cb.
            if (fbId != 0)
            {
                if (FB.IsLoggedIn)
                {
                    string ImageQueryString = "/" + fbId + "/picture";
                    // Only the profile picture is fetched. The user is created as Guest with the
                    // returned texture and added to the friend controller before cb runs.
                    FB.API(ImageQueryString, HttpMethod.GET, graphResult =>
                    {
                        FacebookUserInfo tempUserInfo = new FacebookUserInfo(fbId, "Guest", string.Empty, true);
                        tempUserInfo.ProfilePicture.ProfileImage = graphResult.Texture;
                        AddFacebookUser(tempUserInfo);
                        cb(tempUserInfo);
                    }, new Dictionary<string, string> { { "access_token", AccessToken } });
                }
            }
            else
            {
                // The Guest user for id 0 is also added to the friend controller before cb is
                // called.
                FacebookUserInfo tempUserInfo = new FacebookUserInfo(0, "Guest", string.Empty, true);
                AddFacebookUser(tempUserInfo);
                cb(tempUserInfo);
            }
        }

        #endregion
    }
}
