/*
 * Blinks a slot symbol as a highlight by fading its alpha from 1 to 0 and back, BlinkCount times
 * within BlinkDuration seconds. ShowHighlight runs the fades itself as nested coroutines and calls
 * BlinkCoroutineCleanup both before and after them. The cleanup stops the coroutine held in the
 * field and restores full alpha. HideHighlight only runs that cleanup. The symbol object is looked
 * up by the slot symbol's current name in its SymbolDictionary.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameEngine2.Strategies
{
    internal class SymbolBlink : ASlotSymbolSubStrategy
    {
    // Private Variables
        private Coroutine coroutine;

    // Serialized variables
        protected float blinkDuration = 1.0f;
        /// <summary>
        /// Number of fade-out/fade-in pairs per highlight; it also divides BlinkDuration, so a
        /// higher count makes each fade shorter.
        /// </summary>
        protected int blinkCount = 1;

        /// <summary>
        /// Symbols that blink; an entry at index 0 equal to AllSymbolsName makes any symbol blink.
        /// </summary>
        protected List<string> symbolNames = new List<string>();
 
    // Constructor
        public SymbolBlink()
        {
        }

        public override void Init(ASlotSymbolStrategy slotSymbol)
        {
        }

        /// <summary>
        /// Runs the same fade sequence as ShowHighlight, but keeps each fade in the field so
        /// BlinkCoroutineCleanup can stop it.
        /// </summary>
        protected System.Collections.IEnumerator Blink(ASlotSymbolStrategy slotSymbol)
        {
            // Each blink is two fades, so the total time is halved and then split across the
            // blinks: 1.0 s with a count of 2 gives 0.25 s per fade, four fades in all.
            float fadeDuration = BlinkDuration / 2 / BlinkCount;

            GameObject symbolObject = null;
            
            // A name missing from the dictionary leaves symbolObject null and skips the fades.
            if (slotSymbol.SymbolDictionary.ContainsKey(slotSymbol.CurrentSymbolName))
            {
                symbolObject = slotSymbol.SymbolDictionary[slotSymbol.CurrentSymbolName];
            }

            if (symbolObject != null)
            {
                for (int i = 0; i < BlinkCount; i++)
                {   
                    coroutine = StartCoroutine(GameObjectUtilities.Fade(symbolObject, fadeDuration, 1f, 0f, true));
                    yield return coroutine;

                    coroutine = StartCoroutine(GameObjectUtilities.Fade(symbolObject, fadeDuration, 0f, 1f, true));
                    yield return coroutine;
                }
            }
        }

        protected void ResetSymbolAlpha(ASlotSymbolStrategy slotSymbol)
        {
            GameObject symbolObject = null;
            
            if (slotSymbol.SymbolDictionary.ContainsKey(slotSymbol.CurrentSymbolName))
            {
                symbolObject = slotSymbol.SymbolDictionary[slotSymbol.CurrentSymbolName];
            }

            if (symbolObject != null)
            {
                GameObjectUtilities.SetAlpha(symbolObject, 1f, true);
            }
        }

        /// <summary>
        /// Stops any fade held in the field and puts the symbol back at full alpha, so a new
        /// highlight or a hide never starts from a half-faded symbol.
        /// </summary>
        protected void BlinkCoroutineCleanup(ASlotSymbolStrategy slotSymbol)
        {
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }
            
            ResetSymbolAlpha(slotSymbol);
        }

    // Public Accessors
        public float BlinkDuration
        {
            get
            {
                return blinkDuration;
            }
            set
            {
                blinkDuration = value;
            }
        }
        
        public int BlinkCount
        {
            get
            {
                return blinkCount;
            }
            set
            {
                blinkCount = value;
            }
        }

        public override List<string> SymbolNames
        {
            get
            {
                return symbolNames;
            }
            set
            {
                symbolNames = value;
            }
        }

        /// <summary>
        /// The symbol must be listed (or index 0 must be AllSymbolsName) and active in the
        /// hierarchy; otherwise only the cleanup runs.
        /// </summary>
        public override System.Collections.IEnumerator ShowHighlight(ASlotSymbolStrategy slotSymbol)
        {
            BlinkCoroutineCleanup(slotSymbol);

            // This indexer read happens before the ContainsKey check below, so the current name
            // must already be in the dictionary.
            GameObject symbol = slotSymbol.SymbolDictionary[slotSymbol.CurrentSymbolName];

            // When the current name is not listed, index 0 is read, so SymbolNames needs at least
            // one entry.
            if (SymbolNames.Contains(slotSymbol.CurrentSymbolName) || SymbolNames[0] == AllSymbolsName)
            {
                // Inactive symbols skip the fades but still go through the final cleanup.
                if (symbol.activeInHierarchy)
                {
                    float fadeDuration = BlinkDuration / 2 / BlinkCount;

                    GameObject symbolObject = null;
                    
                    if (slotSymbol.SymbolDictionary.ContainsKey(slotSymbol.CurrentSymbolName))
                    {
                        symbolObject = slotSymbol.SymbolDictionary[slotSymbol.CurrentSymbolName];
                    }

                    if (symbolObject != null)
                    {
                        for (int i = 0; i < BlinkCount; i++)
                        {   
                            Coroutine coroutine = StartCoroutine(GameObjectUtilities.Fade(symbolObject, fadeDuration, 1f, 0f, true));
                            // Each yield waits for the started fade to finish before the next fade
                            // begins.
                            yield return coroutine;

                            coroutine = StartCoroutine(GameObjectUtilities.Fade(symbolObject, fadeDuration, 0f, 1f, true));
                            yield return coroutine;
                        }
                    }
                }
            }

            // Leaves the symbol at alpha 1, whatever state the fades ended in.
            BlinkCoroutineCleanup(slotSymbol);
            yield break;
        }

        public override System.Collections.IEnumerator HideHighlight(ASlotSymbolStrategy slotSymbol)
        {
            BlinkCoroutineCleanup(slotSymbol);
            // Yields one frame so callers can run this as a coroutine, just like ShowHighlight.
            yield return null;
        }
    }
}
