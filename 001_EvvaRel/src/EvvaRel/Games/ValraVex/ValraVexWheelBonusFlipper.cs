using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;
/////////////////////////////////////////////////////////////////////
// This is an additive script so that it appears on top of the existing
// wheel bonus, the flipper will move in addtion to other animations
// the purpose of this is for the wheel bonus to be a reusable class
// for other games.

// The flipper should not be created by the wheel but instead by the
// Base game that builds with the wheel bonus.

// Instead of defaulting the wheel bonus to have some of the functionality
// think of the wheel bonus as a library, and that each game is given the
// choice to become more complex.
/////////////////////////////////////////////////////////////////////
namespace EvvaRel.Games.ValraVex
{
	public class ValraVexWheelBonusFlipper : WheelBonusFlipper
	{
		protected override void UpdateFlipper() 
		{
			
			// Swing ratio from 0 up to just under 1 across each notch, so the paddle rises as a
			// notch nears and snaps back as it passes; negative angles give negative ratios.
			flipperRatio = (wheelInfo.currentAngle % degreesBetweenNotches)
					/ degreesBetweenNotches;
			
			float flippeRotationAngle = flipperRatio * flippeMaxAngle;
			
			this.transform.localEulerAngles = new Vector3(0f, 0f, flippeRotationAngle);

			lastNotch = currentNotch;

			// Notch index from whole multiples of degreesBetweenNotches; a change marks a notch
			// passed.
			currentNotch = Mathf.FloorToInt(wheelInfo.currentAngle / degreesBetweenNotches);
			if (currentNotch != lastNotch)
			{
				shouldPlaySFX = true;
			}

			// Clicks are limited to one per 0.045 seconds; a pending click is kept and plays once
			// the gap has passed, so fast spins do not pile up sounds.
			if (shouldPlaySFX && timer > 0.045f)
			{
				shouldPlaySFX = false;
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"),
					SoundList.ValraVex_BonusWheel_paddleClick, 0.6f);
				timer = 0;
			}

			timer += Time.deltaTime;
		}
	}
}
