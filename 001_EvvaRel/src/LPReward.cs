/*
 * A gift-box reward that shows a loyalty-point amount. When it is opened, it either flies loyalty
 * chips to the main view's loyalty target or, if that target is inactive, plays a burst on the
 * icon instead. Static coroutines load the LPReward prefab from the "dailybonuschest" bundle,
 * attach the instance to its GiftBox and set its label. coDooberReward and EndEffect wrap the base
 * reward's animations.
 */
using UnityEngine;
using System.Collections;

public class LPReward : GiftBoxReward
{
    public GameObject LPIcon;

    /// <summary>
    /// Cleared when the loyalty target is hidden, so that EndEffect skips refreshing the loyalty
    /// display.
    /// </summary>
    private bool shouldUpdateMeter = true;

    public static IEnumerator CreateFakeReward(GiftBox owner, int amount)
    {
        GameObject rewardGO = null;

        yield return AssetBundleManager.GetAssetFromBundle<GameObject>("dailybonuschest",
            "Prefabs/LPReward",
            prefab => { rewardGO = UnityEngine.Object.Instantiate(prefab); },
            false, false, false, true);

        // rewardGO is assigned by the load callback, so it is usable only after the yield above
        // completes.
        LPReward reward = rewardGO.GetComponent<LPReward>();
        reward.Owner = owner;
        reward.GiftAmount = 10;
        owner.AddFakeReward(reward);

        tk2dTextMeshUtils.SetText(reward.RewardText, amount + " Loyalty");

        tk2dTextMeshUtils.SetText(reward.RewardText, string.Empty);
    }

    public static IEnumerator CreateLPReward(GiftBox owner, int amount)
    {
        GameObject rewardGO = null;

        yield return AssetBundleManager.GetAssetFromBundle<GameObject>("dailybonuschest",
            "Prefabs/LPReward",
            prefab => { rewardGO = UnityEngine.Object.Instantiate(prefab); },
            false, false, false, true);

        LPReward reward = rewardGO.GetComponent<LPReward>();
        reward.Owner = owner;
        reward.GiftAmount = amount;
        owner.InitializeWithReward(reward);

        tk2dTextMeshUtils.SetText(reward.RewardText, amount + " Loyalty");
    }

    protected override IEnumerator coDooberReward()
    {
        yield return StartCoroutine(Base_coDooberReward());

        // When the loyalty target is inactive, no claim is added; the icon instead shrinks to
        // nothing under a burst effect after half a second.
        if (ViewManager.GetInstance().GetMainView().GetLoyaltyBezierTarget().gameObject.activeInHierarchy == false)
        {
            shouldUpdateMeter = false;

            GameObject giftBurstPrefab = null;
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>("dailybonuschest",
                "Prefabs/Effects/GiftBoxAwardedBurst",
                prefab => { giftBurstPrefab = prefab; },
                false, false, false, true);

            yield return new WaitForSeconds(0.5f);

            GameObjectUtils.AddAndPosition(giftBurstPrefab, LPIcon);
            LPIcon.transform.scaleTo(.25f, Vector3.zero);
        }
        else
        {
            // The claim for GiftAmount is registered on the main view, and loyalty chips are
            // spawned at the icon's position to travel toward it.
            EffectsManager.GetInstance().CreateLoyaltyChipsWithClaim(LPIcon.transform.position,
                ViewManager.GetInstance().GetMainView().AddLoyaltyClaim(GiftAmount), null);

            yield return new WaitForSeconds(0.5f);

            LPIcon.SetActive(false);
            yield return new WaitForSeconds(2.75f);
        }

        yield return new WaitForSeconds(0.25f);
    }

    public override IEnumerator EndEffect()
    {
        if (shouldUpdateMeter == true)
        {
            EventManager.OnUpdateLoyaltyDisplay();
        }

        yield return StartCoroutine(Base_EndEffect());
    }
}
