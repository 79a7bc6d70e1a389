/*
 * Connects the current treasure hunt, supplied through the manager's update delegate, to the
 * reels. It prepares the hunt's assets with a time-limited download and adds a symbol controller.
 * It then takes server triggers, works out which configured multiplier won, and plays the reward
 * effect. Time checks use the server time delta from the manager. The intended order is
 * SetupTreasureHuntController, then PrepareTreasureHuntForView, then SetCurrentTrigger, then
 * PlayTreasureHuntTriggerEffect.
 */
using System;
using System.Collections;
using System.Diagnostics;
using DorveRo.Network.Models;
using UnityEngine;

public class TreasureHuntController : MonoBehaviour
{
    /// <summary>
    /// Seconds of unscaled time to wait for the bundle download.
    /// </summary>
    private const float LOADTIME_LIMIT = 15f;
    public const int PlayerMinLevel = 10;
    protected TreasureHuntManager treasureHuntManager;
    public TreasureHunt treasureHunt { get; protected set; }
    public TreasureSymbolOnReelController SymbolController { get; set; }

    /// <summary>
    /// Receives the awarded value, wager times multiplier.
    /// </summary>
    public Action<decimal> OnTreasureHuntTrigger;
    public Action OnGE2ResetTrigger;
    public TreasureHuntTrigger Trigger { get; protected set; }
    public Balances CurrentBalances { get; protected set; }
    public int Winning_Index { get; protected set; }

    protected void SetTreasureHunt(TreasureHunt th)
    {
        treasureHunt = th;
    }

    public TreasureHuntUIConfig GetUIConfig()
    {
        return treasureHunt.UIConfig;
    }
    /// <summary>
    /// Clears the stored trigger and balances, then notifies any listener.
    /// </summary>
    public void ResetTrigger()
    {
        Trigger = null;
        CurrentBalances = null;
        if (OnGE2ResetTrigger != null)
        {
            OnGE2ResetTrigger();
        }
    }

    public void SetCurrentTrigger(TreasureHuntTrigger trigger, Balances balance)
    {
        // Trigger and balances are stored only after the guard, so no effect plays without the
        // symbol controller that shows it.
        if (SymbolController == null)
        {
            Trace.TraceError("Received SetCurentTrigger without having prepared controller.  Skipping set.");
            return;
        }
        Trigger = trigger;
        CurrentBalances = balance;
        SymbolController.PickTreasureSymbolLocation();

        // Linear search for the trigger's multiplier. For example, multipliers [2,5,10] and a
        // trigger of 5 give index 1, so Treasure[1] becomes the first sound of FullChoreography in
        // the shared UI config.
        Winning_Index = 0;
        while (Winning_Index < treasureHunt.UIConfig.Multipliers.Length)
        {
            if (trigger.Multiplier == treasureHunt.UIConfig.Multipliers[Winning_Index])
                break;
            Winning_Index++;
        }
        if (Winning_Index < treasureHunt.UIConfig.Multipliers.Length)
        {
            treasureHunt.UIConfig.SFX.FullChoreography[0] = treasureHunt.UIConfig.SFX.Treasure[Winning_Index];
        }
        else
        {
          Trace.TraceError("Unmatched server - client Multiplier.  Check UIConfig and TreasureHuntStartupInfo");
          // When no multiplier matches, the index falls back to 0 and the choreography is left
          // unchanged.
          Winning_Index = 0;
        }
        
        if (OnTreasureHuntTrigger != null && trigger != null)
        {
            // For example, a wager of 100 and a multiplier of 5 report 500.
            var awardedValue = trigger.Wager * trigger.Multiplier;
            OnTreasureHuntTrigger(awardedValue);
        }
    }

