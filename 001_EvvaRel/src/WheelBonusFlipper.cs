/*
 * Tilts a flipper in step with an attached wheel and plays a click each time the wheel passes a
 * notch. After setTargetWheel, LateUpdate recomputes the tilt every frame from the wheel's angle,
 * and the wheel gets a callback saying how far to turn back.
 */
using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class WheelBonusFlipper : MonoBehaviour {

	public float degreesBetweenNotches = 9f;
	public float flippeMaxAngle = -32f;

	[HideInInspector]
	public Transform targetWheel;

	protected WheelBonusCore wheelInfo;

	protected int currentNotch = 0;
	protected int lastNotch = 0;
	protected float timer = 0f;
	protected float flipperRatio;
	protected bool shouldPlaySFX = false;

	
	public virtual void setTargetWheel(WheelBonusCore newWheel)
	{
		this.wheelInfo = newWheel;
		
		this.targetWheel = newWheel.transform;
		this.wheelInfo.setRotateBackRequest(rotateBackValue);
	}

	public virtual void setWheelInfo(WheelBonusCore newWheel)
	{
		this.wheelInfo = newWheel;
	}

	void LateUpdate() {
		if(wheelInfo == null) {
			return;
		}
		
		UpdateFlipper();
	}

	public float sanitizeAngle(float input)
	{
		float output = input;
		if (output < 0)
		{
			output = (360f - ((-output) % 360f));
		}
		else
		{
			output = ((output) % 360f);
		}

		return output;
	}

	/// <summary>
	/// Maps the flipper's current tilt back to wheel degrees: a tilt of -16 gives (-16 / -32) * -9
	/// - 0.01 = -4.51.
	/// </summary>
	float rotateBackValue()
	{
		return (Mathf.DeltaAngle(0f, transform.localEulerAngles.z) / flippeMaxAngle) * -degreesBetweenNotches - 0.01f;
	}

	protected virtual void UpdateFlipper()
	{
		// At 13.5 degrees with 9-degree notches, the ratio is 0.5 and the tilt is -16.
		flipperRatio = (wheelInfo.currentAngle % degreesBetweenNotches) / degreesBetweenNotches;

		float angleToSet = flipperRatio * flippeMaxAngle;

		transform.localEulerAngles = new Vector3(0,0,(angleToSet));

		lastNotch = currentNotch;
		currentNotch = Mathf.FloorToInt(wheelInfo.currentAngle / degreesBetweenNotches);

		if (currentNotch != lastNotch)
		{
			shouldPlaySFX = true;
		}

		// A notch change only queues the click, which plays once timer passes 0.045 s, so several
		// notches crossed in quick succession produce one click.
		if (shouldPlaySFX && timer > 0.045f)
		{
			shouldPlaySFX = false;
			SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_bonuswheel_clicker_V2, 0.6f, 0f, false, true);
			timer = 0f;
		}
		timer += Time.deltaTime;

	}

}
