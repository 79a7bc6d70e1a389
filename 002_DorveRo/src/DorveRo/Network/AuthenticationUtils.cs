/*
 * Gathers the device identity and client details that requests send to the server. The device and
 * advertising IDs are resolved lazily and cached in PlayerPrefs; on Android the advertising ID
 * comes from a Java call on the Unity player activity. BuildDeviceProfile bundles these IDs with
 * ClientPlatform and StoreType, and AddDeviceProfileHeaders turns a DeviceProfile into X- headers
 * without overwriting any that are already present. GetAuthorizationHeaderValue formats the Basic
 * credentials that the authentication providers reuse.
 */
using DorveRo.Network.Models;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

namespace DorveRo.Network
{
    public static class AuthenticationUtils
    {
        private const string ADVERTISINGID_KEY = "user_adid";
        private const string DEVICEID_KEY = "user_deviceid";

        public const string AuthorizationHeaderKey = "Authorization";
        public const string BasicScheme = "Basic";

        private const string ClientVersionHeaderKey = "X-Client-Version";
        private const string DeviceIdHeaderKey = "X-Device-ID";
        private const string DeviceAdIdHeaderKey = "X-Device-Ad-ID";
        private const string DeviceTypeHeaderKey = "X-Device-Type";
        private const string OperatingSystemNameHeaderKey = "X-Operating-System-Name";
        private const string PlatformTypeHeaderKey = "X-Platform-Type";
        private const string StoreTypeHeaderKey = "X-Store-Type";
        private const string DeviceTypePhoneValue = "Phone";
        private const string DeviceTypeTabletValue = "Tablet";

