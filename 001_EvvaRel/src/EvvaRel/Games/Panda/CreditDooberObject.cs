/*
 * Shows a credit amount and moves it to a given position, then hands the credits to a
 * RollUpTextField. StartAnimation sets the text and stores the values. DoAnimate tweens the label,
 * claims and redeems the amount, and then hides this object.
 */
using UnityEngine;
using System.Collections;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.Panda
{
	public class CreditDooberObject : MonoBehaviour
	{
		protected RollUpTextField		dialogController;
		protected int					creditsToApply;
		protected Vector3				finalPos;
		
		public void StartAnimation(RollUpTextField ctl, int creds, Vector3 pos)
		{
			tk2dTextMesh textMesh = gameObject.GetComponent<tk2dTextMesh>();
			textMesh.text = NumberFormatter.FormatNumber(creds, NumberFormatter.FORMATTING.SHORT, 2);
			dialogController = ctl;
			creditsToApply = creds;
			finalPos = pos;
			StartCoroutine(DoAnimate());
		}
		
		IEnumerator DoAnimate()
		{
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandabonus_tally_up, 0.4f);

			GoTween move = transform.positionTo(0.5f, finalPos, true);
			move.easeType = GoEaseType.CircIn;
			
			// Waits just under the 0.5 s tween, so the claim happens as the label arrives.
			yield return new WaitForSeconds(0.4999f);
			
			// AddClaim returns the id that RedeemRollup takes afterwards; CutOff and the looping
			// chip-count sound start in between.
			long claim = dialogController.AddClaim(creditsToApply);
			dialogController.CutOff();
			SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_generic_chip_count_loop, 0.5f, 0.0f, true, true);

			dialogController.RedeemRollup(claim);
			
			gameObject.SetActive(false);
		}
	}
}
