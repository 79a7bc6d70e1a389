using UnityEngine;
using System.Collections;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.Garvetra.MaskedBallNights
{
/// <summary>
/// Paytable slider whose cards are hidden until the open animation ends.
/// </summary>
public class MaskedBallNightsPaytable : SliderDialog
{
	public string gameName = string.Empty;
	
	protected override void Awake() //Base.Start will handle slider setup, card
	{
		// Must be set before base.Awake so slider setup uses this card spacing.
		CARD_OFFSET = 1980;
		shouldCreateLeftRightButtons = false; // The left/right buttons work correctly but aren't in sync with their background graphics, so they are not created.
		UpdateSlider();
		base.Awake();
	}
	
	protected override void Start()
	{
		// Initialize all cards as inactive so they don't pop in.
		foreach (GameObject card in cards)
		{
			card.SetActive(false);
		}	
		
		base.Start();
	}
	
	protected override IEnumerator coAnimateIn()
	{
		SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_WindowOpen, 0.5f, 0);
		yield return StartCoroutine(Base_Dialog_coAnimateIn());
	}
	
	public override void OnAnimateInComplete()
	{
		foreach (GameObject card in cards)
		{
			card.SetActive(true);
			// An empty gameName skips SetGame, leaving jackpot cards with their default game.
			if (card.GetComponent<PaytableJackpotCard>() != null && gameName != string.Empty)
			{
				card.GetComponent<PaytableJackpotCard>().SetGame(gameName);
			}
		}
		
		base.OnAnimateInComplete();
	}
	
	public override void OnDeactivated( bool playCloseAnimation )
	{
		SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_WindowClose, 0.5f, 0);
		base.OnDeactivated(playCloseAnimation);
	}
	
	protected override void OnSliderEndDrag( Slider slider, Vector2 dragOffset )
	{
		// Drags under the threshold change no page but still go through UpdateUI.
		if (Mathf.Abs(dragOffset.x) > PAGE_DRAG_THRESHOLD)
		{
			// move backwards
			if (dragOffset.x > 0 && cardIndex > 0)
			{
				// Play previous sound
				cardIndex--;
				pageIndicator.ChangePage(-1);
				
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_WindowPrev, 0.5f, 0);
			}
			// move forwawrds
			else if (dragOffset.x < 0 && cardIndex < (cards.Count - 1))
			{
				// Play next sound
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_WindowNext, 0.5f, 0);
				cardIndex++;
				pageIndicator.ChangePage(1);
			}
		}
		
		UpdateUI(dragOffset);
	}
}
}
