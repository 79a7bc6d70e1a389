/*
 * Base for network strategy components. Subclasses record each request's outcome by request name
 * through OnSuccess or OnFailure, and NetworkController polls getCachedSuccess and reads
 * getCachedData under that same name.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DorveRo.Network;
using System.Linq;

namespace GameEngine2.NetworkStrategies {
	public abstract class ANetworkStrategy : MonoBehaviour {
		
		/// <summary>
		/// Builds a relative Uri from the endpoint registered for the game's endpoint key, followed
		/// by each component's ToString, joined with slashes. For endpoint "api" and components
		/// "spin" and 3, the result is api/spin/3.
		/// </summary>
		protected System.Uri GetPath(params object[] pathComponents)
		{
			// CHECKS UP ON THE SPECIFIC ENDPOINT
			string endpointKey = GE2GameManager.GetInstance().GameModel.GameConfiguration.GameData.EndpointKey;
			string endpoint = Singleton<INetworkManager, NetworkManager>.Instance.GetEndpoint(endpointKey);

			string joinedPath = string.Join("/", Enumerable.Repeat<object>(endpoint, 1).Concat<object>(pathComponents).Select<object, string>((obj => obj.ToString())).ToArray<string>());

			return new System.Uri(joinedPath, UriKind.Relative);
		}
		
		private Dictionary<string,GE2Transaction> dataCache		= new Dictionary<string, GE2Transaction>();
		private Dictionary<string,bool> successCache 			= new Dictionary<string, bool>();
		
		public GE2Transaction getCachedData(string NetworkRequest)
		{
			if(dataCache.ContainsKey(NetworkRequest))
			{
				return dataCache[NetworkRequest];
			}
			return null;
		}
	
		public bool getCachedSuccess(string NetworkRequest)
		{
			if(successCache.ContainsKey(NetworkRequest))
			{
				return successCache[NetworkRequest];
			}
			return false;
		}
		
		protected void OnSuccess(string NetworkRequest, GE2Transaction value)
		{
			if(NetworkRequest != null && NetworkRequest != "" && value != null)
			{
				dataCache[NetworkRequest] = value;

			}
			else if(value == null)
			{
				dataCache.Remove(NetworkRequest);
			}
			
			// The success flag stays true for this name until OnFailure runs for it, so a later
			// request with the same name passes the controller's polling at once.
			successCache[NetworkRequest] = true;
		}
		
		protected void OnFailure(string NetworkRequest)
		{
			// Only an existing flag is flipped. A name never seen stays absent, which
			// getCachedSuccess also reports as false, and any cached data is kept.
			if(successCache.ContainsKey(NetworkRequest))
			{
				successCache[NetworkRequest] = false;
			}

			GE2GameManager.GetInstance ().Events.OnDispatchEvent ("NetworkRequestFailed");
			PSLog.Log("NETWORK CONTROLLER : REQUEST FAILED");
		}
	}
}
