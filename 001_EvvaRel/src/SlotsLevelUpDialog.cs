/*
 * Shows the level-up dialog's single unlock reward for the player's current level. Awake resolves
 * each award panel and its card or text from the inspector or by child path under BodyObject, then
 * hides them all. DisplayUnlockedItem picks the first matching unlock in a fixed priority order
 * and calls one Display method. That method fills the panel and, for cards, pops it in with an
 * elastic scale tween. Card presses launch a game or a journey, or retry the download if the card
 * cannot launch yet. The three Refresh handlers stay subscribed to AssetBundleCacheClean from
 * Awake until OnDestroy.
 */
using UnityEngine;
using System.Collections;

public class SlotsLevelUpDialog : LevelUpDialog {
	/// <summary>
	/// Every card type uses the same pop-in. The award object starts at zero scale, and a tween
	/// grows it to 0.75 on x and y, with 1.5 passed as the first argument of scaleTo.
	/// </summary>
	protected const float GAME_CARD_SCALE_SPEED = 1.5f;
	protected Vector3 GAME_CARD_SCALE = new Vector3(0.75f, 0.75f, 1);
	
	protected const float JOURNEY_CARD_SCALE_SPEED = 1.5f;
	protected Vector3 JOURNEY_CARD_SCALE = new Vector3(0.75f, 0.75f, 1);
	
	protected const float STRIP_CARD_SCALE_SPEED = 1.5f;
	protected Vector3 STRIP_CARD_SCALE = new Vector3(0.75f, 0.75f, 1);
	
	/// <summary>
	/// Inspector references are optional here; Awake looks up any left null by child path.
	/// </summary>
	[SerializeField] private GameObject gameUnlockAwardObject;
	[SerializeField] private GameObject gameCardObject = null;
	private SlotsGameCard gameCard = null;

	[SerializeField] private GameObject journeyUnlockAwardObject;
	[SerializeField] private GameObject journeyCardObject = null;
	private SlotsJourneyCard journeyCard = null;

	[SerializeField] private GameObject stripUnlockAwardObject;
	[SerializeField] private GameObject stripCardObject = null;
	private StripCard stripCard = null;

	[SerializeField] private GameObject autoSpinUnlockAwardObject;
	[SerializeField] private tk2dTextMesh autoSpinNumberText = null;

	[SerializeField] private GameObject lineBetUnlockAwardObject;
	[SerializeField] private tk2dTextMesh lineBetAmountText = null;
	// For New Unlocked Item
	protected override void Awake ()
	{
		base.Awake();
		
		// The award object must resolve before its card, because the card lookup searches under
		// it. A null award would make the next lookups and SetActive fail.
		if( gameUnlockAwardObject == null )
		{
			gameUnlockAwardObject = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerContentArea/ChangeableAward/GameUnlockAward");
		}
		
		if( gameCardObject == null ) 
		{	
			gameCardObject = GameObjectUtils.GetChildGameObjectByName(gameUnlockAwardObject, "GameCard");
		}
		
		// The component lookup runs whether or not the object came from the inspector, so a prefab
		// must have a SlotsGameCard on the card object.
		gameCard = gameCardObject.GetComponent<SlotsGameCard>();
		// Every award panel starts hidden, so only the one chosen in DisplayUnlockedItem becomes
		// visible.
		gameUnlockAwardObject.SetActive(false);

		if( journeyUnlockAwardObject == null )
		{
			journeyUnlockAwardObject = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerContentArea/ChangeableAward/JourneyUnlockAward");
		}
		
		if( journeyCardObject == null ) 
		{	
			journeyCardObject = GameObjectUtils.GetChildGameObjectByName(journeyUnlockAwardObject, "SlotsJourneyCard");
		}
		
		journeyCard = journeyCardObject.GetComponent<SlotsJourneyCard>();
		journeyUnlockAwardObject.SetActive(false);

		if( stripUnlockAwardObject == null )
		{	
			stripUnlockAwardObject = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerContentArea/ChangeableAward/StripUnlockAward");
		}
		
		if( stripCardObject == null ) 
		{	
			stripCardObject = GameObjectUtils.GetChildGameObjectByName(stripUnlockAwardObject, "StripCard");
		}
		
		stripCard = stripCardObject.GetComponent<StripCard>();
		stripUnlockAwardObject.SetActive(false);

		if( autoSpinUnlockAwardObject == null )
		{
			autoSpinUnlockAwardObject = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerContentArea/ChangeableAward/AutoSpinUnlockAward");
		}
		if( autoSpinNumberText == null )
		{
			autoSpinNumberText = GameObjectUtils.GetChildGameObjectByName(autoSpinUnlockAwardObject, "FakeAutoSpinButton/Text").GetComponent<tk2dTextMesh>();
		}
		autoSpinUnlockAwardObject.SetActive(false);

		if( lineBetUnlockAwardObject == null )
		{
			lineBetUnlockAwardObject = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerContentArea/ChangeableAward/LineBetUnlockAward");
		}
		if( lineBetAmountText == null )
		{
			lineBetAmountText = GameObjectUtils.GetChildGameObjectByName(lineBetUnlockAwardObject, "BetBox/BetAmount/Text").GetComponent<tk2dTextMesh>();
		}
		lineBetUnlockAwardObject.SetActive(false);

		// Each refresh handler reinitialises its card after the bundle cache is cleared. They are
		// removed in OnDestroy so the static event does not call into a destroyed dialog.
		EventManager.AssetBundleCacheClean += RefreshGameCard;
		EventManager.AssetBundleCacheClean += RefreshJourneyCard;
		EventManager.AssetBundleCacheClean += RefreshStripCard;
		// When the DialogManager flag is set, the dialog closes itself after 3.5 seconds through
		// DismissDialog.
		if ( DialogManager.GetInstance().shouldAutoDismissDialogs )
		{
			StartCoroutine( DismissDialog() );
		}
	}
	
