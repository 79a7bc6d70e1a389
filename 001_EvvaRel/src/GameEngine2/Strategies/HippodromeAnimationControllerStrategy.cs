/*
 * Picks and plays the outcome cross-fade, swaps reel strips, shows reel overlays and reveals
 * mystery symbols, all driven by the reveal-outcome and column-lock models read from the game
 * manager's component model. PlayOutcomeAnimation clears the shared left and right flags, lets
 * ReelColumnLockAnimation and RevealOutcomeAnimation set them by comparing reel indices with the
 * center reel, then turns them into an animation name for Play. RunOverlayOutcome and
 * RunMysteryOutcome swap strips and turn on per-reel overlays. PlayAnimationAtOutcomePosition
 * records the symbol objects it reveals in mysteryEffects, and ResetEffects destroys them and
 * hides every overlay.
 */
namespace GameEngine2.Strategies {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using static GameEngine2.GameEvents;
    using GameEngine2.ModelStrategies;
    using UnityEngine;

    /// <summary>
    /// Controls the outcome animations, the reel overlays and the mystery symbol reveals.
    /// </summary>
    public class HippodromeAnimationControllerStrategy : AViewStrategy {
        /// <summary>
        /// Exposed both as this public field and through the LolaAnimationController property; Init
        /// and Play drive it.
        /// </summary>
        public AAnimationControllerStrategy lolaAnimationController;
        protected SwapSymbolStrategy swapSymbol;
        protected GameObjectListStrategy reelOverlayAssets;
        protected float crossFadeTransitionDuration;
        private List<ASlotSymbolStrategy> outcomeSymbols;
        /// <summary>
        /// Set only to true by ReelColumnLockAnimation and RevealOutcomeAnimation, and cleared only
        /// by PlayOutcomeAnimation, so they hold the union of both outcome checks for one
        /// evaluation.
        /// </summary>
        private bool left;
        private bool right;
        /// <summary>
        /// Default names returned by CheckLeftRightAnimation and passed as the first cross-fade
        /// argument.
        /// </summary>
        protected string leftAnimationOutcomeName = "Left";
        protected string rightAnimationOutcomeName = "Right";
        protected string centerAnimationOutcomeName = "Center";

        protected string mysterySymbolEffectPath = string.Empty;

        /// <summary>
        /// Plays during the unveiling of the mystery symbol
        /// </summary>
        protected string mysterySymbolAudio = string.Empty;

        /// <summary>
        /// Objects destroyed when the effects are reset.
        /// </summary>
        private List<GameObject> mysteryEffects = new List<GameObject>();

        private string outcomeResultSymbolName = string.Empty;

        private float animationCompleteDelay = 0.8f;

        /// <summary>
        /// Reels with a lower index count as left and higher as right; this reel itself sets
        /// neither flag. For example, overlay reels {0, 2} set only left.
        /// </summary>
        private int CenterReel_ = 2;

        public HippodromeAnimationControllerStrategy() {
        }

        public AAnimationControllerStrategy LolaAnimationController {
            get {
                return lolaAnimationController;
            }
            set {
                lolaAnimationController = value;
            }
        }

        public string LeftAnimationOutcomeName {
            get {
                return leftAnimationOutcomeName;
            }
            set {
                leftAnimationOutcomeName = value;
            }
        }


        public string RightAnimationOutcomeName {
            get {
                return rightAnimationOutcomeName;
            }
            set {
                rightAnimationOutcomeName = value;
            }
        }

        public string CenterAnimationOutcomeName {
            get {
                return centerAnimationOutcomeName;
            }
            set {
                centerAnimationOutcomeName = value;
            }
        }

        public SwapSymbolStrategy SwapSymbol {
            get {
                return swapSymbol;
            }
            set {
                swapSymbol = value;
            }
        }

        public GameObjectListStrategy ReelOverlayAssets {
            get {
                return reelOverlayAssets;
            }
            set {
                reelOverlayAssets = value;
            }
        }

        public float CrossFadeTransitionDuration {
            get {
                return crossFadeTransitionDuration;
            }
            set {
                crossFadeTransitionDuration = value;
            }
        }

        public string MysterySymbolEffectPath {
            get {
                return mysterySymbolEffectPath;
            }
            set {
                mysterySymbolEffectPath = value;
            }
        }

        public string MysterySymbolAudio {
            get {
                return mysterySymbolAudio;
            }
            set {
                mysterySymbolAudio = value;
            }
        }

        public string ResetReelStripName {
            get;
            set;
        }

        /// <summary>
        /// Returns the model that reveals mystery symbols locations.
        /// </summary>
        /// <returns>The reveal outcome.</returns>
        protected int[][] RevealOutcomeResult() {
            RevealOutcomesModelStrategy outcome = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<RevealOutcomesModelStrategy>(string.Empty, string.Empty, true);
            RevealOutcome reelOutcome = FirstRevealOutcome(outcome);
            if (reelOutcome == null) {
                return null;
            }

            // Row indices of the first reveal entry only, one array per reel, which may be empty.
            return reelOutcome.PerReelRowIndicesForOverlay;
        }

