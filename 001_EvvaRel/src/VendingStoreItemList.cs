/*
 * Loads the vending tile prefab from a bundle and lays out credit products as a two-column grid
 * under this object. Products are ranked by total credits to choose each tile's chip-stack colour,
 * and each tile is moved by additive offsets after it is parented. After the grid is built, the
 * same store-view analytics as the standard list are sent.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using DorveRo.Network;
using Facebook.Unity;

public class VendingStoreItemList : MonoBehaviour
{
    const float ITEM_SPACING = 145f;

    string bundleName;

    // object ref
    GameObject storeItemPrefab;
    // For applying Vending Machine colored effects on dynamic assets (initialized from vendingstoredialog.cs)
    private SpriteDataReferences spriteDataRefs;

    /// <summary>
    /// The prefab and sprite references are stored in the load callback, and CreateItems runs only
    /// after the load has finished.
    /// </summary>
    IEnumerator coLoadPrefabsAndCreateList(Action<IapProduct> buyCallback, SpriteDataReferences sprDataRefs = null)
    {
        yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
               bundleName,
                "prefabs/Widgets/VendingStoreItem",
               (prefab) =>
               {
                   storeItemPrefab = prefab;
                   spriteDataRefs = sprDataRefs;
               },
               false, false, false);

        CreateItems(buyCallback);
    }

    /// <summary>
    /// Requests chip packages and builds a tile for each credit product in the order received,
    /// while tracking the highest bonus percent for the show-menu event.
    /// </summary>
    void CreateItems(Action<IapProduct> buyCallback)
    {
        UniversalIAPManager.GetInstance().GetPurchasableProducts(
            (purchasableProducts) =>
            {
                //Facebook Analytics
                int maxBonus = 0;
                int itemCount = 0;

                // Position related
                int STAR_X = -486; // value based config
                int LIKE_Y = 250; // value based config

                // Traced: tile 0 gets x -486 and y 250; tile 1 gets x 490 (976 - 486) and y 250;
                // tile 2 returns to x -486 on the next row with y -95 (250 - 345). These are
                // offsets added to each tile's local position after parenting.
                int X_SHIFT = 976; // value based config
                int LIKE_SHIFT = 345; // value based config

                int tableXCount = 0;

                int tableYCount = 0;
                long maxChips = 0;
                int chipStackValue = 0;

                // build a map of product to color value
                var orderedChipProducts = purchasableProducts
                    .Where(prod => prod.ProductType.Equals(IapProductProductTypes.CREDITS))
                    .ToList();
                // Sorting ascending by total credits gives ranks from 1, so totals 500, 100 and
                // 2000 map to 2, 1 and 3. The dictionary is keyed by product, so a product listed
                // twice would make ToDictionary throw.
                orderedChipProducts.Sort((x, y) => x.CreditsTotal.CompareTo(y.CreditsTotal));
                var chipProductColorMap = orderedChipProducts.ToDictionary(x => x, y => orderedChipProducts.IndexOf(y) + 1);

                foreach (IapProduct product in purchasableProducts)
                {
                    if (product.ProductType == IapProductProductTypes.CREDITS)
                    {
                        if (maxChips < product.CreditsTotal)
                        {
                            maxChips = product.CreditsTotal;
                            chipStackValue++;
                        }

                        // The rank from the map is what sets chipStackValue for this tile.
                        chipStackValue = chipProductColorMap[product];
                        GameObject baseObj = SpriteCollectionRefUtil.InstantiateWithPlaceholders(storeItemPrefab, spriteDataRefs);
                        // Assigning parent directly keeps the world position, so the offsets below
                        // apply on top of the resulting local position.
                        baseObj.transform.parent = this.transform;

                        // pass value to base object
                        VendingStoreItem item = new VendingStoreItem(product, chipStackValue, baseObj, buyCallback);

                        item.SetY(tableYCount * -LIKE_SHIFT + LIKE_Y);
                        item.SetX(tableXCount * X_SHIFT + STAR_X);
                        item.SetZ(-7);

                        // Keeps the largest bonus percent seen, reported later as "v"; with no
                        // credit products it stays 0.
                        maxBonus = maxBonus < item.productDetail.BonusCreditsPercent ? item.productDetail.BonusCreditsPercent : maxBonus;

                        itemCount++;
                        // The column flips between 0 and 1 after each tile, and the row count
                        // grows each time it returns to 0, so tiles fill left then right before
                        // moving down a row.
                        tableXCount = itemCount % 2;
                        tableYCount += (tableXCount == 0) ? 1 : 0;
                    }
                }

                DorveRo.Analytics.UniversalAnalyticsManager.Instance.LogEventWithParameters(
                    ConfigManager.Analytics.GetCommonTrackingEvent(DorveRo.Analytics.TrackingCommon.IAP_ShowBuyChipMenu),
                    new Dictionary<string, string>()
                    {
                        {"st2", DorveRo.Analytics.AnalyticsConfig.LastStoreViewSource},
                        {"st3", IapProductProductTypes.CREDITS.ToString()},
                        {"v", maxBonus.ToString() }
                    },
                    new Dictionary<string, string>()
                    {
                        { "GameView", ViewManager.GetInstance().GetTopViewName()}
                    });
                FB.AppEvents.LogEvent("OpenStore");
                DorveRo.Analytics.UniversalAnalyticsManager.Instance.LogEvent(ConfigManager.Analytics.GetCommonTrackingEvent(DorveRo.Analytics.TrackingCommon.IAP_ClickOpenStore), false);
            },
            PurchaseBundlesType.ChipPackages
            );
    }

    public IEnumerator coLoad(Action<IapProduct> buyCallback, string bundleName)
    {
        this.bundleName = bundleName;
        // Yielding on the nested coroutine makes callers wait until the prefab is loaded and the
        // product request is issued.
        yield return StartCoroutine(coLoadPrefabsAndCreateList(buyCallback));
    }

    // with sprDataRefs
    public IEnumerator coLoad(Action<IapProduct> buyCallback, string bundleName, SpriteDataReferences sprDataRefs)
    {
        this.bundleName = bundleName;
        yield return StartCoroutine(coLoadPrefabsAndCreateList(buyCallback, sprDataRefs));
    }
}
