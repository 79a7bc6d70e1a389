/*
 * After a pause, hands each chip under ChipStack a ChipStackFly toward the HUD. It then waits,
 * destroys itself and invokes the completion callback.
 */
using UnityEngine;
using System.Collections;

public class ChipPurchaseEffectControllerScript : MonoBehaviour
{
	private const float FLYOFF_PAUSE_DELAY = 0.5f;
	private const float FLYOFF_CHIP_DELAY_BASE = 0.9f;
	private const float FLYOFF_CHIP_DELAY_FACTOR = 0.3f;

	public GameObject ChipStack;

	public IEnumerator FlyChipsOff(bool sendChipsToHUD = true, System.Action flyChipsOffComplete = null)
	{
		yield return null;

		if (ChipStack != null)
		{
			yield return new WaitForSeconds(FLYOFF_PAUSE_DELAY);
			if (sendChipsToHUD)
			{
				int i = 0;
				// Moving the first child out to this object's parent removes it from ChipStack,
				// which ends the loop once the stack is empty.
				while (ChipStack.transform.childCount > 0)
				{
					var chip = ChipStack.transform.GetChild(0);
					var flyScript = chip.gameObject.AddComponent<ChipStackFly>();
					ChipStack.transform.GetChild(0).parent = transform.parent;
					// Delays count down by 0.3: 0.9, 0.6, 0.3, 0, then negative values, which make
					// a chip start moving immediately.
					flyScript.delay = FLYOFF_CHIP_DELAY_BASE - i*FLYOFF_CHIP_DELAY_FACTOR;
					i++;
				}
			}
		}

		yield return new WaitForSeconds(1.2f);
		Destroy(gameObject);
		if (flyChipsOffComplete != null)
		{
			flyChipsOffComplete();
		}
	}
}
