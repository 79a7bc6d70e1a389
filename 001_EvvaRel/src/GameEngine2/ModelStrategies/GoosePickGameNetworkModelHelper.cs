namespace GameEngine2.ModelStrategies {
    using System;

    /// <summary>
    /// Helper class used to structure network protocol messages for Goose pick requests and pick game complete requests.
    /// </summary>
    public class GoosePickGameNetworkModelHelper : GE2PickGameNetworkModelHelper {
        public GoosePickGameNetworkModelHelper() {
        }

        /// <summary>
        /// DTO for pick request, holding the past picks followed by the current pick.
        /// </summary>
        public override object CreatePickRequest() {
            GoosePickGamePickRequestDTO dto = new GoosePickGamePickRequestDTO();

            // The pick array holds every past pick in order, with the current pick always in the
            // last slot; with two past picks the array has length 3 and the current pick goes at
            // index 2.
            int pickNum = 1; // request always makes a pick
            PickIndexPair[] pastPicks = WritableModelHelper.GetPickHistory(0); //No other pick sets
            if (pastPicks != null) {
                pickNum += pastPicks.Length;

                dto.Picks = new Int32[pickNum];
                for (int i = 0; i < pastPicks.Length; i++) {
                    dto.Picks[i] = pastPicks[i].DisplayPosition.Value;
                }
            } else {
                dto.Picks = new Int32[pickNum];
            }

            PickIndexPair currentPick = WritableModelHelper.GetPickRequest();
            if (currentPick != null) {
                dto.Picks[pickNum - 1] = currentPick.DisplayPosition.Value;
            } else {
                // With no pending pick request the last slot is sent as 0, so the array length
                // still counts the current pick.
                dto.Picks[pickNum - 1] = 0;
            }

            return dto;
        }
    }
}