        /// <summary>
        /// The first possible wild feature of the model, or null when the model, its list or that
        /// entry is missing. Only the first entry is used; any later entries are ignored.
        /// </summary>
        static RevealOutcome FirstRevealOutcome(RevealOutcomesModelStrategy outcome) {
            if (outcome == null || outcome.PossibleWildFeature == null || outcome.PossibleWildFeature.Length == 0) {
                return null;
            }
            return outcome.PossibleWildFeature[0];
        }

        /// <summary>
        /// Both sides give the center name, one side gives that side's name, and neither gives
        /// null, which makes PlayOutcomeAnimation skip Play.
        /// </summary>
        protected string CheckLeftRightAnimation(bool left, bool right) {
            if (left && right) {
                return CenterAnimationOutcomeName;
            } else if (left) {
                return LeftAnimationOutcomeName;
            } else if (right) {
                return RightAnimationOutcomeName;
            }
            return null;
        }

        protected void ReelColumnLockAnimation() {
            ReelColumnLockModelStrategy outcome = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<ReelColumnLockModelStrategy>(string.Empty, string.Empty, true);
            if (outcome == null) {
                return;
            }

            // A null list ends the check with the flags untouched.
            List<int> overlayReels = outcome.GetOverlayReels();
            if (overlayReels == null) {
                return;
            }

            foreach (int reel in overlayReels) {
                if (reel < CenterReel_) {
                    left = true;
                }
                if (reel > CenterReel_) {
                    right = true;
                }
            }
        }

        protected void RevealOutcomeAnimation() {
            int[][] outcome = RevealOutcomeResult();
            if (outcome == null) {
                return;
            }

            // Shares the three-row threshold with RunMysteryOutcome, so a side is flagged exactly
            // when that reel also gets an overlay there. For example {{0,1,2},{},{},{1}} sets left
            // only, because reel 3 has one index.
            for (int reel = 0; reel < outcome.Length; reel++) {
                if (outcome[reel].Length < 3) {
                    continue;
                }
                if (reel < CenterReel_) {
                    left = true;
                }
                if (reel > CenterReel_) {
                    right = true;
                }
            }
        }

        /// <summary>
        /// The reel index is the position in PossibleColumnLocks and is counted for empty arrays
        /// too. For example {{}, {10}, {4}} leaves reel 0 alone, gives reel 1 the wild strip and
        /// reel 2 the mystery strip.
        /// </summary>
        protected void ChangeReelStripsForColumnLockOutcome(string wildStrip, string mysteryStrip) {
            ReelColumnLockModelStrategy outcome = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<ReelColumnLockModelStrategy>(string.Empty, string.Empty, true);
            if (outcome == null) {
                return;
            }

            int[][] columnLocks = outcome.PossibleColumnLocks;
            // One array is refilled for every reel and passed each time as strip name then reel
            // index.
            string[] args = new string[2];
            int i = 0;
            foreach (int[] lockArray in columnLocks) {
                if (lockArray.Length > 0) {
                    args[0] = lockArray[0] == 10 ? wildStrip : mysteryStrip;
                    args[1] = i.ToString();
                    SwapSymbol.ReelSet.ChangeActiveReelStrip(args);
                }
                i++;
            }
        }

        protected void ChangeReelStripsForRevealOutcome(string stripName) {
            int[][] outcome = RevealOutcomeResult();
            if (outcome == null) {
                return;
            }

            string[] args = new string[2];
            args[0] = stripName;
            // Any reel with at least one row index gets the strip, a looser rule than the
            // three-row overlay threshold. A reel with one index gets the strip but no overlay.
            for (int reel = 0; reel < outcome.Length; reel++) {
                if (outcome[reel].Length == 0) {
                    continue;
                }
                args[1] = reel.ToString();
                SwapSymbol.ReelSet.ChangeActiveReelStrip(args);
            }

        }

        /// <summary>
        /// SetActive receives the state, first reel and last reel as strings; a single reel is
        /// given as start equal to end.
        /// </summary>
        protected IEnumerator ShowReelOverlay(string state, int start, int end) {
            string[] args = new string[3];
            args[0] = state;
            args[1] = start.ToString();
            args[2] = end.ToString();
            yield return this.StartCoroutine(ReelOverlayAssets.SetActive(args));
        }

        /// <summary>
        /// Initializes the animation controller.
        /// </summary>
        /// <returns>The co-routine.</returns>
        public IEnumerator Init() {
            yield return this.StartCoroutine(LolaAnimationController.Init());
        }


        /// <summary>
        /// The cross-fade finishes before every overlay from 0 to the asset count is hidden.
        /// </summary>
        public IEnumerator Play(string[] args) {
            yield return this.StartCoroutine(LolaAnimationController.CrossFade(args));
            yield return this.StartCoroutine(ShowReelOverlay("false", 0, ReelOverlayAssets.GameObjects.Count));
        }

