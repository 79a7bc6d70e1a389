/*
 * Supplies Android values for the shared bridge by calling into Java through the current Unity
 * activity, which is fetched once and cached. Version, build number and package name come from the
 * PackageManager. The deeplink path and the OS release come from methods called on the activity
 * object itself, and several hooks do nothing.
 */
using UnityEngine;

namespace DorveRo.NativeBridge 
{
	public class AndroidNativeBridge : NativeBridgeManager 
	{

		AndroidJavaObject currentActivity;
		/// <summary>
		/// Reads UnityPlayer.currentActivity only on first use and keeps it in the field. The using
		/// block disposes just the class handle, not the cached activity. Each override calls this
		/// first because it then reads the field directly.
		/// </summary>
		AndroidJavaObject GetCurrentActivity() {

			if(currentActivity == null) {

				using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {

					currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
				}
			}
			
			return currentActivity;
		}

		protected override string _AppBuildNumberString() {

			GetCurrentActivity();
			// versionCode is an int, and prefixing an empty string turns it into text that
			// AppBuildNumber in the base class parses back into an int.
			string returnValue = "" + 
				currentActivity
					.Call<AndroidJavaObject>("getPackageManager")
					.Call<AndroidJavaObject>("getPackageInfo", _BundleId(), 0).Get<int>("versionCode");
			return returnValue;
		}
		
		protected override string _AppVersionString() {

			GetCurrentActivity();
			string returnValue = 
				currentActivity
					.Call<AndroidJavaObject>("getPackageManager")
					.Call<AndroidJavaObject>("getPackageInfo", _BundleId(), 0).Get<string>("versionName");
			return returnValue;
		}
		
		protected override string _BundleId() {

			GetCurrentActivity();
			return currentActivity.Call<string>("getPackageName");
		}
		
		protected override void _ClearBadgeCount() {
		
			// no function for this on android.
		}

		protected override string _DeeplinkPath() {
		
			GetCurrentActivity();
			
			return currentActivity.Call<string>("getDeeplinkPath");
		}
		
		protected override float _DeviceVolume() {
			
		
			System.Diagnostics.Trace.TraceWarning( "Device volume checking not yet available for Android." );
			return 1.0f;
		}

		protected override void _NativeFBStatus() {
			// no function for this on android.
		}
		
		protected override string _OSVersionString() {
		
			GetCurrentActivity();
			return currentActivity.Call<string>("getAndroidReleaseVersion");
		}
		
		protected override void _RegisterForPushNotifications() {
			// no function for this on android
		}

		/// <summary>
		/// Shows no dialog. When okAction is given, it is sent as a message with an empty string to
		/// the root object named Managers, and cancelAction is ignored.
		/// </summary>
		protected override void _ShowAlert(string title, string message, 
		                                   string okText, string cancelText, 
		                                   string okAction, string cancelAction) {
		
			System.Diagnostics.Trace.TraceInformation("[TODO] Needs to be implemented! Defaulting to okAction callback!");
			if(okAction != null) {
				GameObject go = GameObject.Find("/Managers");
				go.SendMessage(okAction, string.Empty );
			}
		}
	
		protected override string _UniqueId() {

			return SystemInfo.deviceUniqueIdentifier;
		}
	}
}
