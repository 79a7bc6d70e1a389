/*
 * Runs the dig bonus round of the CrystalPlanet game as a sub-view. PrepareView reads the dig
 * bonus state from the game metadata and logs a loading event. It then builds a bonus game
 * controller and a dialog mask before the base preparation runs. The controller calls YouWinPopUp
 * when play ends, which sends an advance request to the server, applies the reply to the slot
 * state and shows a character's exit dialog wired to ClosePopUpAndSendGameOver. That coroutine
 * awards the chips, plays the win celebration, waits and transitions back to the game. BonusState
 * must be set before BuildGameView, YouWinPopUp or the payout read it.
 */
using EvvaRel.Framework;
using DorveRo.Analytics;
using DorveRo.Network.Models.Games.CrystalPlanet;
using DorveRo.Segmentation;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvvaRel.Audio;


namespace EvvaRel.Games.CrystalPlanet
{
	// Base class for DigBonus Gamecycle
	public class CPDigBonusSubView : SubViewController
	{	
		// State tracking
		protected DigBonusState BonusState;

		// UI
		GameObject AlphaMask;

		// Controllers
		CPBonusGameController BonusGameController;
		CPDialogController DialogController;

		override public List<string> GetBundleDependencies()
		{
			List<string> replacements = base.GetBundleDependencies();
			// Adds "main" and the game's own bundle to whatever the base class already requires.
			replacements.AddRange(new List<string>(){"main", ConfigManager.Config.GetBundleForGame("CrystalPlanet")});
			return replacements;
		}

		protected void SetBonusState()
		{
			// BuildGameView, YouWinPopUp and ClosePopUpAndSendGameOver all read OnPlanetChosenData
			// from this field, which is why PrepareView calls this method before anything else.
			BonusState = ((MetaData)GameManager.GetInstance().GetMetaData()).DigBonusState;
		}


		/// <summary>
		/// Returns the name of the game
		/// </summary>
		public string GameName()
		{
			return "CrystalPlanet";
		}

		public override bool IsMainViewHUDItemVisible(MainViewHUDItem.Type type)
		{
			// While the bonus is shown, only the header bar, chips, loyalty and level items are
			// visible, and every other HUD type is hidden.
			switch (type)
			{
			case MainViewHUDItem.Type.HEADERBAR:
			case MainViewHUDItem.Type.CHIPS:
			case MainViewHUDItem.Type.LOYALTY:
			case MainViewHUDItem.Type.LEVEL:
				return true;
			default:
				return false;
			}
		}
			

		/// <summary>
		/// Prior to the content coming into view.
		/// </summary>
		/// <returns>The view.</returns>
		public override IEnumerator PrepareView()
		{
			SetBonusState();

			UniversalAnalyticsManager.Instance.LogEventWithParameters(
				ConfigManager.Analytics.GetCommonTrackingEvent(
					TrackingCommon.COMMON_EVENT_BONUSGAME_LOADING_START), 
				new Dictionary<string, string>
				{
					{"st1", "Games"},
					{"st2", "Crystalplanet"},
					{"st3", "Crystalplanet_BonusGame"},
					{"n", "loading"}
				});

			// Waits until the bonus controller exists and has finished initializing before the
			// base view preparation runs.
			yield return StartCoroutine(BuildGameView());

			yield return StartCoroutine(Base_ViewController_PrepareView());
		}
			
		public override void OnViewWillAppear()
		{
			// Locks the view and suppresses popups as the bonus comes into view.
			EventManager.OnLockView(true);
			EventManager.OnSuppressPopup(true);
		}
			
		public override void OnViewDidAppear()
		{
			base.OnViewDidAppear();

			// The last argument makes the background track loop. TransitionOut stops it by the
			// same sound name.
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), 
				SoundList.crystal_planet_digbonus_backgroundLoop, 
				1, 
				0, 
				true);

