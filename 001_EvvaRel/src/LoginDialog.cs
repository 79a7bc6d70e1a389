/*
 * Dialog for linking an e-mail and password to the player's account, or taking the Facebook route.
 * Awake looks up the child widgets. Start wires the login button and both text fields, and every
 * edit re-checks whether login may be enabled. Pressing login sends both fields to the network
 * manager. On success it raises the association event with the login type and closes through OnOk;
 * on failure it only logs. Description text set before Awake has found its text mesh is held and
 * applied in Start.
 */
using DorveRo.Network;
using UnityEngine;

public class LoginDialog : Dialog {

	public enum LoginTypeEnum {
		EmailPassword,
		Facebook
	};

	public delegate void OnDidAssociateAccountDelegate(LoginTypeEnum loginType);
	/// <summary>
	/// Raised only after a successful e-mail/password link, before the dialog closes; the Facebook
	/// button does not raise it.
	/// </summary>
	public event OnDidAssociateAccountDelegate OnDidAssociateAccountEvent;

	private tk2dTextMesh _loginDescText;
	private string _storedLoginDescText;
	private ScalingButton _loginBtn;
	private ScalingButton _connectToFacebookBtn;
	private InputTextfield _emailInputText;
	private InputTextfield _passwordInputText;

	protected override void Awake() {
		base.Awake ();

		_loginDescText = GameObjectUtils.GetChildGameObjectByName(BodyObject, "LoginDescText").GetComponent<tk2dTextMesh>();

		_connectToFacebookBtn = GameObjectUtils.GetChildGameObjectByName(BodyObject, "NP-connectToFacebookBtn").GetComponent<ScalingButton>();
		_connectToFacebookBtn.ButtonPressedEvent += OnFacebookBtnPressed;

		_loginBtn = GameObjectUtils.GetChildGameObjectByName(BodyObject, "NP-loginBtn").GetComponent<ScalingButton>();

		_emailInputText = GameObjectUtils.GetChildGameObjectByName(BodyObject, "NP-emailText").GetComponent<InputTextfield>();
		_passwordInputText = GameObjectUtils.GetChildGameObjectByName(BodyObject, "NP-passwordText").GetComponent<InputTextfield>();
	}

	protected override void Start() {
		// Process pending set of parameters
		if (_storedLoginDescText != null) {
			SetLoginDescText(_storedLoginDescText);
		} // EOF if

		// Login starts disabled and is enabled only by OnTextfieldModified, so it cannot be
		// pressed before both fields hold valid input.
		_loginBtn.SetButtonEnabled(false);
		_loginBtn.ButtonPressedEvent += OnLoginBtnPressed;

		_emailInputText.TextfieldTextModifiedEvent += OnTextfieldModified;
		_passwordInputText.TextfieldTextModifiedEvent += OnTextfieldModified;

		base.Start ();
	}

	/// <summary>
	/// Before the text mesh exists, the text is kept for Start; afterwards it is shown at once and
	/// the pending copy cleared so Start does not apply it again.
	/// </summary>
	public void SetLoginDescText(string text) {
		if (null == _loginDescText) {
			_storedLoginDescText = text;
		} else {
			tk2dTextMeshUtils.SetText(_loginDescText, text);
			_storedLoginDescText = null;
		}
	}

	private void OnTextfieldModified(InputTextfield textfield) {
		// Main condition is e-mail needs to be valid; set color of field accordingly
		if (RegexUtilities.IsValidEmail(_emailInputText.Text)) {
			_emailInputText.SetBackgroundFillColor(Color.white);
		} else {
			// An invalid e-mail tints the field red and disables login before the filled check
			// runs, so a password alone never enables the button.
			_emailInputText.SetBackgroundFillColor(ColorUtils.ColorFromIntRgb(234, 27, 0));
			_loginBtn.SetButtonEnabled(false);
			return;
		} // EOF if-else

		if (AreAllTextfieldsFilled()) {
			_loginBtn.SetButtonEnabled(true);
		} else {
			_loginBtn.SetButtonEnabled(false);
		} // EOF if-else
	}

	/// <summary>
	/// Only checks for non-empty text; e-mail validity is checked separately in
	/// OnTextfieldModified.
	/// </summary>
	private bool AreAllTextfieldsFilled() {
		return (_emailInputText.Text.Length > 0 
			&& _passwordInputText.Text.Length > 0);
	}

	private void OnLoginBtnPressed(BaseButton button) {
		NetworkManager.Instance.LinkAccount_AssociateEmailPassword(
			_emailInputText.Text, _passwordInputText.Text,
			OnAssociateEmailPasswordRequestSuccess,
			OnAssociateEmailPasswordRequestFailure
		);
	}

	private void OnAssociateEmailPasswordRequestSuccess() {
		// Raise event and close
		DidAssociateAccount(LoginTypeEnum.EmailPassword);
	}

	/// <summary>
	/// The dialog stays open and the button stays enabled, so the player can edit the fields and
	/// try again.
	/// </summary>
	private void OnAssociateEmailPasswordRequestFailure() {
		PSLog.LogError(this, "Failed to associate e-mail and password with account.", true, false);
	}

	private void OnFacebookBtnPressed(BaseButton button) {
		OnOk();
	}

	/// <summary>
	/// Subscribers are notified before OnOk so they see the login type while the dialog is still
	/// open.
	/// </summary>
	private void DidAssociateAccount(LoginTypeEnum loginType) {
		if (OnDidAssociateAccountEvent != null) {
			OnDidAssociateAccountEvent(loginType);
		}

		OnOk();
	}

}
