/*
 * Drives one in-lobby chip offer card through the child components it finds by name in Awake. It
 * also attaches localized chip-amount texts whose "{0}" parameter starts at "0". Its public
 * setters either switch a child's active state or pass text down to StoreBonusLoyalty,
 * StoreSnipeBanner, StoreVIPBanner, StoreCardBurst or the ScalingButton buy button. Awake must run
 * before any setter, since every cached field is still null until then.
 */
using System.Collections.Generic; 
using UnityEngine;

/// <summary>
/// Class for controlling components of the in-lobby chip purchase offer cards.
/// </summary>
public class StoreCard : MonoBehaviour
{
    /// <summary>
    /// Each component field is cached in Awake from a child object found by its fixed name.
    /// </summary>
    private StoreBonusLoyalty m_bonusLoyalty;
    private StoreSnipeBanner m_cornerSnipeBanner;
    private StoreVIPBanner m_vipBanner;
    private StoreCardBurst m_cardBurst;
    private ScalingButton m_buyButton;

    private GameObject m_baseChipsTextGameObject;
    private DynamicTranslate m_baseChipsTextTranslator;
    private DynamicTranslate m_totalChipsTextTranslator;
    
    private void Awake()
    {
        GameObject bonusLoyaltyGameObject = GameObjectUtils.GetChildGameObjectByName(gameObject, "NP-StoreBonusLoyalty");
        m_bonusLoyalty = bonusLoyaltyGameObject.GetComponent<StoreBonusLoyalty>();

        GameObject cornerSnipeBannerGameObject = GameObjectUtils.GetChildGameObjectByName(gameObject, "NP-StoreSnipeBanner");
        m_cornerSnipeBanner = cornerSnipeBannerGameObject.GetComponent<StoreSnipeBanner>();

        GameObject vipBannerGameObject = GameObjectUtils.GetChildGameObjectByName(gameObject, "NP-StoreVIPBanner");
        m_vipBanner = vipBannerGameObject.GetComponent<StoreVIPBanner>();

        GameObject cardBurstGameObject = GameObjectUtils.GetChildGameObjectByName(gameObject, "NP-StoreCardBurst");
        m_cardBurst = cardBurstGameObject.GetComponent<StoreCardBurst>();

        GameObject buyButtonGameObject = GameObjectUtils.GetChildGameObjectByName(gameObject, "NP-BuyButton");
        m_buyButton = buyButtonGameObject.GetComponent<ScalingButton>();

        m_baseChipsTextGameObject = GameObjectUtils.GetChildGameObjectByName(gameObject, "BaseChipsText");
        // The "{0}" parameter starts at "0", so the text reads as zero chips until
        // SetBaseChipAmount is called.
        m_baseChipsTextTranslator = DynamicTranslate.Add(m_baseChipsTextGameObject, "STORE_CHIPS_BASE", new Dictionary<string, string>
        {
            { "{0}", "0" }
        });

        GameObject totalChipsTextGameObject = GameObjectUtils.GetChildGameObjectByName(gameObject, "TotalChipsText");
        m_totalChipsTextTranslator = DynamicTranslate.Add(totalChipsTextGameObject, "STORE_CHIPS_TOTAL", new Dictionary<string, string>
        {
            { "{0}", "0" }
        });
    }

    public void SetBonusLoyaltyVisible(bool isVisible)
    {
        // The test uses activeInHierarchy, so under an inactive parent a call with false is
        // skipped and leaves the object's own active flag on. A call with true still runs
        // SetActive. The same pattern is used by each visibility setter below.
        if (m_bonusLoyalty.gameObject.activeInHierarchy != isVisible)
        {
            m_bonusLoyalty.gameObject.SetActive(isVisible);
        }
    }

    public void SetBonusLoyaltyAmount(int bonusAmount)
    {
        m_bonusLoyalty.SetBonusLoyaltyAmount(bonusAmount);
    }

    public void SetCornerSnipeBannerVisible(bool isVisible)
    {
        if (m_cornerSnipeBanner.gameObject.activeInHierarchy != isVisible)
        {
            m_cornerSnipeBanner.gameObject.SetActive(isVisible);
        }
    }

    public void SetCornerSnipeBannerText(string text)
    {
        m_cornerSnipeBanner.SetBannerText(text);
    }

    public void SetVipBannerVisible(bool isVisible)
    {
        if (m_vipBanner.gameObject.activeInHierarchy != isVisible)
        {
            m_vipBanner.gameObject.SetActive(isVisible);
        }
    }

    /// <summary>
    /// For example, 25 becomes the text "+25% VIP BONUS", which is sent to the VIP banner as given.
    /// </summary>
    public void SetVipBonusPercent(int vipBonusPercent)
    {
        SetVipBannerText("+" + vipBonusPercent + "% VIP BONUS");
    }

    public void SetVipBannerText(string text)
    {
        m_vipBanner.SetVipBannerText(text);
    }

    public void SetCardBurstVisible(bool isVisible)
    {
        if (m_cardBurst.gameObject.activeInHierarchy != isVisible)
        {
            m_cardBurst.gameObject.SetActive(isVisible);
        }
    }

    public void SetCardBurstText(string topLine, string bottomLine)
    {
        m_cardBurst.SetBurstText(topLine, bottomLine);
    }

    public void SetBuyButtonText(string text)
    {
        m_buyButton.SetButtonText(text);
    }

    public void SetBuyButtonPressEvent(BaseButton.ButtonHandlerDelegate onPressHandler)
    {
        // Clearing first leaves exactly one handler, so calling this again replaces the press
        // handler instead of adding to it.
        m_buyButton.ClearButtonPressedEvent();
        m_buyButton.ButtonPressedEvent += onPressHandler;
    }

    /// <summary>
    /// This toggles the BaseChipsText object, the same text that SetBaseChipAmount fills.
    /// </summary>
    public void SetBonusChipTextVisible(bool isVisible)
    {
        if (m_baseChipsTextGameObject.activeInHierarchy != isVisible)
        {
            m_baseChipsTextGameObject.SetActive(isVisible);
        }
    }

    public void SetBaseChipAmount(int baseChips)
    {
        // A new parameter map replaces the old one, and Relocalize then redraws the text; for 5000
        // the "{0}" parameter becomes "5000" inside the STORE_CHIPS_BASE text.
        Dictionary<string, string> chipTextParams = new Dictionary<string, string>()
        {
            { "{0}", baseChips.ToString() }
        };

        m_baseChipsTextTranslator.LocalizationParams = chipTextParams;
        m_baseChipsTextTranslator.Relocalize();
    }

    public void SetTotalChipAmount(int totalChips)
    {
        // Works like SetBaseChipAmount but for the STORE_CHIPS_TOTAL text.
        Dictionary<string, string> chipTextParams = new Dictionary<string, string>()
        {
            { "{0}", totalChips.ToString() }
        };

        m_totalChipsTextTranslator.LocalizationParams = chipTextParams;
        m_totalChipsTextTranslator.Relocalize();
    }
}
