/*
 * Runs the Excalibur wheel bonus on top of WheelBonusSliceMultiplier, reading slice values, stop
 * indexes and multipliers from the WheelBonusState in the game's metadata. SetWheelBonusState must
 * load that state before any of the getters are used. The view starts in the Chip state, or in
 * Froggy when Past already holds results, and the Future entries give the stop index for each
 * state. Stopping the chip wheel sends a spin to the server and waits for its reply before the
 * base stop runs. Finishing shows the won total and then exits after a delay, unless Exit has
 * already run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Framework;
using DorveRo.Network.Models.Games.Tiberius;
using DorveRo;

namespace EvvaRel.Games.Excalibur
{
	public class ExcaliburWheelBonusSubView : WheelBonusSliceMultiplier 
	{
        private WheelBonusState wheelBonusState;

        public override List<string> GetBundleDependencies()
        {
            List<string> retval = base.GetBundleDependencies();
            // Adds the "main" bundle, which the spin button glow comes from, and the Excalibur
            // bundle, which every prefab here is loaded from.
            retval.AddRange(new List<string>() { "main", ConfigManager.Config.GetBundleForGame("Excalibur") });
            return retval;
        }

        protected override void SetWheelBonusState()
        {
            wheelBonusState = ((MetaData)GameManager.GetInstance().GetMetaData()).WheelBonusState;
        }

        /// <summary>
        /// Returns the index of the slice whose first value is largest, skipping empty slices; ties
        /// keep the earlier index. leftIndex starts at 0 and steps past an empty slice once per
        /// loop. For [[], [5], [9]]: at x=1 leftIndex becomes 1 and is skipped as the same slot,
        /// then at x=2 the check 9 &gt; 5 moves it to 2, which is returned.
        /// </summary>
        protected override int GetLargestValueIndex()
        {
            int leftIndex = 0;
            for (int x = 1; x < wheelBonusState.IndexedPrimarySlices.Length; x++)
            {
                if (wheelBonusState.IndexedPrimarySlices[leftIndex].Length == 0)
                {
                    leftIndex++;
                }
                if (wheelBonusState.IndexedPrimarySlices[x].Length == 0 || x == leftIndex)
                {
                    continue;
                }
                if (wheelBonusState.IndexedPrimarySlices[x][0] > wheelBonusState.IndexedPrimarySlices[leftIndex][0])
                {
                    leftIndex = x;
                }
            }
            return leftIndex;
        }

        protected override int GetChipWheelSlicesLength()
        {
            return wheelBonusState.IndexedPrimarySlices.Length;
        }

        protected override int GetChipWheelSliceAtIndex(int i)
        {
            if (wheelBonusState.IndexedPrimarySlices[i].Length > 0)
            {
                // Both the slice's first entry and LineWagerBasis are cast to int before
                // multiplying, so fractions are dropped first: 2.5 and 100 give 2 * 100 = 200. An
                // empty slice counts as 0.
                return (int)wheelBonusState.IndexedPrimarySlices[i][0] * (int)wheelBonusState.LineWagerBasis;
            }
            return 0;
        }

        protected override decimal GetMultiplier()
        {
            try
            {
                // Uses the first MOR of the first Past entry when any past result exists, and
                // otherwise the first Future entry. If that lookup throws, as it does with an
                // empty Future or MOR array, it falls back to the first
                // PossibleFrogSlotMultiplier.
                return wheelBonusState.Past.Length != 0 ? wheelBonusState.Past[0].MOR[0] : wheelBonusState.Future[0].MOR[0];
            }
            catch
            {
                return wheelBonusState.PossibleFrogSlotMultiplier[0];
            }
        }

        protected override int GetChipWheelStopIndex()
        {
            // In Froggy the stop comes from Future[0] when Past has entries and from Future[1]
            // otherwise; every other state indexes Future by its own numeric value.
            if (currentWheelState == WheelState.Froggy)
            {
                if (wheelBonusState.Past.Length != 0)
                {
                    return wheelBonusState.Future[0].SI;
                }
                else
                {
                    return wheelBonusState.Future[1].SI;
                }
            }
            return wheelBonusState.Future[(int)currentWheelState].SI;
        }

        protected override bool GetHasMultiplier()
        {
            // Froggy always has a multiplier; other states have one only when the first Future
            // entry carries any MOR values.
            return currentWheelState == WheelState.Froggy ? true : wheelBonusState.Future[0].MOR.Length != 0;
        }

        protected override void DetermineInitialWheelState()
        {
            // With no past results the bonus opens on the chip wheel; otherwise it opens in the
            // Froggy state.
            if (wheelBonusState.Past.Length == 0)
            {
                currentWheelState = WheelState.Chip;
            }
            else
            {
                currentWheelState = WheelState.Froggy;
            }
        }

        protected override string GameName()
        {
            return "Excalibur";
        }

        protected override IEnumerator BuildGameView()
        {

            yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Excalibur"), "prefabs/WheelBonus/SpinButton",
                (GameObject prefab) =>
                {
                    // The button is anchored at the lower right and sends SpinButtonPressed to
                    // this object; the glow and the viewObjects entry are added even when no
                    // SpinButton component is found.
                    GameObject go = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.LowerRight, new Vector3(-140, 110, -150));
                    spinButton = go.GetComponent<SpinButton>();
                    if (spinButton != null)
                    {
                        spinButton.viewCamera = CameraManager.GetInstance().ActiveCamera();
                        spinButton.targetObject = gameObject;
                        spinButton.messageName = "SpinButtonPressed";
                    }
                    SlotsEffectsManager.GetInstance().AddGlowEffectToButton(go, "main", "prefabs/widgets/SpinButtonIdleEffect");

                    viewObjects.Add(go);
                });

            yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Excalibur"), "prefabs/WheelBonus/BG",
                (GameObject prefab) =>
                {
                    GameObject go = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, Vector3.zero);
                    viewObjects.Add(go);
                });

            // The base build runs only after both prefabs here have been instantiated.
            yield return this.StartCoroutine(Base_WheelBonusSliceMultiplier_BuildGameView());
        }

        //Dont bother sending dto to server, it doesnt process it.
        protected override void SendSpinRequestToServer()
        {

        }

        protected override IEnumerator StopWheelChip()
        {
            // Only the success callback sets this flag; the loop below yields each frame until it
            // does. If only the empty second callback runs, the loop keeps yielding.
            bool isComplete = false;

            // Sends the spin with MoneyLeft; the reply's common data is passed to
            // TriggerCommonDtoEvents before the flag is set.
            DotNetMobileServer.GetInstance().Excalibur_WheelBonus_Spin(1, true, false, true, wheelBonusState.MoneyLeft,
                (BonusGameResultDTO spinResult) =>
                {
                    TriggerCommonDtoEvents.TriggerAllEvents(spinResult.Common);
                    isComplete = true;
                }, () => { });

            while (!isComplete)
            {
                yield return null;
            }

            // The base stop is started, not awaited, so this coroutine ends one frame later while
            // the base stop carries on by itself.
            this.StartCoroutine(Base_WheelBonusSliceMultiplier_StopWheelChip());
            yield return null;
        }

        protected override void SendChipCompleteMessageToServer()
        {
            // Finishing starts BonusGameFinalize locally; no message is sent here.
            this.StartCoroutine(BonusGameFinalize());
        }

        protected override void SendShowMultiplierMessageToServer()
        {

            // Nothing waits for this reply, which only triggers the common DTO events.
            DotNetMobileServer.GetInstance().Excalibur_WheelBonus_Spin(1, false, true, false, 0, (BonusGameResultDTO spinResult) =>
            {
                TriggerCommonDtoEvents.TriggerAllEvents(spinResult.Common);
            }, () => { });
        }

        //We are done.
        protected override IEnumerator BonusGameFinalize()
        {
            // Timeline: after 0.9 s the win text is set from MoneyLeft; after 3 s more it animates
            // and exit is allowed; after 7 s more it exits automatically. Exit clears
            // isReadyToExit, so a collect press during the last wait keeps the automatic exit from
            // calling Exit a second time.
            yield return new WaitForSeconds(0.9f);
            if (wheelBonusState != null)
            {
                SlotsEffectsManager.GetInstance().SetTextValue((long)wheelBonusState.MoneyLeft);
            }
            yield return new WaitForSeconds(3.0f);
            SlotsEffectsManager.GetInstance().PlayTextAnimation();
            isReadyToExit = true;
            yield return new WaitForSeconds(7.0f);
            if (isReadyToExit == true)
            {
                Exit();
            }
        }

        //Called by passage of time(when we auto exit), or collect button
        protected override void Exit()
        {
            // Cleared first so that a pending wait in BonusGameFinalize finds false and skips its
            // own Exit call.
            isReadyToExit = false;

            this.StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());

            // MoneyLeft is passed back to the game as the bonus win, cut to int, and the same
            // value is reported to both trackers below.
            GameManager.GetInstance().SetLastBonusGameWinnings((int)wheelBonusState.MoneyLeft);
            EventManager.OnTransitionToGame(GameName(), null, ViewTransition.Type.BONUSGAME_OUT, true);
            DorveRo.Analytics.Singleton<DorveRo.Analytics.UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(DorveRo.Analytics.TrackingCommon.Bonus_Game_Finished), new Dictionary<string, string>()
            {
                { "st2", GameName()},
                { "st3", ConfigManager.Config.GetGameName(GameName(), CommonConfig.CommonGameTypes.WheelBonus) },
                { "v", wheelBonusState.MoneyLeft.ToString() }
            }, null);

            DorveRo.Segmentation.Singleton<DorveRo.Segmentation.LeanplumManager>.Instance.Track(DorveRo.Segmentation.LeanplumEventId.Bonus_Game_Finished,
                new Dictionary<string, object> {
                                        { "game", GameName()},
                                        { "bonusGame", ConfigManager.Config.GetGameName(GameName(), CommonConfig.CommonGameTypes.WheelBonus) },
                                        { "chips", wheelBonusState.MoneyLeft }
                                     });
        }

        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
