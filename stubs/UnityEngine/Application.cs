// Stands in for the Unity engine's Application, Screen, SystemInfo and UnityException: the host machine's values (a desktop
// player without a screen), and Quit ending the player loop.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, WindowsWebPlayer = 5, WindowsEditor = 7, WSAPlayerARM = 20, WP8Player = 26, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}

	public static class Application
	{
		public static RuntimePlatform platform
		{
			get { return Environment.OSVersion.Platform == PlatformID.Win32NT ? RuntimePlatform.WindowsPlayer : Environment.OSVersion.Platform == PlatformID.MacOSX ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer; }
		}
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return false; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static int targetFrameRate { get; set; } = -1;
		public static string absoluteURL { get { return ""; } }
		// The folder the stand-in reads shipped data from: the UNITY_DATA_PATH environment variable, else the working folder.
		public static string dataPath { get { var p = Environment.GetEnvironmentVariable("UNITY_DATA_PATH"); return string.IsNullOrEmpty(p) ? Directory.GetCurrentDirectory() : p; } }
		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
		/// <summary>
		/// Always "1.0" here, where Unity returns the version set in the project's player settings.
		/// </summary>
		public static string version { get { return "1.0"; } }

		/// <summary>
		/// Only logs the URL, where Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		public static void Quit()
		{
			EngineLoop.SendToAll("OnApplicationQuit");
			EngineLoop.QuitRequested = true;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Settable and fixed at 1024 by 768 here, where Unity's width and height are read-only and
		/// report the real window.
		/// </summary>
		public static int width { get; set; } = 1024;
		public static int height { get; set; } = 768;
		/// <summary>
		/// A fixed 96 here, where Unity reports the display's own dpi, or 0 when it cannot tell.
		/// </summary>
		public static float dpi { get { return 96f; } }
		public static int sleepTimeout { get; set; }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
	}

	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class SystemInfo
	{
		static string s_Id;
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static string deviceModel { get { return "PC"; } }
		public static string processorType { get { return Environment.Is64BitProcess ? "x86_64" : "x86"; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
		public static bool supportsLocationService { get { return false; } }
		// A per-machine id kept beside PlayerPrefs, as a device keeps its own.
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (s_Id == null)
				{
					s_Id = PlayerPrefs.GetString("__deviceUniqueIdentifier", "");
					if (s_Id.Length == 0) { s_Id = Guid.NewGuid().ToString("N"); PlayerPrefs.SetString("__deviceUniqueIdentifier", s_Id); PlayerPrefs.Save(); }
				}
				return s_Id;
			}
		}
	}
}
