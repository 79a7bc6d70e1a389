/*
 * Drives one journey's menu card from its card bundle download to its finished art. Init either
 * applies availability at once, when the card bundle is already loaded, or starts waitForDownload,
 * which polls every two seconds and picks the download-required, downloading or failed view.
 * Entering download-required calls StartCardDownload, whose monitor updates the progress meter and
 * then calls CreateCardDownloadSprites; that leads through CheckCardReady to a single OnCardReady,
 * which builds the sprites and sets prepared. The inherited status field stops these steps from
 * restarting each other, and IsDestroyed checks stop late callbacks from touching a destroyed
 * card.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DorveRo;
using DorveRo.LiteConfig;

public class JourneyCard : ProgressCard
{
	/// <summary>
	/// Built once on the first request and then reused, so Init must have set journeyPath before
	/// GetDownloadBundles is first called; a later Init does not rebuild it.
	/// </summary>
	protected List<string> downloadBundleNames = null;
	protected string journeyName;
	protected string journeyPath;

	/// <summary>
	/// When false, or when Time.timeScale is below 0.25, OnCardReady shows the loaded art at once
	/// instead of running the squash-and-stretch reveal.
	/// </summary>
	public bool playAnimation = true;
	protected override List<string> GetDownloadBundles()
	{
		if (downloadBundleNames == null)
		{
			downloadBundleNames = new List<string>();
			downloadBundleNames.Add("strip");
			downloadBundleNames.Add(journeyPath);
		}
		return downloadBundleNames;
	}
	/// <summary>
	/// Set to true only at the end of the sprite callback in OnCardReady, once all loaded art is
	/// placed; nothing here sets it back to false.
	/// </summary>
	public bool prepared { get; private set;}

	public void Init(JourneyCardConfig cardConfig)
	{
		// Lowercased once so the bundle lookups and controller calls all see the same name; for
		// example an id of "Alpha" gives journeyName "alpha" and journeyPath "_journeys/alpha".
		journeyName = cardConfig.JourneyId.ToLower();
        journeyPath = "_journeys/" + journeyName;

        if(AssetBundleManager.IsBundleLoaded(GetCardBundle()))
        {
            ConfigureAvailability(cardConfig.Availability);
        }
        else
        {
            // The availability is stored for later, because the download path calls
            // ConfigureAvailability(availability) only after the card bundle arrives.
            this.availability = cardConfig.Availability;
            StartCoroutine("waitForDownload");
        }
        
        // ComingSoon cards show their title text and skip the unlock level lookup, so unlockLevel
        // keeps whatever value it held before.
        if (availability == Availability.ComingSoon)
        {
			this.titleText.gameObject.SetActive(true);
        }
        else
        {
            // The controller returns -1 for a journey missing from the list and -2 before journey
            // data exists; CheckLocked shows either as 99.
            unlockLevel = MetaControllers.GetInstance().JourneyController.getUnlockLevel(journeyName);
        }        
	}

	public IEnumerator waitForDownload()
	{
		// Yielding one frame first defers the UI changes until after Init has returned.
		yield return null;

		titleText.gameObject.SetActive(false);
		
		ConfigureCardDownloadRequired();

		// The loop runs until the card bundle is loaded, re-reading the loader state every two
		// seconds; it only picks a view, and the loaded case is handled by the download monitor or
		// StartCardDownload.
		yield return new WaitForSeconds(2.0f);
		while (!AssetBundleManager.IsBundleLoaded(GetCardBundle()))
		{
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

			yield return new WaitForSeconds(2.0f);
		}
	}

	override protected void ConfigureCardDownloadRequired()
	{
		// Skipped while the card is downloading so a poll cannot replace the progress view. The
		// inner status check means StartCardDownload runs only on the change into
		// CARD_DOWNLOAD_REQUIRED, not on every two-second poll.
		if (!IsDestroyed() && status != Status.CARD_DOWNLOADING)
		{
			SetLocked(false);
			progressPanel.SetActive(false);
			SetSnipeInfo("JOURNEY", "LOADING", string.Empty);

			if(status != ProgressCard.Status.CARD_DOWNLOAD_REQUIRED)
			{
				status = ProgressCard.Status.CARD_DOWNLOAD_REQUIRED;
				StartCardDownload();
			}
		}
	}

	override protected void StartCardDownload()
	{
		if (status == ProgressCard.Status.CARD_DOWNLOAD_REQUIRED)
		{
			// When LoadBundleIfRequired returns true the card switches to the progress view and
			// monitors the load; when it returns false the card goes straight to building its
			// sprites and applying availability.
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

	override protected void ConfigureCardDownloading()
	{
		if (!IsDestroyed())
		{
			SetLocked(false);
			tk2dTextMeshUtils.SetText(this.progressText, string.Empty);
			progressPanel.SetActive(true);
            SetSnipeInfo(string.Empty, string.Empty, "Snipe_Load");

            status = ProgressCard.Status.CARD_DOWNLOADING;
			// Stopping by name before starting keeps a single monitor running per card even when
			// this is called again; Unity's string form of StopCoroutine only stops coroutines
			// that were started by name.
			StopCoroutine("coMonitorCardDownload");
			StartCoroutine("coMonitorCardDownload");
		}
	}

	/// <summary>
	/// Unlike ConfigureCardDownloading, this covers the game download (status GAME_DOWNLOADING) and
	/// shows the disabled play snipe rather than the load snipe.
	/// </summary>
	override protected void ConfigureDownloading()
	{
		if (!IsDestroyed())
		{
			SetLocked(false);

			if (titleText.gameObject != null && availability == Availability.ComingSoon) {
				titleText.gameObject.SetActive(true);
			}

			if (progressText != null) {
				tk2dTextMeshUtils.SetText(this.progressText, string.Empty);
			}
			if (progressPanel != null) {
				progressPanel.SetActive(true);
			}
			SetSnipeInfo(string.Empty, string.Empty, "Snipe_PlayDisabled");

			status = ProgressCard.Status.GAME_DOWNLOADING;
			StopCoroutine("coMonitorDownloads");
			StartCoroutine("coMonitorDownloads");
		}
	}

	override protected IEnumerator coMonitorCardDownload()
	{
		string cardBundleName = GetCardBundle();
		// The first callback feeds each progress value to the meter; the second runs when the wait
		// ends, applies availability, and starts the game download only if downloadWhenCardReady
		// is set and the card bundle did not fail.
		yield return AssetBundleManager.WaitForBundle(cardBundleName, (progress) =>
			{
				if (!IsDestroyed())
				{
					ConfigureProgressMeter(progress, true);
				}
			}, 
			(loadSuccess) => 
			{
				if (!IsDestroyed())
				{
					ConfigureAvailability(availability);
					if (downloadWhenCardReady && !AssetBundleManager.DidBundleLoadFail(cardBundleName))
					{
						StartDownload();
					}
				}
			}, true, false, true, 30f);
		// Checked again after the wait, since the completion callback does not build the card art
		// itself.
		if (AssetBundleManager.IsBundleLoaded(GetCardBundle()))
		{
			CreateCardDownloadSprites();
			ConfigureAvailability(availability);
		}
	}

    /// <summary>
    /// Returns true whenever the card bundle is loaded, but the onCardReadyNotificationFired flag
    /// lets the cleanup and OnCardReady run only on the first such call.
    /// </summary>
    override protected bool CheckCardReady()
    {
        if (AssetBundleManager.IsBundleLoaded(GetCardBundle()))
        {
            if (!onCardReadyNotificationFired)
            {
                onCardReadyNotificationFired = true;

                //prevents loading textures not displayed for each card
                if (spritesFromTextures != null)
                {
                    // Existing dynamic sprites and their background and foreground objects are
                    // destroyed before OnCardReady makes new ones.
                    DestroyDynamicSprites();
                    if (foreground != null)
                    {
                        GameObject.Destroy(foreground);
                        foreground = null;
                    }

                    if (background != null)
                    {
                        GameObject.Destroy(background);
                        background = null;
                    }
                }

                OnCardReady();
            }
            return true;
        }

        return false;
    }

    public string GetJourneyName()
    {
        return journeyName;
    }

	override protected string GetCardDownloadBundle()
	{
		return ConfigManager.Config.GetBundleForJourneyCardDownload(journeyName);
	}

	override protected string GetCardBundle()
	{
		return ConfigManager.Config.GetBundleForJourneyCard(journeyName);
	}

	/// <summary>
	/// Plays a quarter-second reveal: the card is squashed to zero width over 0.125 seconds, the
	/// default sprite is swapped for the loaded art while the card is flat, and then it is scaled
	/// back to full width over another 0.125 seconds.
	/// </summary>
	protected IEnumerator coShowJourneycardLoadedEffects()
	{
        //Show Journey squash
		GoTween tweenOut = base.transform.scaleTo(0.125f, new Vector3(0f, 1f, 1f));
		tweenOut.easeType = GoEaseType.SineIn;
		EffectsManager.GetInstance().ForceTweenPlay(tweenOut);
		yield return new  WaitForSeconds(0.125f);

		Transform topTransform = base.gameObject.transform.FindChild("Top");
		Transform defaultAssetTransform = topTransform.FindChild("DefaultSprite");
		if (defaultAssetTransform != null && defaultAssetTransform.gameObject != null)
		{
			defaultAssetTransform.gameObject.SetActive(false);
		}

        // ComingSoon cards keep their current configuration and only get their art revealed.
        if (availability != Availability.ComingSoon)
        {
            ConfigureAvailable();
        }

        if (background != null)
		{
			background.gameObject.SetActive(true);
		}
		if (foreground != null)
		{
			foreground.gameObject.SetActive(true);
		}
		if (logo != null)
		{
			logo.gameObject.SetActive(true);
		}


		GoTween tweenIn = base.transform.scaleTo(0.125f, new Vector3(1f, 1f, 1f));
		tweenIn.easeType = GoEaseType.SineInOut;
		EffectsManager.GetInstance().ForceTweenPlay(tweenIn);
		yield return new WaitForSeconds(0.125f);
	}


	/// <summary>
	/// A journey counts as locked unless the controller reports it unlocked, and that includes
	/// journeys absent from the list. Only the locked case changes status here.
	/// </summary>
	protected override bool CheckLocked()
	{
		bool locked;
        if (MetaControllers.GetInstance().JourneyController.isJourneyUnlocked(journeyName))
        {
            locked = false;
        }
        else
        {
            locked = true;
        }

		if (locked)
		{
			status = ProgressCard.Status.LOCKED;
		}
        // Negative unlock levels mean the lookup failed, so the plaque shows 99 instead; for
        // example unlockLevel 15 shows 15, while -1 or -2 shows 99.
        ConfigureLocked(locked,-1 < unlockLevel ? unlockLevel : 99);
		return locked;
	}
        
    public override bool IsClickable()
    {
        // Locked cards stay clickable even when the base rule would refuse.
        if (status == Status.LOCKED)
        {
            return true;
        }
        return base.IsClickable();
    }

	override protected void ConfigureLocked(bool locked, int unlockLevel = 0)
    {
		if (!IsDestroyed())
		{
			SetLocked(locked);
			if (progressPanel != null) {
				progressPanel.SetActive(false);
			}

			// The locked view tints the logo, shows the lock snipe and fills the VIP plaque with
			// the unlock level in short number format; the unlocked view restores the logo tint
			// and hides the plaque.
			if (locked)
			{
				if (this.logo != null)
				{
					this.logo.color = MenuCardV2.COLOR_LOCKED;
				}
				SetSnipeInfo("LOCKED", "LOCKED", "Snipe_Lock");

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
				if (this.logo != null)
				{
					this.logo.color = MenuCardV2.COLOR_UNLOCKED;
				}
				if (vipPlaque != null)
				{
					vipPlaque.gameObject.SetActive(false);
				}
			}
		}
	}

    override protected void OnCardReady()
    {
        string cardBundleName = GetCardBundle();
        string bundle = string.Empty;
        
        cardBundleName = GetCardBundle();
        
        // The asset requested is "journeycarddata", the same one CreateCardDownloadSprites loads.
        LoadCardDataFromAssetBundle<JourneyCardData>
            (cardBundleName,
            bundle + "journeycarddata",
            (cardData) =>
        {
            if (cardData != null)
            {
				titleText.gameObject.SetActive(false);
                Transform topTransform = base.gameObject.transform.FindChild("Top");
                // The four lists are parallel: index 0 is the background, 1 the foreground and 2
                // the logo, all parented under the Top child, and the callback reads cardSprites
                // in that same order.
                DynamicSpriteManager.GetInstance().CreateSpritesFromTextures(new List<string>(new string[] {
                    "Background",
                    "Foreground",
                    "Logo"
                }),
                new List<Texture2D>(new Texture2D[] {
                    cardData.backgroundTexture,
                    cardData.foregroundTexture,
                    cardData.logoTexture
                }),
                new List<Transform>(new Transform[] {
                    topTransform,
                    topTransform,
                    topTransform
                }),
                new List<Vector3>(new Vector3[] {
                    cardData.backgroundPosition,
                    cardData.foregroundPosition,
                    cardData.logoPosition,
                }),
                    
                (List<tk2dSprite> cardSprites) =>
                {
                    spritesFromTextures = cardSprites;

                    Transform defaultAssetTransform = topTransform.FindChild("DefaultSprite");

                    if (defaultAssetTransform != null && defaultAssetTransform.gameObject != null)
                    {
                        defaultAssetTransform.gameObject.SetActive(false);
                    }

                    // Any slot may be null, so each piece is placed only if it was created; the
                    // background gets a fixed sorting order of 1, while the foreground and logo
                    // are raised by 3 and 2 from their current order.
                    if (cardSprites[0] != null)
                    {
                        background = cardSprites[0];
                        background.scale = cardData.backgroundScale;
                        background.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
                        background.gameObject.layer = topTransform.gameObject.layer;
                        background.GetComponent<Renderer>().sortingOrder = 1;
                    }
                    if (cardSprites[1] != null)
                    {
                        foreground = cardSprites[1];
                        foreground.scale = cardData.foregroundScale;
                        foreground.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
                        foreground.gameObject.layer = topTransform.gameObject.layer;
                        foreground.GetComponent<Renderer>().sortingOrder += 3;
                    }
                    if (cardSprites[2] != null)
                    {
                        logo = cardSprites[2];
                        logo.scale = cardData.logoScale;
                        logo.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
                        logo.gameObject.layer = topTransform.gameObject.layer;
                        logo.GetComponent<Renderer>().sortingOrder += 2;
                    }


                    if(availability == Availability.ComingSoon)
                    {
						titleText.gameObject.SetActive(true);
                    }

					// The new sprites and the default sprite are hidden first so the reveal
					// coroutine can switch them on while the card is squashed flat.
					if (playAnimation && Time.timeScale >= 0.25f)
					{
						if (background != null)
						{
							background.gameObject.SetActive(false);
						}
						if (foreground != null)
						{
							foreground.gameObject.SetActive(false);
						}
						if (logo != null)
						{
							logo.gameObject.SetActive(false);
						}
						if (defaultAssetTransform != null && defaultAssetTransform.gameObject != null)
						{
							defaultAssetTransform.gameObject.SetActive(false);
						}

						StartCoroutine("coShowJourneycardLoadedEffects");
					}

					// The parallaxer receives null for any layer that was not created.
					GameCardParallaxer parallaxer = GetComponent<GameCardParallaxer>();
					if (parallaxer != null)
					{
						parallaxer.Initialize(foreground == null ? null : foreground.transform,
											logo == null ? null : logo.transform);
					}
					prepared = true;
                }
                    );
            }
        });
    }
    override protected void CreateCardDownloadSprites()
    {
        if (!cardDownloadSpritesCreated)
        {
            cardDownloadSpritesCreated = true;

            // The loaded data is not used here; the load only triggers CheckCardReady. The
            // cardDownloadSpritesCreated flag keeps the calls from StartCardDownload and
            // coMonitorCardDownload from loading twice.
            LoadCardDataFromAssetBundle<JourneyCardData>(
                GetCardBundle(),
                "journeycarddata",
                (cardData) =>
                {
                    CheckCardReady();
                });
        }
    }

    override protected void ConfigureReady()
    {
		if (!IsDestroyed())
		{
			// Marks the card playable; this is the only place in this class that sets READY.
			status = ProgressCard.Status.READY;
			SetLocked(false);
			if (progressPanel != null) {
				progressPanel.SetActive(false);
			}
			if (titleText != null && titleText.gameObject != null && availability == Availability.ComingSoon) {
				titleText.gameObject.SetActive(true);
			}
			SetSnipeInfo("VISIT THIS JOURNEY", null, "Snipe_Enter");
		}
	}
}
