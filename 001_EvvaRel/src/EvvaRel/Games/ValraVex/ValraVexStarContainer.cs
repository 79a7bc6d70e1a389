/*
 * Runs a star meter placed in the current view's lower-left corner: a face sprite, a background
 * tinted by level, and star slots named Full plus a number under fullStars. DooberToContainer
 * flies a doober copy from a wedge into a slot and lights the slot on landing. DooberFromContainer
 * lifts a copy off a slot, hides the slot and flies the copy to a given target. Each public method
 * only starts a coroutine, so callers return at once and several flights can run together, each
 * with its own timers and copies. AddStars and RemoveStar toggle slots directly, without
 * animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DorveRo.MyVegas.Mobile.Network.Models.Jackpot;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.ValraVex{
	public class ValraVexStarContainer : MonoBehaviour
	{		
		/// <summary>
		/// When set, this must contain children named FillLeft and FillRight, which
		/// coInitialization tints.
		/// </summary>
		public GameObject background;
		public GameObject emptyStars;
		public GameObject fullStars;
		public GameObject face;
		public GameObject doober;
		public GameObject dooberBurst;
		/// <summary>
		/// Background tints for lvl 1, 2 and 3 respectively; any other level leaves the fill colors
		/// unchanged.
		/// </summary>
		public Color daxBackgroundColor;
		public Color finnBackgroundColor;
		public Color catBackgroundColor;

		/// <summary>
		/// Local position applied after the container is reparented under the lower-left anchor.
		/// </summary>
		public Vector3 containerOffsetPostion = new Vector3 (0.0f, 0.0f, 0.0f);
		public int amountOfPossibleStars = 3;
		/// <summary>
		/// Length of each doober flight, measured by summing TimeManager's DeltaTime; a value of
		/// zero or less skips the interpolation and snaps straight to the end pose.
		/// </summary>
		public float flightTime = 1.0f;

		private tk2dCameraAnchor anchor;
		tk2dSprite faceSprite;
		tk2dSprite fillLeftSprite;
		tk2dSprite fillRightSprite;

		/// <summary>
		/// StartCoroutine runs the coroutine up to its first yield immediately, and
		/// coInitialization yields only at its end, so all setup is done before this returns.
		/// </summary>
		public void Initialization (string surferName = "", int lvl = 1)
		{
			StartCoroutine (coInitialization (surferName, lvl));
		}
		IEnumerator coInitialization(string surferName = "", int lvl = 1) {

			if (face != null) {
				faceSprite = face.GetComponent<tk2dSprite> ();
				// The sprite name is a fixed prefix plus surferName, and it must match a sprite in
				// the collection.
				faceSprite.SetSprite ("ValraVex_MessageBox_head" + surferName);
			} else {
				Debug.Log ("WARNING: The gameobject 'Face'  is missing from this prefab!");
			}

			if (background != null) {
				// Find returns null when a fill child is absent, so a background without FillLeft
				// or FillRight throws here.
				fillLeftSprite = background.transform.Find ("FillLeft").GetComponent<tk2dSprite> ();
				fillRightSprite = background.transform.Find ("FillRight").GetComponent<tk2dSprite> ();
				switch (lvl) {
				case 1:
					fillLeftSprite.color = daxBackgroundColor;
					fillRightSprite.color = daxBackgroundColor;
					break;
				case 2:
					fillLeftSprite.color = finnBackgroundColor;
					fillRightSprite.color = finnBackgroundColor;
					break;
				case 3:
					fillLeftSprite.color = catBackgroundColor;
					fillRightSprite.color = catBackgroundColor;
					break;
				}
			} else {
				Debug.Log ("WARNING: The gameobject 'Background' is missing from this prefab!");
			}

			// Reparenting under the current view's lower-left anchor keeps the container pinned to
			// that corner; the offset is then applied in the anchor's local space.
			anchor = ViewManager.GetInstance ().GetCurrentViewController ().viewAnchors.lowerLeft;
			transform.parent = anchor.transform;
			transform.localPosition = containerOffsetPostion;
			yield return null;
		}

		/// <summary>
		/// Starts one flight from a wedge to star slot starNumber; repeated calls run as
		/// independent coroutines with their own timers.
		/// </summary>
		public void DooberToContainer (ValraVexWedges wedge, GameObject wedgeGO, int starNumber, float dooberScaleStart, float dooberScaleEnd, float delaySpawnTime = 0.0f, float delayFlightTime = 0.0f, bool isWipeout = false)
		{
			StartCoroutine (coDooberToContainer (wedge, wedgeGO, starNumber, dooberScaleStart, dooberScaleEnd, delaySpawnTime, delayFlightTime, false));
		}
		IEnumerator coDooberToContainer (ValraVexWedges wedge, GameObject wedgeGO, int starNumber, float dooberScaleStart, float dooberScaleEnd, float delaySpawnTime = 0.0f, float delayFlightTime = 0.0f, bool isWipeout = false)
		{
			
			// timeIncrement is local to each running flight and keeps the overshoot past
			// each delay. With delaySpawnTime 0.5 and a 0.6 total, 0.1 carries into the next wait.
			float timeIncrement = 0.0f;
			// Waits delaySpawnTime using TimeManager's DeltaTime; with a zero delay the first
			// check passes before any frame is yielded, so the doober spawns during the call.
			while (true) {
				timeIncrement += TimeManager.GetInstance ().DeltaTime;
				if (timeIncrement >= delaySpawnTime) {
					timeIncrement -= delaySpawnTime;
					break;
				}
				yield return null;
			}
			GameObject dooberCopy = Instantiate (doober);
			dooberCopy.SetActive (false);
			dooberCopy.transform.parent = wedgeGO.transform;
			// The spawn pose is fixed in the wedge's local space and tilted 5° about z; it is
			// built while inactive and shown only once placed.
			dooberCopy.transform.localPosition = new Vector3 (-27.0f, 335.0f, 0.0f);
			dooberCopy.transform.localScale = new Vector3 (dooberScaleStart, dooberScaleStart, dooberScaleStart);
			dooberCopy.transform.localRotation = Quaternion.identity;
			dooberCopy.transform.localEulerAngles = new Vector3 (0.0f, 0.0f, 5.0f);

			dooberCopy.SetActive (true);

			while (true) {
				timeIncrement += TimeManager.GetInstance ().DeltaTime;
				if (timeIncrement >= delayFlightTime) {
					timeIncrement -= delayFlightTime;
					break;
				}
				yield return null;
			}

			float timeElapse = 0.0f;
			// Requires a child Full<starNumber> under fullStars; its world position and rotation
			// are read once, so moving the star during the flight does not retarget the doober.
			GameObject targetStar = fullStars.transform.Find ("Full" + starNumber).gameObject;
			Vector3 targetStarPos = targetStar.transform.position;
			float targetPosX = targetStarPos.x;
			float targetPosY = targetStarPos.y;
			float targetPosZ = targetStarPos.z;
			Vector3 targetStarRot = targetStar.transform.rotation.eulerAngles;
			float targetRotX = targetStarRot.x;
			float targetRotY = targetStarRot.y;
			float targetRotZ = targetStarRot.z;

			// The burst is placed at the star now but stays hidden until the doober lands.
			GameObject dooberBurstCopy = Instantiate(dooberBurst);
			dooberBurstCopy.SetActive (false);
			dooberBurstCopy.transform.parent = transform;
			dooberBurstCopy.transform.position = targetStarPos;

			// Start values are read in world space after the flight delay, so any movement of the
			// wedge up to this point is reflected in the start point.
			Vector3 dooberCurrentLoc = dooberCopy.transform.position;
			float dooberPosX = dooberCurrentLoc.x;
			float dooberPosY = dooberCurrentLoc.y;
			float dooberPosZ = dooberCurrentLoc.z;

			Vector3 dooberCurrentScale = dooberCopy.transform.localScale;
			float dooberScaleX = dooberCurrentScale.x;
			float dooberScaleY = dooberCurrentScale.y;
			float dooberScaleZ = dooberCurrentScale.z;

			Quaternion dooberCurrentRot = dooberCopy.transform.rotation;
			float dooberRotX = dooberCurrentRot.eulerAngles.x;
			float dooberRotY = dooberCurrentRot.eulerAngles.y;
			float dooberRotZ = dooberCurrentRot.eulerAngles.z;

			//play flight audio
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_sliceStar, 0.5f, 0.0f, false, true);

			// The fraction timeElapse / flightTime starts at 0, and elapsed time is added after
			// the pose is set, so the first frame shows the start pose; flightTime 1.0 at a
			// DeltaTime of 0.02 gives about 50 frames. Angles are interpolated per component on
			// the 0–360 values that eulerAngles returns, so 350° to 10° turns through 180° rather
			// than 20°.
			while (timeElapse < flightTime) { 

				float posX = Mathf.Lerp (dooberPosX, targetPosX, timeElapse / flightTime);
				float posY = Mathf.Lerp (dooberPosY, targetPosY, timeElapse / flightTime);
				float posZ = Mathf.Lerp (dooberPosZ, targetPosZ, timeElapse / flightTime);
				dooberCurrentLoc = new Vector3 (posX, posY, posZ);
				dooberCopy.transform.position = dooberCurrentLoc;

				float scaleX = Mathf.Lerp (dooberScaleX, dooberScaleEnd, timeElapse / flightTime);
				float scaleY = Mathf.Lerp (dooberScaleY, dooberScaleEnd, timeElapse / flightTime);
				float scaleZ = Mathf.Lerp (dooberScaleZ, dooberScaleEnd, timeElapse / flightTime);
				dooberCurrentScale = new Vector3 (scaleX, scaleY, scaleZ);
				dooberCopy.transform.localScale = dooberCurrentScale;

				float rotX = Mathf.Lerp (dooberRotX, targetRotX, timeElapse / flightTime);
				float rotY = Mathf.Lerp (dooberRotY, targetRotY, timeElapse / flightTime);
				float rotZ = Mathf.Lerp (dooberRotZ, targetRotZ, timeElapse / flightTime);
				dooberCurrentRot = Quaternion.Euler (rotX, rotY, rotZ);
				dooberCopy.transform.rotation = dooberCurrentRot;

				timeElapse += TimeManager.GetInstance().DeltaTime;
				yield return null;
			} 
			// The loop exits before the fraction reaches 1, so the exact target pose is set here.
			Vector3 dooberFinalLoc = new Vector3 (targetPosX, targetPosY, targetPosZ);
			Quaternion dooberFinalRot = Quaternion.Euler (targetRotX, targetRotY, targetRotZ);
			Vector3 dooberFinalScale = new Vector3 (dooberScaleEnd, dooberScaleEnd, dooberScaleEnd);
			dooberCopy.transform.position = dooberFinalLoc;
			dooberCopy.transform.rotation = dooberFinalRot;
			dooberCopy.transform.localScale = dooberFinalScale;

			// The star slot lights up in the same frame the doober reaches it.
			dooberBurstCopy.SetActive (true);
			targetStar.SetActive (true);

			// destroy doober after finished
			yield return null;
			Destroy (dooberCopy);
			yield return null;
		}

		/// <summary>
		/// Starts a flight from star slot starNumber out to targetStar, the reverse direction of
		/// DooberToContainer.
		/// </summary>
		public void DooberFromContainer (GameObject targetStar, int starNumber, float delaySpawnTime)
		{
			StartCoroutine (coDooberFromContainer (targetStar, starNumber, delaySpawnTime));
		}
		IEnumerator coDooberFromContainer (GameObject targetStar, int starNumber, float delaySpawnTime) 
		{
			// A fixed half-second lead comes before delaySpawnTime; both waits use WaitForSeconds
			// rather than TimeManager's DeltaTime.
			yield return new WaitForSeconds(0.5f);
			yield return new WaitForSeconds(delaySpawnTime);
			GameObject originalStar = fullStars.transform.Find ("Full" + starNumber).gameObject;
			GameObject dooberCopy = Instantiate (doober);
			dooberCopy.SetActive (false);
			// Position is matched in world space, while scale and rotation are copied as local
			// values, now relative to this container.
			dooberCopy.transform.parent = transform;
			dooberCopy.transform.position = originalStar.transform.position;
			dooberCopy.transform.localScale = originalStar.transform.localScale;
			dooberCopy.transform.localRotation = originalStar.transform.localRotation;
			dooberCopy.transform.localEulerAngles = originalStar.transform.localEulerAngles;

			dooberCopy.SetActive (true);
			// Hiding the original star in the same frame the copy appears makes the star itself
			// seem to lift off.
			originalStar.SetActive (false);

			float timeElapse = 0.0f;
			Vector3 targetStarPos = targetStar.transform.position;
			float targetPosX = targetStarPos.x;
			float targetPosY = targetStarPos.y;
			float targetPosZ = targetStarPos.z;
			Vector3 targetStarRot = targetStar.transform.rotation.eulerAngles;
			float targetRotX = targetStarRot.x;
			float targetRotY = targetStarRot.y;
			float targetRotZ = targetStarRot.z;
			// Only the x scale is read, and the doober ends with that value on all three axes.
			float targetScale = targetStar.transform.localScale.x;

			GameObject dooberBurstCopy = Instantiate(dooberBurst);
			dooberBurstCopy.SetActive (false);
			dooberBurstCopy.transform.parent = transform;
			dooberBurstCopy.transform.position = targetStarPos;

			Vector3 dooberCurrentLoc = dooberCopy.transform.position;
			float dooberPosX = dooberCurrentLoc.x;
			float dooberPosY = dooberCurrentLoc.y;
			float dooberPosZ = dooberCurrentLoc.z;

			Vector3 dooberCurrentScale = dooberCopy.transform.localScale;
			float dooberScaleX = dooberCurrentScale.x;
			float dooberScaleY = dooberCurrentScale.y;
			float dooberScaleZ = dooberCurrentScale.z;

			Quaternion dooberCurrentRot = dooberCopy.transform.rotation;
			float dooberRotX = dooberCurrentRot.eulerAngles.x;
			float dooberRotY = dooberCurrentRot.eulerAngles.y;
			float dooberRotZ = dooberCurrentRot.eulerAngles.z;

			//play star fly up audio
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_starFlyUp, 0.5f, 0.0f, false, true);

			while (timeElapse < flightTime) { 

				float posX = Mathf.Lerp (dooberPosX, targetPosX, timeElapse / flightTime);
				float posY = Mathf.Lerp (dooberPosY, targetPosY, timeElapse / flightTime);
				float posZ = Mathf.Lerp (dooberPosZ, targetPosZ, timeElapse / flightTime);
				dooberCurrentLoc = new Vector3 (posX, posY, posZ);
				dooberCopy.transform.position = dooberCurrentLoc;

				float scaleX = Mathf.Lerp (dooberScaleX, targetScale, timeElapse / flightTime);
				float scaleY = Mathf.Lerp (dooberScaleY, targetScale, timeElapse / flightTime);
				float scaleZ = Mathf.Lerp (dooberScaleZ, targetScale, timeElapse / flightTime);
				dooberCurrentScale = new Vector3 (scaleX, scaleY, scaleZ);
				dooberCopy.transform.localScale = dooberCurrentScale;

				float rotX = Mathf.Lerp (dooberRotX, targetRotX, timeElapse / flightTime);
				float rotY = Mathf.Lerp (dooberRotY, targetRotY, timeElapse / flightTime);
				float rotZ = Mathf.Lerp (dooberRotZ, targetRotZ, timeElapse / flightTime);
				dooberCurrentRot = Quaternion.Euler (rotX, rotY, rotZ);
				dooberCopy.transform.rotation = dooberCurrentRot;

				timeElapse += TimeManager.GetInstance().DeltaTime;
				yield return null;
			} 
			Vector3 dooberFinalLoc = new Vector3 (targetPosX, targetPosY, targetPosZ);
			Quaternion dooberFinalRot = Quaternion.Euler (targetRotX, targetRotY, targetRotZ);
			Vector3 dooberFinalScale = new Vector3 (targetScale, targetScale, targetScale);
			dooberCopy.transform.position = dooberFinalLoc;
			dooberCopy.transform.rotation = dooberFinalRot;
			dooberCopy.transform.localScale = dooberFinalScale;

			dooberBurstCopy.SetActive (true);
			targetStar.SetActive (true);

			yield return null;
			// One frame after landing, this hides the doober's Full child and leaves targetStar as
			// the visible star.
			dooberCopy.transform.Find ("Full").gameObject.SetActive (false);
			yield return null;
		}

		public void AddStars (int spinCount, int currentMultiplier) {
			StartCoroutine (coAddStars (spinCount, currentMultiplier));
		}
		/// <summary>
		/// Full0 is lit only when spinCount is 2 and the multiplier is above 1: (2, 3) shows it,
		/// while (2, 1) and (3, 3) change nothing.
		/// </summary>
		IEnumerator coAddStars (int spinCount, int currentMultiplier) {
			if (spinCount == 2 && currentMultiplier > 1) {
				fullStars.transform.Find("Full0").gameObject.SetActive(true);
			}
			yield return null;
		}

		public void RemoveStar (int starNumber) {
			StartCoroutine (coRemoveStar (starNumber));
		}
		/// <summary>
		/// starNumber must name an existing Full&lt;n&gt; child, or .gameObject throws on the null
		/// result from Find; the star is hidden at once, without animation.
		/// </summary>
		IEnumerator coRemoveStar (int starNumber) {
			GameObject targetStar = fullStars.transform.Find ("Full" + starNumber).gameObject;
			targetStar.SetActive (false);
			yield return null;
		}
	}
}
