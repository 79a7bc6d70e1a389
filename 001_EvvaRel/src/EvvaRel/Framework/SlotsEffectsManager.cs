/*
 * Gives slots code one entry point to the effect controllers. Each controller is a component added
 * to Controllers on first access and reused after that, and most methods forward to one, either
 * starting its coroutine or waiting on it. Payline calls go to PayLineEffectsController, win
 * celebrations and anticipation go to slots subclasses of the base controllers, and free-spin work
 * goes to its own controllers. The overridden properties create those slots subclasses, and the
 * forwarding methods cast back to them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DorveRo.Network;

namespace EvvaRel.Framework
{
    public class SlotsEffectsManager : EffectsManager
    {
        protected PayLineEffectsController payLineEffectsController;
        protected FreeSpinEffectsController freeSpinEffectsController;
        protected FreeSpinDooberController freeSpinDooberController;

        public bool shouldUseShaderEffect;
        /// <summary>
        /// Checked only by coCreateWildParticleEffect and coCreateBoxParticleEffect below, not by
        /// the synchronous forms.
        /// </summary>
        public bool shouldShowPaylineParticles = true;
        public bool shouldShowPaylineMesh = true;

        /// <summary>
        /// Hides the base GetInstance so callers get the slots type; the instance is kept in
        /// EffectsManager.instance, which is passed by reference.
        /// </summary>
        public static new SlotsEffectsManager GetInstance()
        {
            return Manager.GetInstance<SlotsEffectsManager, EffectsManager>(ref EffectsManager.instance);
        }


        /// <summary>
        /// Adds the component to Controllers on the first read and stores it, so every later read
        /// returns the same component.
        /// </summary>
        protected FreeSpinDooberController FreeSpinDooberCtrller
        {
            get { return freeSpinDooberController = freeSpinDooberController ?? Controllers.AddComponent<FreeSpinDooberController>(); }
        }

        /// <summary>
        /// Places the burst 15 units along -z from objToAdd. Unity's parent setter keeps the world
        /// position, so the burst stays there after it is moved under the subview.
        /// </summary>
        protected IEnumerator coPlayEffectWhenSpin(GameObject objToAdd)
        {
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
                "main",
                "prefabs/widgets/SpinButtonBurstEffect",
                delegate(GameObject prefab)
            {
                GameObject wheel = GameObject.Instantiate(prefab);
                wheel.transform.position = objToAdd.transform.position + Vector3.back * 15f;
                wheel.transform.parent = ScreenUtils.GetSubview();
            });
        }


        /// <summary>
        /// Win celebration effect handling.
        /// </summary>
        #region Win Celebration Effect Handling
        public override WinCelebrationEffectsController WinCelebrationEffectsCtrller
        {
            // Creates the slots subclass, so the casts below hold as long as nothing else assigns
            // the field.
            get
            {
                if (winCelebrationEffectsController == null)
                {
                    winCelebrationEffectsController = Controllers.AddComponent<SlotsWinCelebrationEffectsController>();
                }
                return winCelebrationEffectsController;
            }
        }

        /// <summary>
        /// These four methods only pick a celebration tier on the slots controller; the caller
        /// chooses the tier, not totalWinnings.
        /// </summary>
        public void CreateSlotsWinCelebrationEffectSmall(int totalWinnings)
        {
            ((SlotsWinCelebrationEffectsController)WinCelebrationEffectsCtrller).CreateSlotsWinCelebrationEffectSmall(totalWinnings);
        }

        public void CreateSlotsWinCelebrationEffectNormal(int totalWinnings)
        {
            ((SlotsWinCelebrationEffectsController)WinCelebrationEffectsCtrller).CreateSlotsWinCelebrationEffectNormal(totalWinnings);
        }

        public void CreateSlotsWinCelebrationEffectBig(int totalWinnings)
        {
            ((SlotsWinCelebrationEffectsController)WinCelebrationEffectsCtrller).CreateSlotsWinCelebrationEffectBig(totalWinnings);
        }

        public void CreateSlotsWinCelebrationEffectHuge(int totalWinnings)
        {
            ((SlotsWinCelebrationEffectsController)WinCelebrationEffectsCtrller).CreateSlotsWinCelebrationEffectHuge(totalWinnings);
        }

        /// <summary>
        /// Waits for the transition; the defaults give zero winnings, no title and no shroud.
        /// </summary>
        public IEnumerator coCreateSlotsWinCelebrationTransitionTemp(long winnings = 0, float yOffset = 0, string title = "", bool shouldShowShroud = false, long ClaimID = long.MinValue)
        {
            yield return StartCoroutine(((SlotsWinCelebrationEffectsController)WinCelebrationEffectsCtrller).coCreateSlotsWinCelebrationTransitionTemp(winnings, yOffset, title, shouldShowShroud, ClaimID));
        }

        #endregion //win celebration effect handling

        /// <summary>
        /// Small effects effect handling.
        /// </summary>
        #region Small Effect Effect Handling
        public override SmallEffectsController SmallEffectsCtrller
        {
            get
            {
                if (smallEffectsController == null)
                {
                    // Creates the subclass that CreateAnticipationEffect casts to.
                    smallEffectsController = Controllers.AddComponent<SlotsSmallEffectsController>();
                }
                return smallEffectsController;
            }
        }

        /// <summary>
        /// Plays the reel anticipation sound and shows an effect at pos that removes itself after
        /// 2.5 seconds.
        /// </summary>
        public void CreateAnticipationEffect(bool win, string gameName, Vector3 pos)
        {
            ((SlotsSmallEffectsController)SmallEffectsCtrller).CreateAnticipation(win, gameName, pos);
        }
        #endregion //small effects effect handling

        /// <summary>
        /// Payline effects effect handling.
        /// </summary>
        #region Payline Effects Effect Handling
        public PayLineEffectsController PayLineEffectsCtrller
        {
            get
            {
                if (payLineEffectsController == null)
                {
                    // Every payline method here goes through this property, so the controller
                    // exists before the first forwarded call.
                    payLineEffectsController = Controllers.AddComponent<PayLineEffectsController>();
                }
                return payLineEffectsController;
            }
        }


        /// <summary>
        /// These win coroutines are started on the celebration controller rather than on this
        /// manager, so they belong to that component while this coroutine waits for them.
        /// </summary>
        public IEnumerator coAllPaylineWinSmall(long totalWinnings, bool isFreeSpin = false, long claimId = long.MinValue, bool playSFX = true, Vector3 effectOffset = default(Vector3))
        {
            yield return WinCelebrationEffectsCtrller.StartCoroutine(((SlotsWinCelebrationEffectsController)WinCelebrationEffectsCtrller).coShowSmallWin(totalWinnings, isFreeSpin, claimId, playSFX, effectOffset));
        }

        public IEnumerator coAllPaylineWinMedium(long totalWinnings, bool isFreeSpin = false, long claimId = long.MinValue, bool playSFX = true, Vector3 effectOffset = default(Vector3))
        {
            yield return WinCelebrationEffectsCtrller.StartCoroutine(((SlotsWinCelebrationEffectsController)WinCelebrationEffectsCtrller).coShowMediumWin(totalWinnings, isFreeSpin, claimId, playSFX, effectOffset));
        }

        public IEnumerator coAllPaylineWinHuge(long totalWinnings, bool isFreeSpin = false, long claimId = long.MinValue, bool playSFX = true, Vector3 effectOffset = default(Vector3), string textStr = null)
        {
            yield return WinCelebrationEffectsCtrller.StartCoroutine(((SlotsWinCelebrationEffectsController)WinCelebrationEffectsCtrller).coShowHugeWin(totalWinnings, isFreeSpin, claimId, playSFX, effectOffset, textStr));
        }

        public IEnumerator coAllPaylineWinEpic(long totalWinnings, bool isFreeSpin = false, long claimId = long.MinValue, bool playSFX = true, Vector3 effectOffset = default(Vector3), string textStr = null)
        {
            yield return WinCelebrationEffectsCtrller.StartCoroutine(((SlotsWinCelebrationEffectsController)WinCelebrationEffectsCtrller).coShowEpicWin(totalWinnings, isFreeSpin, claimId, playSFX, effectOffset, textStr));
        }

        /// <summary>
        /// With shouldShowPaylineParticles off, this ends at once and callback is never called.
        /// </summary>
        public IEnumerator coCreateWildParticleEffect(Vector3 pos, Action<GameObject> callback = null)
        {
            if (shouldShowPaylineParticles)
            {
                yield return StartCoroutine(PayLineEffectsCtrller.coCreateWildParticleEffect(pos, callback));
            }
        }

        public IEnumerator coCreateBoxParticleEffect(Vector3 pos, float width = 320, float height = 340, Action<BoxParticles> callback = null)
        {
            if (shouldShowPaylineParticles)
            {
                yield return StartCoroutine(PayLineEffectsCtrller.coCreateBoxParticleEffect(pos, width, height, callback));
            }
        }

        /// <summary>
        /// The synchronous forms make the effect whatever shouldShowPaylineParticles says: their
        /// callers use the object at once.
        /// </summary>
        public GameObject CreateWildParticleEffect(Vector3 pos)
        {
            // May return null during the controller's cooldown after a clear or while the prefab
            // is still loading.
            return PayLineEffectsCtrller.CreateWildParticleEffect(pos);
        }

        public BoxParticles CreateBoxParticleEffect(Vector3 pos, float width = 320, float height = 340)
        {
            return PayLineEffectsCtrller.CreateBoxParticleEffect(pos, width, height);
        }

        /// <summary>
        /// Only switches the marked children on. The symbol is neither moved nor recorded, so
        /// DisableAllHighlights does not switch it back, and the null suit turns every suit child
        /// off.
        /// </summary>
        public void HighLightSymbol(GameObject objToHighLight)
        {
            PayLineEffectsCtrller.ActiveWhenHighlit(objToHighLight, true);
        }
        /// <summary>
        /// Takes the offset before suit, unlike the controller, and passes both on in the
        /// controller's order.
        /// </summary>
        public IEnumerator coHighLightSymbolWithoutBox(GameObject objToHighLight, int xIndex, int yIndex, string gameName = "", float zPosHighlightOffset = -80, string suit = "")
        {
            yield return StartCoroutine(PayLineEffectsCtrller.coHighLightSymbolWithoutBox(objToHighLight, xIndex, yIndex, gameName, suit, zPosHighlightOffset));
        }


        public IEnumerator coHighLightSymbol(GameObject objToHighLight, int xIndex, int yIndex, Color color, string gameName = "", string suit = "")
        {
            // Started on the controller, so DisableAllHighlights, which stops that component's
            // coroutines, also halts a highlight still in progress; the default -80 offset
            // applies.
            yield return PayLineEffectsCtrller.StartCoroutine(PayLineEffectsCtrller.coHighLightSymbol(objToHighLight, xIndex, yIndex, gameName, color, suit));
        }

        public void DisableAllHighlights()
        {
            PayLineEffectsCtrller.DisableAllHighlights();
        }

        public void TracePayline(float paylineZPos)
        {
            // Started on this manager without waiting for it.
            StartCoroutine(PayLineEffectsCtrller.coTracePayline(paylineZPos));
        }
        #endregion //payline effects effect handling

        /// <summary>
        /// FreeSpin Wheel and chooser effects effect handling.
        /// </summary>
        #region Freespin Wheel and Chooser Effects Effect Handling
        public FreeSpinEffectsController FreeSpinEffectsCtrller
        {
            get
            {
                if (freeSpinEffectsController == null)
                {
                    freeSpinEffectsController = Controllers.AddComponent<FreeSpinEffectsController>();
                }
                return freeSpinEffectsController;
            }
        }

        public override void PlayEffectWhenSpin(GameObject objToAdd)
        {
            SpinButton spinButton = objToAdd.GetComponentInChildren<SpinButton>();  // Hack to check if we can spin.
                                                                                    //Possibility that we will need a better way of checking if the spin button is allowed to click or not
            if (spinButton != null && !spinButton.IsAcceptingInput)
            {
                return;
            }
            // Also reached when objToAdd has no SpinButton; only a button that was found but is
            // not accepting input suppresses the burst.
            StartCoroutine(coPlayEffectWhenSpin(objToAdd));
        }

        /// <summary>
        /// Starts clearing every effect and returns at once, for callers that do not wait for it.
        /// </summary>
        public void ClearAllEffects()
        {
            StartCoroutine(coClearAllEffects());
        }

        public void TriggerFreeSpinEffects(GameObject spinButton, string gameName, bool enabled)
        {
            // The effect starts at the reels center with z forced to 275 and aims at the spin
            // button's world position.
            Vector3 position = ScreenUtils.GetReelsCenter().transform.position;

            position.z = 275f;

            Vector3 target = spinButton.transform.position;
            StartCoroutine(FreeSpinEffectsCtrller.coTriggerFreeSpinEffects(position, target, gameName, enabled));
        }

        /// <summary>
        /// Returns whether the arguments are usable, not whether an asset loaded or a doober was
        /// made; the doober is created from the load callback.
        /// </summary>
        public bool CreateFreeSpinDooberEffect(GameObject accumulator, List<GameObject> symbols, Vector3 offset, string gameName = null, Popsicle popsicle = null)
        {
            // Instantiate the generic doober or doober specific to the game
            if (gameName == null)
            {
                // The generic doober gets no roundel burst and no game name.
                AssetBundleManager.GetAssetFromBundle<GameObject>(
                        "main",
                        "prefabs/accumulator/DooberFsGeneric",
                        (go) => FreeSpinDooberCtrller.CreateFreeSpinDooberEffect(accumulator, symbols, offset, go, null, null, popsicle));
            }
            else
            {
                // Order matters: gos[0] is the game's doober and gos[1] is its roundel burst.
                List<string> assetNames = new List<string>
                {
                    "prefabs/Slots/Accumulators/DooberFs" + gameName,
                    "prefabs/Slots/Accumulators/RoundelBurst" + gameName
                };
                AssetBundleManager.GetAssetsFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame(gameName), assetNames,
                    (gos) => FreeSpinDooberCtrller.CreateFreeSpinDooberEffect(accumulator, symbols, offset, gos[0], gos[1], gameName, popsicle));
            }

            return accumulator != null && symbols != null && symbols.Count > 0;
        }
        #endregion //free spin effects effect handling

        #region JiffyGame Effect Handling
        public void PlayTextAnimation()
        {
            // Runs the wheel controller's text animation, then starts the transition with every
            // default and does not wait for it.
            WheelGameEffectsCtrller.PlayTextAnimation();
            StartCoroutine(coCreateSlotsWinCelebrationTransitionTemp());
        }
        #endregion //slots jiffy game effect handling
    }

}
