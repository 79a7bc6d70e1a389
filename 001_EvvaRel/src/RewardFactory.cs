using UnityEngine;
using System.Collections;
using DorveRo.Network;

public class RewardFactory : MonoBehaviour
{
	/// <summary>
	/// The factory function that instantiates, assigns and registers
	/// new rewards every time one is received from the reward box server-
	/// side call.
	/// </summary>
	/// <returns>The reward.</returns>
	/// <param name="owner">The owning gift box object for the reward instance.</param>
	/// <param name="type">The reward type received from the reward box server call.</param>
	/// <param name="amount">The amount of the reward that should be received.</param>
	public virtual IEnumerator CreateReward(GiftBox owner, AwardType type, int amount)
	{
		// Each case waits for the reward prefab to load and register with the owner before
		// CreateReward finishes.
		switch (type)
		{
			case AwardType.Credits:
				yield return owner.StartCoroutine(ChipReward.CreateChipReward(owner, amount));
				break;
			case AwardType.DoubleXP:
				yield return owner.StartCoroutine(DoubleXPReward.CreateDoubleXPReward(owner, amount));
				break;
			case AwardType.Loyalty:
				yield return owner.StartCoroutine(LPReward.CreateLPReward(owner, amount));
				break;
			// Random and unlisted types create no reward, so the owner gets nothing registered for
			// them.
			case AwardType.Random:
				yield return null;
				break;
			default:
				break;
		}
	}
}
