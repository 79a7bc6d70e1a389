/*
 * Turns network and event-manager notifications into on-screen alerts and dialogs, and watches
 * each network request for slowness. Awake binds the handlers. Each error handler stops the
 * request timer, waits for the shared waiting alert to be hidden through coHideWaitingAlert, then
 * shows a dialog whose dismissal usually restarts the session. OnNetworkRequestStart records the
 * current waiting alert and starts coStartNetworkRequestTimer, which escalates from a waiting
 * alert to a Wait-or-Restart dialog; OnNetworkRequestComplete undoes whichever stage is showing.
 * The fields waitingAlert, conErr and requestTimeoutDialog each hold the one live instance of
 * their UI element and are cleared in dismissal callbacks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using DorveRo.Network;
using DorveRo.Network.Models;
using DorveRo.Network.Models.Purchases;
using DorveRo.Slots;
using EvvaRel.Audio;

/// <summary>
/// Handlers only run once the component exists, because all subscriptions are made in Awake.
/// </summary>
public class NetworkEventHandler : MonoBehaviour
{
    /// <summary>
    /// Both intervals are measured from the same start time, so the timeout prompt appears 10
    /// seconds after the warning, not 20.
    /// </summary>
    private const float REQUEST_TIMEOUT_WARNING_INTERVAL = 10f;
    private const float REQUEST_TIMEOUT_PROMPT_INTERVAL = 20f;

    /// <summary>
    /// The placeholders are filled in ShowAssetBundleErrorAlert with the bundle name, the asset
    /// path and the account support code, in that order.
    /// </summary>
    private const string ASSET_ERROR_STR = "Error loading asset!\n\nBundle: {0}\nAsset: {1}\n\nPlease contact support with code: {2}";

    private WaitingAlert waitingAlert;
    private ConnectionErrorDialog conErr;
    /// <summary>
    /// True while coHideWaitingAlert waits for a dismissal, so later hide requests wait behind it
    /// instead of dismissing a second time.
    /// </summary>
    private bool isHidingWaitingAlert;

    /// <summary>
    /// Stops a second timer coroutine from doing any work while one is counting. It stays true
    /// after a timer run ends, so it must be cleared before a new timer can start.
    /// </summary>
    private bool networkRequestTimerActive;
    private bool networkRequestInProgress;
    /// <summary>
    /// Set only when the user picks Restart in the delay dialog, and reset at the next request
    /// start.
    /// </summary>
    private bool networkRequestCancelled;
    private bool networkRequestWarningVisible;
    private bool networkRequestTimeoutVisible;
    /// <summary>
    /// These three fields are recorded at request start. They let the Wait path rebuild the earlier
    /// alert with the same blocking state and message, and keep completion from hiding an alert the
    /// request did not create.
    /// </summary>
    private bool previousWaitingAlertWasVisible;
    private bool previousWaitingAlertWasBlocking;
    private string previousWaitingAlertMessage;
    /// <summary>
    /// Assigned in the delay dialog's ready callback; OnNetworkRequestComplete uses it to close
    /// that dialog silently.
    /// </summary>
    private Dialog requestTimeoutDialog;

    // Singleton implementation: this allows us to get the instance until this class has been loaded into scene
    private static NetworkEventHandler instance = null;

    /// <summary>
    /// The static field is assigned only here, so this returns the component created by the first
    /// call, not one added to a scene some other way.
    /// </summary>
    public static NetworkEventHandler GetInstance()
    {
        if (null == instance)
        {
            GameObject go = new GameObject("NetworkEventHandler");
            instance = go.AddComponent<NetworkEventHandler>();
        }

        return instance;
    }

    /// <summary>
    /// Bind event handlers so we can show appropriate dialogs and alerts where applicable.
    /// </summary>
    private void Awake()
    {
        // Awake runs during the AddComponent call in GetInstance, so these handlers are bound
        // before GetInstance returns.
        DorveRo.Network.INetworkManager networkManager = Singleton<INetworkManager, NetworkManager>.Instance;
        networkManager.OnAccountReset += ShowAccountResetDialog;
        networkManager.OnFatalFailure += ShowFatalFailure;
        networkManager.OnNetworkError += ShowNetworkErrorAlert;
        networkManager.OnUpgradeRequired += ShowUpgradeRequired;
        networkManager.OnMultipleDeviceActivity += ShowMultipleDeviceActivity;

        EventManager.ShowWaitingAlert += ShowWaitingAlert;
        EventManager.HideWaitingAlert += HideWaitingAlert;
        Singleton<INetworkManager, NetworkManager>.Instance.OnNetworkRequestStarted += OnNetworkRequestStart;
        Singleton<INetworkManager, NetworkManager>.Instance.OnNetworkRequestComplete += OnNetworkRequestComplete;

        // If Unity needs to resends purchase transactions during the app lifetime, lets process those
        EventManager.PendingPurchaseValidated += ProcessPendingPurchaseValidation;
        EventManager.PendingSpinPurchaseValidated += ProcessPendingSpinPurchaseValidation;
        
        EventManager.AssetBundleError += ShowAssetBundleErrorAlert;

        // Called only for its effect; the returned instance is discarded.
        StripEventHandler.GetInstance();
    }

    /// <summary>
    /// Raises the session-restart event two seconds after reconnectComplete has cleared the views
    /// and fired the home transition.
    /// </summary>
    private IEnumerator coRestartSession()
    {
        yield return new WaitForSeconds(2f);

        EventManager.OnSessionRestart();
    }

    /// <summary>
    /// Restarts the session, with optional param to force a reconnect.
    /// After the session has restarted and reconnects, you can optionally specify a callback to be executed.
    /// </summary>
    /// <param name="forceReconnect">If true, will reconnect even when a connection is already present.</param>
    /// <param name="connectFinished">This callback will be executed after the session has restarted.</param>
    private void RestartSession(bool forceReconnect, System.Action connectFinished = null)
    {
        // Runs either as the reconnect callback or directly with a null StartUpInfo. Because the
        // restart event is delayed by coRestartSession, connectFinished runs before listeners see
        // OnSessionRestart.
        System.Action<StartUpInfo> reconnectComplete = delegate(StartUpInfo startup)
        {
            ViewManager.GetInstance().GetMainController().ClearSubViewStack();
            Trace.TraceInformation("Restarted the Session");
            EventManager.OnTransitionToHome();
            StartCoroutine(coRestartSession());
            if (connectFinished != null)
            {
                connectFinished();
            }
        };

        // With forceReconnect true, as every dialog dismissal in this class passes, a reconnect
        // happens even while connected. With false and a live connection, the home transition runs
        // at once with no StartUpInfo.
        if (forceReconnect || !Singleton<INetworkManager, NetworkManager>.Instance.IsConnected)
        {
            Bootstrap.Instance.Reconnect(reconnectComplete);
        }
        else
        {
            reconnectComplete(null);
        }
    }

    /// <summary>
    /// Passing true to StopNetworkRequestTimer also raises the network-paused event. The dialog
    /// appears only after any waiting alert is gone, and OK forces a reconnect.
    /// </summary>
    private void ShowFatalFailure()
    {
        StopNetworkRequestTimer(true);

        HideWaitingAlert(delegate ()
        {
            // Stop all sounds
            SoundManager.GetInstance().StopAllLoopingSoundEffects();

            DialogManager.GetInstance().ShowDialog(false, "CONNECTION ERROR", "We can't connect you to our servers right now.\n\nTap OK to try again.", null, -1f, false, 1f, null, "OK", null, null, true, true, DialogManager.DialogTagEnum.None,
                delegate (Dialog fatalFailureDialog)
                {
                    fatalFailureDialog.useUILayer = true;
                    fatalFailureDialog.SetDismissedCallback(delegate()
                    {
                        RestartSession(true);
                    });
                }
            );
        });
    }

    /// <summary>
    /// Follows the same path as ShowFatalFailure: pause the network, hide the alert, show the
    /// dialog, and force a reconnect on dismissal.
    /// </summary>
    private void ShowSeriousServerError()
    {
        StopNetworkRequestTimer(true);

        HideWaitingAlert(delegate ()
        {
            // Stop all sounds
            SoundManager.GetInstance().StopAllLoopingSoundEffects();

            DialogManager.GetInstance().ShowDialog(false, "SERIOUS SERVER ERROR", "We Have encountered a 500 error, report this issue as it may have lasting consequnces.", null, -1f, false, 1f, null, "OK", null, null, true, true, DialogManager.DialogTagEnum.None,
                delegate (Dialog fatalFailureDialog)
                {
                    fatalFailureDialog.useUILayer = true;
                    fatalFailureDialog.SetDismissedCallback(delegate ()
                    {
                        RestartSession(true);
                    });
                }
            );
        });
    }

    /// <summary>
    /// The extra log and the timer stop happen even when shouldShowDialog is false; in that case no
    /// alert is hidden and no dialog appears.
    /// </summary>
    private void ShowAssetBundleErrorAlert(string bundle, string assetPath, string extraLog, bool shouldShowDialog = true)
    {
        if (!string.IsNullOrEmpty(extraLog))
        {
            Trace.TraceError(extraLog);
        }

        StopNetworkRequestTimer(true);
    
        if (shouldShowDialog)
        {
            HideWaitingAlert(delegate ()
            {
                // Stop all sounds
                SoundManager.GetInstance().StopAllLoopingSoundEffects();

                // Suppresses stacking: when the active dialog's title text is exactly the same
                // title, a second asset error returns without showing another dialog.
                Dialog activeDialog = DialogManager.GetInstance().activeDialog;
                if (activeDialog != null)
                {
                    string activeDialogTitle = activeDialog.titleText.GetComponent<tk2dTextMesh>().text;
                    if (activeDialogTitle == "ASSET ERROR")
                    {
                        return;
                    }
                }

                DialogManager.GetInstance().ShowDialog(false, "ASSET ERROR", string.Format(ASSET_ERROR_STR, bundle, assetPath, PlayerProgressManager.GetInstance().accountSupportCode), null, -1f, false, 1f, null, "Try Again", null, null, true, true, DialogManager.DialogTagEnum.None,
                    delegate (Dialog assetBundleErrorDialog)
                    {
                        // Change Message Font Size
                        Transform messageTransform = assetBundleErrorDialog.transform.Find("Body/NP-messageText");

                        if (messageTransform != null)
                        {
                            tk2dTextMesh message = messageTransform.GetComponent<tk2dTextMesh>();

                            if (message != null)
                            {
                                message.scale = new Vector3(0.7f, 0.7f, 1f);
                            }
                        }

                        assetBundleErrorDialog.useUILayer = true;
                        assetBundleErrorDialog.SetDismissedCallback(delegate ()
                        {
                            RestartSession(true);
                        });
                    }
                );
            });
        }
    }

    /// <summary>
    /// conErr acts as a guard. While a connection-error dialog is showing, later network errors
    /// only stop the timer, and the retry action captured by the first dialog is the one kept.
    /// </summary>
    private void ShowNetworkErrorAlert(System.Action networkAction)
    {
        StopNetworkRequestTimer(true);

        if (conErr == null)
        {
            HideWaitingAlert(delegate ()
            {
                // Stop all sounds
                SoundManager.GetInstance().StopAllLoopingSoundEffects();

                DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/ConnectionErrorDialog", delegate (Dialog dialog)
                {
                    conErr = (ConnectionErrorDialog)dialog;
                    conErr.useUILayer = true;
                    // Retry invokes the action supplied with the error; a null action makes Retry
                    // do nothing beyond closing the dialog.
                    conErr.retryAction = delegate ()
                    {
                        if (networkAction != null)
                        {
                            networkAction();
                        }
                    };

                    // Clearing conErr on dismissal lets the next network error show a fresh
                    // dialog.
                    conErr.SetDismissedCallback(delegate ()
                    {
                        conErr = null;
                    });
                });
            });
        }
    }

    /// <summary>
    /// The dialog content comes from the bundle prefab. The ready callback is empty, so no
    /// dismissal behaviour is attached here.
    /// </summary>
    public void ShowAccountResetDialog()
    {
        StopNetworkRequestTimer(true);

        HideWaitingAlert(delegate ()
        {
            DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/AccountResetDialog", delegate (Dialog dialog)
            {
            });
        });
    }

    /// <summary>
    /// Dismissing the dialog opens the store address from the config and then quits the
    /// application.
    /// </summary>
    public void ShowUpgradeRequired()
    {
        StopNetworkRequestTimer(true);

        HideWaitingAlert(delegate ()
        {
            // Stop all sounds
            SoundManager.GetInstance().StopAllLoopingSoundEffects();

            DialogManager.GetInstance().ShowDialog(false, "NEW VERSION", "A new version of myVEGAS is available!\n\nYou must update to continue playing.", null, 1100f, true, 1f, null, "Update", null, null, true, false, DialogManager.DialogTagEnum.None,
                delegate (Dialog upgradeRequiredDialog)
                {
                    upgradeRequiredDialog.useUILayer = true;
                    upgradeRequiredDialog.SetDismissedCallback(delegate ()
                    {
                        Application.OpenURL(ConfigManager.Config.AppStoreURL);

                        Application.Quit();
                    });
                }
            );
        });
    }

    /// <summary>
    /// Unlike the other error dialogs, this one does not set useUILayer. Dismissal forces a
    /// reconnect.
    /// </summary>
    private void ShowMultipleDeviceActivity()
    {
        StopNetworkRequestTimer(true);

        HideWaitingAlert(delegate ()
        {
            // Stop all sounds
            SoundManager.GetInstance().StopAllLoopingSoundEffects();

            DialogManager.GetInstance().ShowDialog(false, "NEW SESSION", "It looks like you're playing on another device!\n\nTap Play to start playing on this one.", null, 1100f, true, 1f, null, "Play", null, null, true, false, DialogManager.DialogTagEnum.None,
                delegate (Dialog multipleDeviceActivityDialog)
                {
                    multipleDeviceActivityDialog.SetDismissedCallback(delegate ()
                    {
                        RestartSession(true);
                    });
                }
            );
        });
    }

    private void ShowWaitingAlert(bool isBlocking, string message, Action<Dialog> readyCallback)
    {
        StartCoroutine(coShowWaitingAlert(isBlocking, message, readyCallback));
    }

    /// <summary>
    /// Reuses one alert. When none is stored, the prefab is loaded from the bundle, shown through
    /// AlertManager and configured, and readyCallback is handed to the alert to call later. When
    /// one exists, it is reconfigured and readyCallback runs immediately.
    /// </summary>
    private IEnumerator coShowWaitingAlert(bool isBlocking, string message, Action<Dialog> readyCallback)
    {
        if (waitingAlert == null)
        {
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "Prefabs/Alerts/WaitingAlert", delegate (GameObject prefab)
            {
                waitingAlert = AlertManager.GetInstance().ShowAlert(prefab) as WaitingAlert;
                waitingAlert.SetReadyCallback(readyCallback);
                waitingAlert.SetBlocking(isBlocking);
                waitingAlert.SetMessage(false, message, null);
            }, false, false, false, true);
        }
        else
        {
            waitingAlert.SetBlocking(isBlocking);
            waitingAlert.SetMessage(false, message, null);

            if (readyCallback != null)
            {
                readyCallback(waitingAlert);
            }
        }
    }

    private void HideWaitingAlert(System.Action dismissedCallback)
    {
        StartCoroutine(coHideWaitingAlert(dismissedCallback));
    }

    /// <summary>
    /// The first yield defers the hide by one frame, and the loop then makes hides run one after
    /// another. Callers' follow-up actions, such as showing an error dialog, run only after the
    /// dismissal completes, or at once when no alert is stored.
    /// </summary>
    private IEnumerator coHideWaitingAlert(System.Action dismissedCallback)
    {
        yield return null;

        while (isHidingWaitingAlert)
        {
            yield return null;
        }

        if (waitingAlert != null)
        {
            isHidingWaitingAlert = true;

            // The field and flag are cleared inside the dismissal callback, so a waiting hide
            // resumes only after the alert has fully gone.
            waitingAlert.SetDismissedCallback(delegate ()
            {
                waitingAlert = null;
                isHidingWaitingAlert = false;

                if (dismissedCallback != null)
                {
                    dismissedCallback();
                }
            });
            AlertManager.GetInstance().DismissAlert();
        }
        else if (dismissedCallback != null)
        {
            dismissedCallback();
        }
    }

    /// <summary>
    /// Resets the per-request flags and records the alert state. For example, if a blocking alert
    /// reading "Loading" is up, the snapshot stores visible true, blocking true and that message.
    /// </summary>
    private void OnNetworkRequestStart()
    {
        networkRequestInProgress = true;
        networkRequestCancelled = false;
        networkRequestWarningVisible = false;
        networkRequestTimeoutVisible = false;

        previousWaitingAlertWasVisible = waitingAlert != null;
        previousWaitingAlertWasBlocking = (previousWaitingAlertWasVisible) ? waitingAlert.IsBlocking() : false;
        previousWaitingAlertMessage = (previousWaitingAlertWasVisible) ? waitingAlert.GetMessage() : null;

        StartNetworkRequestTimer();
    }

    /// <summary>
    /// Started by name so that StopCoroutine with the same string in StopNetworkRequestTimer can
    /// stop it; a name-based stop does not affect coroutines started by reference.
    /// </summary>
    private void StartNetworkRequestTimer()
    {
        StartCoroutine("coStartNetworkRequestTimer");
    }

    /// <summary>
    /// Error paths pass true so listeners hear OnNetworkPaused; normal completion passes false.
    /// </summary>
    private void StopNetworkRequestTimer(bool triggerPauseNetworkEvent)
    {
        StopCoroutine("coStartNetworkRequestTimer");
        networkRequestTimerActive = false;

        if (triggerPauseNetworkEvent)
        {
            EventManager.OnNetworkPaused();
        }
    }

    /// <summary>
    /// Polls every frame against TimeManager real time from one start time. Example: a request
    /// starts at 100. If it is still running at 110, the waiting alert shows. If it is still
    /// running at 120, the alert is hidden and the NETWORK DELAY dialog offers Wait or Restart. If
    /// the request finishes at 115, the loop exits and OnNetworkRequestComplete removes the
    /// warning.
    /// </summary>
    private IEnumerator coStartNetworkRequestTimer()
    {
        if (networkRequestInProgress && !networkRequestTimerActive)
        {
            networkRequestTimerActive = true;
            float timerStartTime = TimeManager.GetInstance().RealTime;

            while (networkRequestInProgress && (TimeManager.GetInstance().RealTime - timerStartTime < REQUEST_TIMEOUT_WARNING_INTERVAL))
            {
                yield return null;
            }

            if (networkRequestInProgress)
            {
                networkRequestWarningVisible = true;

                PSLog.LogWarning(this, "Displaying slow network warning", true, false);

                EventManager.OnNetworkPaused();
                EventManager.OnNetworkDelaySeen();

                // The warning is blocking only if the alert present at request start was blocking;
                // otherwise it is non-blocking.
                ShowWaitingAlert(previousWaitingAlertWasVisible ? previousWaitingAlertWasBlocking : false, "Waiting For Network...", null);

                //log analytics that we are displaying the network delay warning
                DorveRo.Analytics.Singleton<DorveRo.Analytics.UniversalAnalyticsManager>.Instance.LogEvent(ConfigManager.Analytics.GetCommonTrackingEvent(DorveRo.Analytics.TrackingCommon.NetworkDelay));

                while (networkRequestInProgress && (TimeManager.GetInstance().RealTime - timerStartTime < REQUEST_TIMEOUT_PROMPT_INTERVAL))
                {
                    yield return null;
                }

                if (networkRequestInProgress)
                {
                    // Cleared before the hide so completion during the hide does not treat the
                    // warning as still showing.
                    networkRequestWarningVisible = false;

                    HideWaitingAlert(delegate ()
                    {
                        // Checked again because the request can finish while the alert is being
                        // hidden, in which case no dialog is shown.
                        if (networkRequestInProgress)
                        {
                            networkRequestTimeoutVisible = true;

                            // Stop all sounds
                            SoundManager.GetInstance().StopAllLoopingSoundEffects();

                            PSLog.LogWarning(this, "Displaying slow network timeout dialog", true, false);
                            DorveRo.Analytics.Singleton<DorveRo.Analytics.UniversalAnalyticsManager>.Instance.LogEvent(ConfigManager.Analytics.GetCommonTrackingEvent(DorveRo.Analytics.TrackingCommon.NetworkDelayTimeout));


                            // The Wait handler runs only if the request is still pending. It
                            // defers its work to the dialog's dismissal: restore the network,
                            // rebuild the earlier alert if there was one, and start a fresh 10/20
                            // second cycle from a new start time.
                            DialogManager.GetInstance().ShowDialog(false, "NETWORK DELAY", "Network communication is taking longer than expected.\n\nContinue waiting\nor restart?", null, -1f, false, 1f, "Wait", "Restart",
                                delegate (Dialog dialog)
                                {
                                    if (networkRequestInProgress)
                                    {
                                        EventManager.OnNetworkDelaySeen();

                                        PSLog.LogWarning(this, "User decided to wait longer after server timeout", true, false);

                                        DorveRo.Analytics.Singleton<DorveRo.Analytics.UniversalAnalyticsManager>.Instance.LogEvent(ConfigManager.Analytics.GetCommonTrackingEvent(DorveRo.Analytics.TrackingCommon.NetworkDelayTimeoutWait));

                                        requestTimeoutDialog.SetDismissedCallback(delegate ()
                                        {
                                            Singleton<INetworkManager, NetworkManager>.Instance.RestoreNetwork();

                                            if (previousWaitingAlertWasVisible)
                                            {
                                                ShowWaitingAlert(previousWaitingAlertWasBlocking, previousWaitingAlertMessage, null);
                                            }

                                            // Required: the finished timer run left this flag
                                            // true, and coStartNetworkRequestTimer does nothing
                                            // while it is set.
                                            networkRequestTimerActive = false;
                                            StartNetworkRequestTimer();
                                        });

                                        networkRequestTimeoutVisible = false;
                                        requestTimeoutDialog = null;
                                    }
                                },
                                delegate (Dialog dialog)
                                {
                                    // The Restart handler marks the request cancelled and resets
                                    // the network manager at once. It then waits for the dialog's
                                    // dismissal before showing a blocking Restarting alert and
                                    // forcing a reconnect.
                                    if (networkRequestInProgress)
                                    {
                                        PSLog.LogWarning(this, "User decided to cancel server request", true, false);

                                        DorveRo.Analytics.Singleton<DorveRo.Analytics.UniversalAnalyticsManager>.Instance.LogEvent(ConfigManager.Analytics.GetCommonTrackingEvent(DorveRo.Analytics.TrackingCommon.NetworkDelayTimeoutCancel));

                                        // Clearing the in-progress flag first means a late
                                        // OnNetworkRequestComplete for this request is ignored.
                                        networkRequestInProgress = false;
                                        networkRequestCancelled = true;

                                        Singleton<INetworkManager, NetworkManager>.Instance.Reset();

                                        requestTimeoutDialog.SetDismissedCallback(delegate ()
                                        {
                                            Singleton<INetworkManager, NetworkManager>.Instance.RestoreNetwork();

                                            EventManager.OnShowWaitingAlert(true, "Restarting...", delegate(Dialog waitingAlert)
                                            {
                                                // Do nothing because the 'waitingAlert' pauses the network and we wait for the session to restart
                                            });

                                            networkRequestTimerActive = false;
                                            // The Restarting alert is hidden in connectFinished,
                                            // which runs after the reconnect and before the
                                            // delayed session-restart event.
                                            RestartSession(true, delegate ()
                                            {
                                                EventManager.OnHideWaitingAlert(null);
                                            });
                                        });

                                        networkRequestTimeoutVisible = false;
                                        requestTimeoutDialog = null;
                                    }
                                },
                                true, true, DialogManager.DialogTagEnum.None,
                                delegate (Dialog dialog)
                                {
                                    requestTimeoutDialog = dialog;
                                    requestTimeoutDialog.useUILayer = true;
                                });
                        }
                    });
                }
            }
        }
    }

    /// <summary>
    /// Acts only while a request is tracked. After a warning, the alert is hidden only if none was
    /// present at request start; otherwise it is left for its owner to hide.
    /// </summary>
    private void OnNetworkRequestComplete()
    {
        if (networkRequestInProgress)
        {
            networkRequestInProgress = false;
            StopNetworkRequestTimer(false);

            if (networkRequestWarningVisible)
            {
                networkRequestWarningVisible = false;

                if (!previousWaitingAlertWasVisible)
                {
                    PSLog.Log(this, "Network recovered during slow network warning", true, false);
                    HideWaitingAlert(null);
                }
            }
            else if (networkRequestTimeoutVisible)
            {
                PSLog.Log(this, "Network recovered during slow network timeout dialog", true, false);

                networkRequestTimeoutVisible = false;

                // Turns off the exit animation and clears the cancel and dismissal callbacks
                // before closing, so neither the Wait nor the Restart follow-up runs once the
                // network has recovered.
                if (requestTimeoutDialog != null)
                {
                    requestTimeoutDialog.shouldAnimateOut = false;
                    requestTimeoutDialog.SetCancelCallback(null);
                    requestTimeoutDialog.SetDismissedCallback(null);
                    requestTimeoutDialog.OnClose(false);
                    requestTimeoutDialog = null;
                }
            }
        }
    }

    /// <summary>
    /// For the listed store and offer types, credits and loyalty are added to the balances and the
    /// chip display is refreshed. The sale type and any unknown type change nothing here.
    /// </summary>
    private void ProcessPendingPurchaseValidation(int bundleType, decimal creditsPurchased, decimal loyaltyPurchased)
    {
        switch(bundleType)
        {
            case 1: // Store
            case 3: // Offer
                PlayerProgressManager.GetInstance().UpdateBalances(creditsPurchased, loyaltyPurchased, 0);
                EventManager.OnUpdateChipDisplay(true, true);
                break;
            case 2: // Sale
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// A null package only logs an error; no spin-purchase completion event is raised.
    /// </summary>
    private void ProcessPendingSpinPurchaseValidation(string productId, PurchasePackageSpin packageSpin)
    {
        if (packageSpin == null)
        {
            Trace.TraceError("There was an error processing pending spin purchase, package spin object was null!");
        }
        else
        {
            EventManager.OnSpinPurchaseComplete(productId, packageSpin);
        }
    }
    /// <summary>
    /// Lets callers tell a request ended by the user's Restart from a normal finish; the value
    /// holds until the next request starts.
    /// </summary>
    public bool WasNetworkRequestCancelled()
    {
        return networkRequestCancelled;
    }
}
