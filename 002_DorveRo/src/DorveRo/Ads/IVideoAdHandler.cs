/*
 * Declares what a video ad source must offer: a vendor label, a loaded flag, a bool-carrying load
 * event, loading, opening a rewarded ad, and a toggle for the loaded state.
 */
using System;
using UnityEngine;

namespace DorveRo.Ads
{
	public interface IVideoAdHandler
	{
		#region PROPERTIES /////////////////////////////////////////////////////
		string Vendor { get; }

		bool VideoAdLoaded { get; }

		#endregion PROPERTIES //////////////////////////////////////////////////

		#region EVENTS /////////////////////////////////////////////////////////
		event Action<bool> VideoAdHasLoaded;

		#endregion EVENTS //////////////////////////////////////////////////////
		
		#region METHODS ////////////////////////////////////////////////////////
		void LoadVideoAd();
		/// <summary>
		/// Implementations are free to decide what happens when no ad is loaded yet.
		/// </summary>
		void OpenRewardedVideoAd();		
		#endregion METHODS /////////////////////////////////////////////////////
		
		#region EVENT HANDLERS /////////////////////////////////////////////////
		void ToggleVideoAdLoaded();
		
		#endregion EVENT HANDLERS //////////////////////////////////////////////
	}
}
