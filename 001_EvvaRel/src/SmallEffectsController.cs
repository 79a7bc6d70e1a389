/*
 * Spawns short-lived UI effects from asset bundles and sequences them with coroutines timed on
 * TimeManager real time. These include flying loyalty-chip and XP icons with a completion
 * callback, a meter level-up spin and burst, tap sparkles, attached child effects, and a bounce on
 * a target. The loading coroutines yield on AssetBundleManager.GetAssetFromBundle, whose callback
 * builds the object, and then wait fixed delays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class SmallEffectsController : EffectsControllerBase
{
	/// <summary>
	/// The clock starts before the bundle load, so the 3.25 s wait includes load time, and the
	/// callback fires when that wait ends. claimId defaults to long.MinValue and is passed to the
	/// chips unchanged.
	/// </summary>
	public IEnumerator coCreateLoyaltyChips(Vector3 pos, System.Action loyaltyDooberComplete = null, long claimId = long.MinValue)
	{
		float startTime = TimeManager.GetInstance().RealTime;
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/widgets/Loyalty_Return", (prefab) =>
		{
			GameObject loyaltyChipObj = GameObject.Instantiate(prefab);
			LoyaltyChipsFly chipsFly = loyaltyChipObj.GetComponent<LoyaltyChipsFly>();
			chipsFly.setClaimId(claimId);
			loyaltyChipObj.transform.parent = ScreenUtils.GetSubview();
			// Puts the chips 10 units below pos; the x term adds nothing.
			loyaltyChipObj.transform.position = pos + Vector3.right * 0f - Vector3.up * 10.0f;
		});

		//wait three and a quarter seconds
		while (TimeManager.GetInstance().RealTime - startTime < 3.25f)
		{
			yield return null;
		}

		if (loyaltyDooberComplete != null)
		{
			loyaltyDooberComplete();
		}
	}

	/// <summary>
	/// Same timing and placement as the loyalty chips, with an int claim id.
	/// </summary>
	public IEnumerator coCreateXpIcons(Vector3 pos, int claimId, System.Action xpDooberComplete = null)
	{
		float startTime = TimeManager.GetInstance().RealTime;
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/widgets/Xp_Return", (prefab) =>
		{
			GameObject xpObj = GameObject.Instantiate(prefab);
			XpIconsFly xpFly = xpObj.GetComponent<XpIconsFly>();
			xpFly.setClaimId(claimId);
			xpObj.transform.parent = ScreenUtils.GetSubview();
			xpObj.transform.position = pos + Vector3.right * 0f - Vector3.up * 10.0f;
		});

		//wait three and a quarter seconds
		while (TimeManager.GetInstance().RealTime - startTime < 3.25f)
		{
			yield return null;
		}

		if (xpDooberComplete != null)
		{
			xpDooberComplete();
		}
	}

	public IEnumerator coCreateLevelMeterLevelUpEffect(int level, LevelMeter levelMeter)
	{
		return coCreateMeterLevelUpEffect(level, levelMeter.gameObject);
	}

	/// <summary>
	/// The VIP meter shows the player's level as the level meter does, and levels up the same way.
	/// </summary>
	public IEnumerator coCreateVIPMeterLevelUpEffect(int level, VIPMeter vipMeter)
	{
		return coCreateMeterLevelUpEffect(level, vipMeter.gameObject);
	}

	/// <summary>
	/// Sequence from its start: 1 s pause, then 1 s spin (rotationSpeedY 1800) if the meter has a
	/// child named VIPIcon. After that come the level update, rotation reset and burst load, then 2
	/// s before the burst is destroyed, about 4 s plus load time in all.
	/// </summary>
	private IEnumerator coCreateMeterLevelUpEffect(int level, GameObject levelMeter)
	{
		float startTime = TimeManager.GetInstance().RealTime;

		//wait up to One second 
		while (TimeManager.GetInstance().RealTime - startTime < 1.0f)
		{
			yield return null;
		}

		GameObject vipIcon = GameObjectUtils.GetChildGameObjectByName(levelMeter, "VIPIcon");
		Rotation rotateComponent = null;
		if (vipIcon != null)
		{
			rotateComponent = vipIcon.gameObject.AddComponent<Rotation>();
			rotateComponent.rotationSpeedX = 0.0f;
			rotateComponent.rotationSpeedY = 1800.0f;
		}

		GameObject levelUpEffect = null;

		//wait up to One second 
		startTime = TimeManager.GetInstance().RealTime;
		while (TimeManager.GetInstance().RealTime - startTime < 1.0f)
		{
			yield return null;
		}

		// The level changes while the icon is still spinning, just before the spin stops and the
		// burst appears.
		PlayerProgressManager.GetInstance().UpdatePlayerLevel(level);

		if (vipIcon != null)
		{
			GameObject.Destroy(rotateComponent);
			vipIcon.gameObject.transform.localRotation = Quaternion.identity;
		}

		// Without a VIPIcon child no burst is created, and levelUpEffect is still null when
		// Destroy runs at the end.
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/widgets/Level_Up_Effect", (go) =>
		{
			if (vipIcon != null)
			{
				levelUpEffect = GameObject.Instantiate(go);
				levelUpEffect.transform.parent = vipIcon.transform.parent;
				levelUpEffect.transform.localPosition = vipIcon.transform.localPosition;
			}
		});

		startTime = TimeManager.GetInstance().RealTime;

		//wait up to two seconds 
		while (TimeManager.GetInstance().RealTime - startTime < 2.0f)
		{
			yield return null;
		}

		GameObject.Destroy(levelUpEffect);
	}

	public void CreateTapEffects()
	{
		// Skips the sparkle while two or more touches are down; the mouse position is converted to
		// world space through Camera.main.
		if (Input.touchCount < 2)
		{
			base.StartCoroutine(coInstantiateTouchEffect(Camera.main.ScreenToWorldPoint(Input.mousePosition)));
		}
	}

	public void CreateTapEffectAtPosition(Vector3 position, int layer)
	{
		base.StartCoroutine(coInstantiateTouchEffect(position, layer));
	}

	private IEnumerator coInstantiateTouchEffect(Vector3 pos, int layer = CommonConfig.LAYER_INDEX_TOPUI)
	{
		GameObject particle = null;
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/widgets/Under_Finger_Sparkle_01", (prefab) =>
		{
			particle = UnityEngine.Object.Instantiate(prefab);
			particle.transform.position = pos;
			particle.transform.parent = ScreenUtils.GetSubview();
		});

		// set correct layer.
		Util.SetLayerRecursively(particle, layer);

		// And make it sparkle.
		if (particle != null)
		{
			// Emits 1 particle from the root system, plus 20 from the first child's system when
			// there is a child.
			particle.GetComponent<ParticleSystem>().Emit(1);
			if (particle.transform.childCount > 0)
			{
				particle.transform.GetChild(0).GetComponent<ParticleSystem>().Emit(20);
			}
		}
	}

	/// <summary>
	/// Returns at once without waiting for the load; the child, placed at offset under parent,
	/// reaches the caller only through callback.
	/// </summary>
	public void CreateAndAttachEffects(string bundle, string assetPath, GameObject parent, Vector3 offset, Action<GameObject> callback = null)
	{
		AssetBundleManager.GetAssetFromBundle<GameObject>(bundle, assetPath, (prefab) =>
			{
				GameObject obj = GameObjectUtils.AddNewChild(parent, prefab, offset);
				if (callback != null)
				{
					callback(obj);
				}
			});
	}

	/// <summary>
	/// Reuses an existing BounceScript or adds one; null or inactive objects are skipped.
	/// </summary>
	public IEnumerator coBounceTargetObject(GameObject objToBounce, int newLayer, Vector3 offset, float scale, float shownTime)
	{
		if (objToBounce != null && objToBounce.activeInHierarchy)
		{
			BounceScript bounce = objToBounce.GetComponent<BounceScript>();

			if (bounce == null)
			{
				bounce = objToBounce.AddComponent<BounceScript>();
			}

			bounce.Bounce(newLayer, scale, offset, shownTime);
		}

		yield return null;
	}
}
