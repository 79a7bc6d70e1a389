/*
 * Contract for loading a typed Unity asset from a named bundle, returned through a callback.
 */
using System;
using UnityEngine;

namespace Dorvero
{
    public interface IExternalDownloadHandler
    {
        Coroutine downloadAsset<T>(string assetName, string assetBundle, Action<T> assetReturnCallback, bool persistant = false) where T : UnityEngine.Object;
    }
}
