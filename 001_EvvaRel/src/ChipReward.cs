/*
 * Chip gift-box reward. The static coroutines load the ChipReward prefab from the
 * "dailybonuschest" bundle, instantiate it and attach it to a GiftBox, as either a real reward or
 * a fake one. Once the base doober animation has run, coDooberReward spreads the chip amount over
 * the chips in ChipStack, flying each one with a ChipStackFly that starts after a staggered delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChipReward : GiftBoxReward
{
	public List<GameObject> ChipStack = new List<GameObject>();

	public static IEnumerator CreateFakeReward(GiftBox owner, int amount)
	{
		// Get Chip ChipReward
		GameObject rewardGO = null;
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
				"dailybonuschest",
				"Prefabs/ChipReward",
				(GameObject prefab) =>
				{
					rewardGO = GameObject.Instantiate<GameObject>(prefab);
				});

		ChipReward reward = rewardGO.GetComponent<ChipReward>();
		reward.Owner = owner;
		// The fake reward holds 10 whatever amount is passed in. Its label is set and then
		// cleared, so it ends up showing no text.
		reward.GiftAmount = 10;
		owner.AddFakeReward(reward);
		reward.RewardText.SetText(amount.ToString() + " Chips");
		reward.RewardText.SetText(string.Empty);
	}

	public static IEnumerator CreateChipReward(GiftBox owner, int amount)
	{
		// Get Chip ChipReward
		GameObject rewardGO = null;
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
				"dailybonuschest",
				"Prefabs/ChipReward",
				(GameObject prefab) =>
				{
					rewardGO = GameObject.Instantiate<GameObject>(prefab);
				});

		ChipReward reward = rewardGO.GetComponent<ChipReward>();
		reward.Owner = owner;
		reward.GiftAmount = amount;
		owner.InitializeWithReward(reward);
		reward.RewardText.SetText(amount.ToString() + " Chips");
	}

	protected override IEnumerator coDooberReward()
	{
		yield return StartCoroutine(Base_coDooberReward());
		float FLYINTERVAL = 0.15f;
		if (ChipStack != null)
		{
			int i = 0;
			int remainder = GiftAmount;
			foreach (GameObject chip in ChipStack)
			{
				Transform child = chip.transform;
				ChipStackFly flyScript = child.gameObject.AddComponent<ChipStackFly>();
				flyScript.delay = i * FLYINTERVAL;
				i++;
				// Integer split with the leftover added to the last chip. For example, 100 over 3
				// chips gives 33, 33 and 34, with delays of 0, 0.15 and 0.3 s.
				int amountToUpdate = GiftAmount / ChipStack.Count;
				remainder -= amountToUpdate;

				if (i == ChipStack.Count)
				{
					amountToUpdate += remainder;
				}

				flyScript.Amount = amountToUpdate;
			}
			// Waits a fixed 0.75 s, whatever the chip count.
			yield return new WaitForSeconds(3 * FLYINTERVAL + 0.3f);
		}
	}
}
