/*
 * Turns the server's Dragons Wealth free-spin choice data into a generic one-round pick game, and
 * publishes the chosen free-spin results into the writable model. translateData hands the raw
 * model to DragonsWealthPickGameModelTranslator, which builds one PickDefinition per choice: the
 * free-spin count goes in Value and the wild multipliers, joined with spaces, go in Alternate.
 * processData adds the red-envelope and scatter pays to the shared TotalPayout. The free-spin
 * strategy writes plaque text and spin counts, and falls back to that translated pick round when
 * no item was selected. The network helper stores the picked display position as PickedItemIndex
 * for the view strategies to read.
 */
using System;
using System.Linq;

using GameEngine2;
using GameEngine2.ModelStrategies;
using Newtonsoft.Json;

namespace GameEngine2.ModelStrategies
{
	public class DragonsWealthPickGameModelStrategy : AModelStrategy
	{
		public int[] PossibleScatterPay { get; set; }
		public int[] PossibleRedEnvelopePay { get; set; }
		public int[] PossibleWildMultiplier { get; set; }
        public ChoiceItems[] PossibleFreeSpinChoice { get; set; }
        public DragonsWealthObjectDTO[] AllChoicesItems { get;set; }
        public int[] AllPossibleChoiceIds { get; set; }
        public override AModelStrategy translateData()
		{
            return DragonsWealthPickGameModelTranslator.Translate(this);
		}

        public override void processData()
        {
            // A missing TotalPayout starts at 0. Example: TotalPayout 100, PossibleRedEnvelopePay
            // {50} and PossibleScatterPay {20} give 170. Only the first element of each array is
            // used.
            long totalPayout = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<long>("TotalPayout", 0L);

            // The multiplier is stored as a string for display and does not affect the payout.
            if (PossibleWildMultiplier != null && PossibleWildMultiplier.Length>0)
            {
                GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement("MultiplierValue", PossibleWildMultiplier[0].ToString());
            }

            if (PossibleRedEnvelopePay != null && PossibleRedEnvelopePay.Length>0)
            {
                totalPayout += PossibleRedEnvelopePay[0];
                GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement("RedEnvelopeValue", PossibleRedEnvelopePay[0].ToString());
            }
            if(PossibleScatterPay!=null && PossibleScatterPay.Length>0)
            {
                totalPayout += PossibleScatterPay[0];
            }

            GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement("TotalPayout", totalPayout );
        }
        /// <summary>
        /// The eOverwriteClear overwrite type is returned for this model.
        /// </summary>
        protected override eOverwriteType overwriteType { get { return eOverwriteType.eOverwriteClear; } }
    }

    public class DragonsWealthFreeSpinModelStrategy : FreeSpinStateModelStrategy
    {
        public DragonsWealthObjectDTO FreeSpinSelectedItem { get; set; }
        public int? WildMultiplierTableId { get; set; }
        /// <summary>
        /// Takes one of two paths. With a selected item, it publishes that item's multipliers and
        /// counts. Without one, it recovers the plaque text from the translated pick model and
        /// shows a single spin count.
        /// </summary>
        public override void processData()
        {
            // Runs first so the base free-spin state is processed before the Dragons Wealth keys
            // are written.
            base.processData();
            if(FreeSpinSelectedItem != null)
            {
                string displayString = string.Empty;
                // Example: multipliers {2,3,5} give "2 3 5 ", with a trailing space, the same
                // format the translator puts in Alternate.
                foreach (int multi in FreeSpinSelectedItem.AllWildMultipilers)
                {
                    displayString = displayString + multi + " ";
                }
                GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement("MultiplierPlaqueValues", displayString);
                GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<int[]>("FreeSpinMultipliers", FreeSpinSelectedItem.AllWildMultipilers);
                // NumRemainingFreeSpins and FreeSpinsCount must both hold values on this path,
                // because .Value on an empty nullable throws.
                GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<string>("CurrentFreeSpinsCount", NumRemainingFreeSpins.Value.ToString());
                GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<string>("PickedFreeSpinsCount", FreeSpinSelectedItem.FreeSpinsCount.Value.ToString());
            }
            else
            {
                GE2PickGameModelStrategy pickModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<GE2PickGameModelStrategy>(string.Empty, string.Empty, true);
                if(pickModel != null)
                {
                    if (pickModel.PickRounds != null)
                    {
                        // Only round 0 is searched; the translator always builds exactly one
                        // round.
                        foreach (var pick in pickModel.PickRounds[0].Picks)
                        {
                            // Choices that had no multipliers were translated without PickValues,
                            // so they are skipped here.
                            if (pick.PickValues != null)
                            {
                                // Compares the pick's free-spin count value with the table id;
                                // a missing table id or a pick with a null Value never matches.
                                if (WildMultiplierTableId.HasValue && pick.PickValues[0].Value == WildMultiplierTableId)
                                {
                                    GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement("MultiplierPlaqueValues", pick.PickValues[0].Alternate);
                                    break;
                                }
                            }
                        }
                    }
                }
                string displayRemainingSpins = string.Empty;
                // NumFreeSpins wins over the last entry of OriginalTotalFreeSpins. If neither is
                // set, an empty string is written to both keys below.
                if (NumFreeSpins != null)
                {
                    displayRemainingSpins = NumFreeSpins.Value.ToString();
                }
                else if (OriginalTotalFreeSpins != null)
                {
                    displayRemainingSpins = OriginalTotalFreeSpins.Last().ToString();
                }

                // Both keys receive the same value on this path. The wild-symbol view strategy
                // parses PickedFreeSpinsCount as an integer.
                GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<string>("CurrentFreeSpinsCount", displayRemainingSpins);
                GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<string>("PickedFreeSpinsCount", displayRemainingSpins);
            }
        }

    }
    public class ChoiceItems
    {
        public DragonsWealthObjectDTO[] AllChoicesItems { get; set; }
    }

