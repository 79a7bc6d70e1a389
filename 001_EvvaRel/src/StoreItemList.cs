/*
 * Loads the store-row prefabs from an asset bundle one after another, then lays out a vertical
 * list of credit products under this object. Either coLoad overload stores the bundle name and
 * runs the loader as a nested coroutine, so a caller yielding on coLoad resumes once the prefabs
 * are loaded and the product request has been issued. The products arrive through a callback,
 * where rows are built 145 units apart and store-view analytics are sent.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DorveRo.Network;
using System.Collections;
using Facebook.Unity;

public class StoreItemList: MonoBehaviour
{
    /// <summary>
    /// Vertical distance between rows: row 0 sits at y 0, row 1 at -145 and row 2 at -290.
    /// </summary>
    const float ITEM_SPACING = 145f;
    string bundleName;
    StoreItemFactory itemFactory;

    /// <summary>
    /// The four loads run in sequence. The first callback creates the factory and the next three
    /// write container prefabs into it, so the row prefab has to load first or those assignments
    /// have no factory to write into. The sprite references default to null when the caller passes
    /// none.
    /// </summary>
    IEnumerator coLoadPrefabsAndCreateList(Action<IapProduct> buyCallback, SpriteDataReferences sprDataRefs = null)
    {
        yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
               bundleName,
               "prefabs/Widgets/StoreItem",
               (prefab)=>
               {
                   itemFactory = new StoreItemFactory(prefab, sprDataRefs);
               },
               false, false, false);

        yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
            bundleName,
            "prefabs/Widgets/BasicContainer",
            (prefab) => { itemFactory.basicContainerPrefab = prefab; },
            false, false, false);

        yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
            bundleName,
            "prefabs/Widgets/BestValueContainer",
            (prefab) => { itemFactory.bestValueContainerPrefab = prefab; },
            false, false, false);

        yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
            bundleName,
            "prefabs/Widgets/MostPopularContainer",
            (prefab) => { itemFactory.mostPopularContainerPrefab = prefab; },
           false, false, false);

        // Reached only after every yield above has finished, so the factory holds all its prefabs
        // when rows are built.
        CreateItems(buyCallback);
    }

    /// <summary>
    /// Requests chip packages and, in the callback, builds a row for each product of type CREDITS
    /// in the order given; skipped products do not use up a position. The loop keeps the highest
    /// bonus percent seen (bonuses 0, 10 and 25 give 25), which is reported as "v" in the show-menu
    /// event; with no credit products it stays 0. The Facebook OpenStore event and the open-store
    /// click event follow.
    /// </summary>
    void CreateItems(Action<IapProduct> buyCallback)
    {
        UniversalIAPManager.GetInstance().GetPurchasableProducts(
            (purchasableProducts) =>
            {
                //Facebook Analytics
                int maxBonus = 0;
                int itemCount = 0;
                foreach (IapProduct product in purchasableProducts)
                {
                    if (product.ProductType == IapProductProductTypes.CREDITS)
                    {
                        var item = itemFactory.Create(transform, product, buyCallback);
                        item.SetY(itemCount * -ITEM_SPACING);
                        maxBonus = maxBonus < item.productDetail.BonusCreditsPercent ? item.productDetail.BonusCreditsPercent : maxBonus;
                        itemCount++;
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
        // Starting the loader with StartCoroutine and yielding on it makes this coroutine wait
        // until the load and list creation step finish.
        yield return StartCoroutine( coLoadPrefabsAndCreateList(buyCallback));
    }

    // with sprDataRefs
    public IEnumerator coLoad(Action<IapProduct> buyCallback, string bundleName, SpriteDataReferences sprDataRefs)
    {
        this.bundleName = bundleName;
        yield return StartCoroutine(coLoadPrefabsAndCreateList(buyCallback, sprDataRefs));
    }    
}
