using System;
using UnityEngine;

namespace Dorvero
{
    /// <summary>
    /// Hands asset downloads to the asset bundle manager: the named asset is loaded from its bundle
    /// (the bundle is fetched first when it is not cached) and given to the callback, or null when
    /// it cannot be had.
    /// </summary>
    public class DownloadHandler : MonoBehaviour, IExternalDownloadHandler
    {
        public Coroutine downloadAsset<T>(string assetName, string assetBundle, Action<T> assetReturnCallback, bool persistant = false) where T : UnityEngine.Object
        {
            return AssetBundleManager.GetAssetFromBundle<T>(assetBundle, assetName, asset => assetReturnCallback(asset), true, persistant);
        }
    }
}
