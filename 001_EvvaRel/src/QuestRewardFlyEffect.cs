using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestRewardFlyEffect : CelebrationEffect
{
	/// <summary>
	/// Seconds between successive chip fly-offs within one stack.
	/// </summary>
	public const float FLYINTERVAL = 0.25f;
	
	public static QuestRewardFlyEffect CreateQuestRewardFlyEffect(GameObject parent)
	{
		// Create a new effect object
		QuestRewardFlyEffect questrewardflyeffect = 
            parent.AddComponent<QuestRewardFlyEffect>();	
		return questrewardflyeffect;	
	}
	
	public IEnumerator WaitToFlyoff(List<GameObject> chipStacks, tk2dSprite alpha = null)
	{
		if(chipStacks != null)
		{
			// this is all purely for performance - not needed if people play reasonably :)
			// basically, we want there to be a short delay between the fly-offs of the stacks, 
			// but if we're playing all of them (seems unlikely) we want to cut back on the delay
			// so that all the animations are complete by the time we're done
			yield return new WaitForSeconds(0.5f);
			float totalWorstStackFlyTime = 0.0f;
			foreach(GameObject stack in chipStacks)
			{
				int i = 0;
				int totalStackCount = stack.transform.childCount;
				// A random start offset per stack keeps stacks from launching in lockstep.
				float randomStartBase = Random.Range(0,FLYINTERVAL);
				// Children are detached one at a time, so always taking index 0 walks the whole
				// stack.
				while(stack.transform.childCount > 0)
				{
					var child = stack.transform.GetChild(0);
					var flyScript = child.gameObject.AddComponent<ChipStackFly>();
					child.parent = transform.parent;

					
					// Delays step by the interval; e.g. base 0.1 gives 0.1, 0.35, 0.6 for three
					// chips.
					flyScript.delay = randomStartBase + (i * FLYINTERVAL);
					i++;
				}
				// Tracks the slowest stack so the fade and cleanup wait for the last chip; e.g.
				// base 0.1 with 4 chips gives 1.1 s.
				if(totalWorstStackFlyTime < ((randomStartBase) + (totalStackCount * FLYINTERVAL)))
				{
					totalWorstStackFlyTime = ((randomStartBase) + (totalStackCount * FLYINTERVAL));					
				}
			}
		    if(alpha != null)
		    StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(alpha, 0.0f, totalWorstStackFlyTime));

            if (alpha != null)
            Destroy(alpha.gameObject, totalWorstStackFlyTime + 0.15f);
			// An extra 0.15 s past the last chip's start before the effect object is destroyed.
			Destroy(gameObject, totalWorstStackFlyTime + 0.15f);
		}
	}
	
	public override IEnumerator EndEffect()
	{
        // send a message to NOT grab any values from the player because we're still playing the animation!
        EventManager.OnUpdateChipDisplay(true, true);

		yield return null;
        // The short delay gives the chip display update time to run before the object goes.
        Destroy(gameObject, 0.15f);
	}
}
