/*
 * A gift-box reward that labels an XP amount. When it is opened, it spins its icon and flies the
 * whole reward along a Catmull-Rom spline toward the level meter's VIP icon, then refreshes the
 * VIP display in EndEffect. Both the prefab and the path come from the "dailybonuschest" bundle.
 * The path's first control point is replaced with this object, so the flight starts where the
 * reward currently is.
 */
using UnityEngine;
using System.Collections;

public class XPReward : GiftBoxReward
{
    public GameObject XPIcon;

    public static IEnumerator CreateXPReward(GiftBox owner, int amount)
    {
        GameObject rewardGO = null;

        yield return AssetBundleManager.GetAssetFromBundle<GameObject>("dailybonuschest",
                                                                       "Prefabs/XPReward",
                                                                       prefab => { rewardGO = UnityEngine.Object.Instantiate(prefab); },
                                                                       false, false, false, true);

        XPReward reward = rewardGO.GetComponent<XPReward>();
        reward.Owner = owner;
        reward.GiftAmount = amount;
        owner.InitializeWithReward(reward);

        // The newline puts "XP" on a second line under the amount.
        tk2dTextMeshUtils.SetText(reward.RewardText, amount + " \nXP");
    }

    protected override IEnumerator coDooberReward()
    {
        yield return StartCoroutine(Base_coDooberReward());

        LevelMeter levelMeter = ViewManager.GetInstance().GetMainView().GetLevelMeter();

        GameObject pathGO = null;

        yield return AssetBundleManager.GetAssetFromBundle<GameObject>("dailybonuschest",
                                                                       "prefabs/DoubleXPPathCatMullRom",
                                                                       prefab => { pathGO = UnityEngine.Object.Instantiate(prefab); },
                                                                       false, false, false, true);

        float flightTime = 1f;
        // The path object stays inactive and only its points are read; parenting it to the VIP
        // icon at a fixed local offset places its control points relative to that icon.
        pathGO.SetActive(false);
        pathGO.transform.parent = levelMeter.vipIcon.transform;
        pathGO.transform.localPosition = new Vector3(100.0f, 25.0f, 0.0f);
        AutoRotate rotate = XPIcon.AddComponent<AutoRotate>();
        rotate.RotateSpeedY = 360.0f * 2.0f;
        SplineCurveCatmullRom path = pathGO.GetComponent<SplineCurveCatmullRom>();
        path.controlPoints[0] = this.gameObject;

        GoTween tween = Go.to(gameObject.transform,
                              flightTime,
                              new GoTweenConfig()
                              .positionPath(new GoSpline(path.GetSplinePointList()), false));
        tween.easeType = GoEaseType.QuadIn;

        transform.scaleTo(flightTime, .33f).easeType = GoEaseType.QuadIn;
        // The label fades out during the first third of the flight, which is 1/3 of a second with
        // flightTime at 1.
        StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(RewardText, 0.0f, flightTime / 3f));

        // The path is destroyed after 1.5 seconds, once the one-second tween that follows it has
        // finished.
        GameObject.Destroy(pathGO, flightTime * 1.5f);

        yield return StartCoroutine(tween.waitForCompletion());

        XPIcon.SetActive(false);

        yield return new WaitForSeconds(2.0f);
    }

    public override IEnumerator EndEffect()
    {
        EventManager.OnUpdateVipDisplay();
        yield return StartCoroutine(Base_EndEffect());
    }
}
