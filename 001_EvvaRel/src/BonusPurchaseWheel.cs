using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DorveRo.Network.Models.Purchases;
using System;
using DorveRo.LiteConfig;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class BonusPurchaseWheel : MonoBehaviour {

	private const int NUM_SLICES = 10;		// ChipWheelStandard has 10 wedges, and we want to mimic that
	private const float OFFSET_X = -140;	// the standard wheel is positioned using its x/y position components
	private const float OFFSET_Y = 110;
	private const float MIN_SPIN_TIME = 2f;

	protected bool isReadyToSpin = true;
	private int [] wedgeValues;
	private int[] sortedWedgeValues;

	private GameObject wheelRing;
	private GameObject flipper;
	private GameObject clipOnFlipper;
	protected GameObject spinButton;

	private GameObject ambientWheelEffect;
	private GameObject maxValueWedgeIdleEffect;
	private const float maxValueWedgeIdleEffectY = 300f;

	private const string EFFECT_PREFAB_LOCATION_PREFIX = "prefabs/wheelbonus/effects/";
	private const string WEDGE_EFFECT_LOCATION_PREFIX = "WedgeEffects/";
	private const string WHEEL_EFFECT_LOCATION_PREFIX = "WheelEffects/";
	private const string MAX_VALUE_DEFAULT_EFFECT = "MultiplierWedgeEffect";

	public event Action<int> OnWedgeValueChangeEvent;
	[SerializeField]
	private WheelBonusCore wheelCore;

	private PurchasePackageSpin.Result result;

	public event Action OnChipWheelFinalizeEvent;

	protected bool isWheelUpdateRequired = false;
	protected float spinStartTime;
	/// <summary>
	/// Used in base flow to close out bonus wheel
	/// if not false and behind flow is happening
	/// and wheel must still finish its spin
	/// This ensures that wheel will called AnimateOut
	/// after finished with spin
	/// </summary>
	protected bool isReadyToExit;

	/// <summary>
	/// Takes a WheelBonusCore and checks if there are data model overrides to the slices.
	/// This will allow us to control the slice colors and possible wedge effects from the DM.
	/// </summary>
	private void CheckForWheelCoreOverrides(BonusPurchaseWheelCore wheelCore)
	{
		if(wheelCore == null)
		{
			System.Diagnostics.Trace.TraceError("You need to pass a valid wheel core for proper assignment of possible data overrides");
			return;
		}
		// the availability is tested with system UTC time
		IEnumerable<BonusWheelWedgeData> wedgeData = LiteConfigAdapter.Instance.DataModel.GetAvailableBonusWheelData(System.DateTime.UtcNow);
		if(wedgeData != null)
		{
			foreach(BonusWheelWedgeData data in wedgeData)
			{
				if(data == null)
				{
					continue;
				}

				int index = data.Index;

				// Overrides come from remote data, so an index outside the wedge array is logged
				// and skipped instead of indexing past the end.
				if(index < 0 || index >= wedgeValues.Length)
				{
					System.Diagnostics.Trace.TraceError("specified wedgeindex of value: " + index + " is out of bounds");
					continue;
				}
				// 1. Try and set the wedge color
				try
				{
					// The colour is a hex string with no prefix, parsed as one integer; a bad or
					// null string throws and is logged, and the effect step below still runs for
					// that wedge.
					int colorInt = int.Parse(data.Color, System.Globalization.NumberStyles.HexNumber);

					wheelCore.UpdateWedgeIndexColor(index, Util.col(colorInt));
				}
				catch(System.Exception e)
				{
					System.Diagnostics.Trace.TraceError(e.ToString());
				}


				string effectName = data.Effect;
				// 2. If no effect name, just return early
				if(string.IsNullOrEmpty(effectName))
				{
					continue;
				}

				// If there is an effect Name, then first check that it is a valid effect
				// We do this by comparing it to the effectPrefabs
				string path = Application.dataPath + "/Resources/Bundles/main/" + EFFECT_PREFAB_LOCATION_PREFIX + WEDGE_EFFECT_LOCATION_PREFIX;

				// The effect name is only accepted if a file with that base name exists under the
				// project's Resources folder on disk; when the folder is missing, as in a built
				// player, the effect is requested from the bundle directly.
				DirectoryInfo di = new DirectoryInfo(path);
				if(di.Exists)
				{
					FileInfo [] assetFiles = di.GetFiles();
					foreach(FileInfo file in assetFiles)
					{
						// We must strip out the file extensions
						string fileName = file.Name.Substring(0, file.Name.IndexOf('.'));

						if(string.Equals(effectName, fileName, System.StringComparison.InvariantCultureIgnoreCase))
						{
							StartCoroutine(LoadWedgeEffect(wheelCore.GetWedge(index).transform, effectName));
						}
					}
				}
				else
				{
					StartCoroutine(LoadWedgeEffect(wheelCore.GetWedge(index).transform, effectName));
				}
			}
		}
	}

	protected int GetChipWheelSlicesLength()
	{
		return NUM_SLICES;
	}

	/// <summary>
	/// The indices with the highest value
	/// </summary>
	protected IEnumerable<int> GetLargestValueIndices()
	{
		// Needs setWedgeValues to have run, since element 0 of the descending copy is the maximum.
		// Ties are kept, so two wedges at the top value give two indices.
		var maxValue = sortedWedgeValues [0];

		var indices = new List<int>();

		for(int i = 0; i < wedgeValues.Length; ++i)
		{
			if (wedgeValues [i] == maxValue)
				indices.Add(i);
		}

		return indices.Count > 0 ? indices : null;

	}

	protected int GetChipWheelSliceAtIndex(int i)
	{
		return wedgeValues[i];
	}

	protected void setWedgeValues(int[] values)
	{
		this.wedgeValues = values;
		// Exactly NUM_SLICES values are copied, so the input array must hold at least ten entries
		// or Array.Copy throws.
		this.sortedWedgeValues =  new int[NUM_SLICES];
		Array.Copy(this.wedgeValues, this.sortedWedgeValues, NUM_SLICES);
		// The comparer is reversed so the array runs largest first, e.g. {2,5,3} becomes {5,3,2}.
		Array.Sort(this.sortedWedgeValues, (int a, int b) => {
			return b.CompareTo(a);
		});
	}

	protected int GetChipWheelStopIndex()
	{
		var indexPotentials = new List<int>();

		// When the multiplier appears on several wedges, one of them is picked at random so equal
		// wedges are hit evenly.
		if(wedgeValues != null && result != null)
		{
			// Giving a chance for overriding wedge colors to be the same value, iterate array instead of hash
			for(int i = 0; i < wedgeValues.Length; i++)
			{
				if(result.SpinMultiplier == wedgeValues[i])
				{
					indexPotentials.Add(i);
				}
			}
		}

		if(indexPotentials.Count > 0)
		{
			return indexPotentials[UnityEngine.Random.Range(0, indexPotentials.Count)];
		}
		else
		{
			System.Diagnostics.Trace.TraceError("Spin Multiplier does not match");
			// With no matching wedge, wedge 0 is used, so the wheel still stops but may show a
			// value other than the award.
			return 0;
		}
	}

	protected System.Collections.IEnumerator ShowChipWheelDisplay()
	{
		isWheelUpdateRequired = false;

		// update value texts
		var tempValues = new string[NUM_SLICES];
		for (int i = 0; i < GetChipWheelSlicesLength(); i++)
			tempValues[i] = "" + NumberFormatter.FormatNumber(GetChipWheelSliceAtIndex(i),  NumberFormatter.FORMATTING.SHORT, 2) + "x";

		yield return StartCoroutine(wheelCore.updateDisplayValues(tempValues, false));
	}

	protected IEnumerator WheelSpinFlow()
	{
		while(wheelCore.IsSpinning())
		{
			// Get the current angle from the wheel to determine its pointed wedge's value
			float angle = wheelCore.transform.localRotation.eulerAngles.z;

			// Work in case of the actual rotation time differences
			if(angle + 21.6f >= 360f)
			{
				angle -= 360;
			}
			// wedges are 36 degrees each
			int targetWedge = Mathf.Abs(Mathf.FloorToInt((angle + 21.6f) / 36));

			if(OnWedgeValueChangeEvent != null)
			{
				OnWedgeValueChangeEvent(wedgeValues[targetWedge]);
			}

			yield return null;
		}
	}

	protected IEnumerator StopWheelAtIndex(int wheelIndex, Action completionCallback)
	{	
		// The wheel spins for at least MIN_SPIN_TIME in unscaled time, so a fast server reply does
		// not cut the spin short; e.g. a reply after 0.5s adds a 1.5s wait.
		float spinTimeToElapsed = Time.unscaledTime - spinStartTime;
		float startWaitTime;

		if(spinTimeToElapsed < MIN_SPIN_TIME)
		{
			startWaitTime = Time.unscaledTime;

			while(Time.unscaledTime - startWaitTime < MIN_SPIN_TIME - spinTimeToElapsed)
			{
				yield return null;
			}
		}

		yield return StartCoroutine(wheelCore.StopSpinAtWedgeIndex(wheelIndex));

		startWaitTime = Time.unscaledTime;

		while(Time.unscaledTime - startWaitTime < .5f)
		{	
			yield return null;
		}

		// The status is set to stopped only after the landing animation and a half-second pause,
		// so the finalize callback runs on a wheel that has settled.
		this.wheelCore.SetStatusStopped();

		if(completionCallback != null)
			completionCallback();
	}

	protected IEnumerator BuildGameView()
	{
		GameObject root = new GameObject("PurchaseBonusRoot");
		root.transform.parent = this.transform;
		root.transform.localPosition = new Vector3(0, 0, 50);

		WheelBonusCore wc = wheelCore.GetComponent<WheelBonusCore>();

		wc.rampUpTime = 1.53f;
		wc.rampUpTargetAngle = -87f;
		wc.excessVelocityScale = 6f;
		wc.wheelStopAnglePad = 720;

		wheelCore.transform.parent = root.transform;
		wheelCore.transform.localPosition = new Vector3(77, -174, -50);
		wheelCore.transform.localScale = new Vector3(.65f, .65f, 1);


		flipper = transform.FindChild("PB_Flipper(Clone)").gameObject;
		flipper.layer = LayerMask.NameToLayer("Dialog");
		flipper.transform.localPosition = new Vector3(77, 350, -15);
		flipper.gameObject.SetActive(true);

		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
			"dailybonus",
			"Prefabs/CenterButton",
			(GameObject prefab) =>
			{
				spinButton = Instantiate(prefab);
				ViewManager.ChangeLayersRecursively(spinButton, "Dialog");
				spinButton.transform.parent = root.transform;
				spinButton.transform.localPosition = new Vector3(77, -174, -50);
				spinButton.transform.localScale = new Vector3(.65f, .65f, 1);

				callAddGlowEffect(spinButton);
			});

		// Instantiate the ambient wheel effect
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
			"main",
			EFFECT_PREFAB_LOCATION_PREFIX + WHEEL_EFFECT_LOCATION_PREFIX + "MultiplierWheelEffect",
			(GameObject prefab) =>
			{
				ambientWheelEffect = Instantiate(prefab);
				ambientWheelEffect.transform.parent = root.transform;
				ambientWheelEffect.transform.localPosition = wheelCore.transform.localPosition;
				ambientWheelEffect.AddComponent<UnpausableEffect>().AppendToChildren();
			});
	
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
			"dailybonus",
			"prefabs/WheelRing",
			(GameObject prefab) =>
			{
				wheelRing = Instantiate(prefab);
				ViewManager.ChangeLayersRecursively(wheelRing, "Dialog");
				wheelRing.transform.parent = root.transform;
				wheelRing.transform.localPosition = new Vector3(77, -174, -50);
				wheelRing.transform.localScale = new Vector3(.65f, .65f, 0);
			});

		// The wedges for all tied top values get the default idle effect, one after another.
		var maxIndexWedges = wheelCore.GetWedges(GetLargestValueIndices());

		// Add the wedge idle effects
		foreach(GameObject wedgeObject in maxIndexWedges)
		{
			if(wedgeObject == null)
			{
				continue;
			}

			yield return StartCoroutine(LoadWedgeEffect(wedgeObject.transform, MAX_VALUE_DEFAULT_EFFECT));
		}

		ChangeLayer(root);

		// hardcode position/rotation of wheel
		this.transform.eulerAngles = new Vector3(0, 0, 270);
		this.transform.localPosition = new Vector3(-680f, this.transform.localPosition.y, this.transform.localPosition.z);	
	}

	private IEnumerator LoadWedgeEffect(Transform applyToMe, string effectName)
	{
		if(applyToMe == null)
		{
			System.Diagnostics.Trace.TraceError("The transform you are trying to apply an effect to for bonus purchase wheel is null!");
			yield break;
		}

		// Load the max value wedge idle effect
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
			"main",
			EFFECT_PREFAB_LOCATION_PREFIX + WEDGE_EFFECT_LOCATION_PREFIX + effectName,
			(GameObject prefab) =>
			{
				if(prefab == null)
				{
					System.Diagnostics.Trace.TraceError("Wedge effect not found: " + effectName);
					return;
				}

				// This field holds only the most recently loaded effect; earlier instances stay
				// parented to their wedges.
				maxValueWedgeIdleEffect = Instantiate(prefab);
				maxValueWedgeIdleEffect.transform.parent = applyToMe;
				
				// Adjust the position so that the effect will not intersect the wheel text
				const string spriteChildAlias = "Sprite";
				Transform wedgeSprite = applyToMe.FindChild(spriteChildAlias);

				if(wedgeSprite != null)
				{
					tk2dSprite tkSprite = wedgeSprite.GetComponent<tk2dSprite>();

					if(tkSprite != null)
					{
						// The effect is raised half the sprite's untrimmed height up the wedge,
						// away from the value text.
						float newY = (tkSprite.CurrentSprite.GetUntrimmedBounds().size.y * .5f);

						// Set the new position of the effect, including a new Z which brings it closer to the camera
						// to solve depth collisions
						maxValueWedgeIdleEffect.transform.localPosition = new Vector3(0f, newY, -2f);
					}
					
					// Reset the rotation to be axis aligned
					maxValueWedgeIdleEffect.transform.localRotation = Quaternion.identity;

					maxValueWedgeIdleEffect.AddComponent<UnpausableEffect>().AppendToChildren();
				}
			});


	}
	
	protected virtual void ChangeLayer(GameObject root)
	{
		ViewManager.ChangeLayersRecursively(root, "Dialog");
	}

	private void HandleChipWheelFinalize()
	{
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_dailybonus_widow_appear, 0.5f);
		isReadyToSpin = true;

		if(OnChipWheelFinalizeEvent != null)
		{
			OnChipWheelFinalizeEvent();
		}
	}

	/// <summary>
	/// Collects the bonus. Animates this dialog out and adds the chips from the bonus to our total.
	/// This needs to be done after the animation to ensure everything transitions to back whole again
	/// and there is no Dialog overlay when adding the bonus. Its essentially the same as OnSpinAgain()
	/// but without the new spin.
	/// </summary>
	/// <param name='button'>
	/// Button.
	/// </param>
	private void OnCollectBonus(BaseButton button)
	{
		// The button is disabled first, so a second tap cannot start a second AnimateOut.
		button.ChangeState(BaseButton.ButtonStateEnum.Disabled, true, true);
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_back_button, 1f);
		StartCoroutine(AnimateOut());
	}

	private IEnumerator AnimateOut()
	{
		float startWaitTime = Time.unscaledTime;

		while(Time.unscaledTime - startWaitTime < .4f)
		{
			yield return null;
		}

		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_hourly_bonus_chip_win, 0.5f);
		EffectsManager.GetInstance().SpawnChipDoobers(new Vector3[]{wheelCore.transform.position}, 5);
		
		// Wait for all of the happy coins to animate out
		startWaitTime = Time.unscaledTime;

		while(Time.unscaledTime - startWaitTime < 1.7f)
		{
			yield return null;
		}
		
		startWaitTime = Time.unscaledTime;
		
		while(Time.unscaledTime - startWaitTime < .4f)
		{	
			yield return null;
		}

		StartCoroutine(coTransitionToPrevious());
	}

	private IEnumerator coTransitionToPrevious()
	{
		// Waiting one frame lets the current frame finish before the transition.
		yield return null;
		EventManager.OnTransitionToPrevious();
	}

	protected void callAddGlowEffect(GameObject spinGO) {
		EffectsManager.GetInstance().AddGlowEffectToButton(spinGO, "dailybonus", "prefabs/effects/SpinButtonIdleEffect");
	}
	
	/// <summary>
	/// Spins the wheel to a specific index. Once spin is complete, give player their reward.
	/// </summary>
	public void SpinButtonPressed(PurchasePackageSpin.Result spinResult)
	{
		// Re-entry is blocked both while spinning and until the finalize handler sets
		// isReadyToSpin back to true.
		if (wheelCore.IsSpinning() || !isReadyToSpin)
			return;

		isReadyToSpin = false;

		wheelCore.Spin();
		spinStartTime = Time.unscaledTime;
		// The result must be set before GetChipWheelStopIndex is evaluated on the next line, which
		// reads it.
		result = spinResult;
		StartCoroutine(this.StopWheelAtIndex(this.GetChipWheelStopIndex(), HandleChipWheelFinalize));
		StartCoroutine(this.WheelSpinFlow());

		EffectsManager.GetInstance().ClearWheelEffects();
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_bonuswheel_spin_buttonclick, 0.5f);
	}

	/// <summary>
	/// This prepares what is essentially its own instance of the wheel for purchase
	/// called from PrepWheelsOnRuntime, for this to be usable its game object must be active
	/// </summary>	
	/// <param name="values">
	/// Wedge multiplier values
	/// </param>
	public IEnumerator PrepareWheel( int [] values, int setIndex = -1)
	{
		setWedgeValues(values);
		(this.wheelCore as BonusPurchaseWheelCore).MaxWedgeIndices = this.GetLargestValueIndices();
		yield return StartCoroutine(wheelCore.BuildWheel());
		wheelCore.transform.parent = this.transform;
		(this.wheelCore as BonusPurchaseWheelCore).PrepareMaxWedgeColors();
		yield return StartCoroutine(this.BuildGameView());
		// Remote overrides are applied after the view is built, so they replace the top-value
		// colours and can add effects to wedges that exist by now.
		this.CheckForWheelCoreOverrides (this.wheelCore as BonusPurchaseWheelCore);
		yield return StartCoroutine(this.ShowChipWheelDisplay());

		//for recovery rotate the wheel to index recovery by the offset amount
		if(setIndex != -1)
		{
			// For recovery the wheel is turned by whole wedges, e.g. index 3 of ten gives 108
			// degrees.
			float rot = setIndex * (360f/values.Length);
			wheelCore.transform.eulerAngles = new Vector3(wheelCore.transform.eulerAngles.x, wheelCore.transform.eulerAngles.y, wheelCore.transform.eulerAngles.z + rot);
		}
	}

	public int GetLargestMultiplierValue()
	{
		// Throws if PrepareWheel has not run, since the sorted array is null until then.
		return this.sortedWedgeValues[0];
	}
}