			UniversalAnalyticsManager.Instance.LogEventWithParameters(
				ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.COMMON_EVENT_BONUSGAME_LOADING_COMPLETE), 
				new Dictionary<string, string>
				{
					{"st1", "Games"},
					{"st2", "Crystalplanet"},
					{"st3", "Crystalplanet_BonusGame"},
					{"n", "loaded"}
				});
		}

		public override IEnumerator PlayOpeningAnimation()
		{
			// The HUD coroutine is started without waiting, so it runs alongside the opening
			// animation that this method does wait on.
			StartCoroutine(ShowSubViewHUDItems());
				
			yield return StartCoroutine(Base_SubViewController_PlayOpeningAnimation());
		}


		protected void YouWinPopUp()
		{
			// Block rest of the game from being played
			StartCoroutine(CreateAlphaMask());

			// A new dialog controller is made each time the popup runs, anchored to this view.
			DialogController = new CPDialogController(viewAnchors);

			// Sends the ten indexes 0 to 9 with the flag true and the MoneyLeft of the first
			// in-progress dig entry. Everything else happens in the success callback, and the
			// second callback is empty.
			DotNetMobileServer.GetInstance().CrystalPlanet_PickBonus_DigGameAdvance(new int[10]{0,1,2,3,4,5,6,7,8,9}, true, BonusState.OnPlanetChosenData.DigBonusInProgress[0].MoneyLeft, 
				new Action<DigBonusAdvanceResponseDTO>(response => 
					{
						// Common events fire and the dig completion is applied to the slot state
						// before any dialog appears.
						TriggerCommonDtoEvents.TriggerAllEvents(response.Common);
						((MetaData)GameManager.GetInstance().GetMetaData()).SlotsState.ApplyDigBonusCompletion(response);
									
						// Just the random number to pick responses
						int random = UnityEngine.Random.Range(1, 4);
						// Random.Range with int arguments excludes its upper bound, so random is
						// 1, 2 or 3. For example, 2 selects HalEnter02, and the starting value is
						// always replaced.
						string line2 = CPDialogLines.HalEnter01;
						if(random == 1){
							line2 = CPDialogLines.HalEnter01;
						}else if(random == 2){
							line2 = CPDialogLines.HalEnter02;
						}else{
							line2 = CPDialogLines.HalEnter03;
						}
									
						// The planet ID picks the character and the face-talk sound. Planets 2 and
						// 4 and any unknown ID use Ruby, and each dialog names
						// ClosePopUpAndSendGameOver as its callback.
						switch (BonusState.OnPlanetChosenData.PlanetID) {
						case 1:
							SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), SoundList.crystal_planet_digbonus_facetalk_JASPER, 1, 0, false);
							StartCoroutine(DialogController.AddDoubleDialog(CPCheckBoxController.Characters.JASPER, "ClosePopUpAndSendGameOver", CPDialogLines.JasperExit, line2));
							break;
						case 2:
							SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), SoundList.crystal_planet_digbonus_facetalk_RUBY, 1, 0, false);
							StartCoroutine(DialogController.AddDoubleDialog(CPCheckBoxController.Characters.RUBY, "ClosePopUpAndSendGameOver", CPDialogLines.RubyExit, line2));
							break;
						case 3:
							SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), SoundList.crystal_planet_digbonus_facetalk_AMY, 1, 0, false);
							StartCoroutine(DialogController.AddDoubleDialog(CPCheckBoxController.Characters.AMETHYST, "ClosePopUpAndSendGameOver", CPDialogLines.AmethystExit, line2));
							break;
						case 4:
							SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), SoundList.crystal_planet_digbonus_facetalk_RUBY, 1, 0, false);
							StartCoroutine(DialogController.AddDoubleDialog(CPCheckBoxController.Characters.RUBY, "ClosePopUpAndSendGameOver", CPDialogLines.RubyExit, line2));
							break;
						case 5:
							SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), SoundList.crystal_planet_digbonus_facetalk_FLINT, 1, 0, false);
							StartCoroutine(DialogController.AddDoubleDialog(CPCheckBoxController.Characters.FLINT, "ClosePopUpAndSendGameOver", CPDialogLines.FlintExit, line2));
							break;
						default: // NULL CASE
							SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), SoundList.crystal_planet_digbonus_facetalk_RUBY, 1, 0, false);
							StartCoroutine(DialogController.AddDoubleDialog(CPCheckBoxController.Characters.RUBY, "ClosePopUpAndSendGameOver", CPDialogLines.RubyExit, line2));
							break;
						}						
					}
				), 
				new Action(() => 
					{
					}
				));
		}

		/// <summary>
		/// Dismisses the dialog and hides the mask, then credits the first in-progress entry's
		/// MoneyLeft, cast to long, as chips.
		/// </summary>
		public IEnumerator ClosePopUpAndSendGameOver()
		{

			DialogManager.GetInstance().DismissDialog();
			AlphaMask.SetActive(false);

			// Leave Planet
			long totalBonus = (long)BonusState.OnPlanetChosenData.DigBonusInProgress[0].MoneyLeft;
			ViewManager.GetInstance().GetMainView().AddChipClaim(totalBonus);
			// Waits for the win celebration and then eight more seconds before leaving, so the
			// player sees the award.
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().coCreateSlotsWinCelebrationTransitionTemp(totalBonus));

			//Wait eight seconds
			yield return new WaitForSeconds(8);

			// Analytics and tracking are logged after the transition has been requested. They
			// report GameID, where the loading events use a fixed name.
			TransitionOut();
			UniversalAnalyticsManager.Instance.LogEventWithParameters(
				ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.COMMON_EVENT_BONUSGAME_CLAIMED), 
				new Dictionary<string, string>
				{
					{"st1", "Games"},
					{"st2", GameID},
					{"st3", "Crystalplanet_BonusGame"},
					{"n", "paid"},
					{"v", totalBonus.ToString()}
				});
			LeanplumManager.Instance.Track(LeanplumEventId.CRYSTAL_PLANET_BONUS_CLICKED, new Dictionary<string, object>
			{
				{ "game", GameID },
				{ "bonusGame", "Crystalplanet_BonusGame" },
				{ "chips", totalBonus }
			});
		}

		/// Build the Game Components
		protected virtual IEnumerator BuildGameView()
		{
			// The empty object serves only as a template. InstantiateAndAnchorPrefab places an
			// instance, the template is destroyed right away, and the controller component is
			// added to the instance.
			GameObject BonusGameControllerGO = new GameObject();
			BonusGameController = viewAnchors.InstantiateAndAnchorPrefab(BonusGameControllerGO, NinePointAnchor.Location.UpperCenter, new Vector3(0f, 0f, 0f)).AddComponent<CPBonusGameController>();
			GameObject.Destroy(BonusGameControllerGO);
			// Passes YouWinPopUp as the callback that the controller invokes at the end of play,
			// and waits for the controller's initialization.
			yield return StartCoroutine(BonusGameController.Initialize(viewAnchors, new Action(this.YouWinPopUp), BonusState.OnPlanetChosenData));
			// The mask load is started but not awaited.
			StartCoroutine(CreateAlphaMask());
			yield return new WaitForEndOfFrame();
		}

		/// <summary>
		/// Loads the DialogAlphaMask prefab and anchors it at the middle centre at z -40. Each call
		/// replaces the AlphaMask reference, so after YouWinPopUp calls it again, later code acts
		/// only on the newest mask.
		/// </summary>
		protected IEnumerator CreateAlphaMask()
		{

			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), "prefabs/DigBonus/DialogAlphaMask", (prefab) =>
				{
					AlphaMask = viewAnchors.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(0, 0, -40));
				},false,false,false, true);
		}

		protected override bool OnBackButtonPressed()
		{
			return true;
		}

		protected void TransitionOut()
		{
			GameObject gO = new GameObject();
			gO.transform.parent = ViewManager.GetInstance().GetCurrentViewController().viewAnchors.middleCenter.transform;
			gO.transform.localPosition = Vector3.zero;
			
			// Clears the slot effects and stops the background loop, then requests the
			// BONUSGAME_OUT transition back to CrystalPlanet.
			StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());

			SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.crystal_planet_digbonus_backgroundLoop);

			EventManager.OnTransitionToGame ("CrystalPlanet", null, ViewTransition.Type.BONUSGAME_OUT);
		}
	
		// This is called by the Dialog Window
		public void BeginGame()
		{
			// Dismisses the dialog, starts the bonus, then destroys the mask that BuildGameView
			// created.
			DialogManager.GetInstance().DismissDialog();
			BonusGameController.BeginBonus();
			GameObject.Destroy(AlphaMask);
		}
	}
}
