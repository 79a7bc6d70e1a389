/*
 * Sets up the Lotus Land paytable as a slider dialog of swipeable cards. Awake sets the card
 * offset and game name and disables left/right buttons before the base Awake runs. Start keeps the
 * cards inactive until the open animation completes; OnAnimateInComplete then activates them and
 * hands the game name to jackpot cards. Opening, closing and page changes play window sounds from
 * the common bundle.
 */
using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.Garvetra.LotusLand
{
	public class LotusLandPaytable : SliderDialog {

		public string gameName;

		protected override void Awake() {
			// Assigned before base.Awake so the base setup runs with these values.
			CARD_OFFSET = 1980f;
			gameName = "Lotusland";
			shouldCreateLeftRightButtons = false;
			UpdateSlider();
			base.Awake();
		}

		protected override void Start() {
			// de-activating the cards until the open animation is finished
			// since the J card will run to the server for the jackpot values and we don't need to retrieve that for every card
			foreach (GameObject card in cards) {
				card.SetActive(false);
			}

			if (storedCloseDelegate != null) {
				SetOnCloseButtonPressedEvent(storedCloseDelegate);
			}

			// The mask fades to zero alpha both when it should not show and when the dialog
			// animates in.
			if (!shouldShowAlphaMask || shouldAnimateIn) {
				if (spriteAlphaMask != null) {
					SpriteUtils.AlphaTo(spriteAlphaMask, 0);
				}
				if (tk2dSpriteAlphaMask != null) {
					tk2dSpriteUtils.AlphaTo(tk2dSpriteAlphaMask, 0);
				}
			}

			// Animating in starts from zero body scale; otherwise layers are set and
			// OnAnimateInComplete is called at once, so cards still get activated.
			if(shouldAnimateIn) {
				if (bodyTransform != null) {
					bodyTransform.localScale = Vector3.zero;
				}

				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"),
					SoundList.garvetra_WindowOpen);
				StartCoroutine(coAnimateIn());
			}
			else {
				SetLayerForDialogItems(gameObject);
				OnAnimateInComplete();
			}
		}

		public override void OnAnimateInComplete() {
			foreach (GameObject card in cards) {
				card.SetActive(true);
				// SetGame is called only on cards carrying a PaytableJackpotCard, and only after
				// the card is activated.
				if(card.GetComponent<PaytableJackpotCard>() != null)
				{
					card.GetComponent<PaytableJackpotCard>().SetGame(gameName);
				}
			}
			
			base.OnAnimateInComplete();
		}

		public override void OnDeactivated(bool playCloseAnimation)
		{
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"),
				SoundList.garvetra_WindowClose);
			base.OnDeactivated(playCloseAnimation);
		}

		protected override void OnSliderEndDrag(Slider slider, Vector2 dragOffset) {
			// A drag no longer than the threshold changes no page. At the first or last card a
			// drag toward the edge also changes nothing, and no sound plays.
			if (Mathf.Abs(dragOffset.x) > PAGE_DRAG_THRESHOLD) {
				// Dragged to the right, Go to Previous Page
				if (dragOffset.x > 0 && cardIndex > 0) {
					cardIndex--;
					pageIndicator.ChangePage(-1);
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), 
					SoundList.garvetra_WindowPrev);
				}
				// Dragged to the left, Go to Next Page
				else if (dragOffset.x < 0 && cardIndex < cards.Count - 1) {
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), 
					SoundList.garvetra_WindowNext);
					cardIndex++;
					pageIndicator.ChangePage(1);
				}
			}

			// Called for every drag end, whether or not cardIndex changed.
			UpdateUI(dragOffset);
		}
	}
}
