/*
 * Sends base-game and free-spin requests to the server and passes a successful reply to the rest
 * of the game by dispatching CoreEvents.WRITE_DATA with the response object. Both coroutines read
 * lines, side wager and wager per line from WagerController when they start. Both set TotalPayout
 * in the writable model to 0 before the request, and both switch to SpinRequestWithSideWager
 * whenever the side wager is non-zero. Results are also reported through OnSuccess and OnFailure,
 * labelled with the method name.
 */
using GameEngine2;
using static GameEngine2.GameEvents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace GameEngine2.NetworkStrategies {
    class SpinNetworkStrategy : ANetworkStrategy {
        public SpinNetworkStrategy()
        {
        }

        public IEnumerator SendSpinRequest(string[] stringParams)
        {
            // Values are read once here and captured by the builder lambda, so a wager change
            // while the request is pending does not alter what is sent.
            int PayLines = WagerController.GetTotalLines();
            int sideWager = WagerController.GetSideWager();
            long WagerPerLine = WagerController.GetCurrentWagerPerLine();
			GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<long>("TotalPayout", 0);
			yield return StartCoroutine(Singleton<INetworkManager, NetworkManager>.Instance.PerformRequest(() => {
                if (sideWager != 0)
                {
                    // PayLines * WagerPerLine is computed as a long; with 20 lines at 50 per line
                    // the array is {1000, 20, 50}, and a side wager of 3 sends 3 * 50 = 150.
                    var request = new SpinRequestWithSideWager(new int[] { }, new long[] { PayLines * WagerPerLine, PayLines, WagerPerLine }, new int[] { },sideWager*WagerPerLine);
                    var req = RequestBuilder.Post(GetPath($"spin"), request);
                    return new GE2Transaction<object>(req, DotNetMobileServer.GetInstance().RecoverForSlotGameAction);
                }
                else
                {
                    var request = new SpinRequest(new int[] { }, new long[] { PayLines * WagerPerLine, PayLines, WagerPerLine }, new int[] { });
                    var req = RequestBuilder.Post(GetPath($"spin"), request);
                    return new GE2Transaction<object>(req, DotNetMobileServer.GetInstance().RecoverForSlotGameAction);
                }
			}, (transaction) => {
				OnSuccess("SendSpinRequest", transaction as GE2Transaction);
                OnSpinResultSuccess((transaction as GE2Transaction<object>).Response);
			}, (transaction) => {
				OnFailure("SendSpinRequest");
				return false;
			}, true, false));
        }

        public IEnumerator SendFreeSpinRequest(string[] stringParams)
		{
            // The first parameter names the endpoint; with none it stays empty and the request
            // goes to GetPath of an empty string.
            string freeSpinEndpoint = string.Empty;
            if (stringParams.Length > 0)
            {
                freeSpinEndpoint = stringParams[0];
            }
            int PayLines = WagerController.GetTotalLines();
            int sideWager = WagerController.GetSideWager();
            long WagerPerLine = WagerController.GetCurrentWagerPerLine();
            GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<long>("TotalPayout", 0);
            yield return StartCoroutine(Singleton<INetworkManager, NetworkManager>.Instance.PerformRequest(() => {
                // Free-spin counts are read when the lambda runs, not at coroutine start. With 5
                // remaining of 10 total the multiplier array sent is {5, 10}, after the fixed
                // array {2} and the total wager on its own.
                int RemainingFreeSpins = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<int>("FreeSpinsRemaining", 0);
                List<int> BonusSpinsArray = new List<int> { GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<int>("FreeSpinsTotal", 0) };
                
                List<int> TotalMultipliers = new List<int>() { RemainingFreeSpins };
                TotalMultipliers.AddRange(BonusSpinsArray.ToArray());
	            if (sideWager != 0) {
	                var request = new SpinRequestWithSideWager(new[] { 2 }, new long[] { PayLines * WagerPerLine }, TotalMultipliers.ToArray(),sideWager*WagerPerLine);
	                var req = RequestBuilder.Post(GetPath($"{freeSpinEndpoint}"), request);
	                return new GE2Transaction<object>(req, DotNetMobileServer.GetInstance().RecoverForSlotGameAction);
	            }
	            else
	            {
                    var request = new SpinRequest(new[] { 2 }, new long[] { PayLines * WagerPerLine }, TotalMultipliers.ToArray());
                    var req = RequestBuilder.Post(GetPath($"{freeSpinEndpoint}"), request);
                    return new GE2Transaction<object>(req, DotNetMobileServer.GetInstance().RecoverForSlotGameAction);
                }
			}, (transaction) => {
				OnSuccess("SendFreeSpinRequest", transaction as GE2Transaction);
                OnSpinResultSuccess((transaction as GE2Transaction<object>).Response);
			}, (transaction) => {
				OnFailure("SendFreeSpinRequest");
				return false;
			}, true, true));
    }
        /// <summary>
        /// Passes the raw response on unchanged; listeners of WRITE_DATA decide how to read it.
        /// </summary>
        private void OnSpinResultSuccess(object Response)
        {
            GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.WRITE_DATA, Response);
        }

    }
}
