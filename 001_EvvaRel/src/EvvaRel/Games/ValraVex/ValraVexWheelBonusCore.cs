/*
 * Builds and runs a prize wheel bonus. BuildWheel loads the wedge prefab once and creates one
 * wedge per section. For each wedge, ApplyTreatmentToWedgeAtIndex adds a hidden burst effect, a
 * numbered label and a spoke, and BuildDecor then adds the flipper. ValraVexUpdateDisplayValues
 * walks a list of ValraVexWedges in wedge order and shows one overlay per wedge, picked by its
 * Key; it highlights the largest chip value unless a "SURF CUP" wedge is present.
 * StopSpinAtWedgeIndex stops the wheel in three phases: a constant-speed run to a stop line, a
 * drag down to the target, and an eased tween to a final pad. The wedges array, wheelTexts and
 * WheelPiecesReference are all filled by index during BuildWheel, so the display and color methods
 * rely on that build having finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic; 
using EvvaRel.Games.ValraVex;
using System;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.ValraVex
{
	/// <summary>
	/// Data for one wedge: Key picks its kind, Value is the chip amount or multiplier, and
	/// animation is filled in by ValraVexUpdateDisplayValues for multiplier wedges.
	/// </summary>
	public class ValraVexWedges
	{
		public string Key;
		public int Value;
		public string animation;

		public ValraVexWedges (string key, int value)
		{
			Key = key;
			Value = value;
		}
	}
	
	public class ValraVexWheelBonusCore : WheelBonusCore
	{	

		private GameObject wedgePrefab;
		public bool IsInMultiplierMode;
		GameObject wheelTextPrefab;
		GameObject wheelSpokePrefab;

		/// <summary>
		/// Wedge objects by section index, stored by ApplyTreatmentToWedgeAtIndex and read by
		/// ValraVexUpdateWedgeColor and the largest-value highlight; holds up to 12.
		/// </summary>
		GameObject[] wedges = new GameObject[12];


		
		public override void setWedgeIndexColors()
		{
			// Two entries: index 0 is white and index 1 is a tint. Display code picks i % 2 to
			// alternate them and uses 0 for the highlighted wedge.
			wedgeIndexColors = new Color[]{ new Color(Util.col(255), Util.col(255), Util.col(255)), new Color(Util.col(218), Util.col(161), Util.col(147))};
		}

		/// <summary>
		/// color must be 0 or 1, and wedges[wedge] must already be set by the build.
		/// </summary>
		public void ValraVexUpdateWedgeColor(int wedge, int color){

			wedges[wedge].GetComponentInChildren<tk2dBaseSprite>().color = wedgeIndexColors[color];
		}
		/// <summary>
		/// Left empty; wedge colors in this class are set only through ValraVexUpdateWedgeColor.
		/// </summary>
		public override void updateWedgeColor(int i)
		{
			
			
		}
		
		public override Vector3 getGlintOffset()
		{
			return new Vector3(0, -105, 0); 
		}
		
		public override IEnumerator GetWedgePrefab(int index, AssetBundleManager.AssetLoadedCallback<GameObject> callback)
		{
			// Waits one frame before calling back, even when the prefab is cached, so callers
			// always resume at least a frame later.
			yield return null;
			
			// The first call loads the prefab from the bundle and caches it; later calls reuse it.
			if (wedgePrefab != null)
			{		
				callback(wedgePrefab);
				yield break;
			}
			else
			{
				yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
					ConfigManager.Config.GetBundleForGame("Valravex"),
					"prefabs/WheelBonus/wedge",
					(obj) =>
					{
						wedgePrefab = obj;
						callback(wedgePrefab);
					}, false, false, false, true);
			}
		}

		public override IEnumerator BuildWheel()
		{
			DefaultAngle = -1;
			setWedgeIndexColors ();
			StartCoroutine(IdlePass());
			// Sized before the loop because ApplyTreatmentToWedgeAtIndex writes wheelTexts[index].
			wheelTexts = new tk2dTextMesh[wheelSections];
			for (int i = 0; i < wheelSections; i++)
			{
				GameObject go = null;  
				yield return StartCoroutine(
					GetWedgePrefab(
						i,
						(obj) =>
						{
							GameObject prefab = obj;
							if (prefab != null)
							{	
								go = Instantiate(prefab, Vector3.zero, Quaternion.identity);
								go.transform.parent = this.transform;
								go.transform.localPosition = new Vector3(0, 0, 755);
								// Each wedge turns one section further clockwise; with 12
								// sections, wedge 3 sits at -90 degrees.
								go.transform.eulerAngles = new Vector3(0, 0, -( i * ( 360f / wheelSections )));

								WheelPiecesReference.Add(go);
							}
						}));

				// Each wedge is awaited in turn, so wedges, labels and spokes are added in index
				// order and wedges[i] lines up with WheelPiecesReference[i].
				yield return StartCoroutine(ApplyTreatmentToWedgeAtIndex(go, i));
			}
				

			yield return StartCoroutine(BuildDecor());

			// The start offset is applied after all pieces are parented, so the whole assembly
			// turns together.
			this.transform.eulerAngles = new Vector3(this.transform.eulerAngles.x, this.transform.eulerAngles.y, wheelStartOffsetAngle);
		}

		/// <summary>
		/// Relabels each wedge's first text mesh as its 1-based index followed by "X".
		/// </summary>
		public void SwitchToMultiplierMode()
		{
			IsInMultiplierMode = true;
			
			for (int i = 0; i < WheelPiecesReference.Count; i++) {
				SwitchToMultiplierModeForWedgeAtIndex(WheelPiecesReference[i], i);
			}
		}
		
		public override IEnumerator ApplyTreatmentToWedgeAtIndex(GameObject wedgeGO, int index) {
			wedges[index] = wedgeGO;
			// The label prefab is loaded on the first wedge and reused for the rest.
			if (!wheelTextPrefab) {
				yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
					ConfigManager.Config.GetBundleForGame("Valravex"),
					"prefabs/WheelBonus/WheelText",
					(obj) =>
					{
						wheelTextPrefab = obj;
					}, false, false, false, true);

			}

			/////////////////////////////////////////////////////////////////////
			// WHEEL TRANSITION BURST INIT
			/////////////////////////////////////////////////////////////////////
			
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
				ConfigManager.Config.GetBundleForGame("Valravex"),
				"prefabs/FX/WheelTransitionBurst", 
				(obj) =>
				{
					GameObject prefab = obj;

					GameObject go = Instantiate(prefab, Vector3.zero, Quaternion.identity);

					// Hidden until ValraVexUpdateDisplayValues finds it by this exact name and
					// shows it during a non-instant update.
					go.gameObject.SetActive(false);
					go.name = "WheelTransitionBurst";
					go.transform.parent = wedgeGO.transform;
					go.transform.localPosition = new Vector3(-35f, 400f, -1.75f);
					// Uses the same placement as the label, so the burst sits over the text. For
					// example, with 12 sections, index 2 gives rot 55 and z -55.
					float rot = 360f / wheelSections * index - 5;
					go.transform.eulerAngles = new Vector3(0, 0, -rot);

				}, false, false, false, true);


			// Shows the 1-based index until ValraVexUpdateDisplayValues hides or overwrites it.
			GameObject textGo = Instantiate(wheelTextPrefab, Vector3.zero, Quaternion.identity);
			textGo.transform.parent = wedgeGO.transform;
			textGo.transform.localPosition = new Vector3(-35f, 400f, -1.5f);
			float textRot = 360f / wheelSections * index - 5;
			textGo.transform.eulerAngles = new Vector3(0, 0, -textRot);

			tk2dTextMesh mesh = textGo.GetComponent<tk2dTextMesh>();

			tk2dTextMeshUtils.SetText(mesh, (index + 1).ToString());
			wheelTexts[index] = mesh;

			/////////////////////////////////////////////////////////////////////
			// WHEEL WEDGE SPOKE INIT
			/////////////////////////////////////////////////////////////////////
			if (!wheelSpokePrefab) {
				yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
					ConfigManager.Config.GetBundleForGame("Valravex"),
					"Prefabs/WheelBonus/Pegs",
					(obj) =>
					{
						wheelSpokePrefab = obj;
					}, false, false, false, true);
			}

			// The spoke is parented to the wheel rather than the wedge, at depth 747, and turned
			// by a positive section angle.
			GameObject spokeGO = Instantiate(wheelSpokePrefab, Vector3.zero, Quaternion.identity);
			spokeGO.transform.parent = this.transform;
			spokeGO.transform.localPosition = new Vector3(0, 0, 747);
			float spokeRot = 360f / wheelSections * index;
			spokeGO.transform.eulerAngles = new Vector3(0, 0, spokeRot);

		}
		
		public override IEnumerator StopSpinAtWedgeIndex(int index)
		{
			stopping = true;
			// Gives +1 or -1. rotationalVelocity must be nonzero here because it is divided by its
			// own magnitude.
			float direction = rotationalVelocity/Mathf.Abs(rotationalVelocity);
			
			float initialAngle = this.transform.eulerAngles.z;
			float newAngle = initialAngle;
			
			// calculate roughly where we would stop at idle velocity
			// this is so we know how much faster to rotate, but
			//   there can still be some padding at the end for slop
			float wedgeAngle = (2f * 360f / (3f * wheelSections));
			
			// The random pad spans two thirds of a section, so the stop lands inside the wedge.
			// With 12 sections that is 0 to 20 degrees.
			float randPadOnOneSide = UnityEngine.Random.Range(0, wedgeAngle);
			
			// Example: index 3, 12 sections and a pad of 7 give a target of 83.
			targetAngle = (index * (360f / wheelSections)) - (randPadOnOneSide);
			
			// The stop line lies wheelStopAnglePad before the target in the spin direction; the
			// drag starts there.
			float targetStopAngle = targetAngle - (wheelStopAnglePad*direction);
			
			
			// Full turns are added until the stop line is ahead of the wheel's start angle.
			while (targetStopAngle * direction < newAngle)
			{
				targetAngle += 360f * direction;
				targetStopAngle += 360f * direction;
			}
			// Phase one spins at constant velocity, measured by wall-clock time since lastTime.
			// newAngle tracks progress from the start, and currentAngle plus offsetAngle is what
			// the transform shows.
			while (newAngle * direction < targetStopAngle * direction) 
			{
				currentAngle = currentAngle + rotationalVelocity * (Time.time - lastTime);
				newAngle = newAngle + rotationalVelocity*(Time.time - lastTime);
				
				this.transform.eulerAngles = new Vector3(this.transform.eulerAngles.x, this.transform.eulerAngles.y, currentAngle + offsetAngle);
				lastTime = Time.time;
				yield return null;
			}
		
			
			// now that the wheel has passed the stop line,
			//   we slowly apply a drag to the rotational velocity
			
			float deltaAngle = (targetAngle - newAngle) * direction;
			float initialVelocity = rotationalVelocity;
			// Phase two runs until less than one degree remains.
			while (deltaAngle > 1f) 
			{
				// The lerp fraction reduces to 1 - deltaAngle / wheelStopAnglePad. Example: with a
				// pad of 30 and 15 degrees left, the speed is half the initial speed before
				// scaling.
				rotationalVelocity = Mathf.Lerp(initialVelocity, 0, 1f - deltaAngle/(targetAngle - targetStopAngle)*direction);
				rotationalVelocity *= excessVelocityScale;
				// The clamp stops excessVelocityScale from pushing the speed above where the drag
				// began.
				if(rotationalVelocity * direction > initialVelocity * direction)
				{
					rotationalVelocity = initialVelocity;
				}
				currentAngle = currentAngle + rotationalVelocity*Time.deltaTime;
				newAngle = newAngle + rotationalVelocity*Time.deltaTime;
				this.transform.eulerAngles = new Vector3(this.transform.eulerAngles.x, this.transform.eulerAngles.y, currentAngle + offsetAngle);
				deltaAngle = (targetAngle - newAngle) * direction;
				lastTime = Time.time;
				yield return null;
			}
		
			
			// targetAngle is reused here to hold the displayed angle where the drag left the
			// wheel.
			targetAngle = currentAngle + offsetAngle; 
		
			
			// now that it is close to stopped, we lerp to a custom pad to the end for effect
			float timeGiven = 0.5f;
			// The delegate is called twice: once for the extra angle and once for the duration. A
			// value of 9 gives 1.6 seconds.
			if(requestRotateBackValue != null)
			{
				targetAngle = targetAngle + requestRotateBackValue();
				timeGiven = 1.6f * (requestRotateBackValue() / 9f);
			}
			else
			{
				//add 2 to the offset angle to snap the picker to the correct part of the wheel bonus
				//so nothing crazy happens when the prize isnt given
				targetAngle = targetAngle + 2;
			}

			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"),
				SoundList.ValraVex_BonusWheel_stopClicks, 0.5f);
			// The tween moves currentAngle so the displayed angle ends at targetAngle; BackOut
			// overshoots and then settles.
			GoTween rampUpTween = Go.to(this, timeGiven, new GoTweenConfig()
				.floatProp("currentAngle", targetAngle - offsetAngle));
			rampUpTween.easeType = GoEaseType.BackOut;
			// Paused and stepped by hand with time since lastTime, so it runs on the same clock as
			// the earlier phases.
			rampUpTween.pause();
			while(rampUpTween.completedIterations == 0)
			{
				rampUpTween.update(Time.time - lastTime);
				this.transform.eulerAngles = new Vector3(
					this.transform.eulerAngles.x, this.transform.eulerAngles.y, currentAngle + offsetAngle);
				
				if(rampUpTween.completedIterations == 0)
				{
					lastTime = Time.time;
				}
				yield return null;
			}

			if (rampUpTween != null)
			{
				rampUpTween.destroy();
			}
		}

		/// <summary>
		/// Finds the first text mesh under the wedge, which is the label added during the build. A
		/// null wedge or missing mesh is skipped.
		/// </summary>
		public void SwitchToMultiplierModeForWedgeAtIndex(GameObject wedgeGO, int index)
		{
			if (wedgeGO != null)
			{
				tk2dTextMesh mesh = wedgeGO.transform.GetComponentInChildren<tk2dTextMesh>();
				if (mesh != null)
				{
					tk2dTextMeshUtils.SetText(mesh, (index + 1).ToString() + "X");
				}
			}
		}

		public override IEnumerator BuildDecor()
		{
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
				ConfigManager.Config.GetBundleForGame("Valravex"),
				"prefabs/WheelBonus/Flipper", 
				(obj) =>
				{
					GameObject prefab = obj;

					GameObject go = Instantiate(prefab, Vector3.zero, Quaternion.identity);
					// Parented to the wheel's parent so the flipper does not rotate with the
					// wheel; notches are 10 degrees apart.
					go.transform.parent = this.transform.parent;
					go.transform.localPosition = new Vector3(0, 525, 748);
					go.GetComponent<WheelBonusFlipper>().setTargetWheel(this);
					go.GetComponent<WheelBonusFlipper>().degreesBetweenNotches = 10;
					
				}, false, false, false, true);
		}
		
		/// <summary>
		/// values must hold one entry per wedge in wedge order, because i indexes
		/// WheelPiecesReference, wheelTexts and wedges alike.
		/// </summary>
		public IEnumerator ValraVexUpdateDisplayValues(List<ValraVexWedges> values, int level, bool instant)
		{			
			int i = 0;
			int largestIndex = 0;
			bool surfCupInWheel = false;
			
			Dictionary<int, Stack<string>> anims = null;
			// Each level maps a multiplier value to a stack of trick names. A Stack pops the last
			// array element first, so in level 1 the first 2X wedge gets "Hang5" and the second
			// gets "Carve". Each pool limits how many wedges of that value a wheel can hold.
			switch (level)
			{
				case 1:		
					anims = new Dictionary<int, Stack<string>>
					{
						{2, new Stack<string>(new[] { "Carve", "Hang5" })},
						{3, new Stack<string>(new[] { "Aerial" })},
					};
					break;	

				case 2:		
					anims = new Dictionary<int, Stack<string>>
					{
						{2, new Stack<string>(new[] { "CutBack", "Hang10" })},
						{3, new Stack<string>(new[] { "HandStand" })},
						{4, new Stack<string>(new[] { "Aerial" })},
					};
					break;

				case 3:
					anims = new Dictionary<int, Stack<string>>
					{
						{2, new Stack<string>(new[] { "Carve" })},
						{3, new Stack<string>(new[] { "CutBack" })},
						{4, new Stack<string>(new[] { "Hang10" })},
						{5, new Stack<string>(new[] { "HandStand" })},
						{10, new Stack<string>(new[] { "Aerial" })},
					};
					break;
			}

			foreach (ValraVexWedges wedge in values)
			{
				
				GameObject transitionEffect = WheelPiecesReference[i].transform.Find("WheelTransitionBurst")
					.gameObject;
				if(transitionEffect != null && !instant)
				{
					transitionEffect.SetActive(true);
					transitionEffect = null;
				}
				
				// All four overlays and the label are hidden first, so only the one matching the
				// Key ends up visible.
				WheelPiecesReference[i].transform.Find("Chips").gameObject.SetActive(false);
				WheelPiecesReference[i].transform.Find("Trick").gameObject.SetActive(false);
				WheelPiecesReference[i].transform.Find("SurfCup").gameObject.SetActive(false);
				WheelPiecesReference[i].transform.Find("WipeOut").gameObject.SetActive(false);
				wheelTexts[i].gameObject.SetActive(false);

				if (wedge.Key == "CHIPS")
				{
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"),
						SoundList.ValraVex_BonusWheel_hilight, 0.5f);
					wheelTexts[i].wordWrapWidth = horizontalDisplay ? 100000 : 1;
					wheelTexts[i].gameObject.SetActive(true);

					// The callback captures i, which only advances after this load has been
					// awaited.
					yield return AssetBundleManager.GetAssetFromBundle<Material>(
						"main",
						"FontData/System_CoopBlackShaded-Whitematerial",
						(fontMaterial) =>
						{
							wheelTexts[i].GetComponent<Renderer>().material =
								fontMaterial;
						}, false, false,
						false, true);

					wheelTexts[i].color = Color.black;

					WheelPiecesReference[i].transform.Find("Chips").gameObject.SetActive(true);
					tk2dTextMeshUtils.SetText(wheelTexts[i], NumberFormatter.FormatNumber(wedge.Value,
						NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2));

					// Even wedges are white and odd wedges are tinted.
					ValraVexUpdateWedgeColor(i, i % 2);
					wheelTexts[i].Commit();

					// The comparison starts against values[0] whatever its kind. Example:
					// [MULTIPLIER 3, CHIPS 500, CHIPS 200] makes index 1 the largest. Once a surf
					// cup has been seen, this stops updating.
					if (!surfCupInWheel && wedge.Value > values[largestIndex].Value)
					{
						largestIndex = i;
					}
				}
				else if (wedge.Key == "MULTIPLIER")
				{
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"),
						SoundList.ValraVex_BonusWheel_hilight_withSplash, 0.5f);

					WheelPiecesReference[i].transform.Find("Trick").gameObject.SetActive(true);

					//inactivate all animation kids
					foreach (Transform trans in WheelPiecesReference[i].transform.Find("Trick/Tricks").transform)
					{
						trans.gameObject.SetActive(false);
					}

					//assign an animation to a multiplier
					string animVal = anims[wedge.Value].Pop();
					// The popped name must match a child under Trick/Tricks.
					WheelPiecesReference[i].transform.Find("Trick/Tricks/" + animVal).gameObject.SetActive(true);
					tk2dTextMeshUtils.SetText(
						WheelPiecesReference[i].transform.Find("Trick/Multiplier").GetComponent<tk2dTextMesh>(),
						wedge.Value + "X"
					);

					//wheel bonus data doesnt know what animation
					//a wedge will contain before hand so let it know
					//what animation the multiplier will have
					wedge.animation = animVal;
				}
				else if (wedge.Key == "SURF CUP")
				{
					WheelPiecesReference[i].transform.Find("SurfCup").gameObject.SetActive(true);
					surfCupInWheel = true;
					// The surf cup takes the largest slot and suppresses the chip highlight at the
					// end.
					largestIndex = i;
				}
				else
				{
					// Any other Key shows the WipeOut overlay.
					WheelPiecesReference[i].transform.Find("WipeOut").gameObject.SetActive(true);
				}

				if (!instant)
				{
					// Staggers the reveal, so 12 wedges take about 0.78 seconds.
					yield return new WaitForSeconds(0.065f);
				}

				i++;

			}

			// If no chip wedge beat the first entry, wedge 0 is the one highlighted.
			if (!surfCupInWheel)
			{
				wedges[largestIndex].GetComponentInChildren<tk2dSprite>()
					.SetSprite("valraVex_bonusWedgeWhite");

				ValraVexUpdateWedgeColor(largestIndex, 0);
			}
		}
	} 
}
