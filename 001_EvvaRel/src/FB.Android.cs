/*
 * Builds one store row per in-app product. Create clones the row prefab, fills its price and
 * credit texts, wires the buy button to the row's purchase handler, adds one of three decorative
 * containers, and then shows or hides that container's bonus-wheel and label parts. The container
 * prefabs are public fields set after construction, and each one a product's decoration type can
 * select must be set before Create is called. The order inside Create matters: the bonus-wheel
 * step looks up the container that AddContainerTo has just parented under the row.
 */
using System;

using UnityEngine;

public class StoreItemFactory
{
    /// <summary>
    /// Row prefab, cloned once per Create call; it is set only through the constructors.
    /// </summary>
    GameObject itemPrefab;
    public GameObject basicContainerPrefab;
    public GameObject bestValueContainerPrefab;
    public GameObject mostPopularContainerPrefab;
    /// <summary>
    /// When true, every row gets the basic container whatever its decoration type.
    /// </summary>
    public bool useBasicContainerOnly = false;
    /// <summary>
    /// Sprite references passed to every instantiation; stays null when the one-argument
    /// constructor is used.
    /// </summary>
    private SpriteDataReferences SpriteDataRefs;

    public StoreItemFactory(GameObject prefab)
    {
        itemPrefab = prefab;
    }

    public StoreItemFactory(GameObject prefab, SpriteDataReferences sprDataRefs)
    {
        itemPrefab = prefab;
        SpriteDataRefs = sprDataRefs;
    }

    public StoreItem Create(Transform parent, IapProduct product, Action<IapProduct> buyCallback)
    {
        StoreItem item = new StoreItem(product, buyCallback);

        // The row is instantiated first so the setup steps below have a hierarchy to search.
        item.gameObject = SpriteCollectionRefUtil.InstantiateWithPlaceholders(itemPrefab, SpriteDataRefs);
        // Assigning parent directly keeps the clone's world position, so its local position
        // afterwards is relative to the new parent.
        item.gameObject.transform.parent = parent;

        SetupBuyButton(item);
        SetupDetails(item);
        AddContainerTo(item);
        // Must follow AddContainerTo, because it finds the container as a child of the row.
        SetupBonusWheelOnContainer(item);

        return item;
    }

    /// <summary>
    /// Picks the container prefab from the decoration type. Values gives the best-value container
    /// and Popular the most-popular one. Any other type, or any type while useBasicContainerOnly is
    /// true, gives the basic one. The container sits at local x 20 at unit scale, and Create
    /// ignores the returned object.
    /// </summary>
    private GameObject AddContainerTo(StoreItem item)
    {
        GameObject container;
        if (item.productDetail.DecorationType == DorveRo.Network.IapProductDecorationTypes.Values &&
           useBasicContainerOnly == false)
        {
            container = SpriteCollectionRefUtil.InstantiateWithPlaceholders(bestValueContainerPrefab, SpriteDataRefs);
        }
        else if (item.productDetail.DecorationType == DorveRo.Network.IapProductDecorationTypes.Popular &&
                 useBasicContainerOnly == false)
        {
            container = SpriteCollectionRefUtil.InstantiateWithPlaceholders(mostPopularContainerPrefab, SpriteDataRefs);
        }
        else
        {
            container = SpriteCollectionRefUtil.InstantiateWithPlaceholders(basicContainerPrefab, SpriteDataRefs);
        }

        container.transform.parent = item.gameObject.transform;
        container.transform.localPosition = new Vector3(20, 0, 0);
        container.transform.localScale = Vector3.one;

        return container;
    }

