/*
 * Paytable dialog paged by horizontal drags, with sounds on open, close and each page change.
 * Cards stay hidden from Start until the open animation finishes; then they are shown, and any
 * jackpot card is given the game name.
 */
using UnityEngine;
using System.Collections;
using EvvaRel.Audio;

namespace EvvaRel.Games.Garvetra.ChinaMystery
{
	public class ChinaMysteryPaytable : SliderDialog
	{
		public string gameName;

		protected override void Awake()
		{
			// These are set before base.Awake runs, so the base dialog starts with these values.
			CARD_OFFSET = 1980;
			gameName = "Chinamystery";
			shouldCreateLeftRightButtons = false;
			UpdateSlider();
			base.Awake();
		}

		protected override void Start()
		{
			foreach(GameObject card in cards)
			{
				card.SetActive(false);
			}
			base.Start();
		}

		protected override IEnumerator coAnimateIn()
		{
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"), EvvaRel.Framework.SoundList.chinamystery_WindowOpen,0.5f);
			yield return StartCoroutine(Base_Dialog_coAnimateIn());
		}

		public override void OnAnimateInComplete()
		{
			foreach(GameObject card in cards)
			{
				card.SetActive(true);
				if(card.GetComponent<PaytableJackpotCard>()!=null)
				{
					card.GetComponent<PaytableJackpotCard>().SetGame(gameName);
				}
			}
			base.OnAnimateInComplete();
		}

		public override void OnDeactivated(bool playCloseAnimation)
		{
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"), EvvaRel.Framework.SoundList.chinamystery_WindowClose,0.5f);
			base.OnDeactivated(playCloseAnimation);
		}

		protected override void OnSliderEndDrag(Slider slider, Vector2 dragOffset)
		{
			// A drag at or under the threshold changes no page. Positive x steps back and negative
			// x steps forward, each only while a card remains in that direction.
			if (Mathf.Abs(dragOffset.x) > PAGE_DRAG_THRESHOLD)
			{
				if(dragOffset.x>0 && cardIndex>0)
				{
					cardIndex--;
					pageIndicator.ChangePage(-1);
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"),  EvvaRel.Framework.SoundList.chinamystery_WindowPrev,0.5f);
				}
				else if(dragOffset.x<0 && cardIndex<(cards.Count-1))
				{
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"),  EvvaRel.Framework.SoundList.chinamystery_WindowNext,0.5f);
					cardIndex++;
					pageIndicator.ChangePage(1);
				}

			}
				
			// This runs for every drag end, including drags that changed no page.
			UpdateUI(dragOffset);
		}
	}
}
