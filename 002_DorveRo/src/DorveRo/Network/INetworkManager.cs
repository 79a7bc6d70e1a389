/*
 * Contract for the game's server connection layer: connecting and startup, requests run as Unity
 * coroutines, and linking accounts to email or Facebook credentials. Listeners learn about request
 * start and end, network loss and restore, fatal failures, forced upgrades, account resets,
 * multiple-device activity and server time through its events. Connect and StartUp are generic
 * over a StartupInfoBase subtype that has a parameterless constructor, so each game can supply its
 * own startup model for the manager to create.
 */
using System;
using System.Collections;
using DorveRo.Analytics;
using DorveRo.Network.Models;
using Index = DorveRo.Network.Models.Index;
using UnityEngine;

namespace DorveRo.Network
{
	public interface INetworkManager
	{
		#region EVENTS /////////////////////////////////////////////////////////
		event Action OnAccountReset;
		event Action OnFatalFailure;
		event Action OnMultipleDeviceActivity;
		/// <summary>
		/// Handlers receive an Action as well as the notice, so a listener can be given something
		/// to invoke once it has dealt with the error.
		/// </summary>
		event Action<Action> OnNetworkError;
		event Action OnNetworkRequestComplete;
		event Action OnNetworkRequestStarted;
		event Action OnNetworkRestored;
		event Action OnUpgradeRequired;
		event Action<System.DateTime> OnGetServerTime;
		#endregion EVENTS //////////////////////////////////////////////////////
		
		#region PROPERTIES /////////////////////////////////////////////////////
		string ClientVersion { set; }
		bool IsConnected { get; }
		Uri RootUrl { get; set; }
		#endregion PROPERTIES //////////////////////////////////////////////////
		
		#region METHODS ////////////////////////////////////////////////////////
		/// <summary>
		/// Reports in two stages, first the Index and then the startup model; connectionSource
		/// defaults to Reconnect when not given.
		/// </summary>
		void Connect<TStartup>(Action<Index> onIndexComplete, Action<TStartup> onStartupComplete, ConnectionType connectionSource = ConnectionType.Reconnect) where TStartup : StartupInfoBase, new();
		string GetEndpoint(string game);
		void LogLoadEvent(TrackingCommon eventId);
		void OnNetworkDelaySeen();
		/// <summary>
		/// Returns an IEnumerator, so callers must run it as a coroutine. The transaction comes
		/// from a factory Func rather than an instance, and the failure callback returns a bool to
		/// the implementation.
		/// </summary>
		IEnumerator PerformRequest(Func<Transaction> getTransactionCallback, Action<Transaction> successCallback, Func<Transaction, bool> failureCallback, bool allowRecovery = true, bool emitsFatalFailure = true);
		void Reset();
		void RestartSession();
		void RestoreNetwork();
		void StartUp<TStartupInfo>(Action<TStartupInfo> onComplete, Action onFail) where TStartupInfo : StartupInfoBase, new();
		void AssociateFacebookAccount<TCredentialsPreview>(string accessToken, CredentialsRequest.MigrationStrategy_ strategy, Action onComplete = null) where TCredentialsPreview : CredentialsPreviewBase, new();
		#endregion METHODS /////////////////////////////////////////////////////

		#region === Link Account =====================
		CredentialsPreviewBase CredentialsPreview { get; }
		CredentialsResponse CredentialsResponse { get; }

		void LinkAccount_AssociateEmailPassword(string emailAddress, string password, Action successCallback, Action failureCallback);
		void LinkAccount_AssociateFacebook(string facebookAccessToken, CredentialsRequest.MigrationStrategy_ migrationStrategy, Action<CredentialsResponse> successCallback, Action failureCallback);
		#endregion
	}

	/// <summary>
	/// Signature for handlers that are handed the Unity WWW request object.
	/// </summary>
	public delegate void InitiatedEventHandler(WWW request);
}
