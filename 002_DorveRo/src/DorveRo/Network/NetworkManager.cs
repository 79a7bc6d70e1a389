/*
 * Runs every HTTP call of the client through one FIFO queue that keeps at most one Unity WWW
 * request in flight, and drives the connect flow on top of that queue. Connect empties the queue
 * and loads the endpoint index. It then rebuilds the API controllers from the returned paths and
 * authenticates with a registered or newly registered provider. Last, it fetches startup info,
 * which swaps in a token provider and starts the heartbeat. PerformRequest is the coroutine each
 * call goes through: it enqueues the transaction, waits for it, and routes the outcome to
 * cancellation, success, or a chain of failure handlers that may raise events, retry through
 * OnNetworkError, or run the transaction's custom recovery. Progress is written out as load events
 * built from connectionSource and connectionStatus, which several failure paths update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DorveRo.Network.Models;
using Index = DorveRo.Network.Models.Index;
using DorveRo.Network.Models.Error;
using static DorveRo.Network.Models.CredentialsRequest;
using DorveRo.Network;
using System.Diagnostics;
using DorveRo.Analytics;


namespace DorveRo.Network
{
    /// <summary>
    /// Uses StartCoroutine and Awake, so it runs as a Unity component; Awake must run before any
    /// request, because the queue is created there.
    /// </summary>
    public class NetworkManager : Singleton<INetworkManager, NetworkManager>, INetworkManager
    {
        /// <summary>
        /// PlayerPrefs key counting successful connections; SetConnected(true) adds one each time.
        /// </summary>
        private const string SessionCountKey = "SessionCount";

        /// <summary>
        /// Connection state reported in every load event. Connect resets it to No_Error; startup,
        /// device info and recovery failures set it to Error; OnNetworkDelaySeen sets it to Delay.
        /// </summary>
        enum ConnectionFlowStatus
        {
            No_Error,
            Error,
            Delay
        }

        /// <summary>
        /// Transactions waiting to be sent, in order; ProcessRequestQueue dequeues one only when no
        /// WWW is in flight.
        /// </summary>
        private Queue<Transaction> RequestQueue { get; set; }
        /// <summary>
        /// Read through IsConnected; false from the start of Connect until startup info succeeds.
        /// </summary>
        private bool connected = false;
        /// <summary>
        /// Transactions whose in-flight request was abandoned by CancelActiveRequest;
        /// PerformRequest removes each one when it finishes and skips its callbacks.
        /// </summary>
        private HashSet<Transaction> cancelledTransactions = new HashSet<Transaction>();
        /// <summary>
        /// The transaction that owns ActiveRequest, kept so CancelActiveRequest can mark it.
        /// </summary>
        private Transaction activeTransaction;
        /// <summary>
        /// The single in-flight request; when it is null or done, the queue may start the next one.
        /// </summary>
        private WWW ActiveRequest { get; set; }
        /// <summary>
        /// Provider for authenticated requests unless a transaction overrides it. While it is null,
        /// an authenticated transaction at the head of the queue holds back everything behind it.
        /// </summary>
        private IAuthenticationProvider AuthenticationProvider { get; set; }
        /// <summary>
        /// Replaced on each successful startup; the old one is stopped first.
        /// </summary>
        private HeartbeatManager HeartbeatManager;
        /// <summary>
        /// Base that each request's relative Uri is resolved against; it must be set before the
        /// first request is sent.
        /// </summary>
        public Uri RootUrl { get; set; }
        
        /// <summary>
        /// Set by Connect and switched to Reconnect when recovery starts; only used in load events.
        /// </summary>
        private ConnectionType connectionSource;
        private ConnectionFlowStatus connectionStatus = ConnectionFlowStatus.No_Error;

        // Server endpoints for the API
        private Index endpointsIndex;
        /// <summary>
        /// Controllers rebuilt from the index paths on each successful index load; until then only
        /// Index exists.
        /// </summary>
        private CredentialsController Credentials;
        private DeviceInfoController DeviceInfo;
        private HeartbeatController Heartbeat;
        private IndexController Index;
        private StartupController Startup;
        private UsersController Users;
        
        /// <summary>
        /// Built by the ClientVersion setter; sent with the index request and added to the headers
        /// of every request.
        /// </summary>
        private DeviceProfile deviceProfile;

        /// <summary>
        /// Raised by FatalFailure, which is reached from null transactions, 403 responses,
        /// unrecoverable failures and RestartSession.
        /// </summary>
        public event Action OnFatalFailure;
        public event Action OnNetworkRequestStarted;
        public event Action OnNetworkRequestComplete;
        public event Action OnNetworkRestored;
        /// <summary>
        /// Listeners get a retry action, and calling it repeats the failed request. With no
        /// listener, an offline failure is only logged.
        /// </summary>
        public event Action<Action> OnNetworkError;
        public event Action OnUpgradeRequired;
        public event Action OnMultipleDeviceActivity;
        public event Action OnAccountReset;
        public event Action<DateTime> OnGetServerTime;

        /// <summary>
        /// Creates the queue before anything can enqueue; AddRequest and ProcessRequestQueue rely
        /// on it.
        /// </summary>
        void Awake()
        {
            RequestQueue = new Queue<Transaction>();
            Index = new IndexController ("index"); // At least need this controller to get started - should be a known url
        }

        /// <summary>
        /// Only changes the status reported by later load events; requests are not affected.
        /// </summary>
        public void OnNetworkDelaySeen() {
            connectionStatus = ConnectionFlowStatus.Delay;
        }
        
        /// <summary>
        /// Set this before Connect: the index request and the headers of every request read
        /// deviceProfile.
        /// </summary>
        public string ClientVersion {
            set{
                deviceProfile = AuthenticationUtils.BuildDeviceProfile( value );
            }
        }

        /// <summary>
        /// Each switch to connected increments the stored session count. PlayerPrefs.GetInt returns
        /// 0 for a missing key, so the first connection stores 1. Disconnecting leaves the count
        /// untouched.
        /// </summary>
        private void SetConnected(bool connected)
        {
            this.connected = connected;

            if (connected)
            {
                PlayerPrefs.SetInt(SessionCountKey, PlayerPrefs.GetInt(SessionCountKey) + 1);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Looks for the two errors that stop all play, and only in JSON responses; an upgrade
        /// requirement wins over activity from another device. Returning true makes PerformRequest
        /// skip the caller's failure handler and every later branch.
        /// </summary>
        private bool CheckForSessionBlockingErrors(Transaction transaction)
        {
            if (transaction.IsResponseJson())
            {
                ErrorResponse errorResponse = transaction.GetResponse<ErrorResponse>();

                if (errorResponse.UpgradeRequired)
                {
                    Trace.Write("App upgrade required! Blocking further play.", "remotelog/information");
                    if (OnUpgradeRequired != null)
                    {
                        OnUpgradeRequired();
                    }
                    return true;
                }
                else if (errorResponse.SessionAcquiredElsewhere)
                {
                    Trace.Write("Activity from another device detected! Blocking further play.", "remotelog/information");
                    if (OnMultipleDeviceActivity != null)
                    {
                        OnMultipleDeviceActivity();
                    }
                    return true;
                }
            }

            return false;
        }

        #region CredentialsPreview
        /// <summary>
        /// Two-step Facebook link. It first fetches a preview of the accounts already tied to the
        /// token and stores it in CredentialsPreview. Only when none are associated does it post
        /// the association and store CredentialsResponse. onComplete runs after either step ends,
        /// failures included, so callers tell the outcomes apart by those two properties. An
        /// offline failure retried through OnNetworkError delays onComplete until the retry
        /// settles.
        /// </summary>
        public void AssociateFacebookAccount<TCredentialsPreview>(string accessToken, MigrationStrategy_ strategy, Action onComplete = null) where TCredentialsPreview : CredentialsPreviewBase, new()
        {
            LinkAccount_GetAssociationPreviewData<TCredentialsPreview>(accessToken, 
                (TCredentialsPreview credentialsPreview) => 
                {
                    CredentialsPreview = credentialsPreview;
                    // When any account is already tied to the token, nothing is posted; the caller
                    // sees this only through CredentialsPreview.
                    if(CredentialsPreview.AnyAccountsAssociated)
                    {
                        if(onComplete != null)
                            onComplete();
                    } else 
                    {
                        LinkAccount_AssociateFacebook(accessToken, 
                                                      strategy, 
                                                      (CredentialsResponse credentialsResponse) =>
                                                      {
                                                          CredentialsResponse = credentialsResponse;
                                                          if(onComplete != null)
                                                              onComplete();
                                                      },
                                                      () =>
                                                      {
                                                          Trace.TraceError("Failed to get association account");
                                                          if(onComplete != null)
                                                              onComplete();
                                                      });
                    }
                },
                () =>
                {
                    Trace.TraceError("Failed to get association data");
                    if(onComplete != null)
                        onComplete();
                });
        }

        /// <summary>
        /// Set only by AssociateFacebookAccount after a successful association. It keeps its
        /// previous value when a later attempt stops at the preview or fails.
        /// </summary>
        public CredentialsResponse CredentialsResponse {
            get;
            private set;
        }

        public CredentialsPreviewBase CredentialsPreview
        {
            get;
            private set;
        }
        #endregion

        /// <summary>
        /// Sends hardware details read from Unity's SystemInfo, with recovery disabled. The failure
        /// handler logs, marks the flow as Error and returns false, so PerformRequest still applies
        /// its default handling, which raises FatalFailure for any server error code.
        /// </summary>
        private void UploadDeviceInfo()
        {
            StartCoroutine(PerformRequest(() =>
            {
                return DeviceInfo.PutDeviceInfo(
                    SystemInfo.deviceName,
                    SystemInfo.systemMemorySize,
                    SystemInfo.deviceModel,
                    SystemInfo.operatingSystem,
                    SystemInfo.processorType);
            },
            (Transaction transaction) =>
            {
				// The same event id is logged on success and failure; connectionStatus tells them
				// apart.
				LogLoadEvent( TrackingCommon.AppLoad_DeviceInfo );
            },
            (Transaction transaction) =>
            {
				LogLoadEvent( TrackingCommon.AppLoad_DeviceInfo );
				connectionStatus = ConnectionFlowStatus.Error ;
                return false;
            },
            allowRecovery: false));
        }

        /// <summary>
        /// Fetches startup info and, on success, finishes the connect flow. It switches to a token
        /// provider built from the returned access token, uploads device info if asked, reports
        /// server time and restarts the heartbeat. Then it calls onComplete before marking the
        /// manager connected, so IsConnected is still false inside onComplete.
        /// </summary>
        public void StartUp<TStartupInfo>(Action<TStartupInfo> onComplete, Action onFail) where TStartupInfo : StartupInfoBase, new()
        {
            // true iff in TokenAuthenticationProvider - which happens if auth has not yet completed
            if( AuthenticationProvider is TokenAuthenticationProvider ) {
                // Swaps a token provider left from an earlier startup for the registered one, so
                // the startup request uses stored credentials rather than an old token.
                AuthenticationProvider = AuthenticationProviderFactory.GetRegisteredProvider();
            }

            Device.PrintDeviceInfo();

            Trace.Write("start", "perf/Network/GetStartupInfo");
            StartCoroutine(PerformRequest(() =>
            {
                return Startup.GetStartupInfo<TStartupInfo>(
                    AuthenticationUtils.ClientPlatform
                );
            },
            (Transaction transaction) =>
            {
                Transaction<TStartupInfo> result = transaction as Transaction<TStartupInfo>;
                TStartupInfo response = result.Response;

                // From here on, authenticated requests carry this access token instead of the
                // registered credentials.
                AuthenticationProvider = new TokenAuthenticationProvider(response.AccessToken);

                LogLoadEvent( TrackingCommon.AppLoad_StartupInfo );
                // A null SendDeviceInfo counts as false.
                if (response.SendDeviceInfo.HasValue && response.SendDeviceInfo.Value)
                {
                    UploadDeviceInfo();
                }

                if(OnGetServerTime != null)
                {
                    // Falls back to the local UTC clock when the response carries no date.
                    DateTime? date = result.GetResponseDate();
                    OnGetServerTime(date.HasValue ? date.Value : DateTime.UtcNow);
                }
                
                // Stopping the old manager first keeps only one heartbeat running across
                // reconnects.
                if (HeartbeatManager != null)
                {
                    HeartbeatManager.Stop();
                }
                HeartbeatManager = new HeartbeatManager(this, Heartbeat, response.HeartbeatIntervalSeconds);
                HeartbeatManager.Start();

                Trace.Write("end", "perf/Network/GetStartupInfo");
                onComplete(response);
                SetConnected(true);
                LogLoadEvent( TrackingCommon.AppLoad_Complete );
            },
            (Transaction transaction) =>
            {
				LogLoadEvent( TrackingCommon.AppLoad_StartupInfo );
				connectionStatus = ConnectionFlowStatus.Error ;
                // Error is recorded before any branch, so load events after a failed startup
                // report it.
                StartupErrorResponse errorResponse = transaction.GetResponse<StartupErrorResponse>();
                // An account reset needs both a server error code and the flag. Returning true
                // marks the failure handled, so no fatal event or retry follows and onFail is not
                // called.
                if (transaction.ErrorCode.HasValue && errorResponse != null && errorResponse.ShouldCreateNewAccount)
                {
                    if (OnAccountReset != null)
                    {
                        OnAccountReset();
                    }
                    return true;
                }
                
                // An offline failure that can be retried leaves onFail to the outcome of the retry.
                if (onFail != null && IsNotRetriedThroughNetworkError(transaction))
                {
                    onFail();
                }
                return false;
            }));

            // Saves without waiting for the coroutine started above to finish.
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Without a CustomRecovery on the transaction, recovery fails at once; otherwise the
        /// transaction's own routine decides which callback runs.
        /// </summary>
        private void Recover(Transaction transaction, Action successCallback, Action failureCallback)
        {
            if (transaction.CustomRecovery == null)
            {
                if (failureCallback != null)
                {
                    failureCallback();
                }
                return;
            }

            transaction.CustomRecovery(successCallback, failureCallback);
        }
        
        /// <summary>
        /// Writes each load event twice: as a readable remote log line and as an analytics record
        /// under analytics/&lt;eventId&gt;. Time is milliseconds since startup truncated to an
        /// integer, so 2.5347 s becomes 2534.
        /// </summary>
        public void LogLoadEvent( TrackingCommon eventId )
        {
            string t = ((int)(Time.realtimeSinceStartup * 1000)).ToString();
            Trace.Write(string.Format( "Load Event: eventId[{0}] time[{1}] source[{2}] status[{3}]" , 
                eventId.ToString(),
                t,
                connectionSource.ToString(),
                connectionStatus.ToString()),
                "remotelog/information");
            Trace.Write(
                string.Format("st2:{0};st3:{1};v:{2}", connectionSource.ToString(), connectionStatus.ToString(), t),
                string.Format("analytics/{0}", eventId.ToString()));
        }
        
        /// <summary>
        /// First step of the connect flow, run with recovery off through whatever Index controller
        /// exists (the seeded one on the first connect). A reply without paths is only logged,
        /// which stops the flow: neither callback runs and no authentication starts. On success
        /// every controller is rebuilt from the named paths, Index included, before onIndexComplete
        /// and authentication run.
        /// </summary>
        private void LoadDynamicEndpoints<TIndex, TStartup>(Action<TIndex> onIndexComplete,
            Action<TStartup> onStartupComplete)
            where TIndex : Index, new()
            where TStartup : StartupInfoBase, new()
        {
            Trace.Write("start", "perf/Network/Index");
            StartCoroutine(PerformRequest(() =>
            {
                return Index.GetIndex(deviceProfile);
            },
            (Transaction transaction) =>
            {
                Trace.Write("end", "perf/Network/Index");
                Transaction<TIndex> result = transaction as Transaction<TIndex>;
                TIndex response = result.Response;

                if (response == null || response.Paths == null)
                {
                    Trace.Write("api/index failed to return endpoints.", "remotelog/error");
                    return;
                }
                
                 endpointsIndex = response;
                Credentials = new CredentialsController(response.GetPath("Credentials"));
                DeviceInfo = new DeviceInfoController(response.GetPath("DeviceInfo"));
                Heartbeat = new HeartbeatController(response.GetPath("Heartbeat"));
                Index = new IndexController(response.GetPath("Index"));
                Startup = new StartupController(response.GetPath("Startup"));
                Users = new UsersController(response.GetPath("Users"));
                
                onIndexComplete(response);
                Authenticate(onStartupComplete);
            },
            (Transaction transaction) =>
            {
                // Returning false leaves the failure to PerformRequest's default handling;
                // onIndexComplete is never called.
                Trace.Write("end", "perf/Network/Index");
                return false;
            },
            allowRecovery: false));
        }

        /// <summary>
        /// Second step of the connect flow. With a registered provider, startup runs at once, and a
        /// failed startup clears the saved credentials. Without one, a registration provider must
        /// exist or this throws. Its Register coroutine gets the Users controller built from the
        /// index and then runs startup with no failure handler.
        /// </summary>
        private void Authenticate<TStartup>(Action<TStartup> onStartupComplete) where TStartup : StartupInfoBase, new()
        {
            Trace.Write("start", "perf/Network/Authenticate");
            IAuthenticationProvider authProvider = AuthenticationProviderFactory.GetRegisteredProvider();
            if (authProvider != null)
            {
                Trace.Write("end", "perf/Network/Authenticate");
                AuthenticationProvider = authProvider;
                StartUp(onStartupComplete, () =>
                {
                    authProvider.ClearSavedCredentials();
                });
                return;
            }

            Trace.Write("end", "perf/Network/Authenticate");
            // Create new User attempt
            Trace.Write("start", "perf/Network/CreateAccount");
            IUserRegistrationProvider registrationProvider = AuthenticationProviderFactory.GetRegistrationProvider();
            if (registrationProvider == null)
            {
                throw new InvalidOperationException("Could not create a new authentication provider. Check the list of registered providers.");
            }
            // A registration provider that is also an authentication provider is installed before
            // Register starts, so authenticated requests queued during registration can be sent.
            authProvider = registrationProvider as IAuthenticationProvider;
            if (authProvider != null) {
                AuthenticationProvider = authProvider;
            }
            StartCoroutine(registrationProvider.Register(Users, () =>
            {
				LogLoadEvent( TrackingCommon.AppLoad_Authenticate );
                Trace.Write("end", "perf/Network/CreateAccount");
                StartUp(onStartupComplete, null);
            }));
        }
        
        /// <summary>
        /// Reads the index from the last successful connect; before any index has loaded,
        /// endpointsIndex is null and this throws.
        /// </summary>
        public string GetEndpoint(string game)
        {
            return endpointsIndex.GetGamesPath(game);
        }

        #region INetworkManager Impl
        public bool IsConnected { get { return connected; } }

        /// <summary>
        /// Starts a fresh connect flow. The added handler runs after the caller's onStartupComplete
        /// and closes the perf trace. The manager is marked disconnected and the queue emptied
        /// before the index request is queued, so earlier pending requests are dropped and an
        /// in-flight one is cancelled.
        /// </summary>
        public void Connect<TStartup>(Action<Network.Models.Index> onIndexComplete, Action<TStartup> onStartupComplete, ConnectionType connectionSource = ConnectionType.Reconnect) where TStartup : StartupInfoBase, new()
        {                        
            Trace.Write("start", "perf/MobileServer/Connect");
            onStartupComplete += (TStartup startupInfo) => {
                Trace.Write("end", "perf/MobileServer/Connect");
            };
            
            SetConnected(false);

            Reset();

            this.connectionSource = connectionSource;
            // Clears any Error or Delay left from an earlier attempt.
            connectionStatus = ConnectionFlowStatus.No_Error;
            LoadDynamicEndpoints(onIndexComplete, onStartupComplete);
            
            LogLoadEvent( TrackingCommon.AppLoad_Start );
        }
        
        #region Controller Method Overrides for Analytics capture
        /// <summary>
        /// Asks for the accounts tied to a Facebook token, sending credentials from a newly created
        /// device provider. failureCallback is held back for offline failures that will be retried
        /// through OnNetworkError. Returning false still leaves 403 and other server errors to
        /// PerformRequest's default handling.
        /// </summary>
        public void LinkAccount_GetAssociationPreviewData<TCredentialsPreview>(string facebookAccessToken, Action<TCredentialsPreview> successCallback, Action failureCallback) where TCredentialsPreview : CredentialsPreviewBase, new()
        {
            StartCoroutine(PerformRequest(
                () =>
                {
                    return Credentials.GetCredentialsPreview<TCredentialsPreview>(facebookAccessToken, new DeviceAuthenticatonProvider().CreateRegistered());
                },
                (Transaction transaction) =>
                {
                    Transaction<TCredentialsPreview> result = transaction as Transaction<TCredentialsPreview>;

                    successCallback(result.Response);
                },
                (Transaction transaction) =>
                {
                    if (IsNotRetriedThroughNetworkError(transaction))
                        failureCallback();
                    return false;
                },
                allowRecovery: false ));
        }
        
        /// <summary>
        /// Recovery is allowed here by default, and failureCallback runs on every failed attempt,
        /// including offline failures that are retried afterwards.
        /// </summary>
        public void LinkAccount_AssociateEmailPassword(string emailAddress, string password, Action successCallback, Action failureCallback)
        {
            StartCoroutine(PerformRequest(
                () =>
                {
                    return Credentials.PostCredentials(emailAddress, password);
                },
                (Transaction transaction) =>
                {
                    successCallback();
                },
                (Transaction transaction) =>
                {
                    failureCallback();
                    return false;
                }));
        }
        
        /// <summary>
        /// Like the preview call: no recovery, and the failure callback is skipped while an
        /// OnNetworkError retry is pending.
        /// </summary>
        public void LinkAccount_AssociateFacebook(string facebookAccessToken, MigrationStrategy_ migrationStrategy, Action<CredentialsResponse> successCallback, Action failureCallback)
        {
            StartCoroutine(PerformRequest(
                () =>
                {
                    return Credentials.PostCredentials(facebookAccessToken, migrationStrategy, new DeviceAuthenticatonProvider().CreateRegistered());
                },
                (Transaction transaction) =>
                {
                    Transaction<CredentialsResponse> result = transaction as Transaction<CredentialsResponse>;
                    
                    successCallback(result.Response);
                },
                (Transaction transaction) =>
                {
                    if (IsNotRetriedThroughNetworkError(transaction))
                        failureCallback();
                    return false;
                },
                allowRecovery: false ));
        }
        #endregion
        #endregion

        /// <summary>
        /// Coroutine that every request goes through; getTransactionCallback is kept so retries can
        /// build a fresh transaction. After the transaction finishes, the outcome is checked in
        /// order: user cancellation, success, session-blocking errors, the caller's failureCallback
        /// (true means handled), 403, no error code, then any other code. emitsFatalFailure affects
        /// the 403 and last branches; allowRecovery affects the last branch and is passed on to an
        /// offline retry.
        /// </summary>
        public IEnumerator PerformRequest(Func<Transaction> getTransactionCallback, Action<Transaction> successCallback, Func<Transaction, bool> failureCallback, bool allowRecovery = true, bool emitsFatalFailure = true)
        {
            Transaction transaction = getTransactionCallback();
            if (transaction == null)
            {
                // A null transaction is treated as fatal and nothing is queued.
                FatalFailure();
                Trace.Write("getTransactionCallback must return a valid transaction. Instead it returned null.", "getTransactionCallback");
                yield break;
            }
            if (OnNetworkRequestStarted != null)
            {
                OnNetworkRequestStarted();
            }
            string authenticationType = transaction.IsAuthenticationRequired ? "Authenticated" : "Unauthenticated";

            // If another request is in flight, this one waits in the queue until an earlier
            // request succeeds and restarts queue processing.
            AddRequest(transaction);
            
            yield return StartCoroutine(transaction.Await());
            
            // A transaction abandoned by CancelActiveRequest is dropped when it finishes. No
            // callbacks run for it, and other requests are unaffected.
            if (cancelledTransactions.Remove(transaction))
            {
                Trace.Write(authenticationType + " transaction[" + transaction.RequestBuilder.Uri + "] was cancelled by user", "remotelog/error");
            }
            else if (transaction.Success)
            {
                if (OnNetworkRequestComplete != null)
                {
                    OnNetworkRequestComplete();
                }

                // Only successful completions advance the queue here; after a failure, waiting
                // requests start on the next AddRequest.
                ProcessRequestQueue();

                if (transaction.IsAuthenticationRequired && HeartbeatManager != null)
                {
                    // On (almost) all authenticated requests, reset the Heartbeat 
                    // (because requests use the same session as Heartbeat, 
                    // so the server should be happy to know that Heartbeat doesn't need to check in for a bit)
                    HeartbeatManager.ResetHeartbeat();
                }

                if (successCallback != null)
                {
                    try
                    {
                        // An exception from the callback is logged with the request Uri and
                        // rethrown, which ends this coroutine.
                        successCallback(transaction);
                    }
                    catch (Exception e)
                    {
                        Trace.Write("Exception in response successCallback for transaction[" + transaction.RequestBuilder.Uri + 
                            "]: stacktrace[" + e.StackTrace + "]", "remotelog/error");
                        throw e;
                    }
                }
            }
            else
            {
                if (OnNetworkRequestComplete != null)
                {
                    OnNetworkRequestComplete();
                }

                // Session-blocking errors are checked before the caller's handler, so that handler
                // does not run for them.
                if (CheckForSessionBlockingErrors(transaction))
                {
                    // Session-blocking error; do nothing until user restarts app
                }
                else if (failureCallback(transaction))
                {
                    // Custom error handling; do nothing
                }
                else if (transaction.ErrorCode == 403 && transaction.ErrorCode.HasValue)
                {
                    Trace.Write(authenticationType + " transaction[" + transaction.RequestBuilder.Uri + "] failed with FORBIDDEN errorCode["
                        + transaction.ErrorCode + "]", "remotelog/error");

                    if (emitsFatalFailure)
                    {
                        FatalFailure();
                    }
                }
                else if (!transaction.ErrorCode.HasValue)
                {
                    Trace.Write(authenticationType + " transaction[" + transaction.RequestBuilder.Uri 
                        + "] failed with no errorCode. Internet may not be reachable.", "remotelog/error");
                    
                    if (OnNetworkError != null)
                    {
                        OnNetworkError(() =>
                        {
                            StartCoroutine(PerformRequest(
                                getTransactionCallback,
                                (Transaction t) =>
                                {
                                    if (OnNetworkRestored != null)
                                    {
                                        OnNetworkRestored();
                                    }
                                    
                                    try
                                    {
                                        successCallback(t);
                                    }
                                    catch (Exception e)
                                    {
                                        Trace.Write("Exception in response successCallback for transaction[" + transaction.RequestBuilder.Uri + 
                                            "]: stacktrace[" + e.StackTrace + "]", "remotelog/error");
                                        throw e;
                                    }
                                },
                                (Transaction t) => 
                                {
                                    try
                                    {
                                        return failureCallback(t);
                                    }
                                    catch (Exception e)
                                    {
                                        Trace.Write("Exception in response failureCallback for transaction[" + transaction.RequestBuilder.Uri + 
                                            "]: stacktrace[" + e.StackTrace + "]", "remotelog/error");
                                        throw e;
                                    }
                                },
                                allowRecovery: allowRecovery
                            ));
                        });
                    }
                }
                else
                {
                    // Recovery needs the caller's permission, a CustomRecovery and no other queued
                    // requests. Example: allowRecovery true with CustomRecovery set but two
                    // requests waiting gives false. The failure is then logged, and FatalFailure
                    // fires only if emitsFatalFailure is true.
                    allowRecovery &= transaction.CustomRecovery != null && IsQueueEmpty();
                    // With an empty queue the fatal event is forced, even when the caller passed
                    // false.
                    if (IsQueueEmpty())
                    {
                        emitsFatalFailure = true;
                    }

                    if (allowRecovery)
                    {
                        // Recovery is reported as a reconnect that hit an error and logged as a
                        // new load start.
                        connectionSource = ConnectionType.Reconnect;
                        connectionStatus = ConnectionFlowStatus.Error ;
                        LogLoadEvent( TrackingCommon.AppLoad_Start );

                        Trace.Write("Attempting to recover from " + authenticationType + " transaction[" + transaction.RequestBuilder.Uri
                            + "] failure: errorCode[" + transaction.ErrorCode + "]", "remotelog/error");
                        Recover(transaction,
                            () =>
                            {
                                Trace.Write(authenticationType + " transaction[" + transaction.RequestBuilder.Uri
                                    + "] failure recovery complete", "remotelog/error");
                                // The retry after recovery passes allowRecovery as false, so a
                                // second failure cannot start recovery again.
                                StartCoroutine(PerformRequest(
                                    getTransactionCallback,
                                    (Transaction t) =>
                                    {
                                        if (OnNetworkRestored != null)
                                        {
                                            OnNetworkRestored();
                                        }

                                        try
                                        {
                                            successCallback(t);
                                        }
                                        catch (Exception e)
                                        {
                                            Trace.Write("Exception in response successCallback for transaction[" + transaction.RequestBuilder.Uri + 
                                                "]: stacktrace[" + e.StackTrace + "]", "remotelog/error");
                                            throw e;
                                        }
                                    },
                                    (Transaction t) =>
                                    {
                                        try
                                        {
                                            return failureCallback(t);
                                        }
                                        catch (Exception e)
                                        {
                                            Trace.Write("Exception in response failureCallback for transaction[" + transaction.RequestBuilder.Uri + 
                                                "]: stacktrace[" + e.StackTrace + "]", "remotelog/error");
                                            throw e;
                                        }
                                    },
                                    allowRecovery: false
                                ));
                            },
                            failureCallback: () =>
                                {
                                    // A failed recovery only writes a log entry here; this method
                                    // raises no event for it.
                                    Trace.Write(authenticationType + " transaction[" + transaction.RequestBuilder.Uri + 
                                    "] recovery failure: FatalFailureEvent will perform reconnect", "remotelog/error");
                                }
                        );
                    }
                    else
                    {
                        Trace.Write(authenticationType + " transaction[" + transaction.RequestBuilder.Uri +
                            "] failed: errorCode[" + transaction.ErrorCode + "] allowRecovery[" + allowRecovery + "].", "remotelog/error");
                        
                        if (emitsFatalFailure)
                        {
                            FatalFailure();
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Raises the same event as a fatal failure, so its listeners handle both alike.
        /// </summary>
        public void RestartSession()
        {
            FatalFailure();
        }

        /// <summary>
        /// Raises OnNetworkRestored without sending any request.
        /// </summary>
        public void RestoreNetwork()
		{
            if (OnNetworkRestored != null)
            {
                OnNetworkRestored();
            }
        }

        private void FatalFailure()
        {
            if (OnFatalFailure != null)
            {
                OnFatalFailure();
            }
        }
        
        #region Request Queue
        /// <summary>
        /// Public entry that queues a transaction and tries to start it at once; PerformRequest
        /// uses it too.
        /// </summary>
        public void AddRequest(Transaction transaction)
        {
            RequestQueue.Enqueue(transaction);
            
            ProcessRequestQueue();
        }

        /// <summary>
        /// Only an unfinished request is cancelled. Its transaction is marked so PerformRequest
        /// drops the result. Clearing ActiveRequest lets ProcessRequestQueue start the next request
        /// without waiting for it.
        /// </summary>
        private void CancelActiveRequest()
        {
            if (ActiveRequest != null && !ActiveRequest.isDone)
            {
                cancelledTransactions.Add(activeTransaction);
                ActiveRequest = null;
            }
        }

        /// <summary>
        /// Drops every waiting transaction and abandons the in-flight one; transactions removed
        /// from the queue here are never sent.
        /// </summary>
        public void Reset()
        {
            RequestQueue.Clear();
            
            CancelActiveRequest();
        }

        /// <summary>
        /// True when PerformRequest will not retry this failure through OnNetworkError: the server
        /// answered with an error code, or nobody listens to OnNetworkError.
        /// </summary>
        private bool IsNotRetriedThroughNetworkError(Transaction transaction)
        {
            return transaction.ErrorCode.HasValue || OnNetworkError == null;
        }

        private bool IsQueueEmpty()
        {
            return (RequestQueue.Count == 0);
        }

        /// <summary>
        /// Builds a new dictionary so the request's own headers are not modified. Provider headers
        /// and device profile headers are added, then entries with null or empty values are
        /// removed.
        /// </summary>
        private Dictionary<string, string> GetHeaders(IDictionary<string, string> headers, IAuthenticationProvider authProvider)
        {
            Dictionary<string, string> result = new Dictionary<string, string>(headers);

            //Add authentication provider headers
            if (authProvider != null)
            {
                authProvider.AddHeaders(result);
            }

            //Add device profile headers
            AuthenticationUtils.AddDeviceProfileHeaders(deviceProfile, result);

            // Each call removes at most one entry; the loop repeats until a pass finds none.
            while (RemoveEmptyHeaders(result))
            { }

            return result;
        }

        /// <summary>
        /// Removing an entry during foreach invalidates the enumerator, so this returns right after
        /// one removal. Example: with {A:"", B:"x", C:null}, two calls each remove one of A and C,
        /// and the third returns false.
        /// </summary>
        private bool RemoveEmptyHeaders(Dictionary<string, string> headers)
        {
            foreach (var header in headers)
            {
                if (string.IsNullOrEmpty(header.Value))
                {
                    headers.Remove(header.Key);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Starts the head of the queue when no request is in flight. The head is peeked first, so
        /// a transaction needing authentication stays there while no provider exists, and nothing
        /// behind it is sent until a later call.
        /// </summary>
        private void ProcessRequestQueue()
        {
            if (RequestQueue.Count == 0)
            {
                UnityEngine.Debug.LogWarning("ProcessRequestQueue: no requests to process");
                return;
            }
            if (ActiveRequest != null && !ActiveRequest.isDone)
            {
                UnityEngine.Debug.LogWarning("ProcessRequestQueue: aborting because of request in process (" + ActiveRequest.url + ")");
                return;
            }

            Transaction nextTransaction = RequestQueue.Peek();
            if (nextTransaction.IsAuthenticationRequired && AuthenticationProvider == null)
            {
                UnityEngine.Debug.LogWarning("ProcessRequestQueue: aborting because no auth provider is available yet");
                return;
            }

            Transaction transaction = RequestQueue.Dequeue();
            RequestBuilder request = transaction.RequestBuilder;
            // Resolves the request's relative Uri against RootUrl by standard relative Uri rules.
            Uri url = new Uri(RootUrl, request.Uri);
            // Example: a path /api/users becomes /api/users/; a path already ending in / is left
            // as is.
            if (transaction.UseTrailingSlash && !url.AbsolutePath.EndsWith("/"))
            {
                UriBuilder slashed = new UriBuilder(url);
                slashed.Path += "/";
                url = slashed.Uri;
            }

            request = request.ToUnityCompliant();

            // A per-transaction provider override takes priority, and unauthenticated requests get
            // no provider and so no auth headers. nextTransaction is the transaction just
            // dequeued.
            Dictionary<string, string> headers = GetHeaders(request.Headers,
                nextTransaction.IsAuthenticationRequired ? (transaction.AuthenticationProviderOverride ?? AuthenticationProvider) : null);

            // The escaping is applied to the whole URL string, and the WWW begins its request as
            // soon as it is constructed.
            ActiveRequest = new WWW(Uri.EscapeUriString(url.ToString()), request.PostData, headers);
            // Recorded together with ActiveRequest so a later cancel marks the right transaction.
            activeTransaction = transaction;

            request.OnInitiated(ActiveRequest);
        }
        #endregion
    }
}