    /// <summary>
    /// With autoDismiss set, a coroutine fires the auto-dismiss event about 5.5 seconds after the
    /// dialog is set up.
    /// </summary>
    public virtual void ShowIntroductionDialog(bool autoDismiss = false)
    {
        DialogManager.GetInstance().ShowDialogInAssetBundle("main",
            "prefabs/Dialogs/Meta/TreasureHunt/TreasureHuntInfoDialog",
            (progressDialog) =>
            {
                TreasureHuntInfoDialog dialog = ((TreasureHuntInfoDialog)progressDialog);
                dialog.SetupDialog(treasureHunt);

                if (autoDismiss)
                    StartCoroutine(AutoDismissDialog());
            });
    }

    /// <summary>
    /// Counts TimeManager's DeltaTime rather than Unity's, then raises OnAutoDismissDialog without
    /// checking which dialog is open.
    /// </summary>
    public IEnumerator AutoDismissDialog()
    {
        float elapsedTime = 0;
        float duration = 5.5f;

        while (elapsedTime < duration)
        {
            elapsedTime += TimeManager.GetInstance().DeltaTime;

            yield return null;
        }
        EventManager.OnAutoDismissDialog();
    }

    /// <summary>
    /// Registers SetTreasureHunt so that the manager pushes the current hunt into this controller.
    /// </summary>
    public virtual void SetupTreasureHuntController(
        TreasureHuntManager man)
    {
        treasureHuntManager = man;
        man.AddTreasureHuntUpdateDelegate(SetTreasureHunt);
    }

    public void LoadData()
    {
        if (treasureHunt != null)
        {
            treasureHunt.DownloadAssetBundle();
        }
    }

    /// <summary>
    /// Active means time is left and the player's level is at least PlayerMinLevel (10).
    /// </summary>
    public virtual bool IsCurrentTreasureHuntActive()
    {
        if (treasureHunt != null)
        {
            var timeLeft = CurrentTreasureHuntTimeLeft();
            return timeLeft > TimeSpan.Zero && PlayerProgressManager.GetInstance().currentLevel >= PlayerMinLevel;

        }

        return false;
    }

    /// <summary>
    /// Both dates are compared with server-adjusted UTC now. For example, a hunt that started an
    /// hour ago and ends in two hours returns two hours; one that has not started or has ended
    /// returns zero.
    /// </summary>
    public virtual TimeSpan CurrentTreasureHuntTimeLeft()
    {
        if (treasureHunt != null)
        {
            TimeSpan timeLeft = treasureHunt.EndDate - DateTime.UtcNow.Add(treasureHuntManager.ServerTimeDelta);
            TimeSpan timeSinceStart = treasureHunt.StartDate - DateTime.UtcNow.Add(treasureHuntManager.ServerTimeDelta);
            if (timeSinceStart.TotalSeconds <= 0 && timeLeft.TotalSeconds > 0)
            {
                return timeLeft;
            }
        }

        return TimeSpan.Zero;
    }

    /// <summary>
    /// More than one day shows only days ("3 DAYS"), and exactly one day shows "1 DAY" without
    /// hours. Under a day it shows hours, then minutes, then seconds; zero time gives "0 SECONDS".
    /// </summary>
    public virtual string CurrentTreasureHuntTimeLeftString()
    {
        TimeSpan timeLeft = CurrentTreasureHuntTimeLeft();

        string timeLeftString = string.Empty;
        if (timeLeft.Days > 1)
        {
            timeLeftString += timeLeft.Days + " DAYS";
        }
        else if (timeLeft.Days == 1)
        {
            timeLeftString += timeLeft.Days + " DAY";
        }
        else if (timeLeft.Days == 0)
        {
           
            if (timeLeft.Hours == 0)
            {
                if (timeLeft.Minutes == 0)
                {
                    timeLeftString += string.Format("{0} SECONDS", timeLeft.Seconds.ToString());
                }
                else
                {
                    string minuteWord = "MINUTES";
                    if (timeLeft.Minutes == 1)
                    {
                        minuteWord = "MINUTE";
                    }
                    timeLeftString += string.Format("{0} {1}", timeLeft.Minutes.ToString(), minuteWord);
                }
            }
            else
            {
                string hourWord = "HOURS";
                if (timeLeft.Hours == 1)
                {
                    hourWord = "HOUR";
                }
                timeLeftString += string.Format("{0} {1}", timeLeft.Hours.ToString(), hourWord);
            }
        }
        return timeLeftString;
    }

