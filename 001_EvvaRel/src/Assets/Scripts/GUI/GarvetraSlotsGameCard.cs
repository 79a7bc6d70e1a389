using UnityEngine;
using System.Collections.Generic;

namespace Assets.Scripts.GUI
{
    /// <summary>
    /// Game card that also downloads the shared Garvetra bundle.
    /// </summary>
    class GarvetraSlotsGameCard : SlotsGameCard
    {
        protected override List<string> GetDownloadBundles()
        {
            // The list is built once and cached, so the extra bundle is added only on the first
            // call.
            if (downloadBundleNames == null)
            {
                downloadBundleNames = base.GetDownloadBundles();
                downloadBundleNames.Add(ConfigManager.Config.GetBundleForGame("CommonGarvetra"));
            }
            return downloadBundleNames;
        }
    }
}
