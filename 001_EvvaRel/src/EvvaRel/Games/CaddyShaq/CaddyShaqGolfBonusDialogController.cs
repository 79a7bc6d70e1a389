/*
 * Drives the bonus round's on-screen course meter and its end-of-round scorecard dialog. Start
 * picks up the sibling course, game, ball and subview components; SetCourseMeter must then run
 * before any meter method, because they all read courseMeter or the children it caches. AddToTotal
 * credits winnings by flying a clone of the doober template from above the ball to the meter, and
 * the doober drives the total rollup. ShowOutroDialog loads the scorecard, fills it through
 * SetScorecardData, then plays DoOutroDialogCoreography, which reveals scores one at a time and
 * enables the OK button that OnOutroOK handles.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.CaddyShaq
{
public class CaddyShaqGolfBonusDialogController : MonoBehaviour
{
	/// <summary>
	/// Meter instance under the subview's upper-center anchor; its parent also receives every
	/// credit doober, and its children named Hole, Par, TotalNumber, Ball, BallBegin, BallEnd and
	/// Value are looked up by name.
	/// </summary>
	protected GameObject courseMeter;


	/// <summary>
	/// Inactive template; AddToTotal instantiates and activates copies of it.
	/// </summary>
	protected GameObject creditDoober;


	protected GameObject totalMeter;
	protected RollUpTextField totalRollup;


	/// <summary>
	/// Filled by Start from the same GameObject, so calls made before Start see these as null.
	/// </summary>
	protected CaddyShaqGolfBonusCourseController courseController;
	protected CaddyShaqGolfBonusGameController gameController;
	protected CaddyShaqGolfBonusBallController ballController;
	protected CaddyShaqGolfBonusSubView subView;

	
	protected int currentYOffset = 0;
	/// <summary>
	/// Local offset from the anchor, placing the meter 215 units below the upper-center point.
	/// </summary>
	protected Vector3 meterPos = new Vector3(0f, -215f);

	// objects on the chips meter

	protected GameObject coursePar;
	protected GameObject courseTotalChips;
	protected GameObject courseHoleNumber;



	private ScalingButton okButton;
	private GameObject scoreCard;
	/// <summary>
	/// Sum of swings over the recorded holes; SetScorecardData builds it and the hole-9 sequence
	/// shows it in the Total row.
	/// </summary>
	private int scoreTotal = 0;
	
	
	void Start ()
	{
		courseController = this.GetComponent<CaddyShaqGolfBonusCourseController>();
		gameController = this.GetComponent<CaddyShaqGolfBonusGameController>();
		ballController = this.GetComponent<CaddyShaqGolfBonusBallController>();
		subView = this.GetComponent<CaddyShaqGolfBonusSubView>();
	}
	

	
	public void SetCourseMeter(GameObject go)
	{
		// The returned object is kept as the meter, and its local position is then overridden with
		// meterPos.
		courseMeter = GameObjectUtils.AddAndPosition(go, subView.viewAnchors.upperCenter.gameObject);
		
		courseMeter.transform.localPosition = meterPos;
		
		// Find returns null for a missing child, so a prefab without any of these names throws
		// here when .gameObject is read.
		courseHoleNumber = courseMeter.transform.Find("Hole").gameObject;
		coursePar = courseMeter.transform.Find("Par").gameObject;
		courseTotalChips = courseMeter.transform.Find("TotalNumber").gameObject;
		// The TotalNumber child serves as the total meter, so doobers roll into the meter's own
		// total.
		SetTotalMeter(courseTotalChips);
		
	}
	
	
	public void SetTotalMeter(GameObject go)
	{
		totalMeter = go;
		totalRollup = totalMeter.GetComponent<RollUpTextField>();
		totalRollup.FormattingOptions = NumberFormatter.FORMATTING.SHORT;
	}
	
	public void SetTotalMeterValue(long value)
	{
		// Sets the rollup straight to the value, unlike AddToTotal, which passes the amount to a
		// doober that animates it.
		totalRollup.ForceJumpToValue(value);
	}
	
	
	
	public void SetCreditDoober(GameObject go)
	{
		creditDoober = go;
		// The template stays hidden; only its clones are shown.
		go.SetActive(false);
	}
	
	
	
	public void AddToTotal(long val, Vector3 startPos)
	{
		GameObject go = Instantiate( creditDoober );
		
		go.SetActive(true);
		
		// Parenting to the meter's parent keeps the doober in the same hierarchy as the meter it
		// flies to.
		go.transform.parent = courseMeter.transform.parent;
		
		
		CaddyShaqGolfBonusCreditDooberObject doober = go.GetComponent<CaddyShaqGolfBonusCreditDooberObject>();
		Vector3 ballPosition = ballController.GetGolfBallPrefab().transform.Find("Ball").transform.position;
		
		// Start point is 200 units above the ball's Ball child; a ball at (100, -50, 0) gives a
		// start of (100, 150, 0).
		go.transform.position = ballPosition + new Vector3(0f, 200f, 0f);
		
		Vector3 endPos = courseMeter.transform.position;
		
		SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_score_doober, 0.5f, 0f, false, true, null, null);
		// The doober gets the rollup and amount, so the total changes through the doober animation
		// rather than here.
		doober.StartAnimation(totalRollup, val, endPos);
		
		// The clone is destroyed 5 seconds later whatever state its animation is in.
		GameObject.Destroy(go, 5f);
	}
	
	
	
	/// <summary>
	/// Shows nothing and only waits one frame.
	/// </summary>
	public IEnumerator ShowIntroDialog()
	{
		yield return null;
	}
	
	public IEnumerator ShowOutroDialog()
	{
		// The sound plays, then after half a second every open dialog is dismissed before the
		// scorecard loads.
		SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.SFX_caddyshaq_scorecard_window_appear, 0.5f, 0f, true, true, null, null);		
		
		yield return new WaitForSeconds(0.5f);
		
		DialogManager.GetInstance().DismissAllDialogs();
		
		DialogManager.GetInstance().ShowDialogInAssetBundle(ConfigManager.Config.GetBundleForGame("CaddyShaq"), "Prefabs/Bonus/OutroBonusDialog",
			(d) => {
				// When loading yields null, none of the setup runs: the coreography never starts
				// and the OK button is never hooked up.
				if (d != null)
				{
					// Game time is unpaused when the dialog loads, and the dialog does not pause it
					// once shown, so the WaitForSeconds steps in the sequence run.
					TimeManager.GetInstance().PauseGameTime(false);
					d.shouldPauseGame = false;
					// OK stays disabled and its frame is dimmed to 0.33 grey until the coreography
					// ends and restores white.
					okButton = d.transform.Find("Body/ScoreCard/okButton").gameObject.GetComponent<ScalingButton>();
					okButton.SetButtonEnabled(false);
					okButton.transform.Find("Base/frame").GetComponent<tk2dSprite>().color = new Color(0.33f, 0.33f, 0.33f);
					
					
					var cb = d.transform.Find("Body/ScoreCard/InstantWinObj/checkBox").GetComponent<GameObjectCheckbox>();
					// Only a stored value of 1 checks the box; otherwise it keeps its prefab
					// state.
					if (PlayerPrefs.HasKey("CaddyShaq_InstantWin") && PlayerPrefs.GetInt("CaddyShaq_InstantWin") == 1)
						cb.IsChecked = true;
					cb.OnCheckboxModifiedEvent += OnCheckBox;
					
					// Must precede the coreography, which needs scoreCard and scoreTotal set here.
					SetScorecardData(d);
					
					StartCoroutine(DoOutroDialogCoreography());
				}
			}, DialogManager.DialogTagEnum.None, null, false);


	}
	
	/// <summary>
	/// Stores the checkbox state as 1 when checked and 0 when not, in the key read when the dialog
	/// opens.
	/// </summary>
	void OnCheckBox(CheckboxBase cb)
	{
		if (cb.IsChecked) 
		{
			PlayerPrefs.SetInt("CaddyShaq_InstantWin", 1);
		} 
		else 
		{
			PlayerPrefs.SetInt("CaddyShaq_InstantWin", 0);
		}
	}

	public IEnumerator DoOutroDialogCoreography()
	{
		// The row is found by hole number, so hole 4 resolves to the child named Hole4.
		GameObject holeData = scoreCard.transform.Find("Hole"+courseController.GetCourseHoleNumber()).gameObject;
		GameObject score = holeData.transform.Find("Score").gameObject;
		GameObject scoreEffect = holeData.transform.Find("CounterBurstEffect").gameObject;

		scoreEffect.SetActive(true);
		tk2dTextMesh tm = score.GetComponent<tk2dTextMesh>();
		yield return new WaitForSeconds(1.5f);
		
		SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_scorecard_glimmer, 1f, 0f, false, true, null, null);
		tm.text = gameController.GetNumSwings().ToString();
		yield return new WaitForSeconds(1.0f);

		// Only after the ninth hole: reveal the total swings, pop in the course bonus, show the
		// ribbon with winnings, fly the bonus into it, then show winnings plus bonus, e.g. 1000
		// and 500 become 1500.
		if (courseController.GetCourseHoleNumber() == 9)
		{
			scoreEffect.SetActive(false);
			yield return null;
			holeData = scoreCard.transform.Find("Total").gameObject;
			score = holeData.transform.Find("Score").gameObject;
			scoreEffect = holeData.transform.Find("CounterBurstEffect").gameObject;
			scoreEffect.SetActive(true);
			yield return new WaitForSeconds(1.5f);
			tm = score.GetComponent<tk2dTextMesh>();
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_scorecard_glimmer, 1f, 0f, false, true, null, null);
			tm.text = scoreTotal.ToString();
			yield return new WaitForSeconds(0.5f);
			GameObject bonus = holeData.transform.Find("CourseBonus").gameObject;
			bonus.transform.localScale = Vector3.zero;
			bonus.transform.GetComponent<tk2dTextMesh>().text = "+"+NumberFormatter.FormatNumber(gameController.courseCompleteBonus, NumberFormatter.FORMATTING.SHORT, 2);
			bonus.SetActive(true);
			// The bonus text starts at zero scale and grows to full size over 0.3 seconds.
			bonus.transform.scaleTo(0.3f, 1f);
			yield return new WaitForSeconds(0.7f);

			GameObject ribbon = scoreCard.transform.parent.Find("Ribbon").gameObject;
			ribbon.transform.localScale = Vector3.zero;
			ribbon.transform.Find("numChips").GetComponent<tk2dTextMesh>().text = NumberFormatter.FormatNumber(gameController.GetWinnings(), NumberFormatter.FORMATTING.SHORT, 2);
			GameObject ribbonEffect = ribbon.transform.Find("RibbonBurstEffect").gameObject;
			ribbon.SetActive(true);

			GameObject instantWinmsg = scoreCard.transform.parent.Find("InstantWinObj").gameObject;
			// Moves the instant-win message to y = -974, keeping its x and z.
			instantWinmsg.transform.localPosition = new Vector3(instantWinmsg.transform.localPosition.x, -974f, instantWinmsg.transform.localPosition.z);

			ribbon.transform.scaleTo(0.5f, 1f);
			yield return new WaitForSeconds(0.5f);
			// The 0.4-second wait that follows matches this 0.4-second move, so the bonus hides
			// when it arrives.
			bonus.transform.positionTo(0.4f, ribbon.transform.Find("numChips").transform.position);
			yield return new WaitForSeconds(0.4f);
			ribbonEffect.SetActive(true);
			bonus.SetActive(false);
			ribbon.transform.Find("numChips").GetComponent<tk2dTextMesh>().text = NumberFormatter.FormatNumber(gameController.GetWinnings()+gameController.courseCompleteBonus, NumberFormatter.FORMATTING.SHORT, 2);
		}


		okButton.SetButtonEnabled(true);
		okButton.transform.Find("Base/frame").GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f);

		// The handler is attached only after the reveal, so OK cannot close the dialog
		// mid-sequence.
		okButton.ButtonPressedEvent += OnOutroOK;
		yield return null;
	}

	public void SetScorecardData (Dialog d)
	{
		scoreCard = d.transform.Find("Body/ScoreCard/ScoreCard").gameObject;
		int holeCount = gameController.GetHoleHistoryCount();

		tk2dTextMesh tm;
		GameObject holeData;
		GameObject par;
		GameObject score;
		int parTotal = 0;
		// Always fills nine rows; with three holes recorded, rows 1 to 3 show swings and rows 4 to
		// 9 stay blank, while parTotal sums all nine pars.
		for (int i = 0; i < 9; i++) 
		{
			holeData = scoreCard.transform.Find("Hole"+(i+1)).gameObject;
			par = holeData.transform.Find("Par").gameObject;
			score = holeData.transform.Find("Score").gameObject;


			tm = par.GetComponent<tk2dTextMesh>();
			tm.text = gameController.GetHoleParForHole(i).ToString();

			tm = score.GetComponent<tk2dTextMesh>();

			parTotal += gameController.GetHoleParForHole(i);

			if (i < holeCount) 
			{
				tm.text = gameController.GetHoleHistoryForHole(i).Swings.ToString();
				// Accumulates into the field, adding to whatever value scoreTotal already holds.
				scoreTotal += gameController.GetHoleHistoryForHole(i).Swings;
			}
			else
			{
				tm.text = string.Empty;
			}

		}  
		holeData = scoreCard.transform.Find("Total").gameObject;
		par = holeData.transform.Find("Par").gameObject;
		score = holeData.transform.Find("Score").gameObject;
		tm = par.GetComponent<tk2dTextMesh>();
		tm.text = parTotal.ToString();
		tm = score.GetComponent<tk2dTextMesh>();
		// The total score starts blank; the hole-9 sequence writes scoreTotal into it.
		tm.text = string.Empty;

	

		GameObject currentHole   = d.transform.Find("Body/ScoreCard/OutroMessageBox/holeNumberTitle").gameObject;
		GameObject winnings 	 = d.transform.Find("Body/ScoreCard/OutroMessageBox/ResultTexts/numChips").gameObject;
		GameObject freespins	 = d.transform.Find("Body/ScoreCard/OutroMessageBox/ResultTexts/numSpins").gameObject;
		
		tm = currentHole.GetComponent<tk2dTextMesh>();
		tm.text = courseController.GetCourseHoleNumber().ToString();
		
		tm = winnings.GetComponent<tk2dTextMesh>();
		tm.text = NumberFormatter.FormatNumber(gameController.GetWinnings(), NumberFormatter.FORMATTING.SHORT, 2);
		
		tm = freespins.GetComponent<tk2dTextMesh>();
		tm.text = gameController.GetGameOverFreeSpinsWon().ToString();
		
	}
	/// <summary>
	/// Plays the close sound, tells the game controller OK was pressed, dismisses the dialog and
	/// stops looping sounds.
	/// </summary>
	protected void OnOutroOK(BaseButton b)
	{
		SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.SFX_caddyshaq_scorecard_window_close, 0.5f, 0f, false, true, null, null);
		gameController.SetOKOutroPressed();
		DialogManager.GetInstance().DismissDialog();
		SoundManager.GetInstance().StopAllLoopingSoundEffects();
	}



	/// <summary>
	/// Sets the meter instantly: fill width and ball position both scale with ratio, which is not
	/// clamped. With BallBegin at (-200, 0) and BallEnd at (200, 0), 0.25 gives the ball at (-100,
	/// 0) and a quarter-width fill.
	/// </summary>
	public void SetCourseMeterCompletion(float ratio)
	{
		GameObject courseMeterBall = courseMeter.transform.Find("Ball").gameObject;
		Vector3 courseMeterBallBegin = courseMeter.transform.Find("BallBegin").gameObject.transform.localPosition;
		Vector3 courseMeterBallEnd = courseMeter.transform.Find("BallEnd").gameObject.transform.localPosition;
		Vector3 delta = courseMeterBallEnd - courseMeterBallBegin;
		
		tk2dClippedSprite cs = courseMeter.transform.Find("Value").gameObject.GetComponent<tk2dClippedSprite>();
		
		Rect clippedRect = new Rect(0f, 0f, ratio, 1f);
		cs.ClipRect = clippedRect;
		courseMeterBall.transform.localPosition = courseMeterBallBegin + (delta * ratio);
	}

	
	/// <summary>
	/// Animates from the current fill width (ClipRect.xMax) to ratio. Time is added after each
	/// lerp, so the first frame repeats the start value; the end snaps to ratio. A duration of 0 or
	/// less skips the loop and just snaps.
	/// </summary>
	public IEnumerator UpdateScrollMeter(float duration, float ratio)
	{
		GameObject courseMeterBall = courseMeter.transform.Find("Ball").gameObject;
		Vector3 courseMeterBallBegin = courseMeter.transform.Find("BallBegin").gameObject.transform.localPosition;
		Vector3 courseMeterBallEnd = courseMeter.transform.Find("BallEnd").gameObject.transform.localPosition;
		Vector3 delta = courseMeterBallEnd - courseMeterBallBegin;
				
		 
		tk2dClippedSprite cs = courseMeter.transform.Find("Value").gameObject.GetComponent<tk2dClippedSprite>();
		
		float elapsedTime = 0f;
		float curValue = cs.ClipRect.xMax;
		float newVal = 0f;
		while (elapsedTime < duration)
		{
			
			// Moving from 0.2 to 0.6 over one second gives 0.4 halfway through.
			newVal = Mathf.Lerp(curValue, ratio, elapsedTime/duration);
			elapsedTime += Time.deltaTime;
			courseMeterBall.transform.localPosition = courseMeterBallBegin + (delta * newVal);	
			Rect clippedRect = new Rect(0f, 0f, newVal, 1f);
			cs.ClipRect = clippedRect;
			yield return null;
		}
		courseMeterBall.transform.localPosition = courseMeterBallBegin + (delta * ratio);	
		Rect clippedRect2 = new Rect(0f, 0f, ratio, 1f);
		cs.ClipRect = clippedRect2;
		
	}
	
	
	/// <summary>
	/// Relies on SetCourseMeter having cached the Par child.
	/// </summary>
	public void SetCoursePar(int par)
	{
		tk2dTextMesh tm = coursePar.GetComponent<tk2dTextMesh>();
		tm.text = par.ToString();
	}
	
	/// <summary>
	/// Relies on SetCourseMeter having cached the Hole child.
	/// </summary>
	public void SetCourseHoleId(int holeId)
	{
		tk2dTextMesh tm = courseHoleNumber.GetComponent<tk2dTextMesh>();
		tm.text = holeId.ToString();
		
	}
	
}
}
