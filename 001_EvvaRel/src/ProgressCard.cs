/*
 * Moves a menu card through its download and unlock states. The card's own art bundle must load
 * first, then the game is checked for being locked, then the game's bundles decide whether the
 * card shows ready, downloading, failed or download-required. ConfigureAvailability is the main
 * entry point: it calls CheckCardReady, which either fires OnCardReady once and lets the
 * per-availability Configure method run, or shows placeholder art, starts or monitors the card
 * bundle download, and returns false. Each Configure method sets the status field and the labels
 * through SetSnipeInfo, and the public Is* queries read only that status. Named coroutines report
 * progress and re-run configuration when their wait ends.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using DorveRo.LiteConfig;

/// <summary>
/// Awake must run before any Configure call, because they use the child references it caches.
/// Subclasses supply the three bundle names.
/// </summary>
public abstract class ProgressCard : MenuCardV2
{  
  public enum Status
  {
    INITIALIZED,
    CARD_DOWNLOAD_REQUIRED,
    CARD_DOWNLOADING,  
    COMING_SOON,            
    LOCKED,
    GAME_DOWNLOAD_REQUIRED,
    GAME_DOWNLOADING,
    READY,
    SHOW_CROSS_PROMO
  }
  /// <summary>
  /// Passed as the last argument to both WaitForBundle and WaitForBundles in the monitor
  /// coroutines.
  /// </summary>
  protected const float BUNDLE_LOAD_TIME = 30;

  protected string id = null;
  protected GameObject top = null;
  protected Transform topTransform = null;
  protected GameObject bottom = null;
  protected GameObject title = null;
  protected tk2dTextMesh titleText = null;
  protected tk2dTextMesh headerText = null;
  protected tk2dTextMesh statusText = null;
  protected tk2dSprite snipeIcon = null;
  protected tk2dSprite vipPlaque = null;
  protected tk2dSprite defaultSprite = null;
  protected tk2dTextMesh vipLevelText = null;
  protected GameObject progressPanel = null;
  protected tk2dTextMesh progressText = null;
  protected ProgressBarController progressBar = null;
  protected tk2dSprite logo = null;
  protected Availability availability;
  /// <summary>
  /// Every Is* query and IsClickable read this field, and it guards against repeated requests: for
  /// example, ConfigureCardDownloadRequired starts a download only on the transition into
  /// CARD_DOWNLOAD_REQUIRED.
  /// </summary>
  protected Status status = Status.INITIALIZED;
  /// <summary>
  /// Set before the asynchronous load starts, so repeated CheckCardReady calls trigger the
  /// placeholder loader only once per card.
  /// </summary>
  protected bool cardDownloadSpritesCreated = false;
  /// <summary>
  /// Makes placeholder teardown and OnCardReady happen once, on the first CheckCardReady that finds
  /// the card bundle loaded.
  /// </summary>
  protected bool onCardReadyNotificationFired = false;
  /// <summary>
  /// Set by StartDownload. When the card bundle wait ends without failure, the monitor coroutine
  /// goes on into StartDownload for the game bundles.
  /// </summary>
  protected bool downloadWhenCardReady = false;
  /// <summary>
  /// Passed to IsGameUnlocked in CheckLocked; nothing in this class assigns it.
  /// </summary>
  protected string gameName = null;
  protected string gameAssetName = null;
  /// <summary>
  /// Shown on the VIP plaque while the card is locked; CheckLocked replaces negative values.
  /// </summary>
  protected int unlockLevel = 0;
  protected bool initialized = false;
  
  /// <summary>
  /// Bundle holding the MenuCardData placeholder art that is shown while the card bundle is not
  /// loaded.
  /// </summary>
  protected abstract string GetCardDownloadBundle();
  /// <summary>
  /// Card bundle whose loaded state gates every availability configuration.
  /// </summary>
  protected abstract string GetCardBundle();
  /// <summary>
  /// Game bundles; all of them must be cached before the card reaches READY.
  /// </summary>
  protected abstract List<string> GetDownloadBundles();

  /// <summary>
  /// Set from a test flag in Init(GameCardConfig); ConfigureReady uses it to choose the ready icon.
  /// </summary>
  protected bool isTogglePanelEnabled = false; 
  
  /// <summary>
  /// Removes the placeholder foreground and background sprites and nulls the fields, so the card's
  /// real art can replace them.
  /// </summary>
  private void DestroyAssetGameobjects()
  {
    if (foreground != null) 
    {
      GameObject.Destroy (foreground);
      foreground = null;
    }
    if(background != null) 
    { 
      GameObject.Destroy (background);
      background = null;
    }
  }
 
  /// <summary>
  /// A missing child leaves its field null, and many later methods skip null references. The flags
  /// are reset at the end so a new card starts at INITIALIZED with placeholders and notifications
  /// still pending.
  /// </summary>
  protected override void Awake()
  {
    base.Awake();
        
    top = GameObjectUtils.GetChildGameObjectByName(gameObject, "Top");
    if (top != null)
    {
      topTransform = top.transform;
    }

    bottom = GameObjectUtils.GetChildGameObjectByName(gameObject, "Bottom");
    title = GameObjectUtils.GetChildGameObjectByName(gameObject, "Title");
    if (title != null)
    {
      titleText = title.GetComponent<tk2dTextMesh>();
    }

    Transform trans = transform.FindChild("Bottom/Header");
    if (trans != null)
    {
      headerText = trans.GetComponent<tk2dTextMesh>();
    }

    trans = transform.FindChild("Bottom/Status");
    if (trans != null)
    {
      statusText = trans.GetComponent<tk2dTextMesh>();
    }

    trans = transform.FindChild("Bottom/SnipeIcon");
    if (trans != null)
    {
      snipeIcon = trans.GetComponent<tk2dSprite>();
      trans = transform.FindChild("Bottom/SnipeIcon/VipPlaque");
      if (trans != null)
      {
        vipPlaque = trans.GetComponent<tk2dSprite>();
        // Level is looked up only when a VipPlaque child exists.
        vipLevelText = vipPlaque.transform.FindChild("Level").GetComponent<tk2dTextMesh>();
      }
    }

    trans = transform.FindChild("Bottom/ProgressPanel");
    if (trans != null)
    {
      progressPanel = trans.gameObject;
      progressText = progressPanel.transform.FindChild("ProgressText").GetComponent<tk2dTextMesh>();
      progressBar = progressPanel.transform.FindChild("ProgressBar").GetComponent<ProgressBarController>();

      if (progressText != null)
      {
        // Starts the meter text at 0% until the first progress callback arrives.
        tk2dTextMeshUtils.SetText(progressText, "0%");
      }
    }

    trans = transform.FindChild("Top/Logo");
    if (trans != null)
    {
      logo = trans.GetComponent<tk2dSprite>();
    }

    trans = topTransform.FindChild("DefaultSprite");
    if (trans != null)
    {
      defaultSprite = trans.GetComponent<tk2dSprite>();
    }

    cardDownloadSpritesCreated = false;
    onCardReadyNotificationFired = false;
    downloadWhenCardReady = false;
    status = Status.INITIALIZED;
  }

  /// <summary>
  /// The availability is stored even when the card bundle is not ready, so later retries reuse it:
  /// Refresh, StartCardDownload, IsLaunchable and the card monitor all pass it back in. The
  /// handlers call CheckCardReady again, but once the notification flag is set that call just
  /// returns true.
  /// </summary>
  protected virtual void ConfigureAvailability(Availability availability)
  {
    if (!IsDestroyed())
    {
      this.availability = availability;
      if (CheckCardReady())
      {
        switch (this.availability)
        {
          case Availability.Available:
            ConfigureAvailable();
            break;

          case Availability.New:
            ConfigureNew();
            break;

         case Availability.ComingSoon:
            ConfigureComingSoon();
            break;

          case Availability.CrossPromo:
            ConfigurePromo();
            break;
        }
	  }
    }
  }

  public virtual void Init(GameCardConfig cardConfig)
  {    
    // Only this overload reads the test flag and sets initialized.
    isTogglePanelEnabled = GameManager.GetInstance().isTestActive("GamesViewFilter","On", true);

    id = cardConfig.GameId;
    initialized = true;
  }

  public virtual void ToggleVIPSnipe(bool value)
  {
    snipeIcon.gameObject.SetActive(value);
    vipPlaque.gameObject.SetActive(value);
  }

  /// <summary>
  /// Sets only the id; isTogglePanelEnabled and initialized keep their current values.
  /// </summary>
  public virtual void Init(string name)
  {
    id = name;
  }

  /// <summary>
  /// Returns true only when the card bundle is loaded. On the first success it swaps out the
  /// placeholders and calls OnCardReady. Otherwise it clears any lock visuals, creates placeholders
  /// and picks the downloading, failed or required UI from the bundle manager's state, in that
  /// order.
  /// </summary>
  protected virtual bool CheckCardReady()
  {
    if (!IsDestroyed())
    {
      if (AssetBundleManager.IsBundleLoaded(GetCardBundle()))
      {
        // Card is ready. If we haven't propagated the event, do it now.
        if (!onCardReadyNotificationFired)
        {
          onCardReadyNotificationFired = true;

          // A non-null list means CreateCardDownloadSprites built placeholders; they are removed
          // before the real card art is used.
          if (spritesFromTextures != null)
          {
            DestroyDynamicSprites();
            DestroyAssetGameobjects();
          }

          OnCardReady();
        }

        return true;
      }
      else
      {
        // Card is not ready. display the download spinner and download the card bundle if not in progress
        if (titleText != null && titleText.gameObject != null)
          titleText.gameObject.SetActive(false);

        // Clears any lock tint and plaque while the card art is still loading.
        ConfigureLocked(false);
        CreateCardDownloadSprites();

        if (AssetBundleManager.IsBundleDownloading(GetCardBundle()))
        {
          ConfigureCardDownloading();
        }
        else if (AssetBundleManager.DidBundleLoadFail(GetCardBundle()))
        {
          ConfigureCardDownloadFailed();
        }
        else
        {        
          ConfigureCardDownloadRequired();
        }

        return false;
      }
    }
    else
    {
      return false;
    }
  }

  /// <summary>
  /// Does nothing while CARD_DOWNLOADING, so the progress UI is left alone. After a failure the
  /// status is already CARD_DOWNLOAD_REQUIRED, so this path does not restart the download;
  /// StartDownload calls StartCardDownload directly for that retry.
  /// </summary>
  protected virtual void ConfigureCardDownloadRequired()
  {
    if (!IsDestroyed())
    {
      if (status != Status.CARD_DOWNLOADING)
      {
        SetLocked(false);
        progressPanel.SetActive(false);

        SetSnipeInfo("GAME", "LOADING", string.Empty);

        if (status != Status.CARD_DOWNLOAD_REQUIRED)
        {
          status = Status.CARD_DOWNLOAD_REQUIRED;
          StartCardDownload();
        }
      }
    }
  }

  /// <summary>
  /// The coroutine is stopped by name before it is started, so repeated calls leave one card
  /// monitor running. Unity's string form of StopCoroutine only stops coroutines that were started
  /// by name.
  /// </summary>
  protected virtual void ConfigureCardDownloading()
  {
    if (!IsDestroyed())
    {
      SetLocked(false);

      // Blank until the first progress callback fills in a percentage.
      tk2dTextMeshUtils.SetText(progressText, string.Empty);
      progressPanel.SetActive(true);
      SetSnipeInfo(string.Empty, string.Empty, "Snipe_Load");

      status = Status.CARD_DOWNLOADING;
    
      StopCoroutine("coMonitorCardDownload");
      StartCoroutine("coMonitorCardDownload");
    }
  }

  protected virtual void ConfigureCardDownloadFailed()
  {
    if (!IsDestroyed())
    {
      SetLocked(false);
      progressPanel.SetActive(false);

      // Status goes back to CARD_DOWNLOAD_REQUIRED, which keeps the card clickable so a tap can
      // reach StartDownload and retry.
      SetSnipeInfo("LOAD FAILED", "TRY AGAIN", "Snipe_Load");

      status = Status.CARD_DOWNLOAD_REQUIRED;
    }
  }

  /// <summary>
  /// Runs only in CARD_DOWNLOAD_REQUIRED. When LoadBundleIfRequired returns true, configuration
  /// re-runs so CheckCardReady can pick up the new bundle state. Because the status is already
  /// CARD_DOWNLOAD_REQUIRED, that pass does not request the download again.
  /// </summary>
  protected virtual void StartCardDownload()
  {
    if (!IsDestroyed())
    {
      if (status == Status.CARD_DOWNLOAD_REQUIRED)
      {
        if (AssetBundleManager.LoadBundleIfRequired(GetCardBundle(), false, true))
        {
          ConfigureAvailability(availability);
        }
      }
    }
  }

  /// <summary>
  /// The progress callback drives the meter. Completion re-runs ConfigureAvailability and, if a
  /// game download was asked for and the card bundle did not fail, continues into StartDownload.
  /// Both callbacks check IsDestroyed because they can arrive after the card is gone.
  /// </summary>
  protected IEnumerator Base_ProgressCard_coMonitorCardDownload()
  {
    string cardBundleName = GetCardBundle();
    yield return AssetBundleManager.WaitForBundle(cardBundleName, progress => 
    {
      if (!IsDestroyed())
      {
        ConfigureProgressMeter(progress);
      }
    }, 
    didLoad => 
    {
      if (!IsDestroyed())
      {      
        ConfigureAvailability(availability);

        if (downloadWhenCardReady && !AssetBundleManager.DidBundleLoadFail(cardBundleName))
        {
          StartDownload();
        }
      }
    }, true, false, true, BUNDLE_LOAD_TIME);
  }

  /// <summary>
  /// ConfigureCardDownloading starts the coroutine by this name, so an override here takes effect,
  /// and the base body stays reachable through Base_ProgressCard_coMonitorCardDownload.
  /// </summary>
  protected virtual IEnumerator coMonitorCardDownload()
  {
    yield return StartCoroutine(Base_ProgressCard_coMonitorCardDownload());
  }

  /// <summary>
  /// Loads "menucarddata" from the card download bundle and builds Background and Foreground
  /// sprites under Top. The callback's sprite list follows the request order, so index 0 is the
  /// background and index 1 is the foreground. Only the foreground is handed to the parallaxer.
  /// </summary>
  protected virtual void CreateCardDownloadSprites()
  {
    if(!cardDownloadSpritesCreated)
    {
      cardDownloadSpritesCreated = true;
      LoadCardDataFromAssetBundle<MenuCardData>(GetCardDownloadBundle(), "menucarddata", delegate(MenuCardData cardData) 
      {
        if (cardData != null)
        {
          Transform cardTop = transform.FindChild("Top");
          DynamicSpriteManager.GetInstance().CreateSpritesFromTextures
          (
            new List<string>(){"Background", "Foreground"},
            new List<Texture2D>(){cardData.backgroundTexture, cardData.foregroundTexture},
            new List<Transform>(){cardTop, cardTop},
            new List<Vector3>(){cardData.backgroundPosition, cardData.foregroundPosition},
            delegate(List<tk2dSprite> cardSprites)
            {

              spritesFromTextures = cardSprites;
              if (cardSprites[0] != null)
              {
                background = cardSprites[0];
                background.scale = cardData.backgroundScale;
              }
              if (cardSprites[1] != null)
              {
                foreground = cardSprites[1];
                foreground.scale = cardData.foregroundScale;
              }

              var parallaxer = gameObject.GetComponent<GameCardParallaxer>();
              if (parallaxer != null)
              {
                parallaxer.Initialize(foreground == null ? null : foreground.transform, null);
              }   
            }
          );
        }
      });
    }
  }

  /// <summary>
  /// Hook called once per card, after the card bundle loads and the placeholder sprites are
  /// destroyed.
  /// </summary>
  protected virtual void OnCardReady()
  {
  }

  protected virtual void ConfigurePromo()
  {
    if (titleText != null && titleText.gameObject != null)
      titleText.gameObject.SetActive(false);

    // Both checks have side effects: CheckCardReady may start the card download, and CheckLocked
    // sets the lock visuals, plus LOCKED status when the game is locked. Bundle state is examined
    // only when the card is ready and unlocked.
    if (CheckCardReady() && !CheckLocked())
    {
      if (AssetBundleManager.AreBundlesCached(GetDownloadBundles()))
      {
        ConfigureReady();
      }
      else if (AssetBundleManager.AreBundlesDownloading(GetDownloadBundles()))
      {
        ConfigureDownloading();
      } 
      else if (AssetBundleManager.DidBundleLoadsFail(GetDownloadBundles()))
      {
        ConfigureDownloadFailed();
      }
      else
      {        
        ConfigureDownloadRequired();
      }
    }
    
    // The button is enabled only after the status has settled for this pass.
    var baseButton = gameObject.GetComponent<BaseButton>();
    if (baseButton != null)
    {
      baseButton.SetButtonEnabled(IsClickable());
    }
  }

  /// <summary>
  /// Same decision chain as ConfigurePromo: cached, then downloading, then failed, then required.
  /// It is also called directly by StartDownload, DownloadCardIfRequired and the game-bundle
  /// monitor.
  /// </summary>
  protected virtual void ConfigureAvailable()
  {
    if (!IsDestroyed())
    {
      if (titleText != null && titleText.gameObject != null)
        titleText.gameObject.SetActive(false);
	  
      if (CheckCardReady() && !CheckLocked())
      {
        if (AssetBundleManager.AreBundlesCached(GetDownloadBundles()))
        {
          ConfigureReady();
        }
        else if (AssetBundleManager.AreBundlesDownloading(GetDownloadBundles()))
        {
          ConfigureDownloading();
        } 
        else if (AssetBundleManager.DidBundleLoadsFail(GetDownloadBundles()))
        {
          ConfigureDownloadFailed();
        }
        else
        {          
          ConfigureDownloadRequired();
        }
      }
      
      var baseButton = gameObject.GetComponent<BaseButton>();
      if (baseButton != null)
      {
        baseButton.SetButtonEnabled(IsClickable());
      }
    }    
  }

  /// <summary>
  /// Unlike ConfigureAvailable, this skips the lock and cache checks and always ends at
  /// GAME_DOWNLOAD_REQUIRED with the new-game labels.
  /// </summary>
  protected virtual void ConfigureNew()
  {
    if (!IsDestroyed())
    {
      if (CheckCardReady())
      {
        SetLocked(false);
	    
		if (titleText != null && titleText.gameObject != null)
		{
			titleText.gameObject.SetActive(false);
		}		
      
        if (progressPanel != null)
        {
          progressPanel.SetActive(false);
        }

        SetSnipeInfo("NEW GAME", "DOWNLOAD NOW", "Snipe_New");

        status = Status.GAME_DOWNLOAD_REQUIRED; 
      }
    }
  }

  protected virtual void ConfigureComingSoon()
  {
    if (!IsDestroyed())
    {
      if (CheckCardReady())
      {
        SetLocked(false);

        SetComingSoonTitle();

        if (progressPanel != null)
        {
          progressPanel.SetActive(false);
        }
       
        // Null arguments hide the header, the status text and the icon alike.
        SetSnipeInfo(null, null, null);
      
        status = Status.COMING_SOON;
      }
    }
  }

  protected virtual void SetComingSoonTitle()
  {
    if (titleText != null && titleText.gameObject != null)
    {
      titleText.gameObject.SetActive(true);
      tk2dTextMeshUtils.SetText(titleText, "COMING\nSOON");
    }
  }

  protected virtual void ConfigureReady()
  {
    if (!IsDestroyed())
    {
      status = Status.READY;

      SetLocked(false);

      if (progressPanel != null)
      {
        progressPanel.SetActive(false);
      }

      // The flag set in Init(GameCardConfig) chooses which icon sprite is shown in the ready
      // state.
      if(isTogglePanelEnabled)
      {
        SetSnipeInfo("GAME", "READY", "PixelAlpha");
      }
      else
      {
        SetSnipeInfo("GAME", "READY", "Snipe_Play");
      }
    }
  }

  protected virtual void ConfigureDownloadRequired()
  {
    if (!IsDestroyed())
    {
      SetLocked(false);

      if (progressPanel != null)
      {
        progressPanel.SetActive(false);
      }
    
      SetSnipeInfo("GAME AVAILABLE", "DOWNLOAD NOW", "Snipe_Load");

      status = Status.GAME_DOWNLOAD_REQUIRED;
    }
  }

  /// <summary>
  /// Restarts the game-bundle monitor by name, so repeated calls leave a single monitor running.
  /// </summary>
  protected virtual void ConfigureDownloading()
  {
    if (!IsDestroyed())
    {
      SetLocked(false);

      if (progressText != null)
      {
        tk2dTextMeshUtils.SetText(progressText, string.Empty);
      }

      if (progressPanel != null)
      {
        progressPanel.SetActive(true);
      }

      SetSnipeInfo(string.Empty, string.Empty, "Snipe_PlayDisabled");

      status = Status.GAME_DOWNLOADING;
    
      StopCoroutine("coMonitorDownloads");
      StartCoroutine("coMonitorDownloads");
    }
  }

  protected virtual void ConfigureDownloadFailed()
  {
    if (!IsDestroyed())
    {
      SetLocked(false);
      
      if (progressPanel != null)
      {
        progressPanel.SetActive(false);
      }

      SetSnipeInfo("DOWNLOAD FAILED", "TRY AGAIN", "Snipe_Load");

      // Status goes back to GAME_DOWNLOAD_REQUIRED, so the card stays clickable and StartDownload
      // can request the bundles again.
      status = Status.GAME_DOWNLOAD_REQUIRED;
    }
  }

  /// <summary>
  /// Changes only visuals; CheckLocked is what sets LOCKED status. The locked branch tints the logo
  /// and shows the plaque with unlockLevel formatted in SHORT style with 2 as the last argument.
  /// The unlocked branch restores the tint and hides the plaque.
  /// </summary>
  protected virtual void ConfigureLocked(bool locked, int unlockLevel = 0)
  {
    if (!IsDestroyed())
    {
      SetLocked(locked);
      
      if (progressPanel != null)
      {
        progressPanel.SetActive(false);
      }

      if(locked)
      {
        if (logo != null)
        {
          logo.color = COLOR_LOCKED;
        }
		SetSnipeInfo("GAME", "LOCKED", "Snipe_Lock");

        if(titleText != null && titleText.gameObject != null)
          titleText.gameObject.SetActive(false);

        if (vipPlaque != null)
        {
          vipPlaque.gameObject.SetActive(true);
          vipPlaque.color = VIPColors.GetPlayerLevelColor();
          vipLevelText.text = NumberFormatter.FormatNumber(unlockLevel, NumberFormatter.FORMATTING.SHORT, 2);
          vipLevelText.Commit();
        }
      }
      else
      {
        if (logo != null)
        {
          logo.color = COLOR_UNLOCKED;
        }
        if(vipPlaque != null)
        {
          vipPlaque.gameObject.SetActive(false);
        }		
      }
    }
  }

  protected virtual bool CheckLocked()
  {

    // Leaves status untouched when unlocked, so the caller's later bundle checks decide it.
    bool locked = !PlayerProgressManager.GetInstance().IsGameUnlocked(gameName);
    
    if (locked)
    {
      status = Status.LOCKED;
      // A negative level falls back to 99: -1 shows 99, while 12 shows 12.
      ConfigureLocked(true, (unlockLevel >= 0)? unlockLevel : 99);
    }
    else
    {  
      ConfigureLocked(false);
    }
    
    return locked;
  }

  /// <summary>
  /// The flag is set first so a card download in flight continues into the game download.
  /// ConfigureAvailable refreshes the status, and bundles are requested only if it leaves
  /// GAME_DOWNLOAD_REQUIRED, which a locked or cached game does not. A second ConfigureAvailable
  /// then switches the card to downloading.
  /// </summary>
  protected void StartDownload()
  {
    downloadWhenCardReady = true;

    if (CheckCardReady())
    {
      if (status != Status.COMING_SOON)
      {
        ConfigureAvailable();

        if (status == Status.GAME_DOWNLOAD_REQUIRED)
        {
          if (AssetBundleManager.StartBundleDownloadsIfRequired(GetDownloadBundles(), false, false, true))
          {
            ConfigureAvailable();
          }
        }
      }
    }
    else
    {
      // Retries the card bundle after a failure or before its first request.
      if (status == Status.CARD_DOWNLOAD_REQUIRED)
      {
        StartCardDownload();
      }
    }
  }

  /// <summary>
  /// Completion re-runs ConfigureAvailable; the cached and failed checks there, not didLoad, decide
  /// the resulting state.
  /// </summary>
  protected IEnumerator coMonitorDownloads()
  {
    List<string> bundleNames = GetDownloadBundles();
    yield return AssetBundleManager.WaitForBundles(bundleNames, progress => 
    {
      if (!IsDestroyed())
      {
        ConfigureProgressMeter(progress);
      }
    }, 
    didLoad => 
    {
      if (!IsDestroyed())
      {      
        ConfigureAvailable();
      }
    }, false, false, true, BUNDLE_LOAD_TIME);
  }
  
  protected void ConfigureProgressMeter(int progress, bool showStatusText = true)
  {
    // Progress is an integer percentage: 45 gives a bar value of 0.45 and the text "45%".
    float progressNumber = progress / (float)100;
    try
    {
      // Everything here depends on progressText; any exception is logged through Trace rather than
      // rethrown.
      if (progressText != null)
      {
        progressBar.SetProgressMeter(progressNumber);

        tk2dTextMeshUtils.SetText(progressText, progress + "%");

        if (progressPanel != null)
        {
          progressPanel.SetActive(true);
        }

        if (progressPanel != null && !showStatusText)
          progressPanel.transform.FindChild("StatusText").gameObject.SetActive(false);
      }
    }
    catch( Exception ex)
    {
      Trace.TraceError("Caught Exception:" + ex.ToString());
    }
  }

  /// <summary>
  /// For the labels, null hides the label while an empty string shows it blank; the icon is hidden
  /// for both null and empty names.
  /// </summary>
  protected virtual void SetSnipeInfo(string headerText, string statusText, string snipeIconSpriteName)
  {
    if (this.headerText != null)
    {
      if (headerText != null)
      {
        this.headerText.gameObject.SetActive(true);
        tk2dTextMeshUtils.SetText(this.headerText, headerText);
      }
      else
      {
        this.headerText.gameObject.SetActive(false);
      }
    }

    if (this.statusText != null)
    {
      if (statusText != null)
      {
        this.statusText.gameObject.SetActive(true);
        tk2dTextMeshUtils.SetText(this.statusText, statusText);
      }
      else
      {
        this.statusText.gameObject.SetActive(false);
      }
    }

    if (snipeIcon != null)
    {
      if (!string.IsNullOrEmpty(snipeIconSpriteName))
      {
        snipeIcon.gameObject.SetActive(true);
        snipeIcon.spriteId = snipeIcon.GetSpriteIdByName(snipeIconSpriteName);
      }
      else
      {
        snipeIcon.gameObject.SetActive(false);
      }
    }
  }

  //=============================== PUBLIC FUNCTIONS ===============================

  public virtual string GetId()
  {
    return id;
  }

  public virtual void Refresh()
  {
    // Skipped while either monitor coroutine runs, because reconfiguring would stop and restart
    // it.
    if (!IsCardDownloading() && !IsDownloading())
    {
      ConfigureAvailability(availability);
    }
  }
  
  public virtual void HideAllButBackface()
  {
    top.SetActive(false);
    bottom.SetActive(false);
    title.SetActive(false);

    if (locks != null)
    {
      locks.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// Download-required states and LOCKED count as clickable so a tap can start a download or react
  /// to the lock. Downloading, coming-soon and initialized cards are not clickable.
  /// </summary>
  public virtual bool IsClickable()
  {
    return status == Status.READY ||
      status == Status.GAME_DOWNLOAD_REQUIRED ||
      status == Status.CARD_DOWNLOAD_REQUIRED ||
      status == Status.LOCKED ||
      status == Status.SHOW_CROSS_PROMO;
  }

  public virtual bool IsCardDownloading()
  {
    return status == Status.CARD_DOWNLOADING;
  }

  public virtual void DownloadCardIfRequired()
  {
    // Takes the Available path whatever the stored availability is; its CheckCardReady starts the
    // card download when one is needed.
    ConfigureAvailable();
  }

  public bool IsLocked()
  {
    return status == Status.LOCKED;
  }

  public virtual bool IsLaunchable()
  {
    // Re-runs configuration first so the answer reflects current bundle and lock state; this can
    // also start downloads or monitors as a side effect.
    ConfigureAvailability(availability);
    return status == Status.READY;
  }

  public virtual void DownloadIfRequired()
  {
    StartDownload();
  }

  public virtual bool IsDownloading()
  {
    return status == Status.GAME_DOWNLOADING;
  }

  public virtual bool IsReady()
  {
    return status == Status.READY;
  }

  public virtual bool IsComingSoon()
  {
    return status == Status.COMING_SOON;
  }
}
