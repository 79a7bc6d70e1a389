using System.Diagnostics;
using UnityEngine;

namespace DorveRo.Network
{
    /// <summary>
    /// What kind of device the client runs on, read from the engine's platform, model and screen.
    /// </summary>
    public static class Device
    {
        /// <summary>
        /// Screens with a diagonal of at least this many inches count as tablets.
        /// </summary>
        private const float TabletDiagonalInches = 6.5f;

        public static bool IsRunningOnMobileDevice()
        {
            return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
        }

        /// <summary>
        /// False off mobile, and when the screen reports no dpi to measure with.
        /// </summary>
        public static bool IsRunningOnTablet()
        {
            if (!IsRunningOnMobileDevice() || Screen.dpi <= 0f)
            {
                return false;
            }
            float width = Screen.width / Screen.dpi;
            float height = Screen.height / Screen.dpi;
            return Mathf.Sqrt(width * width + height * height) >= TabletDiagonalInches;
        }

        public static bool IsRunningOnIPad()
        {
            return Application.platform == RuntimePlatform.IPhonePlayer
                && SystemInfo.deviceModel != null
                && SystemInfo.deviceModel.StartsWith("iPad");
        }

        /// <summary>
        /// True on devices whose sensor reports the landscape sides swapped. No model in this build
        /// is known to, so the orientation is never reversed.
        /// </summary>
        public static bool ShouldReverseOrientation()
        {
            return false;
        }

        public static void PrintDeviceInfo()
        {
            Trace.TraceInformation(string.Format("Device: model={0} os={1} platform={2} screen={3}x{4} dpi={5} tablet={6}",
                SystemInfo.deviceModel, SystemInfo.operatingSystem, Application.platform,
                Screen.width, Screen.height, Screen.dpi, IsRunningOnTablet()));
        }
    }
}
