/*
 * Paytable dialog of card pages that keeps its cards hidden until the open animation completes,
 * then shows them and passes the game name to any jackpot card. Window open, close and page-change
 * sounds from the CommonGarvetra bundle accompany these steps. A horizontal drag beyond the
 * threshold moves one page, clamped at the first and last card.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.Garvetra.LionFestival
{
	public class LionFestivalPaytable : SliderDialog
	{
		public string gameName;

		protected override void Awake()
		{
			CARD_OFFSET = 1980f;
			gameName = "LionFestival";
			shouldCreateLeftRightButtons = false;
			UpdateSlider();
			base.Awake();
		}

		protected override void Start()
		{
			foreach (GameObject card in cards)
			{
				card.SetActive(false);
			}
			base.Start();
		}

		protected override IEnumerator coAnimateIn()
		{
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_WindowOpen, 0.5f);
			yield return StartCoroutine(base.coAnimateIn());
		}

		public override void OnAnimateInComplete()
		{
			foreach (GameObject card in cards)
			{
				card.SetActive(true);
				if (card.GetComponent<PaytableJackpotCard>() != null)
				{
					card.GetComponent<PaytableJackpotCard>().SetGame(gameName);
				}
			}
			base.OnAnimateInComplete();
		}

		public override void OnDeactivated(bool playCloseAnimation)
		{
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_WindowClose, 0.5f);
			base.OnDeactivated(playCloseAnimation);
		}

		protected override void OnSliderEndDrag(Slider slider, Vector2 dragOffset)
		{
			if (Mathf.Abs(dragOffset.x) > PAGE_DRAG_THRESHOLD)
			{
				// A positive x drag goes back a page and a negative one goes forward; UpdateUI
				// still runs when the drag is too short or already at an end, with cardIndex
				// unchanged.
				if (dragOffset.x > 0f && cardIndex > 0)
				{
					cardIndex--;
					pageIndicator.ChangePage(-1);
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_WindowPrev, 0.5f);
				}
				else if (dragOffset.x < 0f && cardIndex < cards.Count - 1)
				{
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_WindowNext, 0.5f);
					cardIndex++;
					pageIndicator.ChangePage(1);
				}
			}
			UpdateUI(dragOffset);
		}
	}
}
