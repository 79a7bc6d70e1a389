/*
 * Builds and runs a horizontally sliding grid of card buttons inside a sub-view. A subclass
 * supplies layout sizes and per-index card configs; coBuildSlider loads and caches each card
 * prefab by bundle and asset path, places the cards under the slider's UI transform, and sizes the
 * slider's collider, anchor and drag bounds. PrepareView must run first, since it records the
 * slider's resting position and subscribes the drag handlers before the build. Drag events scale
 * and parallax the cards, and on release OnSliderPage snaps to a page through the page indicator,
 * giving input only to that page's cards. Transition coroutines animate cards in and out around
 * builds, and the closing animation destroys the cards and the slider.
 */
using UnityEngine;
using System;
using System.Collections; 
using System.Collections.Generic;
using System.Linq;
using EvvaRel.Audio;
using EvvaRel.Framework;

/// <summary>
/// Card input is switched as a whole through m_cardsActive, so ActivateCards and DeactivateCards
/// act only when that flag actually changes.
/// </summary>
public class CardSliderView : SubViewController
{
    /// <summary>
    /// Durations below are passed through ConfigManager.Config.MasterAnimationTuner before use; the
    /// intro delay also serves as the tween time for each card in both transitions.
    /// </summary>
    private const float CARD_INTRO_DELAY = 0.25f;
    private const float CARD_POSITION_INTERVAL = 0.25f;
    private const float CARD_CASCADE_INTERVAL = 0.125f;
    private const float CARD_BOUNCE_POSITION_INTERVAL = 0.25f;
    private const float CARD_BOUNCE_SHAKE_INTERVAL = 0.125f;
    /// <summary>
    /// Overshoot in local units for the intro bounce: upward for the slider in the bottom-to-top
    /// intro, leftward for each card in the side intro.
    /// </summary>
    private const float CARD_BOUNCE_MAGNITUDE = 20;
    /// <summary>
    /// Default for m_pageDragThreshold: a release must have dragged at least this far horizontally
    /// to change page.
    /// </summary>
    private const float PAGE_SLIDE_THRESHOLD = 150;
    private const float PAGE_SLIDE_INTERVAL = 0.5f;
    private const float PAGE_CARD_SCALE_INTERVAL = 0.5f;
    /// <summary>
    /// Cards on the page being shown keep full size; cards on every other page are shrunk to 0.9 of
    /// it.
    /// </summary>
    private const float PAGE_CARD_SCALE_ACTIVE = 1f;
    private const float PAGE_CARD_SCALE_INACTIVE = 0.9f;
    /// <summary>
    /// Size of the pooled card window; the recycle index range below starts as 0 to 11.
    /// </summary>
    private const int MIN_NUM_CARDS_FOR_RECYCLE = 12;

    /// <summary>
    /// Chooses the intro in coTransitionCardsIn; BottomToTop only plays when all cards fit on
    /// screen, otherwise the right-to-left cascade runs.
    /// </summary>
    public enum CardTransitionInEnum
    {
        BottomToTop = 0,
        RightToLeft = 1,
    }

    [SerializeField] private CardTransitionInEnum m_cardTransitionInType = CardTransitionInEnum.BottomToTop;
    public delegate void OnSlideCallback();

    //event for parallax parent to hook onto
    public event OnSlideCallback OnSlide; 

    /// <summary>
    /// Both scales leave z at 1, so scaling never flattens the cards in depth.
    /// </summary>
    protected Vector3 activePageCardScale = new Vector3(PAGE_CARD_SCALE_ACTIVE, PAGE_CARD_SCALE_ACTIVE, 1f);
    protected Vector3 inactivePageCardScale = new Vector3(PAGE_CARD_SCALE_INACTIVE, PAGE_CARD_SCALE_INACTIVE, 1f);

    /// <summary>
    /// Slider's local position under the middle-center anchor, recorded in PrepareView; every intro
    /// ends with the slider back here.
    /// </summary>
    private Vector3 m_sliderOriginalPos;
    /// <summary>
    /// Where the slider waits before its intro: one screen height below when all cards fit, one
    /// screen width to the right otherwise.
    /// </summary>
    private Vector3 m_sliderOffscreenOffset;

    /// <summary>
    /// Column index last seen under the slider, kept by CheckCardTick.
    /// </summary>
    private int m_sliderTickIndex = 0;

    /// <summary>
    /// Loaded card prefabs keyed "bundle:asset" by GetCachedPrefabKeyForIndex; DestroyAllCards does
    /// not clear it, so a rebuild reuses prefabs already loaded.
    /// </summary>
    private Dictionary<string, GameObject> m_cachedCardPrefabDict = new Dictionary<string, GameObject>();

    /// <summary>
    /// Guard for ActivateCards and DeactivateCards; coBuildSlider sets it false so the following
    /// ActivateCards is applied.
    /// </summary>
    protected bool m_cardsActive = false;

    // Number of entries we should create cards for
    private int m_numCardDataEntries = 0;
    // Number of card pages
    private int m_numCardPages = -1;
    // Number of rows (cards appear in a grid)
    protected int m_numRows = 1;
    // number of columns (cards can only extend in the column direction)
    protected int m_numColumnsPerPage = -1;
    // Width of each column of cards
    protected int m_columnWidth = 0;
    // Height of each row of cards
    protected int m_rowHeight = 0;
    // Number of cards per page
    protected int m_cardsPerPage = -1;

    /// <summary>
    /// Fallback bundle, asset path, callback and tag for every index; entries in
    /// m_specificCardConfigs override its non-null fields for their data index.
    /// </summary>
    private CardConfig m_defaultCardConfig = null;
    private Dictionary<int, CardConfig> m_specificCardConfigs = new Dictionary<int, CardConfig>();

    // For Recycling
    protected LinkedList<ScalingButton> m_cardList = new LinkedList<ScalingButton>();
    /// <summary>
    /// Data indices held by the first and last pooled card; HandleCardRecycling shifts both by one
    /// for each card it moves to the other end.
    /// </summary>
    protected int m_lowestRecycleDataIndex = 0;
    protected int m_highestRecycleDataIndex = MIN_NUM_CARDS_FOR_RECYCLE - 1;

    /// <summary>
    /// Flag to specify whether the cards being displayed should support recycling
    /// If the # of recyclable cards is less than 12, effects that rely on rendering all 
    /// cards in a certain area can be buggy when cards are out of view since we can't guarantee
    /// that the cards that do exist (and are probably still recyclable) are near anything
    /// </summary>
    protected bool m_isUsingRecycling = false;
    /// <summary>
    /// Cards whose local x lies left of one screen width at build time; only these are cascaded in
    /// by the side intro.
    /// </summary>
    protected List<GameObject> m_initiallyVisibleCardList = new List<GameObject>();

    /// <summary>
    /// True when the whole container width fits in the scaled screen width; it picks the slider
    /// sizing and the intro, and EnableSlider then leaves the slider fixed unless the slider allows
    /// sliding anyway.
    /// </summary>
    protected bool m_isCardContentFullyVisible = false;       