    #region Treasure Hunt View

    public IEnumerator Base_TreasureHuntController_PrepareTreasureHuntForView()
    {
        // The hunt's assets load for any player while it runs: one who reaches PlayerMinLevel in this
        // view gets the server's trigger, and SetCurrentTrigger reads the UI config.
        if (CurrentTreasureHuntTimeLeft() <= TimeSpan.Zero)
        {
            yield break;
        }
        float currentLoadTime = 0f;

        // Starts a download only when none is running; an ongoing download is just logged.
        if (!treasureHunt.Downloaded &&
            AssetBundleManager.IsBundleDownloading(treasureHunt.GetAssetBundleName()))
        {
            Trace.TraceError(
                "PrepareTreasureHuntForView - TreasureHunt not downloaded yet, but is currently downloading.");
        }
        else if (!treasureHunt.Downloaded &&
                 !AssetBundleManager.IsBundleDownloading(treasureHunt.GetAssetBundleName()))
        {
            Trace.TraceError("PrepareTreasureHuntForView - TreasureHunt not downloaded yet, initiating download.");
            treasureHunt.DownloadAssetBundle();
        }

        // Polls the cache every frame. After LOADTIME_LIMIT seconds it marks the hunt inactive, so
        // the asset load below is skipped.
        if (!treasureHunt.Downloaded &&
            AssetBundleManager.IsBundleDownloading(treasureHunt.GetAssetBundleName()))
        {
            while (!treasureHunt.Downloaded)
            {
                currentLoadTime += Time.unscaledDeltaTime;
                if (currentLoadTime > LOADTIME_LIMIT)
                {
                    Trace.TraceError("PrepareTreasureHuntForView - Failure to download, download timed out!");
                    treasureHunt.isActive = false;
                    break;
                }
                yield return null;
            }
            Trace.TraceError("PrepareTreasureHuntForView - TreasureHunt Asset Downloaded!");
        }

        // Waits for Prepared with no time limit.
        if (treasureHunt.isActive)
        {
            treasureHunt.LoadAssetsForView();
            while (!treasureHunt.Prepared)
            {
                yield return null;
            }
        }
        Trace.TraceInformation("TreasureHunt Asset loaded.".Colored(LogColor.white).Bold());

        yield return null;
    }

    /// <summary>
    /// After the shared preparation, adds the symbol controller only if none exists, and
    /// initializes the reel symbols only for an active hunt.
    /// </summary>
    public virtual IEnumerator PrepareTreasureHuntForView()
    {
        yield return StartCoroutine(Base_TreasureHuntController_PrepareTreasureHuntForView());

        if (SymbolController == null)
        {
            SymbolController = this.gameObject.AddComponent<TreasureSymbolOnReelController>();
            if (treasureHunt != null && treasureHunt.isActive)
            {
                yield return StartCoroutine(SymbolController.coInitializeReelSymbols(this, null, null));
            }
        }
        else
        {
            Trace.TraceError("PrepareTreasureHuntForView() - Quest reel controller not null.  Last slots sub view failed to destroy the quest reel controller.");
        }
    }

    public virtual void CleanUpAssets()
    {

    }
    
    
    /// <summary>
    /// The first yield defers by one frame. Trigger is cleared after the reward plays, so each
    /// trigger plays once.
    /// </summary>
    public virtual IEnumerator PlayTreasureHuntTriggerEffect(bool shortVersion = false)
    {
        yield return null;
        if (Trigger != null)
        {
            yield return StartCoroutine(SymbolController.ShowRewardingTreasure(shortVersion, Trigger.Wager * Trigger.Multiplier));
            Trigger = null;
        }
    }
    #endregion
}
