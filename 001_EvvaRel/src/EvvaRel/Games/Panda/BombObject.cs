/*
 * Flies one bomb from a ship bay to a target. BombsAway sizes the flight from the sub view's
 * anchors and starts the Drop coroutine. Drop waits in the bay, falls straight down, then steers
 * toward the target until it is close or below a floor, and finally reports to the bomb
 * controller. SetControllers must run before BombsAway, because BombsAway reads the sub view. A 2D
 * trigger hit during flight is reported through the controller's collision callback.
 */
using System;
using UnityEngine;
using System.Collections;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.Panda
{
	public class BombObject : MonoBehaviour
	{
		/// <summary>
		/// Default only; BombsAway replaces it with half of the middle-right anchor's x.
		/// </summary>
		private float assumedXDistForTravel = 600.0f;
		private const float timeInBaySecs = 0.3f;
		private const float timeToSteerSecs = 0.2f;
		public float flightTimeSecs = 0.0f;
		
		private Vector3		speedVector = new Vector3();
		private float 		flightTimeLeft = 0.0f;
		private PandeMissileBonusBombController 	bombController = null;
		private PandeMissileBonusShipController     shipController = null;
		private GameObject	target = null;
		private GameObject  launchEffect = null;
		private GameObject  dropEffect = null;
		private int			chipValue;
		private int			dropIndex;
		private float		averageVelocity = 0.0f;
		private float		minYForTravel = 0.0f;
		private PandaMissileBonusSubView subView;

		private BombType	type = BombType.BOMB1;
		
		/// <summary>
		/// Stays IN_PORT until 0.04 s into the drop, and OnTriggerEnter2D ignores every hit before
		/// IN_FLIGHT.
		/// </summary>
		private FlightState flightState = FlightState.IN_PORT;
		
		// Use this for initialization
		void Start ()
		{
		}
		
		// Update is called once per frame
		void Update ()
		{
		}
		
		public void	BombsAway(GameObject targ, GameObject launchFX, GameObject dropFX)
		{
			// The floor for the flight loop comes from the lower-center anchor's local y.
			minYForTravel = subView.viewAnchors.lowerCenter.transform.localPosition.y;
			assumedXDistForTravel = subView.viewAnchors.middleRight.transform.localPosition.x / 2.0f;
			dropEffect = dropFX;
			dropEffect.SetActive(true);
			launchEffect = launchFX;
			launchEffect.transform.parent = transform.parent.transform.parent.transform.parent;
			launchEffect.SetActive(false);
			target = targ;
			this.gameObject.SetActive(true);
			flightTimeLeft = flightTimeSecs;
			
			// Spreads an assumed path of half the floor depth plus the x distance over the flight
			// time. For example, minY -400, x 300 and 2 s give (200 + 300) / 2 = 250 units per
			// second. A flightTimeSecs of 0 makes this infinite.
			averageVelocity = (Mathf.Abs(minYForTravel / 2.0f) + assumedXDistForTravel) / flightTimeLeft;
			StartCoroutine(Drop());
		}

		IEnumerator Drop()
		{
			yield return new WaitForSeconds(timeInBaySecs);
			
			switch(type)
			{
				case BombType.BOMB1:
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandabonus_missile_release1);
					break;
				case BombType.BOMB2:
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandabonus_missile_release2);
					break;
				case BombType.BOMB3:
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandabonus_missile_release3);
					break;
				default:
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandabonus_missile_releaseFB);
					break;
			}
			
			dropEffect.SetActive(false);
			float startScale = this.transform.localScale.x;
			
			// The start point is the bay's local position plus the bomb's own. The bomb then moves
			// up three parents so it flies in that outer space, and its z is raised by 0.1.
			Vector3 startPos = transform.parent.transform.localPosition + transform.localPosition;
			transform.parent = transform.parent.transform.parent.transform.parent;
			startPos.z = startPos.z + 0.1f;
			transform.localPosition = startPos;
            if (launchEffect != null)
            {
            	Vector3 launchEffectPos = startPos;
            	launchEffectPos.z = startPos.z - 1.0f;
            	launchEffect.transform.localPosition = launchEffectPos;
            	launchEffect.SetActive(true);
            }
			
			// The target position is built the same way, its parent's local position plus its own,
			// so both points are summed alike.
			Vector3 targetWorldPos = target.transform.parent.transform.localPosition + target.transform.localPosition;
			
			speedVector = (targetWorldPos - startPos);	
			float distToTarget = speedVector.magnitude;
			
			// Only the distance is kept; the initial heading is straight down.
			speedVector.x = 0.0f;
			speedVector.y = -1.0f;
			speedVector.z = 0.0f;

			Vector3 initSpeedVector = speedVector;

			// Marks this bomb's drop slot on the ship as available again once the bomb has left
			// the bay.
			shipController.SetDropPointAvailable(dropIndex, true);
			
			float timeToSteer = timeToSteerSecs;
			float lerpSecs = 0.6f;
			float t = 0.0f;
			
			// Ends when the bomb is below the floor or within 30 units of the target, measured in
			// x and y only.
			while (transform.localPosition.y > minYForTravel && distToTarget > 30.0f)
			{
				Vector3 vectorToTarget = targetWorldPos - transform.localPosition;
				vectorToTarget.z = 0.0f;
				distToTarget = vectorToTarget.magnitude;
				vectorToTarget.Normalize();
				
				timeToSteer -= Time.deltaTime;
				
				// For the first 0.2 s the bomb falls straight at 1.7 times the average speed;
				// after that it steers.
				if (timeToSteer < 0.0f)
				{
					flightState = FlightState.IN_FLIGHT;
					// t ramps over 0.6 s, about 0.028 per frame at 60 fps, so it reaches 1 in
					// about 36 frames. The heading stops changing once t reaches 0.99.
					t += Time.deltaTime / lerpSecs;
					t = Mathf.Min(1.0f, t);
					if (t < 0.99f)
					{
						speedVector = Vector3.Lerp(initSpeedVector, vectorToTarget, t);
					}
					
					transform.localPosition += speedVector * averageVelocity * Time.deltaTime;
					Vector3 redoZ = transform.localPosition;
					// z moves with t from the start depth to 0.1 below the target's z, and scale
					// grows by at most 0.01.
					redoZ.z = startPos.z + (t * (targetWorldPos.z - 0.1f - startPos.z));
					transform.localPosition = redoZ;
					
					float endScale = startScale + (t * 0.01f);
					transform.localScale = new Vector3(endScale, endScale, 1.0f);
				}
				else
				{
					// IN_FLIGHT is set once 0.04 s of the steer delay has passed, which lets
					// trigger hits count.
					if (timeToSteer < timeToSteerSecs - 0.04f)
					{
						flightState = FlightState.IN_FLIGHT;
					}
					transform.localPosition += (speedVector * averageVelocity * 1.7f * Time.deltaTime);
				}

				// Only bombs with a positive chip value are turned to face along their motion.
				if (speedVector.magnitude > 0.0f && chipValue > 0)
				{
					transform.up = -speedVector.normalized;
				}
				flightTimeLeft -= Time.deltaTime;
				yield return null;
			}
			
			// The launch effect is destroyed on both the loop-end and collision paths and set to
			// null so it is destroyed only once.
			if (launchEffect != null)
            {
				Destroy(launchEffect);
				launchEffect = null;
			}
			bombController.BombDroppedToTarget(this);
		}
		
		public void SetControllers(PandeMissileBonusBombController ctl, PandeMissileBonusShipController sctl, PandaMissileBonusSubView svctl)
		{
			bombController = ctl;
			shipController = sctl;
			subView = svctl;
		}
		
		public GameObject GetTarget()
		{
			return target;
		}
		
		void OnTriggerEnter2D(Collider2D col)
		{
			if (flightState != FlightState.IN_FLIGHT)
			{
				return;
			}
			
			// Effects are cleared before the name check, so touching another bomb still hides them
			// but reports no collision.
			if (dropEffect != null)
			{
				dropEffect.SetActive(false);
			}
			
			if (launchEffect != null)
            {
				Destroy(launchEffect);
				launchEffect = null;
			}
			
			if (col.gameObject.name == "bomb") // hack!
			{
				return;
			}
			
			StopCoroutine("Drop");
			bombController.BombCollided(this);
		}
		
		public int GetChipValue()
		{
			return chipValue;
		}
		
		public void SetChipValue(int val)
		{
			chipValue = val;
		}

		public void SetDropIndex(int val)
		{
			dropIndex = val;
		}
		
		public void	setType(BombType t)
		{
			type = t;
		}
		
		public BombType getType()
		{
			return type;
		}
	}
}
