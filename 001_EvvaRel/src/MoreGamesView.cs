/*
 * Shows a one-row card slider of cross-promotion cards followed by one Facebook card.
 * SetupLayoutConfig reads promo ids from LiteConfigAdapter, appends "facebook" and builds
 * MenuCardFacade entries into _cardsToDisplay. SetupCardConfig turns each facade into a per-index
 * CardConfig carrying a MoreGamesCardConfig, which DecorateCard reads to set images, snipe and
 * title. Pressing a card runs ShowCrossPromo with the card's title text, or ShowWebView for the
 * Facebook card. Facebook login and logout events, subscribed while the view is visible, reload it
 * and may open a pending send-gift dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


using DorveRo.Analytics;
using DorveRo.Ads;
using DorveRo.Rewards;
using DorveRo.Segmentation;
using DorveRo.Social;

using DorveRo.LiteConfig;
using DorveRo.Promo.Controllers;
using DorveRo.Promo.Factories;

using DorveRo.MyVegas.Mobile.Meta.Social.Views;


using Newtonsoft.Json;


using DorveRo.Network.Models;
using System;
using System.Diagnostics;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class MoreGamesView : CardSliderView
{
    #region Methods
    public MoreGamesView()
    {
    }
    
    /// <summary>
    /// Builds one facade per promo id, with CardIndex equal to its list position. Only the id
    /// "facebook", in any letter case, gets ShowWebView; all other ids get ShowCrossPromo.
    /// </summary>
    private List<MenuCardFacade> BuildMenuCardFacadeList(List<string> crosspromos)
    {
        List<MenuCardFacade> cardsToDisplay = new List<MenuCardFacade>();
        for (int i = 0; i < crosspromos.Count; i++)
        {
            string promo = crosspromos[i];
            BaseButton.ButtonHandlerDelegate handler = (btn) => ShowCrossPromo(btn);
            BaseButton.ButtonHandlerDelegate handlerFB = (btn) => ShowWebView(btn);

            BaseButton.ButtonHandlerDelegate cardPressAction = (promo.ToLower() != "facebook" ? handler : handlerFB);
            MenuCardFacade menuCardFacade = new MenuCardFacade(i, promo, cardPressAction);
            cardsToDisplay.Add(menuCardFacade);
        }
        return cardsToDisplay;
    }
    
    #endregion

    private List<MenuCardFacade> _cardsToDisplay;
    
    /// <summary>
    /// Only logs whether facades exist; the base coroutine builds the slider in both cases.
    /// </summary>
    protected override IEnumerator coBuildSlider()
    {
        if (_cardsToDisplay != null && _cardsToDisplay.Count > 0)
        {
            Trace.TraceInformation("Card Facades set up");
        }
        else
        {
            Trace.TraceWarning("Card Facades DON'T EXIST PROBLEMS COMING UP");
        }
        
        yield return StartCoroutine(Base_CardSliderView_coBuildSlider());
    }

	/// <summary>
	/// Static, so shared by every instance; reset to false each time the opening animation starts.
	/// </summary>
	protected static bool anyDialogShown = false;
    protected static bool storeBlockerShown = false;
    /// <summary>
    /// Runs the base opening animation to completion, then polls once per frame until DialogManager
    /// reports no active dialog effect.
    /// </summary>
    public override IEnumerator PlayOpeningAnimation()
    {
        anyDialogShown = false;
        yield return StartCoroutine(Base_CardSliderView_PlayOpeningAnimation());
        
        // Hack to wait for any dialogs to appear
        while (DialogManager.GetInstance().IsDialogEffectActive)
        {
            yield return null;
        }

        yield break;
    }

    public override IEnumerator PlayClosingAnimation()
    {
        yield return StartCoroutine(Base_CardSliderView_PlayClosingAnimation());
    }

    /// <summary>
    /// Example: with 2 configured promos the list is [id0, id1, "facebook"], which gives card
    /// indices 0–2 and NumCardDataEntries 3. The +1 keeps the count matching the appended Facebook
    /// card.
    /// </summary>
    protected override void SetupLayoutConfig() 
    {
		// Update dimensions of the card slider.
        int promosCount = LiteConfigAdapter.Instance.DataModel.PromosConfig.CrossPromosLength;
        Trace.TraceInformation("AVAILABLE {0}",promosCount);
        List<string> crosspromos = new List<string>();
        for (int i = 0; i < promosCount; i++)
        {
            CrossPromoDialog cpd = LiteConfigAdapter.Instance.DataModel.PromosConfig.GetCrossPromos(i);
            string promoid = cpd.PromoId;
            crosspromos.Add(promoid);
        }
        // Appended last and in lower case so that both the handler check and MenuCardFacade treat
        // it as the Facebook card.
        crosspromos.Add("facebook");
        
        _cardsToDisplay = BuildMenuCardFacadeList(crosspromos);
        
        NumCardDataEntries = promosCount + 1;
        NumRows = 1;
        NumColumnsPerPage = 3;
        ColumnWidth = 610;
        RowHeight = 810;
    }

	// Need to create a CardConfig Template for our cards.
	protected override void SetupCardConfig() 
	{
		// This is the base card default.
        DefaultCardConfig = new CardConfig("main", null, null, null);

        // Dictionary of card display configurations.  Allows us to display some cards differently than the default if necessary.
        Dictionary<int, CardConfig> SpecificCardDisplayOverrides = new Dictionary<int, CardConfig>();
        
        // Needs _cardsToDisplay to be filled by SetupLayoutConfig first; a null list makes this
        // loop throw. Each facade's index becomes an override key, so every listed card uses the
        // MoreGamesCard prefab.
        for (int ii = 0; ii < _cardsToDisplay.Count; ii++)
        {
            MenuCardFacade facade = _cardsToDisplay[ii];
            int cardIndex = facade.CardIndex;
            MoreGamesCardConfig cardConfig = new MoreGamesCardConfig(facade.CardTitle, facade.CardForeground, facade.CardBackground);
            CardConfig cs = new CardConfig(null, "prefabs/Menus/Home/MoreGamesCard", facade.OnPressAction, cardConfig);
            SpecificCardDisplayOverrides.Add(cardIndex, cs);
        }
        SpecificCardConfigs = SpecificCardDisplayOverrides;
        // The view event is logged with parameter st2 = "1" only when the analytics manager
        // exists; the Leanplum event below is tracked either way.
        if (UniversalAnalyticsManager.Instance == null)
        {
            Trace.TraceError("UniversalAnalyticsManager is null!");
        }
        else
        {
            UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.VIEW_SUBVIEW), new Dictionary<string, string>(){{"st2", "1"}});
        }
        LeanplumManager.Instance.Track(LeanplumEventId.VIEW_MORE_GAMES);
    }
    
    /// <summary>
    /// Expects ButtonTag to hold a MoreGamesCardConfig; each direct cast throws
    /// InvalidCastException for any other type. A card without MenuCardV2 makes the first call
    /// throw.
    /// </summary>
    protected override void DecorateCard(GameObject go, CardConfig mergedCardConfig)
    {
        MenuCardV2 menuCard = go.GetComponent<MenuCardV2>();

        // Set up MenuCardV2 to display images.  If no image should be displayed, just pass in empty string to generate a blank sprite.
        menuCard.SetImages(((MoreGamesCardConfig)mergedCardConfig.ButtonTag).foregroundImageName, ((MoreGamesCardConfig)mergedCardConfig.ButtonTag).backgroundImageName);

        // Set the cardsnipe status and make sure the card lock is off, since we expect to always be able to at least attempt to telegraph
        bool showCardSnipe = ((MoreGamesCardConfig)mergedCardConfig.ButtonTag).showCardSnipe;
        // The snipe child is only switched on here, never off; when the flag is false, its current
        // state is left unchanged.
        if (showCardSnipe == true)
        {
            GameObject ssnp = GameObjectUtils.GetChildGameObjectByName(menuCard.gameObject, "CardSnipe");
            if (ssnp != null)
            {
                ssnp.SetActive(true);
            }
        }

        menuCard.SetLocked(false);
        
        HomeCardV2 homeCardV2 = go.GetComponent<HomeCardV2>();

        // Cards without a HomeCardV2 component skip the title; a null or empty title is set as
        // string.Empty.
        if (homeCardV2 != null)
        {
            if (String.IsNullOrEmpty(((MoreGamesCardConfig)mergedCardConfig.ButtonTag).titleText))
            {
                homeCardV2.SetTitle(string.Empty);
            }
            else
            {
                homeCardV2.SetTitle(((MoreGamesCardConfig)mergedCardConfig.ButtonTag).titleText);
            }
        }
    }

    // We want to reset the card slider if we get back to this subview and we have changed something since
    // it was last rendered.
    public IEnumerator OnReloadView()
    {
        // Waits for the reload to finish before checking for a pending gift.
        yield return StartCoroutine(coReloadView());

        // A "SendGift" key marks a pending gift and is deleted only once a dialog instance
        // arrives, so if loading yields null the key stays and the next reload tries again. The
        // "SendGiftAmount" JSON is read here but never deleted.
        if (PlayerPrefs.HasKey("SendGift"))
        {
            DialogManager.GetInstance().ShowDialogInAssetBundle("main", 
                "prefabs/Dialogs/Meta/PurchaseAndGift/SendGiftDialog", 
                (d) => 
                    {
                        if (d != null)
                        {
                            if (d is SendGiftDialog)
                            {
                                GiftingDataInfo giftData = JsonConvert.DeserializeObject<GiftingDataInfo>(PlayerPrefs.GetString("SendGiftAmount"));;
                                (d as SendGiftDialog).GiftData = giftData;
                            }
                            
                            StartCoroutine(DialogManager.GetInstance().coLoadPlaceholdersForDialog(d.gameObject));
                            PlayerPrefs.DeleteKey("SendGift");
                        }
                    },
                DialogManager.DialogTagEnum.None);
        }
    }

    /// <summary>
    /// These three subscriptions are removed in OnViewWillDisappear; keeping the calls paired stops
    /// a handler from being added twice when the view reappears.
    /// </summary>
    public override void OnViewWillAppear()
    {
        FacebookManager.Instance.OnLogin += OnFacebookGameServerLogin;
        FacebookManager.Instance.OnLogout += OnFacebookGameServerLogout;
        FacebookManager.Instance.OnLoginCancelled += OnFacebookSdkLoginFailed;

        EventManager.OnUnlockView();

        PromoManager promoManager = PromoManager.GetInstance();
        IPromoElementFactory factory = promoManager != null ? promoManager.PromoFactory : null;
        // Can end up null when the promo manager or its factory is missing; ShowCrossPromo
        // then does nothing.
        _crossPromoController = factory != null ? factory.GetElement<CrossPromoController>() : null;
        
        base.OnViewWillAppear();
    }

    /// <summary>
    /// Turns input back on and unlocks the view after a cancelled Facebook login.
    /// </summary>
    private void OnFacebookSdkLoginFailed()
    {
        GuiWidgetManager.GetInstance().EnableInput(true);
        EventManager.OnUnlockView();
    }

    /// <summary>
    /// Login and logout both rebuild the slider through OnReloadView.
    /// </summary>
    private void OnFacebookGameServerLogin()
    {
        StartCoroutine(OnReloadView());
    }

    private void OnFacebookGameServerLogout()
    {
        StartCoroutine(OnReloadView());
    }

    private IPromoController _crossPromoController;

    public override void OnViewWillDisappear()
    {
        FacebookManager.Instance.OnLogin -= OnFacebookGameServerLogin;
        FacebookManager.Instance.OnLogout -= OnFacebookGameServerLogout;
        FacebookManager.Instance.OnLoginCancelled -= OnFacebookSdkLoginFailed;

        base.OnViewWillDisappear();
    }

    /// <summary>
    /// Returns whether or not the MainView HUD item specified by type should be visible or not given
    /// the current state of this subview.
    /// </summary>
    /// <param name="type">The type of main view HUD item.</param>
    /// <returns>Bool indicating whether HUD item is visible.</returns>
    public override bool IsMainViewHUDItemVisible(MainViewHUDItem.Type type)
    {
        // The video ad bonus and the hourly bonus are mutually exclusive, decided by the same
        // CanShowVideoAd call; the back button and every other type are shown.
        switch (type)
        {
            case MainViewHUDItem.Type.BACKBUTTON:
                return true;
            case MainViewHUDItem.Type.VIDEOADBONUS:
                return DorveRo.Ads.Singleton<UniversalAdManager>.Instance.CanShowVideoAd();
            case MainViewHUDItem.Type.HOURLYBONUS:
                return !DorveRo.Ads.Singleton<UniversalAdManager>.Instance.CanShowVideoAd();

        }
        return true;
    }

    #region card action methods

    /// <summary>
    /// Takes the promo id from the text of the button's "Title" child, lowercased. Nothing is shown
    /// when that child, its tk2dTextMesh or the controller is missing.
    /// </summary>
    public void ShowCrossPromo(BaseButton button)
    {
        AnalyticsConfig.LastStoreViewSource = "home_view";
        SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_card_click_generic, 0.5f);
        GameObject go = GameObjectUtils.GetChildGameObjectByName(button.gameObject, "Title");
        
        if(go != null)
        {
            if(go.GetComponent<tk2dTextMesh>() != null && _crossPromoController != null)
            {
                string promoId = go.GetComponent<tk2dTextMesh>().text.ToLower();
                _crossPromoController.ShowView(promoId);
				
				//Initializeview was overwriting crosspromo interactive value
                _crossPromoController.InitializeView(null, null);
            }
        }
    }

    /// <summary>
    /// Uses the same store-view source and click sound as ShowCrossPromo, then asks the main view
    /// to show the Facebook prompt with source "Home_Card".
    /// </summary>
    public void ShowWebView(BaseButton button)
    {
        AnalyticsConfig.LastStoreViewSource = "home_view";
        SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_card_click_generic, 0.5f);
        MainView mainView = ViewManager.GetInstance().GetMainView() as MainView;
        mainView.DisplayPlayOnFB("Home_Card");
    }

    #endregion

    public override string GetSubviewName()
    {
        return "MoreGames";
    }

    #region MenuCardFacade

    /// <summary>
    /// Turns one promo id into the title, image names and press handler for a single card.
    /// </summary>
    private class MenuCardFacade
    {
        private const string FOREGROUND = "HomeCard_Foreground";
        private const string BACKGROUND = "HomeCard_Background";
        

        public MenuCardFacade(int index, string promo, BaseButton.ButtonHandlerDelegate pressAction)
        {
            CardIndex = index;

            // A null pressAction leaves OnPressAction null.
            if(pressAction != null)
            {
                OnPressAction = pressAction;
            }
            
            // Example: "slots" gives the title "SLOTS" and the images "SlotsHomeCard_Foreground"
            // and "SlotsHomeCard_Background". ToTitleCase uses the current culture and leaves
            // all-uppercase words unchanged. The comparison is case-sensitive, so only lowercase
            // "facebook" gets the fixed Facebook names.
            if (promo != "facebook")
            {
                CardTitle = promo.ToUpper();
                string capitalized = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(promo);
                Trace.TraceInformation(capitalized);
                CardForeground = capitalized + FOREGROUND;
                CardBackground = capitalized + BACKGROUND;
            }
            else
            {
                CardTitle = "PLAY ON FB";
                CardForeground = "PlayOnFacebook";
                CardBackground = "PlayOnFacebookBackground";
            }
        }

        public int CardIndex { get; protected set; }
        
        public string CardTitle { get; protected set; }
        
        public BaseButton.ButtonHandlerDelegate OnPressAction { get; protected set; }

        public string CardForeground { get; protected set; }
        
        public string CardBackground { get; protected set; }
    }

    #endregion
}
