/*
 * Factory that hands out the provider for registered users and the provider that registers a new
 * user.
 */
namespace DorveRo.Network
{
	public interface IAuthenticationProviderFactory
	{
		#region METHODS ////////////////////////////////////////////////////////
		IAuthenticationProvider CreateRegistered();
		IUserRegistrationProvider CreateRegistrationProvider();
		#endregion METHODS /////////////////////////////////////////////////////
	}
}
