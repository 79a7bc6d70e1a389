/*
 * Steps a list of overlay sub-strategies through a spin, either playing or resolving them. Hide
 * resets the flags, hides each sub-strategy and registers for the analytics log event. A
 * LogStopSpin event then clears runReelOverlay, resolves at once if Run has already finished, and
 * unregisters. Until Hide has registered that handler, runReelOverlay stays true and Resolve does
 * nothing.
 */
using GameEngine2;
using GameEngine2.ModelStrategies;
using UnityEngine;
using System.Collections;


namespace GameEngine2.Strategies {
    public class ReelOverlayStrategy : AReelOverlayStrategy {

        protected bool resolveComplete = false;
        protected bool runComplete = false;
        /// <summary>
        /// Stays true until a LogStopSpin event arrives; while it is true, Run plays the
        /// sub-strategies and Resolve returns at once.
        /// </summary>
        protected bool runReelOverlay = true;

        public ReelOverlayStrategy() {
        }//constructor

        public override IEnumerator Init() {
            ReelColumnLockModelStrategy model = GetReelColumnLockModel();

            foreach (AReelOverlaySubStrategy strat in ReelOverlaySubStrategies) {
                // Each sub-strategy's coroutine is awaited before the next one starts, so they
                // initialise one at a time in list order.
                yield return StartCoroutine(strat.Init(model));
            }
        }//public IEnumerator Init()

        protected IEnumerator Resolve() {
            if (runReelOverlay) {
                yield break;
            }//if(runReelOverlay)

            ReelColumnLockModelStrategy model = GetReelColumnLockModel();

            foreach (AReelOverlaySubStrategy strat in ReelOverlaySubStrategies) {
                // Each sub-strategy is initialised again with the current model before it
                // resolves.
                yield return StartCoroutine(strat.Init(model));
                yield return StartCoroutine(strat.Resolve(model));
            }
            resolveComplete = true;
        }//protected IEnumerator Resolve()

        protected ReelColumnLockModelStrategy GetReelColumnLockModel() {
            // Looked up on each Init, Run and Resolve call rather than kept in a field.
            ReelColumnLockModelStrategy model = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<ReelColumnLockModelStrategy>(string.Empty, string.Empty, true);
            return model;
        }//protected ReelColumnLockModelStrategy GetReelColumnLockModel()

        protected void Handle_ANALYTICS_LOG_EVENT(object eventData) {
            if ((eventData as AnalyticsEventData).Handler == AnalyticsEventData.AnalyticsEventHandler.LogStopSpin) {
                runReelOverlay = false;

                if (runComplete) {
                    // If Run has not finished yet, no resolve starts here; the next Run call sees
                    // runReelOverlay false and resolves instead.
                    StartCoroutine(Resolve());
                }//if(runComplete)
                GE2GameManager.GetInstance().Events.UnRegisterAll(this);

            }//if((eventData as AnalyticsEventData).Handler == AnalyticsEventData.AnalyticsEventHandler.LogStopSpin)
        }//protected void Handle_ANALYTICS_LOG_EVENT(object eventData)

        public override IEnumerator Run() {
            if (!runReelOverlay) {
                yield return StartCoroutine(Resolve());
                yield break;
            } //if(!runReelOverlay)

            ReelColumnLockModelStrategy model = GetReelColumnLockModel();

            foreach (AReelOverlaySubStrategy strat in ReelOverlaySubStrategies) {
                yield return StartCoroutine(strat.Run(model));
            }//foreach(AReelOverlaySubStrategy subStrat in reelOverlaySubStrategies) {
            runComplete = true;
        }//public IEnumerator Run()

        public override IEnumerator Hide() {
            // Clearing both flags and setting runReelOverlay back to true prepares the next spin
            // before the handler is registered again.
            this.runComplete = this.resolveComplete = false;
            runReelOverlay = true;

            GE2GameManager.GetInstance().Events.UnRegisterAll(this);

            foreach (AReelOverlaySubStrategy strat in ReelOverlaySubStrategies) {
                yield return StartCoroutine(strat.Hide());
            }//foreach(AReelOverlaySubStrategy subStrat in reelOverlaySubStrategies) {

            // Registered after the earlier UnRegisterAll and after every sub-strategy has hidden,
            // which arms the handler for the coming spin.
            GE2GameManager.GetInstance().Events.RegisterEvent( GameEvents.CoreEvents.ANALYTICS_LOG_EVENT, Handle_ANALYTICS_LOG_EVENT);
            
        }//public IEnumerator Hide()

        public void OnDestroy() {
            // Skips the manager lookup and the unregistering while the application is quitting.
            if (!GE2GameManager.isApplicationQuitting) {
                GE2GameManager.GetInstance().Events.UnRegisterAll(this);
            }//if (!GE2GameManager.isApplicationQuitting)
        }//public void OnDestroy()
    }//public class ReelOverlayStrategy : AReelOverlayStrategy
}//namespace GameEngine2.Strategies
