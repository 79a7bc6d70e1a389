/*
 * Boots the slots client from a Unity scene. Start sets up crash reporting, help, analytics and
 * the system bundles, then wires the login listeners and opens the first server connection. Every
 * startup response goes through OnStartupComplete, which runs InitializeOnce on the first response
 * only and Initialize on each one, so reconnects after a Facebook login or logout refresh player
 * state without repeating the asset and config wiring. InitializeOnce starts two parallel paths:
 * LoadAssetManifest, which ends by loading cached data and calling GoToMainView, and the remote
 * config, whose OnConfigChange sets up promos, IoC and notifications and finally sets
 * isConfigReady. GoToMainView waits for that flag, for at most TIMEOUT_TIME seconds, before
 * showing the main view.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using System.IO;

using DorveRo.Analytics;
using DorveRo.LiteConfig;
using DorveRo.Network;
using DorveRo.Network.Models;
using Index = DorveRo.Network.Models.Index;
using DorveRo.Segmentation;
using DorveRo.Social;
using DorveRo.Helpshift;
using DorveRo.HockeyApp;
using DorveRo.Ads;
using DorveRo.Rewards;
using Dorvero;

using EventController = DorveRo.MyVegas.Mobile.Meta.Events.EventController;
using NativeBridgeManager = DorveRo.NativeBridge.NativeBridgeManager;
using System.Diagnostics.Contracts;
using Ninject;
using DorveRo.Notifications;
using DorveRo.UniversalUpdate;
using DorveRo.DI.Utils;
using DorveRo.DI.Utils.Modules;
using Ninject.Modules;

namespace DorveRo.Slots
{
    /// <summary>
    /// Attached to a scene object. Unity calls Awake, then runs Start as a coroutine, and calls
    /// OnApplicationFocus on focus changes.
    /// </summary>
    public class Bootstrap : MonoBehaviour
    {

        /// <summary>
        /// Seconds GoToMainView waits for the config flag. Time is counted as unscaled, so a paused
        /// or slowed Time.timeScale does not stretch the wait; at 60 frames per second this is
        /// about 900 frames.
        /// </summary>
        private const float TIMEOUT_TIME = 15.0f;                

        /// <summary>
        /// Set after the first OnStartupComplete. This keeps InitializeOnce, which adds event
        /// handlers and starts the manifest download, to one run per Bootstrap, even though later
        /// reconnects call OnStartupComplete again.
        /// </summary>
        private bool isStartupDone = false;
        /// <summary>
        /// Set only at the end of OnConfigChange. An early return for a required upgrade, or an
        /// exception before that point, leaves it false, and GoToMainView then waits out the full
        /// timeout.
        /// </summary>
        private bool isConfigReady = false;
        /// <summary>
        /// Copied from the first startup response in InitializeOnce and passed to the notification
        /// manager on every config change; later reconnects do not refresh it.
        /// </summary>
        private string _accountSupportCode;

        /// <summary>
        /// Assigned in Awake, so it is null until this component has awakened; if several
        /// Bootstraps awaken, the last one wins.
        /// </summary>
        public static Bootstrap Instance {get; private set;}

        private void Awake()
        {
            UnityEngine.Debug.Log(StringLoggingExtensions.Colored(
                StringLoggingExtensions.Sized(
                StringLoggingExtensions.Italics("myVEGAS Slots"), 24),LogColor.lightblue));
            Instance = this;
        }

        /// <summary>
        /// Runs as a coroutine so it can wait for the system bundles before touching the network;
        /// everything after that yield happens on a later frame.
        /// </summary>
        private System.Collections.IEnumerator Start()
        {
            TraceRouter.Initialize();
            // GetInt returns 0 for a missing key. The cache is therefore cleared on the first
            // launch that runs this code, and never again once the flag is stored as 1.
            int assetCacheCleared = PlayerPrefs.GetInt("ONE_TIME_ASSET_CACHE_CLEAR");
            if(assetCacheCleared == 0)
            {
                UnityEngine.Caching.CleanCache();
                PlayerPrefs.SetInt("ONE_TIME_ASSET_CACHE_CLEAR", 1);
            }
            // Created here, before any network work. The help singleton is later bound into the
            // IoC kernel for VIP players in SetUpIoC.
            HockeyAppSettings.CreateHockeyAppInterface();   
            Singleton<IHelpshift, HelpshiftManager>.CreateInstance();
            UnityEngine.Debug.Log("Creating Helpshift Manager!");
     
            UniversalAnalyticsManager analytics = Singleton<UniversalAnalyticsManager>.Instance;

            // Each optional service gets a null key or token when its config flag is off. The last
            // argument lets the analytics manager serialize event payloads with the project's JSON
            // wrapper.
            analytics.Init(
                NativeBridgeManager.AppVersion(),
                ConfigManager.Config.KINESIS_ENABLED,
                ConfigManager.Config.OTHERLEVELS_ENABLED,
                ConfigManager.Config.KONTAGENT_ENABLED ? KontagentApiKey : null,
                ConfigManager.Config.ADJUST_ENABLED ? AdjustAppToken : null,
                ConfigManager.Config.AdjustTokens,
                ( obj ) => JSONWrapper.Serialize(obj, JSONWrapper.JSONLibrary.BestFit));
            
           

            analytics.Kontagent_SetParam("session_count", PlayerPrefs.GetInt("SessionCount").ToString());
            // The session and account ids are placeholders until Initialize overwrites them with
            // the values from the startup response.
            analytics.Kontagent_SetParam("session_id", "none");
            analytics.Kontagent_SetParam("mv_id", "none");

            analytics.SetDebugParam("client_type", Device.IsRunningOnTablet() ? "tablet" : "phone");
            
            // App version and build number joined by a dot, for example version 3.2 with build 45
            // gives "3.2.45"; this is sent as the network client version.
            string clientVersion = NativeBridgeManager.AppVersion() + "." + NativeBridgeManager.AppBuildNumber();

            // Waits for the system asset bundles before the segmentation callbacks and the network
            // are set up, so nothing below runs in the same frame as the cache check above.
            yield return AssetBundleManager.GetInstance().LoadSystemBundles();
            Singleton<SegmentationCallbacks>.Instance.SetupLeanplumCallbacks();

            // Called for its effect only; the result is discarded here and fetched again where the
            // server object is needed.
            DotNetMobileServer.GetInstance();


            /////// Set up network
            INetworkManager networkManager = Singleton<INetworkManager, NetworkManager>.Instance;
            // Every server time the network manager reports is pushed to the timed features by
            // OnGetServerTime.
            networkManager.OnGetServerTime += OnGetServerTime;

            networkManager.ClientVersion = clientVersion;
            networkManager.RootUrl = ConfigManager.Network.GetBaseUrl();

            // The Facebook provider is registered on every platform; the device provider only on
            // the non-KakaoStory branch.
            AuthenticationProviderFactory.RegisterProvider(new FacebookAuthenticationProvider());

            // On KakaoStory there is no device login. The client waits for the Facebook manager to
            // initialize, logs in, and connects from the login event; Connect then removes itself
            // from OnLogin, so a later login does not connect again.
            if (DorveRo.Network.AuthenticationUtils.ClientPlatform == PlatformType.KakaoStory)
            {
                Singleton<IFacebookManager,FacebookManager>.Instance.OnInitialized += ()=>
                {
                    Singleton<IFacebookManager,FacebookManager>.Instance.OnLogin += Connect;
                    Singleton<IFacebookManager,FacebookManager>.Instance.Login();
                };
            }
            else
            {
                // Facebook login listeners
                Singleton<IFacebookManager,FacebookManager>.Instance.OnLogin += OnFacebookLogin;
                Singleton<IFacebookManager,FacebookManager>.Instance.OnLogout += OnFacebookLogout;

                // Shows a waiting alert while login runs. The success path (OnFacebookLogin), the
                // failure path (ShowFacebookError) and the cancel handler below each hide it.
                Singleton<IFacebookManager,FacebookManager>.Instance.OnLoginStart += () =>
                {
                    EventManager.OnShowWaitingAlert(true, "Connecting with Facebook");
                };

                Singleton<IFacebookManager,FacebookManager>.Instance.OnLoginFailed += ShowFacebookError;

                Singleton<IFacebookManager,FacebookManager>.Instance.OnLoginCancelled += () =>
                {
                    EventManager.OnHideWaitingAlert(null);
                };

                // Authenticate using the device id
                AuthenticationProviderFactory.RegisterProvider(new DeviceAuthenticatonProvider());
                // Non-KakaoStory clients connect at once with the device identity; a later
                // Facebook login is handled by OnFacebookLogin instead.
                Connect();
            }

            // The rewards manager uses the same server object as the startup connection and the ad
            // manager.
            Singleton<RewardsManager>.Instance.RewardServer = DotNetMobileServer.GetInstance();


            // Parses an empty JSON object into Index on a thread-pool thread and discards the
            // result; nothing in Start waits for it.
            ThreadPool.QueueUserWorkItem((x) => {
                JsonConvert.DeserializeObject<Index>("{}");

            }, null);

            // Reset on every launch, so the lobby opens with only the all-games filter on,
            // whatever was saved in the last session.
            PlayerPrefs.SetInt("ShowFavorateGames", 0);
            PlayerPrefs.SetInt("ShowHottestGames", 0);
            PlayerPrefs.SetInt("ShowJackpotGames", 0);
            PlayerPrefs.SetInt("ShowAllGames", 1);
        }


        /// <summary>
        /// Opens the first connection with ConnectionType.ChangesDeviceId, building the server's
        /// dynamic endpoint controllers and delivering the startup response to OnStartupComplete.
        /// </summary>
        private void Connect()
        {
            // Removing the handler makes the KakaoStory login path connect only once. On other
            // platforms Connect was never added to OnLogin, so the removal does nothing.
            Singleton<IFacebookManager,FacebookManager>.Instance.OnLogin -= Connect;

            Singleton<INetworkManager,NetworkManager>.Instance.Connect<StartUpInfo>(DotNetMobileServer.GetInstance().InitializeDynamicEndpointControllers, OnStartupComplete, ConnectionType.ChangesDeviceId);
        }

        /// <summary>
        /// Runs the network startup request without going through OnStartupComplete, so no state is
        /// applied here. The response is dropped, and only onSuccess or onFail reports the result.
        /// </summary>
        public void StartUp(Action onSuccess, Action onFail)
        {
            Singleton<INetworkManager,NetworkManager>.Instance.StartUp<StartUpInfo>((startup) =>
            {
                onSuccess();
            }, onFail);
        }


        /// <summary>
        /// OnStartupComplete runs first, so the caller's callback sees the new startup state
        /// applied, then the meter reset, in the order of the delegate combine. With no callback,
        /// only OnStartupComplete and the meter reset run.
        /// </summary>
        public void Reconnect(Action<StartUpInfo> onComplete = null)
        {
            if (onComplete == null)
                onComplete = OnStartupComplete;
            else
                onComplete = OnStartupComplete + onComplete;

            onComplete += (si) =>
            {
                ViewManager.GetInstance().GetMainView().ResetMeters();
            };

            // UpdateSlotsUserInfo marks this as a reconnect rather than the first Connect. Because
            // OnStartupComplete has already run once, only Initialize reapplies state.
            Singleton<INetworkManager,NetworkManager>.Instance.Connect<StartUpInfo>(DotNetMobileServer.GetInstance().InitializeDynamicEndpointControllers, onComplete, ConnectionType.UpdateSlotsUserInfo);
        }

        // Called by the network manager with the current server time.
        private void OnGetServerTime( DateTime serverTime )
        {
            TimedBonusManager.GetInstance().SetServerTime( serverTime );
            TreasureHuntManager.GetInstance().SetServerTime( serverTime );
            QuestManager.GetInstance().SetServerTime( serverTime );

            var manager = SlotsMetaControllers.GetInstance();
            // When the adventure controller exists it gets the time directly; otherwise the time
            // is stored on SlotsMetaControllers.ServerTime so the value is not lost.
            if (manager.AdventureController != null)
            {
                Trace.TraceInformation("SETTING SERVER TIME ON ADVENTURE CONTROLLER");
                manager.AdventureController.SetServerTime(serverTime);
            }
            else
            {
                Trace.TraceInformation("SETTING SERVER TIME ON META CONTROLLER FOR ADVENTURE CONSUMPTION");
                manager.ServerTime = serverTime;
            }
            UniversalAdManager.Instance.SetServerTime( serverTime );
        }

        /// <summary>
        /// Runs only from the first OnStartupComplete. It starts the manifest download, subscribes
        /// to config, ad, level, game-exit, subview and Facebook events, and records first-session
        /// analytics; a second run would add every subscription again.
        /// </summary>
        private void InitializeOnce(StartUpInfo startupInfo)
        {

            // We should only get called once from OnStartupComplete
            string assetRootUrl = startupInfo.AssetRootUrl.ToString();
            // Makes the root end in a single slash so the appended path segments join cleanly; a
            // root of "cdn/assets" becomes "cdn/assets/".
            if(!assetRootUrl.EndsWith("/"))
            {
                assetRootUrl += "/";
            }
                
            // A null manifest URL stays null instead of ToString being called on it.
            string assetManifestUrl = startupInfo.AssetManifestUrl == null ? null : startupInfo.AssetManifestUrl.ToString();
            // Start Updating asset manifests, so they are ready before we need them.
            StartCoroutine(LoadAssetManifest(startupInfo, assetRootUrl, assetManifestUrl));

            string assetVersionUrl = assetRootUrl + "myVEGAS_Slots_Mobile/manifest/version.txt";
            // Just the format string '{0}'.  Config will fill this in with the built specific path once it gets a fix on the target platform.
            string liteConfigUrl = assetRootUrl + "myVEGAS_Slots_Mobile/" + "liteConfig/{0}/config.bin";
            
            LiteConfigAdapter.Instance.OnConfigChange += OnConfigChange;
            // Initialize receives the version URL, the config URL template and a five-minute
            // TimeSpan. Every change it reports runs OnConfigChange, which is why the handler is
            // attached before this call.
            LiteConfigAdapter.Instance.Initialize(assetVersionUrl, liteConfigUrl, TimeSpan.FromMinutes(5));
            
            // Set up ad manager
            UniversalAdManager.Instance.Initialize(NativeBridgeManager.AppVersion(), DotNetMobileServer.GetInstance());
            // A claimed video reward shows a chips celebration lasting 2 seconds and passes the
            // chips to UpdateBalances with zeros for the other two amounts.
            UniversalAdManager.Instance.OnChipsClaimed += (chips) => 
            {
				EffectsManager.GetInstance().CreateVideoBonusCelebration(chips, "CHIPS", 2f);
				PlayerProgressManager.GetInstance().UpdateBalances(chips, 0, 0);
            };

            // On every level change, the ad manager gets the new level and the video bonus credit
            // amount, and the analytics common param "l" is set to the current level.
            EventManager.UpdatedUserLevel += (level) =>
            {
                UniversalAdManager.Instance.OnUserLevelUpdate(level, (int)PlayerProgressManager.GetInstance().levelInfo.CreditsAwardedForVideoBonus);
                Singleton<UniversalAnalyticsManager>.Instance.SetCommonParam("l", SlotsPlayerProgressManager.GetInstance().currentLevel.ToString());

            }; 
            EventManager.GameExit += UniversalAdManager.Instance.OnGameExitEvent;
			// A video ad is loaded, if allowed, only when the Home subview loads.
			EventManager.SubViewLoaded += (subView) =>
			{
				if (subView.GetSubviewName() == "Home")
				{
					UniversalAdManager.Instance.LoadVideoIfAllowed();
				}
			};
            _accountSupportCode = startupInfo.AccountSupportCode;

            Singleton<IFacebookManager,FacebookManager>.Instance.OnLogin += NotificationManager.GetInstance().RecheckSupportCode;
            Singleton<IFacebookManager,FacebookManager>.Instance.OnLogout += NotificationManager.GetInstance().RecheckSupportCode;

            //Track player initial investment in the game.
            if ( PlayerPrefs.GetInt("SessionCount") == 0 ) 
            {
                // A SessionCount of 0 marks the first session. The starting credits and loyalty
                // are written as "v:<amount>", truncated to whole numbers by the long cast, and
                // the install date is stored as a UTC file time string.
                Trace.Write(string.Format("v:{0}",((long)startupInfo.Common.Balances.Credits).ToString()), "analytics/" + TrackingCommon.Balance_InitialChips);
                Trace.Write(string.Format("v:{0}",((long)startupInfo.Common.Balances.Loyalty).ToString()), "analytics/" + TrackingCommon.Balance_InitialLP);
                PlayerPrefs.SetString("InstallDate", DateTime.Now.ToFileTimeUtc().ToString());
            }

        }

        /// <summary>
        /// Receives every startup response, both from Connect and from each Reconnect. The first
        /// response also ends the network wait timer and runs InitializeOnce; isStartupDone is set
        /// only after InitializeOnce returns, so if it throws, the next response runs it again.
        /// </summary>
        private void OnStartupComplete(StartUpInfo startupInfo)
        {
            if(isStartupDone == false)
            {
                Trace.Write("end", "perf/Bootstrap/WaitForNetwork");

                InitializeOnce(startupInfo);

                isStartupDone = true;
            }

            Initialize(startupInfo);
        }
        /// <summary>
        /// Called from OnConfigChange only while PromoManager has never initialized. Builds a
        /// kernel from the promo, utility and meta modules, binds and initializes the existing
        /// PromoManager, then asks it to set up promos; the remaining bindings happen in the
        /// callback passed to SetUpPromos. All three promo data arguments default to null and are
        /// passed through.
        /// </summary>
        private void SetUpIoC(List<LeanplumPromoBlockerData> blockerData = null, LeanplumPromoBannerData bannerData = null, LeanplumPromoStoreData storeData = null)
        {
            try
            {
                //Dependencies that are need when external modules are bound
                DorveRo.Promo.DI.PromoDependencies promoDependencies = new DorveRo.Promo.DI.PromoDependencies();
                // CreateUtilitiesModule reads the main view and the dialog manager, so those
                // singletons must exist before the first config change arrives.
                UtilityModule utilityModule = CreateUtilitiesModule();
                MetaDependencies metaDependencies = new MetaDependencies();
                //Preps Ninject by organzing all of the moudles
                INinjectModule[] moduleArray = new INinjectModule[] {promoDependencies, utilityModule, metaDependencies};
                IKernel kernel = GetNinjectKernel(moduleArray);

                // ToConstant makes the kernel return the existing singleton rather than build a
                // new PromoManager. The instance initialized here is therefore the same one
                // OnConfigChange checks.
                kernel.Bind<PromoManager>().ToConstant(PromoManager.GetInstance());
                PromoManager promoManager = kernel.Get<PromoManager>();
                promoManager.Init();

                // The DoubleXP binding, the meta controller binding and the VIP help binding wait
                // until SetUpPromos invokes this callback. The closure captures the kernel, so it
                // is still usable then.
                Action callback = () =>
                {
                    // Also bound to an existing singleton; SubscribeToEvents is called each time
                    // this callback runs.
                    kernel.Bind<DorveRo.Meta.DoubleXP.DoubleXPController>().ToConstant(Singleton<DorveRo.Meta.DoubleXP.DoubleXPController>.Instance);
                    DorveRo.Meta.DoubleXP.DoubleXPController doubleXpController =kernel.Get<DorveRo.Meta.DoubleXP.DoubleXPController>();
                    doubleXpController.SubscribeToEvents();

                    kernel.Bind<SlotsMetaControllers>().ToConstant(SlotsMetaControllers.GetInstance());
                    SlotsMetaControllers controllers = kernel.Get<SlotsMetaControllers>();
                    if(controllers.AdventureController != null)
                    {
                        Trace.TraceInformation("Has injected AdventureController in SlotsMetaControllers");
                    }

                    // The help singleton is bound into the kernel only if VIP is enabled when the
                    // callback runs; the Get that follows just logs whether the binding resolves.
                    if (controllers.VIPIsEnabled)
                    {
                        IHelpshift shift = Singleton<IHelpshift, HelpshiftManager>.Instance;
                        kernel.Bind<IHelpshift>().ToConstant(shift).InSingletonScope();

                        IHelpshift testShift = kernel.Get<IHelpshift>();
                        if(testShift != null)
                        {
                            Trace.TraceInformation("Help shift has VIP injected");
                        }
                    }
                    return;
                };
                promoManager.SetUpPromos(callback, blockerData, bannerData, storeData);
            }
            catch(Exception exception)
            {
                // Logs a fixed message and rethrows. The failure still reaches OnConfigChange and
                // ends that method, so isConfigReady is not set.
                string error = "Problem setting up Ninject and IoC, Bootstrap.cs >> SetUpIoC()";
                Trace.TraceError(error);
                throw exception;
            }
        }

        /// <summary>
        /// Gathers the view, main view, dialog, analytics and progress singletons into a
        /// UtilityModule so the kernel can inject them; GetComponent returns null if the main view
        /// object has no MainView component.
        /// </summary>
        private UtilityModule CreateUtilitiesModule()
        {
            IViewManager viewManager = ViewManager.GetInstance();
            IMainView mainView = viewManager.GetMainView().GetComponent<MainView>();
            IDialogManager dialogManager = DialogManager.GetInstance();
            IUniversalAnalyticsManager uniAnalytics = Singleton<UniversalAnalyticsManager>.Instance;
            IPlayerProgressManager playerProgressManager = PlayerProgressManager.GetInstance();
            UtilityModule utilityModule = new UtilityModule(viewManager, mainView, dialogManager, uniAnalytics, playerProgressManager);
            return utilityModule;
        }

        private IKernel GetNinjectKernel(INinjectModule[] modules)
        {
            // LoadExtensions false keeps Ninject from scanning for extension assemblies, and
            // reflection-based injection avoids generating code at runtime. A new kernel is
            // created on each call.
            IKernel ninject = new StandardKernel(new Ninject.NinjectSettings{ LoadExtensions = false, UseReflectionBasedInjection = true }, modules);
            return ninject;
        }

        /// <summary>
        /// Applies one startup response to the client and runs on every connect and reconnect. It
        /// updates bonus timers, treasure hunt, ads, player progress, analytics params, unlocks,
        /// jackpots, journey, the purchase and DoubleXP controllers, and adventure and VIP state,
        /// and fires the common DTO events last.
        /// </summary>
        private void Initialize(StartUpInfo startupInfo)
        {
            bool isInVip = startupInfo.IsInVip;
            Trace.TraceInformation("Player is in VIP group ? {0}", isInVip);

            if(isInVip)
            {
                // Only logs; the VIP activation itself happens near the end of this method.
                if(SlotsMetaControllers.GetInstance().VIP == null || (SlotsMetaControllers.GetInstance().VIP != null && !SlotsMetaControllers.GetInstance().VIP.IsInitialized))
                {
                    Trace.TraceInformation("VIP NEEDS TO BE ACTIVATED AND INTIALIZED");
                }
            }

            // Uses the level and balances from this response, so it runs again on every reconnect.
            InitializeLeanplum(startupInfo);

            EventController.TriggerEvent("GiftingEnabledFlag", startupInfo.IsPurchaseGiftingEnabled); 

            TimedBonusManager timedBonusManager = TimedBonusManager.GetInstance();
            timedBonusManager.SetDailyBonus( startupInfo.NextDailyBonusWheelAt );
            timedBonusManager.SetHourlyBonus( startupInfo.NextHourlyBonusCollectAt );
            timedBonusManager.SetVideoAdBonus( startupInfo.NextVideoBonusCollectAt );
            timedBonusManager.SetUnclaimedDailyBonus( startupInfo.HasUnclaimedDailyBonusResult );

            if ( startupInfo.TreasureStartupInfo != null ) 
            {
                TreasureHuntManager.GetInstance().SetTreasureHunt( startupInfo.TreasureStartupInfo );
            }

            UniversalAdManager.Instance.SetUserCanHaveVideoAd((bool)startupInfo.CanHaveVideoAd);

            SlotsPlayerProgressManager progressManager = SlotsPlayerProgressManager.GetInstance();
            // Each balance update reports the current balances to analytics through
            // SetBalancesForAnalytic.
            progressManager.OnBalanceUpdate += SetBalancesForAnalytic;
            progressManager.Init(startupInfo.SessionId, startupInfo.AccountId, startupInfo.AccountSupportCode, startupInfo.Promos.ToList(), 
                startupInfo.StripUnlocked, startupInfo.RatingBonusCollected, startupInfo.LevelInfo, startupInfo.VipValue);

            UniversalAnalyticsManager contAnalytics = Singleton<UniversalAnalyticsManager>.Instance;
            contAnalytics.Kontagent_SetParam("session_id", startupInfo.SessionId);
            contAnalytics.Kontagent_SetParam("mv_id", startupInfo.AccountId);
            // Each promo becomes its own analytics parameter, keyed by promo id, with the promo
            // group as its value.
            foreach(DorveRo.Network.Models.Promo promo in startupInfo.Promos)
            {
                contAnalytics.Kontagent_SetParam(promo.Id, promo.Group);
            }

            // Both the summary and its active challenge must be present before the challenge is
            // applied.
            if (startupInfo.JourneySummary != null && startupInfo.JourneySummary.ActiveChallenge != null)
            {
                SlotsPlayerProgressManager.GetInstance().SetActiveChallengeOnStarup(startupInfo.JourneySummary.ActiveChallenge);
            }


            GameManager.GetInstance().SetUnlockables( startupInfo.Unlockables );
            SlotsMetaControllers.GetInstance().SlotsProgressiveController.setProgressiveData( startupInfo.Jackpots3, true );

            JourneyManager.GetInstance().setInfoModel(startupInfo.JourneySummary);
            // Raising the level event runs the handlers InitializeOnce added, so the ad manager
            // and the "l" analytics param get the level from this response.
            EventManager.OnUpdatedUserLevel(startupInfo.LevelInfo.Level);

            // Called for its effect only; the result is not used.
            SlotsTutorialManager.GetInstance();

            // Starts default single purchase delay timer
            var singlePurchaseController = Singleton<SinglePurchasePackController>.Instance;
            singlePurchaseController.Setup(PlayerProgressManager.GetInstance().promos);

            // DoubleXP is set up here and again in LoadAssetManifest after the manifest loads,
            // each time with the promos and the experience multiplier end time.
            Singleton<DorveRo.Meta.DoubleXP.DoubleXPController>.Instance.Setup(PlayerProgressManager.GetInstance().promos, startupInfo.ExperienceMultiplierUntil);

            SlotsMetaControllers controllers = SlotsMetaControllers.GetInstance();

            // The adventure timer starts only if the controller exists and has not initialized;
            // otherwise only the stored AdventureStartUp changes.
            if(startupInfo.AdventureStartup != null)
            {
                controllers.AdventureStartUp = startupInfo.AdventureStartup;
                if(controllers.AdventureController != null && controllers.AdventureController.HasInitialized == false)
                    controllers.AdventureController.StartAdventureTime(controllers.AdventureStartUp);
            }

            ////VIP
            if(isInVip && controllers != null)
            {
                controllers.VIPIsEnabled = isInVip;
                if(controllers.VIP != null)
                {

                    // A VIP controller that is already initialized or active only completes
                    // reinitialization; any other controller is initialized with VIP enabled.
                    if(controllers.VIP.IsInitialized || controllers.VIP.IsActive)
                    {

                        controllers.VIP.TriggerReinitializationCompletion();

                    }
                    else
                    {
                        controllers.VIP.Init(controllers.VIPIsEnabled, true);

                    }

                }
            }
            else if(!isInVip && controllers != null)
            {
                // Leaving VIP turns the flag off and disposes any existing VIP controller.
                controllers.VIPIsEnabled = isInVip;
                if(controllers.VIP != null)
                {
                    controllers.DisposeVIPController();
                }
            }
            Singleton<IFacebookManager, FacebookManager>.Instance.UpdateGroup();

			// Runs last, after every manager above has taken this response.
			TriggerCommonDtoEvents.TriggerAllEvents(startupInfo.Common);
        }

        /// <summary>
        /// Builds user attributes from this response, casting the level and balances to long, and
        /// passes them to the manager's Init along with the config ids and the support code.
        /// </summary>
        private void InitializeLeanplum(StartUpInfo startupInfo)
        {
            Dictionary<LeanplumManager.UserAttribute, object> userAttributes = new Dictionary<LeanplumManager.UserAttribute, object>
            {
                { LeanplumManager.UserAttribute.UserLevel, (long)startupInfo.LevelInfo.Level },
                { LeanplumManager.UserAttribute.CreditsBalance, (long)startupInfo.Common.Balances.Credits },
                { LeanplumManager.UserAttribute.LoyaltyBalance, (long)startupInfo.Common.Balances.Loyalty }
            };

            Singleton<LeanplumManager>.Instance.Init(ConfigManager.Config.LEANPLUM_USE_PRODUCTION_VALUES,
                                                    ConfigManager.Config.LEANPLUM_APP_ID,
                                                    ConfigManager.Config.LEANPLUM_ACCESS_KEY,
                                                    ConfigManager.Config.LEANPLUM_GCM_SENDER_ID,
                                                    startupInfo.AccountSupportCode,
                                                    userAttributes);
        }

        /// <summary>
        /// Runs for each remote config update. It first enforces the platform's minimum app
        /// version: if an upgrade is required, it shows the upgrade prompt and returns, so nothing
        /// below runs and isConfigReady stays unset. Otherwise it loads the ad config, sets up or
        /// updates promos, then coupons, notifications, game unlock levels and config key values,
        /// and finally sets isConfigReady.
        /// </summary>
        private void OnConfigChange(SlotsDataModel datamodel)
        {
                //////////// Version check
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {

                    // IsUpgradeRequired compares the running app version with the minimum from
                    // config; iOS uses its own minimum version and ad config.
                    if (VersionUtility.IsUpgradeRequired(NativeBridgeManager.AppVersion(), datamodel.IOSMinVersion))
                    {
                        NetworkEventHandler.GetInstance().ShowUpgradeRequired();
                        return;
                    }
                    else
                    {
                        // Load ad config
                        LoadAdConfig(datamodel.IOSAdConfig);
                    }
                }
                else if (Application.platform == RuntimePlatform.Android)
                {

                    if (VersionUtility.IsUpgradeRequired(NativeBridgeManager.AppVersion(), datamodel.AndroidMinVersion))
                    {
                        NetworkEventHandler.GetInstance().ShowUpgradeRequired();
                        return;
                    }
                    else
                    {
                        // Load ad config
                        LoadAdConfig(datamodel.AndroidAdConfig);
                    }

                }
                else
                {
                    // Other platforms, such as the editor, are checked against the Android minimum
                    // and load no ad config.
                    if (VersionUtility.IsUpgradeRequired(NativeBridgeManager.AppVersion(), datamodel.AndroidMinVersion))
                    {
                        NetworkEventHandler.GetInstance().ShowUpgradeRequired();
                        return;
                    }
                }

			PromoManager promoManager = PromoManager.GetInstance();

            // The first config after launch builds the IoC setup; later configs only refresh the
            // promo factories, and a failure there is logged without stopping the rest.
            if(promoManager != null && promoManager.HasInitializedOnce)
            {
                try
				{
					promoManager.UpdatePromoFactories(datamodel.PromosConfig);
				}
				catch(Exception ex)
				{
					Trace.TraceError("Unable to update promo factories: {0}", ex);
				}
            }
            else if(promoManager != null && (promoManager.HasInitializedOnce) == false)
            {
                SetUpIoC();
            }
            else
            {
                Trace.TraceWarning("PromoManager null ?? {0}", promoManager == null);
            }
            
			// Not wrapped in a try. An exception here, or in LoadKeyValues below, ends the method
			// before isConfigReady is set.
			CouponManager.GetInstance().Init(datamodel);
            
			// Each of the next two steps has its own try, so a failure in one still lets the other
			// and the remaining steps run.
			try
			{
				NotificationManager.GetInstance().Init(ConfigManager.Config.OTHERLEVELS_ENABLED, ConfigManager.Config.HELPSHIFT_ENABLED, _accountSupportCode, datamodel);
			}
			catch(Exception ex)
			{
				Trace.TraceError("Unable to initialize notifications: {0}", ex);
			}

			try
			{
				// Maps each game card to a pair of game id and unlock level. The query is deferred
				// and is evaluated inside UpdateLockedGameLevels, still within this try.
				var unlockables = from gamecardconfig in datamodel.GameCards()
					select new KeyValuePair<string, int>(gamecardconfig.GameId, gamecardconfig.UnlockLevel);
				SlotsPlayerProgressManager.GetInstance().UpdateLockedGameLevels(unlockables);
			}
			catch(Exception ex)
			{
				Trace.TraceError("Unable to update game unlocks: {0}", ex);
			}

			ConfigManager.Config.LoadKeyValues(datamodel);

			// The flag GoToMainView polls each frame.
			isConfigReady = true;

        }

        /// <summary>
        /// Copies the config's ad settings and vendor list into the ad manager's own VideoAdConfig
        /// types; with VendorsLength 3, Vendors[0] to Vendors[2] are filled from GetVendors(0) to
        /// GetVendors(2). Any exception is logged, and LoadConfigData is then not called.
        /// </summary>
        private void LoadAdConfig(DorveRo.LiteConfig.VideoAdConfig adConfig)
        {
            try
            {
                int vendorCount = adConfig.VendorsLength;
                DorveRo.Ads.VideoAdConfig config = new DorveRo.Ads.VideoAdConfig
                {
                    TotalDailyCap = adConfig.TotalDailyCap,
                    GraceWaitSecs = adConfig.GraceWaitSecs,
                    Vendors = new DorveRo.Ads.VideoAdVendor[vendorCount]
                };
                for (int i = 0 ; i < vendorCount ; i++)
                {
                    DorveRo.LiteConfig.VideoAdVendor vendor = adConfig.GetVendors(i);
                    config.Vendors[i] = new DorveRo.Ads.VideoAdVendor
                    {
                        Name = vendor.Name,
                        Priority = vendor.Priority,
                        Weight = vendor.Weight,
                        Cap = vendor.Cap
                    };
                }
                UniversalAdManager.Instance.LoadConfigData(config);
            }
            catch ( Exception ex )
            {
                Trace.TraceError("Unable to load ad config: {0}", ex);
            }
        }

        /// <summary>
        /// Writes the credits, experience and loyalty balances as analytics params; "F0" formats
        /// them with no decimal places.
        /// </summary>
        private void SetBalancesForAnalytic()
        {
            UniversalAnalyticsManager uniAnalytics = Singleton<UniversalAnalyticsManager>.Instance;
            SlotsPlayerProgressManager progress = SlotsPlayerProgressManager.GetInstance();
            uniAnalytics.Kontagent_SetParam("c_chip", progress.creditsBalance.ToString("F0"));
            uniAnalytics.Kontagent_SetParam("c_ex", progress.experienceBalance.ToString("F0"));
            uniAnalytics.Kontagent_SetParam("c_loy", progress.loyaltyBalance.ToString("F0"));
        }

        /// <summary>
        /// Called at the end of LoadAssetManifest, after both asset managers have the CDN manifest.
        /// Once the cached data controllers finish, it logs the load event and starts GoToMainView.
        /// </summary>
        private void InitCachedDataManager()
        {
            Trace.Write("start", "perf/CachedDataManager/Init");

            CachedDataManager.Instance.Init(DataNetworkControllers,
                ()=>
                {
                    Trace.Write("end", "perf/CachedDataManager/Init");
                    Singleton<INetworkManager,NetworkManager>.Instance.LogLoadEvent( TrackingCommon.LoadComplete );
                    StartCoroutine(GoToMainView());
                });
        }

		/// <summary>
		/// Polls isConfigReady once per frame, adding the unscaled frame time. It snaps to "Main"
		/// as soon as the flag is set or after TIMEOUT_TIME seconds, so a missing config delays the
		/// main view but never blocks it; at 30 frames per second the loop gives up after about 450
		/// frames.
		/// </summary>
		private System.Collections.IEnumerator GoToMainView()
		{
			float fTime = 0f;
			while(isConfigReady == false)
			{
				fTime += Time.unscaledDeltaTime;

				if(fTime >= Bootstrap.TIMEOUT_TIME)
				{
					break;
				}
				yield return null;
			}
			ViewManager.GetInstance().SnapToView("Main");
		}

        /// <summary>
        /// An iterator, so each enumeration creates a new game list controller and a new
        /// localization adapter, in that order.
        /// </summary>
        private IEnumerable<ICachedDataController> DataNetworkControllers
        {
            get
            {
                yield return new GameListController(Singleton<DownloadHandler,DownloadHandler>.Instance);
                yield return new LocalizationLoadAdapter();
            }
        }

        /// <summary>
        /// Adapts the localization XML download to the cached data controller interface.
        /// </summary>
        private class LocalizationLoadAdapter: ICachedDataController
        {
            public LocalizationLoadAdapter()
            {
            }

            /// <summary>
            /// Requests the XML asset, waits for its loader coroutine, and hands the bytes to
            /// LocalizationLoadController. Null bytes call onFailure if one was given; otherwise
            /// the coroutine ends quietly.
            /// </summary>
            public IEnumerator FetchData(Action onFailure = null)
            {
                string name = LocalizationLoadController.ConfigName;
                RemoteLoadManager.GetInstance().LoadAsset(name, "xml");
				var co = RemoteLoadManager.GetInstance().getLoadedAsset<byte[]>(name);
                yield return co.coroutine;
                if (co.Value != null)
                {
                    LocalizationLoadController.LoadXml(co.Value);
                }
                else if (onFailure != null)
                {
                    onFailure();
                }
            }
        }

        /// <summary>
        /// Downloads the CDN asset manifest, deserializes it from JSON, and gives it to both the
        /// bundle manager and the remote load manager before loading cached data. On a download
        /// error it logs and stops, so InitCachedDataManager and GoToMainView are not reached from
        /// this path.
        /// </summary>
        private IEnumerator LoadAssetManifest(StartUpInfo startupInfo, string assetRootUrl, string assetManifestUrl)
        {

            Trace.Write("start", "perf/AssetBundles/GetManifest");
            Trace.TraceInformation("Loading CDN bundle manifest: {0}", assetManifestUrl);
            WWW www = new WWW(assetManifestUrl);
            yield return www;
            Trace.Write("end", "perf/AssetBundles/GetManifest");
            if (www.error != null)
            {
                Trace.TraceError("Could not find AssetManifest at url[" + assetManifestUrl + "]: " + www.error);
                yield break;
            }

            Trace.Write("start", "perf/AssetBundles/DeserializeManifest");
            
            var assetManifest = Deserialize<AssetManifest>(www.bytes);

            Trace.Write("end", "perf/AssetBundles/DeserializeManifest");

            Trace.Write("start", "perf/AssetBundles/InitDependencies");

            AssetBundleManager.GetInstance().UpdateAssetManifestFromCdn(assetRootUrl, assetManifest);
            RemoteLoadManager.GetInstance().UpdateAssetManifestFromCdn(assetRootUrl, assetManifest);
            InitCachedDataManager();

            // Quest data loading and the second DoubleXP setup come after the manifest has been
            // applied.
            SlotsMetaControllers.GetInstance().SlotsQuestController.LoadData();
            Singleton<DorveRo.Meta.DoubleXP.DoubleXPController>.Instance.Setup(PlayerProgressManager.GetInstance().promos, startupInfo.ExperienceMultiplierUntil);

            Trace.Write("end", "perf/AssetBundles/InitDependencies");
        }


        /// <summary>
        /// Reads the bytes as UTF-8 JSON through a Newtonsoft serializer with default settings.
        /// </summary>
        private static T Deserialize<T>(Byte[] data)
        {
            JsonTextReader jsonReader = new JsonTextReader(new StreamReader(new MemoryStream(data), Encoding.UTF8));
            JsonSerializer serializer = new JsonSerializer();
            return serializer.Deserialize<T>(jsonReader);
        }

        private void Instance_OnAccountAssociated()
        {
            EventManager.OnHideWaitingAlert(() => DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/FacebookAlreadyPlayingDialog", null, DialogManager.DialogTagEnum.FacebookLogin));
        }

        /// <summary>
        /// Asks the server to associate the Facebook token, then decides from the credentials
        /// preview. If the preview is null or reports no associated accounts, the saved device
        /// credentials are cleared and the client reconnects; otherwise it only shows the
        /// already-playing dialog.
        /// </summary>
        private void OnFacebookLogin()
        {
            Singleton<INetworkManager,NetworkManager>.Instance.AssociateFacebookAccount<CredentialsPreview>( 
                Singleton<IFacebookManager,FacebookManager>.Instance.AccessToken,
                CredentialsRequest.MigrationStrategy_.Default,
                () =>
                {
                    bool accountsAssociated = Singleton<INetworkManager,NetworkManager>.Instance.CredentialsPreview != null && Singleton<INetworkManager,NetworkManager>.Instance.CredentialsPreview.AnyAccountsAssociated;

                    // If no accounts are associated then we are free to take over the device account
                    if (accountsAssociated == false)
                    {
                        // We don't want device authentication locking us to the devices account, so remove the saved credentials
                        DorveRo.Network.DeviceAuthenticatonProvider.ClearSavedCredentials();

                        // Reconnect runs OnStartupComplete first, so the balance here already
                        // reflects the new startup state. CreditsAwarded is then subtracted; for
                        // example, a balance of 10,000 with 500 awarded becomes 9,500.
                        Reconnect( ( startupInfo ) =>
                            {
                                if( Singleton<INetworkManager,NetworkManager>.Instance.CredentialsResponse != null )
                                {
                                    Trace.TraceInformation("First time Facebook login CreditsAwarded = {0}",(int)Singleton<INetworkManager,NetworkManager>.Instance.CredentialsResponse.CreditsAwarded);
                                    PlayerProgressManager.GetInstance().SetCreditsBalance(PlayerProgressManager.GetInstance().creditsBalance - Singleton<INetworkManager,NetworkManager>.Instance.CredentialsResponse.CreditsAwarded);
                                }

                                // Dismissing the synced dialog unlocks the view, and push
                                // notification registration follows.
                                EventManager.OnHideWaitingAlert(() => DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/FacebookDeviceSyncedDialog",(d)=> d.SetDismissedCallback(() => EventManager.OnUnlockView()), DialogManager.DialogTagEnum.FacebookLogin));

                                NativeBridgeManager.RegisterForPushNotifications();
                            }
                        );
                    }
                    else
                    {
                        EventManager.OnHideWaitingAlert(() => DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/FacebookAlreadyPlayingDialog", null, DialogManager.DialogTagEnum.FacebookLogin));
                    }
                }
           );
        }

        /// <summary>
        /// Marks Facebook as disconnected in the user attributes and reconnects. It then clears the
        /// saved reward purchase info and, once the waiting alert is hidden, dismisses all dialogs
        /// and returns to home.
        /// </summary>
        private void OnFacebookLogout()
        {
            Singleton<LeanplumManager>.Instance.SetUserAttribute(LeanplumManager.UserAttribute.FacebookConnected, false);

            Reconnect((startupInfo) =>
                {
                    Singleton<RewardsManager>.Instance.ClearUserRewardPurchaseInfoFromPlayerPrefs();
                    EventManager.OnHideWaitingAlert(() =>
                        {
                            DialogManager.GetInstance().DismissAllDialogs();
                            EventManager.OnTransitionToHome();
                        });
                });
        }

        /// <summary>
        /// Hides the waiting alert, then shows the generic error dialog with the login error text,
        /// an OK button that closes it, and the close button hidden.
        /// </summary>
        private void ShowFacebookError(string error)
        {
            EventManager.OnHideWaitingAlert(() => DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/dialogs/GenericError", (x) =>
                {
                    x.SetOkText(false, "OK");
                    x.SetTitle(false, "LOGIN ERROR");
                    x.SetMessage(false, error, null);
                    x.closeButton.SetActive(false);
                    x.SetOkCallback((z) => x.OnClose());
                }, DialogManager.DialogTagEnum.None));
        }

        /// <summary>
        /// Always returns the Google Play token, whatever the platform.
        /// </summary>
        private string AdjustAppToken
        {
            get
            {
                return (ConfigManager.Config.ADJUST_APP_TOKEN_GOOGLEPLAY);
            }
        }

        /// <summary>
        /// Picks one of four keys from two choices: production or development values, and tablet or
        /// phone. Only the production branch logs.
        /// </summary>
        private string KontagentApiKey
        {
            get
            {
                string key = null;

                if(ConfigManager.Config.KONTAGENT_USE_PRODUCTION_VALUES)
                {
                    if(Device.IsRunningOnTablet())
                    {
                        Trace.TraceInformation("Starting Kontagent Android Prod Tablet session");
                        key = ConfigManager.Config.KONTAGENT_API_KEY_PROD_ANDROID_TABLET;
                    }
                    else
                    {
                        Trace.TraceInformation("Starting Kontagent Android Prod Phone session");
                        key = ConfigManager.Config.KONTAGENT_API_KEY_PROD_ANDROID_PHONE;
                    }
                }
                else
                {
                    if(Device.IsRunningOnTablet())
                    {
                        key = ConfigManager.Config.KONTAGENT_API_KEY_DEV_ANDROID_TABLET;
                    }
                    else
                    {
                        key = ConfigManager.Config.KONTAGENT_API_KEY_DEV_ANDROID_PHONE;
                    }
                }

                return key;

            }
        }

        /// <summary>
        /// Unity calls this when the app gains or loses focus; it writes "v:1" or "v:0" to the
        /// analytics trace.
        /// </summary>
        private void OnApplicationFocus(bool focus)
        {
            Trace.Write(string.Format("v:{0}", focus ? "1" : "0"), "analytics/" + TrackingCommon.ApplicationFocusChange);
        }

        private string AnalyticsPlatform
        {
            get { return "android"; }
        }
    }
}
