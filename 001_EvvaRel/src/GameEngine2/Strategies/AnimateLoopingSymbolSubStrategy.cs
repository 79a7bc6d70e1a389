/*
 * Plays Animator states on the current symbol's child object during highlight and clean-up, with a
 * looping guard. ShowHighlight plays AnimateState1 on the target symbol and marks the slot's State
 * as "Looping". Later ShowHighlight calls then leave at once until CleanUp plays the closing state
 * and clears State. Both steps can be limited to game states listed in ActiveStates, which is read
 * from the writable game model's "CurrentState" element.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
    public class AnimateLoopingSymbolSubStrategy : ASlotSymbolSubStrategy
    {
        /// <summary>
        /// Set by Init and again by each highlight or clean-up call. Animate looks up the symbol
        /// object through this, so the most recent caller's dictionary is the one used.
        /// </summary>
        public ASlotSymbolStrategy SlotSymbol
        {
            get;
            set; 
        }

        public string TargetSymbol
        {
            get;
            set;
        }

        public string AnimateState1
        {
            get;
            set;
        }

        public string AnimateState2
        {
            get;
            set;
        }

        /// <summary>
        /// A null or empty list allows animation in any game state. Otherwise the current state
        /// must match one entry exactly.
        /// </summary>
        public List<string> ActiveStates
        {
            get;
            set;
        }

        #region Spin Flow
        public override void Init(ASlotSymbolStrategy slotSymbolStrategy)
        {
            SlotSymbol = slotSymbolStrategy;
        }

        #endregion
        #region Invokable
        /// <summary>
        /// Only the first parameter is used. An empty array leaves the previous target in place.
        /// </summary>
        public void SetTargetSymbol(string[] parameters)
        {
            if (parameters.Length > 0)
            {
                TargetSymbol = parameters[0];
            }
        }

        public void ClearTargetSymbol()
        {
            TargetSymbol = string.Empty;
        }


        /// <summary>
        /// Does nothing when no slot symbol is set or the name is not a key of its
        /// SymbolDictionary. The Animator is looked up on the symbol object itself, and no check is
        /// made that the state exists.
        /// </summary>
        public void Animate(string symbol, string animation)
        {
            if (SlotSymbol != null && SlotSymbol.SymbolDictionary != null && SlotSymbol.SymbolDictionary.ContainsKey(symbol))
            {
                Animator animator = SlotSymbol.SymbolDictionary[symbol].GetComponent<Animator>();
                if (animator != null)
                {
                    animator.enabled = true;
                    animator.Play(animation);
                }
                else
                {
                    PSLog.LogError("SYMBOL: " + symbol +" does not have an animator.");
                }
            }
        }

        #endregion


        #region Symbol Overlay SubStrategy
        public override void ShowSymbolOverlay(ASlotSymbolStrategy slotSymbol)
        {
            
        }

        public override void HideSymbolOverlay(ASlotSymbolStrategy slotSymbol)
        {
           
        }
        #endregion

        #region HighlightSubStrategy
        public override IEnumerator ShowHighlight(ASlotSymbolStrategy slotSymbol)
        {
            SlotSymbol = slotSymbol;

            bool okToAnimate = true;

            // If we are in the middle of animating something don't panic and make bad animations
            if (!string.IsNullOrEmpty(slotSymbol.State))
            {
                yield break;
            }

            // Example: with ActiveStates ["FreeSpins"], a CurrentState of "BaseGame" or an empty
            // CurrentState stops the coroutine without animating, while "FreeSpins" lets it
            // continue.
            if(ActiveStates != null && ActiveStates.Count > 0)
            {
                string curState = GameEngine2.GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<string>("CurrentState", string.Empty);
                okToAnimate = !string.IsNullOrEmpty(curState) && ActiveStates.Any(x => x == curState);
            }
            if(!okToAnimate)
            {
                yield break;
            }
            if (!string.IsNullOrEmpty(slotSymbol.State))
            {
                Debug.Log(slotSymbol.State);
                Animate(slotSymbol.CurrentSymbolName, slotSymbol.State);
            }
            else if (!string.IsNullOrEmpty(TargetSymbol) && SlotSymbol.CurrentSymbolName == TargetSymbol && !string.IsNullOrEmpty(AnimateState1))
            {
                // Plays only when the displayed symbol equals TargetSymbol exactly and an opening
                // state is configured.
                Animate(slotSymbol.CurrentSymbolName, AnimateState1);

                // Mark the symbol as looping so it is not restarted while it animates.
                slotSymbol.State = "Looping";
            }
            yield return null;
        }
        public override IEnumerator CleanUp (ASlotSymbolStrategy slotSymbol)
        {
            // CleanUp is the only shown place that clears the "Looping" mark. Without it,
            // ShowHighlight would keep returning early for this slot.
            SlotSymbol = slotSymbol;

            // A closing state set on the slot symbol itself (State2) takes priority over the
            // configured AnimateState2.
            if (!string.IsNullOrEmpty(slotSymbol.State2))
            {
                Animate(slotSymbol.CurrentSymbolName, slotSymbol.State2);
            }
            else if (!string.IsNullOrEmpty(TargetSymbol) && SlotSymbol.CurrentSymbolName == TargetSymbol && !string.IsNullOrEmpty(AnimateState2))
            {
                Animate(slotSymbol.CurrentSymbolName, AnimateState2);
            }
            // State is cleared whichever branch ran, even when nothing was played, so the next
            // ShowHighlight can start the loop again.
            slotSymbol.State = null;
            yield return null;
        }
        #endregion 
    }
}