        /// <summary>
        /// Reads the cached ad ID first and calls into Java only when nothing is cached. Off
        /// Android it returns null.
        /// </summary>
        public static string GetDeviceAdId()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                string id = RetrieveAdIdFromLocalStorage();
                // PlayerPrefs.GetString yields an empty string for a missing key, so empty counts
                // as not cached; an empty fetched value is stored as well, and the next call
                // fetches again.
                if (string.IsNullOrEmpty(id))
                {
                    id = AdvertisingID;
                    StoreAdIdInLocalStorage(id);
                }
                return id;
            }
            else
            {
                return null;
            }
        }

        static string AdvertisingID
        {
            get
            {
                return CurrentActivity.Call<string>("getAdvertisingID");
            }
        }

        static AndroidJavaObject CurrentActivity
        {
            get
            {
                // The AndroidJavaClass wrapper is disposed once the static field has been read;
                // the returned activity object is not disposed here.
                using (var jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    return jc.GetStatic<AndroidJavaObject>("currentActivity");
                }
            }
        }

        static void StoreAdIdInLocalStorage(string id)
        {
            PlayerPrefs.SetString(ADVERTISINGID_KEY, id);
            PlayerPrefs.Save();
        }

        static string RetrieveAdIdFromLocalStorage()
        {
            return PlayerPrefs.GetString(ADVERTISINGID_KEY);
        }

        /// <summary>
        /// Encodes "user:pass" as UTF-8 and then Base64, and prefixes the scheme, giving "Basic
        /// &lt;base64&gt;".
        /// </summary>
        public static string GetAuthorizationHeaderValue(string username, string password)
        {
            var header = string.Format("{0}:{1}", username, password);
            var encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(header));
            return string.Format("{0} {1}", BasicScheme, encoded);
        }

        /// <summary>
        /// Adds each key only when the caller has not already set it, so values placed beforehand
        /// win over the profile; the ContainsKey checks also keep Add from throwing on a duplicate
        /// key.
        /// </summary>
        public static void AddDeviceProfileHeaders(DeviceProfile deviceProfile, IDictionary<string, string> headers)
        {
            if (!headers.ContainsKey(ClientVersionHeaderKey))
            {
                headers.Add(ClientVersionHeaderKey, deviceProfile.ClientVersion);
            }

            if (!headers.ContainsKey(DeviceIdHeaderKey))
            {
                headers.Add(DeviceIdHeaderKey, deviceProfile.DeviceId);
            }

            if (!headers.ContainsKey(DeviceTypeHeaderKey))
            {
                string device;

                // Desktop comes straight from the platform type; every other platform picks Tablet
                // or Phone through Device.IsRunningOnTablet.
                if (deviceProfile.PlatformType == PlatformType.FacebookDesktop)
                {
                    device = "Desktop";
                }
                else
                {
                    bool isRunningOnTablet = Device.IsRunningOnTablet();
                    if (isRunningOnTablet)
                    {
                        device = DeviceTypeTabletValue;
                    }
                    else { device = DeviceTypePhoneValue; }
                }
                
                headers.Add(DeviceTypeHeaderKey, device);
            }

            if (!headers.ContainsKey(PlatformTypeHeaderKey))
            {
                // Enum names go out as text: PlatformType.Android sends "Android", and
                // StoreType.GooglePlay sends "GooglePlay".
                headers.Add(PlatformTypeHeaderKey, deviceProfile.PlatformType.ToString());
            }

            if (!headers.ContainsKey(StoreTypeHeaderKey))
            {
                headers.Add(StoreTypeHeaderKey, deviceProfile.StoreType.ToString());
            }

            // Profiles built off Android carry a null ad ID, so they send no ad ID header.
            if (!headers.ContainsKey(DeviceAdIdHeaderKey) && !string.IsNullOrEmpty(deviceProfile.DeviceAdId))
            {
                headers.Add(DeviceAdIdHeaderKey, deviceProfile.DeviceAdId);
            }

            // Older services will select response values based on the difference between
            // X-Platform-Type (WebView) and X-Operating-System-Name (e.g., Android).
            if (!headers.ContainsKey(OperatingSystemNameHeaderKey) && !string.IsNullOrEmpty(SystemInfo.operatingSystem))
            {
                headers.Add(OperatingSystemNameHeaderKey, SystemInfo.operatingSystem);
            }
        }

        /// <summary>
        /// Resolves the device ID in three steps: the value saved in PlayerPrefs, then
        /// SystemInfo.deviceUniqueIdentifier, then the advertising ID from AdIDGrabber. The result
        /// is saved, so later calls stop at the first step.
        /// </summary>
        public static string GetDeviceId()
        {
            string id;
            try
            {
                id = RetrieveDeviceIdFromLocalStorage();
                // An empty value or this one fixed constant counts as no ID, at both the stored
                // step and the system step.
                if (string.IsNullOrEmpty(id) || id == "cd9e459ea708a948d5c2f5a6ca8838cf")
                {
                    id = SystemInfo.deviceUniqueIdentifier;
                    if (string.IsNullOrEmpty(id) || id == "cd9e459ea708a948d5c2f5a6ca8838cf")
                    {
                        AdIDGrabber allIDs = new AdIDGrabber();
                        id = allIDs.AdvertisingID();
                    }
                    // Whatever the fallbacks produced is saved, even when it is empty; the check
                    // below then throws, and the next call starts the lookup again.
                    StoreDeviceIdInLocalStorage(id);
                }
                    
            }
            catch (Exception ex)
            {
                throw new Exception("Failure getting device ID.", ex);
            }

            if (string.IsNullOrEmpty(id))
            {
                throw new Exception("Failure getting device ID.");
            }

            return id;
        }

        static void StoreDeviceIdInLocalStorage(string deviceId)
        {
            PlayerPrefs.SetString(DEVICEID_KEY, deviceId);
            PlayerPrefs.Save();
        }

        static string RetrieveDeviceIdFromLocalStorage()
        {
            return PlayerPrefs.GetString(DEVICEID_KEY);
        }

        /// <summary>
        /// GetDeviceId runs first and throws when no ID is found, so no profile is built without a
        /// device ID.
        /// </summary>
        public static DeviceProfile BuildDeviceProfile(string clientVersion)
        {
            return new DeviceProfile(clientVersion, GetDeviceId(), GetDeviceAdId(), ClientPlatform, StoreType);
        }

        /// <summary>
        /// Windows standalone builds count as FacebookDesktop, and any platform not listed, such as
        /// the editor, falls back to Unity.
        /// </summary>
        public static PlatformType ClientPlatform
        {
            get
            {
                PlatformType platformType;
                if (Application.platform == RuntimePlatform.Android)
                {
                    platformType = PlatformType.Android;
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    platformType = PlatformType.Ios;
                }
                else if (Application.platform == RuntimePlatform.WindowsPlayer)
                {
					platformType = PlatformType.FacebookDesktop;
                }
                else if (Application.platform == RuntimePlatform.WebGLPlayer)
                {
                    platformType = PlatformType.WebGL;
                }
                else if (Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer)
                {
                    platformType = PlatformType.WebPlayer;
                }
                else
                {
                    platformType = PlatformType.Unity;
                }
                return platformType;
            }
        }

        /// <summary>
        /// Derived from ClientPlatform on each read: Android gives GooglePlay, Ios gives Apple, and
        /// desktop, web and Unity builds give None.
        /// </summary>
        public static StoreType StoreType
        {
            get
            {
                switch (ClientPlatform)
                {
                    case PlatformType.Android:
                        return StoreType.GooglePlay;
                    case PlatformType.Ios:
                        return StoreType.Apple;
                    case PlatformType.Unity:
                    case PlatformType.WebGL:
                    case PlatformType.WebPlayer:
                    case PlatformType.FacebookDesktop:
                        return StoreType.None;
                    case PlatformType.Unknown:
                        return StoreType.Unknown;
                    default:
                        throw new System.Exception(string.Format("Unknown platform type ({0}).", ClientPlatform));
                }
            }
        }

		/// <summary>
		/// Keeps both the activity and the ID on the instance, so repeated calls on one instance
		/// make the Java call once. GetDeviceId creates a fresh instance for each call, so this
		/// cache lasts for a single lookup.
		/// </summary>
		public class AdIDGrabber
		{
		    private AndroidJavaObject currentActivity;
			private string internalGoogleAdID;

			public AdIDGrabber ()
			{
			}


			public virtual string AdvertisingID ()
			{
				return _AdvertisingID();
			}

			private AndroidJavaObject GetCurrentActivity(){
			    if (currentActivity == null)
			    {
			        using (var jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			        {
			            currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
			        }
			    }
			    return this.currentActivity;
			}

			protected string _AdvertisingID ()
			{
			    // Only a null ID triggers the Java call; any non-null result, even an empty one,
			    // is returned from then on.
			    if (internalGoogleAdID == null)
			    {
			        if (currentActivity == null)
			        {
			            GetCurrentActivity();
			        }
					internalGoogleAdID = currentActivity.Call<string>("getAdvertisingID");
				}

				return this.internalGoogleAdID;
			}
		}


        public class Exception : System.Exception
        {
            public Exception(string message) : base(message)
            {
            }

            public Exception(string message, System.Exception innerException) : base(message, innerException)
            {
            }
        }
    }
}
