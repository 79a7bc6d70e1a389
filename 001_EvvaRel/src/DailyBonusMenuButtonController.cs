/*
 * Runs the daily bonus menu button. When TimedBonusManager reports the bonus is not yet available,
 * the ScalingButton is greyed, and Update polls each frame until it becomes available and restores
 * the button. A press tries to show the daily wheel; if that fails, a tooltip shows the time left
 * and is refreshed once a second later. DailyBonusComplete re-runs the availability check.
 */
using UnityEngine;
using System.Collections;
using System.Diagnostics;

public class DailyBonusMenuButtonController : MonoBehaviour {
	private ScalingButton scalingButton;
	private Transform buttonTransform;
	/// <summary>
	/// This is static, so every instance shares it; whichever instance's Update first sees the
	/// bonus available clears it for all of them.
	/// </summary>
	private static bool isCheckCoroutineRunning = false;
	private Tooltip tooltip;

	void Awake(){
		scalingButton = GetComponent<ScalingButton>();
		// The ScalingButton may sit on this object or on a child; without one, Awake stops before
		// creating the tooltip or subscribing.
		if(scalingButton == null){
			// Try child as well
			scalingButton = GetComponentInChildren<ScalingButton>();
			if(scalingButton == null)
			{
				Trace.TraceError(string.Format("Can't find ScalingButton component associated with DailyBonusMenuButton!"));
				return;
			}
		}
		buttonTransform = this.transform;

		CreateTooltip();

		scalingButton.ButtonPressedEvent += this.OnViewDailyWheel;
		EventManager.DailyBonusComplete += EventManager_DailyBonusComplete;
	}

	void Start()
	{
		CheckCanShow();
	}

	private void CreateTooltip()
	{
		// The tooltip arrives through a callback, so the field may still be null for a while and
		// is checked before use.
		Tooltip.Create(buttonTransform.gameObject, (Vector3.back * 10f), (tooltip)=>{
			this.tooltip = tooltip;
		});
	}

	private IEnumerator UpdateWheelTooltip()
	{
		yield return new WaitForSeconds(1f);
		System.TimeSpan timeRemaining = TimedBonusManager.GetInstance().TimeSpanToDailyBonus();
		
		// just get rid of the milliseconds
		System.TimeSpan formattedSpan = new System.TimeSpan(0, timeRemaining.Hours, timeRemaining.Minutes, timeRemaining.Seconds);
		string timeString = formattedSpan.ToString();
		
		if(tooltip != null)
		{
			tooltip.SetText(timeString);
		}
	}

	private void CheckCanShow()
	{
		isCheckCoroutineRunning = true;
		if (!TimedBonusManager.GetInstance().CanShowDaily()){
			scalingButton.ColorButtonDeactivated(true);
			scalingButton.IsHandlingButtonUpColor = false;
		}
	}

	private void EnableButton(bool enable){
		if(scalingButton == null) {
			Trace.TraceError("Can't set scaling button to enable/disable, component is missing!");
			return;
		}

		scalingButton.SetButtonEnabled(enable);
	}

	private void EventManager_DailyBonusComplete()
	{
		CheckCanShow();
	}

	void Update()
	{
		if(isCheckCoroutineRunning  && TimedBonusManager.GetInstance().CanShowDaily()){
			scalingButton.ColorButtonDeactivated(false);
			isCheckCoroutineRunning = false;
			scalingButton.IsHandlingButtonUpColor = true;

		}
	}

	void OnDestroy(){
		EventManager.DailyBonusComplete -= EventManager_DailyBonusComplete;

		if(scalingButton != null){
			scalingButton.ButtonPressedEvent -= this.OnViewDailyWheel;
		}
	}

	public void SetPosition(Vector3 newPosition, bool local = true) {
		if(local) {
			this.transform.localPosition = newPosition;
		} else {
			this.transform.position = newPosition;
		}
	}

	public void OnViewDailyWheel(BaseButton button) {
        if (!TimedBonusManager.GetInstance().TryShowDaily(null))
        {
            System.TimeSpan timeRemaining = TimedBonusManager.GetInstance().TimeSpanToDailyBonus();
			
			// just get rid of the milliseconds
			System.TimeSpan formattedSpan = new System.TimeSpan(0, timeRemaining.Hours, timeRemaining.Minutes, timeRemaining.Seconds);
			string timeString = formattedSpan.ToString();
			
			if(tooltip != null)
			{	
				tooltip.Show(timeString, 0f, 2f);
			}
			
			// Updates the tooltip text once more, one second after the press.
			StartCoroutine(UpdateWheelTooltip());
        }
    }
}