	protected override void OnDestroy ()
	{
		EventManager.AssetBundleCacheClean -= RefreshGameCard;
		EventManager.AssetBundleCacheClean -= RefreshJourneyCard;
		EventManager.AssetBundleCacheClean -= RefreshStripCard;
		base.OnDestroy();
	}

	/// <summary>
	/// Looks up the game unlocked at currentLevel and builds the card from its LiteConfig entry. It
	/// starts a download if one is needed, wires the press handler, then animates the panel in.
	/// </summary>
	private void DisplayGameUnlock()
	{
		string unlockedGameName = GameManager.GetInstance().GetGameUnlockedAtLevel(currentLevel);
		// The scale is zeroed before activation so the panel is never drawn at full size before
		// the tween starts.
		gameUnlockAwardObject.transform.localScale = Vector3.zero;
		gameUnlockAwardObject.SetActive(true);
		gameCard.ToggleVIPSnipe(false);

		DorveRo.LiteConfig.GameCardConfig gameCardData = DorveRo.LiteConfig.DataModelExtensions.GetGameCard(LiteConfigAdapter.Instance.DataModel, unlockedGameName);

		gameCard.Init(gameCardData);

		gameCard.DownloadIfRequired();
		ScalingButton gameCardButtonScroller = gameCardObject.GetComponent<ScalingButton>();
		gameCardButtonScroller.ButtonPressedEvent += GameCardPressed;
		// The tag carries the game name to GameCardPressed, which casts it back to string for the
		// transition.
		gameCardButtonScroller.Tag = unlockedGameName;

		GoTween tween = gameUnlockAwardObject.transform.scaleTo(GAME_CARD_SCALE_SPEED, GAME_CARD_SCALE);
		tween.easeType = GoEaseType.ElasticOut;
		// The tween is paused at creation, so it starts only when EffectsManager.ForceTweenPlay
		// plays it.
		tween.pause();
		EffectsManager.GetInstance().ForceTweenPlay(tween);
	}
	
	private void RefreshGameCard()
	{
		gameCard.Refresh();
	}
	
	private void DisplayJourneyUnlock()
	{
		// Journey cards are keyed by name in the same way; JourneyCardPressed later reads the name
		// back from the card rather than from this tag.
		string journeyName = SlotsMetaControllers.GetInstance().JourneyController.getJourneyUnlockedAtLevel(currentLevel);
		journeyUnlockAwardObject.transform.localScale = Vector3.zero;
		journeyUnlockAwardObject.SetActive (true);
		
		journeyCard.ToggleVIPSnipe(false);
		journeyCard.Init(DorveRo.LiteConfig.DataModelExtensions.GetJourneyCard(LiteConfigAdapter.Instance.DataModel, journeyName));
		
		journeyCard.DownloadIfRequired();
		ScalingButton journeyCardButtonScroller = journeyCardObject.GetComponent<ScalingButton>();
		journeyCardButtonScroller.ButtonPressedEvent += JourneyCardPressed;
		journeyCardButtonScroller.Tag = journeyName;
		
		GoTween tween = journeyUnlockAwardObject.transform.scaleTo(JOURNEY_CARD_SCALE_SPEED, JOURNEY_CARD_SCALE);
		tween.easeType = GoEaseType.ElasticOut;
		tween.pause();
		EffectsManager.GetInstance().ForceTweenPlay(tween);
	}
	
	private void RefreshJourneyCard()
	{
		journeyCard.Refresh();
	}
	
