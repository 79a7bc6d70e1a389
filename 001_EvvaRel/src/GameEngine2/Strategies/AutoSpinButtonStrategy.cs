/*
 * Drives a row of auto-spin buttons that unlock as the player levels up. Init runs each button's
 * own Init in turn, wires the pressed and locked-pressed handlers, computes the locks and
 * subscribes to level-up so the locks are recomputed. A press on an unlocked button logs an
 * analytics event, writes that button's spin count to the writable model as AutoSpinsRemaining and
 * plays a sound. A press on a locked one toggles a shared tooltip naming the unlock level. Buttons
 * and unlock entries are paired by list position, so processLocks must have run before either
 * handler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using GameEngine2.ModelStrategies;
using static GameEngine2.GameEvents;


namespace GameEngine2.Strategies
{
    public class AutoSpinButtonStrategy : AViewStrategy
    {
        /// <summary>
        /// One tooltip is shared by all the buttons; it is created on the first locked press and
        /// reused after that.
        /// </summary>
        protected Tooltip tooltip;

        public AutoSpinButtonStrategy()
        {
        }

        protected List<UIElementButtonStrategy> autoSpinButtons = null;
        private List<MetaInfoUnlock> autoSpinUnlocks = null;

        /// <summary>
        /// This offset is passed to Tooltip.Create only, so it applies just when the tooltip is
        /// first created.
        /// </summary>
        protected Vector3 tooltipOffset = new Vector3(0, 10, -10);
        
        public List<UIElementButtonStrategy> AutoSpinButtons 
        {
            get { return autoSpinButtons; }
            set { autoSpinButtons = value; }
        }

        public Vector3 TooltipOffset
        {
            get { return tooltipOffset; }
            set { tooltipOffset = value; }
        }

        public IEnumerator Init()
        {
            foreach (UIElementButtonStrategy autoSpinButton in AutoSpinButtons)
            {
                // Need to StartCoroutine the UIElementButtonStrategy.Init() so that it runs serially with other UIElementButtonStrategy.Init() coroutines (this fixes autospin undefined behavior)
                yield return StartCoroutine(autoSpinButton.Init());
                autoSpinButton.setButtonPressedEvent(HandlePressedEvent);
                autoSpinButton.setLockedButtonPressedEvent(HandleLockedButtonPressedEvent);
            }

            this.processLocks(); // Initial call override locks calculated at initialization.

            EventManager.LevelUpStart += this.OnLevelUpStart; // Tooltips are long, so tap a location to make it disappear - it also vanishes when leveling.
            
            yield return null;
        }


        public void OnDestroy()
        {
            if ( ! GE2GameManager.isApplicationQuitting) 
            {
                EventManager.LevelUpStart -= this.OnLevelUpStart;
            }
        }

        protected void processLocks()
        {
            int currentLevel = PlayerProgressManager.GetInstance().currentLevel;
            this.autoSpinUnlocks = GE2GameManager.GetInstance().GetAutoSpinUnlocks();

            int buttonIndex = 0;
            foreach (UIElementButtonStrategy autoSpinButton in AutoSpinButtons) 
            {
                // The unlock list is indexed by button position, so it needs at least as many
                // entries as there are buttons. A button stays locked while the level is below its
                // entry's level: level 4 against an unlock level of 5 locks it, and level 5
                // unlocks it.
                autoSpinButton.IsLocked = currentLevel < this.autoSpinUnlocks[buttonIndex].level;
                buttonIndex++;
            }
        }

        /// <summary>
        /// The parameters are unused; any level-up recomputes every lock from the player's current
        /// level.
        /// </summary>
        public void OnLevelUpStart(int newLevel, decimal chipAmount, decimal loyaltyAmount)
        {
            this.processLocks();
        }

        public void HandlePressedEvent(BaseButton button)
        {
            // A linear search finds the pressed button's position. If no button matches, itemIndex
            // ends equal to Count and the guard below ignores the press.
            int itemIndex = 0;
            foreach (UIElementButtonStrategy autoSpinButton in AutoSpinButtons)
            {
                if (autoSpinButton.ButtonComponent == button)
                {
                    break;
                }
                ++itemIndex;
            }

            if (itemIndex < AutoSpinButtons.Count)
            {
                AnalyticsEventData tAnalyticsEventData = new AnalyticsEventData();
                tAnalyticsEventData.Handler = AnalyticsEventData.AnalyticsEventHandler.LogAutoSpinSelect;
                // Example: pressing the second button gives itemIndex 1, so the value of
                // autoSpinUnlocks[1], cast to int, is both logged and stored as the remaining auto
                // spins.
                tAnalyticsEventData.Value = (int)(this.autoSpinUnlocks[itemIndex].value);

                GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.ANALYTICS_LOG_EVENT, tAnalyticsEventData);

                GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<int>("AutoSpinsRemaining", (int)(this.autoSpinUnlocks[itemIndex].value));
                GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, "OnAutoSpin"); // Sound
            }
        }

        public void HandleLockedButtonPressedEvent(BaseButton button)
        {
            int itemIndex = 0;

            foreach (UIElementButtonStrategy autoSpinButton in AutoSpinButtons) 
            {
                if (autoSpinButton.ButtonComponent == button)
                {
                    break;
                }
                ++itemIndex;
            }

            if (itemIndex < AutoSpinButtons.Count)
            {
                UIElementButtonStrategy targetObject = AutoSpinButtons[itemIndex];
                // The unlock level is captured for the closure below, so the text names the level
                // of the button that was actually pressed.
                int unlockLevel = this.autoSpinUnlocks[itemIndex].level;

                System.Action<Tooltip> postCreateAction = delegate(Tooltip tooltip)
                {
                    // A hidden tooltip is shown with the level text, and one that is already
                    // showing is hidden, so a second tap dismisses it.
                    if ( ! tooltip.showing)
                    {
                        tooltip.Show("UNLOCKS AT LEVEL " + unlockLevel, 0.0f, 2.0f);
                    }
                    else
                    {
                        tooltip.Hide(true);
                    }
                };

                // The tooltip is attached to whichever locked button is pressed first; later
                // presses on other locked buttons toggle that same instance and do not create a
                // new one.
                if (this.tooltip == null)
                {
                    Tooltip.Create(targetObject.ButtonComponent.gameObject, TooltipOffset, delegate(Tooltip tooltip)
                     {
                         this.tooltip = tooltip;
                         postCreateAction(this.tooltip);
                     });
                }
                else
                {
                    postCreateAction(this.tooltip);
                }
            }
        }

    }
}
