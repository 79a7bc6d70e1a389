using System;

namespace DorveRo.UniversalUpdate
{
    /// <summary>
    /// Compares dotted version numbers ("1.12.3") part by part as numbers, so 1.10 is newer than 1.9.
    /// </summary>
    public static class VersionUtility
    {
        /// <summary>
        /// True when the app is older than the minimum. No minimum means no upgrade is required; a
        /// missing part counts as 0, so 1.2 equals 1.2.0.
        /// </summary>
        public static bool IsUpgradeRequired(string appVersion, string minVersion)
        {
            if (string.IsNullOrEmpty(minVersion))
            {
                return false;
            }
            int[] app = Parse(appVersion);
            int[] min = Parse(minVersion);
            for (int i = 0; i < Math.Max(app.Length, min.Length); i++)
            {
                int a = i < app.Length ? app[i] : 0;
                int m = i < min.Length ? min[i] : 0;
                if (a != m)
                {
                    return a < m;
                }
            }
            return false;
        }

        /// <summary>
        /// A part that is not a number counts as 0.
        /// </summary>
        private static int[] Parse(string version)
        {
            string[] parts = (version ?? string.Empty).Trim().Split('.');
            int[] numbers = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                int.TryParse(parts[i], out numbers[i]);
            }
            return numbers;
        }
    }
}
