/*
 * Plain property holders for a manifest: a metadata pair, plus string-keyed dictionaries of bundle
 * and config entries, each entry carrying route, file and CRC strings.
 */
using UnityEngine;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using System;


/// <summary>
/// This class holds the content of the RemoteLoadManifest.
/// </summary>
public class AssetManifest {
	public class MetaData {
		public string _Date { get; set; }
		public string _Hash { get; set; }
	}
	public class Bundle {
		public string Route { get; set; }
		public string File { get; set; }
		public string Crc { get; set; }
		public string Type { get; set; }
	}
	public class Config {
		public string Route { get; set; }
		public string File { get; set; }
		public string Crc { get; set; }
	}

	public MetaData Meta { get; set; }
	public Dictionary<string, Bundle> Bundles { get; set; }
	/// <summary>
	/// Keyed by asset id. RemoteLoadManager.StartDownload builds a download URL as the root URL
	/// followed by the matching entry's Route and File.
	/// </summary>
	public Dictionary<string, Config> Configs { get; set; }
}
