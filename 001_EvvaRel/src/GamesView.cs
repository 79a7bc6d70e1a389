/*
 * Builds and runs the games lobby page of a card slider. SetupCardConfig filters the game card
 * configs from the lite config data model using player-pref filters, promo groups and an optional
 * remote card order, and keys each kept card by its slot position. DecorateCard records each card
 * object it receives together with its config in cardList. coSequentialLoadCards then initializes
 * those cards one at a time, starting around the current page. Pressing a card does one of three
 * things: it starts the flip-and-launch transition, shows an unlock tooltip, or triggers a
 * download. PreviousGameID links the return trip: coMoveToPrevious pages to that game and clears
 * the ID, and clearing it releases the waiting card loader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using DorveRo;
using DorveRo.Network.Models;
using System.Diagnostics;
using DorveRo.LiteConfig;
using FlatBuffers;
using EvvaRel.Audio;
using EvvaRel.Framework;


/// <summary>
/// Pairs a card's GameObject with the game card config it was built from, so the two can be
/// initialized together after all cards exist.
/// </summary>
public class GamesViewData 
{
    public GamesViewData(GameObject gameObj, GameCardConfig cnfig) {
        go = gameObj;
        config = cnfig;
    }
    public GameObject go { get; private set; }
    public GameCardConfig config { get; private set; }

}

public class GamesView : GamesViewBase
{
#region Const Variables
	// How long it takes for the card to flip
	const float LAUNCH_CARD_TRANSITION_INTERVAL = 0.75f;
#endregion


	/// <summary>
	/// Set only when a card press starts a game launch. While it is non-null, the closing animation
	/// flips this card and the card-out transition destroys every card instead of running the base
	/// slide-out.
	/// </summary>
	private GameObject launchCard;
	protected TogglePanel TogglePanel;
	/// <summary>
	/// Changed only by GoToPageByGameName. coSequentialLoadCards uses it to decide which cards to
	/// initialize first.
	/// </summary>
	private int currentPageIndex = 0;

    /// <summary>
    /// Filled by DecorateCard and cleared on every SetupCardConfig, so it only holds cards from the
    /// latest configuration pass.
    /// </summary>
    private List<GamesViewData> cardList = new List<GamesViewData>();
    public tk2dTextMesh ErrorText;


	// Get the bundles needed for this scene
	public override List<String> GetBundleDependencies()
	{
		// Extends the base class dependency list rather than replacing it, so bundles the base
		// view needs still load along with "main".
		List<String> prefabBundles = base.GetBundleDependencies();
		prefabBundles.AddRange(new List<String>{"main"});
		return prefabBundles;
	}

	// Flip the selected card by animating the rotation over the next few frames,
	// then hide the unmasked version of the game card since it'll be completely
	// transparent after that
	private IEnumerator coFlipCard(GameObject launchCard)
	{
		// Give the animation time to finish setting up
		yield return null;
		Transform launchCardTransform = launchCard.gameObject.transform;

		// Set our target z to a large number so the card is right in front
		launchCardTransform.position = new Vector3(launchCardTransform.position.x, launchCardTransform.position.y, 76.0f);

		Vector2 scaledResolution = CameraUtils.GetScaledResolution();

		// Moves the card to the horizontal centre of the scaled screen and keeps its current y and
		// the new z.
		PositionTweenProperty positionProperty =
			new PositionTweenProperty(
				new Vector3(
					scaledResolution.x / 2.0f,
					launchCardTransform.position.y,
					launchCardTransform.position.z),
				false,
				false);

		// The spin direction depends on which half of the screen the card starts in: a card left
		// of centre turns to -180 and any other card turns to 180.
		RotationTweenProperty rotationProperty =
			                    new RotationTweenProperty(
					new Vector3(
						launchCardTransform.rotation.x,
						launchCardTransform.position.x < scaledResolution.x/2.0f ? -180 : 180,
						launchCardTransform.rotation.z),
					true,
					false);

		ScaleTweenProperty scaleProperty =
			new ScaleTweenProperty(new Vector3(4.5f, 2.5f, launchCardTransform.localScale.z), false);

		GoTweenConfig config =
			new GoTweenConfig()
				.addTweenProperty(positionProperty)
				.addTweenProperty(rotationProperty)
				.addTweenProperty(scaleProperty);

		Go.addTween(new GoTween(launchCardTransform,
		                        ConfigManager.Config.MasterAnimationTuner(LAUNCH_CARD_TRANSITION_INTERVAL),
		                        config)
		            	    {
								easeType = GoEaseType.SineIn,
                            });

		// Waits 70% of the tuned flip time, for example the tuned value of 0.525 s when the
		// interval is 0.75 s. By then the front faces are no longer shown, so all but the backface
		// can be hidden.
		yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(LAUNCH_CARD_TRANSITION_INTERVAL * 0.7f));

		launchCard.GetComponent<SlotsGameCard>().HideAllButBackface();
	}

	public override void OnViewWillAppear()
	{
        var pControllerRef = MetaControllers.GetInstance().ProgressiveController;
        pControllerRef.SetupControllerForMenu();
        pControllerRef.updateProgressiveData();
        base.OnViewWillAppear();
        // Subscribed here and removed in OnViewWillDisappear, so cache cleans only refresh cards
        // while the view is showing.
        EventManager.AssetBundleCacheClean += RefreshGameCards;
		DorveRo.Analytics.UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(DorveRo.Analytics.TrackingCommon.LOBBY_OPEN), new Dictionary<string, string>(){{"st2", "1"}}, null);
        DorveRo.Segmentation.LeanplumManager.Instance.Track(DorveRo.Segmentation.LeanplumEventId.TAPPED_ON_GAMES);

        // Started by name so that OnViewWillDisappear can stop it with StopCoroutine using the
        // same string.
        StartCoroutine("coMoveToPrevious");
	}

    public IEnumerator coMoveToPrevious()
    {
        // Runs only when returning from a game. Clearing PreviousGameID afterwards also ends the
        // wait at the top of coSequentialLoadCards.
        if (GameManager.GetInstance().PreviousGameID != null)
        {
            yield return new WaitForSeconds(0.25f);
            GoToPageByGameName(GameManager.GetInstance().PreviousGameID);
            GameManager.GetInstance().PreviousGameID = null;
        }
    }
    public override void OnViewWillDisappear()
    {
        EventManager.AssetBundleCacheClean -= RefreshGameCards;
        StopCoroutine("coMoveToPrevious");
        base.OnViewWillDisappear();
    }

    protected override void SetupLayoutConfig()
    {
        // One row of three columns makes three cards per page. coSequentialLoadCards assumes that
        // same page size when it reorders cards.
        NumCardDataEntries = 9;

        NumRows = 1;
        NumColumnsPerPage = 3;

        ColumnWidth = 610;
        RowHeight = 810;
    }

    #region Card Configuration

    protected override void SetupCardConfig()
    {
        // Each slide closes any unlock tooltips that card presses have opened.
        this.OnSlide += CloseOpenToolTips;

        DefaultCardConfig = new CardConfig("main", null, null, null, false, false);
        int count = 0;

        string[] favoriteGames = null;
        // When the favourites filter is on and a saved list exists, only games whose ID appears in
        // the '|'-separated list are kept. With the filter on but no saved list, no card is
        // filtered out.
        if (PlayerPrefs.GetInt("ShowFavorateGames") == 1)
        {
            if (PlayerPrefs.HasKey("FavorateGames"))
            {
                string fg = PlayerPrefs.GetString("FavorateGames");
                favoriteGames = fg.Split('|');
            }
        }

        var orderLookup = new Dictionary<string, int>();
        bool hasValidCardOrder = false;
        string leanplumCardOrder;
        // The remote order is one game ID per line, and a game's line index becomes its slot key.
        // Only the first occurrence of a repeated ID counts, so with "a\nb\na" the result is a=0
        // and b=1.
        leanplumCardOrder = DorveRo.Segmentation.LeanplumManager.Instance.getGameCardOrder();
        if (!string.IsNullOrEmpty(leanplumCardOrder))
        {
            try
            {
                string[] orderedIds = leanplumCardOrder.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                for (var i = 0; i < orderedIds.Length; i++)
                {
                    if (!orderLookup.ContainsKey(orderedIds[i]))
                    {
                        orderLookup.Add(orderedIds[i], i);
                    }
                }
                hasValidCardOrder = true;
            }
            catch (Exception)
            {
                // Any failure while parsing the order falls back to counting slots in config
                // order.
                hasValidCardOrder = false;
            }

        }

        bool invalidIdPresent = false;

        // Check to see if all GameIds in orderLookup are valid games listed in the liteconfig
        Dictionary<string, bool> gameCardExists = new Dictionary<string, bool>();
        // Marks which IDs from the remote order match an existing game card, so order entries
        // naming unknown games can be found.
        foreach (GameCardConfig cardTemp in GameCardConfigs)
        {
            if(orderLookup.ContainsKey(cardTemp.GameId) && !gameCardExists.ContainsKey(cardTemp.GameId))
            {
                gameCardExists.Add(cardTemp.GameId, true);
            }
        }

        List<string> invalidIds  = new List<string>();
        foreach(KeyValuePair<string, int> entry in orderLookup)
        {
            if(!gameCardExists.ContainsKey(entry.Key))
            {
                invalidIds.Add(entry.Key);
                invalidIdPresent = true;
                continue;
            }
        }

        // If any invalid IDs are present, throw an error!
        if(invalidIdPresent)
        {
            StringBuilder errorMessage = new StringBuilder("Invalid Leanplum card_order, reverting to default\n");
            for(int i = 0; i < invalidIds.Count; i++)
            {
                errorMessage.Append((invalidIds[i] + " is not defined\n"));
            }
            hasValidCardOrder = false;

            DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/dialogs/GenericError", delegate (Dialog dialog)
            {
                dialog.SetOkText(false, "OK");
                dialog.SetTitle(false, "LP CARD_ORDER ERROR");
                dialog.SetMessage(false, errorMessage.ToString(), null); // no extra substitutions needed

                dialog.closeButton.SetActive(false);
                // The dialog closes itself when OK is pressed, because its close button is hidden.
                dialog.SetOkCallback((Dialog d) => { dialog.OnClose(); });
            });
        }
            



        Dictionary<int, CardConfig> newConfigs = new Dictionary<int, CardConfig>();
        {
            foreach (GameCardConfig cardConfig in GameCardConfigs)
            {
                if (cardConfig == null)
                    continue;

                if (favoriteGames != null)
                {
                    List<string> favGames = favoriteGames.Where(game => game == cardConfig.GameId).ToList();

                    if (favGames.Count == 0)
                    {
                        continue;
                    }    
                }

                // Without a valid order, kept cards take consecutive keys 0, 1, 2. With a valid
                // order, a card not listed in the order is dropped, and listed cards keep their
                // order index. That means keys can have gaps when listed games are filtered out.
                if (shouldAddCard(cardConfig) == true)
                {
                    try
                    {
                        if (!hasValidCardOrder)
                        {
                            newConfigs.Add(count++, new CardConfig(null, "prefabs/Menus/Games/SlotsGameCard", CardPressed, cardConfig, false, false));
                        }
                        else
                        {
                            if(orderLookup != null && orderLookup.ContainsKey(cardConfig.GameId))
                            {
                                // Dictionary.Add throws on a repeated key, and the catch below
                                // logs it, so the first card placed at a slot keeps it.
                                newConfigs.Add(orderLookup[cardConfig.GameId], new CardConfig(null, "prefabs/Menus/Games/SlotsGameCard", CardPressed, cardConfig, false, false));
                            }
                        }              
                    }
                    catch
                    {
                        Trace.TraceWarning("Attempt to place two games cards with same display order in GamesView list: [" + cardConfig.GameId + "]");
                    }
                }
            }
        }
        cardList.Clear();
        SpecificCardConfigs = newConfigs;
        // Counts the cards actually kept, not the highest key, so any gap in the keys is not
        // counted.
        NumCardDataEntries = newConfigs.Count;
    }

    /// <summary>
    /// Re-reads the data model on each enumeration rather than caching it, so both loops in
    /// SetupCardConfig see the current config.
    /// </summary>
    private IEnumerable<GameCardConfig> GameCardConfigs
    {
        get
        {
            foreach (var config in DataModelExtensions.GameCards(LiteConfigAdapter.Instance.DataModel))
            {
                yield return config;
            }
        }
    }

    /// <summary>
    /// Builds a standalone flatbuffer holding a single game card table with the given ID, display
    /// order and Available, then reads it back as a GameCardConfig.
    /// </summary>
    private GameCardConfig BuildMockCard(string id, int displayOrder)
    {
        var builder = new FlatBufferBuilder(1);
        StringOffset orderNumOff = builder.CreateString(id);
        GameCardConfig.StartGameCardConfig(builder);
        GameCardConfig.AddGameId(builder, orderNumOff);
        GameCardConfig.AddDisplayOrder(builder, displayOrder);
        GameCardConfig.AddAvailability(builder, Availability.Available);
        builder.Finish(GameCardConfig.EndGameCardConfig(builder).Value);

        GameCardConfig config = GameCardConfig.GetRootAsGameCardConfig(builder.DataBuffer);
        return config;
    }

    protected bool shouldAddCard(GameCardConfig cardConfig)
    {
        // Hidden cards are never shown, whatever the filters or promos say.
        if (cardConfig.Availability == Availability.Hidden)
            return false;

        bool show = true;

        // The hottest and jackpot filters combine: with both on, a card must be featured and must
        // have a progressive.
        if (PlayerPrefs.GetInt("ShowHottestGames") == 1)
        {
            if (cardConfig.IsFeaturedGame != true)
                show = false;
        }


        if (PlayerPrefs.GetInt("ShowJackpotGames") == 1)
        {
            if (MetaControllers.GetInstance().ProgressiveController.getGameHasProgressive(cardConfig.GameId) != true)
                show = false;
        }

        if (show == false)
            return false;




        string groupToMatch = "";
        // A card with a promo ID is shown only when the player has a promo with the same ID (case
        // ignored) whose group equals the card's group. For example, promo "Spring" with player
        // group "a" and a card group of "A" is shown. A matching promo with a different group
        // falls through to the final false.
        if(!String.IsNullOrEmpty(cardConfig.PromoId))
        {
            List<Promo> promoGroups = PlayerProgressManager.GetInstance().GetPromoGroups();
            Promo match = promoGroups.Where(x => cardConfig.PromoId.ToLower() == x.Id.ToLower()).FirstOrDefault();
            if (match != null)
            {
                string playerGroup = match.Group;
                // The card's group is lowercased before comparing, and the player's group is
                // compared to it ignoring case.
                groupToMatch = cardConfig.GroupId.ToLower();
                if (String.Equals(playerGroup, groupToMatch, StringComparison.OrdinalIgnoreCase))
                {
                    return true; //if the group (player's) matches the promo group (game's), return true
                }
            }
            else
            {
				//if the player has no promos, but the game does,
				//hide the game unless the group is blank
				//otherwise, you'll never see the game
				if (String.IsNullOrEmpty(cardConfig.GroupId)) 
				{
					return true;
				}
				else 
				{
					return false;
				}
            }
        }
        else
        {
            return true;
        }
        return false;

    }

    protected override void DecorateCard(GameObject go, CardConfig mergedCardConfig)
    {
        // ButtonTag holds the GameCardConfig that SetupCardConfig placed in each CardConfig.
        GameCardConfig config = (GameCardConfig)mergedCardConfig.ButtonTag;
        cardList.Add(new GamesViewData(go, config));         
    }

    protected override void LoadCards()
    {
        StartCoroutine(coSequentialLoadCards());
    }

    protected IEnumerator coSequentialLoadCards()
    {
        // Holds off loading while a return-to-game page jump is pending, so cards load around the
        // page being jumped to.
        while (GameManager.GetInstance().PreviousGameID != null)
        {
            yield return null;
        }
        
		if(ErrorText != null)
		{
			ErrorText.gameObject.SetActive(false);
		}

        // Starts one page before the current page, clamped at 0, and uses three cards per page.
        // For example, with currentPageIndex 3, cards 6 to 14 come first, then cards 0 to 5, then
        // 15 onward.
        int tempPageIndex = currentPageIndex - 1;
        if (tempPageIndex < 0)
            tempPageIndex = 0;

        var cardsBeforePage = cardList.Take(tempPageIndex * 3);
        var cardsFromPage = cardList.Skip(tempPageIndex * 3).Take(9);
        var cardsAfterPages = cardList.Skip(tempPageIndex * 3 + 9);
        var sortedCardList = cardsFromPage.Concat(cardsBeforePage).Concat(cardsAfterPages).ToList();


        bool cardAdded = false;
        int currentCardIndex = 0;
        SlotsGameCard gameCard = null;
        // Wait for the text to reset
        yield return new WaitForSeconds(0.15f);

		// The filter toggle panel is created once, from the "main" bundle, and only while the
		// "GamesViewFilter" test is on. After that it is just reset on each load.
		if (GameManager.GetInstance().isTestActive("GamesViewFilter", "On", true))
        {
			if (this.TogglePanel == null)
			{
				yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "Prefabs/Widgets/TogglePanel", delegate(GameObject prefab) {

					GameObject _view = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MIDDLE_CENTER, new Vector3(0.0f, -500.0f, -200));
					this.TogglePanel = _view.GetComponent<TogglePanel>();

					// The hidden and showing positions are the same point below the middle, and
					// the visible position is the middle at the same depth.
					this.TogglePanel.hidingPosition = new Vector3(0.0f, -500.0f, -200);
					this.TogglePanel.showingPosition  = new Vector3(0.0f, -500.0f, -200);
					this.TogglePanel.visiblePosition = new Vector3(0.0f, 0.0f, -200);


				}, false, false, false, true);
				if (this.TogglePanel != null && this.TogglePanel.gameObject != null && this.gameObject.transform != null)
				{
					this.TogglePanel.Init(this);
				}

				this.TogglePanel.Show(0.25f);
			}

			this.TogglePanel.Reset();
        }
        
        // The index only advances on a pass where the previous card is prepared. Otherwise the
        // loop yields and checks again.
        while (currentCardIndex < sortedCardList.Count)
        {
            // Wait before initializing the next card
            yield return new WaitForSeconds(0.03f);

            // Each card after the first waits until the previous card reports prepared, so card
            // setup runs one at a time. Until a card has been set up, gameCard is null and the
            // next card proceeds.
            if (gameCard == null || gameCard.prepared)
            {
                // A null entry or a missing object or config is logged and skipped, and that card
                // does not block the next one.
                if(sortedCardList.ElementAt(currentCardIndex) != null){
                    GameObject go = sortedCardList.ElementAt(currentCardIndex).go;
                    GameCardConfig cardConfig = sortedCardList.ElementAt(currentCardIndex).config;


                    // Prepare the requested game card as soon as the card that precedes it is initialized
                    if (go != null && cardConfig != null)
                    {
                        gameCard = GetCard(go, cardConfig);
                        gameCard.Init(cardConfig);

                        BaseButton button = go.GetComponent<BaseButton>();
                        // The button is enabled from the card's own clickability. The config is
                        // stored as the button tag, which CardPressed reads back.
                        button.SetButtonEnabled(gameCard.IsClickable());
                        button.Tag = cardConfig;
                        cardAdded = true;
                    }
                    else
                    {
                        Trace.TraceWarning("[coSequentialLoadCards] -> go = " + go + " cardConfig = " + cardConfig);
                    }
                }
                else {
                    Trace.TraceError("[coSequentialLoadCards] -> cardList is null!");
                }
                currentCardIndex++;
            }

            // Give Unity a chance to process changes
            yield return null;
        }

        // Shows the error text only when no card at all was initialized, for example when every
        // card was filtered out.
        if (!cardAdded && ErrorText != null) 
        {
            ErrorText.gameObject.SetActive(true);
        }

    }

    protected SlotsGameCard GetCard(GameObject go, GameCardConfig cardConfig)
    {
        return go.GetComponent<SlotsGameCard>();
    }

    #endregion // card configuration


    //Enable the input of all games
    protected override void ActivateCards()
    {
        // Does nothing if the cards are already active.
        if (m_cardsActive == false)
        {
            m_cardsActive = true;
            if (!m_paginateCards)
            {
                foreach (ScalingButton button in m_cardList)
                {
                    SlotsGameCard gameCard = button.gameObject.GetComponent<SlotsGameCard>();
                    // A button with no SlotsGameCard accepts input. One not clickable yet is disabled, so that the
                    // card's own SetButtonEnabled(true) gives it input once it is.
                    button.SetButtonEnabled(gameCard == null || gameCard.IsClickable());
                    button.IsAcceptingInput = gameCard == null || gameCard.IsClickable();
                }
            }
            else
            {
                // In paginated mode, only cards on the active page can take input, and only if
                // they are clickable. Cards on inactive pages get input turned off.
                foreach (GameObject go in m_activePageCards)
                {
                    if (go != null) {
                        SlotsGameCard gameCard = go.GetComponent<SlotsGameCard>();
                        go.GetComponent<ScalingButton>().SetButtonEnabled(gameCard == null || gameCard.IsClickable());
                        go.GetComponent<ScalingButton>().IsAcceptingInput = gameCard == null || gameCard.IsClickable();
                    }
                }
                
                foreach (GameObject go in m_inactivePageCards)
                {
                    if(go != null){
                        go.GetComponent<ScalingButton>().IsAcceptingInput = false;
                    }
                }
            }
        }
    }

    protected override IEnumerator coTransitionCardsOut()
    {
        if (launchCard != null)
        {
            // Give the flip animation time to get started
            yield return null;

            // Once the flip animation has gotten started, destroy all the cards
            DestroyAllCards();
        }
        else
        {
            yield return StartCoroutine(Base_CardSliderView_coTransitionCardsOut());
        }
    }

    protected void RefreshGameCards()
    {
        foreach(ScalingButton btn in m_cardList)
        {
            SlotsGameCard gameCard = btn.gameObject.GetComponent<SlotsGameCard>();
            // Refreshes every card after an asset bundle cache clean.
            gameCard.Refresh();
        }
    }

    #region Base Class Implmentations
    public override string GetDisplayName()
    {
        return Language.Get("VIEW_GAMES_NAME");
    }

    public override string GetSubviewName()
    {
        return "Games";
    }

    public override bool IsMainViewHUDItemVisible(MainViewHUDItem.Type type)
    {
        switch (type)
        {
            case MainViewHUDItem.Type.LOYALTY:
                return false;

            // The video ad bonus and the hourly bonus are mutually exclusive: exactly one of them
            // is visible, depending on whether a video ad can be shown.
            case MainViewHUDItem.Type.VIDEOADBONUS:
				return DorveRo.Ads.UniversalAdManager.Instance.CanShowVideoAd();

            case MainViewHUDItem.Type.HOURLYBONUS:
				return ! DorveRo.Ads.UniversalAdManager.Instance.CanShowVideoAd();

            default:
                return true;
        }
    }

    #endregion
    #region GamesViewBase Implementations
    public override void GoToPageByGameName(String gameName)
    {
        // Looks the game up by its slot key. Keys come from the remote order or from sequential
        // counting, so the page follows the slot rather than the list position.
        var list = SpecificCardConfigs.Where(ce => ce.Value.ButtonTag is GameCardConfig && ((ce.Value.ButtonTag as GameCardConfig).GameId.Equals(gameName))).ToList();
        if (list.Count > 0)
        {
            int card = list.First().Key;
            // Example: slot key 7 with three cards per page gives page 2. If the indicator shows
            // page 1, the slider moves by 2 - 0 = 2 pages.
            int page = Mathf.FloorToInt(card / (float)m_cardsPerPage);
            DeactivateCards();
            PSLog.Log(this, "Wha-da-fuck");
            // OnSliderPage moves by pages from the one shown (the indicator counts from 1).
            OnSliderPage(page - (m_pageIndicator.CurrentPage() - 1));
            currentPageIndex = page;
        }
    }

    public void CardPressed(BaseButton button)
    {
        if (button == null)
        {
            Trace.TraceWarning("BaseButton of CardPressed is null, exiting earlier!");
            return;
        }

        if (m_cardsActive)
        {
            SlotsGameCard card = button.gameObject.GetComponent<SlotsGameCard>();
            if (card == null)
            {
                Trace.TraceWarning("Button gameobject doesn't contain SlotsGameCard component!");
                return;
            }
            // Only an unlocked, launchable card launches. A locked card shows its unlock level,
            // and any other card is asked to download if required.
            if (!card.isLocked && card.IsLaunchable())
            {
                GameCardConfig cardConfig = (GameCardConfig)button.Tag;
                // A cross-promo card shows its promo instead of launching.
                if (cardConfig.Availability != Availability.CrossPromo)
                {
                    DeactivateCards();
                    
                    // Setting launchCard switches the closing animation and card-out transition to
                    // the flip path. PreviousGameID lets the lobby page back to this game on
                    // return.
                    launchCard = button.gameObject;
                    string gameId = cardConfig.GameId;
                    GameManager.GetInstance().GameID = gameId;
                    GameManager.GetInstance().PreviousGameID = gameId;

                    PlayerPrefs.SetString("LastPlayedGame", gameId);
                    PSLog.LogWarning("Image URL========> " + DorveRo.Social.SocialContentUtil.GetFBShareImageURL(gameId));
                    EventManager.OnTransitionToGame(gameId);

					// Play the card being flipped SFX
					SoundManager.GetInstance().PlaySoundEffect(
						"main",
						SoundList.SFX_card_spin_forward, 0.5f,
						0.0f, false, true, null);

                    DorveRo.Analytics.UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(DorveRo.Analytics.TrackingCommon.LOBBY_CLOSE), new Dictionary<string, string>(){{"st2", gameId}});
                    DorveRo.Segmentation.LeanplumManager.Instance.Track(DorveRo.Segmentation.LeanplumEventId.TAPPED_ON_GAME, new Dictionary<string, object>(){{"game", gameId}});
                }
                else
                {
                    card.DisplayGarvetraPromo();
                }
            }
            else if (card.isLocked)
            {
                GameCardConfig cardConfig = (GameCardConfig)button.Tag;
                card.DisplayUnlockMessage(cardConfig.UnlockLevel);
                // Registers the tooltip close, so the next slide closes it.
                _hideTooltipHandlers.Add(card.CloseTooltip);
            }
            else
            {
                card.DownloadIfRequired();
            }
        }
    }

    List<System.Action> _hideTooltipHandlers = new List<System.Action>();

    void CloseOpenToolTips()
    {
        for(int i=0; i<_hideTooltipHandlers.Count; i++)
        {
            // Each handler runs once, and the list is then emptied.
            _hideTooltipHandlers[i]();
        }
        _hideTooltipHandlers.Clear();
    }

#endregion

    // When we transition away from GamesView, we clear the masks on all visible
    // cards, then animate the transition of the launch card, which flips and
    // blurs.
    public override IEnumerator PlayClosingAnimation()
    {
        yield return null;

		if (GameManager.GetInstance().isTestActive("GamesViewFilter", "On", true))
		{
			if (this.TogglePanel != null)
			{
				this.TogglePanel.Hide();
			}
		}

        // If a card has been selected, clear the masks before we begin
        // transitioning away
        if (launchCard != null)
        {
            // The flip is started but not awaited, so the closing animation finishes after one
            // frame while the flip runs on.
            StartCoroutine(coFlipCard(launchCard));
        }
        else
        {
            yield return StartCoroutine(Base_CardSliderView_PlayClosingAnimation());
        }
    }
	public void ReloadView()
	{
		// Hides the page indicator before coReloadView rebuilds the view.
		m_pageIndicator.gameObject.SetActive(false);
		StartCoroutine(coReloadView());

	}
}
