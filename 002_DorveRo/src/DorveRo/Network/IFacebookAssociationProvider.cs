/*
 * Links a Facebook access token to an account through a CredentialsController with the chosen
 * migration strategy. It reports the credentials preview and the response to a single callback.
 */
using System;
using DorveRo.Network.Models;

namespace DorveRo.Network
{
	public interface IFacebookAssociationProvider
	{		
		#region METHODS ////////////////////////////////////////////////////////
		void AssociateFacebookAccount(CredentialsController credentials, string accessToken, CredentialsRequest.MigrationStrategy_ strategy, Action<CredentialsPreviewBase, CredentialsResponse> onComplete);
		#endregion METHODS /////////////////////////////////////////////////////
	}
}
