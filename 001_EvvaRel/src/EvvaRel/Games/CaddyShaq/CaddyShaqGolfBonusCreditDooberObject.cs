/*
 * Flying credit label: shows the credits in short format, tweens to a target position, then adds
 * them to a roll-up field and hides itself.
 */
using UnityEngine;
using System.Collections;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.CaddyShaq {
	public class CaddyShaqGolfBonusCreditDooberObject : MonoBehaviour {

	    protected RollUpTextField dialogController;
	    protected long creditsToApply;
	    protected Vector3 finalPos;

	    public CaddyShaqGolfBonusCreditDooberObject()
		{
		}
		
		/// <summary>
		/// ctl is switched to short formatting to match the label.
		/// </summary>
		public void StartAnimation(RollUpTextField ctl, long creds, Vector3 pos)
		{
			tk2dTextMesh textMesh = this.gameObject.GetComponent<tk2dTextMesh>();
			textMesh.text = NumberFormatter.FormatNumber(creds, NumberFormatter.FORMATTING.SHORT, 2);

			this.dialogController = ctl;
			dialogController.FormattingOptions = NumberFormatter.FORMATTING.SHORT;
			this.creditsToApply = creds;
			this.finalPos = pos;
			
			StartCoroutine(DoAnimate());
		}

		/// <summary>
		/// Waits 0.4999 s, just under the 0.5 s tween, before claiming. The claim from AddClaim is
		/// redeemed after CutOff.
		/// </summary>
		private IEnumerator DoAnimate()
		{
			GoTween move = transform.positionTo(0.5f, finalPos, false);
			move.easeType = GoEaseType.QuintOut;
			yield return new WaitForSeconds(0.4999f);
			long claim = this.dialogController.AddClaim(creditsToApply);
			dialogController.CutOff();
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_totalWin_meter, 0.5f, 0f);
			dialogController.RedeemRollup(claim);
			this.gameObject.SetActive(false);
		}
	}
}
