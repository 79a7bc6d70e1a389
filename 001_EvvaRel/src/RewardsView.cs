/*
 * Drives a multi-level rewards browser on top of the card slider, switching between partner,
 * category, price-bracket and featured listings that all share one slider and one sort bar.
 * PrepareView loads the sort bar prefab, logs the visit and starts coGetRewardsViewData, which
 * waits for a location fix and then asks RewardsManager to fetch rewards data. When the
 * RewardsViewDataReady event fires, the slider is built and its opening animation started. Every
 * later move goes through ChangeView, which stores the new m_viewType, updates the sort message
 * and back button, and reloads the cards. Selecting a reward card fetches its details from the
 * server and opens a purchase dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DorveRo.Network;
using Facebook.Unity;
using DorveRo.Rewards;
using DorveRo.Analytics;
using DorveRo.Segmentation;
using DorveRo.Social;
using DorveRo.MyVegas.Mobile.Network.DtoExtensions;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class RewardsView : CardSliderView
{
	/// <summary>
	/// Screens the browser can show; CloseRewardsView is only used as the "no parent screen" result
	/// of GetPreviousViewStateEnum, meaning back returns home.
	/// </summary>
	protected enum RewardsViewTypeEnum
	{
		CloseRewardsView = 0,
		PropertyButtonView,
		PropertyRewardsListView,
		CategoryView,
		CategoryRewardsListView,
		RewardsByCostListView,
		PriceBracketsView,
		PriceBracketRewardsListView,
		FeaturedRewards
	}

	/// <summary>
	/// Current screen; every override below switches on it, so it must be updated before the cards
	/// are rebuilt.
	/// </summary>
	protected RewardsViewTypeEnum m_viewType = RewardsViewTypeEnum.PropertyButtonView;
	/// <summary>
	/// The m_selected* fields hold the drill-down choice that the matching list view and its
	/// analytics read; each is set only when its card is pressed and is not cleared on the way
	/// back.
	/// </summary>
	protected RewardPropertyData m_selectedProperty;
	protected RewardCategoryData m_selectedCategory;
	protected RewardsManager.RewardPriceBracketEnum m_selectedPriceBracket;
	/// <summary>
	/// Reward whose details are being fetched or shown; while non-null, further reward presses are
	/// ignored until ClearSelectedReward resets it.
	/// </summary>
	protected DorveRo.Network.Models.AvailableReward m_selectedReward;
	protected DorveRo.Network.Models.AvailableRewardDetails m_selectedRewardDetails;
	protected RewardSortByPopsicle m_sortByPopsicle;
	public MenuCardAdvertising AllMenuCardAdvertising;
	/// <summary>
	/// False from the start of PrepareView until the RewardsViewDataReady event arrives;
	/// OnViewWillAppear checks it.
	/// </summary>
	protected bool rewardsViewDataReady;
	/// <summary>
	/// Added to the slider's local position in PrepareView, lifting it 40 units on y to leave room
	/// for the sort bar.
	/// </summary>
	protected Vector3 sliderOffset = new Vector3(0f, 40f, 0f);

	protected override void Awake()
	{
		base.Awake();
		// Created here and again in PrepareView if the public field was cleared, since every
		// layout and card setup reads its ad entry counts.
		AllMenuCardAdvertising = new MenuCardAdvertising();
	}

	/// <summary>
	/// Maps a list screen to the overview it was opened from, e.g. CategoryRewardsListView gives
	/// CategoryView; top-level screens give CloseRewardsView so ChangeView points the back button
	/// home.
	/// </summary>
	protected static RewardsViewTypeEnum GetPreviousViewStateEnum(RewardsViewTypeEnum currentView)
	{
		switch (currentView)
		{
			case RewardsViewTypeEnum.PropertyRewardsListView:
			{
				return RewardsViewTypeEnum.PropertyButtonView;
			}
			case RewardsViewTypeEnum.CategoryRewardsListView:
			{
				return RewardsViewTypeEnum.CategoryView;
			}
			case RewardsViewTypeEnum.PriceBracketRewardsListView:
			{
				return RewardsViewTypeEnum.PriceBracketsView;
			}
			default:
			{
				return RewardsViewTypeEnum.CloseRewardsView;
			}
		}
	}

	/// <summary>
	/// Builds the sort bar caption from localized texts: the "sorting by" label, a space, the sort
	/// name, and for list screens "/" plus subSortText. For CategoryRewardsListView with
	/// subSortText "Dining" the result is the label, the categories text, then "/Dining".
	/// </summary>
	protected static string GetSortByString(RewardsViewTypeEnum currentView, string subSortText = "")
	{
		string ret = Language.Get("REWARDS_SORTING_BY") + " ";
		switch (currentView)
		{
			case RewardsViewTypeEnum.PropertyButtonView:
			{
				ret += Language.Get("REWARDS_SORT_PARTNERS");
				break;
			}
			case RewardsViewTypeEnum.PropertyRewardsListView:
			{
				ret += Language.Get("REWARDS_SORT_PARTNERS");
				ret += "/";
				ret += subSortText;
				break;
			}
			case RewardsViewTypeEnum.CategoryView:
			{
				ret += Language.Get("REWARDS_SORT_CATEGORIES");
				break;
			}
			case RewardsViewTypeEnum.CategoryRewardsListView:
			{
				ret += Language.Get("REWARDS_SORT_CATEGORIES");
				ret += "/";
				ret += subSortText;
				break;
			}
			case RewardsViewTypeEnum.RewardsByCostListView:
			// By-cost list and bracket overview share the plain price caption.
			case RewardsViewTypeEnum.PriceBracketsView:
			{
				ret += Language.Get("REWARDS_SORT_PRICE");
				break;
			}
			case RewardsViewTypeEnum.FeaturedRewards:
			{
				ret += Language.Get("REWARDS_SORT_FEATURED");
				break;
			}
			case RewardsViewTypeEnum.PriceBracketRewardsListView:
			{
				ret += Language.Get("REWARDS_SORT_PRICE");
				ret += "/";
				ret += subSortText;
				break;
			}
			// CloseRewardsView gets only the "sorting by" label.
			default:
			{
				return ret;
			}
		}

		return ret;
	}

	/// <summary>
	/// Kept as a separately named coroutine so PrepareView stays a thin wrapper around it.
	/// </summary>
	public IEnumerator Base_RewardsView_PrepareView()
	{
		if (AllMenuCardAdvertising == null)
		{
			AllMenuCardAdvertising = new MenuCardAdvertising();
		}
		m_slider.transform.localPosition += sliderOffset;
		
		// Loads the sort bar prefab, parks it at its hidden position and registers it in
		// viewObjects; it is animated in only once rewards data arrives.
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/Rewards/RewardSortByPopsicle", delegate(GameObject prefab)
		{
			GameObject go = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.CENTER, Vector3.zero);
			m_sortByPopsicle = go.GetComponentInChildren<RewardSortByPopsicle>();
			m_sortByPopsicle.transform.localPosition = RewardSortByPopsicle.POPSICLE_HIDDEN_POS;
			viewObjects.Add(m_sortByPopsicle.gameObject);

			m_sortByPopsicle.SetSortMessageText(GetSortByString(m_viewType));
			// Each sort button is paired with the screen it opens; OnSortButtonPressed reads that
			// screen back from the button's Tag.
			m_sortByPopsicle.SetFeaturedButtonDelegate(OnSortButtonPressed, RewardsViewTypeEnum.FeaturedRewards);
			m_sortByPopsicle.SetPropertiesButtonDelegate(OnSortButtonPressed, RewardsViewTypeEnum.PropertyButtonView);
			m_sortByPopsicle.SetCategoriesButtonDelegate(OnSortButtonPressed, RewardsViewTypeEnum.CategoryView);
			m_sortByPopsicle.SetPriceButtonDelegate(OnSortButtonPressed, RewardsViewTypeEnum.PriceBracketsView);
		}, false, false, false, true);

		// The first screen has no parent, so back leaves rewards entirely.
		ViewManager.GetInstance().GetMainView().SetBackButtonOverride(OnTransitionHomeFromRewards, null, Language.Get("MAIN_VIEW_BACK_BUTTON_HOME_LABEL"));
		// Visit events go to the Facebook app events log, the universal analytics manager and the
		// segmentation tracker.
		FB.LogAppEvent("RewardsVisit");
		DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Rewards_View), new Dictionary<string, string>() 
		{
			{
				"st2",
				m_viewType.ToString()
			},
			{
				"st3",
				"1"
			}
		});
		DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Entry_Point), new Dictionary<string, string>()
		{
			{
				"st2",
				"Rewards"
			}
		});
		DorveRo.Segmentation.Singleton<LeanplumManager>.Instance.Track(LeanplumEventId.REWARDS_VIEW_OPEN, new Dictionary<string, object>()
		{
			{ "viewType", m_viewType.ToString() }
		});

		// Reset before the fetch starts so OnViewWillAppear can tell that data is still pending.
		rewardsViewDataReady = false;
		// Started by name so OnViewWillDisappear can stop it with StopCoroutine by the same name.
		StartCoroutine("coGetRewardsViewData");
	}

	public override IEnumerator PrepareView()
	{
		yield return StartCoroutine(Base_RewardsView_PrepareView());
	}

	public override void OnViewWillAppear()
	{
		// While rewards data is pending the view is locked; coOnRewardsViewDataReady unlocks it
		// once data arrives.
		if (!rewardsViewDataReady)
		{
			EventManager.OnLockView(false);
		}
	}

	/// <summary>
	/// Left empty because the slider opening animation is started by coOnRewardsViewDataReady after
	/// the data arrives, not when the view opens.
	/// </summary>
	public override IEnumerator PlayOpeningAnimation()
	{
		yield return null;
	}

	public override void OnViewWillDisappear()
	{
		// Stops the pending data fetch so no later step runs after the view is gone.
		StopCoroutine("AquireGPSThenFetchRewards");
		StopCoroutine("coGetRewardsViewData");

		EventManager.OnHideWaitingAlert();

		// Drops cached images for the partner cards' property images and logos, then every cached
		// entry whose key contains "/rewards/".
		WWWImageGet wwwImage = WWWImageGet.instance;
		if (cardList != null && wwwImage != null)
		{
			// cardList only holds partner cards, so list screens rely on the "/rewards/" substring
			// sweep below.
			foreach (RewardsViewData cardData in cardList)
			{
				if (cardData == null)
				{
					continue;
				}
				RewardPropertyData rewardPropertyData = cardData.config;
				if (rewardPropertyData == null)
				{
					continue;
				}
				if (!string.IsNullOrEmpty(rewardPropertyData.PropertyImageUrl))
				{
					wwwImage.RemoveEntryForKey(rewardPropertyData.PropertyImageUrl);
				}
				if (!string.IsNullOrEmpty(rewardPropertyData.LogoImageUrl))
				{
					wwwImage.RemoveEntryForKey(rewardPropertyData.LogoImageUrl);
				}
			}
		}

		wwwImage.RemoveEntriesWithKeySubstring("/rewards/");
		// Hides the sort bar before the base class tears the view down.
		m_sortByPopsicle.AnimateOut();

		base.OnViewWillDisappear();
	}

	public override IEnumerator PlayClosingAnimation()
	{
		StopCoroutine("Base_CardSliderView_PlayOpeningAnimation");
		// The closing animation is awaited so the view finishes it before moving on.
		yield return StartCoroutine(Base_CardSliderView_PlayClosingAnimation());
	}

	public override void DestroyView()
	{
		// Releases the back button override that PrepareView and ChangeView install.
		ViewManager.GetInstance().GetMainView().CancelBackButtonOverride();
		base.DestroyView();
	}

	/// <summary>
	/// Sets the entry count for the current screen as data items plus ad cards for that menu type;
	/// every screen uses one row of three 610 by 810 columns. With 7 partners and 2 partner ads,
	/// NumCardDataEntries is 9.
	/// </summary>
	protected override void SetupLayoutConfig()
	{
		switch (m_viewType)
		{
			case RewardsViewTypeEnum.PropertyButtonView:
			{
				// The true argument is passed the same way in SetupCardConfig, so the count here
				// and the cards built there come from the same list.
				List<IRewardPropertyData> propertyList = DorveRo.Rewards.Singleton<RewardsManager>.Instance.GetPropertyList(true);
				NumCardDataEntries = propertyList.Count + AllMenuCardAdvertising.GetNumberMenuCardAdEntries(MenuCardAdvertising.MenuType.REWARDS_PARTNERS);
				NumRows = 1;
				NumColumnsPerPage = 3;
				
				ColumnWidth = 610;
				RowHeight = 810;
				break;
			}
			case RewardsViewTypeEnum.PropertyRewardsListView:
			{
				List<IAvailableReward> rewardsForProperty = DorveRo.Rewards.Singleton<RewardsManager>.Instance.GetRewardsForProperty(m_selectedProperty.Id);
				NumCardDataEntries = rewardsForProperty.Count + AllMenuCardAdvertising.GetNumberMenuCardAdEntries(MenuCardAdvertising.MenuType.REWARDS_DETAIL);
				NumRows = 1;
				NumColumnsPerPage = 3;
				
				ColumnWidth = 610;
				RowHeight = 810;
				break;
			}
			case RewardsViewTypeEnum.CategoryView:
			{
				List<RewardCategoryData> categoryList = DorveRo.Rewards.Singleton<RewardsManager>.Instance.GetCategoryList();
				NumCardDataEntries = categoryList.Count + AllMenuCardAdvertising.GetNumberMenuCardAdEntries(MenuCardAdvertising.MenuType.REWARDS_CATEGORIES);
				NumRows = 1;
				NumColumnsPerPage = 3;
				
				ColumnWidth = 610;
				RowHeight = 810;
				break;
			}
			case RewardsViewTypeEnum.CategoryRewardsListView:
			{
				List<DorveRo.Rewards.IAvailableReward> rewardsForCategory = DorveRo.Rewards.Singleton<RewardsManager>.Instance.GetRewardsForCategory(m_selectedCategory.CategoryId);
				NumCardDataEntries = rewardsForCategory.Count + AllMenuCardAdvertising.GetNumberMenuCardAdEntries(MenuCardAdvertising.MenuType.REWARDS_DETAIL);
				NumRows = 1;
				NumColumnsPerPage = 3;
				
				ColumnWidth = 610;
				RowHeight = 810;
				break;
			}
			case RewardsViewTypeEnum.RewardsByCostListView:
			{
				List<IAvailableReward> rewardsListSortedByPrice = DorveRo.Rewards.Singleton<RewardsManager>.Instance.GetRewardsListSortedByPrice();
				NumCardDataEntries = rewardsListSortedByPrice.Count + AllMenuCardAdvertising.GetNumberMenuCardAdEntries(MenuCardAdvertising.MenuType.REWARDS_DETAIL);
				NumRows = 1;
				NumColumnsPerPage = 3;
				
				ColumnWidth = 610;
				RowHeight = 810;
				break;
			}
			case RewardsViewTypeEnum.PriceBracketsView:
			{
				// One card per bracket: the count of names in RewardPriceBracketEnum.
				int numPriceRanges = Enum.GetNames(typeof(RewardsManager.RewardPriceBracketEnum)).Length;
				NumCardDataEntries = numPriceRanges + AllMenuCardAdvertising.GetNumberMenuCardAdEntries(MenuCardAdvertising.MenuType.REWARDS_PRICE);
				NumRows = 1;
				NumColumnsPerPage = 3;
				
				ColumnWidth = 610;
				RowHeight = 810;
				break;
			}
			case RewardsViewTypeEnum.PriceBracketRewardsListView:
			{
				List<IAvailableReward> rewardsForBracket = DorveRo.Rewards.Singleton<RewardsManager>.Instance.GetRewardsForPriceBracket(m_selectedPriceBracket);
				// A null bracket list counts as empty, leaving only the ad cards.
				if (rewardsForBracket != null)
				{
					NumCardDataEntries = rewardsForBracket.Count + AllMenuCardAdvertising.GetNumberMenuCardAdEntries(MenuCardAdvertising.MenuType.REWARDS_DETAIL);
				}
				else
				{
					NumCardDataEntries = 0 + AllMenuCardAdvertising.GetNumberMenuCardAdEntries(MenuCardAdvertising.MenuType.REWARDS_DETAIL);
				}
				NumRows = 1;
				NumColumnsPerPage = 3;

				ColumnWidth = 610;
				RowHeight = 810;
				break;
			}
			case RewardsViewTypeEnum.FeaturedRewards:
			{
				List<IAvailableReward> featuredRewardsList = DorveRo.Rewards.Singleton<RewardsManager>.Instance.GetFeaturedRewardList();
				NumCardDataEntries = featuredRewardsList.Count + AllMenuCardAdvertising.GetNumberMenuCardAdEntries(MenuCardAdvertising.MenuType.REWARDS_FEATURED);
				NumRows = 1;
				NumColumnsPerPage = 3;

				ColumnWidth = 610;
				RowHeight = 810;
				break;
			}
		}
	}

	/// <summary>
	/// Partner cards waiting for coSequentialLoadCards; filled by DecorateCard only on the partner
	/// screen and cleared at every card setup.
	/// </summary>
	protected List<RewardsViewData> cardList = new List<RewardsViewData>();

	/// <summary>
	/// Chooses the card prefab and press handler for the current screen and builds
	/// SpecificCardConfigs from that screen's data list with ad cards mixed in by
	/// MenuCardAdvertising.
	/// </summary>
	protected override void SetupCardConfig()
	{
		Dictionary<int, CardConfig> allCardConfigs = new Dictionary<int, CardConfig>();
		cardList.Clear();
		switch (m_viewType)
		{
			case RewardsViewTypeEnum.PropertyButtonView:
			{
				// Partner cards open that partner's reward list via OnPropertyButtonPressed.
				DefaultCardConfig = new CardConfig("main", "prefabs/Menus/Rewards/RewardPropertyCard", OnPropertyButtonPressed);
				
				List<IRewardPropertyData> propertyList = DorveRo.Rewards.Singleton<RewardsManager>.Instance.GetPropertyList(true);
				allCardConfigs = AllMenuCardAdvertising.CreateCardConfigDictionaryWithMenuAdvertisingCardConfig(propertyList, MenuCardAdvertising.MenuType.REWARDS_PARTNERS);
				break;
			}
			case RewardsViewTypeEnum.PropertyRewardsListView:
			{
				DefaultCardConfig = new CardConfig("main", "prefabs/Menus/Rewards/RewardPreviewCard", OnRewardSelectionButtonPressed);
				
				List<IAvailableReward> rewards = DorveRo.Rewards.Singleton<RewardsManager>.Instance.GetRewardsForProperty(m_selectedProperty.Id);
				allCardConfigs = AllMenuCardAdvertising.CreateCardConfigDictionaryWithMenuAdvertisingCardConfig(rewards, MenuCardAdvertising.MenuType.REWARDS_DETAIL);
				break;
			}
			case RewardsViewTypeEnum.CategoryView:
			{
				DefaultCardConfig = new CardConfig("main", "prefabs/Menus/Rewards/RewardCategoryCard", OnCategoryButtonPressed);
				
				List<RewardCategoryData> categoryList = DorveRo.Rewards.Singleton<RewardsManager>.Instance.GetCategoryList();
				allCardConfigs = AllMenuCardAdvertising.CreateCardConfigDictionaryWithMenuAdvertisingCardConfig(categoryList, MenuCardAdvertising.MenuType.REWARDS_CATEGORIES);
				break;
			}
			case RewardsViewTypeEnum.CategoryRewardsListView:
			{
				DefaultCardConfig = new CardConfig("main", "prefabs/Menus/Rewards/RewardPreviewCard", OnRewardSelectionButtonPressed);
				
				List<IAvailableReward> rewards = DorveRo.Rewards.Singleton<RewardsManager>.Instance.GetRewardsForCategory(m_selectedCategory.CategoryId);
				allCardConfigs = AllMenuCardAdvertising.CreateCardConfigDictionaryWithMenuAdvertisingCardConfig(rewards, MenuCardAdvertising.MenuType.REWARDS_DETAIL);
				break;
			}
			case RewardsViewTypeEnum.RewardsByCostListView:
			{
				DefaultCardConfig = new CardConfig("main", "prefabs/Menus/Rewards/RewardPreviewCard", OnRewardSelectionButtonPressed);
				
				List<IAvailableReward> rewards = DorveRo.Rewards.Singleton<RewardsManager>.Instance.GetRewardsListSortedByPrice();
				allCardConfigs = AllMenuCardAdvertising.CreateCardConfigDictionaryWithMenuAdvertisingCardConfig(rewards, MenuCardAdvertising.MenuType.REWARDS_DETAIL);

				break;
			}
			case RewardsViewTypeEnum.PriceBracketsView:
			{
				DefaultCardConfig = new CardConfig("main", "prefabs/Menus/Rewards/RewardPriceRangeCard", OnPriceBracketButtonPressed);
				// The bracket cards are driven by the indices 0 to n-1; DecorateCard and
				// OnPriceBracketButtonPressed cast each index back to RewardPriceBracketEnum, so
				// this relies on brackets being numbered from 0 with no gaps.
				int numPriceRanges = Enum.GetNames(typeof(RewardsManager.RewardPriceBracketEnum)).Length;
				List<int> priceRangeList = new List<int>();
				for (int i = 0; i < numPriceRanges; i++)
				{
					priceRangeList.Add(i);
				}
				allCardConfigs = AllMenuCardAdvertising.CreateCardConfigDictionaryWithMenuAdvertisingCardConfig(priceRangeList, MenuCardAdvertising.MenuType.REWARDS_PRICE);
			
				break;
			}
			case RewardsViewTypeEnum.PriceBracketRewardsListView:
			{
				DefaultCardConfig = new CardConfig("main", "prefabs/Menus/Rewards/RewardPreviewCard", OnRewardSelectionButtonPressed);
				
				List<IAvailableReward> rewardForBracket = DorveRo.Rewards.Singleton<RewardsManager>.Instance.GetRewardsForPriceBracket(m_selectedPriceBracket);
				// A null result becomes an empty list so the ad builder always gets a list,
				// matching the zero count in SetupLayoutConfig.
				if (rewardForBracket == null)
				{
					rewardForBracket = new List<IAvailableReward>();
				}
				allCardConfigs = AllMenuCardAdvertising.CreateCardConfigDictionaryWithMenuAdvertisingCardConfig(rewardForBracket, MenuCardAdvertising.MenuType.REWARDS_DETAIL);
				
				break;
			}
			case RewardsViewTypeEnum.FeaturedRewards:
			{
				DefaultCardConfig = new CardConfig("main", "prefabs/Menus/Rewards/RewardPreviewCard", OnRewardSelectionButtonPressed);
				
				List<IAvailableReward> featuredRewards = DorveRo.Rewards.Singleton<RewardsManager>.Instance.GetFeaturedRewardList();
				allCardConfigs = AllMenuCardAdvertising.CreateCardConfigDictionaryWithMenuAdvertisingCardConfig(featuredRewards, MenuCardAdvertising.MenuType.REWARDS_FEATURED);

				break;
			}
		}

		SpecificCardConfigs = allCardConfigs;
	}

	/// <summary>
	/// Fills in one built card from its merged config, whose ButtonTag holds either the ad config
	/// or the data item for the current screen.
	/// </summary>
	protected override void DecorateCard(GameObject go, CardConfig mergedCardConfig)
	{
		if (mergedCardConfig.MenuAdvertisingCardConfig)
		{
			MenuAdvertisingCardConfig adConfig = (MenuAdvertisingCardConfig)mergedCardConfig.ButtonTag;
			MenuAdvertisingCard card = go.GetComponent<MenuAdvertisingCard>();
			
			if(card != null)
			{
				// Ad cards take their own config from the tag and initialize themselves.
				card.CardConfig = adConfig;
				card.Init();
			}
		}
		else
		{
			switch (m_viewType)
			{
				case RewardsViewTypeEnum.PropertyButtonView:
				{
					// Partner cards are not initialized here; they are queued in cardList and set
					// up one at a time by coSequentialLoadCards.
					if (mergedCardConfig.ButtonTag is RewardPropertyData)
					{
						RewardPropertyData propertyData = (RewardPropertyData)mergedCardConfig.ButtonTag;
						cardList.Add(new RewardsViewData(go, propertyData));
					}

					break;
				}
				case RewardsViewTypeEnum.CategoryView:
				{
					// Category cards only need the category name.
					RewardCategoryData categoryData = (RewardCategoryData)mergedCardConfig.ButtonTag;

					RewardCategoryCard card = go.GetComponent<RewardCategoryCard>();
					card.Init(categoryData.CategoryName);

					break;
				}
				case RewardsViewTypeEnum.PriceBracketsView:
				{
					RewardsManager.RewardPriceBracketEnum priceBracket = (RewardsManager.RewardPriceBracketEnum)mergedCardConfig.ButtonTag;

					RewardPriceRangeCard card = go.GetComponent<RewardPriceRangeCard>();
					// Bracket cards get a label and a sprite name, both derived from the bracket
					// value by RewardsManager.
					card.Init(RewardsManager.GetPriceBracketString(priceBracket), RewardsManager.GetPriceRangeBracketSpriteName(priceBracket));

					break;
				}
				case RewardsViewTypeEnum.PropertyRewardsListView:
				case RewardsViewTypeEnum.CategoryRewardsListView:
				case RewardsViewTypeEnum.RewardsByCostListView:
				case RewardsViewTypeEnum.PriceBracketRewardsListView:
				case RewardsViewTypeEnum.FeaturedRewards:
				{
					// All reward list screens use the same preview card built from an
					// AvailableReward.
					DorveRo.Network.Models.AvailableReward reward = (DorveRo.Network.Models.AvailableReward)mergedCardConfig.ButtonTag;

					RewardPreviewCard card = go.GetComponent<RewardPreviewCard>();
					
					card.SetRewardName(reward.NameShort);
					card.LoadRewardImage(reward.ImageThumbUrl);
					
					// Reward value shown as the card's cost with locale digit separators, e.g.
					// 25000 as "25,000" under a comma separator.
					string rewardCost = Language.FormatNumberWithSperators(reward.Value);

					// The purchase button also routes to OnRewardSelectionButtonPressed, with the
					// reward as its data.
					card.SetPurchaseButtonData(rewardCost, OnRewardSelectionButtonPressed, reward);
					card.SetPropertyText(reward.PropertyName);

					// Banner snipe is shown only when the reward has a banner, using its color and
					// text; otherwise it is hidden explicitly.
					if (reward.IsShowingBanner())
					{
						card.SetCardSnipeInfo(reward.GetBannerColor(), reward.GetBannerText());
						card.SetCardSnipeVisible(true);
					}
					else
					{
						card.SetCardSnipeVisible(false);
					}
					
					card.SetPropertyOverlayVisible(true);

					break;
				}
			}
		}
	}

	/// <summary>
	/// Runs the location-then-fetch chain through nested alert callbacks: show "Determining Your
	/// Location", and once that alert is up, unlock the view and ask GPSManager for coordinates.
	/// The coordinates are nullable and are passed to the fetch unchanged.
	/// </summary>
	protected virtual IEnumerator coGetRewardsViewData()
	{
		EventManager.OnLockView(true);

		InitializationHasCompleted();
		EventManager.OnShowWaitingAlert(false, "Determining Your Location", delegate
		{
			EventManager.OnUnlockView();
			DorveRo.Rewards.Singleton<GPSManager>.Instance.GetCurrentLocation(delegate(Vector2? coords)
			{
				// The location reply can arrive after the user has left; the fetch only starts if
				// this view is still the current subview.
				if (ViewManager.GetInstance().GetMainController().GetSubview() == this)
				{
					EventManager.OnShowWaitingAlert(true, "Loading Rewards", delegate
					{
						// Subscribes before FetchRewardsData is called, so a completion raised
						// during that call is still received.
						DorveRo.Rewards.Singleton<RewardsManager>.Instance.RewardsViewDataReady += OnRewardsViewDataReady;
						DorveRo.Rewards.Singleton<RewardsManager>.Instance.FetchRewardsData(coords, DorveRo.Social.Singleton<IFacebookManager, FacebookManager>.Instance.IsLoggedIn);
					});
				}
			});
		});

		yield return null;
	}

	/// <summary>
	/// Unsubscribes at once so this handler runs only for one fetch, then continues on a coroutine.
	/// </summary>
	protected virtual void OnRewardsViewDataReady()
	{
		rewardsViewDataReady = true;
		DorveRo.Rewards.Singleton<RewardsManager>.Instance.RewardsViewDataReady -= OnRewardsViewDataReady;
		StartCoroutine(coOnRewardsViewDataReady());
	}

	/// <summary>
	/// Started by name so OnPropertyButtonPressed can stop it with StopCoroutine by the same name.
	/// </summary>
	protected override void LoadCards()
	{
		StartCoroutine("coSequentialLoadCards");
	}

	/// <summary>
	/// Initializes queued partner cards one per frame, moving to the next only once the previous
	/// card reports prepared; the first card starts immediately. With three cards, card 2 waits
	/// until card 1 is prepared, and card 3 until card 2 is.
	/// </summary>
	protected IEnumerator coSequentialLoadCards()
	{
		ProgressCard card = null;
		int currentCardIndex = 0;
		while (currentCardIndex < cardList.Count)
		{
			if (currentCardIndex == 0 || ((MenuCardDynamic)card).prepared)
			{
				GameObject go = cardList[currentCardIndex].go;
				RewardPropertyData cardConfig = cardList[currentCardIndex].config;
				if (go != null)
				{
					card = go.GetComponent<ProgressCard>();
					// Each partner card is initialized from its partner id, made clickable
					// according to its own state and tagged with its partner data for
					// OnPropertyButtonPressed.
					card.Init(cardConfig.Id.ToString());
					BaseButton button = go.GetComponent<BaseButton>();
					button.SetButtonEnabled(card.IsClickable());
					button.Tag = cardConfig;
				}
				currentCardIndex++;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Builds and shows the slider only if the "Rewards" subview is still loaded; the opening
	/// animation is started without waiting so the coroutine can end.
	/// </summary>
	protected virtual IEnumerator coOnRewardsViewDataReady()
	{
		if (ViewManager.GetInstance().GetMainController().IsSubViewCurrentlyLoaded("Rewards"))
		{
			EventManager.OnHideWaitingAlert();
			EventManager.OnUnlockView();
			yield return StartCoroutine(Base_CardSliderView_PrepareView());
			m_sortByPopsicle.AnimateIn();
			StartCoroutine(Base_CardSliderView_PlayOpeningAnimation());
		}
	}

	/// <summary>
	/// Stops partner card loading first because ChangeView is about to replace those cards.
	/// </summary>
	protected virtual void OnPropertyButtonPressed(BaseButton button)
	{
		StopCoroutine("coSequentialLoadCards");
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_card_spin_forward, 0.5f, 0f, loop: false, checkVolumeClample: true);
		// The tag is the partner data stored by coSequentialLoadCards.
		m_selectedProperty = (RewardPropertyData)button.Tag;
		m_sortByPopsicle.ButtonSelected(button);

		ChangeView(RewardsViewTypeEnum.PropertyRewardsListView);

		// Logged after ChangeView, so st2 is the new list screen's name and st3 is the partner id.
		DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Rewards_View), new Dictionary<string, string>() 
		{
			{
				"st2",
				m_viewType.ToString()
			},
			{
				"st3",
				m_selectedProperty.Id.ToString()
			},
			{
				"v",
				m_pageIndicator.CurrentPage().ToString()
			}
		});

		DorveRo.Segmentation.Singleton<LeanplumManager>.Instance.Track(LeanplumEventId.REWARDS_VIEW_OPEN, new Dictionary<string, object>()
		{
			{ "viewType", m_viewType.ToString() },
			{ "property", m_selectedProperty.Id.ToString() }
		});
	}

	/// <summary>
	/// data is the parent screen given to SetBackButtonOverride in ChangeView, so back moves up one
	/// level.
	/// </summary>
	protected virtual void OnMainViewBackButtonPressed(object data)
	{
		RewardsViewTypeEnum newViewType = (RewardsViewTypeEnum)data;
		ChangeView(newViewType);
	}

	protected virtual void OnCategoryButtonPressed(BaseButton button)
	{
		// The tag is the category data from SetupCardConfig; the analytics below log its name
		// after ChangeView has switched screens.
		m_selectedCategory = (RewardCategoryData)button.Tag;
		m_sortByPopsicle.ButtonSelected(button);

		ChangeView(RewardsViewTypeEnum.CategoryRewardsListView);

		DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Rewards_View), new Dictionary<string, string>() 
		{
			{
				"st2",
				m_viewType.ToString()
			},
			{
				"st3",
				m_selectedCategory.CategoryName
			},
			{
				"v",
				m_pageIndicator.CurrentPage().ToString()
			}
		});

		DorveRo.Segmentation.Singleton<LeanplumManager>.Instance.Track(LeanplumEventId.REWARDS_VIEW_OPEN, new Dictionary<string, object>()
		{
			{ "viewType", m_viewType.ToString() },
		    { "category", m_selectedCategory.CategoryName }
		});
	}

	protected virtual void OnPriceBracketButtonPressed(BaseButton button)
	{
		// Bracket cards carry their index as the tag, read here as the bracket value.
		m_selectedPriceBracket = (RewardsManager.RewardPriceBracketEnum)button.Tag;
		m_sortByPopsicle.ButtonSelected(button);

		ChangeView(RewardsViewTypeEnum.PriceBracketRewardsListView);

		DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Rewards_View), new Dictionary<string, string>() 
		{
			{
				"st2",
				m_viewType.ToString()
			},
			{
				"st3",
				m_selectedPriceBracket.ToString()
			},
			{
				"v",
				m_pageIndicator.CurrentPage().ToString()
			}
		});

		DorveRo.Segmentation.Singleton<LeanplumManager>.Instance.Track(LeanplumEventId.REWARDS_VIEW_OPEN, new Dictionary<string, object>()
		{
			{ "viewType", m_viewType.ToString() },
			{ "priceBracket", m_selectedPriceBracket.ToString() }
		});
	}

	/// <summary>
	/// Does nothing when the screen is unchanged; otherwise closes the sort bar, stores the screen,
	/// refreshes the caption and back button, and reloads the cards. Input stays disabled until the
	/// reload finishes.
	/// </summary>
	protected virtual void ChangeView(RewardsViewTypeEnum viewType)
	{
		if (m_viewType != viewType)
		{
			m_sortByPopsicle.DelayedClose();

			m_viewType = viewType;
			UpdatePopsicleSortMessage();

			// Picks the back target from the new screen: list screens go back to their overview,
			// top-level screens go home.
			RewardsViewTypeEnum previousView = GetPreviousViewStateEnum(m_viewType);
			if (previousView == RewardsViewTypeEnum.CloseRewardsView)
			{
				ViewManager.GetInstance().GetMainView().SetBackButtonOverride(OnTransitionHomeFromRewards, null, Language.Get("MAIN_VIEW_BACK_BUTTON_HOME_LABEL"));
			}
			else
			{
				ViewManager.GetInstance().GetMainView().SetBackButtonOverride(OnMainViewBackButtonPressed, previousView, Language.Get("MAIN_VIEW_BACK_BUTTON_BACK_LABEL"));
			}

			GuiWidgetManager.GetInstance().EnableInput(false);
			StartCoroutine(coReloadView(()=>
		    {
				GuiWidgetManager.GetInstance().EnableInput(true);
		    }));
		}
	}

	protected virtual void OnTransitionHomeFromRewards(object data)
	{
		EventManager.OnTransitionToHome();
	}

	/// <summary>
	/// List screens add the chosen item to the caption: the partner name looked up by id, the
	/// category name or the bracket label; the rest add nothing.
	/// </summary>
	protected virtual void UpdatePopsicleSortMessage()
	{
		switch (m_viewType)
		{
			case RewardsViewTypeEnum.PropertyRewardsListView:
			{
				m_sortByPopsicle.SetSortMessageText(GetSortByString(m_viewType, DorveRo.Rewards.Singleton<RewardsManager>.Instance.GetPropertyNameById(m_selectedProperty.Id)));
				break;
			}
			case RewardsViewTypeEnum.CategoryRewardsListView:
			{
				m_sortByPopsicle.SetSortMessageText(GetSortByString(m_viewType, m_selectedCategory.CategoryName));
				break;
			}
			case RewardsViewTypeEnum.PriceBracketRewardsListView:
			{
				m_sortByPopsicle.SetSortMessageText(GetSortByString(m_viewType, RewardsManager.GetPriceBracketString(m_selectedPriceBracket)));
				break;
			}
			default:
			{
				m_sortByPopsicle.SetSortMessageText(GetSortByString(m_viewType, string.Empty));
				break;
			}
		}
	}

	/// <summary>
	/// Top-level switch from the sort bar; the tag is the screen paired with the button in
	/// PrepareView.
	/// </summary>
	protected virtual void OnSortButtonPressed(BaseButton button)
	{
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_ui_clickthru_generic2, 0.5f, 0f, loop: false, checkVolumeClample: true);
		RewardsViewTypeEnum newViewType = (RewardsViewTypeEnum)button.Tag;
		m_sortByPopsicle.ButtonSelected(button);

		ChangeView(newViewType);

		// st2 uses the requested screen, which equals m_viewType after ChangeView.
		DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Rewards_View), new Dictionary<string, string>() 
		{
			{
				"st2",
				newViewType.ToString()
			},
			{
				"v",
				m_pageIndicator.CurrentPage().ToString()
			}
		});

		DorveRo.Segmentation.Singleton<LeanplumManager>.Instance.Track(LeanplumEventId.REWARDS_VIEW_OPEN, new Dictionary<string, object>()
		{
			{ "viewType", m_viewType.ToString() }
		});
	}

	/// <summary>
	/// Starts a reward details request unless one is already held in m_selectedReward; the reward
	/// is stored and the request sent only once the "Getting Details" alert is shown.
	/// </summary>
	protected virtual void OnRewardSelectionButtonPressed(BaseButton button)
	{
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_card_click_generic, 0.5f, 0f, loop: false, checkVolumeClample: true);
	
		if (m_selectedReward == null)
		{
			EventManager.OnShowWaitingAlert(true, "Getting Details", delegate
			{
				m_selectedReward = (DorveRo.Network.Models.AvailableReward)button.Tag;
				DotNetMobileServer.GetInstance().Rewards_GetDetailsForReward(m_selectedReward.Id, OnGetRewardDetailsRequestSuccess, OnGetRewardDetailsRequestFailure);
			
				Dictionary<string, string> extraDataParams = new Dictionary<string, string>();
				extraDataParams.Add("st2", m_viewType.ToString());
				// st3 records the drill-down choice for partner, category and bracket screens; the
				// by-cost and featured screens add no st3.
				switch (m_viewType)
				{
					case RewardsViewTypeEnum.PropertyButtonView:
					case RewardsViewTypeEnum.PropertyRewardsListView:
					{
						extraDataParams.Add("st3", m_selectedProperty.Id.ToString());
						break;
					}
					case RewardsViewTypeEnum.CategoryView:
					case RewardsViewTypeEnum.CategoryRewardsListView:
					{
						extraDataParams.Add("st3", m_selectedCategory.CategoryName);
						break;
					}
					case RewardsViewTypeEnum.PriceBracketsView:
					case RewardsViewTypeEnum.PriceBracketRewardsListView:
					{
						extraDataParams.Add("st3", m_selectedPriceBracket.ToString());
						break;
					}
				}
				// v carries the reward id.
				extraDataParams.Add("v", m_selectedReward.Id.ToString());
				DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Rewards_Click), extraDataParams);
			});
		}
	}

	/// <summary>
	/// Opens the purchase dialog only if the "Rewards" subview is still loaded, and only after the
	/// waiting alert has closed.
	/// </summary>
	protected virtual void OnGetRewardDetailsRequestSuccess(IAvailableRewardDetails rewardDetails)
	{
		if (ViewManager.GetInstance().GetMainController().IsSubViewCurrentlyLoaded("Rewards"))
		{
			EventManager.OnHideWaitingAlert(delegate
			{
				m_selectedRewardDetails = (DorveRo.Network.Models.AvailableRewardDetails)rewardDetails;

				DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Rewards/RewardPurchaseDialogShell", delegate(Dialog dialog)
				{
					RewardPurchaseDialogShell shell = dialog as RewardPurchaseDialogShell;
					// ClearSelectedReward is handed to the dialog so the selection can be reset
					// and another reward chosen.
					shell.SetSelectedRewardDetails(m_selectedReward, m_selectedRewardDetails, ClearSelectedReward);
					DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Entry_Point), new Dictionary<string, string>()
					{
						{
							"st2",
							"Rewards_Details"
						}
					});
					
				});
			});
		}
	}

	/// <summary>
	/// On failure the selection is cleared so a later press can retry.
	/// </summary>
	protected virtual void OnGetRewardDetailsRequestFailure()
	{
		PSLog.LogError(this, "Couldn't get the reward details for reward with named: " + m_selectedReward.Name + " with id: " + m_selectedReward.Id, true, false);
		ClearSelectedReward();
	}

	protected virtual void ClearSelectedReward()
	{
		m_selectedReward = null;
		m_selectedRewardDetails = null;
	}

	protected virtual void OnRewardPurchaseConfirmedDialogCloseButtonPressed(BaseButton button)
	{
	}

	public override string GetDisplayName()
	{
		return Language.Get("VIEW_REWARDS_NAME");
	}

	/// <summary>
	/// This name matches the "Rewards" checks in coOnRewardsViewDataReady and
	/// OnGetRewardDetailsRequestSuccess, which test whether this view is still loaded.
	/// </summary>
	public override string GetSubviewName()
	{
		return "Rewards";
	}

	/// <summary>
	/// Hides the promo banner, hourly bonus, video ad bonus and chips HUD items while rewards are
	/// shown; all other items stay visible.
	/// </summary>
	public override bool IsMainViewHUDItemVisible(MainViewHUDItem.Type type)
	{
		switch (type)
		{
			case MainViewHUDItem.Type.PROMOBANNER:
			case MainViewHUDItem.Type.HOURLYBONUS:
			case MainViewHUDItem.Type.VIDEOADBONUS:
			case MainViewHUDItem.Type.CHIPS:
			{
				return false;
			}
			default:
			{
				return true;
			}
		}
	}
}
