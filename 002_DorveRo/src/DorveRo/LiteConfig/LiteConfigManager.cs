using System;
using System.Collections;
using System.Diagnostics;
using UnityEngine;

namespace DorveRo.LiteConfig
{
	/// <summary>
	/// Keeps the remote configuration current. LoadConfig reads the version file, and when the
	/// version differs from the one last loaded it downloads the config for this platform (the
	/// template's "{0}" is the platform folder), hands the bytes to the deserializer and the result
	/// to onConfigReady. It checks the version again every poll interval.
	/// </summary>
	public class LiteConfigManager : Singleton<ILiteConfig, LiteConfigManager>, ILiteConfig
	{
		#region PROPERTIES /////////////////////////////////////////////////////
		/// <summary>
		/// The version of the config last delivered; 0 before the first one.
		/// </summary>
		public int Version { get; private set; }
		#endregion PROPERTIES //////////////////////////////////////////////////

		#region CONSTRUCTION ///////////////////////////////////////////////////
		public void LoadConfig<T>(string versionUrl, string configUrlTemplate, TimeSpan pollInterval, IDeserializer jsonParser, Action<T> onConfigReady)
		{
			StartCoroutine(coPoll(versionUrl, string.Format(configUrlTemplate, PlatformFolder), pollInterval, jsonParser, onConfigReady));
		}
		#endregion CONSTRUCTION ////////////////////////////////////////////////

		/// <summary>
		/// The folder of the config built for this platform.
		/// </summary>
		private static string PlatformFolder
		{
			get
			{
				switch (Application.platform)
				{
					case RuntimePlatform.IPhonePlayer:
						return "iOS";
					case RuntimePlatform.WebGLPlayer:
						return "WebGL";
					default:
						return "Android";
				}
			}
		}

		private IEnumerator coPoll<T>(string versionUrl, string configUrl, TimeSpan pollInterval, IDeserializer jsonParser, Action<T> onConfigReady)
		{
			while (true)
			{
				WWW versionRequest = new WWW(versionUrl);
				yield return versionRequest;

				int version;
				if (!string.IsNullOrEmpty(versionRequest.error))
				{
					Trace.TraceWarning(string.Format("LiteConfig: version check at {0} failed: {1}", versionUrl, versionRequest.error));
				}
				else if (!int.TryParse(versionRequest.text.Trim(), out version))
				{
					Trace.TraceWarning(string.Format("LiteConfig: version at {0} is not a number: {1}", versionUrl, versionRequest.text));
				}
				else if (version != Version)
				{
					WWW configRequest = new WWW(configUrl);
					yield return configRequest;

					if (!string.IsNullOrEmpty(configRequest.error))
					{
						Trace.TraceWarning(string.Format("LiteConfig: config download at {0} failed: {1}", configUrl, configRequest.error));
					}
					else
					{
						T config = default(T);
						bool parsed = false;
						try
						{
							config = jsonParser.Deserialize<T>(configRequest.bytes);
							parsed = true;
						}
						catch (Exception e)
						{
							Trace.TraceError(string.Format("LiteConfig: config {0} could not be read: {1}", configUrl, e.Message));
						}
						if (parsed)
						{
							Version = version;
							onConfigReady(config);
						}
					}
				}

				yield return new WaitForSeconds((float)pollInterval.TotalSeconds);
			}
		}
	}
}
