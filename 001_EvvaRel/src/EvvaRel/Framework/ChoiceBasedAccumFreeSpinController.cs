/*
 * Runs a slot free-spin bonus in which the player picks one of three options before the spins
 * start. Options come from the restored model in Initialize or from a spin result, and are cached
 * in choices while a game-specific dialog prefab is shown. ContinueFS, given an index, records
 * currentChoice and sends that option's selection to the server. The reply supplies the spin count
 * and wager and starts BeginFreeSpins. The glow effects, the popsicle message and the payout text
 * all follow currentChoice, and EndFreeSpins releases the view locks and restores the ambient
 * effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using UnityEngine;

using EvvaRel.Games.Panda;
using EvvaRel.Games.ReelChef;


using SlotsState = DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using EvvaRel.Audio;

namespace EvvaRel.Framework
{
    public class ChoiceBasedAccumFreeSpinController : AccumulatedFreeSpinController
    {
        /// <summary>
        /// Server selection strings for the three options, indexed 0 to 2 to match currentChoice;
        /// filled by Initialize or FreeSpinAccumulation and read by ContinueFS.
        /// </summary>
        protected string[] choices = new string[3];
        /// <summary>
        /// Index of the picked option, -1 until one is known; any value outside 0 to 2 falls
        /// through to the defaults of GetFreeSpinPayoutValue and GetFreeSpinMessage and lights no
        /// glow in BeginFreeSpins.
        /// </summary>
        public int currentChoice = -1;
        /// <summary>
        /// Set by Initialize when the restored state holds pending choices, so
        /// processFSDialogReturn can show the dialog later rather than during initialization.
        /// </summary>
        public bool showFSDialog;

        public ChoiceBasedAccumFreeSpinController() : base() { }

        public void processFSDialogReturn()
        {
            // The flag is cleared right after the dialog starts, so repeated calls show it at most
            // once per pending set.
            if (showFSDialog)
            {
                StartCoroutine(DisplayFSDialog());
                showFSDialog = false;
            }
        }

        public override void Initialize(SlotsSubView subview, SlotsState slotsState)
        {
            base.Initialize(subview, slotsState);
            if (slotsState != null)
            {
                foreach (ISlotsModelComponent component in slotsState.ModelComponents)
                {
                    // Pending choices in the restored model: the first three selections are
                    // copied, the view stays locked until a pick is made, and the model's choices
                    // are cleared so they are not read again.
                    if (component is ChoiceBasedAccumFreeSpinModel && (component as ChoiceBasedAccumFreeSpinModel).freeSpinChoices.Count > 0)
                    {
                        choices[0] = (component as ChoiceBasedAccumFreeSpinModel).freeSpinChoices.ElementAt(0).Selection;
                        choices[1] = (component as ChoiceBasedAccumFreeSpinModel).freeSpinChoices.ElementAt(1).Selection;
                        choices[2] = (component as ChoiceBasedAccumFreeSpinModel).freeSpinChoices.ElementAt(2).Selection;
                        EventManager.OnLockView(true);
                        showFSDialog = true;
                        (component as ChoiceBasedAccumFreeSpinModel).clearChoices();
                    }
                }

                // Selections "A", "B" and "C" map to 0, 1 and 2; the loop never stops early, so
                // the last recognized state wins, and other strings leave currentChoice unchanged.
                if (slotsState.FreeSpinState != null)
                {
                    foreach (FreeSpinState state in slotsState.FreeSpinState)
                    {
                        switch (state.Selection)
                        {
                            case "A":
                                currentChoice = 0;
                                break;

                            case "B":
                                currentChoice = 1;
                                break;

                            case "C":
                                currentChoice = 2;
                                break;

                            default:
                                break;
                        }
                    }
                }
            }
        }

        public override IEnumerator FreeSpinAccumulation(ISpinResult spinResult)
        {
            yield return null;
            ChoiceBasedAccumFreeSpinResult fsResult = spinResult.getComponent<ChoiceBasedAccumFreeSpinResult>();

            // AccumulatedSymbols of -1 skips the loop, and HandleBonusResult covers that case with
            // AccumulateAll. Otherwise each symbol gets one awaited pass of effect clearing,
            // sound, doober and accumulator step, so a value of 3 runs three passes.
            if (fsResult != null && fsResult.AccumulatedSymbols != -1 && freeSpinAccumulator != null)
            {
                int freespinsPerSpin = 0;
                while (freespinsPerSpin < fsResult.AccumulatedSymbols)
                {
                    yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());

                    SubView.handleFreeSpinAccumulatedSound();
                    yield return StartCoroutine(DisplayFreeSpinDoober(spinResult));
                    yield return StartCoroutine(freeSpinAccumulator.Accumulate());
                    freespinsPerSpin++;
                }
            }

            // An activated choice replaces the cached options before HandleBonusResult opens the
            // dialog.
            if(fsResult != null && fsResult.freeSpinChoiceActivated)
            {
                choices[0] = fsResult.freeSpinChoices.ElementAt(0).Selection;
                choices[1] = fsResult.freeSpinChoices.ElementAt(1).Selection;
                choices[2] = fsResult.freeSpinChoices.ElementAt(2).Selection;
            }

            yield break;
        }

        public override IEnumerator HandleBonusResult(ISpinResult spinResult)
        {
            yield return null;

            foreach (ISlotsModelComponent bonusComponent in spinResult.BonusComponents)
            {
                if (bonusComponent is ChoiceBasedAccumFreeSpinResult)
                {
                    ChoiceBasedAccumFreeSpinResult fsComponent = (ChoiceBasedAccumFreeSpinResult)bonusComponent;
                    // Outside free-spin mode the view, popsicle and spin button are locked first,
                    // so no spin can start while the bonus plays out.
                    if (!freespinMode)
                    {
                        EventManager.OnLockView(true);
                        SubView.GetPopsicle().Lock();
                        spinButton.SetButtonEnabled(false);
                    }

                    // With AccumulatedSymbols at -1 FreeSpinAccumulation did nothing. Here the
                    // bonus is highlighted, a 0.6 second pause runs, one doober is shown, and the
                    // accumulator fills in a single step.
                    if (fsComponent.freeSpinChoiceActivated && fsComponent.AccumulatedSymbols == -1)
                    {
                        SubView.handleFreeSpinInstantSound();
                        yield return StartCoroutine(SubView.coHandleBonusHighlights(spinResult));
                        yield return new WaitForSeconds(0.6f);
                        yield return StartCoroutine(DisplayFreeSpinDoober(spinResult));
                        yield return StartCoroutine(freeSpinAccumulator.AccumulateAll());
                    }

                    // The dialog is started without waiting, so this method returns while the
                    // player is still choosing, and free spins begin only after ContinueFS.
                    // Without a choice, an instant trigger starts free spins directly with its own
                    // count and wager.
                    if (fsComponent.freeSpinChoiceActivated == true)
                    {
                        StartCoroutine(DisplayFSDialog());
                    }
                    else if (fsComponent.FreeSpinsTriggerInstant != null)
                    {
                        freeSpinsGiven.Add(fsComponent.FreeSpinsTriggerInstant.NumFreeSpins);
                        requiredFreeSpinWager = fsComponent.FreeSpinsTriggerInstant.RequiredWager;
                        yield return StartCoroutine(BeginFreeSpins(fsComponent.FreeSpinsTriggerInstant.NumFreeSpins));
                    }
                }
            }
            yield break;
        }

        public override IEnumerator DisplayFreeSpinDoober(ISpinResult spinResult)
        {
            yield return null;

            // The doober starts at the subview-to-main offset shifted by (-60, -40, 0); the 2.25
            // second wait happens only when an effect was created.
            Vector3 offset = new Vector3(-60f, -40f, 0f);
            List<GameObject> symbol = SubView.getAccumulatorSymbolObj(spinResult);
            bool createdEffect = SlotsEffectsManager.GetInstance().CreateFreeSpinDooberEffect(freeSpinAccumulator.gameObject, symbol,
                SlotsSubView.subviewToMainOffset + offset, SubView.GameID, popsicle);

            if (createdEffect)
            {
                yield return new WaitForSeconds(2.25f);
            }

            yield break;
        }

        protected IEnumerator DisplayFSDialog(float waitTime = 0f)
        {
            // The delay runs before the game name is checked; names other than the two handled
            // below show no dialog.
            yield return new WaitForSeconds(waitTime);
            String ErrorMessage = "Error in loading FS Dialog!";
            if (SubView.GameName() == "Panda")
            {
                String bundle = ConfigManager.Config.GetBundleForGame("Panda");
                // The prefab loads asynchronously. In the callback it is anchored middle centre at
                // (-5, 5, -50), given this controller as FreeSpinController, and the popsicle
                // shows the choose prompt; any exception there is logged rather than thrown.
                yield return AssetBundleManager.GetAssetFromBundle(bundle, "Prefabs/Slots/PandaFSDialog", (GameObject prefab) =>
                {
                    try
                    {
                        var go = SubView.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(-5f, 5f, -50f));
                        go.GetComponent<PandaFSDialog>().FreeSpinController = this;
                        popsicle.SetMessage("Choose your multiplier in FREE SPINS Bonus");
                    }
                    catch
                    {
                        PSLog.LogError(this, ErrorMessage, true, false);
                    }
                }, false, false, false, true);
            }
            else if (SubView.GameName() == "Reelchef")
            {
                String bundle = ConfigManager.Config.GetBundleForGame("Reelchef");
                yield return AssetBundleManager.GetAssetFromBundle(bundle, "Prefabs/Slots/ReelchefFSDialog", (GameObject prefab) =>
                {
                    try
                    {
                        var go = SubView.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(-5f, 5f, -50f));
                        go.GetComponent<ReelChefFSDialog>().FreeSpinController = this;
                        popsicle.SetMessage("Choose your multiplier in FREE SPINS Bonus");
                    }
                    catch
                    {
                        PSLog.LogError(this, ErrorMessage, true, false);
                    }
                }, false, false, false, true);
            }
        }

        /// <summary>
        /// selection must be 0, 1 or 2 because it indexes choices; currentChoice is set before the
        /// server call, so the glow and messages already match the pick when BeginFreeSpins runs.
        /// </summary>
        public virtual void ContinueFS(int selection)
        {
            String chosenOne = choices[selection];
            currentChoice = selection;
            SelectChoice(chosenOne);
        }

        /// <summary>
        /// 0 gives 2X, 1 gives 3X and 2 gives 4X; with no pick, such as the initial -1, the 3X text
        /// with an exclamation mark is returned.
        /// </summary>
        public override string GetFreeSpinPayoutValue()
        {
            if (currentChoice == 0)
            {
                return "2X PAYOUTS";
            }
            else if (currentChoice == 1)
            {
                return "3X PAYOUTS";
            }
            else if (currentChoice == 2)
            {
                return "4X PAYOUTS";
            }
            return "3X PAYOUTS!";
        }

        /// <summary>
        /// Same mapping for the spin message that Spin shows; with no pick it returns the choose
        /// prompt.
        /// </summary>
        public override string GetFreeSpinMessage()
        {
            if (currentChoice == 0)
            {
                return "FREE SPIN BONUS 2X";
            }
            else if (currentChoice == 1)
            {
                return "FREE SPIN BONUS 3X";
            }
            else if (currentChoice == 2)
            {
                return "FREE SPIN BONUS 4X";
            }
            return "Choose your multiplier in FREE SPINS Bonus";
        }

        protected virtual void SelectChoice(String selection)
        {
            // On success the package is applied to the "SlotsState" entry of the subview metadata.
            // Its spin count is added to freeSpinsGiven, its wager becomes requiredFreeSpinWager,
            // and BeginFreeSpins starts; if that state is missing, nothing starts.
            DotNetMobileServer.GetInstance().Slots_SelectChoice(SubView.GameName(), selection, freeSpins =>
            {
                var slotsState = (DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State)SubView.metaData.GetState("SlotsState");
                if (slotsState != null)
                {
                    slotsState.ApplyFreeSpinPackageToState(freeSpins.package);
                    freeSpinsGiven.Add(freeSpins.package.NumFreeSpins);
                    requiredFreeSpinWager = freeSpins.package.RequiredWager;
                    StartCoroutine(BeginFreeSpins(freeSpins.package.NumFreeSpins));
                }

            },
            () =>
            {
            }, SubView.GameID);
        }

        /// <summary>
        /// Starts one free spin: marks spinning, raises the spin and wager events, locks the view
        /// and popups, and swaps the idle message loop for the free-spin message, then runs
        /// SpinHelper and effect clearing side by side.
        /// </summary>
        public void Spin()
        {
            SetSpinning(true);
            SubView.OnSpinStart();
            EventManager.OnLockView(true);
            EventManager.OnSuppressPopup(true);
            SlotsEventManager.OnSpinStart();
            EventManager.OnWagerStart();
            // Stopping by name affects only a coroutine started by name, which matches
            // EndFreeSpins restarting "LoopIdleMessages" that way.
            SubView.StopCoroutine("LoopIdleMessages");
            popsicle.SetMessage(GetFreeSpinMessage());
            StartCoroutine(SpinHelper());
            StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
        }

        public override IEnumerator BeginFreeSpins(int freespins)
        {
            // The base routine completes before any per-game effect is applied.
            yield return StartCoroutine(Base_AccumulatedFreeSpinController_BeginFreeSpins(freespins));

            if (SubView.GameName() == "Reelchef")
            {
                // The effect clone must already be a child of the subview. Index 2 shows the blue
                // box, 1 the green and 0 the red; other values show none, but the glow is still
                // activated.
                GameObject freeSpinGlow = SubView.transform.FindChild("FreeSpinEffectReelchef(Clone)").gameObject;
                Trace.TraceInformation("FREE SPINS CHOICE: " + currentChoice);
                switch (currentChoice)
                {
                    case 2: freeSpinGlow.transform.FindChild("BoxBLUE").gameObject.SetActive(true); break;
                    case 1: freeSpinGlow.transform.FindChild("BoxGreen").gameObject.SetActive(true); break;
                    case 0: freeSpinGlow.transform.FindChild("BoxRED").gameObject.SetActive(true); break;
                }
                freeSpinGlow.SetActive(true);
            }
            else if (SubView.GameName() == "Panda")
            {
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"),SoundList.pandarama_transitionToFreespin, 0.5f, 0f, false, true, null, null);
                
                // The animators form a chain, pink holding yellow holding blue; all three are
                // disabled first so at most one runs: 2 enables pink, 1 blue and 0 yellow.
                GameObject freeSpinGlow = SubView.transform.FindChild("FreeSpinEffectPanda(Clone)").gameObject;
                GameObject pandaPink = freeSpinGlow.transform.FindChild("FreeSpinEffectPandaPink").gameObject;
                pandaPink.GetComponent<Animator>().enabled = false;
                GameObject pandaYellow = pandaPink.transform.FindChild("FreeSpinEffectPandaYellow").gameObject;
                pandaYellow.GetComponent<Animator>().enabled = false;
                GameObject pandaBlue = pandaYellow.transform.FindChild("FreeSpinEffectPandaBLUE").gameObject;
                pandaBlue.GetComponent<Animator>().enabled = false;

                Trace.TraceInformation("FREE SPINS CHOICE: " + currentChoice + " freeSpinGlow: " + freeSpinGlow.ToString());
                switch (currentChoice)
                {
                    case 2: pandaPink.GetComponent<Animator>().enabled = true; break;
                    case 1: pandaBlue.GetComponent<Animator>().enabled = true; break;
                    case 0: pandaYellow.GetComponent<Animator>().enabled = true; break;
                }
                freeSpinGlow.SetActive(true);

                // The ambient background is hidden for the bonus; EndFreeSpins shows it again.
                GameObject pandaAmbientEffect = SubView.transform.FindChild("ViewAnchors/MiddleCenter/PandaSlotsBG(Clone)/AmbientPanda").gameObject;
                pandaAmbientEffect.SetActive(false);
            }
            else if (SubView.GameName() == "MirageWildlife")
            {
                Trace.TraceWarning("TODO: Handle MirageWildlife FSDialog effects here!");
            }
        }

        public override IEnumerator EndFreeSpins()
        {
            // The base end routine is started without waiting, and one frame passes before the
            // Panda ambient effect is restored.
            EventManager.OnUnlockView();
            SubView.StartCoroutine("LoopIdleMessages");
            SubView.GetPopsicle().Unlock();
            SetNormalSpinButton();
            StartCoroutine(Base_AccumulatedFreeSpinController_EndFreeSpins());
            yield return null;

            if (SubView.GameName() == "Panda")
            {
                GameObject pandaAmbientEffect = SubView.transform.FindChild("ViewAnchors/MiddleCenter/PandaSlotsBG(Clone)/AmbientPanda").gameObject;
                pandaAmbientEffect.SetActive(true);
            }
            else if (SubView.GameName() == "MirageWildlife")
            {
                Trace.TraceWarning("TODO: End free spin code for MirageWildlife here...");
            }
        }
    }
}
