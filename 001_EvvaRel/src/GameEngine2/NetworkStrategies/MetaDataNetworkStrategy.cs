using static GameEngine2.GameEvents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.Network;
using DorveRo.Network.Models.Challenges;
using DorveRo.Slots;
using System;
using System.Collections;
using System.Diagnostics;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace GameEngine2.NetworkStrategies
{
    class MetaDataNetworkStrategy : ANetworkStrategy
    {
        public MetaDataNetworkStrategy()
        {

        }

        public void Awake()
        {
            GE2GameManager.GetInstance().Events.RegisterEvent(CoreEvents.GET_METADATA, Handle_GET_METADATA);
            GE2GameManager.GetInstance().Events.RegisterEvent(CoreEvents.ON_DESTROY, Handle_ON_DESTROY);
        }

        private void Handle_GET_METADATA(object eventData)
        {
            StartCoroutine(GetMetaData(null));
        }

        private void Handle_ON_DESTROY(object eventData)
        {
            if (!GE2GameManager.isApplicationQuitting)
            {
                GE2GameManager.GetInstance().Events.UnRegisterAll(this);
            }
        }


        public IEnumerator GetMetaData(object[] stringParams)
        {
            yield return StartCoroutine(Singleton<INetworkManager, NetworkManager>.Instance.PerformRequest(() => {
                var req = RequestBuilder.Get(GetPath("state"));
                return new GE2Transaction<object>(req, Bootstrap.Instance.StartUp);
            }, (transaction) => {
                OnSuccess("GetMetaData", transaction as GE2Transaction);
                if (PlayerProgressManager.GetInstance().currentStripState == null)
                {
                    Strip_GetState(state =>
                    {
                        PlayerProgressManager.GetInstance().ProcessNewStripState(state);
                    }, () =>
                    {
                        Trace.TraceError("Failure getting strip state");
                    });
                }
            }, (transaction) => {
                OnFailure("GetMetaData");
                return false;
            }, true, false));
            yield return null;
        }

        private void OnMetaDataSuccess(MetaData Response)
        { }

        public void Strip_GetState(Action<JourneyStateResponse> successCallback, Action failureCallback, bool allowRecovery = true)
        {
            StartCoroutine(Singleton<INetworkManager, NetworkManager>.Instance.PerformRequest(() =>
            {
                if (SlotsMetaControllers.GetInstance().SlotsJourneyController.isActive())
                {
                    return GE2GameManager.GetInstance().GameModel.ChallengesController.GetJourney(SlotsMetaControllers.GetInstance().SlotsJourneyController.getActiveJourney());
                }
                return GE2GameManager.GetInstance().GameModel.ChallengesController.GetStrip();
            }, (transaction) => {
                successCallback(((transaction as Transaction<JourneyStateResponse>).Response));
            }, (transaction) => {
                failureCallback();
                return false;
            }, allowRecovery, true));
        }

    }
}
