/*
 * Limits the progressive overlay to slot symbols that the multi-slot reel set utility reports as
 * having a playfield extension. Both Init and the show step return early for any other symbol.
 * Otherwise Init builds and caches a hidden progressive symbol for the slot, and showing defers to
 * the base overlay.
 */
using UnityEngine;
using GameEngine2.ModelStrategies;
using GameEngine2.Strategies;

namespace GameEngine2.Strategies
{
    class MultiSlotsProgressiveOverlay : ProgressiveOverlay
    {
        public AMultiSlotsReelSetUtilityStrategy MultiSlotsReelSetUtilityStrategy
        {
            get;
            set;
        }

        public override void Init(ASlotSymbolStrategy slotSymbol)
        {
            // MultiSlotsReelSetUtilityStrategy must be assigned before Init runs, since it is
            // dereferenced without a check.
            if (!this.MultiSlotsReelSetUtilityStrategy.HasSymbolPlayfieldExtension(slotSymbol))
            {
                return;
            }

		    if ( ProgressiveAdapter.GetProgressiveActiveOnGame() )
		    {
		        // The symbol is created asynchronously under the slot's object, so the cache entry
		        // appears only when the coroutine's callback runs, not when Init returns.
		        StartCoroutine( ProgressiveAdapter.coCreateSymbol(slotSymbol.SlotSymbolObject, ( symbol ) => {
		    	    if ( symbol != null )
		    	    {
		    		    // The new object takes its parent's layer recursively, gets unit scale and
		    		    // starts inactive under ProgressiveSymbolName. It is then stored in the
		    		    // cache keyed by this slot symbol.
		    		    GameObjectUtilities.SetLayerRecursively( symbol, symbol.transform.parent.gameObject.layer );
		    		    symbol.transform.localScale = Vector3.one;
		    		    symbol.SetActive( false );
		    		    symbol.name = ProgressiveSymbolName;
		    		    cachedProgressiveSymbols.Add( slotSymbol, symbol );
		    	    }
                }));
		    }
        }

        /// <summary>
        /// Applies the same playfield-extension check as Init, so slots skipped at init are also
        /// never shown a progressive symbol.
        /// </summary>
        protected override void ShowProgressiveSymbol(ASlotSymbolStrategy slotSymbol, int reelIndex = -1)
        {
            if (!this.MultiSlotsReelSetUtilityStrategy.HasSymbolPlayfieldExtension(slotSymbol))
            {
                return;
            }

            base.ShowProgressiveSymbol(slotSymbol, reelIndex);
        }
    }
}