        /// <summary>
        /// The flags persist between calls, so they are cleared first; otherwise a side from an
        /// earlier outcome would still select Left, Right or Center.
        /// </summary>
        public IEnumerator PlayOutcomeAnimation() {
            left = false;
            right = false;
            string[] args = new string[2];
            ReelColumnLockAnimation();
            RevealOutcomeAnimation();
            args[0] = CheckLeftRightAnimation(left, right);
            // The duration is converted with the current culture's number format.
            args[1] = CrossFadeTransitionDuration.ToString();
            if (args[0] != null) {
                yield return this.StartCoroutine(Play(args));
            }
            yield return null;
        }

        //Displays the outcome symbol at each mystery outcome position, then reveals the feature symbol with its sound.
        public IEnumerator PlayAnimationAtOutcomePosition(string[] param)
        {
            RevealOutcomesModelStrategy outcome = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<RevealOutcomesModelStrategy>(string.Empty, string.Empty, true);
            if (FirstRevealOutcome(outcome) == null) {
                yield break;
            }
            // Only the second parameter is read here; it is the symbol shown first at each
            // matching position.
            string outcomeResult = param[1];

            for (int reelIndex = 0; reelIndex < outcome.PossibleWildFeature[0].PerReelDisplayRowIndices.Length; reelIndex++) {
				for (int rowIndex = 0; rowIndex < outcome.PossibleWildFeature[0].PerReelDisplayRowIndices[reelIndex].Length; rowIndex++) {
					// Only display rows whose value is 3 are processed; every other row is
					// skipped.
					if (outcome.PossibleWildFeature[0].PerReelDisplayRowIndices[reelIndex][rowIndex] != 3) {
						continue;
					}

					ASlotSymbolStrategy symbolStrategy = swapSymbol.ReelSet.SlotReelStrategies[reelIndex].GetSlotSymbol(rowIndex);

					symbolStrategy.DisplaySymbol(outcomeResult, symbolStrategy.ReelIndex, symbolStrategy.RowIndex, false);

                    // Two frames pass after displaying the symbol before its symbol dictionary is
                    // read.
                    yield return null;
                    yield return null;

                    if (symbolStrategy.SymbolDictionary != null) {
                        // The dictionary values are copied to a list first. The sound, the record
                        // in mysteryEffects, the redisplay with the first Aux entry and the event
                        // all repeat once for each non-null object in the dictionary, not once per
                        // position.
                        new List<GameObject>(symbolStrategy.SymbolDictionary.Values).ForEach((obj) => {
                            if (obj != null)
                            {
                                SoundEventData soundEventData = new SoundEventData();
                                soundEventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
                                soundEventData.SoundName = MysterySymbolAudio;
                                GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, soundEventData);

                                mysteryEffects.Add(obj);
                                symbolStrategy.DisplaySymbol(outcome.PossibleWildFeature[0].Aux[0], symbolStrategy.ReelIndex, symbolStrategy.RowIndex, false);

                                // The trigger event carries reel then row and is sent only for a
                                // symbol with real indices.
                                if (symbolStrategy.ReelIndex != -1 && symbolStrategy.RowIndex != -1) {
                                    GE2GameManager.GetInstance().Events.DispatchEvent(ArtEvent.PICKBONUS_TRIGGERED, new List<int> { symbolStrategy.ReelIndex, symbolStrategy.RowIndex });
                                }
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// The first parameter is the strip for locks whose first entry is 10, and the second is
        /// the strip for all other non-empty locks.
        /// </summary>
        public IEnumerator RunOverlayOutcome(string[] param) {
            ReelColumnLockModelStrategy outcome = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<ReelColumnLockModelStrategy>(string.Empty, string.Empty, true);
            ChangeReelStripsForColumnLockOutcome(param[0], param[1]);

            List<int> lockedColumns = outcome.GetOverlayReels();
            lockedColumns.ForEach((reel) => {
                // Each overlay coroutine is started without waiting, so they run alongside each
                // other, and this method returns after one frame.
                this.StartCoroutine(ShowReelOverlay("true", reel, reel));
            });
            yield return null;
        }

        public IEnumerator RunMysteryOutcome(string[] param) {
            // The strip swap runs before the null check, but it makes the same model lookup, so a
            // missing outcome changes nothing.
            ChangeReelStripsForRevealOutcome(param[0]);
            int[][] outcome = RevealOutcomeResult();
            if (outcome == null) {
                yield break;
            }
            for (int reel = 0; reel < outcome.Length; reel++) {
                if (outcome[reel].Length < 3) {
                    continue;
                }
                this.StartCoroutine(ShowReelOverlay("true", reel, reel));
            }
            yield return null;
        }

        public IEnumerator ResetEffects() {
            // Destroys the objects collected during the reveal and empties the list, so the next
            // reveal starts from none before all overlays are hidden.
            mysteryEffects.ForEach((effect) => {
                GameObject.DestroyImmediate(effect);
            });
            mysteryEffects.Clear();
            yield return this.StartCoroutine(ShowReelOverlay("false", 0, ReelOverlayAssets.GameObjects.Count));
        }
    }
}
