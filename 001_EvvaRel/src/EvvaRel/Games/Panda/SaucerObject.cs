/*
 * Plays a saucer's animation clips chosen by enum and returns each clip's length so callers can
 * time later steps. Start files each known clip into a fixed slot of an eight-entry list, sets it
 * to play once or loop, and hides the object. PlayAnim turns the object back on when needed. After
 * the intro and each move clip, it queues the matching idle loop.
 */
using UnityEngine;
using System.Collections.Generic;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.Panda
{
	public class SaucerObject : MonoBehaviour
	{
		private const string	INTRO_ANIM_CLIP = "SaucerIntro";
		private const string	IDLEDOWN_ANIM_CLIP = "SaucerDialogIdle";
		private const string	IDLEUP_ANIM_CLIP = "SaucerUpIdle";
		private const string	MOVEUP_ANIM_CLIP = "SaucerMoveUp";
		private const string	MOVEUPAGAIN_ANIM_CLIP = "SaucerMoveUpAgain";
		private const string	MOVEDOWN_ANIM_CLIP = "SaucerMoveDown";
		private const string	IDLEDOWN2_ANIM_CLIP = "SaucerDownIdle";
		private const string	OUTROGATORWINS_ANIM_CLIP = "SaucerOutroGatorWins";
		
		public GameObject drop1;
		public GameObject drop2;
		public GameObject drop3;
		public GameObject drop4;
		public GameObject drop5;
		public GameObject drop6;
		public GameObject drop7;
		
		private Animation					animControl;
		/// <summary>
		/// GetStateForAnim indexes this list by the SaucerAnim value, so the slot numbers in Start
		/// have to match the enum's values.
		/// </summary>
		private IList<AnimationState>		animStateList = new List<AnimationState>();

		// Use this for initialization
		void Start ()
		{
			animControl = GetComponent<Animation>();
			// Eight null placeholders let clips be stored by slot in whatever order the Animation
			// component lists them. A clip that is not found leaves its slot null.
			for (int i = 0; i < 8; i++)
			{
				animStateList.Add(null);
			}
			foreach (AnimationState anim in animControl)
			{
				switch(anim.name)
				{
					case INTRO_ANIM_CLIP:
						animStateList[0] = anim;
						anim.wrapMode = WrapMode.Once;
						break;
					case IDLEDOWN_ANIM_CLIP:
						animStateList[1] = anim;
						anim.wrapMode = WrapMode.Loop;
						break;
					case IDLEUP_ANIM_CLIP:
						// Slots do not follow the order of the constants: move-up is slot 2 and
						// idle-up is slot 3.
						animStateList[3] = anim;
						anim.wrapMode = WrapMode.Loop;
						break;
					case MOVEUP_ANIM_CLIP:
						animStateList[2] = anim;
						anim.wrapMode = WrapMode.Once;
						break;
					case MOVEUPAGAIN_ANIM_CLIP:
						animStateList[4] = anim;
						anim.wrapMode = WrapMode.Once;
						break;
					case MOVEDOWN_ANIM_CLIP:
						animStateList[5] = anim;
						anim.wrapMode = WrapMode.Once;
						break;
					case IDLEDOWN2_ANIM_CLIP:
						animStateList[6] = anim;
						anim.wrapMode = WrapMode.Loop;
						break;
					case OUTROGATORWINS_ANIM_CLIP:
						animStateList[7] = anim;
						anim.wrapMode = WrapMode.Once;
						break;
					default:
						break;
				}
			}

			// The saucer stays hidden after setup until a PlayAnim call activates it.
			gameObject.SetActive(false);
		}
		
		// Update is called once per frame
		void Update ()
		{
		}
		
		/// <summary>
		/// Returns only the requested clip's length, not that of the idle loop queued after it. A
		/// null slot for the requested clip throws when its length is read.
		/// </summary>
		public float PlayAnim(SaucerAnim anim)
		{
			float animLen = 0.0f;
			
			if (!gameObject.activeSelf)
			{
				gameObject.SetActive(true);
			}
			AnimationState animState = GetStateForAnim(anim);
			animLen = animState.length;
			
			// The intro starts at once without blending, and the first down idle is queued to
			// crossfade in when the intro ends.
			if (anim == SaucerAnim.INTRO)
			{
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandabonus_saucer_flyin, 0.5f);

				animControl.Play(animState.name);
				animState = GetStateForAnim(SaucerAnim.IDLEDOWN);
				animControl.CrossFadeQueued(animState.name);
			}
			else if (anim == SaucerAnim.MOVEUP)
			{
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandabonus_saucer_up, 0.5f);

				// Move clips crossfade from whatever is playing, then queue the idle for where
				// they end: the up idle after either move up, the second down idle after moving
				// down.
				animControl.CrossFade(animState.name);
				animState = GetStateForAnim(SaucerAnim.IDLEUP);
				animControl.CrossFadeQueued(animState.name);
			}
			else if (anim == SaucerAnim.MOVEUPAGAIN)
			{
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandabonus_saucer_up, 0.5f);

				animControl.CrossFade(animState.name);
				animState = GetStateForAnim(SaucerAnim.IDLEUP);
				animControl.CrossFadeQueued(animState.name);
			}
			else if (anim == SaucerAnim.MOVEDOWN)
			{
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandabonus_saucer_down, 0.5f);

				animControl.CrossFade(animState.name);
				animState = GetStateForAnim(SaucerAnim.IDLEDOWN2);
				animControl.CrossFadeQueued(animState.name);
			}
			else if (animControl.isPlaying)
			{
				animControl.CrossFade(animState.name);
			}
			else
			{
				animControl.Play(animState.name);
			}
			
			return animLen;
		}
		
		public bool IsAnimPlaying(SaucerAnim anim)
		{
			AnimationState animState = GetStateForAnim(anim);
			// Asks the Animation component by the slot's clip name.
			return animControl.IsPlaying(animState.name);
		}
		
		protected AnimationState GetStateForAnim(SaucerAnim anim)
		{
			return animStateList[(int)anim];
		}
	}
}