	/// <summary>
	/// The strip card needs no name lookup and gets no press handler here. It only initialises,
	/// downloads if needed and animates in.
	/// </summary>
	private void DisplayStripUnlock()
	{
		stripUnlockAwardObject.transform.localScale = Vector3.zero;
		stripUnlockAwardObject.SetActive (true);
		stripCard.ToggleVIPSnipe(false);
		
		stripCard.Init();
		
		stripCard.DownloadIfRequired();
		
		GoTween tween = stripUnlockAwardObject.transform.scaleTo(STRIP_CARD_SCALE_SPEED, STRIP_CARD_SCALE);
		tween.easeType = GoEaseType.ElasticOut;
		tween.pause();
		EffectsManager.GetInstance().ForceTweenPlay(tween);
	}
	
	
	private void RefreshStripCard()
	{
		stripCard.Refresh();
	}
	
	/// <summary>
	/// The auto-spin and line-bet panels skip the tween and just appear with their number set.
	/// </summary>
	private void DisplayAutoSpinUnlock()
	{
		int autoSpinUnlockedAt = GameManager.GetInstance().GetAutoSpinUnlockedAtLevel(currentLevel);
		tk2dTextMeshUtils.SetText(autoSpinNumberText, autoSpinUnlockedAt.ToString());
		autoSpinUnlockAwardObject.SetActive(true);
				
	}

	private void DisplayLineBetUnlock()
	{
		int lineBetUnlockedAt = GameManager.GetInstance().GetLineBetUnlockedAtLevel(currentLevel);
		// The amount goes through NumberFormatter's SHORT_TWO_ZEROS mode with 2 as the last
		// argument.
		tk2dTextMeshUtils.SetText(lineBetAmountText, NumberFormatter.FormatNumber(lineBetUnlockedAt, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2).ToString());
		lineBetUnlockAwardObject.SetActive(true);
	}
	
	/// <summary>
	/// Adds TimeManager's DeltaTime each frame until the total reaches 3.5 seconds, then closes
	/// through OnOk. For example, 60 frames of about 0.0167 s reach 1.0 s, so about 210 frames are
	/// needed.
	/// </summary>
	private IEnumerator DismissDialog()
	{
		float elapsedTime = 0;
		float duration = 3.5f;
		
		while (elapsedTime < duration)
		{
			elapsedTime += TimeManager.GetInstance().DeltaTime;
			yield return null;
		}

		OnOk();
	}

	/// <summary>
	/// At most one reward is shown, in this order: journey (only while journeys are active), game,
	/// strip (only while journeys are inactive), auto-spin, line bet. For example, a level that
	/// unlocks both a game and auto-spin shows only the game.
	/// </summary>
	protected override void DisplayUnlockedItem()
	{
		base.DisplayUnlockedItem();

		if (SlotsMetaControllers.GetInstance().JourneyController.isActive() && SlotsMetaControllers.GetInstance().JourneyController.isJourneyUnlockedAtLevel( currentLevel ) )
		{
			DisplayJourneyUnlock();
		}
		else if( GameManager.GetInstance().IsGameUnlockedAtLevel( currentLevel ) )
		{
			DisplayGameUnlock();
		}
		else if( !SlotsMetaControllers.GetInstance().JourneyController.isActive() && GameManager.GetInstance().IsStripUnlockedAtLevel( currentLevel ) )
		{
			DisplayStripUnlock();
		}
		else if( GameManager.GetInstance().IsAutoSpinUnlockedAtLevel( currentLevel ) )
		{
			DisplayAutoSpinUnlock();
		}
		else if( GameManager.GetInstance().IsLineBetUnlockedAtLevel( currentLevel ) )
		{
			DisplayLineBetUnlock();
		}
	}
	
	/// <summary>
	/// Launching turns off further input on the button first, so a second press cannot start
	/// another transition. A card that cannot launch yet re-requests its download instead.
	/// </summary>
	public void GameCardPressed( BaseButton button )
	{
		if (gameCard.IsLaunchable())
		{
			button.IsAcceptingInput = false;
			EventManager.OnTransitionToGame((string) button.Tag, null, ViewTransition.Type.GAME, false);
		}
		else
		{
			gameCard.DownloadIfRequired();
		}
	}
	
	public void JourneyCardPressed(BaseButton button)
	{
		if (journeyCard.IsLaunchable())
		{
			// On launch, the suppression queue is cleared and the seen_first_journey pref is set
			// before input is blocked.
			GlobalEventManager.GetInstance().ClearSupressQueue ();
			
			PlayerPrefs.SetInt("seen_first_journey", 1);
			button.IsAcceptingInput = false;
			
			// The journey is selected by prefixing its name with "_journeys/" before the strip
			// transition is raised.
			SlotsMetaControllers.GetInstance().JourneyController.setCurrentJourney("_journeys/" + journeyCard.GetJourneyName());
			
			EventManager.OnTransitionToStrip();   
		}
		else
		{
			journeyCard.DownloadIfRequired();
		}
	}
}
