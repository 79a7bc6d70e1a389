/*
 * Abstract contract for replacing slot symbol assets. It holds a reel set, the name of the symbol
 * to swap in, and lists of pre- and post-effect parent names. It declares coroutines that swap one
 * symbol, a reel's symbol or all symbols from the reveal outcome result, and one that resets
 * effects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace GameEngine2.Strategies 
{
    public abstract class ASwapSymbolStrategy : AViewStrategy 
    {
        #region Properties

        public virtual ReelSetStrategy ReelSet { get; set; }
        public virtual string SwapSymbolName { get; set; }
        public virtual List<string> PreEffectsParentName { get; set; }
        public virtual List<string> PostEffectsParentName { get; set; }

        #endregion

        #region Abstract Methods

        public abstract IEnumerator SwapSymbolAssetOnReelFromRevealOutcomeResult(string[] param);
        public abstract IEnumerator SwapAllSymbolAssetsFromRevealOutcomeResult(string[] param);
        public abstract IEnumerator SwapSymbolAsset(ASlotSymbolStrategy symbol, bool showOverlay = false);
        public abstract IEnumerator ResetEffectsFromRevealOutcomeResult();
        #endregion
    }
}
