/*
 * Runs an ordered list of coroutine-producing terms one after another on a host MonoBehaviour, and
 * each term finishes before the next starts. Nested container classes wrap plain actions,
 * asset-bundle dialogs and real-time waits into the same Func<IEnumerator> shape. SetCoroutineObj
 * must be called before any run method, because every coroutine is started on mono. KillSequence
 * unregisters the event containers recorded through AddEventContainer.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class Sequence
{
    public string Tag { get; private set; }
    private Coroutine runningCoroutine;

    protected MonoBehaviour mono;
    /// <summary>
    /// Read by SequencePriorityQueue.RemoveViewDependentSequences, which drops every queued
    /// sequence whose flag is false.
    /// </summary>
    public bool ViewIndependent;

    protected List<Func<IEnumerator>> TermList = new List<Func<IEnumerator>>();
    protected List<EventSequenceContainer> events = new List<EventSequenceContainer>();


    public void SetCoroutineObj(MonoBehaviour obj)
    {
        mono  = obj;
    }

    public bool IsSequenceFinished { get; protected set; }

    public Sequence(Func<IEnumerator> term, string tag = "")
    {
        init();
        TermList.Add(term);
        this.Tag = tag;
    }

    public Sequence(List<Func<IEnumerator>> terms, string tag = "")
    {
        init();
        // Keeps the caller's list itself rather than a copy, so later changes to that list change
        // this sequence's terms.
        TermList = terms;
        this.Tag = tag;
    }

    public Sequence(params Func<IEnumerator>[] terms)
    {
        init();
        // Tag is not set here or in the params Action constructor, so it stays null and matches no
        // string tag, not even the empty default the tagged constructors use.
        TermList = new List<Func<IEnumerator>>(terms);
    }

    public Sequence(Action term, string tag = "")
    {
        init();
        TermContainer container = new TermContainer(term);
        TermList.Add(container.RunTerm);
        this.Tag = tag;
    }

    public Sequence(List<Action> terms, string tag = "")
    {
        init();
        foreach (Action term in terms)
        {
            TermContainer container = new TermContainer(term);
            TermList.Add(container.RunTerm);
        }

        this.Tag = tag;
    }

    public Sequence(params Action[] terms)
    {
        init();
        foreach (Action term in terms)
        {
            TermContainer container = new TermContainer(term);
            TermList.Add(container.RunTerm);
        }
    }

    public Sequence(string bundle, string path, Action<Dialog> setupCallback, string tag = "")
    {
        init();
        DialogTermContainer container = new DialogTermContainer(this, bundle, path, setupCallback);
        TermList.Add(container.RunTerm);
        this.Tag = tag;
    }

    public void SetTag(string tag)
    {
        this.Tag = tag;
    }

    protected virtual void init()
    {

        IsSequenceFinished = false;
    }

    public virtual void KillSequence()
    {
        // Loops over a snapshot of events, so the list may change while containers unregister.
        var list = new List<EventSequenceContainer>(events);
        foreach (var eventSequenceContainer in list)
        {
            eventSequenceContainer.UnRegisterEvent();
        }
    }

    public virtual IEnumerator coRunSequence()
    {
        // Yields on the inner run, so a caller that yields on this enumerator resumes only after
        // every term has finished.
        runningCoroutine = mono.StartCoroutine(coRunSequence(null));
        yield return runningCoroutine;
    }

    public virtual Coroutine RunSequence()
    {
        runningCoroutine = mono.StartCoroutine(coRunSequence(null));
        return runningCoroutine;
    }

    protected IEnumerator coRunSequence(Action callback)
    {
        int i = 0;
        // Count is read again on each pass, so terms appended while the sequence is running still
        // run, in order.
        while(i < TermList.Count)
        {
            Func<IEnumerator> actionTerm = TermList[i];
            yield return mono.StartCoroutine(actionTerm.Invoke());
            ++i;
        }
        // The callback runs before IsSequenceFinished becomes true.
        if(callback != null)
        {
            callback.Invoke();
        }
        IsSequenceFinished = true;
    }

    public void RunSequence(Action callback)
    {
        runningCoroutine = mono.StartCoroutine(coRunSequence(callback));
    }

    public void StopSequence()
    {
        // Stops only the stored coroutine; IsSequenceFinished stays false and no callback runs.
        if(runningCoroutine != null)
        {
            mono.StopCoroutine(runningCoroutine);
        }
        runningCoroutine = null;
    }

    #region AppendTermMethods

    public void AppendTerm(Func<IEnumerator> term)
    {
        TermList.Add(term);
    }

    public void AppendTermViaAction(Action term)
    {
        TermContainer container = new TermContainer(term);
        TermList.Add(container.RunTerm);
    }

    public void AppendDialogTerm(string bundle, string path, Action<Dialog> setupCallback = null)
    {
        DialogTermContainer container = new DialogTermContainer(this, bundle, path, setupCallback);
        TermList.Add(container.RunTerm);
    }

    public void AppendWaitTime(float time)
    {
        WaitTimeTermContainer container = new WaitTimeTermContainer(time);
        TermList.Add(container.RunTerm);
    }

    #endregion

    #region TermContainers

    public class TermContainer
    {
        public Action ActionToRun;
        public TermContainer(Action action)
        {
            this.ActionToRun = action;
        }

        /// <summary>
        /// Waits one frame before invoking, so even an action term, or a null one, takes at least a
        /// frame.
        /// </summary>
        public IEnumerator RunTerm()
        {
            yield return null;
            if(ActionToRun != null)
            {
                ActionToRun();
            }
        }
    }

    public class DialogTermContainer
    {
        private Action<Dialog> dialogSetup;
        private string bundle;
        private string path;

        /// <summary>
        /// Never reset, so if this term runs again after a close has been seen, it doesn't wait.
        /// </summary>
        private bool dialogClosed = false;

        private EventSequenceContainer eventObj;

        public DialogTermContainer(Sequence owner, string bundle, string path, Action<Dialog> setupCallback)
        {
            this.bundle = bundle;
            this.path = path;
            this.dialogSetup = setupCallback;
            eventObj = new EventSequenceContainer(owner, () =>
            {
                EventManager.DialogClosed += DialogClosedHandler;
            }, () =>
            {
                EventManager.DialogClosed -= DialogClosedHandler;
            });
        }

        /// <summary>
        /// The first DialogClosed after registration ends the term, whichever dialog it reports;
        /// the handler also unsubscribes itself.
        /// </summary>
        private void DialogClosedHandler(Dialog d)
        {
            dialogClosed = true;
            eventObj.UnRegisterEvent();
        }

        public IEnumerator RunTerm()
        {
            DialogManager.GetInstance().ShowDialogInAssetBundle(bundle, path,
                d =>
                {
                    // The subscription starts only when the dialog-ready callback fires, so a
                    // close that happens before then goes unseen.
                    eventObj.RegisterEvent();
                    if (dialogSetup != null)
                    {
                        dialogSetup(d);
                    }
                });
            while(!dialogClosed)
            {
                yield return null;
            }
        }
    }

    public class WaitTimeTermContainer
    {
        private float waitTime;

        public WaitTimeTermContainer(float time)
        {
            this.waitTime = time;
        }

        /// <summary>
        /// Counts unscaled time, so the wait runs on while Time.timeScale is 0; for example, 0.5 at
        /// 60 fps is about 30 frames. A zero or negative time ends without yielding.
        /// </summary>
        public IEnumerator RunTerm()
        {
            float time = 0;
            while(time < waitTime)
            {
                time += Time.unscaledDeltaTime;
                yield return null;
            }
        }
    }

    public void AddEventContainer(EventSequenceContainer container)
    {
        events.Add(container);
    }

    public void RemoveEventContainer(EventSequenceContainer container)
    {
        events.Remove(container);
    }
    #endregion
}
