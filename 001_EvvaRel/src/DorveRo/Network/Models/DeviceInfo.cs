/*
 * Describes a device through settable properties: device, model, operating system and processor
 * names, plus memory size in megabytes.
 */
using DorveRo.Network;
using DorveRo.Network.Models;

namespace DorveRo.Network.Models
{
	public class DeviceInfo
	{
		#region Public Properties
		
		public string DeviceName
		{ 
			get;
			set;
		}

		public int MemorySizeMegabytes
		{ 
			get;
			set;
		}

		public string ModelName
		{ 
			get;
			set;
		}

		public string OperatingSystemName
		{ 
			get;
			set;
		}

		public string ProcessorName
		{ 
			get;
			set;
		}
		#endregion
	}
}
