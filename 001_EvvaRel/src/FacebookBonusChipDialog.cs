/*
 * Shows the chips awarded for connecting Facebook, and plays a chip effect when the dialog closes.
 * Awake finds the amount label, which SetNumChipsReceived fills. OnAnimateInComplete builds a
 * separate effect object, moves the chip stack under it and keeps the controller in m_effect.
 * Pressing OK calls OnClose. The animate-out coroutine shrinks the body, flies the chips off when
 * the effect exists, fades the masks and adds CreditsAwarded to the balance. It then either
 * dismisses only FacebookLogin-tagged dialogs while the Rewards subview is loaded, or dismisses
 * all dialogs and goes home.
 */
using UnityEngine;
using System;
using DorveRo.Network;
using DorveRo.Slots;

public class FacebookBonusChipDialog : Dialog {

	/// <summary>
	/// Stays null until OnAnimateInComplete has run, and coAnimateOut uses that null to skip the
	/// chip fly-off and its extra fades.
	/// </summary>
	private ChipPurchaseEffectControllerScript m_effect;
	private tk2dTextMesh m_chipAmountText;
	
	public FacebookBonusChipDialog() : base() {

	}

	protected override void Awake ()
	{
		base.Awake ();

		shouldAnimateIn = false;
		// With OK dismissal switched off, closing goes through OnOk, which calls OnClose(false)
		// itself.
		isOkButtonDismissing = false;
		m_chipAmountText = GameObjectUtils.GetChildGameObjectByName(BodyObject, "ChipAmountText").GetComponent<tk2dTextMesh>();
	}

	public override void OnAnimateInComplete ()
	{
		// The effect root is a new object at the dialog's position rather than a child of it, so
		// the chip stack moved under it no longer follows the dialog's own transforms.
		GameObject chipEffect = new GameObject("ChipEffect");
		chipEffect.transform.position = transform.position;

		EffectsManager.GetInstance().CreateAndAttachEffects("main", "Prefabs/Widgets/StarBurst", chipEffect, new Vector3(0, 0, 0));
		EffectsManager.GetInstance().CreateAndAttachEffects("main", "Prefabs/Widgets/ShiningStar", chipEffect, new Vector3(120, 140, -15));
		EffectsManager.GetInstance().CreateAndAttachEffects("main", "Prefabs/Widgets/ShiningStar", chipEffect, new Vector3(-140, 10, -15));
		EffectsManager.GetInstance().CreateAndAttachEffects("main", "Prefabs/Widgets/ShiningStar", chipEffect, new Vector3(80, -110, -15));
		EffectsManager.GetInstance().CreateAndAttachEffects("main", "Prefabs/Widgets/ChipPurchaseEffect", chipEffect, new Vector3(0, 0, 0));
		GameObject chipStack = gameObject.transform.Find("Body/NP-ChipStack").gameObject;
		// Reparenting takes the stack out of the Body hierarchy, so the controller added next can
		// move it apart from the body's scale tween.
		chipStack.transform.parent = chipEffect.transform;
		m_effect = chipEffect.AddComponent<ChipPurchaseEffectControllerScript>();
		m_effect.ChipStack = chipStack;
		base.OnAnimateInComplete();
	}

	override protected System.Collections.IEnumerator coAnimateOut()
	{
		TimeManager.GetInstance().PauseGameTime(false);
		
		if(bodyTransform != null)
		{
			
			var tween = bodyTransform.scaleTo(ConfigManager.Config.DIALOG_SCALE_INTERVAL, Vector3.zero, false);
			tween.easeType = GoEaseType.BackIn;
			yield return StartCoroutine(tween.waitForCompletion());
			
		}
		if (m_effect != null)
		{
			yield return StartCoroutine(m_effect.FlyChipsOff());
			if (spriteAlphaMask != null)
			{
				yield return StartCoroutine(SpriteUtils.AlphaTweenTo(spriteAlphaMask, 0, ConfigManager.Config.DIALOG_SCALE_INTERVAL * 2f));
			}
			
			if (tk2dSpriteAlphaMask != null)
			{
				yield return StartCoroutine(tk2dSpriteAlphaMask.AlphaTweenTo(0, ConfigManager.Config.DIALOG_SCALE_INTERVAL * 2f));
			}
		}
		if (spriteAlphaMask != null)
		{
			yield return StartCoroutine(SpriteUtils.AlphaTweenTo(spriteAlphaMask, 0, ConfigManager.Config.DIALOG_SCALE_INTERVAL * 2f));
		}
		
		if (tk2dSpriteAlphaMask != null)
		{
			yield return StartCoroutine(tk2dSpriteAlphaMask.AlphaTweenTo(0, ConfigManager.Config.DIALOG_SCALE_INTERVAL * 2f));
		}
		
		#region Add gains to chip balance
		// Credits are added on close from the network's CredentialsResponse, not from the number
		// shown by SetNumChipsReceived. For example, a balance of 1000 with 500 awarded becomes
		// 1500, and the chip display is then told to refresh.
		PlayerProgressManager.GetInstance().SetCreditsBalance(PlayerProgressManager.GetInstance().creditsBalance + DorveRo.Network.NetworkManager.Instance.CredentialsResponse.CreditsAwarded);
		EventManager.OnUpdateChipDisplay(true, true);
		#endregion
		
		//continue to the base Dialog.coAnimateOut() routine
		StartCoroutine(Base_Dialog_coAnimateOut());
		
		//if we are in rewards, don't transition home yet
		if(ViewManager.GetInstance().GetMainController().IsSubViewCurrentlyLoaded("Rewards"))
			DialogManager.GetInstance().DismissDialogsWithTag(DialogManager.DialogTagEnum.FacebookLogin);
		else
		{
			DialogManager.GetInstance().DismissAllDialogs();
			EventManager.OnTransitionToHome();
		}
	}

	public void SetNumChipsReceived(int numChips)
	{
		// The label gets the short formatted number, a space, the configured currency name
		// upper-cased and an exclamation mark. The exact short form comes from NumberFormatter.
		tk2dTextMeshUtils.SetText(m_chipAmountText, NumberFormatter.FormatNumber(numChips, NumberFormatter.FORMATTING.SHORT, 2) + " " + ConfigManager.Config.CURRENCY_NAME.ToUpper() + "!");
	}

	public override void OnOk()
	{
		OnClose(false);
	}
}
