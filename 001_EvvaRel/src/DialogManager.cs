/*
 * Keeps the game's dialogs as a stack: activeDialog is the visible top, and dialogList holds the
 * hidden dialogs under it, with Last being the next one to come back. Dialogs come from prefabs,
 * from asset bundles or from existing GameObjects, and all of them go through ActivateDialog.
 * ActivateDialog hides the current dialog, attaches the new one to the view's dialog anchor and
 * pushes one raycast limit. Deactivating pops that raycast limit and shows the next hidden dialog
 * again. dialogsByTag indexes dialogs by DialogTagEnum so that a whole group can be dismissed at
 * once.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DorveRo.Analytics;
using DorveRo.DI.Utils;

using DorveRo.Network;

public class DialogManager : Manager, IDialogManager {
	public enum DialogTagEnum {
		None,
		FacebookLogin,
		UserConfirm
	}
	
	protected LinkedList<Dialog> dialogList = new LinkedList<Dialog>();
	/// <summary>
	/// Index of dialogs by tag, filled on activation; entries leave it through DismissDialog,
	/// RemoveDialogFromList, DismissDialogsWithTag or DismissAllDialogs.
	/// </summary>
	protected Dictionary<DialogTagEnum, LinkedList<Dialog>> dialogsByTag = new Dictionary<DialogTagEnum, LinkedList<Dialog>>();

	public Dialog activeDialog { get; private set; } 	// The Dialog that is currently the one being interacted with by the player (may be null if not showing any Dialogs at all)

	private static DialogManager instance;

	public bool shouldAutoDismissDialogs { get; set; }
	/// <summary>
	/// Returns the single manager, cached in the static instance field through the base GetInstance
	/// helper.
	/// </summary>
	public static DialogManager GetInstance() {
		return GetInstance<DialogManager>(ref instance);
	}

	protected void Awake()
	{
		this.shouldAutoDismissDialogs = false;
	}

	/// <summary>
	/// The dialog is created at the origin, or through BeforeAwakeInstantiate when a beforeAwake
	/// callback is given, and is then activated on top of the stack. Returns null and logs an error
	/// if instantiation fails or if the prefab's root object has no Dialog component; GetComponent
	/// looks only at the root.
	/// </summary>
	private Dialog CreateDialog(GameObject dialogPrefab, DialogTagEnum dialogTag, Action<GameObject> beforeAwake = null)
	{
		StartCoroutine(CleanUpMemory());

		Dialog ret = null;
		
		GameObject goDialog = null;
		
		if (beforeAwake == null) {
			goDialog = GameObject.Instantiate(dialogPrefab, Vector3.zero, Quaternion.identity);
		} else {
			goDialog = dialogPrefab.BeforeAwakeInstantiate<GameObject>(beforeAwake);
		}
		
		if (goDialog == null)
		{
			string error = "Dialog instance could not be instantiated from prefab[" + dialogPrefab.name + "]";
			PSLog.LogError(this, error, true);
		}
		else
		{
			ret = goDialog.GetComponent<Dialog>();
			if (ret == null)
			{
				string error = "Dialog prefab[" + dialogPrefab.name + "] did not contain a 'Dialog' script on the root object";
				PSLog.LogError(this, error, true);
			}
			else
			{
				ret.DialogTag = dialogTag;
				ActivateDialog(ret);
			}
		}

		return ret;
	}

	/// <summary>
	/// Works like CreateDialog, but stacks a GameObject that already exists instead of
	/// instantiating a prefab.
	/// </summary>
	public Dialog AddDialog(GameObject dialogGO, DialogTagEnum dialogTag = DialogTagEnum.None){
		StartCoroutine(CleanUpMemory());
		
		Dialog ret = null;

		if (dialogGO == null)
		{
			string error = "Dialog GameObject is null from gameobject[" + dialogGO + "]";
			PSLog.LogError(this, error, true);
		}
		else
		{
			ret = dialogGO.GetComponent<Dialog>();
			if (ret == null)
			{
				string error = "Dialog prefab[" + dialogGO.name + "] did not contain a 'Dialog' script on the root object";
				PSLog.LogError(this, error, true);
			}
			else
			{
				ret.DialogTag = dialogTag;
				ActivateDialog(ret);
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Wraps the bundle lookup so that it can run as a coroutine and hand the loaded prefab, which
	/// may be null, to loadedCallback.
	/// </summary>
	private IEnumerator coLoadDialogFromAssetBundle(string bundleName, string dialogPrefabPath, Action<GameObject> loadedCallback)
	{
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(bundleName,
			dialogPrefabPath,
			delegate(GameObject dialogPrefab){
				loadedCallback(dialogPrefab);
			},
			true, false, false, true);
	}

	/// <summary>
	/// If the dialog is the active one, it is deactivated, which reveals the next dialog. If it is
	/// a hidden dialog, it gets its deactivation callbacks, its GameObject is destroyed and it
	/// leaves dialogList. A dialog that is not on the stack is ignored.
	/// </summary>
	private void DeactivateDialogInList(Dialog dialog)
	{
		if(dialog != null)
		{
			if(IsDialogInList(dialog) == true)
			{
				if(dialog == activeDialog)
					DeactivateActiveDialog();
				else
				{
					OnDialogDeactivated(dialog);
					GameObject.Destroy(dialog.gameObject);
					dialogList.Remove(dialog);
					dialog = null;
				}
			}
		}
	}

	/// <summary>
	/// Hiding the current dialog does not pop its raycast limit, so the stack of ray limits keeps
	/// one entry for each stacked dialog.
	/// </summary>
	protected virtual void PushActiveDialog()
	{
		// Push the currently active dialog on the top of the stack and deactivate it
		if(activeDialog != null)
		{
			dialogList.AddLast(activeDialog);
			activeDialog.gameObject.SetActive(false);
			activeDialog = null;
		}
	}

	protected virtual void PopActiveDialog()
	{
		// Pop the next Dialog out of the list if there is one and activate it
		if(dialogList.Count > 0)
		{

			// Last is the most recently pushed dialog, so dialogs come back in LIFO order. If A, B
			// and C were shown, dismissing C brings back B.
			activeDialog = dialogList.Last.Value;
			dialogList.RemoveLast();
			
			if(activeDialog != null && activeDialog.gameObject != null)
			{
				activeDialog.gameObject.SetActive(true);
				// Only OnAnimateInComplete runs here; no new ray limit is pushed, because this
				// dialog's limit is still on the stack from when it was first activated.
				activeDialog.OnAnimateInComplete();
			}
		}
	}

	/// <summary>
	/// The order matters: the dialog is registered by tag, then the old top is pushed and hidden,
	/// and only then does d become active. Because of this, dialogList.Count in OnDialogActivated
	/// counts the dialogs below d. For example, showing A and then B passes true to A and false to
	/// B.
	/// </summary>
	protected virtual void ActivateDialog(Dialog d)
	{
		if (!dialogsByTag.ContainsKey(d.DialogTag)) {
			dialogsByTag[d.DialogTag] = new LinkedList<Dialog>();
		}
		dialogsByTag[d.DialogTag].AddLast(d);

		PushActiveDialog();
		AttachToAnchor(d);
		this.activeDialog = d;
		OnDialogActivated(d);
	}
	/// <summary>
	/// Unlike ActivateDialog, this does not hide the current active dialog, does not push a raycast
	/// limit, and always passes true to OnActivated.
	/// </summary>
	public virtual void ReActivateDialog(Dialog d){

		if (!dialogsByTag.ContainsKey(d.DialogTag)) {
			dialogsByTag[d.DialogTag] = new LinkedList<Dialog>();
		}
		dialogsByTag[d.DialogTag].AddLast(d);

		AttachToAnchor(d);
		this.activeDialog = d;
		d.OnActivated(true);
	}

	protected virtual void DeactivateActiveDialog()
	{
		if(activeDialog != null)
		{
			OnDialogDeactivated(activeDialog);

			// Set the activeDialog to null so that we can pop the next dialog off the list on top of the stack if there is one.
			activeDialog = null;
		}
		PopActiveDialog();
	}

	protected virtual void OnDialogActivated(Dialog d)
	{
		// Push the ray limit on the stack
		RaycastManager.GetInstance().PushRayLimit(10.0f); // Limit the ray casts by 10 to the most front allowed camera
		
		// Call OnActivated on the dialog
		// Pass the isFirstDialog boolean of whether or not this is the first/only dialog whether it is a new (d)ialog or one coming off the list.
		d.OnActivated((dialogList.Count == 0) ? true : false);
	}

	/// <summary>
	/// For the active dialog, this runs before the next dialog is popped. isFirstDialog is
	/// therefore true only when nothing is left below it.
	/// </summary>
	protected virtual void OnDialogDeactivated(Dialog d)
	{
		// Pop the ray cast limit off the stack
		RaycastManager.GetInstance().PopRayLimit();
		
		// Call OnDeactivated on the dialog
		// Pass the isFirstDialog boolean of whether or not this is the first/only dialog whether it is a new (d)ialog or one coming off the list.
		d.OnDeactivated((dialogList.Count == 0) ? true : false);
	}

	protected virtual void AttachToAnchor(Dialog d)
	{
		GameObject dialogAnchor = ViewManager.GetInstance().GetDialogAnchor();
		
		// Attach the new Dialog to the Dialog anchor
		d.transform.parent = dialogAnchor.transform;
		d.transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// The prefab is instantiated and given the parent's localScale before it is parented. Its
	/// localPosition is then set to characterOffset, relative to the parent, or in world space if
	/// parent is null.
	/// </summary>
	protected IEnumerator coLoadCharacter(GameObject parent, string bundleName, string prefabPath, Vector3 characterOffset)
	{
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(bundleName,
			prefabPath,
			delegate(GameObject prefab){
				GameObject go = GameObject.Instantiate (prefab);
				if (parent != null)
				{
					go.transform.localScale = parent.transform.localScale;
					go.transform.parent = parent.transform;
				}
				go.transform.localPosition = characterOffset;
			});
	}

	IEnumerator CleanUpMemory()
	{
		yield break;
	}
	
	public bool IsDialogVisible()
	{
		return (activeDialog != null) ? true : false;
	}

	/// <summary>
	/// If the prefab is missing, an error is logged and only loadFailedCallback is called, with
	/// null. When queued, coCreateDialog calls loadedCallback; otherwise it is called here,
	/// possibly with null if CreateDialog failed.
	/// </summary>
	public void ShowDialogInAssetBundle(string bundleName, string dialogPrefabPath, Action<Dialog> loadedCallback = null, DialogTagEnum dialogTag = DialogTagEnum.None, Action<Dialog> loadFailedCallback = null, bool queued = false)
	{
		StartCoroutine(coLoadDialogFromAssetBundle(
			bundleName,
			dialogPrefabPath,
			delegate(GameObject dialogPrefab){
				
				Dialog newDialog = null;
				bool didFail = false;
				
				if(dialogPrefab == null)
				{
					string error = "Prefab for dialog at path[" + dialogPrefabPath + "] not found";
					didFail = true;
					PSLog.LogError(this, error, true);
					if (loadFailedCallback != null)
					{
						loadFailedCallback(newDialog);
					}
				}
				else if (queued) 
				{
					StartCoroutine(coCreateDialog(loadedCallback, dialogPrefab, dialogTag));
				}
				else
				{
					newDialog = CreateDialog(dialogPrefab, dialogTag);
				}
				                              
				// If the callback isnt null
				if(queued == false && loadedCallback != null && didFail == false)
				{
					// Call the assetsLoaded Callback
					loadedCallback(newDialog);
				}
			}
		));
	}

	/// <summary>
	/// A 0.1 second delay is added only when a dialog is already showing; otherwise the dialog is
	/// created on the first step.
	/// </summary>
	protected IEnumerator coCreateDialog(Action<Dialog> loadedCallback, GameObject dialogPrefab, DialogTagEnum dialogTag)
	{
		Dialog newDialog = null;
		
		// If there is an active dialog, wait briefly before creating the next one
		if (activeDialog != null)
		{
			yield return new WaitForSeconds(0.1f);
		}

		// Create the dialog
		newDialog = CreateDialog(dialogPrefab, dialogTag);
		if(loadedCallback != null)
		{
			// Call the callback
			loadedCallback(newDialog);
		}
	}

	public Dialog ShowDialog(GameObject dialogPrefab, DialogTagEnum dialogTag = DialogTagEnum.None)
	{
		return CreateDialog(dialogPrefab, dialogTag);
	}

	public Dialog ShowDialog(GameObject dialogPrefab, DialogTagEnum dialogTag, Action<GameObject> beforeAwake)
	{
		return CreateDialog(dialogPrefab, dialogTag, beforeAwake);
	}
	
	public Dialog ShowDialog(GameObject dialogPrefab, bool useKeys, string titleOrKey, string messageOrKey, Dictionary<string,string> messageLocalizationParams, float messageMaxLineWidth, bool messageWrapText, float messageScale, string okTextOrKey, string cancelTextOrKey, Action<Dialog> okCallback, Action<Dialog> cancelCallback, bool hideCloseButton = false, bool isOkButtonDismissing = true, DialogTagEnum dialogTag = DialogTagEnum.None)
	{
		Dialog ret = CreateDialog(dialogPrefab, dialogTag);
		
		if(ret)
			ret.BuildDialog(useKeys, titleOrKey, messageOrKey, messageLocalizationParams, messageMaxLineWidth, messageWrapText, messageScale, okTextOrKey, cancelTextOrKey, okCallback, cancelCallback, hideCloseButton, isOkButtonDismissing);
		
		return ret;
	}
	
	/// <summary>
	/// Loads the generic dialog prefab from the "main" bundle. If that prefab is null, no dialog is
	/// built and loadCallback is not called.
	/// </summary>
	public void ShowDialog(bool useKeys, string titleOrKey, string messageOrKey, Dictionary<string,string> messageLocalizationParams, float messageMaxLineWidth, bool messageWrapText, float messageScale, string okTextOrKey, string cancelTextOrKey, Action<Dialog> okCallback, Action<Dialog> cancelCallback, bool hideCloseButton = false, bool isOkButtonDismissing = true, DialogTagEnum dialogTag = DialogTagEnum.None, Action<Dialog> loadCallback = null)
	{
		AssetBundleManager.GetAssetFromBundle<GameObject>("main",
		                                                  "Prefabs/Dialogs/GenericDialog",
		                                                  delegate(GameObject dialogPrefab){
			if (dialogPrefab != null)
			{
				Dialog createdDialog = ShowDialog(dialogPrefab, useKeys, titleOrKey, messageOrKey, messageLocalizationParams, messageMaxLineWidth, messageWrapText, messageScale, okTextOrKey, cancelTextOrKey, okCallback, cancelCallback, hideCloseButton, isOkButtonDismissing, dialogTag);
				
				if (loadCallback != null)
				{
					loadCallback(createdDialog);
				}
			}
		});
	}
	
	public void ShowDialog(bool useKeys, string titleOrKey, string messageOrKey, Dictionary<string,string> messageLocalizationParams, float messageMaxLineWidth, bool messageWrapText, float messageScale, string okTextOrKey, string cancelTextOrKey, Action<Dialog> okCallback, Action<Dialog> cancelCallback, string characterImagePath, string characterImageName, Vector3 characterImageOffset, bool hideCloseButton = false, bool isOkButtonDismissing = true, DialogTagEnum dialogTag = DialogTagEnum.None, Action<Dialog> loadCallback = null)
	{
		AssetBundleManager.GetAssetFromBundle<GameObject>("main",
		                                                  "Prefabs/Dialogs/GenericDialog",
		                                                  delegate(GameObject dialogPrefab){
			
			if (dialogPrefab != null)
			{
				Dialog createdDialog = ShowDialog(dialogPrefab, useKeys, titleOrKey, messageOrKey, messageLocalizationParams, messageMaxLineWidth, messageWrapText, messageScale, okTextOrKey, cancelTextOrKey, okCallback, cancelCallback, hideCloseButton, isOkButtonDismissing, dialogTag);
				
				if (createdDialog != null)
				{
					// The character prefab comes from bundle characterImagePath at path
					// characterImageName and is placed under the dialog's BodyObject at
					// characterImageOffset.
					StartCoroutine(coLoadCharacter(createdDialog.BodyObject, characterImagePath, characterImageName, characterImageOffset));
				}
				
				if (loadCallback != null)
				{
					loadCallback(createdDialog);
				}
			}
		});
	}
	
	public void DismissDialog()
	{
		// Game time is unpaused even when the UserConfirm early return below leaves the dialog on
		// screen.
		TimeManager.GetInstance().PauseGameTime(false);
		
		if (activeDialog != null)
		{
			// A UserConfirm dialog cannot be closed through DismissDialog.
			if (activeDialog.DialogTag == DialogTagEnum.UserConfirm)
			{
				return;
			}
			else
			{
				dialogsByTag[activeDialog.DialogTag].Remove(activeDialog);
			}
		}

		// This also runs when no dialog is active, and in that case it brings back the top hidden
		// dialog, if there is one.
		DeactivateActiveDialog();
		
		StartCoroutine(this.CleanUpMemory());
	}

	public void DismissAllDialogs()
	{
		dialogsByTag.Clear();

		// Resume animating the GUI
		TimeManager.GetInstance().PauseGameTime(false);

		// The hidden dialogs are popped from the top down, and each pop removes one raycast limit.
		// OnDialogDeactivated runs before RemoveLast, so each of them gets false for
		// isFirstDialog.
		while(dialogList.Count > 0)
		{
			OnDialogDeactivated(dialogList.Last.Value);
			dialogList.RemoveLast();
		}

		// dialogList is already empty at this point, so deactivating the active dialog gets true
		// for isFirstDialog and brings back nothing.
		if(activeDialog != null)
		{
			DeactivateActiveDialog();
		}

		StartCoroutine(this.CleanUpMemory());
	}

	public void DismissDialogsWithTag(DialogTagEnum dialogTag)
	{
		if (dialogsByTag.ContainsKey(dialogTag)) {
			// DeactivateDialogInList changes dialogList and activeDialog but not this tag list, so
			// it is safe to enumerate while it runs.
			foreach (Dialog d in dialogsByTag[dialogTag]) {
				DeactivateDialogInList(d);
			}
			dialogsByTag[dialogTag].Clear();
			dialogsByTag.Remove(dialogTag);
		}
		
		StartCoroutine(this.CleanUpMemory());
	}

	public bool IsDialogInList(Dialog dialog)
	{
		if(dialog != null)
			return ((dialog == activeDialog) || (dialogList.Contains(dialog)));

		return false;
	}

	/// <summary>
	/// dialog must not be null and its tag must still have an entry in dialogsByTag, because the
	/// Dictionary indexer throws on a missing key.
	/// </summary>
	public void RemoveDialogFromList(Dialog dialog)
	{
		DeactivateDialogInList(dialog);
		dialogsByTag[dialog.DialogTag].Remove(dialog);
	}

	protected bool OnBackButtonPressed()
	{	
		// Returns false when no dialog is showing; otherwise the result of the active dialog's own
		// back-button handler.
		return IsDialogVisible() && activeDialog.OnAndroidBackButtonPressed();
	}

	public bool OnAndroidBackButtonPressed()
	{
		return OnBackButtonPressed();
	}

	public bool IsDialogEffectActive { get; set; }

	/// <summary>
	/// Waits for the local placeholder sprite references to load, then applies them to go.
	/// </summary>
	public IEnumerator coLoadPlaceholdersForDialog(GameObject go)
	{
		//load sprite data references only for placeholders
		Coroutine<SpriteDataReferences> getSprDataRefs = this.StartCoroutine<SpriteDataReferences>(SpriteCollectionRefUtil.LoadLocalPlaceholders());
		yield return getSprDataRefs.coroutine;
		SpriteDataReferences sprDataRefs = getSprDataRefs.Value;
		SpriteCollectionRefUtil.InitializePlaceholders(sprDataRefs, go);
	}
}
