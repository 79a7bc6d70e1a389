/*
 * Splits a flat reel count and a flat payline index range across several equal reel sets. Init
 * must run first: it takes the set count from the container list's GameObjects and divides the
 * reels evenly among them. The index methods then combine those counts with the current stage's
 * payline count. A name-substring filter decides which symbols get the extension.
 */
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace GameEngine2.Strategies {
    public class MultiSlotsReelSetUtilityStrategy : AMultiSlotsReelSetUtilityStrategy {
        protected int totalReelSets = 0;
        protected int totalReelsPerReelSet = 0;

        protected List<string> playfieldOverlayToDisplayExtension = new List<string>();

        public MultiSlotsReelSetUtilityStrategy() {
        }//constructor

        public override IEnumerator Init(int reelCount) {
            if (GameObjectContainerList == null) {
                yield break;
            }//if(gameObjectContainerList == null)
            totalReelSets = GameObjectContainerList.GameObjects.Count;
            // Integer division: 15 reels over 3 sets gives 5, and 16 also gives 5 with the
            // remainder dropped; an empty container list makes this throw DivideByZeroException.
            totalReelsPerReelSet = reelCount / totalReelSets;
            yield return null;
        }//public IEnumerator Init()


        #region AMultiSlotsReelSetUtilityStrategy
        public List<string> PlayfieldOverlayToDisplayExtension {
            set { playfieldOverlayToDisplayExtension = value; }
            get { return playfieldOverlayToDisplayExtension; }
        }//public List<string> PlayfieldOverlayToDisplayExtension

        public override int ActivePlayfieldIndexFromPaylineIndex(int index) {
            int value = 0;

            // Returns i-1 for the first i where index < i * paylines; with 20 paylines and 3 sets,
            // index 45 gives 2, while 60 or more, a negative index, or 0 sets before Init all end
            // at 0.
            for (int i = 1; i <= totalReelSets; i++) {
                if (index < (i * GE2GameManager.GetInstance().getCurrentStage().MetaData.Paylines.PaylineList.Count)) {
                    return value; 
                }//if (index < (i * PaylineList.Count))
                value++;
            }//for(int i = 1; i <= totalReelSets; i++)

            return 0;
        }//public int ActivePlayfieldIndexFromPaylineIndex(int index)

        public override int GetPlayfieldIndexFromReelIndex(int index) {
            // Reel 7 with 5 reels per set lies in set 1; before Init the divisor is 0 and this
            // throws.
            return index / TotalReelsPerReelSet();
        }//public int GetPlayfieldIndexFromReelIndex(int index)

        public override int GetSinglePaylineIndex(int index) {
            // With 20 paylines, index 45 gives 5, its position within its own set; a negative
            // index gives a negative result.
            return index % GE2GameManager.GetInstance().getCurrentStage().MetaData.Paylines.PaylineList.Count;
        }//public int GetSinglePaylineIndex(int index)

        public override int TotalReelSets() {
            return this.totalReelSets;
        }//public int TotalReelSets()

        public override int TotalReelsPerReelSet() {
            return this.totalReelsPerReelSet;
        }//public int TotalReelsPerReelSet()

        public override bool HasSymbolPlayfieldExtension(ASlotSymbolStrategy symbol) {
            // An empty filter list accepts every symbol; otherwise the symbol's name must contain
            // one of the entries, case-sensitively.
            if (PlayfieldOverlayToDisplayExtension.Count == 0) {
                return true;
            }//if ( PlayfieldOverlayToDisplayExtension.Count == 0 )

            foreach ( string str in PlayfieldOverlayToDisplayExtension ) {
                if ( symbol.name.Contains ( str ) ) {
                    return true;
                }//if ( symbol.name.Contains ( str ) )
            }
            
            return false;
        }//public bool HasSymbolPlayfieldExtension (ASlotSymbolStrategy symbol)
        #endregion
    }//public class MultiSlotsReelSetUtilityStrategy : AMultiSlotsReelSetUtilityStrategy
}//namespace GameEngine2.Strategies
