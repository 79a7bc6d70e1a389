namespace EvvaRel.Framework
{
	using System.Collections;
	using DorveRo.Network.Models;
	using UnityEngine;

	/// <summary>
	/// The loyalty meters beside the reels: an accumulator bar (the loyalty prefab's, built by
	/// BaseAccumulator.Initialize) that keeps the banana and fishbowl fill of the player's loyalty
	/// accumulator and opens its tray when a meter rolls over.
	/// </summary>
	public class LoyaltyBarAccumulator : BaseAccumulator
	{
		private const float FILL_SECONDS = 0.5f;

		public decimal BananaFill { get; private set; }
		public decimal FishbowlFill { get; private set; }
		public bool IsLoyaltyAvailable { get; private set; }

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
		/// opens the tray (unless DisableInteraction holds it shut).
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

			if (isLoyaltyAvailable && (accumulator.BananaRolledOver || accumulator.FishbowlRolledOver))
			{
				yield return StartCoroutine(showBar());
			}
		}
	}
}
