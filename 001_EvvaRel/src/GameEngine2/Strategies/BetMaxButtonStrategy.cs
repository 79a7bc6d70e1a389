/*
 * Controls the bet-max button. Pressing it requests the maximum wager, and each completed wager
 * change recolors the button and swaps its on and off labels, depending on whether the wager sits
 * at the highest valid index. Init must run before any wager event, because it caches the gradient
 * and the two text meshes that the handlers use and then registers both handlers. A press sets
 * shouldBetMax and dispatches CHANGE_WAGER with eBetMax; the next CHANGE_WAGER_COMPLETE triggers
 * ConsumeBetMax, which sends one more wager change and clears the flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using GameEngine2.ModelStrategies;
using static GameEngine2.GameEvents;


namespace GameEngine2.Strategies
{
    public class BetMaxButtonStrategy : AViewStrategy
    {
        /// <summary>
        /// This is a one-shot flag: a press sets it, and the first wager completion with a valid
        /// index consumes it.
        /// </summary>
        protected bool shouldBetMax = false;

        protected GradientController betMaxGradient = null;
        protected tk2dTextMesh betMaxOffText = null;
        protected tk2dTextMesh betMaxOnText = null;

        private UIElementButtonStrategy betMaxButton = null;
        public UIElementButtonStrategy BetMaxButton 
        {
            get 
            {
                return betMaxButton;
            }
            set 
            {
                betMaxButton = value;
            }
        }


        /// <summary>
        /// Each color is built from 0–255 channel values divided by 255. The on pair is used when
        /// the wager is at its highest valid index and the off pair otherwise; both are read on
        /// every completion, so a change applies from the next one.
        /// </summary>
        protected Color betMaxOnStartColor   = new Color(240f / 255f, 146f / 255f, 0f / 255f); 
        protected Color betMaxOnEndColor     = new Color(204f / 255f, 99f / 255f, 2f / 255f);
        protected Color betMaxOffStartColor  = new Color(0 / 255f, 194f / 255f, 240f / 255f);
        protected Color betMaxOffEndColor    = new Color(2f / 255f, 99f / 255f, 204f / 255f);

        public Color BetMaxOnStartColor 
        {
            get 
            {
                return betMaxOnStartColor;
            }
            set 
            {
                betMaxOnStartColor = value;
            }
        }

        public Color BetMaxOnEndColor 
        {
            get 
            {
                return betMaxOnEndColor;
            }
            set 
            {
                betMaxOnEndColor = value;
            }
        }

        public Color BetMaxOffStartColor 
        {
            get 
            {
                return betMaxOffStartColor;
            }
            set 
            {
                betMaxOffStartColor = value;
            }
        }

        public Color BetMaxOffEndColor 
        {
            get 
            {
                return betMaxOffEndColor;
            }
            set 
            {
                betMaxOffEndColor = value;
            }
        }

        public BetMaxButtonStrategy()
        {
        }

        public IEnumerator Init()
        {
            yield return StartCoroutine(BetMaxButton.Init());
            BetMaxButton.setButtonPressedEvent(HandlePressedEvent);

            // Init expects children at Base/Fill, offText and onText under the button's UI
            // element, and caches their components for CheckBetMaxEnabled.
            this.betMaxGradient = GameObjectUtils.GetChildGameObjectByName(BetMaxButton.UIElement, "Base/Fill").GetComponent<GradientController>();
            this.betMaxOffText = GameObjectUtils.GetChildGameObjectByName(BetMaxButton.UIElement, "offText").GetComponent<tk2dTextMesh>();
            this.betMaxOnText = GameObjectUtils.GetChildGameObjectByName(BetMaxButton.UIElement, "onText").GetComponent<tk2dTextMesh>();

            GE2GameManager.GetInstance().Events.RegisterEvent(CoreEvents.CHANGE_WAGER_COMPLETE, Handle_CHANGE_WAGER_COMPLETE);
            GE2GameManager.GetInstance().Events.RegisterEvent(CoreEvents.TUTORIAL_STATE_BETMAX, Handle_TUTORIAL_STATE_BETMAX);

            yield return null;
        }
        
        public void OnDestroy()
        {
            if ( ! GE2GameManager.isApplicationQuitting) 
            {
                // UnRegisterAll(this) removes every handler this component registered, which
                // covers both handlers added in Init.
                GE2GameManager.GetInstance().Events.UnRegisterAll(this);
            }
        }

        protected void ConsumeBetMax()
        {
            if (shouldBetMax)
            {
                // The flag is cleared before dispatching, so the completion that follows this
                // second wager change does not dispatch again. This ends the chain after one extra
                // request.
                shouldBetMax = false;
                // When the value provided is 0 then we just use the max value defined in WagerController
                GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.CHANGE_WAGER, 0);
            }
        }

        protected void CheckBetMaxEnabled(int wagerPerLineIndex)
        {
            // Example: if the highest achieved valid index is 4, a wager at index 4 shows the on
            // colors and label, and a wager at index 3 shows the off ones.
            if (WagerController.GetHighestAchievedValidIndex() == wagerPerLineIndex)
            {
                // The start and end fields and SetGradient get the same pair, so the stored colors
                // and the drawn gradient match.
                this.betMaxGradient.startColor = this.BetMaxOnStartColor;
                this.betMaxGradient.endColor = this.BetMaxOnEndColor;
                this.betMaxGradient.SetGradient(GradientController.Direction.TopToBottom, this.BetMaxOnStartColor, this.BetMaxOnEndColor);
                this.betMaxOnText.gameObject.SetActive(true);
                this.betMaxOffText.gameObject.SetActive(false);
            } 
            else
            {
                this.betMaxGradient.startColor = this.BetMaxOffStartColor;
                this.betMaxGradient.endColor = this.BetMaxOffEndColor;
                this.betMaxGradient.SetGradient(GradientController.Direction.TopToBottom, this.BetMaxOffStartColor, this.BetMaxOffEndColor);
                this.betMaxOnText.gameObject.SetActive(false);
                this.betMaxOffText.gameObject.SetActive(true);
            }
        }

        // This will update our UI based on the CHANGE_WAGER
        protected void Handle_CHANGE_WAGER_COMPLETE(object eventData)
        {
            // Only an int payload is used. Any other type leaves -1, and negative indices are
            // ignored, so they change neither the visuals nor a pending bet max.
            int currentIndex = -1;
            if (eventData.GetType() == typeof(int))
            {
                currentIndex = (int)(eventData);
            }

            if (currentIndex >= 0)
            {
                this.CheckBetMaxEnabled(currentIndex);
                ConsumeBetMax();
            }
        }

        protected void Handle_TUTORIAL_STATE_BETMAX(object eventData)
        {			
			GameObject shroudObject = BetMaxButton.UIElement;
			// The coroutine runs on this component, so it stops if this component's GameObject is
			// destroyed.
			base.StartCoroutine(SlotsTutorialManager.GetInstance().coShroudAutoSpinButtonGE2(shroudObject));
        }

        public void HandlePressedEvent(BaseButton button)
        {
            // The flag is set before dispatching, so a completion delivered during the dispatch
            // already sees it.
            this.shouldBetMax = true;
            GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.CHANGE_WAGER, WagerController.eWagerType.eBetMax);
        }
    }
}
