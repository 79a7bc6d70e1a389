/*
 * Makes reward chip stacks fly off one chip at a time. WaitToFlyoff waits half a second, then
 * detaches every child of each stack and adds a ChipStackFly to it with a staggered delay. It
 * tracks the slowest stack's finish time, fades and destroys the alpha sprite over that time, and
 * destroys its own object 0.15 seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdventureFlyEffect : CelebrationEffect
{
	public const float FLYINTERVAL = 0.25f;

	public static AdventureFlyEffect CreateFlyEffect(GameObject parent)
	{
		AdventureFlyEffect effect = parent.AddComponent<AdventureFlyEffect>();
		
		return effect;
	}

	public IEnumerator WaitToFlyoff(List<GameObject> chipStacks, tk2dSprite alpha = null)
	{
		if(chipStacks != null)
		{
			yield return new WaitForSeconds(0.5f);
			
			float totalWorstStackFlyTime = 0;

			foreach(GameObject stack in chipStacks)
			{
				int i = 0;
				int totalStackCount = stack.transform.childCount;
				float randomStartBase = UnityEngine.Random.Range(0f, FLYINTERVAL);
				// Child 0 is taken each time because reparenting removes it from the stack, so the
				// loop ends once the stack is empty.
				while(stack.transform.childCount > 0)
				{
					Transform child = stack.transform.GetChild(0);
					ChipStackFly flyScript = child.gameObject.AddComponent<ChipStackFly>();
					child.parent = transform.parent;
					// With a base of 0.1, the third chip (i = 2) waits 0.1 + 2 × 0.25 = 0.6
					// seconds.
					flyScript.delay = randomStartBase + i * FLYINTERVAL;
					i++;
				}

				// A stack of 4 children with a base of 0.1 needs 0.1 + 4 × 0.25 = 1.1 seconds; the
				// largest such value is kept.
				if(totalWorstStackFlyTime < randomStartBase + (totalStackCount * FLYINTERVAL))
				{
					totalWorstStackFlyTime = randomStartBase + (totalStackCount * FLYINTERVAL);
				}
			}

			if(alpha != null)
			{
				StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(alpha, 0f, totalWorstStackFlyTime));
			}

			if(alpha != null)
			{
				GameObject.Destroy(alpha.gameObject, totalWorstStackFlyTime + 0.15f);
			}
			GameObject.Destroy(this.gameObject, totalWorstStackFlyTime + 0.15f);
		}
	}

	public override IEnumerator EndEffect()
	{
		// Refreshes the chip display before the object is removed.
		EventManager.OnUpdateChipDisplay(true, true);
		yield return null;
		GameObject.Destroy(this.gameObject, 0.15f);
	}
}
