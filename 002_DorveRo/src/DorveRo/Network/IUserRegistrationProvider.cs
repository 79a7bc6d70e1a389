/*
 * Registers a user through a UsersController as a coroutine that takes an onComplete callback.
 */
using System.Collections;
using System;

namespace DorveRo.Network
{
	public interface IUserRegistrationProvider
	{
		#region METHODS ////////////////////////////////////////////////////////
		IEnumerator Register(UsersController users, Action onComplete);
		#endregion METHODS /////////////////////////////////////////////////////
	}
}
