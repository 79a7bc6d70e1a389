namespace EvvaRel.Framework
{
	using System.Collections;
	using DorveRo.Network.Models;
	using UnityEngine;

	/// <summary>
	/// The loyalty meters beside the reels: shows the banana and fishbowl fill of the player's
	/// loyalty accumulator and opens its tray when a meter rolls over.
	/// </summary>
	public class LoyaltyBarAccumulator : MonoBehaviour
	{
		private const float FILL_SECONDS = 0.5f;

		public decimal BananaFill { get; private set; }
		public decimal FishbowlFill { get; private set; }
		public bool IsLoyaltyAvailable { get; private set; }
		public bool IsTrayOpen { get; private set; }

		/// <summary>
		/// While set, a rolled-over meter does not open the tray.
		/// </summary>
		public bool IsInteractionDisabled { get; private set; }

		public void Setup(LoyaltyAccumulator accumulator, bool isLoyaltyAvailable)
		{
			IsLoyaltyAvailable = isLoyaltyAvailable;
			if (accumulator != null)
			{
				BananaFill = accumulator.BananaFillPercent;
				FishbowlFill = accumulator.FishbowlFillPercent;
			}
		}

		/// <summary>
		/// Moves both meters to the accumulator's fill over a short time; a meter that rolled over
		/// opens the tray.
		/// </summary>
		public IEnumerator HandleLoyaltyAccumulation(LoyaltyAccumulator accumulator, bool isLoyaltyAvailable)
		{
			IsLoyaltyAvailable = isLoyaltyAvailable;
			if (accumulator == null)
			{
				yield break;
			}

			decimal bananaFrom = BananaFill;
			decimal fishbowlFrom = FishbowlFill;
			for (float t = 0f; t < FILL_SECONDS; t += Time.deltaTime)
			{
				decimal step = (decimal)(t / FILL_SECONDS);
				BananaFill = bananaFrom + (accumulator.BananaFillPercent - bananaFrom) * step;
				FishbowlFill = fishbowlFrom + (accumulator.FishbowlFillPercent - fishbowlFrom) * step;
				yield return null;
			}
			BananaFill = accumulator.BananaFillPercent;
			FishbowlFill = accumulator.FishbowlFillPercent;

			if (isLoyaltyAvailable && !IsInteractionDisabled && (accumulator.BananaRolledOver || accumulator.FishbowlRolledOver))
			{
				IsTrayOpen = true;
			}
		}

		public void DisableInteraction(bool disable)
		{
			IsInteractionDisabled = disable;
		}

		public void CloseTray()
		{
			IsTrayOpen = false;
		}
	}
}