    /// <summary>
    /// Finds the container Create added by its instantiated name, the prefab name followed by
    /// "(Clone)". It checks the basic, best-value and most-popular names in that order and handles
    /// only the first one found. With spin enabled, the wheel is shown; on the best-value and
    /// most-popular containers the two label texts are hidden, while on the basic one the
    /// surrounding Burst is shown along with the wheel. With spin disabled, the opposite applies. A
    /// row with none of these containers is left unchanged.
    /// </summary>
    void SetupBonusWheelOnContainer(StoreItem item)
    {
        Transform placement = null;
        if ((placement = item.gameObject.transform.Find("BasicContainer(Clone)")) != null)
        {
            Transform burstPlacement = placement.transform.Find("Burst");
            Transform wheelPlacement = placement.transform.Find("Burst/BonusWheel");

            if (item.productDetail.SpinEnabled == true)
            {
                wheelPlacement.gameObject.SetActive(true);
                burstPlacement.gameObject.SetActive(true);
            }
            else if (wheelPlacement != null)
            {
                wheelPlacement.gameObject.SetActive(false);
                burstPlacement.gameObject.SetActive(false);
            }
        }
        else if ((placement = item.gameObject.transform.Find("BestValueContainer(Clone)")) != null)
        {
            Transform wheelPlacement = placement.transform.Find("Burst/BonusWheel");
            Transform bestPlacement = placement.transform.Find("Burst/BestText");
            Transform valuePlacement = placement.transform.Find("Burst/ValueText");

            if (item.productDetail.SpinEnabled == true)
            {
                wheelPlacement.gameObject.SetActive(true);

                bestPlacement.gameObject.SetActive(false);
                valuePlacement.gameObject.SetActive(false);
            }
            else
            {
                if (wheelPlacement != null)
                {
                    wheelPlacement.gameObject.SetActive(false);
                }

                bestPlacement.gameObject.SetActive(true);
                valuePlacement.gameObject.SetActive(true);
            }
        }
        else if ((placement = item.gameObject.transform.Find("MostPopularContainer(Clone)")) != null)
        {
            Transform wheelPlacement = placement.transform.Find("Burst/BonusWheel");
            Transform mostPlacement = placement.transform.Find("Burst/MostText");
            Transform popularPlacement = placement.transform.Find("Burst/PopularText");

            if (item.productDetail.SpinEnabled == true)
            {
                wheelPlacement.gameObject.SetActive(true);

                mostPlacement.gameObject.SetActive(false);
                popularPlacement.gameObject.SetActive(false);
            }
            else
            {
                if (wheelPlacement != null)
                {
                    wheelPlacement.gameObject.SetActive(false);
                }

                mostPlacement.gameObject.SetActive(true);
                popularPlacement.gameObject.SetActive(true);
            }
        }        
    }

    /// <summary>
    /// Shows the product's formatted price on the button's Text child, subscribes the row's OnBuy
    /// to presses and stores the product in the button's Tag.
    /// </summary>
    void SetupBuyButton(StoreItem item)
    {
        ScalingButton buyButton = item.gameObject.GetChildGameObjectByName("BuyButton").GetComponent<ScalingButton>();
        tk2dTextMesh priceText = buyButton.gameObject.GetChildGameObjectByName("Text").GetComponent<tk2dTextMesh>();
        tk2dTextMeshUtils.SetText(priceText, item.productDetail.FormattedPrice);

        buyButton.ButtonPressedEvent += item.OnBuy;
        buyButton.Tag = item.productDetail;
    }

    /// <summary>
    /// Fills the base, bonus and total credit texts from the product; only the bonus figure gets a
    /// trailing percent sign.
    /// </summary>
    void SetupDetails(StoreItem item)
    {
        tk2dTextMesh baseCreditsText = item.gameObject.GetChildGameObjectByName("BaseCredits").GetComponent<tk2dTextMesh>();
        tk2dTextMesh bonusPrecentText = item.gameObject.GetChildGameObjectByName("BonusCreditsPercent").GetComponent<tk2dTextMesh>();
        tk2dTextMesh creditsTotalText = item.gameObject.GetChildGameObjectByName("CreditsTotal").GetComponent<tk2dTextMesh>();
        tk2dTextMeshUtils.SetText(baseCreditsText, item.productDetail.BaseCredits.formatNumber());
        tk2dTextMeshUtils.SetText(bonusPrecentText, item.productDetail.BonusCreditsPercent.formatNumber() + "%");
        tk2dTextMeshUtils.SetText(creditsTotalText, item.productDetail.CreditsTotal.formatNumber()); 
    }
}