    public class DragonsWealthObjectDTO
    {
        public int[] AllWildMultipilers { get; set; }
        public int? FreeSpinsCount { get; set; }
    }

    public class DragonsWealthGamePickRequestDTO
    {
        public int SelectedId { get; set; }
    }

    // Given the the DragonsWealthModel object, return a GE2PickGameModelStrategy object with equivalent pick game representation
    public static class DragonsWealthPickGameModelTranslator
    {
        /// <summary>
        /// Returns null for a null model. It returns the input model untranslated when there are no
        /// choice items. Otherwise it returns a new GE2PickGameModelStrategy with one Pick-type
        /// round.
        /// </summary>
        public static AModelStrategy Translate(DragonsWealthPickGameModelStrategy dragonsWealthModel)
        {
            if (dragonsWealthModel == null)
            {
                return null;
            }

            // When PossibleFreeSpinChoice is absent the flat AllChoicesItems list is used;
            // otherwise only the items of its first group are used.
            var allChoicesArray = dragonsWealthModel.PossibleFreeSpinChoice== null? dragonsWealthModel.AllChoicesItems: dragonsWealthModel.PossibleFreeSpinChoice[0].AllChoicesItems;

            if (allChoicesArray != null)
            {
                GE2PickGameModelStrategy pickModel = new GE2PickGameModelStrategy();

                // Initialize game info
                pickModel.PickGameInfo = new PickGameInfo();
                pickModel.PickGameInfo.GameName = "dragonswealthpick";
                pickModel.PickGameInfo.Version = "1.0";
                pickModel.PickGameInfo.PickCounters = new PickLimitInfo(1, 0);
                pickModel.PickGameInfo.RoundCounters = new PickLimitInfo(1, 0);
                pickModel.PickGameInfo.CollectCounters = new PickLimitInfo(1, 0);
                pickModel.PickGameInfo.GameComplete = false;

                // Initialize round info - DragonsWealth is only one round
                pickModel.PickRounds = new PickRoundInfo[1];
                pickModel.PickRounds[0] = new PickRoundInfo();
                pickModel.PickRounds[0].PickType = PickGameTypes.Pick;
                pickModel.PickRounds[0].PickCounters = new PickLimitInfo(1, 0);
                pickModel.PickRounds[0].CollectCounters = new PickLimitInfo(1, 0);

                // Setup picks and pick order
                int numberOfPicks = allChoicesArray.Length;
                pickModel.PickRounds[0].Picks = new PickDefinition[numberOfPicks];
                pickModel.PickRounds[0].PickOrder = new int[numberOfPicks];
                pickModel.PickRounds[0].DisplayPositions = null;
                pickModel.PickRounds[0].PickHistory = null;

                int pickIndex = 0;

                for (int i = 0; i < allChoicesArray.Length; i++)
                {
                    pickModel.PickRounds[0].Picks[pickIndex] = new PickDefinition();
                    // A choice with a null or empty multiplier list keeps an empty PickDefinition,
                    // with no award type or value.
                    if (allChoicesArray[i].AllWildMultipilers != null && allChoicesArray[i].AllWildMultipilers.Length > 0)
                    {
                        pickModel.PickRounds[0].Picks[pickIndex].PickValues = new PickValue[1];
                        pickModel.PickRounds[0].Picks[pickIndex].PickValues[0] = new PickValue();
                        pickModel.PickRounds[0].Picks[pickIndex].PickValues[0].AwardType = PickAwardType.FreeSpin;
                        // Example: FreeSpinsCount 8 with multipliers {2,3,5} gives Value 8 and
                        // Alternate "2 3 5 ". The concatenation starts from a null Alternate,
                        // which C# treats as empty.
                        pickModel.PickRounds[0].Picks[pickIndex].PickValues[0].Value = allChoicesArray[i].FreeSpinsCount;
                        for (int j=0; j<allChoicesArray[i].AllWildMultipilers.Length; j++)
                        {
                            pickModel.PickRounds[0].Picks[pickIndex].PickValues[0].Alternate += allChoicesArray[i].AllWildMultipilers[j].ToString() + " ";
                        }
                    }
                    // The pick order is the identity, so pick i sits at order position i.
                    pickModel.PickRounds[0].PickOrder[pickIndex] = pickIndex;
                    pickIndex++;
                }

                return pickModel;
            }

            return dragonsWealthModel;
        }
    }
    public class DragonsWealthPickGameNetworkModelHelper : GE2PickGameNetworkModelHelper
    {
        /// <summary>
        /// Builds the body of the pick request. SelectedId is the display position of the pending
        /// pick, or -1 when none is pending.
        /// </summary>
        public override object CreatePickRequest()
        {
            DragonsWealthGamePickRequestDTO request = new DragonsWealthGamePickRequestDTO();
            PickIndexPair pickReq = WritableModelHelper.GetPickRequest();
            if (pickReq != null)
            {
                // DisplayPosition must have a value here, or .Value throws.
                request.SelectedId = pickReq.DisplayPosition.Value;
                // DragonsWealthWildSymbolToPickStateStrategy uses this stored position directly as
                // an index into its AnimationStates.
                GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<int?>("PickedItemIndex", request.SelectedId);
            }
            else
            {
                request.SelectedId = -1;
            }

            return request;
        }
    }
}
