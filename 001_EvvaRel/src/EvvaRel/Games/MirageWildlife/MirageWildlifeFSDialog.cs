/*
 * Pick dialog for this game's free-spin choice. A tap on one of three buttons locks input and
 * plays that pick's sound. It then runs an exit animation that ends by passing the picked position
 * to FreeSpinController. pickPosition carries that position from Selected into coAnimateOut.
 */
using UnityEngine;
using System.Collections;
using EvvaRel.Framework;
using DorveRo.Network.Models.Games.MirageWildlife;
using EvvaRel.Audio;

namespace EvvaRel.Games.MirageWildlife
{
	public class MirageWildlifeFSDialog : FSChoiceDialog
	{
		public Animator[] animators;
		protected int pickPosition = 0;
		public float AnimatorTiming = 2f;
		
		override public string GameMessage
		{
			get
			{
				return string.Empty;
			}
		}
		
		protected override void Start()
		{
			// Timings are set before base.Start runs.
			AnimateInTiming = 0.8f;
			AnimateOutTiming = 1.0f;
			SoundManager.GetInstance().PlaySoundEffect(GameBundle, SoundList.MirageWildLife_pick_popOn, 0.5f, 0.0f, false, true, null, null);
			base.Start();
		}
		
			
	
		protected override IEnumerator coAnimateOut()
		{
			// Game time resumes first. If that index exists, the picked animator then plays for
			// AnimatorTiming seconds before the body slides 1000 units up.
			TimeManager.GetInstance().PauseGameTime(false);
			
			if (animators != null && animators.Length > 0 && pickPosition < animators.Length)
			{
				animators[pickPosition].enabled = true;
				yield return new WaitForSeconds(AnimatorTiming);
			}
			
			// Move the dialog offscreen
			if (bodyTransform != null)
			{
				GoTween tween = bodyTransform.localPositionTo(AnimateOutTiming, new Vector3(0.0f, 1000.0f, 0), false);
				tween.easeType = GoEaseType.BackIn;
				yield return StartCoroutine(tween.waitForCompletion());
			}
			
			// ContinueFS is called only after both animations finish.
			FreeSpinController.ContinueFS(pickPosition);
			OnAnimateOutComplete();
		}		
		
		public override string GameBundle
		{
			get
			{
				return ConfigManager.Config.GetBundleForGame("MirageWildlife");
			}
		}
		
		public override SoundList PickSound(int pick)
		{
			switch (pick)
			{
			// Sound order is reversed: position 0 plays pick_3 and position 2 plays pick_1.
			case 0: return SoundList.MirageWildLife_pick_3;
			case 1: return SoundList.MirageWildLife_pick_2;
			case 2: return SoundList.MirageWildLife_pick_1;
			default:
				return base.PickSound(pick);
			}
		}
		
		override protected Vector3 ShroudOffset
		{
			get
			{
				return Vector3.forward * 60.0f;
			}
		}
		
		override public void Selected(object source)
		{
			// allowInput drops to false on the first pick, so repeated taps are ignored.
			if (!this.allowInput)
			{
				return;
			}
			this.allowInput = false;
			
			// Disables the buttons named Body/1 to Body/3.
			for (int i = 1; i < 4; i++)
			{
				GameObject btn = transform.FindChild("Body/" + i).gameObject;
				btn.GetComponent<ScalingButton>().SetButtonEnabled(false);
			}
			
			FSChoiceInfo info = null;
			if (source is GameObject)
			{
				info = (source as GameObject).GetComponent<FSChoiceInfo>();
			}
			
			// Without an FSChoiceInfo on the source, position 0 is used and ContinueFS is called
			// directly, skipping the exit animation.
			if (info)
			{
				SoundManager.GetInstance().PlaySoundEffect(GameBundle, PickSound(info.position), 0.5f, 0.0f, false, true, null, null);
				pickPosition = info.position;
				StartCoroutine(coAnimateOut());	
			}
			else
			{
				SoundManager.GetInstance().PlaySoundEffect(GameBundle, PickSound(0), 0.5f, 0.0f, false, true, null, null);
				FreeSpinController.ContinueFS(0);
			}
		}
	}
}
