/*
 * Level-up education dialog that previews the reward unlocked at nextLevel. It always resolves
 * every award panel by child path under BodyObject, hides them, and shows the one chosen by
 * DisplayUnlockedItem. The priority order matches the level-up dialog. Game and journey previews
 * also widen xpToLevelText after showing. Cache-clean refresh handlers are subscribed in Awake and
 * removed in OnDestroy, and HideAllUnlockables hides every panel again on top of the base
 * behaviour.
 */
using UnityEngine;
using DorveRo.LiteConfig;

public class SlotsLevelUpEducationDialog : LevelUpEducationDialog
{
	protected const float GAME_CARD_SCALE_SPEED = 1.5f;
	protected Vector3 GAME_CARD_SCALE = new Vector3(0.75f, 0.75f, 1);

	protected const float STRIP_CARD_SCALE_SPEED = 1.5f;
	protected Vector3 STRIP_CARD_SCALE = new Vector3(0.75f, 0.75f, 1);

	protected const float JOURNEY_CARD_SCALE_SPEED = 1.5f;
	protected Vector3 JOURNEY_CARD_SCALE = new Vector3(0.75f, 0.75f, 1);
	
	/// <summary>
	/// None of these are serialized, so the prefab must contain every path used in Awake. A missing
	/// child makes Awake fail at the first dereference.
	/// </summary>
	private GameObject gameUnlockAwardObject;
	private GameObject gameCardObject = null;
	/// <summary>
	/// The game card here is a ProgressCard. DisplayGameUnlock sets it to null when no config
	/// exists for the unlocked game.
	/// </summary>
	private ProgressCard gameCard = null;

	private GameObject stripUnlockAwardObject;
	private GameObject stripCardObject = null;
	private StripCard stripCard = null;

	private GameObject journeyUnlockAwardObject;
	private GameObject journeyCardObject = null;
	private SlotsJourneyCard journeyCard = null;
	
	private GameObject autoSpinUnlockAwardObject;
	private tk2dTextMesh autoSpinNumberText = null;

	private GameObject lineBetUnlockAwardObject;
	private tk2dTextMesh lineBetAmountText = null;

	// For New Unlocked Item
	protected override void Awake ()
	{
		base.Awake();
		
		gameUnlockAwardObject = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerContentArea/ChangeableAward/GameUnlockAward");
		gameCardObject = GameObjectUtils.GetChildGameObjectByName(gameUnlockAwardObject, "GameCard");
		gameCard = gameCardObject.GetComponent<ProgressCard>();
		gameUnlockAwardObject.SetActive(false);

		stripUnlockAwardObject = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerContentArea/ChangeableAward/StripUnlockAward");
		stripCardObject = GameObjectUtils.GetChildGameObjectByName(stripUnlockAwardObject, "StripCard");
		stripCard = stripCardObject.GetComponent<StripCard>();
		stripUnlockAwardObject.SetActive(false);
		
		journeyUnlockAwardObject = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerContentArea/ChangeableAward/JourneyUnlockAward");
		journeyCardObject = GameObjectUtils.GetChildGameObjectByName(journeyUnlockAwardObject, "SlotsJourneyCard");
		journeyCard = journeyCardObject.GetComponent<SlotsJourneyCard>();
		journeyUnlockAwardObject.SetActive(false);

		autoSpinUnlockAwardObject = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerContentArea/ChangeableAward/AutoSpinUnlockAward");
		autoSpinNumberText = GameObjectUtils.GetChildGameObjectByName(autoSpinUnlockAwardObject, "FakeAutoSpinButton/Text").GetComponent<tk2dTextMesh>();
		autoSpinUnlockAwardObject.SetActive(false);

		lineBetUnlockAwardObject = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerContentArea/ChangeableAward/LineBetUnlockAward");
		lineBetAmountText = GameObjectUtils.GetChildGameObjectByName(lineBetUnlockAwardObject, "BetBox/BetAmount/Text").GetComponent<tk2dTextMesh>();
		lineBetUnlockAwardObject.SetActive(false);

		// The same three handlers are removed in OnDestroy so the static event holds no reference
		// after destruction.
		EventManager.AssetBundleCacheClean += RefreshGameCard;
		EventManager.AssetBundleCacheClean += RefreshJourneyCard;
		EventManager.AssetBundleCacheClean += RefreshStripCard;
	}
	
	protected override void OnDestroy ()
	{
		EventManager.AssetBundleCacheClean -= RefreshGameCard;
		EventManager.AssetBundleCacheClean -= RefreshJourneyCard;
		EventManager.AssetBundleCacheClean -= RefreshStripCard;
		base.OnDestroy();
	}
	