    // Pagination
    public int m_sliderXOffset;
    public int m_sliderYOffset;
    /// <summary>
    /// When this is null PrepareView completes without building any cards.
    /// </summary>
    public Slider m_slider = null;
    public bool m_paginateCards = true;
    /// <summary>
    /// Created in coBuildSlider; its pages count from 1, and page 1 sits at UI x = 0.
    /// </summary>
    protected CardSliderPageIndicator m_pageIndicator = null;
    public int m_pageIndicatorXOffset;
    public int m_pageIndicatorYOffset;
    /// <summary>
    /// Replaced with new lists by OnSliderPage on each page change rather than emptied.
    /// </summary>
    protected List<GameObject> m_activePageCards = null;
    protected List<GameObject> m_inactivePageCards = null;
    /// <summary>
    /// Set once the drag reaches a slider bound so the bound sound plays once per contact; cleared
    /// on release, by CheckCardTick, and when a drag moves within bounds again.
    /// </summary>
    protected bool atPageMinOrMax = false;
    /// <summary>
    /// Drag distance, in local units, past which cards lose input and begin scaling.
    /// </summary>
    protected float m_slideMoveThreshold = 32.0f;
    public float m_pageDragThreshold = PAGE_SLIDE_THRESHOLD;

    /// <summary>
    /// Returns the live list; a caller holding it keeps the older list after OnSliderPage replaces
    /// it.
    /// </summary>
    public List<GameObject> GetActivePageCards()
    {
        return m_activePageCards;
    }

    #region Slider management

