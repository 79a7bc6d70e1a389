/*
 * Contract for a polling config loader. It exposes the loaded Version, and its LoadConfig takes a
 * version URL, a config URL template, a poll interval, an IDeserializer and a callback that
 * receives the parsed T.
 */
using System;

namespace DorveRo.LiteConfig
{
	public interface ILiteConfig
	{		
		#region PROPERTIES /////////////////////////////////////////////////////
		int Version { get; }
		#endregion PROPERTIES //////////////////////////////////////////////////
		
		#region CONSTRUCTION ///////////////////////////////////////////////////
		void LoadConfig<T>(string versionUrl, string configUrlTemplate, TimeSpan pollInterval, IDeserializer jsonParser, Action<T> onConfigReady);
		#endregion CONSTRUCTION ////////////////////////////////////////////////
	}
}
