/*
 * Sends the three pick-claim POSTs, each to a fixed path with no body, and reports every result
 * through OnSuccess or OnFailure labelled with the calling method's name. Each method is a
 * coroutine that waits on NetworkManager.PerformRequest, so a caller must run it with
 * StartCoroutine and can yield on it to wait for the reply. All three build a
 * GE2Transaction<object> with RecoverForSlotGameAction. They differ only in path and in the last
 * argument to PerformRequest, which is false for the off-paid claim and true for the other two.
 */
using static GameEngine2.GameEvents;
using GameEngine2.Strategies;
using DorveRo.Network;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameEngine2.NetworkStrategies
{
    class PickNetworkStrategy : ANetworkStrategy
    {
        public PickNetworkStrategy()
        {
        }

        public IEnumerator SendPickClaimOffPaidRequest()
        {
            // The request is built by this lambda when PerformRequest calls it, not at the start
            // of this coroutine.
            yield return StartCoroutine(Singleton<INetworkManager, NetworkManager>.Instance.PerformRequest(() =>
            {
                var req = RequestBuilder.Post(GetPath($"PickClaimOffPaid"));
                return new GE2Transaction<object>(req, DotNetMobileServer.GetInstance().RecoverForSlotGameAction);
            }, (transaction) =>
            {
                OnSuccess("SendPickClaimOffPaidRequest", transaction as GE2Transaction);
            }, (transaction) =>
            {
                OnFailure("SendPickClaimOffPaidRequest");
                return false;
            }, true, false));
        }

        public IEnumerator SendPickClaimFreeSpinsRequest()
        {
            yield return StartCoroutine(Singleton<INetworkManager, NetworkManager>.Instance.PerformRequest(() =>
            {
                var req = RequestBuilder.Post(GetPath($"PickClaimFreeSpins"));
                return new GE2Transaction<object>(req, DotNetMobileServer.GetInstance().RecoverForSlotGameAction);
            }, (transaction) =>
            {
                OnSuccess("SendPickClaimFreeSpinsRequest", transaction as GE2Transaction);
            }, (transaction) =>
            {
                OnFailure("SendPickClaimFreeSpinsRequest");
                return false;
            }, true, true));
        }

        public IEnumerator SendPickClaimSymbolAsWildRequest()
        {
            yield return StartCoroutine(Singleton<INetworkManager, NetworkManager>.Instance.PerformRequest(() =>
            {
                var req = RequestBuilder.Post(GetPath($"PickClaimSymbolAsWild"));
                return new GE2Transaction<object>(req, DotNetMobileServer.GetInstance().RecoverForSlotGameAction);
            }, (transaction) =>
            {
                OnSuccess("SendPickClaimSymbolAsWildRequest", transaction as GE2Transaction);
            }, (transaction) =>
            {
                OnFailure("SendPickClaimSymbolAsWildRequest");
                return false;
            }, true, true));
        }
    }
}
