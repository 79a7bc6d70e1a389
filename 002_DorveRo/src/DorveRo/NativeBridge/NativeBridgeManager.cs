/*
 * Defines the platform bridge: protected virtual underscore methods return fallback values with a
 * trace warning, and platform subclasses override them. Public static helpers fetch the shared
 * Instance, forward to its override, and return a fixed default when there is no instance. Pause
 * changes are turned into static resign and become-active callbacks, and the OS version is parsed
 * once into a cached float.
 */
using System;
using DorveRo.NativeBridge;
using UnityEngine;

namespace DorveRo.NativeBridge 
{
	public class NativeBridgeManager : Singleton
	{
		public delegate void AppResignActiveEvent();
		public delegate void AppBecameActiveEvent();

		/// <summary>
		/// These are static, so subscribers attach once for all instances, and either may be null
		/// when nobody listens.
		/// </summary>
		public static AppResignActiveEvent appResignActiveEvent;
		public static AppBecameActiveEvent appBecameActiveEvent;

		/// <summary>
		/// Starts false and changes only in OnApplicationPause.
		/// </summary>
		protected bool applicationActive = false;


	#region COMMON INFO PROPERTIES
		
		protected virtual string _AdvertisingID()
		{
			System.Diagnostics.Trace.TraceWarning( "AdvertisingID can only be obtained in a player." );
			return "unknown";
		}
		
		protected virtual string _AppBuildNumberString()
		{
			System.Diagnostics.Trace.TraceWarning( "AppBuildNumber can only be obtained in a player." );
			return "0";
		}
		
		protected virtual string _AppVersionString()
		{
			System.Diagnostics.Trace.TraceWarning( "AppVersion can only be obtained in a player." );
			return "0";
		}
		
		protected virtual string _BundleId()
		{
			System.Diagnostics.Trace.TraceWarning( "BundleID can only be obtained in a player." );
			return "unknown";
		}
		
		protected virtual void _ClearBadgeCount()
		{
		}
		
		protected virtual string _DeeplinkPath()
		{
			System.Diagnostics.Trace.TraceWarning( "DeeplinkPath can only be obtained in a player." );
			return "unknown";
		}
		
		protected virtual float _DeviceVolume()
		{
			System.Diagnostics.Trace.TraceWarning( "DeviceVolume can only be obtained in a player." );
			return 1.0f;
		}

		protected virtual void _NativeFBStatus()
		{
			System.Diagnostics.Trace.TraceWarning ("NativeFBStatus can only be accessed in a player.");
		}
		
		protected virtual string _OSVersionString()
		{
			System.Diagnostics.Trace.TraceWarning( "OSVersion can only be obtained in a player." );
			return "0";
		}
		
		protected virtual void _RegisterForPushNotifications()
		{
			System.Diagnostics.Trace.TraceWarning( "RegisterForPushNotifications can only be used in a player." );
		}
		
		protected virtual void _ShowAlert(string title, string message, string okText, string cancelText, 
		                                   string okAction, string cancelAction)
		{
			System.Diagnostics.Trace.TraceWarning( "ShowAlert can only be used in a player." );
		}
		
		protected virtual string _UniqueId()
		{
			System.Diagnostics.Trace.TraceWarning( "UniqueID can only be obtained in a player." );
			return "unknown";
		}
	#endregion
		
	#region HELPER METHODS

		/// <summary>
		/// true marks the app inactive and raises appResignActiveEvent, while false marks it active
		/// and raises appBecameActiveEvent. The null checks let this run with no subscribers.
		/// </summary>
		public void OnApplicationPause(bool pauseStatus) {
				
			if(pauseStatus){
				applicationActive = false;
				if(appResignActiveEvent != null){
					appResignActiveEvent();
				}
			}
			else {
				applicationActive = true;
				if(appBecameActiveEvent != null){
					appBecameActiveEvent();
				}
			}
		}

