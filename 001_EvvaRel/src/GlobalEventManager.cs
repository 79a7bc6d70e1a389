/*
 * Coordinates popups and level-up presentation across subsystems by holding a priority queue of
 * deferred actions that runs only while popups are not suppressed. Each CheckSupressQueue call
 * dequeues and runs at most one action. Every queued action must therefore lead to another
 * CheckSupressQueue call, directly, through a dialog dismissal or through the delay coroutine, or
 * the queue stalls. When the queue is found empty, OnSuppressionQueueDrained is raised. A level-up
 * either skips its dialog and applies the rewards at once, or enqueues a LevelUpDialog whose
 * dismissal resumes the queue and waits for the reward doober before the level-up ends.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DorveRo.Analytics;
using DorveRo.Segmentation;
using DorveRo.Network;

/// <summary>
/// Provides the logic for managing situations that impact multiple objects, like
/// level up record messages and queued up popups
/// </summary>
public class GlobalEventManager : Manager
{
	//Priority constants
	public const int GLOBAL_PRIORITY_LOWEST = 0;
	public const int GLOBAL_PRIORITY_QUEST_COMPLETION_DIALOG = 500;
	public const int GLOBAL_PRIORITY_CHALLENGE_COMPLETE_SEQUENCE = 600;
	public const int GLOBAL_PRIORITY_STRIP_INTRODUCTION = 700;
	public const int GLOBAL_PRIORITY_GAMEPLAY_DIALOG = 800;
	public const int GLOBAL_PRIORITY_LADY_LUCK_DIALOG = 900;
	public const int GLOBAL_PRIORITY_SHOW_LEVEL_UP_DIALOG = 9999;
	public const int GLOBAL_PRIORITY_WAIT = 10000;
	//Instance
	protected static GlobalEventManager instance;
	/// <summary>
	/// Set by the SuppressPopup event; while true, CheckSupressQueue runs nothing and queued
	/// actions wait.
	/// </summary>
	protected bool supressPopUp = false;
	protected bool globalEventActive = false;

	//Priority Queue for handling the popup stuff
	protected PriorityQueue<Action> supressQueue = new PriorityQueue<Action>();

	public static GlobalEventManager GetInstance()
	{
		return GetInstance<GlobalEventManager>(ref instance);
	}

	//Load Overrides
	protected virtual void Awake()
	{
		//Let other subsystems know about the pop up event, in case they generate pop ups of their own
		EventManager.SuppressPopup += SupressPopUp;

        // Every level-up raised through EventManager is routed to ShowLevelUpDialog, which
        // subclasses may override.
        EventManager.LevelUpStart += this.ShowLevelUpDialog;

        // Parenting the handler singletons under this object makes them follow its transform and
        // be destroyed along with it.
        StripEventHandler.GetInstance().gameObject.transform.parent = this.transform;

        NetworkEventHandler.GetInstance().gameObject.transform.parent = this.transform;
	}

	//Everything after this point is the logic of what the Instance does, feel free to add to this list

	protected virtual void HandleLevelUnlocksOnDismiss(int level)
	{
	}

	protected void SupressPopUp(bool shouldSuppress)
	{
		supressPopUp = shouldSuppress;
		// Lifting suppression immediately tries the next queued action, which restarts a queue
		// that stalled while suppressed.
		CheckSupressQueue();
	}

	protected IEnumerator coWaitForQueueToEmptyAndFinish()
	{
		// Polls every 0.05 seconds and finishes only once the queue is empty and no dialog is
		// visible; the wait always happens once before the first check.
		do
		{
			yield return new WaitForSeconds(0.05f);
		}while(SupressedEventsPending() || DialogManager.GetInstance().IsDialogVisible());
	}

	protected IEnumerator coDelayEvent(float time)
	{
		yield return new WaitForSeconds(time);
		// Advancing the queue after the wait lets a delay entry occupy a slot without stalling the
		// queue.
		CheckSupressQueue();
	}

	public bool PopUpEventsSupressed()
	{
		return supressPopUp;
	}

	public bool SupressedEventsPending()
	{
		return supressQueue.Count > 0;
	}

	public void CheckSupressQueue()
	{
		if(!supressPopUp)
		{
			if(supressQueue.Count > 0)
			{
				// Only one action runs per call, and that action is responsible for triggering the
				// next call.
				var action = supressQueue.Dequeue();
				action();
			}
			else
			{
				EventManager.OnSuppressionQueueDrained();
			}
		}
	}

	public void AddDelayToQueue(float delayLength, int priority)
	{
		// The delay entry shows nothing; when its turn comes it starts the timer, and coDelayEvent
		// advances the queue after delayLength seconds.
		AddToSuppresionQueue(new Action(()=> 
		{
			StartCoroutine(coDelayEvent(delayLength));
		}), 
		priority);
	}

	public Coroutine WaitForQueueToEmpty()
	{
		return StartCoroutine(coWaitForQueueToEmptyAndFinish());
	}

	public void ClearSupressQueue()
	{
		supressQueue.Clear();
	}

	public void DequePriority(int priority)
	{
		supressQueue.DequeueWithPriority(priority);
	}

	public void AddToSuppresionQueue(Action onReady, int priority)
	{
		supressQueue.Enqueue(onReady, priority);
	}

	// After the virtualized bits, log the universal event
	protected void LogLevelUpEvent(int newLevel, decimal chipAmount, decimal loyaltyAmount)
	{

		// GA registeration + display
		UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.LEVEL_UP), new Dictionary<string, string>()
			{
				{"st2", newLevel.ToString()}
			});
		
		// GA XP Based on the Level Just completed non virtual func ret + log
		int prevLevel = newLevel - 1;
		// XP is reported against the level just completed, so reaching level 12 logs "11". Chips
		// are truncated to int for both trackers, while loyalty goes to the analytics event as its
		// full decimal text but to the LeanplumManager tracker as an int.
		UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.EARNED_XP), new Dictionary<string, string>() { { "v", prevLevel.ToString() } });

		// GA Chips
		UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.EARNED_CHIPS), new Dictionary<string, string>() { { "v", ((int)chipAmount).ToString() } });

		// GA LP
		UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.EARNED_LOYALTY), new Dictionary<string, string>() { { "v", loyaltyAmount.ToString() } });


		// LP
		LeanplumManager.Instance.Track(LeanplumEventId.LevelUp, new Dictionary<string, object>()
		{
			{"level", newLevel},
			{"chips", (int)chipAmount},
			{"lp", (int)loyaltyAmount}
		});
	}
	// Show the level up dialog when one has not been seen for a given level
	protected virtual void ShowLevelUpDialog(int newLevel, decimal chipAmount, decimal loyaltyAmount)
    {
    	bool suppressDialog = false;
		suppressDialog = SupressDialogForLevel(newLevel, chipAmount);

		if (suppressDialog)
		{
			LogLevelUpEvent(newLevel, chipAmount, loyaltyAmount);

			EventManager.OnVIPIconEffectForLevelUp(newLevel);

			// A progressive win on the spin suppresses the HUD chip claim, as does any subclass
			// override of SupressHudUpdate that returns true.
			if (chipAmount > 0 && !SupressHudUpdate(newLevel, chipAmount))
			{
				EventManager.OnClaimChips(ViewManager.GetInstance().GetMainView().AddChipClaim((int)chipAmount), true);
			}

			EventManager.OnUpdateLoyaltyDisplay();
			// With no dialog or doober to wait for, OnLevelUpEnd is raised after a fixed
			// half-second.
			StartCoroutine(coSimulateLevelUpEnd());
			HandleLevelUnlocksOnDismiss(newLevel);
		}
		else
		{
			Action continueCallback = new Action(()=>
				{
					// Runs on dismissal: subscribing first means the following doober completion
					// ends the level-up, and the next queued action is then allowed to run.
					EventManager.DooberFlyComplete += LevelUpDooberEnded;

					CheckSupressQueue();
				});

			Action popup = new Action(()=>
				{
					DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/LevelUpDialog",
						(dialog)=>
					{
						int capturedLevel = newLevel;
						LevelUpDialog levelUpDialog = dialog as LevelUpDialog;
						levelUpDialog.SetLevel(newLevel);
						levelUpDialog.SetChipAwardAmountText((int)chipAmount);
						levelUpDialog.SetLoyaltyAwardAmountText((int)loyaltyAmount);
						levelUpDialog.SetDismissedCallback(continueCallback);
						LogLevelUpEvent(capturedLevel, chipAmount, loyaltyAmount);
					}, DialogManager.DialogTagEnum.None, null, false);
				});

			// Both branches enqueue; when entries are already pending the queue is being driven
			// and reaches the dialog in its turn, otherwise it is started here.
			if(SupressedEventsPending())
			{
				AddToSuppresionQueue(popup, GLOBAL_PRIORITY_SHOW_LEVEL_UP_DIALOG);
			}
			else
			{
				AddToSuppresionQueue(popup, GLOBAL_PRIORITY_SHOW_LEVEL_UP_DIALOG);
				CheckSupressQueue();
			}
		}
    }

	protected virtual bool SupressDialogForLevel(int newLevel, decimal chipAmount)
	{
		bool suppressDialog = false;

		//Suppress dialog for progressive winnings
		if(SlotsMetaControllers.GetInstance().SlotsProgressiveController != null)
		{
			// A progressive win on the current spin suppresses the dialog regardless of the
			// configured levels.
			if(SlotsMetaControllers.GetInstance().SlotsProgressiveController.progressiveWonOnSpin())
			{
				return true;
			}
		}

		// The loop does not stop at a match, so duplicate config entries are harmless; with the
		// list containing 5, level 5 returns true.
		foreach(int level in ConfigManager.Config.SUPPRESS_DIALOG_FOR_LEVELS)
		{
			if(level == newLevel)
			{
				suppressDialog = true;
			}
		}

		return suppressDialog;
	}

	protected virtual bool SupressHudUpdate(int newLevel, decimal chipAmount)
	{
		//Suppress hud update for progressive winnings
		if(SlotsMetaControllers.GetInstance().SlotsProgressiveController != null)
		{
			if(SlotsMetaControllers.GetInstance().SlotsProgressiveController.progressiveWonOnSpin())
			{
				return true;
			}
		}

		return false;
	}
	
    protected IEnumerator coSimulateLevelUpEnd()
    {
        yield return new WaitForSeconds(0.5f);
        EventManager.OnLevelUpEnd();
    }

    protected virtual void LevelUpDooberEnded()
    {
        // Unsubscribing before raising the end event makes the handler run once per dismissed
        // dialog rather than on every later doober.
        EventManager.DooberFlyComplete -= LevelUpDooberEnded;
        EventManager.OnLevelUpEnd();
    }
}
