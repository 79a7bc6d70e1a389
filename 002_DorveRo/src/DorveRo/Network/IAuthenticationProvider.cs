/*
 * Lets an authentication scheme write its credentials into a request's header dictionary and
 * discard any stored credentials.
 */
using System.Collections.Generic;

namespace DorveRo.Network
{
	public interface IAuthenticationProvider
	{
		#region METHODS ////////////////////////////////////////////////////////
		void AddHeaders(IDictionary<string, string> headers);
		void ClearSavedCredentials();
		#endregion METHODS /////////////////////////////////////////////////////
	}
}
