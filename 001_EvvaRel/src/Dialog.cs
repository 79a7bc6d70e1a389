/*
 * A Unity base component for modal dialogs. Awake finds child objects by fixed names (alpha mask,
 * Body, title, message and buttons) and subscribes the buttons' press events to its handlers.
 * Start either scales the body up from zero in a coroutine or finishes the opening at once.
 * Content is filled through BuildDialog and the Set methods. The button handlers check the shared
 * GuiWidgetManager input flag and ask DialogManager to dismiss. OnDeactivated stops any running
 * animate-in, then animates out or completes directly; completion restores input and time, hides
 * the dialog camera, runs the dismissed callback and destroys the object.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using EvvaRel.Audio;
using EvvaRel.Framework;

[SelectionBase]
public class Dialog : MonoBehaviour {
	/// <summary>
	/// Holds a close handler given before closeButtonComp was cached; Start attaches it once Awake
	/// has run.
	/// </summary>
	protected BaseButton.ButtonHandlerDelegate storedCloseDelegate;

	private DialogManager.DialogTagEnum dialogTag;

	/// <summary>
	/// The mask may carry either renderer type; each one that is non-null is faded in step with the
	/// other.
	/// </summary>
	protected SpriteRenderer spriteAlphaMask = null;
	protected tk2dSprite tk2dSpriteAlphaMask = null;

	/// <summary>
	/// The body is scaled from 0 to 1 on the way in and from 1 to 0 on the way out. When it is
	/// null, no scale tween runs. SetBodyTransform can replace it before Start.
	/// </summary>
	protected Transform bodyTransform = null;

	protected Action<Dialog> okCallback;
	protected Action<Dialog> cancelCallback;
	protected Action<Dialog> backCallback;
	protected Action<Dialog> readyCallback;
	protected Action dismissedCallback;

	/// <summary>
	/// These are cached only when the matching GameObject field was empty in Awake and was then
	/// found by name. A button assigned in the inspector leaves its component null, so the text
	/// branches of SetOkText and SetCancelText skip it.
	/// </summary>
	protected ScalingButton okButtonComp;
	protected ScalingButton cancelButtonComp;
	protected ScalingButton closeButtonComp;
	protected ScalingButton backButtonComp;

	/// <summary>
	/// Seconds used both for the mask fade and for the body scale tween.
	/// </summary>
	protected float scaleInterval;

	// Reference these in the overriden Awake()
	public GameObject titleText = null;
	public GameObject messageText = null;
	public GameObject okButton = null;
	public GameObject cancelButton = null;
	public GameObject closeButton = null;
	public GameObject backButton = null;
	public bool useUILayer = false;
	public bool useMask = false;
	public Dialog restartDialog;
	/// <summary>
	/// Set on the first accepted OK press and never reset, so okCallback runs at most once for each
	/// dialog instance.
	/// </summary>
	protected bool okButtonTapped = false;
	protected bool isOkButtonDismissing = true;

	public bool isAnimating = true;
	public bool shouldPauseGame = true;
	public bool shouldModifyTime = true;
	public bool shouldAnimateIn = true;
	public bool shouldAnimateOut = true;
	public bool shouldShowAlphaMask = true;
	public bool shouldHideAlphaMask = true;
	public bool closeButtonAvailable = true;

	/// <summary>
	/// animateInStopped lets StopAnimateIn block OnAnimateInComplete even when the inner coroutine
	/// keeps running.
	/// </summary>
	private Coroutine animateInCoroutine = null;
	private bool animateInStopped = false;

	protected virtual void Awake()
	{
		// Read before Start, so a SetScaleInterval call made after Awake and before Start takes
		// effect.
		scaleInterval = ConfigManager.Config.DIALOG_SCALE_INTERVAL;

		// Caching
		GameObject alphaMaskObj = GameObjectUtils.GetChildGameObjectByName(gameObject, "NP-alphaMask");
		if (alphaMaskObj != null) {
			spriteAlphaMask = alphaMaskObj.GetComponent<SpriteRenderer>();
			tk2dSpriteAlphaMask = alphaMaskObj.GetComponent<tk2dSprite>();
		}

		// Without a Body child, none of the name lookups run, and only inspector-assigned
		// references remain.
		GameObject bodyObj = GameObjectUtils.GetChildGameObjectByName(gameObject, "Body");
		if(bodyObj != null)
		{
			bodyTransform = bodyObj.transform;

			if (titleText == null) {
				titleText = GameObjectUtils.GetChildGameObjectByName(bodyTransform.gameObject, "NP-titleText");
			}
			// Runs before any text is set. SetTitle refreshes the shadow text later.
			CreateShadowForTitleText();

			if (messageText == null) {
				messageText = GameObjectUtils.GetChildGameObjectByName(bodyTransform.gameObject, "NP-messageText");
			}

			if (okButton == null) {
				okButton = GameObjectUtils.GetChildGameObjectByName(bodyTransform.gameObject, "NP-okButton");
				if (okButton != null)
				{
					okButtonComp = okButton.GetComponent<ScalingButton>();
					// A button with a targetObject is not subscribed here, so OnOk is not wired
					// through ButtonPressedEvent for it.
					if (okButtonComp.targetObject == null)
					{
						okButtonComp.ButtonPressedEvent += OnOk;
					}
				}
			}

			if (cancelButton == null) {
				cancelButton = GameObjectUtils.GetChildGameObjectByName(bodyTransform.gameObject, "NP-cancelButton");
				if (cancelButton != null)
				{
					cancelButtonComp = cancelButton.GetComponent<ScalingButton>();
					if (cancelButtonComp.targetObject == null)
					{
						cancelButtonComp.ButtonPressedEvent += OnCancel;
					}
				}
			}

			if (closeButton == null) {
				closeButton = GameObjectUtils.GetChildGameObjectByName(bodyTransform.gameObject, "NP-closeButton");
				if (closeButton != null)
				{
					closeButtonComp = closeButton.GetComponent<ScalingButton>();
					if (closeButtonComp.targetObject == null)
					{
						closeButtonComp.ButtonPressedEvent += OnClose;
					}
				}
			}

			if (backButton == null) {
				backButton = GameObjectUtils.GetChildGameObjectByName(bodyTransform.gameObject, "NP-backButton");
				if (backButton != null)
				{
					backButtonComp = backButton.GetComponent<ScalingButton>();
					if (backButtonComp.targetObject == null)
					{
						backButtonComp.ButtonPressedEvent += OnBack;
					}
				}
			}
		}

		// Removing before adding keeps at most one subscription of this instance's handler to the
		// static event.
		EventManager.AutoDismissDialog -= AutoDismissDialog;
		EventManager.AutoDismissDialog += AutoDismissDialog;
		// The shared dialog camera is switched on for each new dialog and switched off again in
		// OnAnimateOutComplete.
		CameraManager.GetInstance().GetUIDialogCamera().gameObject.SetActive(true);
	}
	
	public void SetBodyTransform(Transform target)
	{
		bodyTransform = target;
	}
	
	protected virtual void Start ()
	{	
		// If closeButtonComp is still null, this call just stores the delegate again.
		if(storedCloseDelegate != null)
		{
			SetOnCloseButtonPressedEvent(storedCloseDelegate);
		}

		// The mask starts transparent when it must stay hidden, or when the animate-in will fade
		// it from 0 to 1. With shouldShowAlphaMask set and no animate-in, it keeps its authored
		// alpha.
		if(!shouldShowAlphaMask || shouldAnimateIn)
		{
			if(spriteAlphaMask != null)
			{
				SpriteUtils.AlphaTo(spriteAlphaMask, 0f);
			}
			if(tk2dSpriteAlphaMask != null)
			{
				tk2dSpriteUtils.AlphaTo(tk2dSpriteAlphaMask, 0f);
			}
		}
		if(shouldAnimateIn)
		{
			// Scaling to zero first makes the BackOut tween grow the body from nothing.
			if(bodyTransform != null) {
				bodyTransform.localScale = Vector3.zero;
			}

			animateInCoroutine = StartCoroutine(coAnimateIn());
		}
		else
		{
			// The non-animated path skips the open sound and EventManager.OnDialogOpened, which
			// only the animate-in coroutine raises.
			SetLayerForDialogItems(gameObject);
			OnAnimateInComplete();
		}
	}
	
	protected virtual void Update() {	
	}

	protected virtual void OnDestroy() {
		// Raised on every destroy, so an animated-out dialog reports OnDialogClosed both here and
		// at the end of Base_Dialog_coAnimateOut.
		EventManager.OnDialogClosed(this);
		
		EventManager.AutoDismissDialog -= AutoDismissDialog;
	}
	
	public DialogManager.DialogTagEnum DialogTag
	{
		get { return dialogTag; }
		set { dialogTag = value; }
	}

	/// <summary>
	/// useUILayer takes priority and sets the whole tree at once. With useMask, each object not
	/// already on the mask or main layer moves to the dialog layer, and children are still visited
	/// either way. With neither flag set, no layer changes.
	/// </summary>
	protected virtual void SetLayerForDialogItems(GameObject objectToSet)
	{
		if(useUILayer)
		{
			CameraUtils.SetLayerRecursively(objectToSet, CommonConfig.LAYER_INDEX_TOPUI);
		}
		else if(useMask)
		{
			if(objectToSet.layer != CommonConfig.LAYER_INDEX_DIALOG_MASK && objectToSet.layer != CommonConfig.LAYER_INDEX_MAIN)
			{
				objectToSet.layer = CommonConfig.LAYER_INDEX_DIALOG;
			}
			for(int i=0;i<objectToSet.transform.childCount;i++) {
				SetLayerForDialogItems(objectToSet.transform.GetChild(i).gameObject);
			}
		}
	}
	
	// ********************
	// ANIMATION COROUTINES
	// ********************
	protected IEnumerator Base_Dialog_coAnimateIn()
	{
		SoundManager.GetInstance().PlaySoundEffect ("main", SoundList.SFX_ui_coin_rollover);

		SetLayerForDialogItems(gameObject);
		EventManager.OnDialogOpened(this);

		if(shouldModifyTime)
		{
			// Game time is unpaused during the animation. OnAnimateInComplete pauses it afterwards
			// if shouldPauseGame is set.
			TimeManager.GetInstance().PauseGameTime(false);
		}

		if(shouldShowAlphaMask)
		{
			if(spriteAlphaMask != null) 
			{
				// The mask fades run as separate coroutines and are not awaited. Only the body
				// tween is awaited, so with no body, completion happens in the same frame while
				// the mask is still fading.
				StartCoroutine(SpriteUtils.AlphaTweenTo(spriteAlphaMask, 1.0f, scaleInterval));
			}
			if(tk2dSpriteAlphaMask != null)
			{
				StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(tk2dSpriteAlphaMask, 1.0f, scaleInterval));
			}
		}

		if(bodyTransform != null) {
			var tween = bodyTransform.scaleTo(scaleInterval, Vector3.one);
			tween.easeType = GoEaseType.BackOut;
			EffectsManager.GetInstance().ForceTweenPlay(tween);

			yield return StartCoroutine(tween.waitForCompletion());
		}
		
		// Unity's StopCoroutine on the outer coAnimateIn does not stop this coroutine, which was
		// started with its own StartCoroutine. This flag is what keeps a cancelled dialog from
		// running its ready logic.
		if(!animateInStopped)
		{
			OnAnimateInComplete();
		}
	}

	protected void StopAnimateIn()
	{
		animateInStopped = true;
		if(animateInCoroutine != null)
		{
			StopCoroutine(animateInCoroutine);
		}
	}

	/// <summary>
	/// Override point for subclasses. They can yield the base coroutine and add their own steps
	/// before or after it.
	/// </summary>
	protected virtual IEnumerator coAnimateIn()
	{
		yield return StartCoroutine(Base_Dialog_coAnimateIn());
	}

	protected IEnumerator Base_Dialog_coAnimateOut()
	{
		if(shouldModifyTime)
		{
			TimeManager.GetInstance().PauseGameTime(false);
		}
		
		if(shouldHideAlphaMask)
		{
			if(spriteAlphaMask != null)
			{
				StartCoroutine(SpriteUtils.AlphaTweenTo(spriteAlphaMask, 0.0f, scaleInterval));
			}
			if(tk2dSpriteAlphaMask != null)
			{
				StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(tk2dSpriteAlphaMask, 0.0f, scaleInterval));
			}

			// Placing the animate out after the scale tween causes odd delays and the transition scene will not trigger (e.g. failed purchase to see if offline or not).
			if(bodyTransform == null) {
				// With no body tween to wait on, this delay lets the mask fade finish before the
				// dialog is destroyed.
				yield return new WaitForSeconds(scaleInterval);
			}
		}
		
		if(bodyTransform != null) {
			var tween = bodyTransform.scaleTo(scaleInterval, Vector3.zero);
			tween.easeType = GoEaseType.BackIn;
			EffectsManager.GetInstance().ForceTweenPlay(tween);

			yield return StartCoroutine(tween.waitForCompletion());
		}

		// Raised again from OnDestroy once OnAnimateOutComplete destroys the object.
		EventManager.OnDialogClosed(this);
		
		OnAnimateOutComplete();
	}

	protected virtual IEnumerator coAnimateOut()
	{
		yield return StartCoroutine(Base_Dialog_coAnimateOut());
	}

	// **************
	// INITIALIZATION
	// **************
	public virtual void BuildDialog(bool useKeys, string titleOrKey, string messageOrKey, Dictionary<string, string> messageLocalizationParams, float messageMaxLineWidth, bool messageWrapText, float messageScale, string okTextOrKey, string cancelTextOrKey, Action<Dialog> okCallback, Action<Dialog> cancelCallback, bool hideCloseButton = false, bool isOkButtonDismissing = true)
	{
		// Texts are set first and callbacks after. A null ok or cancel text hides that button and
		// centres the other one.
		SetTitle(
			useKeys: 			useKeys,
			titleOrKey: 		titleOrKey
		);

		SetMessage(
			useKeys: 			useKeys,
			messageOrKey: 		messageOrKey,
			localizationParams: messageLocalizationParams,
			maxLineWidth: 		messageMaxLineWidth,
			wrapText:			messageWrapText,
			messageScale: 		messageScale
		);

		SetOkText(
			useKeys: 			useKeys,
			okTextOrKey: 		okTextOrKey
		);

		SetCancelText(
			useKeys: 			useKeys,
			cancelTextOrKey: 	cancelTextOrKey
		);

		this.isOkButtonDismissing = isOkButtonDismissing;
		
		SetOkCallback(okCallback);
		SetCancelCallback(cancelCallback);

		// Default close button on, and some dialogs choose to hide it (e.g. booster dialog on battle result screen)
		if(closeButton != null) {
			// closeButtonAvailable changes only when a close button exists; otherwise it keeps its
			// previous value, which OnBackButtonPressed reads.
			this.closeButtonAvailable = !hideCloseButton;
			closeButton.SetActive(!hideCloseButton);
		}
	}
	
	public GameObject BodyObject
	{
		get
		{
			if(bodyTransform == null)
			{
				return null;
			}
			
			return bodyTransform.gameObject;
		}
	}
	
	public void SetTitle(bool useKeys, string titleOrKey)
	{
		// Uses the configured title width, without wrapping.
		SetTitle(useKeys, titleOrKey, ConfigManager.Config.DIALOG_TITLE_MAX_WIDTH, false);
	}

	/// <summary>
	/// A null titleOrKey leaves the current text in place but still refreshes the shadow. useKeys
	/// chooses between DynamicTranslate with a key and Localizer with literal text.
	/// </summary>
	public virtual void SetTitle(bool useKeys, string titleOrKey, float maxLineWidth, bool wrapText)
	{
		if(titleText) {
			if(titleOrKey != null) {
				if(useKeys) {
					DynamicTranslate.Add(titleText, titleOrKey, maxLineWidth: maxLineWidth, wrapText: wrapText);
				}
				else {
					Localizer.SetLocalizedText(titleText, titleOrKey, maxLineWidth: maxLineWidth, wrapText: wrapText);
				}
			}
			CreateShadowForTitleText();
		}
	}

	/// <summary>
	/// The shadow is a clone of titleText stored as its first child, offset by (3, -5, 1) and
	/// coloured black. Later calls reuse child 0 and copy the current title text into it. Gradient
	/// titles get no shadow.
	/// </summary>
	protected void CreateShadowForTitleText() {
		if(titleText != null) {
			tk2dTextMesh titleTextTk2dTextMeshComp = titleText.GetComponent<tk2dTextMesh>();

			// Gradient font, don't use since effect would be duplicated slightly.
			if(titleTextTk2dTextMeshComp.useGradient) {
				return;
			}
			
			// Create the shadow the first time it is needed on a dialog
			GameObject titleTextShadow = null;
			// At this point titleText has no children, so the clone has none either, and it
			// becomes child 0.
			if(titleText.transform.childCount == 0) {
				titleTextShadow = Instantiate(titleText);
				titleTextShadow.transform.parent = titleText.transform;
				titleTextShadow.transform.localPosition = new Vector3(3, -5, 1);
			}
			else {
				titleTextShadow = titleText.transform.GetChild(0).gameObject;
			}
			
			tk2dTextMesh titleTextShadowTk2dTextMeshComp = titleTextShadow.GetComponent<tk2dTextMesh>();
			
			if(titleTextShadowTk2dTextMeshComp != null) {
				titleTextShadowTk2dTextMeshComp.SetText(titleText.GetComponent<tk2dTextMesh>().text);
				titleTextShadowTk2dTextMeshComp.color = Color.black;
			}
		}
	}
	
	/// <summary>
	/// Returns an empty string when messageText has no tk2dTextMesh.
	/// </summary>
	public string GetMessage()
	{
		tk2dTextMesh messageTextMesh = messageText.GetComponent<tk2dTextMesh>();
		
		if(messageTextMesh != null)
		{
			return messageTextMesh.text;
		}
		
		return String.Empty;
	}

	// Intented for onGameReady
	public void SetMessage(bool useKeys, string messageOrKey, Dictionary<string, string> localizationParams = null)
	{
		// A width of -1 is passed with no wrapping and a scale of 1.
		SetMessage(useKeys, messageOrKey, localizationParams, -1, false, 1);
	}

	// Intented for the SlotMachineGameScen messages
	public void SetMessage(bool useKeys, string messageOrKey, Dictionary<string, string> localizationParams, bool useSameScale)
	{
		// With useSameScale, the current x scale is kept; for example, 0.8 stays 0.8 instead of
		// being reset to 1. If no text mesh exists, nothing is set at all.
		float messageScale = 1;

		tk2dTextMesh existingMessageTextMesh = messageText.GetComponent<tk2dTextMesh>();
		if(existingMessageTextMesh != null) {
			if(useSameScale) {
				messageScale = existingMessageTextMesh.scale.x;
			}

			SetMessage(useKeys, messageOrKey, localizationParams, -1, false, messageScale);
		}
	}

	public virtual void SetMessage(bool useKeys, string messageOrKey, Dictionary<string, string> localizationParams, float maxLineWidth, bool wrapText, float messageScale)
	{
		if(messageText && messageOrKey != null) {

			tk2dTextMesh messsageTextMesh = messageText.GetComponent<tk2dTextMesh>();
			// The scale is set and committed before the text is assigned, so the width and wrap
			// handling works on the new scale.
			messsageTextMesh.scale = new Vector3(messageScale, messageScale);
			messsageTextMesh.Commit();
			
			if(useKeys) {
				DynamicTranslate.Add(messageText, messageOrKey, localizationParams, maxLineWidth: maxLineWidth, wrapText: wrapText);
			}
			else {
				Localizer.SetLocalizedText(messageText, messageOrKey, localizationParams, maxLineWidth: maxLineWidth, wrapText: wrapText);
			}
		}
	}
	
	public virtual void SetOkText(bool useKeys, string okTextOrKey)
	{
		// A null text hides the OK button and moves the cancel button to x = 0.
		if(okTextOrKey == null) {

			// Center the text within the 'okButton' position so more buttons will fit on one row
			if(cancelButton) {
				Vector3 cancelButtonPosition = cancelButton.transform.localPosition;
				cancelButtonPosition.x = 0;
				cancelButton.transform.localPosition = cancelButtonPosition;
			}

			if(okButton) {
				okButton.SetActive(false);
			}
		}
		else if(okButtonComp) {
			if(useKeys) {
				// With useKeys, okTextOrKey is looked up through Language.Get; otherwise it is
				// shown as given.
				okButtonComp.SetButtonText(Language.Get(okTextOrKey));
			}
			else {
				okButtonComp.SetButtonText(okTextOrKey);
			}
		}
	}
	
	public virtual void SetCancelText(bool useKeys, string cancelTextOrKey)
	{
		// The mirror of SetOkText: a null text hides cancel and moves OK to x = 0.
		if(cancelTextOrKey == null) {

			// Center the text within the 'okButton' position so more buttons will fit on one row
			if(okButton) {
				Vector3 okButtonPosition = okButton.transform.localPosition;
				okButtonPosition.x = 0;
				okButton.transform.localPosition = okButtonPosition;
			}

			if(cancelButton) {
				cancelButton.SetActive(false);
			}
		}
		else if(cancelButtonComp) {
			if(useKeys) {
				cancelButtonComp.SetButtonText(Language.Get(cancelTextOrKey));
			}
			else {
				cancelButtonComp.SetButtonText(cancelTextOrKey);
			}
		}
	}

	public virtual void SetOkCallback(Action<Dialog> okCallback)
	{
		this.okCallback = okCallback;
	}
	
	public virtual void SetCancelCallback(Action<Dialog> cancelCallback)
	{
		this.cancelCallback = cancelCallback;
	}

	public virtual void SetReadyCallback(Action<Dialog> readyCallback)
	{
		this.readyCallback = readyCallback;
	}

	public virtual void SetDismissedCallback(Action dismissedCallback)
	{
		this.dismissedCallback = dismissedCallback;
	}
	
	public virtual void SetScaleInterval(float interval)
	{
		scaleInterval = interval;
	}
	
	// ********
	// CALLBACK
	// ********
	public virtual void OnActivated(bool animateIn)
	{
		// Start reads shouldAnimateIn, so this only changes the opening if it is called before
		// Start.
		isAnimating = animateIn;
		shouldAnimateIn = animateIn;
	}

	public virtual void OnAnimateInComplete()
	{
		// Input is turned back on here after OnDeactivated, or a previous dialog, turned it off.
		GuiWidgetManager.GetInstance().EnableInput(true);
		isAnimating = false;

		if(shouldPauseGame)
		{
			TimeManager.GetInstance().PauseGameTime(true);
		}
		
		if(readyCallback != null)
		{
			readyCallback(this);
		}
	}
	
	public virtual void OnDeactivated(bool animateOut)
	{
		// Input stays off until OnAnimateOutComplete runs, so button handlers ignore presses
		// during the exit.
		GuiWidgetManager.GetInstance().EnableInput(false);
		isAnimating = animateOut;

		// Cancel any currently in progress animate in.
		StopAnimateIn();

		// The exit animates only when both shouldAnimateOut and animateOut are true; every other
		// combination completes at once.
		if(shouldAnimateOut)
		{
			if(animateOut)
			{
				StartCoroutine(coAnimateOut());
			}
			else
			{
				OnAnimateOutComplete();
			}
		}
		else
		{
			OnAnimateOutComplete();
		}
	}
	
	public virtual void OnAnimateOutComplete()
	{
		GuiWidgetManager.GetInstance().EnableInput(true);
		isAnimating = false;

		if(shouldModifyTime)
		{
			TimeManager.GetInstance().PauseGameTime(false);
		}
		
		// The dialog camera is shared, so closing any dialog hides it.
		CameraManager.GetInstance().GetUIDialogCamera().gameObject.SetActive(false);

		if(dismissedCallback != null)
		{
			dismissedCallback();
		}

		// Destroying the object triggers OnDestroy, which raises OnDialogClosed and unsubscribes
		// from AutoDismissDialog.
		Destroy(gameObject);
	}
	
	public virtual void OnOk()
	{
		if(GuiWidgetManager.GetInstance().IsInputEnabled())
		{
			// okButtonTapped is set even when okCallback is null. A second tap on a non-dismissing
			// dialog does nothing, and on a dismissing one it only calls DismissDialog again.
			if(okCallback != null && !okButtonTapped)
			{
				okCallback(this);
			}

			okButtonTapped = true;

			if(isOkButtonDismissing)
			{
				DialogManager.GetInstance().DismissDialog();
			}
		}
	}

	public virtual void OnBack()
	{
		if(GuiWidgetManager.GetInstance().IsInputEnabled())
		{
			// Dismissal is requested before backCallback runs.
			DialogManager.GetInstance().DismissDialog();

			if(backCallback != null)
			{
				backCallback(this);
			}
		}
	}
	
	public virtual void OnCancel()
	{
		if(GuiWidgetManager.GetInstance().IsInputEnabled())
		{
			// Cancel dismisses all dialogs, not only this one, and then runs cancelCallback.
			DialogManager.GetInstance().DismissAllDialogs();
			
			if(cancelCallback != null)
			{
				cancelCallback(this);
			}
		}
	}
	/// <summary>
	/// Calls the virtual OnClose, so a subclass override of OnClose is what runs.
	/// </summary>
	public void Base_Dialog_OnClose(bool forceIfInputDisabled = false)
	{
		OnClose(forceIfInputDisabled);
	}

	#region BUTTON_CALLBACK_WRAPPERS
	// You can use these if you are using different button handlers,
	// otherwise, you should override the non-wrapper methods.
	public virtual void OnClose(bool forceIfInputDisabled = false)
	{
		// forceIfInputDisabled bypasses the input check. For example, OnClose(true) closes even
		// while another dialog is animating.
		if(forceIfInputDisabled || GuiWidgetManager.GetInstance().IsInputEnabled())
		{
			// Cancel any currently in progress animate in.  The animate in co-routine looks
			// at current time scale even after it returns, so if this isn't stopped, it may
			// reset time scale back to the value it was set at before the dialog was opened.
			// Even if all dialogs are popped, they could have modified the time scale, but they
			// may also not have time scale modifications defined.
			StopAnimateIn();

			// Like OnCancel, this dismisses every dialog and then runs cancelCallback, but it also
			// stops the animate-in and plays a sound first.
			SoundManager.GetInstance().PlaySoundEffect ("main", SoundList.SFX_message_click_vanish_generic);

			DialogManager.GetInstance().DismissAllDialogs();

			if(cancelCallback != null)
			{
				cancelCallback(this);
			}
		}
	}
	
	/// <summary>
	/// These overloads take the pressing button so they match ButtonPressedEvent; each forwards to
	/// the parameterless handler.
	/// </summary>
	public virtual void OnClose(BaseButton button)
	{
		OnClose();
	}
	
	public virtual void OnBack(BaseButton button)
	{
		OnBack();
	}

	public virtual void OnOk(BaseButton button)
	{
		OnOk();
	}
	
	public virtual void OnCancel(BaseButton button)
	{
		OnCancel();
	}
	#endregion BUTTON_CALLBACK_WRAPPERS

	/// <summary>
	/// Also removes the OnClose handler that Awake subscribed.
	/// </summary>
	public void ClearAllCloseButtonPressedEvents()
	{
		if(closeButtonComp != null)
		{
			closeButtonComp.ClearButtonPressedEvent();
		}
	}

	/// <summary>
	/// Handlers are added without removing earlier ones, so repeated calls stack up. Before Awake
	/// has cached closeButtonComp, only the last delegate is kept and attached in Start.
	/// </summary>
	public void SetOnCloseButtonPressedEvent(BaseButton.ButtonHandlerDelegate pressDelegate)
	{
		if(closeButtonComp == null)
		{
			storedCloseDelegate = pressDelegate;
		}
		else
		{
			closeButtonComp.ButtonPressedEvent += pressDelegate;
			storedCloseDelegate = null;
		}
	}

	// WARNING
	// You should ONLY include an override when something actually interesting is going on ("handled").
	// This is because any dialog which does not return true in this function will be popped, whether 
	// it be permanent or not ("not handled"). This will lead to weird behavior, and hard to track bugs 
	// if something disappears unintentionally.
	/// <summary>
	/// Called when the android back button is pressed.
	/// </summary>
	/// <returns><c>true</c>, if back button override was handled, <c>false</c> otherwise.</returns>
	protected virtual bool OnBackButtonPressed()
	{
		// By default, back button behaves like x or cancel button
		if(closeButtonAvailable)
		{
			// Returning true even when the close button is unavailable means the back key is
			// reported as handled but does nothing. When it is available, it dismisses all dialogs
			// through OnCancel.
			OnCancel();
		}
		return true;
	}
	
	/// <summary>
	/// Wrapper for `OnBackButtonPressed` not required to override.
	/// This is useful if you need different behavior when android back button
	/// is pressed within the same dialog. If 
	/// you don't have that requirement, then just override the virtual wrapped
	/// method e.g. `OnBackButtonPressed`.
	/// </summary>
	/// <returns><c>true</c>, if android back button pressed was handled, <c>false</c> otherwise.</returns>
	public virtual bool OnAndroidBackButtonPressed() {
		// The default back handling only runs OnCancel when closeButtonAvailable is set, as
		// BuildDialog's hideCloseButton decides.
		return OnBackButtonPressed();
	}

	public void SetShouldAnimateOut(bool animateOut) {
		// Read by OnDeactivated, so it must be set before deactivation starts.
		shouldAnimateOut = animateOut;
	}
	
	protected virtual void AutoDismissDialog()
	{
		// An EventManager auto-dismiss acts like an OK tap. It is ignored while input is disabled,
		// and the OK callback still runs at most once.
		OnOk();
	}
}
