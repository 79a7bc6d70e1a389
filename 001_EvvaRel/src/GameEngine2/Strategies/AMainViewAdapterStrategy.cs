/*
 * Declares the main view adapter contract as coroutines: setup, credit spending, balance,
 * level-up, challenge and meta event triggers, HUD locking and unlocking, and draining the
 * suppression queue. VisibleHUDItems is a single string, which the shown subclass maps onto a
 * list.
 */
using System.Collections;
using System.Collections.Generic;
using GameEngine2.ModelStrategies;
using static GameEngine2.GameEvents;


namespace GameEngine2.Strategies
{
    public abstract class AMainViewAdapterStrategy : AViewStrategy
    {
		public virtual string VisibleHUDItems { get; set; }
		public abstract IEnumerator Init();
		public abstract IEnumerator SpendCredits(string[] stringParams);
		public abstract IEnumerator TriggerInformOfBalancesEvent();
		public abstract IEnumerator UpdateMainViewHUDItems();
		public abstract IEnumerator TriggerLevelUpEvent();
		public abstract IEnumerator TriggerChallengeEvents();
		public abstract IEnumerator TriggerMetaEvents();
		public abstract IEnumerator LockHud();
		public abstract IEnumerator UnlockHud();
        public abstract IEnumerator DrainSuppressionQueue();
    }
}
