/*
 * Holds the base class for per-symbol add-ons. SlotSymbolStrategy keeps these in its SubStrategies
 * list and calls them at set points: Init once, overlay hide and show on each display, highlight
 * and clean-up as coroutines, and name remapping when an index becomes a name. Every hook is a
 * no-op here, so a subclass overrides only the stages it uses.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace GameEngine2.Strategies
{
    public abstract class ASlotSymbolSubStrategy : AViewStrategy
    {
        /// <summary>
        /// When this value is the first entry of SymbolNames, BoxParticleEffect applies to every
        /// symbol and not only to the listed ones.
        /// </summary>
        public string AllSymbolsName = "All";

        public virtual string ObjectName
        {
            get;
            set;
        }

        public virtual List<string> SymbolNames
        {
            get;
            set;
        }

        public virtual void Init(ASlotSymbolStrategy slotSymbol)
        {

        }

        public virtual void ShowSymbolOverlay(ASlotSymbolStrategy slotSymbol)
        {

        }

        public virtual void HideSymbolOverlay(ASlotSymbolStrategy slotSymbol)
        {

        }

        /// <summary>
        /// Yields once, so a caller starting this through StartCoroutine gets an enumerator that
        /// ends on the next frame.
        /// </summary>
        public virtual IEnumerator ShowHighlight(ASlotSymbolStrategy slotSymbol)
        {
            yield return null;
        }

        public virtual IEnumerator HideHighlight(ASlotSymbolStrategy slotSymbol)
        {
            yield return null;
        }

        public virtual IEnumerator CleanUp(ASlotSymbolStrategy slotSymbol)
        {
            yield return null;
        }

        /// <summary>
        /// Returns the name unchanged by default. SlotSymbolStrategy.GetSymbolName feeds the name
        /// through each non-ignored sub-strategy in list order, and each one receives the previous
        /// result.
        /// </summary>
        public virtual string RemapSymbolName(string symbolName)
        {
            return symbolName;
        }



        /// <summary>
        /// Does nothing while SymbolNames is null. Names already in the list are skipped, so
        /// ["A","A"] adds A only once.
        /// </summary>
        public void AddToSymbolNames(string[] parameters)
        {
            if (SymbolNames != null)
            {
                foreach (string symbolName in parameters)
                {
                    if (!SymbolNames.Contains(symbolName))
                    {
                        SymbolNames.Add(symbolName);
                    }
                }
            }
        }


        /// <summary>
        /// Remove drops only the first matching entry, so a name stored twice keeps one copy after
        /// a single call.
        /// </summary>
        public void RemoveFromSymbolNames(string[] parameters)
        {
            if (SymbolNames != null)
            {
                foreach (string symbolName in parameters)
                {
                    if (SymbolNames.Contains(symbolName))
                    {
                        SymbolNames.Remove(symbolName);
                    }
                }
            }
        }
    }
}
