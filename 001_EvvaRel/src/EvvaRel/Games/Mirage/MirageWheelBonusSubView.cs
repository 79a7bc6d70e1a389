/*
 * Runs the Mirage wheel bonus by supplying Mirage-specific data and presentation to the
 * WheelBonusSingleMultiplier base. SetWheelBonusState pulls the WheelBonusState out of the game
 * metadata, and every slice, stop-index and shown-flag getter dereferences that cached state, so
 * it has to be set before they are used. BuildGameView parks the wheel far below the view and
 * loads the Mirage prefabs, and PlayOpeningAnimation then slides the wheel up into place. When
 * each wheel finishes, a server message reports it. BonusGameFinalize then shows the MoneyLeft
 * total, and after a delay Exit records the winnings, returns to the Mirage game and logs
 * analytics.
 */
namespace EvvaRel.Games.Mirage
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	using EvvaRel.Framework;

    using DorveRo.Analytics;
    using DorveRo.Network.Models.Games.Tiberius;
    using DorveRo.Segmentation;

	public class MirageWheelBonusSubView : WheelBonusSingleMultiplier
	{ 
		/// <summary>
		/// Cached from the game metadata by SetWheelBonusState and null until that runs, which is
		/// why BonusGameFinalize and Exit test it before recording MoneyLeft.
		/// </summary>
		private WheelBonusState wheelBonusState;

		// ============================
		// PUBLIC FUNCTIONS
		// ============================
		public override List<string> GetBundleDependencies()
		{
			// Extends the base list rather than replacing it, adding the shared main bundle and
			// whichever bundle the config maps to Mirage.
			List<string> dependencies = base.GetBundleDependencies();
			dependencies.AddRange(new List<string>(){ "main", ConfigManager.Config.GetBundleForGame("Mirage") });

			return dependencies;
		}

		// ============================
		// PROTECTED FUNCTIONS
		// ============================
		protected override int GetLargestValueIndex()
        {
            // Finds the slice with the highest non-zero value on whichever wheel is current. Zero
            // slices are skipped, and a zero candidate at index is stepped forward one place. Ties
            // keep the earlier slice because the compare is strictly greater. Example with slices
            // [0, 5, 0, 8]: at j=1 index moves from 0 to 1 and is skipped as j equals index; j=2
            // is zero; at j=3, 8 > 5, so index becomes 3.
            int index = 0;
            bool isChipWheel = currentWheelState == WheelState.Chip;
            if (isChipWheel)
            {
                for (int j = 1; j < wheelBonusState.ChipWheelSlices.Length; j++)
                {
                    if (wheelBonusState.ChipWheelSlices[index] == 0)
                    {
                        index++;
                    }

                    if (wheelBonusState.ChipWheelSlices[j] == 0 || j == index)
                    {
                        continue;
                    }

                    if (wheelBonusState.ChipWheelSlices[j] > wheelBonusState.ChipWheelSlices[index])
                    {
                        index = j;
                    }
                }
            }
            else
            {
                // Same scan as the chip branch, applied to the multiplier slices.
                for (int j = 1; j < wheelBonusState.MultiplierWheelSlices.Length; j++)
                {
                    if (wheelBonusState.MultiplierWheelSlices[index] == 0)
                    {
                        index++;
                    }

                    if (wheelBonusState.MultiplierWheelSlices[j] == 0 || j == index)
                    {
                        continue;
                    }

                    if (wheelBonusState.MultiplierWheelSlices[j] > wheelBonusState.MultiplierWheelSlices[index])
                    {
                        index = j;
                    }
                }
            }

            return index;
        }

        protected override void SetWheelBonusState()
        {
            // The explicit cast throws if the current metadata is not this game's MetaData type.
            wheelBonusState = ((MetaData)GameManager.GetInstance().GetMetaData()).WheelBonusState;
        }

        protected override int GetChipWheelSlicesLength()
        {
            return wheelBonusState.ChipWheelSlices.Length;
        }

        protected override int GetChipWheelSliceAtIndex(int i)
        {
            return wheelBonusState.ChipWheelSlices[i];
        }

        protected override int GetChipWheelStopIndex()
        {
            return wheelBonusState.ChipWheel.SpunIndex;
        }

        protected override int GetMultiplierWheelSlicesLength()
        {
            return wheelBonusState.MultiplierWheelSlices.Length;
        }

        protected override int GetMultiplierWheelSliceAtIndex(int i)
        {
            return wheelBonusState.MultiplierWheelSlices[i];
        }

        protected override int GetMultiplierWheelStopIndex()
        {
            return wheelBonusState.MultiplierWheel.SpunIndex;
        }

        protected override bool GetHasChipWheelBeenShown()
        {
            return wheelBonusState.ChipWheel.HasBeenShown;
        }

        protected override bool GetHasMultipWheelBonusBeenShown()
        {
            return wheelBonusState.MultiplierWheel.HasBeenShown;
        }

		protected override string GameName()
		{
			return "Mirage";
		}

		protected override IEnumerator BuildGameView()
        {
            // Parks the wheel 2000 units below the middle anchor so PlayOpeningAnimation can slide
            // it up to the anchor's origin.
            wheelCore.transform.parent = viewAnchors.middleCenter.transform;
            wheelCore.transform.localPosition = new Vector3(0f, -2000f, 0f);

            // Each asset load is yielded in turn, so the prefabs are created in this order and the
            // base build runs only after all three loads.
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Mirage"), "prefabs/MPF/MPF", delegate(GameObject prefab)
            {
                InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(0f, 0f, 50f));
            });

            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Mirage"), "prefabs/WheelBonus/WheelCenter", delegate(GameObject prefab)
            {
                GameObject wheelBase = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, Vector3.zero);
                // Replaces the position set during anchoring, seating the wheel centre 100 units
                // lower.
                wheelBase.transform.localPosition = new Vector3(0f, -100f, 0f);

                viewObjects.Add(wheelBase);
            });

            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Mirage"), "prefabs/WheelBonus/SpinButton", delegate(GameObject prefab)
            {
                CreateSpinButton(prefab, NinePointAnchor.Location.MiddleRight, -140f, 110f);
            });

            yield return StartCoroutine(Base_WheelBonusSingleMultiplier_BuildGameView());
        }

        public override IEnumerator PlayOpeningAnimation()
        {
            // Started without yielding, so the HUD items appear while the wheel slides in.
            StartCoroutine(ShowSubViewHUDItems());

            // timeAccum advances 1.5 per second, so the slide from the parked position to zero
            // takes about 0.67 seconds, with SmoothStep easing each axis.
            float timeAccum = 0f;
            Vector3 startPosition = wheelCore.transform.localPosition;
            Vector3 targetPosition = Vector3.zero;
            while (timeAccum <= 1f)
            {
                yield return null;

                wheelCore.transform.localPosition = new Vector3(Mathf.SmoothStep(startPosition.x, targetPosition.x, timeAccum),
                                                                Mathf.SmoothStep(startPosition.y, targetPosition.y, timeAccum),
                                                                Mathf.SmoothStep(startPosition.z, targetPosition.z, timeAccum));

                timeAccum += Time.deltaTime * 1.5f;
            }

            yield return StartCoroutine(Base_WheelBonusSubView_PlayOpeningAnimation());
        }

		protected override void SendSpinRequestToServer()
        {
            // We will use both chip and multi, so no need to do anything here.
        }

        protected override void SendChipCompleteMessageToServer()
        {
            // Reports the chip wheel's completion with the first flag set and an amount of zero,
            // then fires the common DTO events from the reply; the second callback is empty.
            DotNetMobileServer.GetInstance().Mirage_WheelBonus_Spin(true, false, false, 0, delegate(BonusGameResultDTO spinResult)
            {
                TriggerCommonDtoEvents.TriggerAllEvents(spinResult.Common);
            },
            delegate
            {
            });
        }

        protected override void SendMultiCompleteMessageToServer()
        {
            // The multiplier report sets the other two flags and sends the remaining MoneyLeft as
            // the amount.
            DotNetMobileServer.GetInstance().Mirage_WheelBonus_Spin(false, true, true, wheelBonusState.MoneyLeft, delegate(BonusGameResultDTO spinResult)
            {
                TriggerCommonDtoEvents.TriggerAllEvents(spinResult.Common);
            },
            delegate
            {
            });
        }

        protected override IEnumerator BonusGameFinalize()
        {
            // Timeline: 0.6 s before the total text is set, 3.3 s more before its animation plays,
            // then a 7 s window in which the view is ready to exit before it exits on its own.
            yield return new WaitForSeconds(0.6f);

             if (null != wheelBonusState)
                 SlotsEffectsManager.GetInstance().SetTextValue((long)wheelBonusState.MoneyLeft);

            yield return new WaitForSeconds(3.3f);
            
            SlotsEffectsManager.GetInstance().PlayTextAnimation();
            isReadyToExit = true;

            yield return new WaitForSeconds(7f);

            // Exit clears isReadyToExit, so if Exit already ran during the 7-second wait, this
            // check keeps it from running twice.
            if(isReadyToExit)
            {
                Exit();
            }
        }

        protected override void Exit()
        {
            StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());

            if (null != wheelBonusState)
                GameManager.GetInstance().SetLastBonusGameWinnings((long)wheelBonusState.MoneyLeft);

            // Winnings are recorded before the transition back to the game is requested.
            EventManager.OnTransitionToGame("Mirage", null, ViewTransition.Type.BONUSGAME_OUT, true);
            isReadyToExit = false;

            // Both tracking calls run after the transition request and report the same game name,
            // bonus game name and MoneyLeft winnings.
            UniversalAnalyticsManager.Instance.LogEventWithParameters(
                ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.WheelBonus_Complete),
                new Dictionary<string, string>()
                {
                    { "st2", GameName() },
                    { "st3", ConfigManager.Config.GetGameName(GameName(), CommonConfig.CommonGameTypes.WheelBonus) },
                    { "v", wheelBonusState.MoneyLeft.ToString() }
                },
                null
            );

            LeanplumManager.Instance.Track(LeanplumEventId.bonus_complete, new Dictionary<string, object>()
            {
                { "game", GameName() },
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
