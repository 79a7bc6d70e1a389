/*
 * Holds HyprMX distribution and property IDs for iOS and Android in a Unity ScriptableObject,
 * shared through a lazily loaded static instance. The first read of ConfigInstance loads the asset
 * from a Resources folder. If no asset is found, it falls back to a new in-memory object whose IDs
 * are empty strings. Setters store a value and call DirtyEditor only when it differs. The static
 * getters read through ConfigInstance, so they trigger that load.
 */
using UnityEngine;
namespace DorveRo.HyprMX
{
    public class HyprMxConfig : ScriptableObject
    {
        private const string hyprMXConfigPath = "HyprMX";

        private const string hyprMXConfigAssetName = "HyprMxConfig";
        /// <summary>
        /// Serialized so values entered in the inspector are kept in the asset; an unset ID is an
        /// empty string, not null.
        /// </summary>
        [SerializeField] private string iosDistributionId = string.Empty;
        [SerializeField] private string iosPropertyId = string.Empty;
        [SerializeField] private string androidDistributionId = string.Empty;
        [SerializeField] private string androidPropertyId = string.Empty;

        private static HyprMxConfig instance;
        public static HyprMxConfig ConfigInstance
        {
            get
            {
                if (instance == null)
                {
                    // Loads the Resources path HyprMX/HyprMxConfig; the as cast gives null when
                    // the asset is missing or is another type.
                    instance = Resources.Load(hyprMXConfigPath + "/" + hyprMXConfigAssetName) as
                               HyprMxConfig;
                    if (instance == null)
                    {
                        // This fallback is not saved as an asset here, so its IDs stay empty
                        // unless set in code.
                        instance = CreateInstance<HyprMxConfig>();
                    }
                }

                return instance;
            }
        }

        public string iOSDistributionID
        {
            get { return iosDistributionId; }
            set
            {
                // Comparing first means assigning an unchanged value does not call DirtyEditor.
                if (value != iosDistributionId)
                {
                    iosDistributionId = value;
                    DirtyEditor();
                }
            }
        }

        public string AndroidDistributionID
        {
            get { return androidDistributionId; }
            set
            {
                if (value != androidDistributionId)
                {
                    androidDistributionId = value;
                    DirtyEditor();
                }
            }
        }

        public string iOSPropertyID
        {
            get { return iosPropertyId; }
            set
            {
                if (value != iosPropertyId)
                {
                    iosPropertyId = value;
                    DirtyEditor();
                }
            }
        }

        public string AndroidPropertyID
        {
            get { return androidPropertyId; }
            set
            {
                if (value != androidPropertyId)
                {
                    androidPropertyId = value;
                    DirtyEditor();
                }
            }
        }

        private static void DirtyEditor()
        {
        }

        public static string GetDistributionID()
        {
            return ConfigInstance.AndroidDistributionID;
        }
        public static string GetPropertyID()
        {
            return ConfigInstance.AndroidPropertyID;
        }
    }
}