    /// <summary>
    /// True when every index resolves to one bundle and asset path, so one prefab could serve all
    /// cards. If the default names both, any specific config with a different non-null value fails.
    /// Otherwise missing default values are filled from the first specific config and every
    /// specific config must then match both exactly, nulls included. With no specific configs it
    /// returns true. It reads m_defaultCardConfig directly, so that config must be set first.
    /// </summary>
    private bool CheckIfCanEnableRecycling()
    {
        string bundleName = m_defaultCardConfig.BundleName;
        string assetPath = m_defaultCardConfig.AssetPath;
        if (bundleName != null && assetPath != null)
        {
            foreach (CardConfig cardConfig in m_specificCardConfigs.Values)
            {
                if ((cardConfig.BundleName != null && bundleName != cardConfig.BundleName) ||
                    (cardConfig.AssetPath != null && assetPath != cardConfig.AssetPath))
                {
                    return false;
                }
            }
        }
        else
        {
            foreach (CardConfig cardConfig in m_specificCardConfigs.Values)
            {
                if (bundleName == null)
                {
                    bundleName = cardConfig.BundleName;
                }
                if (assetPath == null)
                {
                    assetPath = cardConfig.AssetPath;
                }
                if (bundleName != cardConfig.BundleName || assetPath != cardConfig.AssetPath)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Sets the card position based on the number of rows
    /// </summary>
    protected virtual void CalculateCardPosition(GameObject card, int i)
    {
        // Single row: x = i * m_columnWidth, so with 200-wide columns card 3 sits at x 600.
        if (m_numRows == 1)
        {
            card.transform.localPosition = new Vector3(i * m_columnWidth, 0, 0);
        }
        else
        {
            // Grid: pages sit side by side, filled row by row from the top. With 2 rows, 3
            // columns, cardsPerPage 6, width 200, height 300: i = 4 gives x = 1*200 + 0 = 200, y =
            // 150 - 1*300 = -150; i = 7 gives x = 1*200 + 1*600 = 800, y = 150 - 0 = 150, the top
            // row of page two.
            card.transform.localPosition = new Vector3(((i % m_numColumnsPerPage) * m_columnWidth) + ((i / m_cardsPerPage) * (m_numColumnsPerPage * m_columnWidth)),    // Course
                                                        (m_rowHeight / 2) - ((i % m_cardsPerPage) / m_numColumnsPerPage) * m_rowHeight,     // Fine
                                                        0);
        }
    }

    /// <summary>
    /// Rebuilds from scratch: disables dragging, destroys old cards, asks the subclass for layout
    /// and card configs, sizes the slider, then loads and places one card per data entry, yielding
    /// so the work spreads over frames. It ends with a forced ActivateCards, while the slider stays
    /// off-screen and non-slideable until coTransitionCardsIn.
    /// </summary>
    protected IEnumerator Base_CardSliderView_coBuildSlider()
    {
        EnableSlider(false);
        DestroyAllCards();

        SetupLayoutConfig();
        SetupCardConfig();

        // Calculate default container size
        m_cardsPerPage = m_numRows * m_numColumnsPerPage;
        // Any value set through CardsPerPage or NumCardsPages is overwritten here. With 13 entries
        // and 6 cards per page: ceil(13 / 6.0) = 3 pages.
        m_numCardPages = (int)Mathf.Ceil(m_numCardDataEntries / (float)m_cardsPerPage);

        float containerHeight = m_numRows * m_rowHeight;
        float containerWidth;

        // Super special case code for the last bundle row which apparently has 13 cards.
        if (m_numRows == 1)
        {
            // One row: every entry adds a column, so 13 entries at 200 give 2600.
            containerWidth = m_numCardDataEntries * m_columnWidth;
        }
        else
        {
            // Full pages count all their columns, and a partial last page adds as many columns as
            // it has cards, up to the page's column count. With 13 entries, 6 per page, 3 columns,
            // width 200: (2*3 + min(1, 3)) * 200 = 1400.
            containerWidth = (((m_numCardDataEntries / m_cardsPerPage) * m_numColumnsPerPage) + ((m_numCardDataEntries % m_cardsPerPage) < m_numColumnsPerPage ? (m_numCardDataEntries % m_cardsPerPage) : m_numColumnsPerPage)) * m_columnWidth;
        }

        Vector2 scaledResolution = CameraUtils.GetScaledResolution();
        // Everything fits, so the collider shrinks to the cards and nothing slides.
        if (containerWidth <= scaledResolution.x)
        {
            m_isCardContentFullyVisible = true;

            // If there is only a small amount of cards, make the slider area narrower so that the cards don't show up when not required
            // This also fixes the bug where we'll scroll back a bit after we release centered cards

            m_slider.SetColliderSize(new Vector3(containerWidth, containerHeight, 1));
            m_slider.SetColliderPosition(new Vector3(m_sliderXOffset, m_sliderYOffset, 0));
            // Centers the row on m_sliderXOffset: with width 600 and columns of 200 the anchor is
            // -300 + 100 = -200, so cards land at -200, 0 and 200.
            m_slider.SetUIAnchorPosition(new Vector3(-containerWidth / 2 + m_columnWidth * 0.5f + m_sliderXOffset, m_sliderYOffset, 0));
            // Zero bounds hold the content in place.
            m_slider.SetUIBounds(0, 0, 0, 0);

            m_sliderOffscreenOffset = new Vector3(0, -scaledResolution.y, 0);
        }
        else
        {
            m_isCardContentFullyVisible = false;

            // Change the default slider bounds so the payout amounts don't show over the side bar and unwanted cards aren't visible
            m_slider.SetColliderSize(new Vector3(scaledResolution.x, containerHeight, 1));
            m_slider.SetColliderPosition(new Vector3(m_sliderXOffset, m_sliderYOffset, 0));

            // Paginated layout centers one page and lets the content slide one page width per
            // extra page.
            if (m_paginateCards && m_numCardPages > 1)
            {
                // With 3 columns of 200 the first page's first card is anchored at -300 + 100 =
                // -200, centering the page.
                m_slider.SetUIAnchorPosition(new Vector3(-(m_numColumnsPerPage * m_columnWidth * 0.5f) + m_columnWidth * 0.5f + m_sliderXOffset, m_sliderYOffset, 0));
                // With 3 pages of 600 the content may slide 1200, ending with the last page
                // centered.
                m_slider.SetUIBounds(0, 0, ((m_numCardPages - 1) * (m_numColumnsPerPage * m_columnWidth)), 0);
            }
            else
            {
                // Without paging the first column's center sits half a column in from the left
                // screen edge, and the content slides by the width that does not fit: 2600 on a
                // 1920 screen allows 680.
                m_slider.SetUIAnchorPosition(new Vector3(-scaledResolution.x / 2 + m_columnWidth * 0.5f + m_sliderXOffset, m_sliderYOffset, 0));
                m_slider.SetUIBounds(0, 0, containerWidth - scaledResolution.x, 0);
            }

            m_sliderOffscreenOffset = new Vector3(scaledResolution.x, 0, 0);
        }

        // The UI content is reset to its start before the slider itself is moved off-screen to
        // await the intro.
        m_slider.ResetUIPosToStart();
        m_slider.transform.localPosition = m_sliderOriginalPos + m_sliderOffscreenOffset;
        // Restarts the tick tracking used by CheckCardTick.
        m_sliderTickIndex = 0;

        //Doing cleanup if not supported anymore
        m_isUsingRecycling = false;

        // If recycling isn't enabled, create all the required card and load them all in
        int numCardsToCreate = m_numCardDataEntries;
        // Indices load in order; a cached prefab is instantiated without yielding, otherwise
        // GetCardPrefabForIndex loads it, its callback caches it, and the lookup is retried.
        int numCreatedCards = 0;
        while (numCreatedCards < numCardsToCreate)
        {
            GameObject cachedCardPrefab = TryGetCachedCardPrefabForIndex(numCreatedCards);
            if (null == cachedCardPrefab)
            {
                yield return StartCoroutine(GetCardPrefabForIndex(numCreatedCards, delegate (GameObject obj)
                {
                    // The callback runs while this coroutine waits on the load, before
                    // numCreatedCards is incremented, so the key matches this index.
                    // Missing prefabs, missing keys and keys already cached are not added.
                    string cacheKey = GetCachedPrefabKeyForIndex(numCreatedCards);
                    if (cacheKey != null && obj != null && !m_cachedCardPrefabDict.ContainsKey(cacheKey))
                    {
                        m_cachedCardPrefabDict.Add(cacheKey, obj);
                    }
                }));
                cachedCardPrefab = TryGetCachedCardPrefabForIndex(numCreatedCards);
            }

            if (null != cachedCardPrefab)
            {
                GameObject newCard = Instantiate(cachedCardPrefab);
                // Parent first, since CalculateCardPosition sets localPosition relative to the
                // slider's UI transform.
                newCard.transform.parent = m_slider.GetUITransform();

                CalculateCardPosition(newCard, numCreatedCards);

                // List order follows data index order; an index whose prefab failed adds nothing,
                // so later cards move up in the list while keeping their grid positions.
                m_cardList.AddLast(newCard.GetComponent<ScalingButton>());

                // Applies the merged config for this index, which sets the button action and lets
                // DecorateCard fill the card.
                SetCardConfig(numCreatedCards, newCard);

                // Compared before any intro offset is applied, so this is the card's resting
                // position.
                if (newCard.transform.localPosition.x < scaledResolution.x)
                {
                    m_initiallyVisibleCardList.Add(newCard);
                }
            }
            else
            {
                PSLog.LogError(this, "Can't get prefab for index: " + numCreatedCards);
            }

            // The check runs before the increment, so a frame passes after indices 0, 10, 20 and
            // so on.
            if ((numCreatedCards % 10) == 0)
            {
                yield return null;
            }

            numCreatedCards++;
        }

        // Hook runs once with all cards created, before pagination splits them into pages.
        LoadCards();

        if (m_paginateCards)
        {
            // Set up the pagination widget
            Coroutine<GameObject> retCoroutine = AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/widgets/CardSliderPageIndicator", true, false, false, true);
            yield return retCoroutine.coroutine;

            if (null != retCoroutine.Value)
            {
                // A previous indicator from an earlier build is hidden before the new one replaces
                // the reference.
                if (null != m_pageIndicator)
                {
                    m_pageIndicator.gameObject.SetActive(false);
                }
                GameObject pageIndicatorGo = InstantiateAndAnchorPrefab(retCoroutine.Value, NinePointAnchor.Location.MiddleCenter, new Vector3(m_pageIndicatorXOffset, -(containerHeight / 2) + m_pageIndicatorYOffset, 0));
                m_pageIndicator = pageIndicatorGo.GetComponent<CardSliderPageIndicator>();
                // Built with the page count and starting page 1, then hidden until the intro
                // finishes.
                m_pageIndicator.Build(m_numCardPages, 1, 24);
                ShowPageIndicator(false);
            }

            m_activePageCards = new List<GameObject>();
            m_inactivePageCards = new List<GameObject>();

            int pageIndex = 0;
            // The first m_cardsPerPage cards in list order form page 1; every later card takes the
            // inactive scale as both its default and its current scale.
            foreach (ScalingButton card in m_cardList)
            {
                if (pageIndex < m_cardsPerPage)
                {
                    m_activePageCards.Add(card.gameObject);
                }
                else
                {
                    card.SetDefaultScale(inactivePageCardScale);
                    card.gameObject.transform.localScale = inactivePageCardScale;
                    m_inactivePageCards.Add(card.gameObject);
                }
                pageIndex++;
            }
        }

        m_cardsActive = false;
        ActivateCards();
    }

    /// <summary>
    /// Override point for subclasses; the base build is reachable through
    /// Base_CardSliderView_coBuildSlider.
    /// </summary>
    protected virtual IEnumerator coBuildSlider()
    {
        yield return StartCoroutine(Base_CardSliderView_coBuildSlider());
    }

    /// <summary>
    /// Resets to an empty one-row layout; an override sets real counts and sizes through the
    /// protected setters before coBuildSlider derives cards per page and page count from them.
    /// </summary>
    protected virtual void SetupLayoutConfig()
    {
        m_numCardDataEntries = 0;
        m_numRows = 1;
        m_numColumnsPerPage = -1;
        m_columnWidth = 0;
        m_rowHeight = 0;
        m_cardsPerPage = -1;

    }

    /// <summary>
    /// An override must fill DefaultCardConfig and SpecificCardConfigs, which decide the prefab,
    /// callback and tag of each index.
    /// </summary>
    protected virtual void SetupCardConfig()
    {
        PSLog.LogError(this, "SetupCardConfig must be overwritten by subclasses of CardSliderView so it knows what cards to make");
    }

    /// <summary>
    /// Loads the prefab named by the index's merged bundle and asset path and hands it to the
    /// callback; when either is missing it logs and calls back with null, so the caller finds
    /// nothing cached and logs again.
    /// </summary>
    protected virtual IEnumerator GetCardPrefabForIndex(int index, AssetBundleManager.AssetLoadedCallback<GameObject> callback)
    {
        string bundleName = GetBundleNameForIndex(index);
        string assetPath = GetAssetPathForIndex(index);
        if (bundleName != null && assetPath != null)
        {
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(bundleName, assetPath, callback, true, true, false, true);
        }
        else
        {
            PSLog.LogError(this, "Card configuration for index[" + index + "] missing bundleName[" + bundleName + "] or assetPath[" + assetPath + "]");
            callback(null);
        }
	}

    /// <summary>
    /// Returns null without loading when the index has no cached prefab or lacks a bundle or asset
    /// path.
    /// </summary>
    private GameObject TryGetCachedCardPrefabForIndex(int index)
    {
        string bundleName = GetBundleNameForIndex(index);
        string assetPath = GetAssetPathForIndex(index);
        if (bundleName != null && assetPath != null)
        {
            return TryGetCachedCardPrefab(GetCachedPrefabKeyForIndex(index));
        }
        else
        {
             PSLog.LogError(this, "Card configuration for index[" + index + "] missing bundleName[" + bundleName + "] or assetPath[" + assetPath + "]");
             return null;
        }
    }

    /// <summary>
    /// Two indices share a cache entry exactly when their resolved bundle and asset path match.
    /// </summary>
    private string GetCachedPrefabKeyForIndex(int index)
    {
        string bundleName = GetBundleNameForIndex(index);
        string assetPath = GetAssetPathForIndex(index);
        if (bundleName != null && assetPath != null)
        {
            return bundleName + ":" + assetPath;
        }
        else
        {
            PSLog.LogError(this, "Card configuration for index[" + index + "] missing bundleName[" + bundleName + "] or assetPath[" + assetPath + "]");
            return null;
        }
    }

    /// <summary>
    /// A null key would throw in ContainsKey; callers only pass keys from
    /// GetCachedPrefabKeyForIndex after checking the bundle and path are set.
    /// </summary>
    private GameObject TryGetCachedCardPrefab(string cacheKey)
    {
        if (m_cachedCardPrefabDict.ContainsKey(cacheKey))
        {
            return m_cachedCardPrefabDict[cacheKey];
        }
        return null;
    }

    /// <summary>
    /// A specific config's non-null bundle wins over the default; null when neither names one.
    /// </summary>
    private string GetBundleNameForIndex(int index)
    {
        string bundleName = null;
        if (m_defaultCardConfig != null && m_defaultCardConfig.BundleName != null)
        {
            bundleName = m_defaultCardConfig.BundleName;
        }
        if (m_specificCardConfigs.ContainsKey(index))
        {
            CardConfig cardConfig = m_specificCardConfigs[index];
            if (cardConfig.BundleName != null)
            {
                bundleName = cardConfig.BundleName;
            }
        }
        return bundleName;
    }

    /// <summary>
    /// Same rule as GetBundleNameForIndex, applied to the asset path.
    /// </summary>
    private string GetAssetPathForIndex(int index)
    {
        string assetPath = null;
        if (m_defaultCardConfig != null && m_defaultCardConfig.AssetPath != null)
        {
            assetPath = m_defaultCardConfig.AssetPath;
        }
        if (m_specificCardConfigs.ContainsKey(index))
        {
            CardConfig cardConfig = m_specificCardConfigs[index];
            if (cardConfig.AssetPath != null)
            {
                assetPath = cardConfig.AssetPath;
            }
        }
        return assetPath;
    }

    /// <summary>
    /// Action comes before decoration, so DecorateCard sees the button already wired.
    /// </summary>
    private void SetCardConfig(int dataIndex, GameObject card)
    {
        CardConfig mergedCardConfig = GetMergedCardConfigForIndex(dataIndex);
        SetCardAction(card, mergedCardConfig);
        DecorateCard(card, mergedCardConfig);
    }

    /// <summary>
    /// Each field comes from the default and is overridden by the specific config's non-null value.
    /// MenuAdvertisingCardConfig is read only from a specific config, so it is false for indices
    /// without one.
    /// </summary>
    private CardConfig GetMergedCardConfigForIndex(int configIndex)
    {
        string bundleName = null;
        string assetPath = null;
        BaseButton.ButtonHandlerDelegate buttonCallback = null;
        System.Object buttonTag = null;
        bool menuAdvertisingCardConfig = false;

        // Default set
        if (m_defaultCardConfig != null)
        {
            if (m_defaultCardConfig.BundleName != null)
            {
                bundleName = m_defaultCardConfig.BundleName;
            }
            if (m_defaultCardConfig.AssetPath != null)
            {
                assetPath = m_defaultCardConfig.AssetPath;
            }
            if (m_defaultCardConfig.ButtonCallback != null)
            {
                buttonCallback = m_defaultCardConfig.ButtonCallback;
            }
            if (m_defaultCardConfig.ButtonTag != null)
            {
                buttonTag = m_defaultCardConfig.ButtonTag;
            }
        }
        // Specific overrides
        if (m_specificCardConfigs.ContainsKey(configIndex))
        {
            CardConfig cardConfig = m_specificCardConfigs[configIndex];
            if (cardConfig.BundleName != null)
            {
                bundleName = cardConfig.BundleName;
            }
            if (cardConfig.AssetPath != null)
            {
                assetPath = cardConfig.AssetPath;
            }
            if (cardConfig.ButtonCallback != null)
            {
                buttonCallback = cardConfig.ButtonCallback;
            }
            if (cardConfig.ButtonTag != null)
            {
                buttonTag = cardConfig.ButtonTag;
            }
            menuAdvertisingCardConfig = cardConfig.MenuAdvertisingCardConfig;
        }

        return new CardConfig(bundleName, assetPath, buttonCallback, buttonTag, menuAdvertisingCardConfig, false);
    }

    /// <summary>
    /// Menu-advertising cards keep their prefab's own handlers. Other cards lose all handlers
    /// first, so a reconfigured card never fires an old callback; the merged callback is then added
    /// to the card and to its child "PlayLastButton", if present.
    /// </summary>
    private void SetCardAction(GameObject go, CardConfig mergedCardConfig)
    {
        if (mergedCardConfig.MenuAdvertisingCardConfig)
        {
            return;
        }
        ScalingButton button = go.GetComponent<ScalingButton>();
        if (button != null)
        {
            button.ClearButtonPressedEvent();
            if (mergedCardConfig.ButtonCallback != null)
            {
                button.ButtonPressedEvent += mergedCardConfig.ButtonCallback;
            }
            button.Tag = mergedCardConfig.ButtonTag;
            Transform playLastButtonObject = button.transform.Find("PlayLastButton");
            if (playLastButtonObject != null)
            {
                ScalingButton playLastButton = playLastButtonObject.GetComponent<ScalingButton>();
                if (mergedCardConfig.ButtonCallback != null)
                {
                    playLastButton.ButtonPressedEvent += mergedCardConfig.ButtonCallback;
                }
            }
        }
    }

    /// <summary>
    /// Enabling allows sliding only when content overflows the screen or the slider permits sliding
    /// when fully visible; disabling always stops it.
    /// </summary>
    protected void EnableSlider(bool enable)
    {
        if (m_slider == null) { return; }

        if (enable)
        {
            m_slider.SetSlideable(!m_isCardContentFullyVisible || m_slider.CanSlideIfFullyVisible());
        }
        else
        {
            m_slider.SetSlideable(false);
        }
    }

    /// <summary>
    /// Cards are detached before Destroy, which Unity defers to the end of the frame, so they leave
    /// the hierarchy at once. Null or already destroyed entries are skipped, then both card lists
    /// are emptied.
    /// </summary>
    protected void DestroyAllCards()
    {
        foreach (ScalingButton card in m_cardList)
        {
            if (card == null || card.gameObject == null)
            {
                //forget about it
                continue;
            }

            card.gameObject.transform.parent = null;
            Destroy(card.gameObject);
        }

        m_cardList.Clear();
        m_initiallyVisibleCardList.Clear();
    }

    /// <summary>
    /// Keeps only the first unbroken run of visible, active cards. A hidden card that follows a
    /// kept card marks the chain broken, and every card after it is destroyed too. Example with
    /// hidden, shown, shown, hidden, shown: card 0 is destroyed without breaking the chain, cards 1
    /// and 2 are kept, card 3 breaks it and card 4 is destroyed.
    /// </summary>
    protected void DestroyHiddenCards()
    {
        if (m_cardList.Count > 0)
        {
            bool isLastCardInBounds = true;
            bool hasBrokenVisibilityChain = false;
            for (LinkedListNode<ScalingButton> currentCardNode = m_cardList.First;
                currentCardNode != null;
                currentCardNode = currentCardNode.Next )
            {
                if (hasBrokenVisibilityChain || !currentCardNode.Value.gameObject.activeInHierarchy || 
                    !GameObjectUtils.IsVisible(currentCardNode.Value.gameObject))
                {
                    currentCardNode.Value.gameObject.transform.parent = null;
                    GameObject.Destroy(currentCardNode.Value.gameObject);
                    // Destroyed nodes are nulled during the walk and removed afterwards, so the
                    // loop never unlinks the node it stands on.
                    currentCardNode.Value = null;

                    if (!isLastCardInBounds)
                    {
                        hasBrokenVisibilityChain = true;
                    }
                    isLastCardInBounds = true;
                }
                else
                {
                    isLastCardInBounds = false;
                }
            }

            m_cardList.RemoveAll(card => card == null);
        }
    }

    /// <summary>
    /// Full reload: cards leave, the slider is rebuilt, cards enter, and only then is the optional
    /// callback run.
    /// </summary>
    protected IEnumerator coReloadView(System.Action completionCallback = null)
    {
        yield return StartCoroutine(coTransitionCardsOut());
        yield return StartCoroutine(coBuildSlider());
        yield return StartCoroutine(coTransitionCardsIn());
        if (completionCallback != null)
        {
            completionCallback();
        }
    }

    /// <summary>
    /// Hook called for each new card with its merged config; the base does nothing.
    /// </summary>
    protected virtual void DecorateCard(GameObject go, CardConfig mergedCardConfig)
    {
    }

    protected virtual void LoadCards()
    {
    }

    /// <summary>
    /// Without paging every card takes input; with paging only the current page's cards do and all
    /// others are refused, so taps cannot reach neighbouring pages.
    /// </summary>
    protected virtual void ActivateCards()
    {
        if( !m_cardsActive ) 
        {
			m_cardsActive = true;
			if( !m_paginateCards ) 
			{
				if( m_cardList != null ) 
				{
					foreach( ScalingButton card in m_cardList )
					{
						card.IsAcceptingInput = true;				
					}
				}
			} 
			else 
			{
				if( m_activePageCards != null )
				{
					foreach( GameObject card in m_activePageCards ) 
					{
						if( card != null && card.GetComponent<ScalingButton>() != null ) 
						{
							card.GetComponent<ScalingButton>().IsAcceptingInput = true;
						}
					}
				}
				if( m_inactivePageCards != null )
				{
					foreach( GameObject card in m_inactivePageCards ) 
					{
						if( card != null && card.GetComponent<ScalingButton>() != null ) {
							card.GetComponent<ScalingButton>().IsAcceptingInput = false;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Every card is put in its Disabled state and stops taking input; ActivateCards restores input
	/// but does not set another state.
	/// </summary>
	protected virtual void DeactivateCards()
	{
        if (m_cardsActive)
        {
            m_cardsActive = false;

            foreach (ScalingButton card in m_cardList)
            {
                
                card.ChangeState(BaseButton.ButtonStateEnum.Disabled, false, false);
                card.IsAcceptingInput = false;
            }
        }
    }

    protected virtual void ShowPageIndicator(bool show)
    {
        if (m_pageIndicator != null)
        {
            m_pageIndicator.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// A left drag (negative x) of at least m_pageDragThreshold moves to the next page and a right
    /// drag to the previous one, unless the indicator is already at that end; a shorter drag pages
    /// by 0, which settles back on the current page. With a 150 threshold, a -200 release goes
    /// forward one page.
    /// </summary>
    void OnSliderEndDrag(Slider slider, Vector2 dragOffset)
    {
        atPageMinOrMax = false;

        if (m_paginateCards && m_numCardPages > 1)
        {
            if (!m_pageIndicator.AtMaxPage() && dragOffset.x < 0 && Mathf.Abs(dragOffset.x) >= m_pageDragThreshold)
            {
                OnSliderPage(1);
            }
            else if (!m_pageIndicator.AtMinPage() && dragOffset.x > 0 && Mathf.Abs(dragOffset.x) >= m_pageDragThreshold)
            {
                OnSliderPage(-1);
            }
            else
            {
                OnSliderPage(0);
            }
        }
        else
        {
            // Without pagination, or with a single page, releasing the drag just re-enables
            // the cards that were deactivated while dragging.
            ActivateCards();
        }
    }

    /// <summary>
    /// Runs CheckCardTick each time the slider reports it is not being dragged.
    /// </summary>
    void OnSliderNotDragging(Slider slider)
    {
        CheckCardTick(slider);
    }

    /// <summary>
    /// Every drag update fires OnSlide and passes the offset to each card's Parallaxer. Past
    /// m_slideMoveThreshold cards lose input, and with paging the cards are scaled toward their
    /// swapped sizes while the drag stays within bounds.
    /// </summary>
    void OnSliderDragging(Slider slider, Vector2 dragOffset)
    {
        //call event if subscribed
        if (OnSlide != null)
        {
            OnSlide();
        }

        foreach (ScalingButton tmp in m_cardList)
        {
            Parallaxer p = tmp.gameObject.GetComponent<Parallaxer>();
            if(p != null)
            {    
                p.DoParallax(dragOffset);
            }
        }

        if (dragOffset.magnitude >= m_slideMoveThreshold)
        {
            DeactivateCards();
            if (m_paginateCards)
            {
                if (dragOffset.x != 0 && !m_slider.AtBounds(true))
                {
                    Vector2 scaledResolution = CameraUtils.GetScaledResolution();

                    atPageMinOrMax = false;
                    foreach (GameObject card in m_activePageCards)
                    {
                        if (card.GetComponent<ScalingButton>().CurrentState != BaseButton.ButtonStateEnum.Disabled)
                        {
                            // The shrink grows with drag distance: on a 1920-wide screen, dragging
                            // 480 gives 0.1 * (480 / 960) * 0.75 = 0.0375, so the card scales to
                            // 0.9625; the clamp stops it at 0.9.
                            float calculatedScale = (1f - inactivePageCardScale.x) * (Mathf.Abs(dragOffset.x) / (scaledResolution.x / 2)) * 0.75f;
                            calculatedScale = Mathf.Clamp(1 - calculatedScale, inactivePageCardScale.x, 1f);

                            card.transform.localScale = new Vector3(calculatedScale, calculatedScale, 1f);
                        }
                    }
                    // Start of the current page in UI x, negated: on page 2 with 3 columns of 200
                    // this is -600.
                    float nextPageStartX = -((m_pageIndicator.CurrentPage() - 1) * (m_numColumnsPerPage * m_columnWidth));
                    // Window of inactive cards to grow: on page 1 with 3 columns of 200 it spans
                    // -600 to 1000, covering both neighbouring pages.
                    float prevPageX = Mathf.Floor(Mathf.Abs(nextPageStartX)) - ((m_numColumnsPerPage - 1) * m_columnWidth * 1.5f);
                    float nextPageX = Mathf.Floor(Mathf.Abs(nextPageStartX)) + ((m_numColumnsPerPage - 1) * m_columnWidth * 2.5f);
                    foreach (GameObject pageIndicatorCard in m_inactivePageCards)
                    {
                        if (pageIndicatorCard == null)
                            continue;

                        // Cards outside the window stay at the inactive scale; the +1 and Floor
                        // absorb small float drift in positions.
                        if (Mathf.Floor(pageIndicatorCard.transform.localPosition.x + 1) < prevPageX ||
                            Mathf.Floor(pageIndicatorCard.transform.localPosition.x) > nextPageX)
                            continue;

                        float calculatedScale = (1f - inactivePageCardScale.x) * (Mathf.Abs(dragOffset.x) / (scaledResolution.x / 2)) * 0.75f;
                        // Inactive cards grow by the same amount the active ones shrink: 0.9 +
                        // 0.0375 = 0.9375 in the example above, capped at 1.
                        calculatedScale = Mathf.Clamp(inactivePageCardScale.x + calculatedScale, inactivePageCardScale.x, 1f);

                        pageIndicatorCard.transform.localScale = new Vector3(calculatedScale, calculatedScale, 1f);
                    }
                }
                else if (!atPageMinOrMax)
                {
                    atPageMinOrMax = true;
                    SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_card_down, 0.8f);
                }
            }
        }

        // Without paging the tick is tracked during the drag as well.
        if (!m_paginateCards)
        {
            CheckCardTick(slider);
        }
    }

    // Callback for the slider so that it can update the positions of the cards so that they appear recyclable.
    void OnSliderMovingHandler(Vector3 newPos, Vector3 oldPos)
    {
        if (m_isUsingRecycling)
        {
            HandleCardRecycling(newPos - oldPos);
        }
    }

    /// <summary>
    /// Moves the indicator by pageDelta, then rebuilds the active and inactive page lists from card
    /// positions, scales cards to match, and slides the UI to the page. Dragging stays off until
    /// the slide ends, when cards get input back. With shouldTween false the position is set at
    /// once and no parallax runs.
    /// </summary>
    protected void OnSliderPage(int pageDelta, bool shouldTween = true)
    {
        if (pageDelta != 0)
        {
            SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_cards_fanup, 0.4f);
        }
        m_slider.SetSlideable(false);
        int currentPage = m_pageIndicator.CurrentPage();
        m_pageIndicator.ChangePage(pageDelta);

        // Tracking runs only when the indicator's page actually changed, keyed on the sub-view
        // name "Home" or "Games", each sending an analytics event and a segmentation event with
        // the new page number.
        if (currentPage != m_pageIndicator.CurrentPage())
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["st2"] = m_pageIndicator.CurrentPage().ToString();
            switch (GetSubviewName())
            {
                case "Home":
                    DorveRo.Analytics.Singleton<DorveRo.Analytics.UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(DorveRo.Analytics.TrackingCommon.HomeSlidePage), parameters);
                    DorveRo.Segmentation.Singleton<DorveRo.Segmentation.LeanplumManager>.Instance.Track(DorveRo.Segmentation.LeanplumEventId.EVENT_HOME_SLIDE_PAGE);
                    break;
                case "Games":
                    DorveRo.Analytics.Singleton<DorveRo.Analytics.UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(DorveRo.Analytics.TrackingCommon.BundleSlidePage), parameters);
                    DorveRo.Segmentation.Singleton<DorveRo.Segmentation.LeanplumManager>.Instance.Track(DorveRo.Segmentation.LeanplumEventId.EVENT_BUNDLES_SLIDE_PAGE);
                    break;
            }
        }

        // Figure out where we have to move the UI slider
        Vector3 uiSliderPos = m_slider.GetUIPos();
        // Page n starts at UI x = -(n - 1) * page width: page 3 with 3 columns of 200 targets
        // -1200.
        Vector3 uiSliderPosTarget = new Vector3(-((m_pageIndicator.CurrentPage() - 1) * (m_numColumnsPerPage * m_columnWidth)), uiSliderPos.y, uiSliderPos.z);

        // Distance to go in pages, which scales every tween time: from -450 to page 2 at -600 with
        // 600-wide pages gives 0.25, a quarter of the full slide time.
        float pageDiffNormalize = Mathf.Abs(uiSliderPos.x - uiSliderPosTarget.x) / (m_numColumnsPerPage * m_columnWidth);
        // Zero means the UI already rests on the target page, so only input, sliding and parallax
        // are restored.
        if (pageDiffNormalize != 0)
        {
            // Create our "to" list
            if (m_activePageCards != null)
            {
                m_activePageCards = null;
            }
            m_activePageCards = new List<GameObject>();
            if (m_inactivePageCards != null)
            {
                m_inactivePageCards = null;
            }
            m_inactivePageCards = new List<GameObject>();

            foreach (ScalingButton card in m_cardList)
            {
                // A card is on the target page when its x lies from the page start to the start
                // plus (columns - 1) widths: for page 2 with 3 columns of 200, cards at 600, 800
                // and 1000.
                if (Mathf.Floor(card.transform.localPosition.x + 1) >= Mathf.Floor(Mathf.Abs(uiSliderPosTarget.x)) &&
                    Mathf.Floor(card.transform.localPosition.x) <= Mathf.Floor(Mathf.Abs(uiSliderPosTarget.x)) + ((m_numColumnsPerPage - 1) * m_columnWidth))
                {
                    card.SetDefaultScale(activePageCardScale);
                    // Floor of the active scale 1 is 1, so only cards below full size tween up to
                    // full size.
                    if (card.transform.localScale.x < Mathf.Floor(activePageCardScale.x))
                    {
                        card.transform.scaleTo(ConfigManager.Config.MasterAnimationTuner(PAGE_CARD_SCALE_INTERVAL) * pageDiffNormalize, Vector3.one).easeType = GoEaseType.CircOut;
                    }
                    m_activePageCards.Add(card.gameObject);

                    if (shouldTween)
                    {
                        Parallaxer p = card.gameObject.GetComponent<Parallaxer>();
                        if (p != null)
                        {
                            p.DoJiggleParallax(uiSliderPosTarget.x - uiSliderPos.x, Mathf.Max(0.5f, pageDiffNormalize + 0.5f));
                        }
                    }
                }
                else
                {
                    card.SetDefaultScale(inactivePageCardScale);
                    // Floor of 0.9 is 0, so any card with a positive x scale gets the tween to the
                    // inactive scale.
                    if (card.transform.localScale.x > Mathf.Floor(inactivePageCardScale.x))
                    {
                        card.transform.scaleTo(ConfigManager.Config.MasterAnimationTuner(PAGE_CARD_SCALE_INTERVAL) * pageDiffNormalize, inactivePageCardScale).easeType = GoEaseType.CircOut;
                    }
                    m_inactivePageCards.Add(card.gameObject);

                    if (shouldTween)
                    {
                        Parallaxer p = card.gameObject.GetComponent<Parallaxer>();
                        if (p != null)
                        {
                            p.UndoParallax(ConfigManager.Config.MasterAnimationTuner(PAGE_CARD_SCALE_INTERVAL) * pageDiffNormalize);
                        }
                    }
                }
            }

            // Tween to the new page
            if (shouldTween)
            {
                // Input and sliding come back only in the tween's completion callback, so nothing
                // can be tapped mid-slide.
                m_slider.TweenUIPositionTo(ConfigManager.Config.MasterAnimationTuner(PAGE_SLIDE_INTERVAL) * pageDiffNormalize, uiSliderPosTarget, GoEaseType.CircOut, delegate (AbstractGoTween tween)
                {
                    ActivateCards();
                    m_slider.SetSlideable(true);

                }
                );
            }
            else
            {
                m_slider.SetUIPos(uiSliderPosTarget);
                ActivateCards();
                m_slider.SetSlideable(true);

            }
        }
        else
        {
            // No movement needed, but cards still get input back and any drag parallax is undone.
            ActivateCards();
            m_slider.SetSlideable(true);
            foreach (ScalingButton card in m_cardList)
            {
                Parallaxer p = card.gameObject.GetComponent<Parallaxer>();
                if (p != null)
                {
                    p.UndoParallax(ConfigManager.Config.MasterAnimationTuner(PAGE_CARD_SCALE_INTERVAL) * pageDiffNormalize);
                }
            }
        }
    }

    /// <summary>
    /// Handles the card recycling.
    /// </summary>
    /// <param name="movement">Movement.</param>
    private void HandleCardRecycling(Vector3 movement)
    {
        ScalingButton cardToRecycle = null;
            // Check if you are going left.
            if ( movement.x > 0 ) 
            {
                // Content moving right: cards far past the right edge are carried to the left end,
                // one column before the current first card.
                while( Camera.main.WorldToScreenPoint( m_cardList.Last.Value.transform.position ).x >= Screen.width * 2 ) 
                {
                    cardToRecycle = m_cardList.Last.Value;
                    
                    m_cardList.RemoveLast();
                    m_highestRecycleDataIndex--;
                    m_lowestRecycleDataIndex--;
                    
                    // Set the new position based on the first card in the LinkedList.
                
                    cardToRecycle.gameObject.transform.localPosition = new Vector3( m_cardList.First.Value.gameObject.transform.localPosition.x - m_columnWidth, 0, 0 );
                    
                    m_cardList.AddFirst( cardToRecycle );
                    
                    // Check if the index is off the edge.
                    if( m_lowestRecycleDataIndex >= 0 ) 
                    {
                        cardToRecycle.gameObject.SetActive( true );
                        SetCardConfig( m_lowestRecycleDataIndex, cardToRecycle.gameObject );
                    }
                    else
                    {
                        cardToRecycle.gameObject.SetActive( false );
                    }
                }
            }    
            // Check if you are going right.
            else if( movement.x < 0 ) 
            {
                // Content moving left: cards past the left edge are carried to the right end, one
                // column after the current last card.
                while( Camera.main.WorldToScreenPoint( m_cardList.First.Value.transform.position ).x <= -Screen.width ) 
                {
                    cardToRecycle = m_cardList.First.Value;
                    
                    m_cardList.RemoveFirst();
                    m_highestRecycleDataIndex++;
                    m_lowestRecycleDataIndex++;
                    
                    // Set the new position based on the last card in the LinkedList.
                
                    cardToRecycle.gameObject.transform.localPosition = new Vector3( m_cardList.Last.Value.gameObject.transform.localPosition.x + m_columnWidth, 0, 0 );
                    
                    m_cardList.AddLast( cardToRecycle );
                    
                    // Check if the index is off the edge.
                    if( m_highestRecycleDataIndex < m_numCardDataEntries ) 
                    {
                        cardToRecycle.gameObject.SetActive( true );
                        SetCardConfig( m_highestRecycleDataIndex, cardToRecycle.gameObject );
                    }
                    else 
                    {
                        cardToRecycle.gameObject.SetActive( false );
                    }
                }
            }
    }

    /// <summary>
    /// Read by coBuildSlider as the number of cards to create.
    /// </summary>
    protected int NumCardDataEntries
    {
        get { return m_numCardDataEntries; }
        set { m_numCardDataEntries = value; }
    }

    protected int NumRows
    {
        set { m_numRows = value; }
    }

    protected int NumColumnsPerPage
    {
        set { m_numColumnsPerPage = value; }
    }

    protected int ColumnWidth
    {
        set { m_columnWidth = value; }
    }

    protected int RowHeight
    {
        set { m_rowHeight = value; }
    }

    /// <summary>
    /// Overwritten by coBuildSlider with rows times columns.
    /// </summary>
    protected int CardsPerPage
    {
        set { m_cardsPerPage = value; }
    }

    /// <summary>
    /// Overwritten by coBuildSlider with the computed page count.
    /// </summary>
    protected int NumCardsPages
    {
        set { m_numCardPages = value; }
    }

    protected CardConfig DefaultCardConfig
    {
        set { m_defaultCardConfig = value; }
    }

    /// <summary>
    /// Keys are data indices; only fields left non-null override the default config.
    /// </summary>
    protected Dictionary<int, CardConfig> SpecificCardConfigs
    {
        get { return m_specificCardConfigs; }
        set { m_specificCardConfigs = value; }
    }

    /// <summary>
    /// Checks the card tick, which is used for haptics.
    /// </summary>
    /// <param name="slider">Slider.</param>
    protected void CheckCardTick( Slider slider ) 
    {
        atPageMinOrMax = false;
            
        int tickIndex = Mathf.FloorToInt( (slider.GetUITransform().localPosition.x / m_columnWidth) );
        
        if (m_sliderTickIndex != tickIndex )
        {
            m_sliderTickIndex = tickIndex;
        }
    }

    #endregion

    #region View Management

    /// <summary>
    /// Cards are disabled and the slider fixed during the intro; afterwards cards take input, the
    /// page indicator appears, the slider is enabled and EventManager.OnCardSlideInComplete is
    /// raised.
    /// </summary>
    protected virtual IEnumerator coTransitionCardsIn() 
    {
        if( this != null )
        {
            EnableSlider( false );

            DeactivateCards();
            
            // The bottom-to-top bounce needs the slider's vertical off-screen offset, which
            // coBuildSlider only sets when all cards fit.
            if( m_isCardContentFullyVisible && m_cardTransitionInType == CardTransitionInEnum.BottomToTop ) 
            {
                SoundManager.GetInstance().PlaySoundEffect( "main", SoundList.SFX_ui_card_slide_enter_bottom, 0.5f );
                // Places the slider one screen height below its resting position before bouncing
                // it back up.
                m_slider.transform.localPosition = m_sliderOriginalPos + m_sliderOffscreenOffset;
                
                SoundManager.GetInstance().PlaySoundEffect( "main", SoundList.SFX_ui_clickping_05, 0.5f, ConfigManager.Config.MasterAnimationTuner( CARD_INTRO_DELAY ), shouldCheckFastDismiss : false );            
                // Bounces the whole slider to its original position with an upward overshoot and
                // waits for the tween to finish.
                AbstractGoTween tween = GoTweenEffects.BounceTransform( m_slider.transform, m_sliderOriginalPos, Vector3.up * CARD_BOUNCE_MAGNITUDE, ConfigManager.Config.MasterAnimationTuner( CARD_INTRO_DELAY ), ConfigManager.Config.MasterAnimationTuner( CARD_CASCADE_INTERVAL ), GoEaseType.Swing, GoEaseType.ClampedBounceOut, GoEaseType.CircIn );
                yield return StartCoroutine( tween.waitForCompletion() );
            }
            else
            {
                Vector2 scaledResolution = CameraUtils.GetScaledResolution();
                
                Vector3 offScreenOffset = new Vector3( scaledResolution.x, 0, 0 );
                
                // The slider returns to rest at once while each visible card is shifted one screen
                // width right, so the cards rather than the slider make the entrance.
                for( int i = 0; i < m_initiallyVisibleCardList.Count; i++ )
                {
                    if( m_initiallyVisibleCardList[i] != null && m_initiallyVisibleCardList[i].transform != null )
                    {
                        m_initiallyVisibleCardList[i].transform.localPosition += offScreenOffset;
                    }
                }
                
                if( m_slider != null && m_slider.transform != null )
                {
                    m_slider.transform.localPosition = m_sliderOriginalPos;
                }
                
                for( int i = 0; i < m_initiallyVisibleCardList.Count; i++ )
                {
                    if( m_initiallyVisibleCardList[i] != null && m_initiallyVisibleCardList[i].transform != null )
                    {
                        // Each card bounces back to its resting position, its shifted position
                        // minus the offset, with a leftward overshoot.
                        AbstractGoTween tween = GoTweenEffects.BounceTransform( m_initiallyVisibleCardList[i].transform, m_initiallyVisibleCardList[i].transform.localPosition - offScreenOffset, Vector3.left * CARD_BOUNCE_MAGNITUDE, ConfigManager.Config.MasterAnimationTuner( CARD_INTRO_DELAY ), ConfigManager.Config.MasterAnimationTuner( CARD_CASCADE_INTERVAL ), GoEaseType.ElasticIn, GoEaseType.ClampedBounceOut, GoEaseType.CircIn );                            
                        SoundManager.GetInstance().PlaySoundEffect( "main", SoundList.SFX_cards_in, 0.5f );
                        // Cards start one cascade interval apart; only the last card's tween is
                        // waited on, so the coroutine ends when the final card lands.
                        if( i == m_initiallyVisibleCardList.Count - 1 )
                        {
                            yield return StartCoroutine( tween.waitForCompletion() );
                        }
                        else
                        {
                            yield return new WaitForSeconds( ConfigManager.Config.MasterAnimationTuner( CARD_CASCADE_INTERVAL ) );
                        }
                    }
                }
            }
            
            // Runs after the animation so no card takes input mid-flight.
            ActivateCards();
            ShowPageIndicator( true );
            EnableSlider( true );            
            EventManager.OnCardSlideInComplete();
        }
    }

    /// <summary>
    /// Hidden cards are destroyed first so only the visible run animates; each card tweens left in
    /// turn, one cascade interval apart, the last tween is waited on, and then every card is
    /// destroyed.
    /// </summary>
    protected IEnumerator Base_CardSliderView_coTransitionCardsOut() 
    {
        EnableSlider( false );
        ShowPageIndicator( false );
        DeactivateCards();
        DestroyHiddenCards();
        Vector2 scaledResolution = CameraUtils.GetScaledResolution();
        SoundManager.GetInstance().PlaySoundEffect( "main", SoundList.SFX_cards_out, 0.5f, CARD_CASCADE_INTERVAL );
        // Past the screen by half a column and scaled by 1.15 below: on a 1920 screen with
        // 200-wide columns each card moves (1920 + 100) * 1.15 = 2323 left.
        Vector3 offScreenOffset = new Vector3( -( scaledResolution.x + m_columnWidth/2 ), 0, 0 );

        GoTween tween = null;
        LinkedListNode<ScalingButton> currentCardNode = m_cardList.First;
        while( currentCardNode != null ) 
        {
            ScalingButton card = currentCardNode.Value;
            if( card != null ) 
            {
                tween = card.gameObject.transform.localPositionTo( ConfigManager.Config.MasterAnimationTuner( CARD_INTRO_DELAY ), card.transform.localPosition + ( offScreenOffset * 1.15f ) );                
                tween.easeType = GoEaseType.ElasticIn;

                // Only the final card's tween is awaited, so destruction waits until the last card
                // has left.
                if( card == m_cardList.Last.Value ) 
                {
                    yield return StartCoroutine( tween.waitForCompletion() );
                }
                else 
                {
                    yield return new WaitForSeconds( ConfigManager.Config.MasterAnimationTuner( CARD_CASCADE_INTERVAL ) );
                }
            }
            currentCardNode = currentCardNode.Next;
        }
        
        DestroyAllCards();
    }

    /// <summary>
    /// Override point for subclasses; the base animation is reachable through
    /// Base_CardSliderView_coTransitionCardsOut.
    /// </summary>
    protected virtual IEnumerator coTransitionCardsOut() 
    {
        yield return StartCoroutine( Base_CardSliderView_coTransitionCardsOut() );
    }

    #endregion
    #region SubViewController overrides
    
    public override IEnumerator PrepareView()
    {
         yield return StartCoroutine( Base_CardSliderView_PrepareView() );
    }
    
    /// <summary>
    /// Without a slider or view anchors, initialization is reported complete with nothing built.
    /// </summary>
    public IEnumerator Base_CardSliderView_PrepareView()
    {
        if( m_slider == null || viewAnchors == null ) 
        {
            InitializationHasCompleted();
            yield break;
        }

        // The resting position is read after reparenting, so it is relative to the middle-center
        // anchor; coBuildSlider and both intros move the slider relative to it.
        m_slider.transform.parent = viewAnchors.middleCenter.transform;
        m_sliderOriginalPos = m_slider.transform.localPosition;

        // Handlers are attached before the build so the slider reports drags to this view.
        m_slider.notDraggingEvent += OnSliderNotDragging;
        m_slider.draggingEvent += OnSliderDragging;
        m_slider.endDragEvent += OnSliderEndDrag;

        m_slider.OnSliderMovingEvent += OnSliderMovingHandler;

        // InitializationHasCompleted is reported only after the build has finished.
        yield return StartCoroutine( coBuildSlider() );
        
        InitializationHasCompleted();
    }

    public override IEnumerator PlayOpeningAnimation()
    {
        yield return StartCoroutine( Base_CardSliderView_PlayOpeningAnimation() );
    }
    
    /// <summary>
    /// Waits the intro delay, plays the card intro, then runs the base sub-view opening animation.
    /// </summary>
    public IEnumerator Base_CardSliderView_PlayOpeningAnimation()
    {
        yield return new WaitForSeconds( ConfigManager.Config.MasterAnimationTuner( CARD_INTRO_DELAY ) );
        
        yield return StartCoroutine( coTransitionCardsIn() );

        yield return StartCoroutine( Base_SubViewController_PlayOpeningAnimation() );
    }

    /// <summary>
    /// Input is cut before the base class handles the disappearance, so no card can be tapped while
    /// the view leaves.
    /// </summary>
    public override void OnViewWillDisappear() 
    {
        EnableSlider( false );
        DeactivateCards();

        base.OnViewWillDisappear();
    }

    public override IEnumerator PlayClosingAnimation()
    {
        yield return StartCoroutine( Base_CardSliderView_PlayClosingAnimation() );        
    }
    
    /// <summary>
    /// After the cards leave the slider object is destroyed, so a rebuild would need a new slider.
    /// </summary>
    public IEnumerator Base_CardSliderView_PlayClosingAnimation()
    {        
        yield return StartCoroutine( coTransitionCardsOut() );

        if(m_slider != null && m_slider.gameObject != null ) 
        {
            Destroy( m_slider.gameObject );
        }
    }
    #endregion
}
