/*
 * Runs Sequences one at a time: the next one is taken from a SequencePriorityQueue when the
 * current one ends, when one is added, or when suppression is released. checkForNewSequenceToRun
 * is the only place a sequence starts; startNextSequence runs it on the host MonoBehaviour and
 * then calls the check again, which chains through the queue. Suppression is a numeric threshold,
 * suppressionLevel, passed to the queue on each dequeue, so work it holds back stays queued.
 * Raising suppression never interrupts the sequence already running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class SingleSequencer
{
    private SequencePriorityQueue masterQueue = new SequencePriorityQueue();
    private MonoBehaviour CoroutineObject;
    /// <summary>
    /// Only reported by IsSequencingSuppressed; whether a sequence starts depends on
    /// suppressionLevel alone.
    /// </summary>
    private bool suppressSequencing;

    /// <summary>
    /// Starts at -1, the same value a full release sets.
    /// </summary>
    private int suppressionLevel = -1;

    /// <summary>
    /// True from dequeue until startNextSequence finishes, so a second sequence can't start
    /// alongside the first.
    /// </summary>
    private bool sequenceRunning;

    public Sequence currentSequence { get; private set; }

    public const int PRIORITY_RELEASE_ALL = -1;
    public const int PRIORITY_LOWEST = 0;
    public const int PRIORITY_HIGHEST = 10000;
    /// <summary>
    /// One above PRIORITY_HIGHEST, so suppressing at this level also holds back priority 10000.
    /// </summary>
    public const int PRIORITY_SUPPRESS_ALL = PRIORITY_HIGHEST + 1;

    public SingleSequencer(MonoBehaviour coroutineObj)
    {
        CoroutineObject = coroutineObj;
    }

    /// <summary>
    /// Will Stop and kill the current Sequence and also halts the coroutine.
    /// </summary>
    public void KillSequencer()
    {
        // Needs a current sequence: with currentSequence null this line throws. StopAllCoroutines
        // ends every coroutine on the host, not just this sequencer's, and queued sequences wait
        // for the next add, release or check.
        currentSequence.KillSequence();
        currentSequence = null;
        CoroutineObject.StopAllCoroutines();

        sequenceRunning = false;
    }

    #region SupressionMethods
    /// <summary>
    /// Suppresses the execution of sequences temp. Anything higher than the given parameter will continue it's execution.
    /// </summary>
    /// <param name="maxSuppressionLevel">Should be 0 through 10,000</param>
    public void SuppressSequencingByPriority(int maxSuppressionLevel = PRIORITY_SUPPRESS_ALL)
    {
        suppressSequencing = true;
        // Clamps to PRIORITY_SUPPRESS_ALL, and the level only rises: at level 50, a call with 20
        // leaves it at 50.
        if (maxSuppressionLevel >= PRIORITY_SUPPRESS_ALL)
        {
            maxSuppressionLevel = PRIORITY_SUPPRESS_ALL;
        }
        if (maxSuppressionLevel > suppressionLevel)
        {
            suppressionLevel = maxSuppressionLevel;
        }
    }

    /// <summary>
    /// Releases some Sequencing by priority. If no parameters are given and all sequencing is suppressed, all supression will be lifted.
    /// <para>Passing -1 to this function will force all sequencing suppression to be released.</para>
    /// </summary>
    public void ReleaseSequencingByPriority(int maxReleaseLevel = -1)
    {
        // Any value of -1 or below is a full release: the flag is cleared and the level goes back
        // to -1.
        if (maxReleaseLevel <= -1)
        {
            maxReleaseLevel = -1;
            suppressSequencing = false;
            suppressionLevel = maxReleaseLevel;
        }
        else if (maxReleaseLevel <= suppressionLevel)
        {
            // Partial release: level 10001 released at 500 becomes 499. A value above the current
            // level leaves it unchanged but still triggers a check, and the suppressed flag stays
            // set.
            suppressionLevel = maxReleaseLevel - 1; //-1 to account for the priority_lowest value of 0.
        }

        checkForNewSequenceToRun();
    }

    public IEnumerator coSuppressAllUntilCoroutineFinishes(Func<IEnumerator> coToWaitOn, bool releaseAllWhenDone = false)
    {
        int previousSuppressionLevel = suppressionLevel;
        bool prevSuppression = suppressSequencing;

        SuppressSequencingByPriority(PRIORITY_SUPPRESS_ALL);
        yield return CoroutineObject.StartCoroutine(coToWaitOn());

        // Restores the saved state rather than releasing, so suppress or release calls made by
        // others during the wait are overwritten.
        suppressSequencing = prevSuppression;
        suppressionLevel = previousSuppressionLevel;
        checkForNewSequenceToRun();

        if(releaseAllWhenDone)
        {
            ReleaseSequencingByPriority();
        }
    }

    public Coroutine SuppressAllUntilCoroutineFinishes(Func<IEnumerator> coToWaitOn, bool releaseAllWhenDone = false)
    {
        return CoroutineObject.StartCoroutine(coSuppressAllUntilCoroutineFinishes(coToWaitOn,releaseAllWhenDone));
    }

    public IEnumerator coSuppressAllUntilCoroutineFinishes(Coroutine coToWaitOn, bool releaseAllWhenDone = false)
    {
        int previousSuppressionLevel = suppressionLevel;
        bool prevSuppression = suppressSequencing;

        SuppressSequencingByPriority(PRIORITY_SUPPRESS_ALL);
        // The coroutine is already running; yielding on it waits until it ends.
        yield return coToWaitOn;

        suppressSequencing = prevSuppression;
        suppressionLevel = previousSuppressionLevel;
        checkForNewSequenceToRun();

        if(releaseAllWhenDone)
        {
            ReleaseSequencingByPriority();
        }
    }

    public Coroutine SuppressAllUntilCoroutineFinishes(Coroutine coToWaitOn, bool releaseAllWhenDone = false)
    {
        return CoroutineObject.StartCoroutine(coSuppressAllUntilCoroutineFinishes(coToWaitOn, releaseAllWhenDone));
    }

    public bool IsSequencingSuppressed()
    {
        return suppressSequencing;
    }

    #endregion

    #region SequenceRunningMethods

    private IEnumerator startNextSequence()
    {
        // Yields on the Coroutine from RunSequence, so execution resumes only after all its terms
        // are done.
        yield return currentSequence.RunSequence();
        
        currentSequence = null;
        sequenceRunning = false;
        // Chains to the next eligible sequence, so the queue drains without outside calls.
        checkForNewSequenceToRun();
    }

    private void checkForNewSequenceToRun()
    {
        // Go fetch a new sequence if conditions are met.
        if (!sequenceRunning && !masterQueue.Empty)
        {
            // Dequeues with suppressionLevel as the threshold; a null result means nothing queued
            // may run yet, and sequenceRunning stays false.
            currentSequence = masterQueue.DequeueIfAbovePriority(suppressionLevel);
            if (currentSequence != null)
            {
                sequenceRunning = true;
                CoroutineObject.StartCoroutine(startNextSequence());
            }
        }
    }
    #endregion

    #region ADD_REMOVE_HELPER
    public List<Sequence> GetSequencesByTag(string tag)
    {
        List<Sequence> returnList = new List<Sequence>();
        // The running sequence is listed first, ahead of queued matches.
        if(currentSequence != null && currentSequence.Tag == tag)
        {
            returnList.Add(currentSequence);
        }
        returnList.AddRange(masterQueue.GetSequencesByTag(tag));
        return returnList;
    }

    public bool IsTherePendingSequences(bool includingSuppressed = true)
    {
        bool retval = false;
        int priority = suppressionLevel;
        if(includingSuppressed)
        {
            // A threshold of -1 counts every queued sequence, suppressed or not.
            priority = PRIORITY_RELEASE_ALL;
        }

        retval = masterQueue.ItemsExistWithHigherPriority(priority);

        if(retval)
        {
            // Side effect: finding pending work may start a sequence here.
            checkForNewSequenceToRun();
        }
        // A running sequence counts as pending even when the queue is empty.
        return retval || currentSequence != null;
    }

    public IEnumerator coWaitForPendingSequencing()
    {
        do
        {
            // Polls every 0.05 s and always waits at least once; queued sequences that suppression
            // holds back don't keep it waiting.
            yield return new WaitForSeconds(0.05f);
        }
        while (IsTherePendingSequences(false));
    }

    public Coroutine WaitForPendingSequencing() {
        return CoroutineObject.StartCoroutine(coWaitForPendingSequencing());
    }

    public Sequence AddSequence(Sequence choreography, int priority = PRIORITY_LOWEST)
    {
        // Must come before queuing, since the Sequence starts its coroutines on this host. If the
        // sequencer is idle and the priority gets past the threshold, the sequence starts inside
        // this call, before it is returned.
        choreography.SetCoroutineObj(CoroutineObject);
        masterQueue.Enqueue(choreography, priority);

        checkForNewSequenceToRun();

        return choreography;
    }

    /// <summary>
    /// Wraps a single action in a <see cref="Sequence"/> and queues it.
    /// </summary>
    public Sequence AddSequenceViaAction(Action simpleSequencing, int priority = PRIORITY_LOWEST, string tag = "")
    {
        Sequence sequence = new Sequence(simpleSequencing, tag);
        sequence.SetCoroutineObj(CoroutineObject);
        masterQueue.Enqueue(sequence, priority);

        checkForNewSequenceToRun();

        return sequence;
    }

    /// <summary>
    /// Wraps a single coroutine in a <see cref="Sequence"/> and queues it.
    /// </summary>
    public Sequence AddSequence(Func<IEnumerator> sequence, int priority = 0, string tag = "")
    {
        Sequence sequenceObj =  new Sequence(sequence, tag);
        sequenceObj.SetCoroutineObj(CoroutineObject);
        masterQueue.Enqueue(sequenceObj, priority);

        checkForNewSequenceToRun();

        return sequenceObj;
    }

    public Sequence AddDialogSequence(string bundle, string path, int priority = 0, Action<Dialog> dialogReadyCallback =null, string tag = "")
    {
        Sequence sequenceObj = new Sequence(bundle, path, dialogReadyCallback, tag);
        sequenceObj.SetCoroutineObj(CoroutineObject);
        masterQueue.Enqueue(sequenceObj, priority);

        checkForNewSequenceToRun();

        return sequenceObj;
    }

    public bool RemoveSequence(Sequence choreography)
    {
        // Works on the queue only; it doesn't stop currentSequence.
        bool returnValue = masterQueue.Remove(choreography);
        return returnValue;
    }

    /// <summary>
    /// Dequeue all <see cref="Sequence"/> objects with the parameter-provided priority.
    /// </summary>
    public int RemoveSequencesByPriority(int priority)
    {
        return masterQueue.DequeueWithPriority(priority);
    }

    /// <summary>
    /// Removes all matching Sequence objects from the <see cref="SingleSequencer"/>
    /// </summary>
    public int RemoveSequencesByTag(string tag)
    {
        // Matches are removed at every priority; the running sequence isn't touched.
        return masterQueue.RemoveSequencesByTag(tag);
    }

    /// <summary>
    /// Removes all Sequence objects that are not view independent from the <see cref="SingleSequencer"/>
    /// </summary>
    public int RemoveViewDependentSequences()
    {
        return masterQueue.RemoveViewDependentSequences();
    }

    #endregion
}
