/*
 * Lists journey cards from the lite config data model in a one-row slider and launches the journey
 * the player presses. SetupCardConfig keys each non-hidden journey by its display order and clears
 * cardList. DecorateCard then collects each created card object with its config, and LoadCards
 * initialises the cards one at a time, each waiting until the previous card is prepared. Pressing
 * a launchable card records it as launchCard; the closing animation then flips that card toward
 * the screen centre, and the card-out transition destroys the cards instead of running the base
 * transition. While visible, the view refreshes every card on an asset bundle cache clean.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DorveRo.Ads;
using DorveRo.LiteConfig;
using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;


public class SlotsJourneyView : CardSliderView
{
	/// <summary>
	/// Base duration in seconds of the launch flip, passed through MasterAnimationTuner before use.
	/// </summary>
	private const float LAUNCH_CARD_TRANSITION_INTERVAL = 1.0f; 
	/// <summary>
	/// Set only when a launchable card is pressed; it switches both closing and card-out to the
	/// launch path.
	/// </summary>
	private GameObject launchCard = null;

    /// <summary>
    /// Filled by DecorateCard in creation order and read by coSequentialLoadCards; cleared whenever
    /// the card configs are rebuilt.
    /// </summary>
    private List<JourneyViewData> cardList = new List<JourneyViewData>();

    public override List<string> GetBundleDependencies()
	{
		List<string> dependencyList = base.GetBundleDependencies();
		
		dependencyList.AddRange(new List<string>() {
			"main"
		});
		
		return dependencyList;
	}
    private IEnumerator coFlipCard(GameObject launchCard)
	{
		yield return null;
		var launchCardTransform = launchCard.transform;
        // The card is pushed to z 76, and the tween keeps that z while moving x to the screen
        // centre.
        launchCardTransform.position = new Vector3(launchCardTransform.position.x, launchCardTransform.position.y, 76f);
		Vector2 scaledResolution = CameraUtils.GetScaledResolution();
        PositionTweenProperty positionProperty = new PositionTweenProperty(new Vector3(scaledResolution.x / 2.0f, launchCardTransform.position.y, launchCardTransform.position.z), false);
		// The card turns away from the centre: a card left of centre spins -180, a card at or
		// right of centre spins 180, and the rotation is relative.
		RotationTweenProperty rotationProperty = new RotationTweenProperty(new Vector3(launchCardTransform.rotation.x, (launchCardTransform.position.x < (scaledResolution.x / 2.0f)) ? -180: 180, launchCardTransform.rotation.z), true);
		// Absolute scale target of 6.5 by 4.5 that keeps the card's current z scale.
		ScaleTweenProperty scaleProperty = new ScaleTweenProperty(new Vector3(6.5f, 4.5f, launchCardTransform.localScale.z), false);		
		GoTweenConfig config = new GoTweenConfig();
		config.addTweenProperty(positionProperty);
		config.addTweenProperty(rotationProperty);
		config.addTweenProperty(scaleProperty);
		var tween = new GoTween(launchCardTransform, ConfigManager.Config.MasterAnimationTuner(LAUNCH_CARD_TRANSITION_INTERVAL), config);
        tween.easeType = GoEaseType.SineIn;
		Go.addTween(tween);

		// About 0.65 of the 1.0 tuned duration in, the card switches to its backface while the
		// tween keeps running.
		yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(0.65f));
        launchCard.GetComponent<SlotsJourneyCard>().showBackface();
        launchCard.GetComponent<SlotsJourneyCard>().HideAllButBackface();
	}

	public override void OnViewWillAppear()
	{
		base.OnViewWillAppear();

		// Unsubscribed in OnViewWillDisappear, so cache-clean refreshes only reach a visible view.
		EventManager.AssetBundleCacheClean += RefreshJourneyCards;
	}

	public override void OnViewWillDisappear()
	{
		EventManager.AssetBundleCacheClean -= RefreshJourneyCards;

		base.OnViewWillDisappear();
	}


	/*
	 * Configuration functions 
	 */
	protected override void SetupLayoutConfig()
	{
        // SetupCardConfig also sets this, to the count of non-hidden journeys.
        NumCardDataEntries = 9;
        NumRows = 1;
        NumColumnsPerPage = 3;
        ColumnWidth = 610;
        RowHeight = 810;
    }

	protected override void SetupCardConfig()
	{
        // The default has no prefab or handler; each shown journey gets a specific config with the
        // journey card prefab and CardPressed.
        DefaultCardConfig = new CardConfig("main", null, null, null);

		Dictionary<int,CardConfig> journeyCardConfigs = new Dictionary<int, CardConfig>();
        
        foreach(var card in LiteConfigAdapter.Instance.DataModel.JourneyCards())
        {
            if(card.Availability != Availability.Hidden)
            {
                // Display orders of visible journeys must be unique, because Dictionary.Add throws
                // on a duplicate key.
                journeyCardConfigs.Add(card.DisplayOrder, new CardConfig(null, "prefabs/Menus/Journeys/SlotsJourneyCard", CardPressed, card));
            }
        }

        // Cleared here because DecorateCard appends a fresh entry for every created card.
        cardList.Clear();
        SpecificCardConfigs = journeyCardConfigs;
        // For example, 9 journeys with 2 hidden give 7 cards.
        NumCardDataEntries = journeyCardConfigs.Count;  
    }

    protected override void DecorateCard(GameObject go, CardConfig mergedCardConfig)
	{
        JourneyCardConfig journeyCardConfig = (JourneyCardConfig)mergedCardConfig.ButtonTag;
        cardList.Add(new JourneyViewData(go, journeyCardConfig));
    }
	

    protected override void LoadCards()
    {
        StartCoroutine(coSequentialLoadCards());
    }
    protected IEnumerator coSequentialLoadCards()
    {
        // journeyCard holds the card last initialised. The first card starts at once; each later
        // card waits whole frames until the previous one reports prepared.
        int currentCardIndex = 0;
        SlotsJourneyCard journeyCard = null;
        while(currentCardIndex < cardList.Count)
        {
            if(currentCardIndex == 0 || journeyCard.prepared)
            {
                GameObject go = cardList.ElementAt(currentCardIndex).go;
                JourneyCardConfig cardConfig = cardList.ElementAt(currentCardIndex).config;

                journeyCard = GetCard(go, cardConfig);
                journeyCard.Init(cardConfig);

                BaseButton button = go.GetComponent<BaseButton>();
                // Cards that are not clickable start disabled, and the config is stored as the
                // tag.
                button.SetButtonEnabled(journeyCard.IsClickable());
                button.Tag = cardConfig;

                currentCardIndex ++;
            }
            
            yield return null;
        }
    }
    protected SlotsJourneyCard GetCard(GameObject go, JourneyCardConfig cardConfig)
	{
		return go.GetComponent<SlotsJourneyCard>();
	}

	protected override void ActivateCards()
	{
		// Runs only while cards are inactive. Clickability comes from each SlotsJourneyCard, and
		// buttons without one accept input.
		if(!m_cardsActive)
		{
			m_cardsActive = true;
			if(!m_paginateCards)
			{
				// If we are not paginating, enable all cards
				foreach(ScalingButton child in m_cardList)
				{
					SlotsJourneyCard card = child.gameObject.GetComponent<SlotsJourneyCard>();
					child.IsAcceptingInput = (card == null) ? true : card.IsClickable();
				}
			}
			else
			{
				// Enable cards on current page
				foreach(GameObject child in m_activePageCards)
				{
					if(child != null)
					{
						SlotsJourneyCard card = child.GetComponent<SlotsJourneyCard>();
						child.GetComponent<ScalingButton>().IsAcceptingInput = (card == null) ? true : card.IsClickable();
					}
				}
				
				// Just to be safe, disable cards on inactive pages
				foreach(GameObject child in m_inactivePageCards)
				{
					if(child != null)
					{
						child.GetComponent<ScalingButton>().IsAcceptingInput = false;
					}
				}
			}
		}
	}

	protected override IEnumerator coTransitionCardsOut()
    {
        // After a launch, the cards are destroyed after one frame instead of animating out.
        if (launchCard != null)
        {
            yield return null;

            // Destroy leaving cards
            DestroyAllCards();
        }
        else
        {
            yield return StartCoroutine(base.coTransitionCardsOut());
        }
	}

	protected void RefreshJourneyCards()
	{
		// Each card refreshes itself after an asset bundle cache clean.
		foreach(ScalingButton child in m_cardList)
		{
			SlotsJourneyCard card = child.gameObject.GetComponent<SlotsJourneyCard>();
			card.Refresh();
		}
	}

	/*
	 * Slider View Overrides 
	 */
	public override string GetDisplayName()
    {
		return Language.Get("VIEW_JOURNEYS_NAME");
    }

	public override string GetSubviewName()
	{
		return "Journey";
	}

	public override bool IsMainViewHUDItemVisible(MainViewHUDItem.Type type)
	{
		switch (type)
		{
			// Loyalty is hidden. The video ad bonus and the hourly bonus exclude each other,
			// depending on whether a video ad can be shown now.
			case MainViewHUDItem.Type.LOYALTY:
			{
				return false;
			}
			case MainViewHUDItem.Type.VIDEOADBONUS:
			{
				return UniversalAdManager.Instance.CanShowVideoAd();
			}
			case MainViewHUDItem.Type.HOURLYBONUS:
			{
				return !UniversalAdManager.Instance.CanShowVideoAd();
			}
			default:
			{
				return true;
			}
		}
	}

	public void CardPressed(BaseButton button)
	{
		// Presses are ignored while cards are inactive, which also blocks a second press once a
		// launch has deactivated them.
		if(m_cardsActive)
		{
			SlotsJourneyCard card = button.gameObject.GetComponent<SlotsJourneyCard>();
			if(card.IsLaunchable())
			{
				DeactivateCards();
				launchCard = button.gameObject;
				// The journey path is the card's journey name under _journeys/.
				SlotsMetaControllers.GetInstance().JourneyController.setCurrentJourney("_journeys/" + card.GetJourneyName());
				EventManager.OnTransitionToStrip();
				SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_card_spin_forward);
			}
			else
			{
				// A card that cannot launch yet starts its download instead.
				card.DownloadIfRequired();
			}
		}

	}

	public override IEnumerator PlayClosingAnimation()
    {
        yield return null;
        
        // With a launch pending, the flip starts without being awaited, so closing finishes after
        // one frame while the flip keeps running.
        if (launchCard != null)
        {
            StartCoroutine(coFlipCard(launchCard));
        }
        else
        {
            yield return StartCoroutine(base.PlayClosingAnimation());
        }
    }
}
