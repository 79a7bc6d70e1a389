/*
 * Shows the player's purchased rewards as a one-row card slider, one wallet section at a time,
 * with wallet advertising cards mixed in. PrepareView loads a sort popsicle whose buttons each
 * carry a wallet section. Pressing one switches wallet.currentSection, updates the empty-section
 * text and reloads the slider through coReloadView. The card count and card configs are rebuilt
 * from the current section's rewards plus the wallet ad entries, and DecorateCard fills each card
 * as either an ad card or a reward card. Selecting a reward opens a detail dialog, and
 * m_selectedReward stays set until that dialog is closed or cancelled.
 */
using System;
using System.Collections;
using UnityEngine;
using DorveRo.Analytics;
using DorveRo.Ads;
using DorveRo.Rewards;
using DorveRo.Network.Models.Purchases;
using System.Collections.Generic;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class RewardsWalletView : CardSliderView
{
    /// <summary>
    /// Reward whose detail dialog is open; while it is non-null, further reward presses are ignored
    /// until the close or cancel callback clears it.
    /// </summary>
    PurchasedReward m_selectedReward = null;
    /// <summary>
    /// Assigned inside the asset-load callback in PrepareView and used afterwards by the animation,
    /// disappear and sort handlers.
    /// </summary>
    RewardsWalletSortByPopsicle m_sortByPopsicle;
    Wallet wallet;
	/// <summary>
	/// Added to the slider's local position in PrepareView, lifting it 40 units on y.
	/// </summary>
	Vector3 sliderOffset = new Vector3(0f, 40f, 0f);

	/// <summary>
	/// Rebuilt in PrepareView; its WALLET ad entry count is added to the card total, and its card
	/// configs fill specific slider slots.
	/// </summary>
	public MenuCardAdvertising AllMenuCardAdvertising;

	/// <summary>
	/// The section name doubles as a language key, so the message is the localised prefix, a space,
	/// then e.g. the text for REWARDS_WALLET_PENDING.
	/// </summary>
	string GetSortByString()
    {
        string sortByString = Language.Get("REWARDS_SORTING_BY", null) + " " + Language.Get(wallet.currentSection.name, null);
        return sortByString;
    }

    public override IEnumerator PrepareView()
    {
		// Created before the base setup runs so SetupLayoutConfig and SetupCardConfig can read its
		// wallet ad entries.
		AllMenuCardAdvertising = new MenuCardAdvertising();
		wallet = DorveRo.Rewards.RewardsManager.Instance.Wallet;

		m_slider.transform.localPosition += sliderOffset;

        // The popsicle is built in the load callback; each of the four sort buttons gets the
        // shared handler plus a section looked up by name, and the handler casts button.Tag back
        // to a WalletSection.
        yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/Rewards/RewardsWalletSortByPopsicle", delegate(GameObject prefab)
        {
            GameObject gameObject = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.ANCHOR_RIGHT_MIDDLE, Vector3.zero);
            m_sortByPopsicle = gameObject.GetComponentInChildren<RewardsWalletSortByPopsicle>();
            // Starts hidden; PlayOpeningAnimation resets it and animates it in.
            m_sortByPopsicle.transform.localPosition = RewardsWalletSortByPopsicle.POPSICLE_HIDDEN_POS;
            viewObjects.Add(m_sortByPopsicle.gameObject);

            m_sortByPopsicle.SetSortMessageText(GetSortByString());
            m_sortByPopsicle.SetPendingButtonDelegate(new BaseButton.ButtonHandlerDelegate(OnSortButtonPressed), wallet.getSectionByName("REWARDS_WALLET_PENDING"));
            m_sortByPopsicle.SetRedeemedButtonDelegate(new BaseButton.ButtonHandlerDelegate(OnSortButtonPressed), wallet.getSectionByName("REWARDS_WALLET_REDEEMED"));
            m_sortByPopsicle.SetExpiredButtonDelegate(new BaseButton.ButtonHandlerDelegate(OnSortButtonPressed), wallet.getSectionByName("REWARDS_WALLET_EXPIRED"));
            m_sortByPopsicle.SetRefundedButtonDelegate(new BaseButton.ButtonHandlerDelegate(OnSortButtonPressed), wallet.getSectionByName("REWARDS_WALLET_REFUNDED"));

        }, false, false, false, true);

        // The empty text shows only when the section has no rewards and there are no wallet ad
        // cards, since ad cards alone still fill the slider.
        if (wallet.currentSection.isEmpty() && AllMenuCardAdvertising.GetNumberMenuCardAdEntries(MenuCardAdvertising.MenuType.WALLET) == 0)
        {
            showEmptySectionMessage();
        }
        else
        {
            hideEmptySectionMessage();
        }

        // Force back button to home
        ViewManager.GetInstance().GetMainView().SetBackButtonOverride(OnTransitionHomeFromRewardsWallet, null, Language.Get("MAIN_VIEW_BACK_BUTTON_HOME_LABEL"));

        // Runs after wallet and AllMenuCardAdvertising are assigned, because the layout and card
        // config overrides read both.
        yield return StartCoroutine(Base_CardSliderView_PrepareView());

        // Logs the wallet view event with the current section name under st2; OnSortButtonPressed
        // logs the same event after each switch.
        UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Wallet_View),
            new Dictionary<string, string>() { { "st2", wallet.currentSection.name } });
    }

    public override string GetSubviewName()
    {
        return "RewardsWallet";
    }

    private void showEmptySectionMessage()
    {
        GameObject emptySectionText = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "EmptySectionText");
        emptySectionText.SetActive(true);
    }

    private void hideEmptySectionMessage()
    {
        GameObject emptySectionText = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "EmptySectionText");
        emptySectionText.SetActive(false);
    }

    public override IEnumerator PlayOpeningAnimation()
    {
        // Wait for the main view to build up behind us first
        yield return new WaitForSeconds(0.25f);
        
        // Reveal the sort by popsicle
        m_sortByPopsicle.Reset();
        m_sortByPopsicle.AnimateIn();

        // Finish the slider reveal
        yield return StartCoroutine(Base_CardSliderView_PlayOpeningAnimation());
    }

    public override void OnViewWillDisappear()
    {
        // Reset before AnimateOut, matching the Reset before AnimateIn in the opening animation.
        m_sortByPopsicle.Reset();
        m_sortByPopsicle.AnimateOut();

        base.OnViewWillDisappear();
	}
    
    public override IEnumerator PlayClosingAnimation()
    {
        StopCoroutine("Base_CardSliderView_PlayOpeningAnimation");

        yield return StartCoroutine(Base_CardSliderView_PlayClosingAnimation());
    }


    public override void DestroyView()
    {
        // Remove the back button override
        ViewManager.GetInstance().GetMainView().CancelBackButtonOverride();

        base.DestroyView();
    }

    #region Overrides

    /// <summary>
    /// One row of three columns per page. The entry count is the section's rewards plus the wallet
    /// ad cards, so 5 rewards and 2 ads give 7 cards, which spread over three pages.
    /// </summary>
    protected override void SetupLayoutConfig()
    {
        NumRows = 1;
        NumColumnsPerPage = 3;
        ColumnWidth = 654;
        RowHeight = 810;
        NumCardDataEntries = wallet.currentSection.rewards.Count + AllMenuCardAdvertising.GetNumberMenuCardAdEntries(MenuCardAdvertising.MenuType.WALLET);
    }

    protected override void SetupCardConfig()
    {
        // Reward slots use this default card; pressing it calls OnRewardSelectionButtonPressed
        // with the reward as the button tag.
        DefaultCardConfig = new CardConfig("main", "prefabs/Menus/Rewards/RewardWalletCard", OnRewardSelectionButtonPressed);

        // Ad card configs replace the default for their slots in the current section's reward
        // list.
        SpecificCardConfigs = AllMenuCardAdvertising.CreateCardConfigDictionaryWithMenuAdvertisingCardConfig<IPurchasedReward>(wallet.currentSection.rewards, MenuCardAdvertising.MenuType.WALLET);
    }

    protected override void DecorateCard(GameObject go, CardConfig mergedCardConfig)
    {
        // Ad slots carry a MenuAdvertisingCardConfig as the button tag and reward slots carry a
        // PurchasedReward, so the flag decides which cast is valid.
        if (mergedCardConfig.MenuAdvertisingCardConfig)
        {
            var menuCard = (MenuAdvertisingCardConfig) mergedCardConfig.ButtonTag;
            var cardComponent = go.GetComponent<MenuAdvertisingCard>();

            cardComponent.CardConfig = menuCard;
            cardComponent.Init();
        }
        else
        {
            var pReward = (PurchasedReward)mergedCardConfig.ButtonTag;
            var cardComponent = go.GetComponent<RewardPreviewCard>();
            {
                cardComponent.SetRewardName(pReward.NameShort);
            }

            cardComponent.LoadRewardImage(pReward.ImageThumbUrl);
            cardComponent.SetPurchaseButtonData("View", OnRewardSelectionButtonPressed, pReward);
            
            cardComponent.SetPropertyText(pReward.PropertyName);

            // Counts whole days between dates, ignoring time of day. A reward expiring on the
            // 12th, viewed on the 5th, gives 7; a past expiry gives a negative number.
            int daysFromToday = ((TimeSpan)(pReward.Expires.Date - System.DateTime.Today)).Days;
            // Only the pending section shows the purple snipe, for anything under 10 days out.
            // That includes negative values, so pending rewards already past expiry also get it.
            if (
                (wallet.currentSection.name == "REWARDS_WALLET_PENDING") &&
                (daysFromToday < 10)
            ) {
                Color purple = new Color(0.7f, 0.0f, 1.0f);
                string offerExpiresMessage = "Expires Soon!";
                cardComponent.SetCardSnipeInfo(purple, offerExpiresMessage);
                cardComponent.SetCardSnipeVisible(true);
            }
            else
            {
                cardComponent.SetCardSnipeVisible(false);
            }
        }
    }

    #endregion Overrides

    // Event Handlers

	void ChangeView(WalletSection section)
    {
        // The popsicle closes even when the same section is picked again; the reload only happens
        // on a real change.
        m_sortByPopsicle.DelayedClose();

        if (wallet.currentSection != section)
        {
            wallet.currentSection = section;
            m_sortByPopsicle.SetSortMessageText(GetSortByString());
            if (wallet.currentSection.isEmpty() && AllMenuCardAdvertising.GetNumberMenuCardAdEntries(MenuCardAdvertising.MenuType.WALLET) == 0)
            {
                showEmptySectionMessage();
            }
            else
            {
                hideEmptySectionMessage();
            }
            // Input stays off while the slider rebuilds and is turned back on by the reload's
            // completion callback, so taps cannot land on half-built cards.
            GuiWidgetManager.GetInstance().EnableInput(false);
            StartCoroutine(coReloadView(() =>
            {
                GuiWidgetManager.GetInstance().EnableInput(true);
            }));
        }
    }

    void OnSortButtonPressed(BaseButton button)
    {
        SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_ui_clickthru_generic2);
        ChangeView((WalletSection)button.Tag);
        m_sortByPopsicle.ButtonSelected(button);

        UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Wallet_View),
            new Dictionary<string, string>() { { "st2", wallet.currentSection.name } });
    }

    // Button Event Handlers

    void OnRewardSelectionButtonPressed(BaseButton button)
    {
        SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_card_click_generic);

        // Blocks a second dialog while one is open; the selection is cleared only by the dialog's
        // close or cancel callback.
        if (m_selectedReward == null)
        {
            m_selectedReward = (PurchasedReward)button.Tag;
            UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.ViewPreviousPurchase),
                new Dictionary<string, string>() { { "st2", wallet.currentSection.name } },
                new Dictionary<string, string>() { { "reward_name", m_selectedReward.NameShort } });

            // The loaded dialog is filled with the stored reward and given both close paths, each
            // of which clears m_selectedReward.
            DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Rewards/ViewPurchasedRewardDialog", (dialog) => {
                ViewPurchasedRewardDialog viewPurchaseDialog = (ViewPurchasedRewardDialog)dialog;
                viewPurchaseDialog.Populate(m_selectedReward);
                viewPurchaseDialog.SetOnCloseButtonPressedEvent(OnCloseButtonPressed);
                viewPurchaseDialog.SetCancelCallback(OnDialogCancel);

            });
        }
    }

	void OnDialogOpened(Dialog dialog)
    {
        ViewPurchasedRewardDialog viewPurchaseDialog = (ViewPurchasedRewardDialog)dialog;
        viewPurchaseDialog.Populate(m_selectedReward);
        viewPurchaseDialog.SetOnCloseButtonPressedEvent(OnCloseButtonPressed);       
    }
    
    void OnCloseButtonPressed(BaseButton button = null)
    {
        ClearSelectedReward();
    }
    
    void OnDialogCancel(Dialog dlg = null)
    {
        ClearSelectedReward();
    }

    void ClearSelectedReward()
    {
        m_selectedReward = null;
    }

    /// <summary>
    /// Back button target set in PrepareView; DestroyView cancels the override.
    /// </summary>
    void OnTransitionHomeFromRewardsWallet(object data)
    {
        EventManager.OnTransitionToHome();
    }   

    public override string GetDisplayName()
    {
        return Language.Get("VIEW_REWARDS_WALLET_NAME").ToUpper();
    }

    /// <summary>
    /// The promo banner, hourly bonus, video ad bonus and chips are hidden in the wallet; every
    /// other HUD item shows.
    /// </summary>
    public override bool IsMainViewHUDItemVisible(MainViewHUDItem.Type type)
    {
        switch(type)
        {
            case MainViewHUDItem.Type.PROMOBANNER:
            case MainViewHUDItem.Type.HOURLYBONUS:
            case MainViewHUDItem.Type.VIDEOADBONUS:
            case MainViewHUDItem.Type.CHIPS:
                return false;
            default:
                return true;
        }
    }
}
