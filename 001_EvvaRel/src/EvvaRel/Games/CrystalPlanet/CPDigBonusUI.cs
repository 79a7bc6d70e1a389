/*
 * Shows dig bonus progress: a sparkle bar, the number of picks left, and running totals of chips
 * and free spins. Initialize must run first, because it finds the child objects by path and sets
 * the starting values. After that, updateUI counts down one pick per call and slides the bar.
 * AddChips and AddFreeSpins change their totals only after a 3.2 second delay, and chips count up
 * over 1.5 seconds.
 */
using UnityEngine;
using System.Collections.Generic;

namespace EvvaRel.Games.CrystalPlanet
{
	public class CPDigBonusUI : MonoBehaviour
	{
		public int MaxNumber = 0;
		public int CurrentNumber = 10;

		private Transform Mask; 
		public GameObject ChipsEarned;
		public GameObject FreeSpinsEarned;

		private long ChipsNum=0;
		private int FreeSpinsNum=0;

		private tk2dTextMesh CurrentNumberText;

		public void Initialize(int ExistingPicks, int MaxPicks, long ExistingChips, int ExistingFreeSpins)
		{
			this.CurrentNumber = ExistingPicks;
			this.MaxNumber = MaxPicks;

			this.Mask = this.transform.Find ("Background/Bar/Fill/Mask/Sparkle");
			this.CurrentNumberText = this.transform.Find ("Background/OutOf/CurrentNumber").GetComponent<tk2dTextMesh> ();

			this.ChipsEarned = this.transform.Find ("ChipsEarned/Number").gameObject;
			this.FreeSpinsEarned = this.transform.Find ("FreeSpinsEarned/Number").gameObject;

			this.CurrentNumberText.text = CurrentNumber.ToString ();
			this.CurrentNumberText.Commit ();

			// Gives the fraction of picks used. For example, with Max 10 and Current 7, move is
			// 0.3 and the mask slides to x 108 over one second. With MaxPicks 0, the float
			// division yields NaN or infinity rather than throwing.
			float move = (float)(MaxNumber-CurrentNumber)/MaxNumber;

			this.Mask.localPositionTo(1.0f, new Vector3(360*move,0f,0f));

			AddChips (ExistingChips);
			AddFreeSpins (ExistingFreeSpins);


		}
		
		public void updateUI()
		{
			// There is no lower bound, so calls past zero show negative counts and push move above
			// 1.
			this.CurrentNumber--;
			float move = (float)(MaxNumber-CurrentNumber)/MaxNumber;

			this.CurrentNumberText.text = CurrentNumber.ToString ();
			this.CurrentNumberText.Commit ();
			this.Mask.localPositionTo(1.0f, new Vector3(360*move,0f,0f));
		}

		public void AddChips(long chips)
		{
			tk2dTextMesh textMesh = ChipsEarned.GetComponent<tk2dTextMesh>();
			// The count-up starts from the previous ChipsNum, and ChipsNum is raised at once, so a
			// second call made before the first animation ends starts from the new total.
			StartCoroutine(IncrementWinnings(textMesh.gameObject, this.ChipsNum, this.ChipsNum + chips, 1.5f));
			this.ChipsNum += chips;

		}

		public void AddFreeSpins(int freeSpins)
		{
			int fsNum = freeSpins;
			// The total is accumulated inside IncrementFreeSpins, after its delay.
			StartCoroutine(IncrementFreeSpins(fsNum));

		}		

		private System.Collections.IEnumerator IncrementWinnings(GameObject obj, long oldTotal, long newValue, float time = 1.5f)
		{
			yield return new WaitForSeconds(3.2f);

			long growingTotal = oldTotal;

			float timeElapsed = 0;

			while (timeElapsed < time)
			{
				timeElapsed += Time.deltaTime;
				// Mathf.Lerp clamps progress at 1 but works in float, which loses precision above
				// about 16.7 million. The exact newValue is therefore written once the loop ends.
				growingTotal = (long)Mathf.Lerp (oldTotal, newValue, timeElapsed / time);

				SetText(obj, NumberFormatter.FormatNumber(growingTotal, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2));

				LimitScaleToFit(obj, growingTotal);

				yield return null;
			}

			SetText(obj, NumberFormatter.FormatNumber(newValue, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2));
			LimitScaleToFit(obj, newValue);

		}

		private System.Collections.IEnumerator IncrementFreeSpins(int fs)
		{
			yield return new WaitForSeconds(3.2f);
			tk2dTextMesh textMesh = FreeSpinsEarned.GetComponent<tk2dTextMesh>();
			this.FreeSpinsNum += fs;
			textMesh.text = this.FreeSpinsNum.ToString();
			textMesh.Commit();
		}

		private void SetText(GameObject prefab, string msg)
		{	
			tk2dTextMesh obj = prefab.GetComponent<tk2dTextMesh>();
			obj.maxChars = 20;
			tk2dTextMeshUtils.SetText(obj, msg);
		}

		private void LimitScaleToFit(GameObject prefab, long number)
		{
			// A number of 10,000,000 or more scales to 1.1, one of 1,000,000 or more to 1.2, and
			// one of 100,000 or more to 1.3. For example, 2,500,000 gets 1.2, and values below
			// 100,000 leave the scale unchanged.
			long largeNum = 10000000;
			long mediumNum = 1000000;
			long smallNum = 100000;

			tk2dTextMesh obj = prefab.GetComponent<tk2dTextMesh>();

			if (number >= largeNum)
			{
				obj.scale = new Vector3(1.1f, 1.1f, 1);
				obj.Commit();
			}
			else if (number >= mediumNum)
			{
				obj.scale = new Vector3(1.2f, 1.2f, 1);
				obj.Commit();
			}
			else if (number >= smallNum)
			{
				obj.scale = new Vector3(1.3f, 1.3f, 1);
				obj.Commit();
			}					
		}
	}
}
