/*
 * Abstract singleton through which the rest of the game asks for visual effects: most methods pass
 * the call to a win-celebration, small-effects or wheel-game controller, often as a coroutine
 * started on this manager. Each controller is added on first use as a component of one
 * "EffectsControllers" child object. It also steps tweens frame by frame with TimeManager's delta
 * time, adds a delayed glow effect to a spin button, and keeps a "DefaultEffectsRoot" object that
 * holds effects until they are moved under a new parent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DorveRo.Network;

/// <summary>
/// Advent of new type of particle effects require this kind of structure to contain those assets and effects
/// 
/// The function of this manager class is to spawn these effects where and when it's required.
/// </summary>
public abstract class EffectsManager : Manager
{

	/// <summary>
	/// Backing field for GetInstance, which passes it by ref to Manager.GetInstance.
	/// </summary>
	protected static EffectsManager instance;

	protected GameObject defaultRoot = null;
	/// <summary>
	/// Created on first access and parented to this manager, so every lazily added controller lives
	/// on the same child object.
	/// </summary>
	protected GameObject Controllers
	{
		get {
			if (controllers == null) {
				controllers = new GameObject("EffectsControllers");
				controllers.transform.parent = transform;
			}
			return controllers;
		}
	}
	protected GameObject controllers = null;

	protected WinCelebrationEffectsController winCelebrationEffectsController;
	protected SmallEffectsController smallEffectsController;
	protected WheelGameEffectsController wheelGameEffectsController;

	public GameObject BtnIdleObj = null;

	public abstract void PlayEffectWhenSpin (GameObject objToAdd);

	public bool bgFxEnabled = true;
	protected bool tapEffectEnabled = true;
	public bool shouldShowShroud = true;

	public static EffectsManager GetInstance()
	{
		return Manager.GetInstance<EffectsManager>(ref instance);
	}

	/// <summary>
	/// Waits four seconds, then loads the prefab from the bundle and places it under the button at
	/// a fixed local offset; if the button was destroyed in the meantime the prefab is not
	/// instantiated.
	/// </summary>
	protected IEnumerator coAddGlowEffectToButton(GameObject objToAdd, string bundle, string path)
	{
		yield return new WaitForSeconds(4.0f);

		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
			bundle, path,  (GameObject prefab) => {
				if (objToAdd != null) {
					GameObject obj = GameObject.Instantiate(prefab);
					obj.transform.parent = objToAdd.transform;
					obj.transform.localPosition = new Vector3(-10, 4f, -15);
					BtnIdleObj = obj;

					SpinButtonBase spinBtn;
					spinBtn = objToAdd.GetComponent<SpinButtonBase>();
					if (spinBtn != null) {
						spinBtn.sparkles = obj.GetComponentInChildren<ParticleSystem>();
					}
					// A spin button that is not accepting input gets its sparkles' emission turned
					// off and the effect moved to the transparent layer.
					if (spinBtn != null && !spinBtn.IsAcceptingInput) {
						if (spinBtn.sparkles != null) {
							ParticleSystem.EmissionModule em = spinBtn.sparkles.emission;
							em.enabled = false;
						}
						CameraUtils.SetLayerRecursively(obj.gameObject, CommonConfig.LAYER_INDEX_TRANSPARENT);
					}

				}
			}, false);
	}

	/// <summary>
	/// Pauses the tween and steps it here with TimeManager's delta time, ending early when its
	/// target is gone; for a Unity object, Equals(null) is true once it has been destroyed even
	/// though the reference is not null. The tween is then completed and destroyed either way.
	/// </summary>
	public IEnumerator coForceTweenPlay(GoTween tween)
	{
		tween.pause();
		while (tween.totalElapsedTime < tween.totalDuration && tween.target != null && !tween.target.Equals(null)) {
			tween.update(TimeManager.GetInstance().DeltaTime);
			yield return null;
		}
		tween.complete();
		tween.destroy();
	}
	public void ForceTweenPlay (GoTween tween)
	{
		StartCoroutine(coForceTweenPlay(tween));
	}

	public virtual SmallEffectsController SmallEffectsCtrller
	{
		get
		{
			if ( smallEffectsController == null ) {
				smallEffectsController = Controllers.AddComponent<SmallEffectsController>();
			}

			return smallEffectsController;
		}
	}

	public void SetTapEffectEnabled( bool enabled ) 
	{
		tapEffectEnabled = enabled;
	}

	public void CreateTapEffect () 
	{
		if (tapEffectEnabled) {
			SmallEffectsCtrller.CreateTapEffects();
		}
	}

	public void CreateAndAttachEffects (string bundle, string assetPath, GameObject parent, Vector3 offset, System.Action<GameObject> callback = null)
	{
		SmallEffectsCtrller.CreateAndAttachEffects(bundle, assetPath, parent, offset, callback);
	}

	public virtual void BounceTargetObject(GameObject objToBounce)
	{
		// Fixed arguments: layer 16, no offset, scale 1.5 and shown time 0.4, which differ from
		// the overload's defaults of scale 2 and shown time 5.
		StartCoroutine(SmallEffectsCtrller.coBounceTargetObject(objToBounce, 16, Vector3.zero, 1.5f, 0.4f));
	}

	public void BounceTargetObject (GameObject objToBounce, Vector3 offset, float scale = 2, int newLayer = 16, float shownTime = 5)
	{
		StartCoroutine(SmallEffectsCtrller.coBounceTargetObject(objToBounce, newLayer, offset, scale, shownTime));
	}

	public void AddGlowEffectToButton (GameObject objToAdd, string bundle = "main", string path = "prefabs/widgets/SpinButtonIdleEffect")
	{
		StartCoroutine(coAddGlowEffectToButton(objToAdd, bundle, path));
	}


	public virtual WinCelebrationEffectsController WinCelebrationEffectsCtrller
	{
		get
		{
			if ( winCelebrationEffectsController == null ) {
				winCelebrationEffectsController = Controllers.AddComponent<WinCelebrationEffectsController>();
			}

			return winCelebrationEffectsController;
		}
	}
		
	public virtual void CreateVideoBonusCelebration(long chipWin, string winUnit = "", float duration = 2.0f)
	{
		WinCelebrationEffectsCtrller.SpawnFastBonusCelebrationCoins(chipWin, winUnit, duration);
	}

	public virtual void CreateBonusCelebration(long chipWin, string winTitle = "BONUS WIN!", string winUnit = "", string npTitle = "SUCCESS")
	{
		WinCelebrationEffectsCtrller.SpawnBonusCelebrationCoins(chipWin, winTitle, winUnit, npTitle);
	}

	public void CreateHourlyDoobers()
	{
		StartCoroutine(WinCelebrationEffectsCtrller.coCreateHourlyDoobers());
	}

	public void ShowHourlyBonusText( long bonusValue, long vipValue, bool playSFX = true, float playLength = 1.0f ) 
	{
		StartCoroutine(WinCelebrationEffectsCtrller.coShowHourlyBonusText(bonusValue, vipValue, playSFX, playLength));
	}

	public void SpawnChipDoobers( Vector3[] positions, long ammount )
	{
		// Clears the spawn source first; long.MinValue takes the place of the claim id that
		// SpawnChipDoobersWithClaim passes.
		WinCelebrationEffectsCtrller.SetSpawnSource(null);
		WinCelebrationEffectsCtrller.SpawnChipDoobers(positions, ammount, long.MinValue);
	}

	public void SpawnChipDoobersWithClaim( Vector3[] positions, long ammount, long claimId)
	{
		WinCelebrationEffectsCtrller.SetSpawnSource(null);
		WinCelebrationEffectsCtrller.SpawnChipDoobers(positions, ammount, claimId);
	}

	public void CreateLoyaltyChips( Vector3 pos, System.Action loyaltyDooberComplete = null)
	{
		StartCoroutine(SmallEffectsCtrller.coCreateLoyaltyChips(pos, loyaltyDooberComplete, long.MinValue));
	}

	public void CreateLoyaltyChipsWithClaim(Vector3 pos, long claimId, System.Action loyaltyDooberComplete = null)
	{
		StartCoroutine(SmallEffectsCtrller.coCreateLoyaltyChips(pos, loyaltyDooberComplete, claimId));
	}

	public void CreateLevelMeterLevelUpEffect(int level, LevelMeter meter)
	{
		StartCoroutine(SmallEffectsCtrller.coCreateLevelMeterLevelUpEffect(level, meter));
	}

	public void CreateVIPMeterLevelUpEffect(int level, VIPMeter meter)
	{
		StartCoroutine(SmallEffectsCtrller.coCreateVIPMeterLevelUpEffect(level, meter));
	}


	public virtual WheelGameEffectsController WheelGameEffectsCtrller
	{
		get
		{
			if ( wheelGameEffectsController == null ) {
				wheelGameEffectsController = Controllers.AddComponent<WheelGameEffectsController>();
			}

			return wheelGameEffectsController;
		}
	}

	public void CreateWedgeEffect(GameObject wedgeObj, string gameName = null, bool instant = false, bool shouldShowAnimation = true, bool shouldAdd = true)
	{
		StartCoroutine(WheelGameEffectsCtrller.coCreateWedgeEffect(wedgeObj, gameName, instant, shouldShowAnimation, shouldAdd));
	}

	public void SetTextValue(long text)
	{
		StartCoroutine(WheelGameEffectsCtrller.coSetTextValue(text));
	}
	public void DisplayHintText(string s, bool goAway = true, int textSize = 1500, int offset = 0)
	{
		StartCoroutine(WheelGameEffectsCtrller.coDisplayHintText(s, goAway, textSize, offset));
	}

	public void ShowWheelGlint(Vector3 offset)
	{
		WheelGameEffectsCtrller.PlayGlintAnimation(offset);
	}

	public void ClearWheelEffects()
	{
		WheelGameEffectsCtrller.ClearWheelEffects();
	}

	public void SpawnEffectOnWedge(GameObject targetObject, GameObject efxPrefab)
	{
		WheelGameEffectsCtrller.SpawnPassedEffectOnPassedWedge(targetObject, efxPrefab);
	}


	public IEnumerator coClearAllEffects()
	{
		// Clears win-celebration effects and waits for that to finish before clearing wheel
		// effects; either controller is created here if it does not exist yet.
		yield return StartCoroutine(WinCelebrationEffectsCtrller.coClearEffects());
		yield return StartCoroutine(WheelGameEffectsCtrller.coClearEffects());
	}

	public void AttachObjectToDefaultRoot(GameObject objectToAdd)
	{
		// The root is created before the null check, so a call with null still leaves an empty
		// root in place.
		if (defaultRoot == null)
		{
			defaultRoot = new GameObject("DefaultEffectsRoot");
		}

		if (objectToAdd == null)
		{
			return;
		}

		objectToAdd.transform.parent = defaultRoot.transform;
	}

	public void ReattachAllDefaultChildren(GameObject newParent)
	{
		if (defaultRoot == null || newParent == null)
		{
			return;
		}

		// Always moves child 0, because reparenting removes it from defaultRoot and shifts the
		// rest down; the loop ends when none remain, logging once per moved child.
		while (defaultRoot.transform.childCount > 0)
		{
			defaultRoot.transform.GetChild(0).transform.parent = newParent.transform;
			PSLog.Log(this, "Parenting defaultRoot effects item to new parent: " + newParent);
		}
	}
}
