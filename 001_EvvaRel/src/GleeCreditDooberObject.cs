/*
 * Flies a credit label to a given position over half a second, then hands its credits to a roll-up
 * text field and hides itself.
 */
using UnityEngine;
using System.Collections;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class GleeCreditDooberObject : MonoBehaviour 
{
	
	protected RollUpTextField rollupText;
	protected int creditsToApply;
	
	protected Vector3 finalPos;
	
	public void StartAnimation(RollUpTextField ctl, int creds, Vector3 pos)
	{
		tk2dTextMesh label = gameObject.GetComponent<tk2dTextMesh>();	
        label.text = NumberFormatter.FormatNumber(creds, NumberFormatter.FORMATTING.COMMAS_ONLY, 2);
		rollupText = ctl;
		creditsToApply = creds;
		finalPos = pos;
		
		StartCoroutine(DoAnimate());
    }
	
	IEnumerator DoAnimate()
	{	
		GoTween move = this.transform.positionTo( 0.5f, finalPos );
		move.easeType = GoEaseType.CircIn;
		
		
		// Waits just under the tween's duration, so the credits are handed over as the label
		// arrives.
		yield return new WaitForSeconds(0.4999f);
		long claim = rollupText.AddClaim(creditsToApply);
        rollupText.CutOff();
		SoundManager.GetInstance().PlaySoundEffect("main",SoundList.SFX_generic_chip_count_loop,0.5f,0f,true);
		rollupText.RedeemRollup(claim);
		gameObject.SetActive(false);
	}
	
}
