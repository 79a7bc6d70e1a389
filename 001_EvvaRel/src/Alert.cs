using System.Collections;
using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class Alert : Dialog
{
	#region implemented abstract members of Dialog	

	protected override IEnumerator coAnimateIn()
	{
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_ui_coin_rollover, 0.5f, 0f, false, true);

		// Alerts dont have multiple views yet, so I didnt
		// feel the need to handle things in a nicer way.
		// Worst case, const out an AlertViewController and
		// have that drive the setting of layers.
		SetLayerForDialogItems(gameObject);

		EventManager.OnAlertOpened(this);

		if (shouldModifyTime)
		{
			TimeManager.GetInstance().PauseGameTime();
		}
		if (shouldShowAlphaMask)
		{
			if(spriteAlphaMask != null)
			{
				// Mask fades run alongside the scale tween and are not awaited. Only the scale
				// tween decides when animate-in completes.
				StartCoroutine(SpriteUtils.AlphaTweenTo(spriteAlphaMask, 1f, ConfigManager.Config.DIALOG_SCALE_INTERVAL));
			}
			if(tk2dSpriteAlphaMask != null)
			{
				StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(tk2dSpriteAlphaMask, 1f, ConfigManager.Config.DIALOG_SCALE_INTERVAL));
			}
		}
		// Without a body transform, animate-in completes at once with no delay.
		if (bodyTransform != null)
		{
			var tween = bodyTransform.scaleTo(ConfigManager.Config.DIALOG_SCALE_INTERVAL, Vector3.one);
			tween.easeType = GoEaseType.BackOut;
			EffectsManager.GetInstance().ForceTweenPlay(tween);
			yield return StartCoroutine(tween.waitForCompletion());					
		}		
			
		OnAnimateInComplete();
	}

	protected override IEnumerator coAnimateOut()
	{
		if (shouldModifyTime)
		{
			TimeManager.GetInstance().PauseGameTime(false);
		}
		if (shouldHideAlphaMask)
		{
			if (spriteAlphaMask != null)
			{
				StartCoroutine(SpriteUtils.AlphaTweenTo(spriteAlphaMask, 0f, ConfigManager.Config.DIALOG_SCALE_INTERVAL));
			}
			if (tk2dSpriteAlphaMask != null)
			{
				StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(tk2dSpriteAlphaMask, 0f, ConfigManager.Config.DIALOG_SCALE_INTERVAL));
			}
			// This is just to ensure we have some sort of delay despite not having anything in the loop yet.
			if (bodyTransform == null)
			{
				yield return new WaitForSeconds(ConfigManager.Config.DIALOG_SCALE_INTERVAL);
			}
		}
		if (bodyTransform != null)
		{
			var tween = bodyTransform.scaleTo(ConfigManager.Config.DIALOG_SCALE_INTERVAL, Vector3.zero);
			tween.easeType = GoEaseType.BackIn;
			EffectsManager.GetInstance().ForceTweenPlay(tween);

			yield return StartCoroutine(tween.waitForCompletion());
		}

		// The closed event is raised only after the shrink finishes, so listeners see the alert
		// fully gone.
		EventManager.OnAlertClosed(this);

		OnAnimateOutComplete();
	}

	public override void OnOk()
	{
		// The alert is dismissed first, then the optional callback runs with this alert.
		AlertManager.GetInstance().DismissAlert();

		if (okCallback != null)
		{
			okCallback(this);
		}
	}

	public override void OnCancel()
	{
		AlertManager.GetInstance().DismissAlert();

		if (cancelCallback != null)
		{
			cancelCallback(this);
		}
	}

	protected override bool OnBackButtonPressed()
	{
		return false;
	}
	#endregion
}
