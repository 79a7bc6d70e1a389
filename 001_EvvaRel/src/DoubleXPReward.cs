/*
 * Double-XP gift-box reward. The static coroutines load the DoubleXPReward prefab from the
 * "dailybonuschest" bundle and attach it to a GiftBox as a real or fake reward, labelled in
 * minutes. When the reward is collected, coDooberReward flies it along a Catmull-Rom path prefab
 * to the level meter's double-XP buff icon, shrinking it and fading its label, then plays the
 * buff. The icon is hidden during the flight and shown again afterwards, and EndEffect also shows
 * it before running the base end effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DoubleXPReward : GiftBoxReward
{
	public GameObject XPIcon;
	public Animator RotationEffect;

	public static IEnumerator CreateFakeReward(GiftBox owner, int amount)
	{
		// Get DoubleXPReward
		GameObject rewardGO = null;
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
				"dailybonuschest",
				"Prefabs/DoubleXPReward",
				(GameObject prefab) =>
				{
					rewardGO = GameObject.Instantiate<GameObject>(prefab);
				});

		DoubleXPReward reward = rewardGO.GetComponent<DoubleXPReward>();
		reward.Owner = owner;
		reward.GiftAmount = 10;
		owner.AddFakeReward(reward);
		string minuteString = " Minutes";

		// GiftAmount was just set to 10, so the plural label is used here, and it is cleared right
		// after.
		if (reward.GiftAmount == 1)
		{
			minuteString = " Minute";
		}

		reward.RewardText.SetText(reward.GiftAmount.ToString() + minuteString);
		reward.RewardText.SetText(string.Empty);
	}

	public static IEnumerator CreateDoubleXPReward(GiftBox owner, int time)
	{
		// Get DoubleXPReward
		GameObject rewardGO = null;
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
				"dailybonuschest",
				"Prefabs/DoubleXPReward",
				(GameObject prefab) =>
				{
					rewardGO = GameObject.Instantiate<GameObject>(prefab);
				});

		DoubleXPReward reward = rewardGO.GetComponent<DoubleXPReward>();
		reward.Owner = owner;
		reward.GiftAmount = time;
		owner.InitializeWithReward(reward);
		string minuteString = " Minutes";

		// The singular form is used only for exactly 1. Zero or any other value reads " Minutes".
		if (reward.GiftAmount == 1)
		{
			minuteString = " Minute";
		}

		reward.RewardText.SetText(reward.GiftAmount.ToString() + minuteString);
	}

	protected override IEnumerator coDooberReward()
	{
		yield return StartCoroutine(Base_coDooberReward());
		
		LevelMeter levelMeter = ViewManager.GetInstance().GetMainView().GetLevelMeter();
		levelMeter.MeterBuff.ShowBuffIcon(false, MeterBuffController.BuffTypes.DoubleXP);
		
		GameObject pathGO = null;
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
				"dailybonuschest",
				"Prefabs/DoubleXPPathCatMullRom",
				(GameObject prefab) =>
				{
					pathGO = GameObject.Instantiate<GameObject>(prefab);
				});

		yield return new WaitForSeconds(0.2f);

		float flightTime = 1;
		pathGO.SetActive(false);

		// The path is parented to the buff icon's grandparent at local zero. Its first control
		// point is then replaced by this reward, so the curve starts wherever the reward currently
		// is.
		pathGO.transform.parent = levelMeter.MeterBuff.GetBuffIcon(MeterBuffController.BuffTypes.DoubleXP).transform.parent.transform.parent.transform;
		pathGO.transform.localPosition = Vector3.zero;
		SplineCurveCatmullRom path = pathGO.GetComponent<SplineCurveCatmullRom>();
		path.controlPoints[0] = this.gameObject;
		// Over 1 s the reward follows the spline with QuadIn easing while scaling to 0.33, and its
		// text fades out in a third of that time. The path object is destroyed after 1.5 s, once
		// the flight is over.
		GoTween tween = Go.to(gameObject.transform, flightTime, new GoTweenConfig().positionPath(new GoSpline(path.GetSplinePointList(), false), false, GoLookAtType.None, null));
		tween.easeType = GoEaseType.QuadIn;
		RotationEffect.enabled = true;
		
		this.transform.scaleTo(flightTime, 0.33f).easeType = GoEaseType.QuadIn;
		
		StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(RewardText, 0.0f, flightTime / 3));
		
		GameObject.Destroy(pathGO, flightTime * 1.5f);
		
		// Waiting 0.95 s starts the buff animation just before the 1 s flight ends.
		yield return new WaitForSeconds(flightTime - 0.05f);
		yield return StartCoroutine(levelMeter.MeterBuff.ShowBuff(MeterBuffController.BuffTypes.DoubleXP, true));		
		levelMeter.MeterBuff.ShowBuffIcon(true, MeterBuffController.BuffTypes.DoubleXP);
		XPIcon.SetActive(false);
		yield return new WaitForSeconds(2);
	}

	public override IEnumerator EndEffect()
	{
		LevelMeter levelMeter = ViewManager.GetInstance().GetMainView().GetLevelMeter();
		levelMeter.MeterBuff.ShowBuffIcon(true, MeterBuffController.BuffTypes.DoubleXP);
		yield return StartCoroutine(Base_EndEffect());
	}
}
