/*
 * Declares the dialog service: a dialog can be shown from a prefab, loaded by bundle name and path
 * with success and failure callbacks, or wrapped from an existing object. The active dialog can
 * then be queried or dismissed.
 */
using System;
using System.Collections;
using UnityEngine;

namespace DorveRo.DI.Utils
{
	public interface IDialogManager
	{
		Dialog ShowDialog(GameObject dialogPrefab, DialogManager.DialogTagEnum dialogTag = DialogManager.DialogTagEnum.None);
		void ShowDialogInAssetBundle(string bundleName, string dialogPrefabPath, Action<Dialog> loadedCallback = null, DialogManager.DialogTagEnum dialogTag = DialogManager.DialogTagEnum.None, Action<Dialog> loadFailedCallback = null, bool queued = false);
		Dialog AddDialog(GameObject dialogGO, DialogManager.DialogTagEnum dialogTag = DialogManager.DialogTagEnum.None);
		IEnumerator coLoadPlaceholdersForDialog(GameObject go);

		bool IsDialogVisible();
		Dialog activeDialog { get; }

		void DismissDialog();

		bool shouldAutoDismissDialogs { get; }
	}
}
