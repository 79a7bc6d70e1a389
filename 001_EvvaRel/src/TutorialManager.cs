/*
 * Base for tutorial managers: it keeps per-step integer states in a cache backed by PlayerPrefs,
 * watches taps and subview changes, and shows or hides the shared Shroud. Subview loads and game
 * transitions set actionTaken, which cancels any pending coWaitThenNudge. A finished load clears
 * actionTaken and calls the subclass's CheckTutorialStates. Taps reset the idle timer and close an
 * open shroud through the OnTap delegate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using DorveRo.Analytics;
using DorveRo.Segmentation;
using DorveRo.Network;
using EvvaRel.Audio;
using EvvaRel.Framework;


public abstract class TutorialManager : Manager
{
	protected const float WAIT_BEFORE_NUDGE_TIME_OUT = 3.5f;
	protected delegate void WaitComplete();

	/// <summary>
	/// A release closer than 200 units of mouse-position distance to the press counts as a tap;
	/// longer drags do not.
	/// </summary>
	protected const float MOVE_THRESHOLD = 200;
	protected delegate void Tap();
	protected Tap OnTap;
	protected Vector3 touchDownPosition;

	protected static TutorialManager instance;
	protected Dictionary<string, int> tutorialStepStateCache;

	protected bool tutorialInProgress = false;
	protected bool _actionTaken = false;
	/// <summary>
	/// Every write is mirrored to Shroud.SetShouldHide, so setting true also hides the shroud.
	/// </summary>
	protected bool actionTaken
	{
		get
		{
			return _actionTaken;
		}
		set
		{
			_actionTaken = value;
			Shroud.SetShouldHide(_actionTaken);
		}
	}

	protected float timeElapsed = 0f;

	/*
	 * TutorialManager
	 */
	protected TutorialManager() {}

	/*
	 * Initialize
	 */
	protected override void Initialize()
	{
		tutorialStepStateCache = new Dictionary<string, int>();

		OnTap += ResetNudgeWaitPeriod;

		EventManager.SubViewLoaded += OnSubViewLoaded;
		EventManager.SubViewLoad += OnSubViewLoad;
		EventManager.TransitionToGame += OnTransitionToGame;
	}

	/*
	 * SetTutorialStepState
	 */
	protected void SetTutorialStepState(System.Object step, System.Object state)
	{
		// The boxed state must be an int, since unboxing to any other type throws. The value goes
		// to the cache and to PlayerPrefs and is saved at once.
		tutorialStepStateCache[step.ToString()] = (int)state;
		PlayerPrefs.SetInt(step.ToString(), (int)state);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Waits one frame, then counts WAIT_BEFORE_NUDGE_TIME_OUT seconds of frames, and every tap
	/// resets the shared timer. For example, a tap at 2 s resets it to 0, so the callback runs no
	/// earlier than 5.5 s after the start. If actionTaken becomes true during the wait, it is
	/// cleared and the wait ends without a callback.
	/// </summary>
	protected IEnumerator coWaitThenNudge(WaitComplete waitCompleteCallback = null)
	{
		yield return null;
		ResetNudgeWaitPeriod();
		while (timeElapsed < WAIT_BEFORE_NUDGE_TIME_OUT)
		{
			if (actionTaken)
			{
				// the user selected the game for us, wait until we have to reshow the shroud
				actionTaken = false;
				Shroud.SetShouldHide(false);
				yield break;
			}
			
			timeElapsed += Time.deltaTime;
			yield return null;
		}
		if (actionTaken)
		{
			// the timer finished, but the action was taken,
			// this also covers cases where the action was taken become
			// the subview was not loaded fast enough
			yield break;
		}

		if (waitCompleteCallback != null)
		{
			waitCompleteCallback();
		}
	}

	protected void ResetNudgeWaitPeriod()
	{
		timeElapsed = 0f;
	}

	protected bool canShroud
	{
		get
		{
			// Nudges are allowed only when startingLevel and startfbLevel are both at most 1.
			if (PlayerProgressManager.GetInstance().startingLevel > 1)
			{
				return false;
			}
			else if (PlayerProgressManager.GetInstance().startfbLevel > 1)
			{
				return false;
			}
            return true;
		}
	}

	/// <summary>
	/// With a dialog visible and allowOnTopOfDialogs false, no shroud appears but the callback
	/// still runs right away. Otherwise DeactivateShroud joins OnTap, so the next tap hides the
	/// shroud and unsubscribes it.
	/// </summary>
	protected void ActivateShroud(Shroud.ShroudData shroudData, System.Action competionCallback = null, bool allowOnTopOfDialogs = false)
	{
		if (!allowOnTopOfDialogs && DialogManager.GetInstance().IsDialogVisible())
		{
			if (competionCallback != null)
			{
				competionCallback();
			}
			return;
		}

		OnTap += DeactivateShroud;
		Shroud.Show(shroudData, competionCallback);
		SoundManager.GetInstance().PlaySoundEffect(
			"main",
			SoundList.SFX_tutorial_star_flourish,
			0.5f,
			0f,
			false,
			true,
			null
		);
	}

	protected void DeactivateShroud()
	{
		OnTap -= DeactivateShroud;
		Shroud.Hide();
	}

	protected void ClearShroudCompletionCallback()
	{
		Shroud.SetCompletionCallback(null);
	}

	protected abstract void CheckTutorialStates(SubViewController subView);

	protected void OnSubViewLoad(string caller)
	{
		actionTaken = true;
		Shroud.SetShouldHide(true);
	}

	protected void OnSubViewLoaded(SubViewController subView)
	{
		actionTaken = false;
		Shroud.SetShouldHide(false);
		CheckTutorialStates(subView);
	}

	protected void OnTransitionToGame(string gameName, object gameState, ViewTransition.Type transitionType, bool shouldPopCurrentView)
	{
		actionTaken = true;
		Shroud.SetShouldHide(true);
	}

	public virtual void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			touchDownPosition = Input.mousePosition;
		}

		if (Input.GetMouseButtonUp(0) && Vector3.Distance(touchDownPosition, Input.mousePosition) < MOVE_THRESHOLD)
		{
			if (OnTap != null)
			{
				OnTap();
			}
		}
	}

	/// <summary>
	/// Clears only the in-memory cache; saved step states are read back from PlayerPrefs on the
	/// next lookup.
	/// </summary>
	public virtual void Reset()
	{
		if (tutorialStepStateCache != null)
		{
			tutorialStepStateCache.Clear();
		}
		tutorialInProgress = false;
		actionTaken = false;

		ResetNudgeWaitPeriod();
	}
		
	public bool IsTutorialInProgress()
	{
		return tutorialInProgress;
	}

	public void SetTutorialInProgress(bool inProgress)
	{
		bool wasInProgress = tutorialInProgress;
		tutorialInProgress = inProgress;

		// OnTutorialComplete is raised only on a change from in progress to not in progress.
		if (wasInProgress && !inProgress)
		{
			EventManager.OnTutorialComplete();
		}
	}

	public int GetTutorialStepState(System.Object step)
	{
		string key = step.ToString();
		int state;

		if (tutorialStepStateCache.ContainsKey(key))
		{
			state = tutorialStepStateCache[key]; 
		}
		else
		{
			// PlayerPrefs.GetInt returns 0 for a missing key, so a step never saved reads 0, and
			// that 0 is cached.
			state = PlayerPrefs.GetInt(key);
			tutorialStepStateCache[key] = state;
		}

		return state;
	}

	public void LogAnalyticsTutorialStep(System.Object step)
	{
		DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Tutorial), new Dictionary<string, string>{{"st2",step.ToString()},{"v",AnalyticsConfig.GetInstallDate()}});
		DorveRo.Segmentation.Singleton<LeanplumManager>.Instance.Track(LeanplumEventId.Tutorial,new Dictionary<string, object>{{"step",step.ToString()},{"timeSinceInstall", AnalyticsConfig.GetInstallDate()}});
	}
}
