/*
 * Shows a coupon reward of either chips or loyalty points. SetNumberChips or SetNumberLoyalty
 * looks up the child widgets and hides the other reward's text and icon. Once the dialog has
 * animated in, a chip reward gets star effects around its stack. On close the body scales away,
 * then chips fly off or loyalty chips are spawned with a claim, and the alpha masks fade before
 * the base animation runs.
 */
using System;
using UnityEngine;
using System.Collections;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class CouponRedeemedSuccessfullyDialog : Dialog
{
	tk2dTextMesh ChipsText;
	tk2dTextMesh LoyaltyText;
	GameObject ChipStack;
	GameObject LoyaltyIcon;
	ChipPurchaseEffectControllerScript effect;
	GameObject chipEffectRoot;

	/// <summary>
	/// Zero means that reward type was not set. coAnimateOut checks chips first, so if both are set
	/// only the chip path plays.
	/// </summary>
	int numChips = 0;
	int loyaltyPoints = 0;

	protected override void Start()
	{
		base.Start();

		SoundManager.GetInstance().PlaySoundEffect(
			"main",
			SoundList.SFX_challenge_window_appear,
			0.5f
		);

		SetupLinks();	
		
		DialogManager.GetInstance().IsDialogEffectActive = true;
	}

	protected void SetupLinks()
	{
		ChipsText = GameObjectUtils.GetChildGameObjectByName( BodyObject, "ChipText" ).GetComponent<tk2dTextMesh>();
		LoyaltyText = GameObjectUtils.GetChildGameObjectByName( BodyObject, "LoyaltyText" ).GetComponent<tk2dTextMesh>();

		ChipStack = GameObjectUtils.GetChildGameObjectByName( BodyObject, "ChipStack" );
		LoyaltyIcon = GameObjectUtils.GetChildGameObjectByName( BodyObject, "LoyaltyStack" );
	}

	public override void OnAnimateInComplete() {
		if( numChips > 0 ) {
			// Set up the stars to make the burst explode from the middle of the stack
			chipEffectRoot = new GameObject("ChipEffect");
			chipEffectRoot.transform.position = ChipStack.transform.position;
			// The stack moves under a new root placed at the stack's own position, so the effect
			// offsets below are measured from the stack.
			ChipStack.transform.parent = chipEffectRoot.transform;

			EffectsManager.GetInstance().CreateAndAttachEffects( "main", "Prefabs/Widgets/StarBurst", chipEffectRoot, new Vector3( 0.0f, 0.0f, 50.0f ) );
			EffectsManager.GetInstance().CreateAndAttachEffects( "main", "Prefabs/Widgets/ShiningStar", chipEffectRoot, new Vector3( 120.0f, 140.0f, -15.0f ) );
			EffectsManager.GetInstance().CreateAndAttachEffects( "main", "Prefabs/Widgets/ShiningStar", chipEffectRoot, new Vector3( -140.0f, 10.0f, -15.0f ) );
			EffectsManager.GetInstance().CreateAndAttachEffects( "main", "Prefabs/Widgets/ShiningStar", chipEffectRoot, new Vector3( 80.0f, -110.0f, -15.0f ) );
			EffectsManager.GetInstance().CreateAndAttachEffects( "main", "Prefabs/Widgets/ChipPurchaseEffect", chipEffectRoot, new Vector3( 0.0f, 0.0f, 0.0f ) );

			// This is the controller whose FlyChipsOff runs during coAnimateOut.
			effect = chipEffectRoot.AddComponent<ChipPurchaseEffectControllerScript>();
			effect.ChipStack = ChipStack;
		}

		base.OnAnimateInComplete();
	}

	protected override IEnumerator coAnimateOut()
	{
		TimeManager.GetInstance().PauseGameTime( false );

		// Scale out + remove chips
		if (bodyTransform != null)
		{
			GoTween tween = Go.to(
				bodyTransform,
				ConfigManager.Config.DIALOG_SCALE_INTERVAL,
				new GoTweenConfig()
					.scale(Vector3.zero)
			);

			tween.setEaseType(GoEaseType.BackIn);

			// The reward effects wait until the body has finished scaling to zero, which uses
			// BackIn easing over DIALOG_SCALE_INTERVAL.
			yield return StartCoroutine(tween.waitForCompletion());
		}

		if( numChips > 0 ) {
			// Play the coins fly off
			if ( effect != null )
				yield return StartCoroutine(effect.FlyChipsOff(true));
		} else if( loyaltyPoints > 0 ) {
			Destroy( chipEffectRoot );
			EffectsManager.GetInstance().CreateLoyaltyChipsWithClaim( LoyaltyIcon.transform.position, ViewManager.GetInstance().GetMainView().AddLoyaltyClaim( loyaltyPoints ) );
		}

		// Fade balance and body alpha
		if( spriteAlphaMask != null ) {
			// The fades last twice the scale interval, for example 0.6 seconds when the interval
			// is 0.3.
			yield return StartCoroutine( SpriteUtils.AlphaTweenTo( spriteAlphaMask, 0.0f, ConfigManager.Config.DIALOG_SCALE_INTERVAL * 2.0f ) );
		}
		if( tk2dSpriteAlphaMask != null ) {
			yield return StartCoroutine( tk2dSpriteUtils.AlphaTweenTo( tk2dSpriteAlphaMask, 0.0f, ConfigManager.Config.DIALOG_SCALE_INTERVAL * 2.0f ) );
		}

		// This is started without a yield, so this coroutine ends while the base animation carries
		// on.
		StartCoroutine( base.coAnimateOut() );
	}

	public void SetNumberChips( decimal numChips ) {
		// The widgets are looked up here as well as in Start, because a setter called right after
		// instantiation runs before Start.
		SetupLinks();

		// The cast truncates, so 1500.9 is shown and animated as 1500 chips.
		this.numChips = (int)numChips;
		LoyaltyText.gameObject.SetActive( false );
		LoyaltyIcon.gameObject.SetActive( false );

		tk2dTextMeshUtils.SetText( ChipsText, NumberFormatter.FormatNumber( this.numChips, NumberFormatter.FORMATTING.SHORT, 2 ) + " " + ConfigManager.Config.CURRENCY_NAME.ToUpper() + "!" );
	}

	public void SetNumberLoyalty( decimal lp ) {
		SetupLinks();

		loyaltyPoints = (int)lp;
		ChipsText.gameObject.SetActive( false );
		ChipStack.gameObject.SetActive( false );

		tk2dTextMeshUtils.SetText( LoyaltyText, NumberFormatter.FormatNumber( loyaltyPoints, NumberFormatter.FORMATTING.SHORT, 2 ) + " Loyalty!" );
	}

  public override void OnOk()
  {
		base.OnOk();

    OnClose(false);
  }

	protected override bool OnBackButtonPressed()
	{
		return true;
	}

	protected override void OnDestroy()
	{
		// This pairs with Start so that IsDialogEffectActive does not stay set after the dialog is
		// gone.
		DialogManager.GetInstance().IsDialogEffectActive = false;
		base.OnDestroy();
	}
}