		/// <summary>
		/// Returns 0 both when there is no instance and when the build string fails to parse. For
		/// example, the base fallback "0" gives 0, while text like "1.2" throws in int.Parse and is
		/// logged.
		/// </summary>
		public static int AppBuildNumber()
		{
			NativeBridgeManager instance = Instance;
			if( instance != null ) {
				try {
					return int.Parse(instance._AppBuildNumberString());
				} catch(Exception e) {
					System.Diagnostics.Trace.TraceError("Exception getting pp build number : " + e);
				}
			}
			else {
                System.Diagnostics.Trace.TraceError( "Unable to determine app build number for unsupported platform: " + Application.platform );
			}
			return 0;
		}
		
		public static string AppVersion()
		{
			NativeBridgeManager instance = Instance;
			if( instance != null ) {
				return instance._AppVersionString();
			}
			else {
                System.Diagnostics.Trace.TraceError( "Unable to determine app version for unsupported platform: " + Application.platform );
				return "0.0.0";
			}
		}
		
		public static string BundleId()
		{
			NativeBridgeManager instance = Instance;
			if( instance != null ) {
				return instance._BundleId();
			}
			else {
				return "unknown";
			}
		}
		
		public static void ClearBadgeCount()
		{
			NativeBridgeManager instance = Instance;
			if( instance != null ) {
				instance._ClearBadgeCount();
				return;
			}
		}

		/// <summary>
		/// Unlike the other string helpers, this returns null rather than "unknown" when there is
		/// no instance.
		/// </summary>
		public static string DeeplinkPath()
		{
			NativeBridgeManager instance = Instance;
			if( instance != null ) {
				return instance._DeeplinkPath();
			}
			return null;
		}
		
		public static float DeviceVolume()
		{
			NativeBridgeManager instance = Instance;
			if( instance != null ) {
				return instance._DeviceVolume();
			}
			return 1.0f;
		}
		
		public static string OSVersion()
		{
			NativeBridgeManager instance = Instance;
			if( instance != null ) {
				return instance._OSVersionString();
			}
			else {
				System.Diagnostics.Trace.TraceError( "Unable to determine OS version for unsupported platform: " + Application.platform );
				return "0";
			}
		}

		/// <summary>
		/// The cast truncates, so 8.1 gives 8.
		/// </summary>
		public static int OSMajorVersion() {
		
			return (int)OSMajorMinorVersion();
		}
		
		/// <summary>
		/// -1 marks the value as not yet computed; once it is set, the OS version is never read
		/// again.
		/// </summary>
		protected static float osVersion = -1;
		public static float OSMajorMinorVersion() {
		
			if(osVersion != -1f)
				return osVersion;
		
			// Example: "8.1.0" splits into 8, 1 and 0, characters other than digits and dots are
			// stripped, and the result is 8 + 1/10 = 8.1, with the third part ignored. A component
			// with no digits left makes Single.Parse throw, and the cache stays at -1.
			string versionString = OSVersion();
		
			string[] components = versionString.Split('.');
			osVersion = Single.Parse(System.Text.RegularExpressions.Regex.Replace(components[0], "[^.0-9]", ""));
			if(components.Length > 1) {
				osVersion += (Single.Parse(System.Text.RegularExpressions.Regex.Replace(components[1], "[^.0-9]", "")) / 10.0f);
			}
			
			return osVersion;
		}
		
		public static void RegisterForPushNotifications()
		{
			NativeBridgeManager instance = Instance;
			if( instance != null ) {
				instance._RegisterForPushNotifications();
				return;
			}
		}
		
		public static void ShowNativeAlert(string title, string message, 
		                                    string okText, string cancelText, 
		                                    string okAction, string cancelAction)
		{
			// The titles, texts and both action names go to the platform override unchanged; with
			// no instance, nothing is shown.
			NativeBridgeManager instance = Instance;
			if( instance != null ) {
				instance._ShowAlert(title, message, okText, cancelText, okAction, cancelAction);
				return;
			}
		}
		
		public static string UniqueId()
		{
			NativeBridgeManager instance = Instance;
			if( instance != null ) {
				return instance._UniqueId();
			}
			return "unknown";
		}
				
	#endregion
	}
}
