/*
 * Forwards a caller-chosen endpoint and a raw JSON body to the server as a POST, with
 * RecoverForSlotGameAction attached to the transaction, and reports the result under the name
 * SendRequest.
 */
using static GameEngine2.GameEvents;
using GameEngine2.Strategies;
using DorveRo.Network;
using System.Collections;
using UnityEngine;

namespace GameEngine2.NetworkStrategies {
	class GenericNetworkStrategy : ANetworkStrategy {
        public GenericNetworkStrategy()
        {

        }

        public IEnumerator SendRequest(string[] stringParams)
		{
			string endPoint = string.Empty;
			string data = string.Empty;
			// Needs at least two elements, endpoint first and then body; with fewer, the coroutine
			// yields nothing and no request is made.
			if (stringParams.Length > 1)
			{
				endPoint = stringParams[0];
				data = stringParams[1];

                yield return StartCoroutine(Singleton<INetworkManager, NetworkManager>.Instance.PerformRequest(() => {
                    var req = RequestBuilder.PostRawJson( GetPath(endPoint), data);
                    return new GE2Transaction<object>( req, DotNetMobileServer.GetInstance().RecoverForSlotGameAction);
				}, (transaction) => {
					OnSuccess("SendRequest", transaction as GE2Transaction);
				}, (transaction) => {
					OnFailure("SendRequest");
					return false;
				}, true, true));
			}
		}
	}
}