	/// <summary>
	/// Uses nextLevel, so the dialog previews the upcoming unlock rather than the one just reached.
	/// </summary>
	private void DisplayGameUnlock()
	{
		string unlockedGameName = GameManager.GetInstance().GetGameUnlockedAtLevel(nextLevel);
		gameUnlockAwardObject.transform.localScale = Vector3.zero;
		gameUnlockAwardObject.SetActive(true);

		GameCardConfig gameCardData = DataModelExtensions.GetGameCard(LiteConfigAdapter.Instance.DataModel, unlockedGameName);
		// With no LiteConfig entry, the card is left uninitialised and the field is cleared. The
		// panel still animates in.
		if (gameCardData != null)
		{
			gameCard.Init(gameCardData);
			
			gameCard.DownloadIfRequired();
		}
		else
		{
			// Clearing the field is what makes RefreshGameCard skip the refresh later.
			gameCard = null;
		}

		GoTween tween = gameUnlockAwardObject.transform.scaleTo(GAME_CARD_SCALE_SPEED, GAME_CARD_SCALE);
		tween.easeType = GoEaseType.ElasticOut;
		tween.pause();
		EffectsManager.GetInstance().ForceTweenPlay(tween);
		
		// The XP text is re-wrapped at 750 and committed so the tk2d mesh rebuilds with the new
		// width while a card panel is shown.
		xpToLevelText.wordWrapWidth = 750;
		xpToLevelText.Commit();
	}

	private void RefreshGameCard()
	{
		// Uses Unity's object truth test, so both a cleared field and a destroyed component skip
		// the refresh.
		if (gameCard)
		{
			gameCard.Refresh();
		}
	}
	
	/// <summary>
	/// The strip preview only initialises and animates the card; it does not request a download.
	/// </summary>
	private void DisplayStripUnlock()
	{
		stripUnlockAwardObject.transform.localScale = Vector3.zero;
		stripUnlockAwardObject.SetActive(true);

		stripCard.Init();

		GoTween tween = stripUnlockAwardObject.transform.scaleTo(STRIP_CARD_SCALE_SPEED, STRIP_CARD_SCALE);
		tween.easeType = GoEaseType.ElasticOut;
		tween.pause();
		EffectsManager.GetInstance().ForceTweenPlay(tween);
	}
	
	private void RefreshStripCard()
	{
		stripCard.Refresh();
	}
	
	private void DisplayJourneyUnlock()
	{
		string journeyName = SlotsMetaControllers.GetInstance().JourneyController.getJourneyUnlockedAtLevel(nextLevel);
		journeyUnlockAwardObject.transform.localScale = Vector3.zero;
		journeyUnlockAwardObject.SetActive (true);
		
		journeyCard.Init(DorveRo.LiteConfig.DataModelExtensions.GetJourneyCard(LiteConfigAdapter.Instance.DataModel, journeyName));
		
		journeyCard.DownloadIfRequired();
		
		GoTween tween = journeyUnlockAwardObject.transform.scaleTo(JOURNEY_CARD_SCALE_SPEED, JOURNEY_CARD_SCALE);
		tween.easeType = GoEaseType.ElasticOut;
		tween.pause();
		EffectsManager.GetInstance().ForceTweenPlay(tween);
		
		xpToLevelText.wordWrapWidth = 750;
		xpToLevelText.Commit();
	}
	
	private void RefreshJourneyCard()
	{
		journeyCard.Refresh();
	}
	
	/// <summary>
	/// Unlike the level-up dialog, the panel is activated before its text is set.
	/// </summary>
	private void DisplayAutoSpinUnlock()
	{
		int autoSpinUnlockedAt = GameManager.GetInstance().GetAutoSpinUnlockedAtLevel(nextLevel);
		autoSpinUnlockAwardObject.SetActive(true);
		tk2dTextMeshUtils.SetText(autoSpinNumberText, autoSpinUnlockedAt.ToString());
	}
	
	private void DisplayLineBetUnlock()
	{
		int lineBetUnlockedAt = GameManager.GetInstance().GetLineBetUnlockedAtLevel(nextLevel);
		lineBetUnlockAwardObject.SetActive(true);
		// The line-bet amount is shown as the plain integer, with no number formatting.
		tk2dTextMeshUtils.SetText(lineBetAmountText, lineBetUnlockedAt.ToString());
	}

	/// <summary>
	/// At most one preview appears: journey (only while active), game, strip (only while journeys
	/// are inactive), auto-spin, line bet. The first match wins.
	/// </summary>
	protected override void DisplayUnlockedItem()
	{
		base.DisplayUnlockedItem();
		
		if (SlotsMetaControllers.GetInstance().JourneyController.isActive() && SlotsMetaControllers.GetInstance().JourneyController.isJourneyUnlockedAtLevel( nextLevel ) )
		{
			DisplayJourneyUnlock();
		}
		else if( GameManager.GetInstance().IsGameUnlockedAtLevel( nextLevel ) )
		{
			DisplayGameUnlock();
		}
		else if( !SlotsMetaControllers.GetInstance().JourneyController.isActive() && GameManager.GetInstance().IsStripUnlockedAtLevel( nextLevel ) )
		{
			DisplayStripUnlock();
		}
		else if( GameManager.GetInstance().IsAutoSpinUnlockedAtLevel( nextLevel ) )
		{
			DisplayAutoSpinUnlock();
		}
		else if( GameManager.GetInstance().IsLineBetUnlockedAtLevel( nextLevel ) )
		{
			DisplayLineBetUnlock();
		}
	}
	
	/// <summary>
	/// Runs the base hiding first, then turns off all five award panels so none stays visible.
	/// </summary>
	protected override void HideAllUnlockables()
	{
		base.HideAllUnlockables();
		gameUnlockAwardObject.SetActive(false);
		journeyUnlockAwardObject.SetActive(false);
		stripUnlockAwardObject.SetActive(false);
		autoSpinUnlockAwardObject.SetActive(false);
		lineBetUnlockAwardObject.SetActive(false);
	}
} 
