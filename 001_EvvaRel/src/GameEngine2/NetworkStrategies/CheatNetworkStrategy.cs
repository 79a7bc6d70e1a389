/*
 * Posts a single cheat string to the server's cheat endpoint as a query parameter. It reports the
 * outcome through the shared OnSuccess and OnFailure helpers under the name SendCheatRequest.
 */
using static GameEngine2.GameEvents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.Network;
using System.Collections;

namespace GameEngine2.NetworkStrategies {
	class CheatNetworkStrategy : ANetworkStrategy {
        public CheatNetworkStrategy()
        {
        }

        public IEnumerator SendCheatRequest(string[] stringParams)
		{
			// With an empty array the coroutine ends without sending anything, and only the first
			// element is ever used.
			if(stringParams.Length > 0)
			{
				string cheatString = stringParams[0];
				
				yield return StartCoroutine(Singleton<INetworkManager, NetworkManager>.Instance.PerformRequest(() => {
                    var req = RequestBuilder.Post(GetPath($"cheat?cheat={cheatString}"));
                    return new GE2Transaction(req, null);
				}, (transaction) => {
					OnSuccess("SendCheatRequest", transaction as GE2Transaction);
				}, (transaction) => {
					OnFailure("SendCheatRequest");
					return false;
				}, true, false));
			}
		}
	}
}
