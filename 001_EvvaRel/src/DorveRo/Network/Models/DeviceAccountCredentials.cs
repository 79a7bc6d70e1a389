using DorveRo.Network;
using DorveRo.Network.Models;

namespace DorveRo.Network.Models
{
	/// <summary>
	/// Credentials for a device-bound account; Id and Password are carried together as one sign-in
	/// pair.
	/// </summary>
	public class DeviceAccountCredentials
	{
		#region Public Properties

        /// <summary>
        /// Gets or sets the unique identifier for the device account.
        /// </summary>
		/// <value>The identifier.</value>
		public string Id
		{
			get;
			set;
		}

        /// <summary>
        /// Gets or sets the password for the device account.
        /// </summary>
		/// <value>The password.</value>
		public string Password
		{
			get;
			set;
		}
		#endregion
	}
}
