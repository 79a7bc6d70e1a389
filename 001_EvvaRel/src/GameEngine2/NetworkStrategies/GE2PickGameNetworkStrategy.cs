using System;
using System.Collections;
using GameEngine2.ModelStrategies;
using DorveRo.Network;

namespace GameEngine2.NetworkStrategies
{
	/// <summary>
	/// Sends a pick game's pick and game complete requests to the endpoints that each game sets in
	/// DoStart, with bodies from its network model helper; GE2Transaction reads the responses into
	/// the component model.
	/// </summary>
	public class GE2PickGameNetworkStrategy : ANetworkStrategy
	{
		public string PickRequestEndpoint { get; set; }

		public string GameCompleteRequestEndpoint { get; set; }

		public IGE2PickGameNetworkModelHelper NetworkModelHelper { get; set; }

		protected void Start()
		{
			DoStart();
		}

		/// <summary>
		/// Sets the endpoints and the network model helper (and Inits it).
		/// </summary>
		protected virtual void DoStart()
		{
		}

		public virtual IEnumerator SendPickRequest(string[] stringParams)
		{
			yield return StartCoroutine(SendRequest("SendPickRequest", PickRequestEndpoint, NetworkModelHelper.CreatePickRequest(), null));
		}

		public virtual IEnumerator SendGameCompleteRequest(string[] stringParams)
		{
			yield return StartCoroutine(SendRequest("SendGameCompleteRequest", GameCompleteRequestEndpoint, NetworkModelHelper.CreateGameCompleteRequest(), OnGameCompleteRequestSuccess));
		}

		/// <summary>
		/// Posts the body (or an empty POST when there is none) and records the outcome under the
		/// request name, as the other network strategies do.
		/// </summary>
		protected IEnumerator SendRequest(string requestName, string endpoint, object body, Action onRequestSuccess)
		{
			yield return StartCoroutine(Singleton<INetworkManager, NetworkManager>.Instance.PerformRequest(
				() => {
					var builder = (body != null) ? RequestBuilder.Post(GetPath(endpoint), body) : RequestBuilder.Post(GetPath(endpoint));
					return new GE2Transaction<object>(builder, DotNetMobileServer.GetInstance().RecoverForSlotGameAction);
				},
				(transaction) => {
					OnSuccess(requestName, transaction as GE2Transaction);
					if (onRequestSuccess != null)
					{
						onRequestSuccess();
					}
				},
				(transaction) => {
					OnFailure(requestName);
					return false;
				},
				true,
				true));
		}

		/// <summary>
		/// The game is over on the server, so the pick state staged for it is dropped.
		/// </summary>
		protected virtual void OnGameCompleteRequestSuccess()
		{
			new GE2PickGameHelperWritableModel().ClearModel();
		}
	}
}
