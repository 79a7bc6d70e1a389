/*
 * Runs the post-spin win presentation as one coroutine sequence. It plays an optional pre-cycle
 * phase from the win cycler and an optional n-of-a-kind animation, starts a win celebration in
 * parallel, then shows, hides and cycles outcomes through the win cycler. Three flags track
 * progress so callers can yield on WaitPreCycleIsOver or WaitUntilDone. Init must run before Play,
 * because it adds the private component that hosts every coroutine and registers handlers that
 * call CleanUp on a skip state change or on leaving the game. CleanUp stops the hosted coroutines,
 * clears the flags and resets each sub-strategy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameEngine2;
using static GameEngine2.GameEvents;
using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
	/// <summary>
	/// Contract for an outcome sequence: start it with Play, wait on it with the two waiters, and
	/// stop it with CleanUp.
	/// </summary>
	public abstract class AGarvetraOutcomeSequenceStrategy : AViewStrategy
	{
		public abstract void Play();
		public abstract IEnumerator WaitUntilDone();
        public abstract IEnumerator WaitPreCycleIsOver();
		public abstract void CleanUp();
	}

    public class GarvetraOutcomeSequenceStrategy : AGarvetraOutcomeSequenceStrategy
    {
        /// <summary>
        /// Hosts every coroutine this strategy starts, so CleanUp's StopAllCoroutines stops them
        /// without touching coroutines started on this strategy's own component.
        /// </summary>
        protected MonoBehaviour coroutineRunner;
        protected bool isPlaying;
        protected bool isInPrecycle;

        /// <summary>
        /// True while the celebration poll runs. WaitUntilDone also waits on it because the
        /// celebration runs alongside the rest of the sequence and can outlast isPlaying.
        /// </summary>
        protected bool isCountingUp;

        protected ANOfAKindStrategy nOfAKindStrategy;
        protected AGarvetraWinCelebrationStrategy garvetraWinCelebrationStrategy;
        protected AWinCyclerStrategy winCyclerStrategy;
        /// <summary>
        /// Seconds between the outcomes being shown and hiding plus cycling starting.
        /// </summary>
        protected float cyclePaylinesDelay = 0.1f;

        public GarvetraOutcomeSequenceStrategy()
        {

        }

        public void Init()
        {
            GE2GameManager.GetInstance().Events.RegisterEvent(CoreEvents.CHANGE_STATE, Handle_CHANGE_STATE);
            GE2GameManager.GetInstance().Events.RegisterEvent(CoreEvents.LEAVE_GAME, Handle_LEAVE_GAME);

            // The runner is null until Init runs, and Play and CleanUp call through it, so calling
            // either earlier throws a NullReferenceException.
            coroutineRunner = gameObject.AddComponent<CoroutineRunner>();
        }

        public void OnDestroy()
        {
            // Unregistering is skipped while the application is quitting.
            if (!GE2GameManager.isApplicationQuitting)
            {
                GE2GameManager.GetInstance().Events.UnRegisterAll(this);
            }
        }

        private IEnumerator DoSequence()
        {
            isPlaying = true;
            // StartCoroutine runs this body up to its first yield before Play returns, so these
            // flags are already set when Play's caller starts waiting.
            isInPrecycle = true;

            if (winCyclerStrategy != null)
            {
                yield return coroutineRunner.StartCoroutine(winCyclerStrategy.PreCycleEvents());
            }
            isInPrecycle = false;

            if (nOfAKindStrategy != null)
            {
                yield return coroutineRunner.StartCoroutine(nOfAKindStrategy.Play());
                // The n-of-a-kind cleanup follows its play directly, before the celebration
                // starts.
                nOfAKindStrategy.CleanUp();
            }

            if (garvetraWinCelebrationStrategy != null)
            {
                isCountingUp = true;
                // Neither coroutine is yielded, so the celebration and its poll run alongside the
                // outcome display.
                coroutineRunner.StartCoroutine(garvetraWinCelebrationStrategy.Play());
                coroutineRunner.StartCoroutine(PollWinCelebration());
            }

            if (winCyclerStrategy != null)
            {
                yield return coroutineRunner.StartCoroutine(winCyclerStrategy.ShowOutcomes());
                yield return new WaitForSeconds(CyclePaylinesDelay);
                // Hiding is started without waiting, and CycleOutcomes is called in the same
                // frame, so the two can overlap.
                coroutineRunner.StartCoroutine(winCyclerStrategy.HideOutcomes());
                winCyclerStrategy.CycleOutcomes();
            }

            isPlaying = false;
        }

        private IEnumerator PollWinCelebration()
        {
            isCountingUp = true;
            if (garvetraWinCelebrationStrategy != null)
            {
                // isCountingUp stays true for as long as IsDoneRollingUp returns true, checked
                // once per frame.
                while (garvetraWinCelebrationStrategy.IsDoneRollingUp())
                {
                    yield return null;
                }
            }
            isCountingUp = false;
        }

        protected void Handle_CHANGE_STATE(object eventData)
        {
            // Only the state string "OnSkip" cuts the sequence short; other states and non-string
            // data leave it running.
            if (eventData as string == "OnSkip")
            {
                CleanUp();
            }
        }

        protected void Handle_LEAVE_GAME(object eventData)
        {
            CleanUp();
        }

        public ANOfAKindStrategy NOfAKindStrategy
        {
            get
            {
                return nOfAKindStrategy;
            }
            set
            {
                nOfAKindStrategy = value;
            }
        }

        public AGarvetraWinCelebrationStrategy GarvetraWinCelebrationStrategy
        {
            get
            {
                return garvetraWinCelebrationStrategy;
            }
            set
            {
                garvetraWinCelebrationStrategy = value;
            }
        }

        public AWinCyclerStrategy WinCyclerStrategy
        {
            get
            {
                return winCyclerStrategy;
            }
            set
            {
                winCyclerStrategy = value;
            }
        }

        public float CyclePaylinesDelay
        {
            get
            {
                return cyclePaylinesDelay;
            }
            set
            {
                cyclePaylinesDelay = value;
            }
        }

        #region AGarvetraOutcomeSequenceStrategy implementation
        public override void Play()
        {
            coroutineRunner.StartCoroutine(DoSequence());
        }

        public override IEnumerator WaitUntilDone()
        {
            // Returns only when both the main sequence and the celebration poll have ended, or
            // when CleanUp has cleared both flags.
            while (isPlaying || isCountingUp)
            {
                yield return null;
            }
        }

        public override IEnumerator WaitPreCycleIsOver()
        {
            while (isInPrecycle)
            {
                yield return null;
            }
        }

        public override void CleanUp()
        {
            // Stops every coroutine on the runner, including a running DoSequence and
            // PollWinCelebration, before the flags are cleared.
            coroutineRunner.StopAllCoroutines();
            isPlaying = false;
            isInPrecycle = false;
            isCountingUp = false;

            if (nOfAKindStrategy != null)
            {
                nOfAKindStrategy.CleanUp();
            }

            if (garvetraWinCelebrationStrategy != null)
            {
                garvetraWinCelebrationStrategy.CleanUp();
            }

            if (winCyclerStrategy != null)
            {
                // These coroutines start after StopAllCoroutines, so it does not cut them off.
                // They run in parallel and are not awaited before Reset is called.
                coroutineRunner.StartCoroutine(winCyclerStrategy.HideBonusHighlight());
                coroutineRunner.StartCoroutine(winCyclerStrategy.HideOutcomes());
                coroutineRunner.StartCoroutine(winCyclerStrategy.EndCycleOutcomes());
                coroutineRunner.StartCoroutine(winCyclerStrategy.CleanUp());
                winCyclerStrategy.Reset();
            }
        }
        #endregion

        /// <summary>
        /// Empty component added in Init only to host this strategy's coroutines.
        /// </summary>
        private class CoroutineRunner : MonoBehaviour
        {
        }
    }

}
