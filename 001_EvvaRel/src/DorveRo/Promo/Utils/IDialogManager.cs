/*
 * Contract for showing dialogs, either from a prefab directly or by loading a prefab path from a
 * named asset bundle.
 */
using System;
using UnityEngine;

namespace DorveRo.Promo.Utils
{
	public interface IDialogManager
    {
        Dialog ShowDialog(GameObject dialogPrefab, DialogManager.DialogTagEnum dialogTag = DialogManager.DialogTagEnum.None);
        /// <summary>
        /// Returns nothing, so the resulting dialog or a failure reaches callers only through the
        /// optional callbacks.
        /// </summary>
        void ShowDialogInAssetBundle(string bundleName, string dialogPrefabPath, Action<Dialog> loadedCallback = null, DialogManager.DialogTagEnum dialogTag = DialogManager.DialogTagEnum.None, Action<Dialog> loadFailedCallback = null, bool queued = false);
    }
}
