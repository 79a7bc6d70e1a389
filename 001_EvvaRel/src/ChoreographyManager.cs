/*
 * Funnels all choreography calls into one SingleSequencer and clears view-bound work whenever the
 * game changes view. Start creates the sequencer and subscribes to the seven EventManager
 * transition events, and OnDestroy unsubscribes them. Every transition handler ignores its
 * arguments and runs the same cleanup. Every public method forwards straight to the sequencer, so
 * Start must have run before any of them is called.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using DorveRo.Network;

public class ChoreographyManager : Manager
{
	// ---------------------------------------------------------------------------------
	// Singleton Code
	// ---------------------------------------------------------------------------------

	private static ChoreographyManager instance;

	public static ChoreographyManager GetInstance()
	{
		return Manager.GetInstance<ChoreographyManager>( ref instance );
	}

	// This is our single non-static instance, that contains all the sequences.
	private SingleSequencer Sequencer;
	
	//-----------------------------------------------------------------------
	// Monobehavior functions
	//-----------------------------------------------------------------------
	private void Start()
	{
		// The sequencer is built before the events are hooked, so no transition can reach
		// CleanupForTransition while Sequencer is still null.
		Sequencer = new SingleSequencer(this);
		AddEvents();
	}

	private void OnDestroy()
	{
		// Unsubscribing stops the static EventManager events from holding and calling into a
		// destroyed manager.
		RemoveEvents();
	}

	/// <summary>
	/// Must stay the mirror image of RemoveEvents: a handler added here but not removed there stays
	/// subscribed after OnDestroy.
	/// </summary>
	private void AddEvents()
	{
		EventManager.TransitionToBonusGame += TransitionToBonusGameHandler;
		EventManager.TransitionToGame += TransitionToGameHandler;
		EventManager.TransitionToHome += TransitionToHomeHandler;
		EventManager.TransitionToMenu += TransitionToMenuHandler;
		EventManager.TransitionToStrip += TransitionToStripHandler;
		EventManager.TransitionToDailyBonus += TransitionToDailyBonusHandler;
		EventManager.TransitionToPrevious += TransitionToPreviousHandler;
	}

	private void RemoveEvents()
	{
		EventManager.TransitionToBonusGame -= TransitionToBonusGameHandler;
		EventManager.TransitionToGame -= TransitionToGameHandler;
		EventManager.TransitionToHome -= TransitionToHomeHandler;
		EventManager.TransitionToMenu -= TransitionToMenuHandler;
		EventManager.TransitionToStrip -= TransitionToStripHandler;
		EventManager.TransitionToDailyBonus -= TransitionToDailyBonusHandler;
		EventManager.TransitionToPrevious -= TransitionToPreviousHandler;
	}

	/// <summary>
	/// The transition's arguments are not used; every kind of transition triggers the same cleanup.
	/// </summary>
	private void TransitionToBonusGameHandler(string bonusGameName, object bonusGameState, ViewTransition.Type transitionType)
	{
		CleanupForTransition();
	}

	private void TransitionToGameHandler(string gameName, object gameState, ViewTransition.Type transitionType, bool shouldPopCurrentView)
	{
		CleanupForTransition();
	}

	private void TransitionToHomeHandler()
	{
		CleanupForTransition();
	}

	private void TransitionToMenuHandler(string menuViewName, bool shouldClearViewStack)
	{
		CleanupForTransition();
	}

	private void TransitionToStripHandler()
	{
		CleanupForTransition();
	}

	private void TransitionToDailyBonusHandler()
	{
		CleanupForTransition();
	}

	private void TransitionToPreviousHandler()
	{
		CleanupForTransition();
	}

	/// <summary>
	/// Queued view-dependent sequences are dropped first. The running sequence is killed only if
	/// one exists and it is not marked ViewIndependent, so a view-independent sequence that is
	/// already running carries on across the transition.
	/// </summary>
	private void CleanupForTransition()
	{
		Sequencer.RemoveViewDependentSequences();

		if (Sequencer.currentSequence != null &&
			!Sequencer.currentSequence.ViewIndependent)
		{
			Sequencer.KillSequencer();
		}
	}

	/// <summary>
	/// The default levels are passed unchanged to the sequencer, which decides which priorities
	/// they cover.
	/// </summary>
	public void SuppressChoreographyByPriority(int maxSuppressionLevel = 10001)
	{
		Sequencer.SuppressSequencingByPriority(maxSuppressionLevel);
	}

	public void ReleaseChoreographyByPriority(int maxReleaseLevel = -1)
	{
		Sequencer.ReleaseSequencingByPriority(maxReleaseLevel);
	}
	// suppress all and release all when an function's coroutine is finish
	public IEnumerator coSuppressAllUntilCoroutineFinishes(Func<IEnumerator> coToWaitOn, bool releaseAllWhenDone = false)
	{
		// The co- overloads run the sequencer's coroutine on this component so a caller can yield
		// until it ends. The overloads without the prefix return the sequencer's own Coroutine
		// handle.
		yield return StartCoroutine(Sequencer.coSuppressAllUntilCoroutineFinishes(coToWaitOn, releaseAllWhenDone));
	}
	// suppress all and release all when an function's coroutine is finish
	public Coroutine SuppressAllUntilCoroutineFinishes(Func<IEnumerator> coToWaitOn, bool releaseAllWhenDone = false)
	{
		return Sequencer.SuppressAllUntilCoroutineFinishes(coToWaitOn, releaseAllWhenDone);
	}
	// suppress all and release all when an function's coroutine is finish
	public IEnumerator coSuppressAllUntilCoroutineFinishes(Coroutine coToWaitOn, bool releaseAllWhenDone = false)
	{
		yield return StartCoroutine(Sequencer.coSuppressAllUntilCoroutineFinishes(coToWaitOn, releaseAllWhenDone));
	}
	// suppress all and release all when an function's coroutine is finish
	public Coroutine SuppressAllUntilCoroutineFinishes(Coroutine coToWaitOn, bool releaseAllWhenDone = false)
	{
		return Sequencer.SuppressAllUntilCoroutineFinishes(coToWaitOn, releaseAllWhenDone);
	}

	public bool IsChoreographySuppressed()
	{
		return Sequencer.IsSequencingSuppressed();
	}

	public List<Sequence> GetSequencesByTag(string tag)
	{
		return Sequencer.GetSequencesByTag(tag);
	}

	public bool IsTherePendingChoreography(bool includingSuppressed = true)
	{
		return Sequencer.IsTherePendingSequences(includingSuppressed);
	}

	public IEnumerator coWaitForPendingChoreography()
	{
		yield return StartCoroutine(Sequencer.coWaitForPendingSequencing());
	}

	public Coroutine WaitForPendingChoreography()
	{
		return Sequencer.WaitForPendingSequencing();
	}

	/// <summary>
	/// The returned Sequence is the handle a caller later passes to RemoveSequence.
	/// </summary>
	public Sequence AddSequence(Sequence choreography, int priority = 0)
	{
		return Sequencer.AddSequence(choreography, priority);
	}

	public Sequence AddSequenceViaAction(Action simpleChoreography, int priority = 0, string tag = "")
	{
		return Sequencer.AddSequenceViaAction(simpleChoreography, priority, tag);
	}
	
	public Sequence AddSequence(Func<IEnumerator> sequence, int priority = 0, string tag = "")
	{
		return Sequencer.AddSequence(sequence, priority, tag);
	}

	public Sequence AddDialogSequence(string bundle, string path, int priority = 0, Action<Dialog> dialogReadyCallback = null, string tag = "")
	{
		return Sequencer.AddDialogSequence(bundle, path, priority, dialogReadyCallback, tag);
	}
		
	public bool RemoveSequence(Sequence choreography)
	{
		return Sequencer.RemoveSequence(choreography);
	}

	public int RemoveSequencesByPriority(int priority)
	{
		return Sequencer.RemoveSequencesByPriority(priority);
	}

	public int RemoveSequencesByTag(string tag)
	{
		return Sequencer.RemoveSequencesByTag(tag);
	}
}
