/*
 * A slot-game lobby card that, on Init, looks up its game's asset name and takes one of three
 * paths. If the card bundle is loaded it applies availability now. If the bundle has no load info
 * it settles as coming soon. Otherwise it polls the download state every two seconds. Once the
 * bundle is loaded, CheckCardReady runs OnCardReady once. That loads a SlotsGameCardData asset,
 * and GameCardDataCallback builds background, foreground and logo sprite objects under
 * topTransform. coSpriteLoadedCallback then greys out coming-soon cards, may play a reveal tween,
 * sets up parallax and marks the card prepared. ConfigureReady and CheckLocked set the favourite
 * button, the challenge progress and the locked state from the player's progress.
 */
using DorveRo.CacheDataManager;
using DorveRo.LiteConfig;
using DorveRo.Network.Models.Challenges;
using DorveRo.Promo.Controllers;
using DorveRo.Promo.Factories;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using UnityEngine;

using Debug = UnityEngine.Debug;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class SlotsGameCard : ProgressCard
{
    /// <summary>
    /// Raised with the game name and card object once card data has arrived and its art objects are
    /// built; the empty default handler lets it be invoked without a null check.
    /// </summary>
    public static event Action<string, GameObject> GameCardInitialized = (gameName, gameCard) => { };
    /// <summary>
    /// Becomes true once the card is coming soon with no bundle info, has its art built, or got no
    /// card data.
    /// </summary>
    public bool prepared { get; private set; }

    [SerializeField]
    private Transform progressiveViewParent;
    [SerializeField]
    private Vector3 progressiveViewPos = new Vector3(0,0,0);
    public Vector3 GetProgressiveViewPosition()
    {
        return progressiveViewPos;
    }
    public Transform ProgressiveViewParent { get { return progressiveViewParent; } }



    /// <summary>
    /// Filled in Init from PromoManager's factory and may stay null when any link in that chain is
    /// missing.
    /// </summary>
    private IPromoController _crossPromoController;



    // View Options
    public bool playAnimation = true;
    /// <summary>
    /// Length in seconds of the grow-back tween in coShowGamecardLoadedEffects, and how long that
    /// coroutine waits after starting it.
    /// </summary>
    private float showEffectDelay = 0.2f;

    //game card objects
    GameObject jackpotView;

    private SlotsGameCardData cardData;

    /// <summary>
    /// Built lazily by GetDownloadBundles with the single game bundle name and reused on later
    /// calls.
    /// </summary>
    protected List<string> downloadBundleNames;

    /// <summary>
    /// Created on the first ShowTooltip call and reused afterwards.
    /// </summary>
    private Tooltip tooltip;

    // Graphical game card values
    protected GameObject LogoGo;
    protected GameObject ForgroundGo;
    protected GameObject BackgroundGo;

    public SlotsGameCardData GetCardData()
    {
        return cardData;
    }

    public ToggleFavorate FavorateButton;

    /// <summary>
    /// Written by CheckLocked and read by the reveal effect to decide whether to tint the card.
    /// </summary>
    public bool isLocked;

    public void SetJackpotViewObject(GameObject jackpotViewInstance)
    {
        this.jackpotView = jackpotViewInstance;
    }

    #region Public methods

    public override void Init(GameCardConfig cardConfig)
    {
        base.Init(cardConfig);
        // Figure out actual game id and bundle name
        gameAssetName = CachedDataManager.Instance.GetController<GameListController>().getAssetsNameByGameName(cardConfig.GameId);
        gameName = cardConfig.GameId;                    
        unlockLevel = cardConfig.UnlockLevel;
        // If the bundle is already loaded, don't try to download it
        if (AssetBundleManager.IsBundleLoaded(GetCardBundle()))
        {
            ConfigureAvailability(cardConfig.Availability);
        }
        // If bundle doesn't exist in config, don't bother trying to find it
        else if (!AssetBundleManager.doesAssetBundleLoadInfoExist(GetCardBundle()))
        {
            ConfigureComingSoon();
            // Without load info the bundle can never arrive, so the card is settled here and skips
            // any download.
            prepared = true;
        }
        else
        {
            // Else download the bundle
            availability = cardConfig.Availability;
            StartCoroutine(WaitForDownload());
        }

        // Each link may be null, so the cross-promo controller can stay null; DisplayGarvetraPromo
        // checks for that.
        var promoManager = PromoManager.GetInstance();
        var promoElementFactory = promoManager != null ? promoManager.PromoFactory : null;
        var periodicPromoController = promoElementFactory != null ? promoElementFactory.GetElement<CrossPromoController>() : null;
        _crossPromoController = periodicPromoController;
    }

    public void DisplayGarvetraPromo()
    {

        if (_crossPromoController != null )
        {
            string config = "garvetra" ;
            _crossPromoController.ShowView (config);
            _crossPromoController.InitializeView (null, null);
        } 
        else
        {
            System.Diagnostics.Trace.TraceWarning("CROSS PROMO CONTROLLER WAS NULL, SHOWING NOTHING");
        }
    }

    public void DisplayUnlockMessage(int unlockLevel)
    {
        //click feedback and stuff
        ShowTooltip(unlockLevel, gameObject, 0f);
        SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_selection_error, 1f);
    }

    protected void ShowTooltip(int level, GameObject parent, float offset)
    {
        // Shows the text only when the tooltip is not already showing, so repeated taps do not
        // restart it; level 12 gives "UNLOCKS AT LEVEL 12", with CloseTooltip as the close
        // callback.
        System.Action<Tooltip> postCreateAction = (Tooltip tooltip) =>
        {
            if (!tooltip.showing)
            {
                tooltip.background.transform.localScale = new Vector3(0.85f, 1f, 1f);
                tooltip.Show("UNLOCKS AT LEVEL " + level, offset, 1.75f, CloseTooltip);
            }
        };
        if (this.tooltip == null)
        {
            // Creation completes through a callback, so the field is stored and the text shown
            // only when that callback runs.
            Tooltip.Create(parent, new Vector3(10f, -250f, -10f), (Tooltip tooltip) =>
            {
                this.tooltip = tooltip;
                postCreateAction(this.tooltip);
            });
        }
        else
        {
            postCreateAction(this.tooltip);
        }
    }

    public void CloseTooltip()
    {
        // Only valid after ShowTooltip has created the tooltip; it is passed there as the
        // tooltip's close callback.
        tooltip.Hide(true);
    }
    #endregion
    #region private methods


    IEnumerator WaitForDownload()
    {
        // Waits one frame before hiding the title and showing the download-required state.
        yield return null;
        titleText.gameObject.SetActive(false);
        ConfigureCardDownloadRequired();

        yield return new WaitForSeconds(2f);
        // Rechecks every two seconds and shows downloading, failed or required to match the bundle
        // manager; loading the bundle is the loop's only exit.
        while (!AssetBundleManager.IsBundleLoaded(GetCardBundle()))
        {
            if (AssetBundleManager.IsBundleDownloading(GetCardBundle())) ConfigureCardDownloading();
            else if (AssetBundleManager.DidBundleLoadFail(GetCardBundle())) ConfigureCardDownloadFailed();
            else ConfigureCardDownloadRequired();
            yield return new WaitForSeconds(2f);
        }
    }

    protected override void StartCardDownload()
    {
        // Acts only in the download-required state; a true result switches to downloading,
        // otherwise sprites are created and availability applied immediately.
        if (status == Status.CARD_DOWNLOAD_REQUIRED)
        {
            if (AssetBundleManager.LoadBundleIfRequired(GetCardBundle(), false, true))
            {
                ConfigureCardDownloading();
            }
            else
            {
                CreateCardDownloadSprites();
                ConfigureAvailability(availability);
            }
        }
    }

    protected override IEnumerator coMonitorCardDownload()
    {
        // Runs the base monitoring to completion first; sprites and availability follow only if
        // the bundle actually ended up loaded.
        yield return StartCoroutine(Base_ProgressCard_coMonitorCardDownload());
        // Done with the downloading
        if (AssetBundleManager.IsBundleLoaded(GetCardBundle()))
        {
            CreateCardDownloadSprites();
            ConfigureAvailability(availability);
        }
    }

    protected override bool CheckCardReady()
    {
        // Has card already been prepared?
        if (AssetBundleManager.IsBundleLoaded(GetCardBundle()))
        {

            // The flag makes OnCardReady run once even though this check repeats; before that, any
            // download sprites and the download foreground and background are destroyed.
            if (!onCardReadyNotificationFired)
            {
                onCardReadyNotificationFired = true;
                if (spritesFromTextures != null)
                {
                    DestroyDynamicSprites();
                    // Clear out the game card download sprites
                    if (foreground != null)
                    {
                        Destroy(foreground);
                        foreground = null;
                    }
                    if (background != null)
                    {
                        Destroy(background);
                        background = null;
                    }
                }
                OnCardReady();
            }
            return true;
        }
        return false;
    }

    public string GetGameName()
    {
        return gameName;
    }

    protected override string GetCardDownloadBundle()
    {
        return ConfigManager.Config.GetBundleForGameCardDownload(gameAssetName);
    }

    protected override string GetCardBundle()
    {
        return ConfigManager.Config.GetBundleForGameCard(gameAssetName);
    }

    protected override List<string> GetDownloadBundles()
    {
        if (downloadBundleNames == null)
        {
            downloadBundleNames = new List<string>();
            downloadBundleNames.Add(ConfigManager.Config.GetBundleForGame(gameAssetName));
        }
        return downloadBundleNames;
    }

    protected override void OnCardReady()
    {
        var bundleName = GetCardBundle();
        string gamecarddatapath = string.Empty;
        // Resource bundles read the data from "main" under the game's folder, e.g. game "Foo"
        // gives "Games/Foo/slotsgamecarddata"; other bundles read it from their root.
        if (AssetBundleManager.IsResourceBundle(GetCardBundle()))
        {
            bundleName = "main";
            gamecarddatapath = "Games/" + gameName + "/";
        }
        LoadCardDataFromAssetBundle<SlotsGameCardData>(bundleName, gamecarddatapath + "slotsgamecarddata", GameCardDataCallback);
    }
    private void SpriteLoadedCallback()
    {
        StartCoroutine(coSpriteLoadedCallback());
    }
    private IEnumerator coSpriteLoadedCallback()
    {
        if (cardData != null)
        {
            spritesFromTextures = new List<tk2dSprite>();



            if (availability == Availability.ComingSoon)
            {
                // Coming-soon cards get the black-and-white shader on each existing art object and
                // lose the favourite button; the coroutine waits for the shader load before going
                // on.
                yield return AssetBundleManager.GetAssetFromBundle<Shader>("main", "Shaders/BlackAndWhite", (shader) =>
                {
                    if (ForgroundGo != null)
                    {
                        ForgroundGo.GetComponent<Renderer>().material.shader = shader;
                    }
                    if (BackgroundGo != null)
                    {
                        BackgroundGo.GetComponent<Renderer>().material.shader = shader;
                    }
                    if (LogoGo != null)
                    {
                        LogoGo.GetComponent<Renderer>().material.shader = shader;
                    }
                }, highPriority: true);

                FavorateButton.gameObject.SetActive(false);
            }
            // Animate the foreground and background textures in if needed
            if (playAnimation && Time.timeScale >= 0.25)
            {
                //hide the textures until they are on their way in.
                if (BackgroundGo != null)
                {
                    BackgroundGo.SetActive(false);
                }
                if (ForgroundGo != null)
                {
                    ForgroundGo.SetActive(false);
                }
                if (LogoGo != null)
                {
                    LogoGo.SetActive(false);
                }
                if (defaultSprite != null && defaultSprite.gameObject != null)
                {
                    defaultSprite.gameObject.SetActive(false);
                }

                //start animation but don't wait for its completion
                StartCoroutine("coShowGamecardLoadedEffects");
            }

            // Setup parallaxing for this card if needed
            var parallaxer = GetComponent<GameCardParallaxer>();
            if (parallaxer != null)
            {
                // A missing foreground or logo is passed as a null transform.
                parallaxer.Initialize(ForgroundGo == null ? null : ForgroundGo.transform, LogoGo == null ? null : LogoGo.transform);
            }

            prepared = true;
        }
    }
    private void GameCardDataCallback<T>(T cardDataObject)
    {
        try {
            // `as` yields null when the loaded object is not SlotsGameCardData, which sends
            // control to the else branch.
            cardData = cardDataObject as SlotsGameCardData;
        } catch
        {
            cardData = null;
        }

        if (cardData!= null)
        {
            // Each art object takes the card's layer, and its position, rotation and scale are set
            // after parenting, so they are local to topTransform.
            int cardLayer = gameObject.layer;
            if (cardData.backgroundTexture != null) { 
                BackgroundGo = new GameObject();
                BackgroundGo.layer = cardLayer;
                SpriteRenderer SpriteObj = BackgroundGo.AddComponent<SpriteRenderer>();
                SpriteObj.sprite = cardData.backgroundTexture;

                BackgroundGo.name = "background";
                BackgroundGo.transform.parent = topTransform; 
                BackgroundGo.transform.localPosition = cardData.backgroundPosition;
                BackgroundGo.transform.localRotation = Quaternion.identity;
                BackgroundGo.transform.localScale = cardData.backgroundScale;
            }
            // Add the foreground if needed
            if (cardData.foregroundTexture != null)
            {
                ForgroundGo = new GameObject();
                ForgroundGo.layer = cardLayer;
                SpriteRenderer SpriteObj = ForgroundGo.AddComponent<SpriteRenderer>();
                SpriteObj.sprite = cardData.foregroundTexture;

                ForgroundGo.name = "foreground";
                ForgroundGo.transform.parent = topTransform;
                ForgroundGo.transform.localPosition = cardData.foregroundPosition;
                ForgroundGo.transform.localRotation = Quaternion.identity;
                ForgroundGo.transform.localScale = cardData.foregroundScale;
            }
            // Add the logo if needed
            if (cardData.LogoTexture != null)
            {
                LogoGo = new GameObject();
                LogoGo.layer = cardLayer;
                SpriteRenderer SpriteObj = LogoGo.AddComponent<SpriteRenderer>();
                SpriteObj.sprite = cardData.LogoTexture;

                LogoGo.name = "logo";
                LogoGo.transform.parent = topTransform;
                LogoGo.transform.localPosition = cardData.LogoPosition;
                LogoGo.transform.localRotation = Quaternion.identity;
                LogoGo.transform.localScale = cardData.LogoScale;
            }
            
            SpriteLoadedCallback();

            // Fired after the sprite coroutine is started, so listeners can run before the shader
            // and reveal steps finish.
            GameCardInitialized(gameName, gameObject);
        }
        else
        {
            // No card data: the collider is disabled, but the card is still marked prepared.
            var boxCollider = gameObject.GetComponent<BoxCollider>();
            if (boxCollider != null)
            {
                boxCollider.enabled = false;
            }
            prepared = true;
        }
    }
    protected IEnumerator coShowGamecardLoadedEffects()
    {
        // Squashes the card to zero width over 0.1s, swaps the default sprite for the built art
        // while it is hidden, then grows back to the saved scale.
        Vector3 saveScale = transform.localScale;

        GoTween tweenOut = transform.scaleTo(.1f, new Vector3(0, 1, 1), false);
        tweenOut.easeType = GoEaseType.SineIn;
        EffectsManager.GetInstance().ForceTweenPlay(tweenOut);
        yield return new WaitForSeconds(.1f);

        if (defaultSprite != null && defaultSprite.gameObject != null)
        {
            defaultSprite.gameObject.SetActive(false);
        }
        if (BackgroundGo != null)
        {
            BackgroundGo.SetActive(true);
        }
        if (ForgroundGo != null)
        {
            ForgroundGo.SetActive(true);
        }
        if (LogoGo != null)
        {
            LogoGo.SetActive(true);
        }

        // The locked tint applies to the inherited foreground, background and logo, not to the art
        // objects built from card data.
        if (isLocked)
        {
            if (foreground != null)
            {
                foreground.color = MenuCardV2.COLOR_LOCKED;
            }

            if (background != null)
            {
                background.color = MenuCardV2.COLOR_LOCKED;
            }

            if (logo != null)
            {
                logo.color = MenuCardV2.COLOR_LOCKED;
            }
        }
        GoTween tweenIn = transform.scaleTo(showEffectDelay, saveScale, false);
        tweenIn.easeType = GoEaseType.SineInOut;
        EffectsManager.GetInstance().ForceTweenPlay(tweenIn);
        yield return new WaitForSeconds(showEffectDelay);
    }
	/// <summary>In Some cases, the open textures can be destroyed.</summary>
	protected override void CreateCardDownloadSprites() 
	{
        // The flag limits this to one load request; the loaded data is unused and only triggers
        // another CheckCardReady.
        if (!cardDownloadSpritesCreated) 
		{ 
			cardDownloadSpritesCreated = true; 
			LoadCardDataFromAssetBundle<SlotsGameCardData>(this.GetCardBundle(), "slotsgamecarddata",
                (SlotsGameCardData cardData) =>
				{
                    CheckCardReady();
				}
			);
        } 
    }
    /// <summary>
    /// This should be called after all cards are loaded.
    /// </summary>
    protected override void ConfigureReady()
    {
        base.ConfigureReady();
        // Challenge progress is looked up only for ids above zero.
        int challengeId = SlotsPlayerProgressManager.GetInstance().currentChallengeId;
        if (isTogglePanelEnabled)
        {
            if (FavorateButton != null)
            {
                FavorateButton.gameObject.SetActive(true);
                FavorateButton.Init(this);
            }
        }
        else
        {
            if (FavorateButton != null)
            {
                FavorateButton.gameObject.SetActive(false);
            }
        }
        if (challengeId > 0)
        {
            ChallengeProgress challenge = SlotsPlayerProgressManager.GetInstance().GetMetaForChallengeId(challengeId);
            foreach (GoalProgress goalProgress in challenge.CurrentGoals)
            {
                // Matches the goal's action id against the game name ignoring case; a
                // PercentComplete of 0.456 shows as 45 because the cast truncates.
                if (goalProgress.ActionId.ToLower().Equals(this.gameName.ToLower()))
                {
                    progressPanel.SetActive(true);
                    int percentComplete = (int)(goalProgress.PercentComplete * 100);
                    ConfigureProgressMeter(percentComplete, false);
                    if (isTogglePanelEnabled)
                    {
                        SetSnipeInfo("ACTIVE CHALLENGE", string.Empty,"PixelAlpha");
                    } else
                    {
                        SetSnipeInfo("ACTIVE CHALLENGE", string.Empty, "Snipe_Play");
                    }
                }
            }
        }
    }

    protected override bool CheckLocked()
    {
        // Locked when the player's level is below unlockLevel, e.g. level 5 against 10; a locked
        // card shows unlockLevel, or 99 if that is negative.
        isLocked = SlotsPlayerProgressManager.GetInstance().currentLevel < unlockLevel;
        if (isLocked)
        {
            status = Status.LOCKED;
            ConfigureLocked(true,unlockLevel>=0 ? unlockLevel : 99 );
        }
        else 
        {
            ConfigureLocked(false, 0);
        }
        return isLocked;
    }
    public override void OnDestroyed()
    {
        base.OnDestroyed();
        // The jackpot view passed in from outside is destroyed together with the card.
        if (jackpotView != null)
            Destroy(jackpotView);
        
    }
    #endregion

}
