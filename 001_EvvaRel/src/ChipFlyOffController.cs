/*
 * Shows a chip reward amount. StartFlyOff gives each chip in ChipStack a ChipStackFly with
 * staggered delays and a share of Amount. It then fades the text and destroys this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChipFlyOffController : MonoBehaviour 
{
	public long Amount;
	public tk2dTextMesh RewardText;
	public List<GameObject> ChipStack = new List<GameObject>();
	public float ChipFlyInterval = 0.15f;
	
	public void SetChipAmount(long amount)
	{
		Amount = amount;
		tk2dTextMeshUtils.SetText(RewardText, Amount.ToString() + " Chips");
	}
	
	public void StartFlyOff()
	{
		StartCoroutine(coStartFlyOff());
	}
	
	public IEnumerator coStartFlyOff()
	{
		if(ChipStack!=null)
		{
			int i=0;
			long remainder = Amount;
			
			foreach(GameObject chip in ChipStack)
			{
				Transform child = chip.transform;
				ChipStackFly flyScript = child.gameObject.AddComponent<ChipStackFly>();
				flyScript.delay = i*ChipFlyInterval;
				i++;
				
				// Each chip gets an even share, and the last one also takes the leftover: Amount
				// 10 over 3 chips gives 3, 3 and 3+1=4.
				long amountToUpdate = Amount/ChipStack.Count;
				remainder -= amountToUpdate;
				
				if(i== ChipStack.Count)
				{
					amountToUpdate += remainder;
				}
				
				flyScript.Amount = amountToUpdate;				
			}
			//Fade out chip amount
			tk2dSpriteUtils.AlphaTweenTo(RewardText, 0, (3*ChipFlyInterval + 0.3f)*1.35f);
		
			// Waits three fly intervals plus 0.3 seconds, then schedules its own destruction 0.25
			// seconds later.
			yield return new WaitForSeconds(3*ChipFlyInterval + 0.3f);
		}
		
		Destroy(gameObject, 0.25f);
	}
}
