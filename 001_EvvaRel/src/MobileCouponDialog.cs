/*
 * Coupon-entry dialog. Awake finds the description text, code field, redeem and close buttons,
 * plus an optional help button. Start wires their events, clears effects and logs a tracking
 * event, and OnDestroy removes the text field handlers. Redeem is enabled only while the code is
 * longer than MIN_COUPON_LENGTH, and pressing it hands the code and this dialog to CouponManager.
 * The help button dismisses all dialogs, then opens a help dialog whose dismissal reopens a new
 * coupon dialog.
 */
using UnityEngine;
using DorveRo.Analytics;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class MobileCouponDialog : Dialog {

	private tk2dTextMesh couponInfoText;
	private string storedCouponDescText;
	private InputTextfield couponInputText;
	private ScalingButton redeemBtn;
	private ScalingButton helpBtn;
	private GameObject closeBtnGO;

	/// <summary>
	/// These are public fields, so values serialized on the prefab take precedence over these
	/// defaults.
	/// </summary>
	public int MIN_COUPON_LENGTH = 4;
	public int MAX_COUPON_LENGTH = 10;

    protected override void Awake() {
        base.Awake ();

        couponInfoText = GameObjectUtils.GetChildGameObjectByName(BodyObject, "CouponDescText").GetComponent<tk2dTextMesh>();
		couponInputText = GameObjectUtils.GetChildGameObjectByName(BodyObject, "NP-couponCode").GetComponent<InputTextfield>();
		redeemBtn = GameObjectUtils.GetChildGameObjectByName(BodyObject, "NP-redeemBtn").GetComponent<ScalingButton>();
		// Kept as a GameObject so the focus handlers can hide and show it while the player types.
		closeBtnGO = GameObjectUtils.GetChildGameObjectByName(BodyObject, "NP-closeButton");

		//The help button is only available in redirectCoupons
		GameObject helpBtnGO = GameObjectUtils.GetChildGameObjectByName(BodyObject, "HelpButton");
		if (null != helpBtnGO) {
			helpBtn = helpBtnGO.GetComponent<ScalingButton>();
		} // EOF if
    }

	/// <summary>
	/// Only the text field handlers are removed here; the button handlers are left attached.
	/// </summary>
	protected override void OnDestroy () {
		couponInputText.TextfieldTextModifiedEvent -= OnTextfieldModified;
		couponInputText.TextfieldGainFocusEvent -= OnTextfieldGainFocus;
		couponInputText.TextfieldLoseFocusEvent -= OnTextfieldLoseFocus;
		base.OnDestroy ();
	}

	protected override void Start() {
		// Process pending set of parameters
		if (storedCouponDescText != null) {
			SetCouponDescText (storedCouponDescText);
		} // EOF if

		redeemBtn.SetButtonEnabled(false);
		redeemBtn.ButtonPressedEvent += OnRedeemBtnPressed;

		// Add HelpButton event only if its available
		if (null != helpBtn) {
			helpBtn.ButtonPressedEvent += OnHelpBtnPressed;
		} // EOF if

		couponInputText.TextfieldGainFocusEvent += OnTextfieldGainFocus;
		couponInputText.TextfieldLoseFocusEvent += OnTextfieldLoseFocus;
		couponInputText.TextfieldTextModifiedEvent += OnTextfieldModified;

		base.Start ();
		StartCoroutine(EffectsManager.GetInstance().coClearAllEffects()); //kill all effects so nothing is in the way of input

		UniversalAnalyticsManager.Instance.LogEvent(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.MOBILE_COUPON_DIALOG));
	}

	/// <summary>
	/// The close button is hidden while the field has focus and shown again when focus leaves.
	/// </summary>
	private void OnTextfieldGainFocus(InputTextfield textfield) {
		closeBtnGO.SetActive(false);
	}

	private void OnTextfieldLoseFocus(InputTextfield textfield) {
		closeBtnGO.SetActive(true);
	}

	private void OnTextfieldModified(InputTextfield textfield) {
		int textLength = textfield.Text.Length;
		// The comparison is strict: with the default of 4, "ABCD" keeps redeem disabled and
		// "ABCDE" enables it.
		if ((textLength) > MIN_COUPON_LENGTH) {
			redeemBtn.SetButtonEnabled(true);

			// Block textfield input when it reaches max coupon limit
			if (textLength > MAX_COUPON_LENGTH) {
				// An 11-character entry with the default MAX of 10 is cut back to its first 10
				// characters.
				textfield.Text = textfield.Text.Substring(0, MAX_COUPON_LENGTH);
			} // EOF if
		} else {
			redeemBtn.SetButtonEnabled(false);
		} // EOF if-else
	}
	private void OnRedeemBtnPressed(BaseButton button) {
		// Unsubscribing first makes redeem one-shot for this dialog, so repeated presses send no
		// duplicate requests.
		redeemBtn.ButtonPressedEvent -= OnRedeemBtnPressed;
		CouponManager.GetInstance ().RedeempCoupon (couponInputText.Text , this, CouponManager.CouponSourceTyp.InApp, null);
	}

	private void OnHelpBtnPressed(BaseButton button) {
		// One-shot, like redeem, so a second press cannot queue another help dialog.
		helpBtn.ButtonPressedEvent -= OnHelpBtnPressed;
		SoundManager.GetInstance ().PlaySoundEffect ("main", SoundList.SFX_message_click_vanish_generic, 0.5f);
		UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.MOBILE_COUPON_HELP_OPEN_BUTTON), 
			new System.Collections.Generic.Dictionary<string, string>(){{ "st3", "Coupons" }}, null);
		// The help dialog is opened only after this dialog is dismissed, and its own dismissal
		// loads a new coupon dialog from the asset bundle instead of restoring this one.
		SetDismissedCallback (() => {
			DialogManager.GetInstance().ShowDialogInAssetBundle ("main", "Prefabs/Dialogs/MobileCouponHelpDialog", d => {
				SoundManager.GetInstance ().PlaySoundEffect ("main", SoundList.SFX_ui_small_infowindow_appear, 0.5f);

				d.SetOkCallback(sub_d => {
					SoundManager.GetInstance ().PlaySoundEffect ("main", SoundList.SFX_message_click_vanish_generic, 0.5f);
				});

				// After closing sub-dialog, reopen coupon dialog
				d.SetDismissedCallback(() => {
					DialogManager.GetInstance().ShowDialogInAssetBundle ("main", "Prefabs/Dialogs/MobileCouponDialog", null, DialogManager.DialogTagEnum.None);
				});
			}, DialogManager.DialogTagEnum.None);
		});

		//Close current dialog
		DialogManager.GetInstance ().DismissAllDialogs ();
	}

	/// <summary>
	/// If called before Awake has found the text mesh, the text is kept and Start applies it.
	/// Otherwise it is shown at once and the pending copy is cleared.
	/// </summary>
	public void SetCouponDescText(string text) {
		if (null == couponInfoText) {
			storedCouponDescText = text;
		} else {
			tk2dTextMeshUtils.SetText(couponInfoText, text);
			storedCouponDescText = null;
		}
	}
}
