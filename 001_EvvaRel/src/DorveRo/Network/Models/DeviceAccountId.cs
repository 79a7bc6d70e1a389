/*
 * Pairs two device identifier strings as plain settable properties with no checks.
 */
using DorveRo.Network;
using DorveRo.Network.Models;

namespace DorveRo.Network.Models
{
	public class DeviceAccountId
	{
		#region Public Properties
		
		public string DeviceAdId
		{ 
			get;
			set;
		}

		public string DeviceId
		{ 
			get;
			set;
		}
		#endregion
	}
}
