/*
 * Plays Animator states on a symbol's object when it is highlighted and when the highlight is
 * hidden. States set on the slot symbol (State, State2) take priority over this strategy's own
 * AnimateState1 and AnimateState2. The strategy's own states apply only when the displayed symbol
 * equals TargetSymbol. Showing can be limited to game states listed in ActiveStates, matched
 * against the model's "CurrentState" element. Animate finds the Animator on the symbol object or
 * on a child at AnimatorPath. It checks that the state exists in layer 0 before enabling and
 * playing it.
 */
using UnityEngine;
using System.Collections;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;

namespace GameEngine2.Strategies
{
    public class AnimateSymbolSubStrategy : ASlotSymbolSubStrategy
    {
        public ASlotSymbolStrategy SlotSymbol
        {
            get;
            set;
        }

        /// <summary>
        /// A path handed to Transform.Find, relative to the symbol object, such as "Art/Body" for a
        /// grandchild. It is resolved again on every Animate call.
        /// </summary>
        public string AnimatorPath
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
        /// A null or empty list disables the game-state check in ShowHighlight.
        /// </summary>
        public List<string> ActiveStates
        {
            get;
            set;
        }
        #region Init
        public override void Init(ASlotSymbolStrategy slotSymbolStrategy)
        {
            SlotSymbol = slotSymbolStrategy;
        }
        #endregion

        #region Invokable
        /// <summary>
        /// Takes only parameters[0]. An empty array keeps the current target.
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
        /// Returns silently when the symbol has no entry in SymbolDictionary. A path that finds
        /// nothing is logged and also stops the call before any Animator is touched.
        /// </summary>
        public void Animate(string symbol, string animation)
        {
            if (SlotSymbol != null && SlotSymbol.SymbolDictionary != null && SlotSymbol.SymbolDictionary.ContainsKey(symbol))
            {
                Animator animator = null;

                // A null or empty AnimatorPath does not reach Find. Leave the
                // path empty to use the symbol object's own Animator.
                if (!string.IsNullOrEmpty(AnimatorPath))
                {
                    UnityEngine.Transform grandchild = SlotSymbol.SymbolDictionary[symbol].transform.Find(AnimatorPath);
                    if (grandchild == null)
                    {
                        PSLog.LogError("No children at path: [" + AnimatorPath + "]");
                        return;
                    }
                    animator = grandchild.GetComponent<Animator>();
                }
                else
                {
                    animator = SlotSymbol.SymbolDictionary[symbol].GetComponent<Animator>();
                }

                if (animator != null)
                {
                    // HasState is queried on layer 0 only, so a state that exists only in another
                    // layer is reported as missing and not played.
                    int animationHash = Animator.StringToHash( animation );
                    if(!animator.HasState(0, animationHash))
                    {
                        Trace.TraceWarning("SYMBOL: " + symbol + " does not have state: " + animation);
                    }
                    else
                    {
                        animator.enabled = true;
                        animator.Play(animation);
                    }
                }
                else
                {
                    Trace.TraceError("SYMBOL: " + symbol + " does not have an animator.");
                }
            }
        }
        #endregion

        #region HighlightSubStrategy
        public override IEnumerator ShowHighlight(ASlotSymbolStrategy slotSymbol)
        {
            SlotSymbol = slotSymbol;

            bool okToAnimate = true;

            // Example: ActiveStates ["Bonus"] with CurrentState "Bonus" continues; an empty
            // CurrentState fails the check even if the list contains an empty string, because of
            // the IsNullOrEmpty test.
            if (ActiveStates != null && ActiveStates.Count > 0)
            {
                string curState = GameEngine2.GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<string>("CurrentState", string.Empty);
                okToAnimate = !string.IsNullOrEmpty(curState) && ActiveStates.Any(x => x == curState);
            }
            if (!okToAnimate)
            {
                yield break;
            }

            // Unlike the looping variant, this plays the slot's State directly and sets no guard,
            // so each call to ShowHighlight replays the state.
            if (!string.IsNullOrEmpty(slotSymbol.State))
            {
                Animate(slotSymbol.CurrentSymbolName, slotSymbol.State);
            }
            else if (!string.IsNullOrEmpty(TargetSymbol) && SlotSymbol.CurrentSymbolName == TargetSymbol && !string.IsNullOrEmpty(AnimateState1))
            {
                Animate(slotSymbol.CurrentSymbolName, AnimateState1);
            }
            yield return null;
        }

        public override IEnumerator HideHighlight(ASlotSymbolStrategy slotSymbol)
        {
            // Runs with no game-state check, so a highlight shown in one state is still closed
            // after the state changes.
            SlotSymbol = slotSymbol;

            if (!string.IsNullOrEmpty(slotSymbol.State2))
            {
                Animate(slotSymbol.CurrentSymbolName, slotSymbol.State2);
            }
            else if (!string.IsNullOrEmpty(TargetSymbol) && SlotSymbol.CurrentSymbolName == TargetSymbol && !string.IsNullOrEmpty(AnimateState2))
            {
                Animate(slotSymbol.CurrentSymbolName, AnimateState2);
            }
            yield return null;
        }
        #endregion
    }
}
