/*
 * A store dialog that picks an asset bundle, possibly from an active timed promotion, then fills
 * its vending list and applies store styling from that bundle. Start resolves the bundle before
 * calling the base Start. Contents are built either directly from Start or one frame into
 * coAnimateIn, depending on shouldAnimateIn. Building runs ApplyStoreTreatment to completion
 * before the base animate-in starts and the effects are shown. The sprite references from
 * InitializeSpriteDataRefs are used only when the bundle has no promostore asset.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using TrackingCommon = DorveRo.Analytics.TrackingCommon;
using UniversalAnalyticsManager = DorveRo.Analytics.UniversalAnalyticsManager;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class VendingStoreDialog : Dialog
{
    private const float GET_APP_STORE_INFO_TIMEOUT = 10.0f;    
    /// <summary>
    /// When true, timed promotions are ignored and the default bundle and subtitle are used.
    /// </summary>
    public bool useDefaultStore = false; // this is for store preview
    GameObject storeEffectBase;
    private SpriteDataReferences SprDataRefs;
    string bundleName;
    /// <summary>
    /// Effects stay hidden until the packages are built. SetTimedPromo must run before contents are
    /// built, because it may replace bundleName, which ApplyStoreTreatment reads.
    /// </summary>
    protected override void Start()
    {
        bundleName = ConfigManager.Config.GetBundleForStore(ConfigManager.Config.BUNDLE_STORE_VENDING_DEFAULT);
        GameObject body = bodyTransform.gameObject.GetChildGameObjectByName("Base");
        storeEffectBase = body.GetChildGameObjectByName("StoreEffectPlacement");
               
        // Hide all VFX
        if (storeEffectBase)
            storeEffectBase.SetActive(false);

        SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_miscl_cha_ching, 0.5f);

        SetTimedPromo();
        base.Start();

        // Without the animate-in path, contents are built at once; otherwise coAnimateIn builds
        // them.
        if (shouldAnimateIn == false)
        {
            BuildDialogContents();
        }
    }

    public void InitializeSpriteDataRefs(SpriteDataReferences sprDataRefs)
    {
        SprDataRefs = sprDataRefs;
    }

    /// <summary>
    /// Yields one frame and then builds; the base dialog animation is started later by
    /// coShowPackages.
    /// </summary>
    protected override IEnumerator coAnimateIn()
    {
        yield return null;
        BuildDialogContents();
    }
    protected void showEffects()
    {
        if (storeEffectBase)
        {
            storeEffectBase.SetActive(true);
        }
    }
   
    protected override IEnumerator coAnimateOut()
    {
        SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_message_click_vanish_generic_V2_flourish);
        yield return StartCoroutine(Base_Dialog_coAnimateOut());
    }

    /// <summary>
    /// When any timed promotion is active and useDefaultStore is false, the first promotion
    /// supplies the store bundle that replaces bundleName, and its localised subtitle, upper-cased.
    /// Otherwise the subtitle is the fixed "TODAY'S SPECIALS" and the default bundle stays.
    /// </summary>
    void SetTimedPromo()
    {
        var subTitle = bodyTransform.FindChild("Base").FindChild("SaleText").GetComponent<tk2dTextMesh>();

        var promotions = PromoManager.GetInstance().TimedPromoController.GetActiveTimedPromotion();

        if (promotions.Any() && !useDefaultStore)
        {
            var promoDetail = promotions.First();
            bundleName = ConfigManager.Config.GetBundleForStore(promoDetail.Group.BundleId);
            PSLog.Log("PromoId: " + promoDetail.Model.PromoId + " BundleId:" + promoDetail.Group.BundleId);
            tk2dTextMeshUtils.SetText(subTitle, Language.Get(promoDetail.Group.SubTitleText).ToUpper());
        }
        else
        {
            tk2dTextMeshUtils.SetText(subTitle, "TODAY'S SPECIALS");
        }
    }

    /// <summary>
    /// Loads the "promostore" asset from bundleName. If the asset exists, the list is filled from
    /// the default vending bundle and the asset's first group, if any, is applied to this dialog's
    /// transform; a missing group only logs an error. If the asset is missing, the list is filled
    /// from bundleName itself with the stored sprite references.
    /// </summary>
    public IEnumerator ApplyStoreTreatment()
    {
        bool useDownloadedStore = false;

        PromoStoreGroup group = null;

        yield return AssetBundleManager.GetAssetFromBundle<PromoStoreData>(
            bundleName,
            "promostore",
            (storeScriptableObject) =>
        {
            if (storeScriptableObject != null)
            {
                if (storeScriptableObject.groups != null)
                {
                    group = storeScriptableObject.groups.FirstOrDefault();
                }
            }
            else
            {
                useDownloadedStore = true;
            }

        }, true, true, false);

        // Registered before the list loads, so dismissing the dialog always turns off persistence
        // for the chosen bundle.
        SetDismissedCallback(() =>
        {
            AssetBundleManager.GetInstance().SetBundleRefPersistence(bundleName, false);
        });

        VendingStoreItemList storeItemList = bodyTransform.Find("Base/VendingStoreList").GetComponent<VendingStoreItemList>();

        if (!useDownloadedStore)
        {
            yield return StartCoroutine(storeItemList.coLoad(BuyProduct, ConfigManager.Config.GetBundleForStore(ConfigManager.Config.BUNDLE_STORE_VENDING_DEFAULT)));
            if (group)//Found it
            {
                group.apply(transform);
            }
            else
            {
                PSLog.LogError("Could not find active group in promostore for bundle[" + bundleName + "] -> using default store");
            }
        }
        else
        {
            yield return StartCoroutine(storeItemList.coLoad(BuyProduct, bundleName, SprDataRefs));
        }
        
    }    
    void BuildDialogContents()
    {
        StartCoroutine(coShowPackages());
    }

    /// <summary>
    /// Hides Base and destroys every child of Base/ItemList; Unity carries out Destroy at the end
    /// of the frame, so the children remain until then.
    /// </summary>
    void ClearDialogContents()
    {
        bodyTransform.Find("Base").gameObject.SetActive(false);

        foreach (Transform child in bodyTransform.Find("Base/ItemList"))
        {
            GameObject.Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Base must be active before ApplyStoreTreatment, because the list component under it starts
    /// its own coroutines and Unity will not start coroutines on an inactive object.
    /// </summary>
    IEnumerator coShowPackages()
    {

        bodyTransform.Find("Base").gameObject.SetActive(true);

        yield return StartCoroutine(ApplyStoreTreatment());

        StartCoroutine(Base_Dialog_coAnimateIn());

        showEffects();
    }

    /// <summary>
    /// Saves the product's base credits under the string form of IAP_StoreOrigin, stops the dialog
    /// from animating out, then begins the purchase.
    /// </summary>
    void BuyProduct(IapProduct product)
    {
        PlayerPrefs.SetInt(TrackingCommon.IAP_StoreOrigin.ToString(), (int)product.BaseCredits);
        SetShouldAnimateOut(false);
        IAPPurchaser.BuyCredits(product);
    }
}
