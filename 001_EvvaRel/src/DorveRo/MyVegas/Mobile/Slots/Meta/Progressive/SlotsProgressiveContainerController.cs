/*
 * Drives the slot machine's progressive-jackpot container. setGameAssets takes in the game's spin
 * button, bet-increase button and popsicle, and builds glow-effect clones on those buttons.
 * changeState later switches those clones for qualifying and non-qualifying bets. The container is
 * shown and hidden by flipping Intro/Outro animator flags on fixed timers. A win celebration hides
 * the container and locks the spin button, popsicle and view when it starts, and reverses all of
 * that when it completes. The effect methods only toggle clones that setGameAssets created, so
 * that coroutine has to have run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using DorveRo.MyVegas.Mobile.Meta.Progressive;
using DorveRo.MyVegas.Mobile.Slots.Meta.Progressive;

namespace DorveRo.MyVegas.Mobile.Slots.Meta.Progressive
{
    
/// <summary>
/// The controller to manage progressive container
/// </summary>
public class SlotsProgressiveContainerController : ProgressiveContainerController
	{
		/// <summary>
		/// Must be assigned in the inspector: showProgressiveContainer and hideProgressiveContainer
		/// set its bools without a null check, and setGameAssets only logs an error when it is
		/// missing.
		/// </summary>
		[SerializeField] protected Animator ProgressiveStateAnimator;
		/// <summary>
		/// Serialized, but setGameAssets overwrites this and the next two fields with its
		/// arguments; Update and WinCelebrationCoroutine null-check the popsicle and spin button,
		/// so they may stay unset.
		/// </summary>
		[SerializeField] private Popsicle popsicle;
		[SerializeField] private SpinButton spinButton;
		[SerializeField] private GameObject betIncreaseButton;
        /// <summary>
        /// These are the effect prefabs. setGameAssets clones them under the buttons, and the state
        /// methods act on the clones rather than on these.
        /// </summary>
        [SerializeField] private GameObject betIdleEffect;
        [SerializeField] private GameObject betActiveEffect;
        [SerializeField] private GameObject SpinButtonEffect;
	
		// container counter has to all be in character so we can leave it dirty in the gameobject hierarchy
		[SerializeField] private GameObject containerCounterView; 
	
		/// <summary>
		/// These stay null if setGameAssets never ran, if its button argument was null, or if the
		/// matching prefab was null.
		/// </summary>
		protected GameObject betIdleEffectInst;
		protected GameObject betActiveEffectInst;
        protected GameObject SpinButtonEffectInst;

        private const string HelpDialogPrefabSingle = "prefabs/Dialogs/Meta/ProgressivePlatform/ProgressiveHelpDialog";
		private const string HelpDialogPrefabMultiGame = "prefabs/Dialogs/Meta/ProgressivePlatform/MultiGameProgressiveHelpDialog";

        /// <summary>
        /// Starts with an empty handler, so hideProgressiveContainer can raise it without a null
        /// check when nothing has subscribed.
        /// </summary>
        public static event Action<int , int, Color, bool> OnProgressiveEffectActivated = (level, reels, color, show) => {}; 

        /// <summary>
        /// Ignored while the progressive reels are spinning. Otherwise it opens the multi-game or
        /// single-game help prefab according to isMultiGame, then logs a UI click event.
        /// </summary>
        protected override void showHelpDialog(BaseButton btn)
		{
			if (!MetaControllers.GetInstance().ProgressiveController.progressiveIsSpinning())
			{
				DialogManager.GetInstance().ShowDialogInAssetBundle(
					"main",
					isMultiGame ? HelpDialogPrefabMultiGame : HelpDialogPrefabSingle,
					d =>
					{
						// The cast assumes both help prefabs carry a SlotsProgressiveHelpDialog.
						// The dialog gets this game's progressive data and the current level's
						// spin button color.
						SlotsProgressiveHelpDialog p = (SlotsProgressiveHelpDialog)d;
						p.SetupDialog(MetaControllers.GetInstance().ProgressiveController.GetProgressiveDataModelElementForCurrentGame(), SlotsMetaControllers.GetInstance().SlotsProgressiveController.currentProgressiveLevelData.SpinButtonColor);
					}); 

				// Tracking parameters tag the help page, the current game ID and a click action.
				Dictionary<string, string> pageViewParams = new Dictionary<string,string >{
					{"st2", "ProgressiveJackpot_Help"},
					{"st3", GameManager.GetInstance().GameID},
					{"n", "click"}
				};
				DorveRo.Analytics.UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(DorveRo.Analytics.TrackingCommon.CommonUiEvent), pageViewParams, null);
			}
		}	

		/// <summary>
		/// Only single-jackpot progressives get a counter. Other types, a missing object or a
		/// missing ProgressiveCounterView leave the counter untouched.
		/// </summary>
		protected override void initializeCounterView(ProgressiveDataElement dataModel, ProgressiveGameData gameData = null)
		{
			if(containerCounterView != null && dataModel.TypeOfProgressive == ProgressiveType.SingleJackpot && (containerCounterView.GetComponent<ProgressiveCounterView>() != null))
			{
				ProgressiveCounterView counter = containerCounterView.GetComponent<ProgressiveCounterView>();
				counter.Initialize(dataModel.GetSingleJackpotDataWrapper());
			}
		}
	
		/// <summary>
		/// Run as a coroutine once the game's buttons exist. It stores them and creates the effect
		/// clones that changeState and the effect methods later toggle.
		/// </summary>
		public IEnumerator setGameAssets(Popsicle popsicle, SpinButton spinButton, GameObject betIncreaseButton)
		{	
            if(ProgressiveStateAnimator == null)
            {
                System.Diagnostics.Trace.TraceError("ANIMATOR IS EMPTY IT SHOULDN'T BE EMPTY!!!!");
            }

			this.popsicle = popsicle;
			this.spinButton = spinButton;
			this.betIncreaseButton = betIncreaseButton;
		
			if(this.spinButton != null)
			{
                string prefabPath = SlotsMetaControllers.GetInstance().SlotsProgressiveController.currentProgressiveLevelData.SpinButtonEffectPath;
                // Waits for the bundle load of the current level's spin effect path. The clone
                // made in the callback sits at the spin button's origin and starts hidden until
                // spinButtonEffectsOn.
                yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", prefabPath, prefab =>
                {
                    SpinButtonEffectInst = GameObject.Instantiate(SpinButtonEffect);
                    SpinButtonEffectInst.transform.parent = spinButton.transform;
                    SpinButtonEffectInst.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                    SpinButtonEffectInst.SetActive(false);
                });

			}

            if(this.betIncreaseButton != null)
            {
				// Both bet clones start active with emission off. The effect methods then switch
				// the look purely by enabling or disabling emission.
				if(this.betIdleEffect != null)
				{
					betIdleEffectInst = GameObject.Instantiate(betIdleEffect);
					betIdleEffectInst.transform.parent = betIncreaseButton.transform;
					betIdleEffectInst.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
					betIdleEffectInst.SetActive(true);
					EffectsUtils.DisableEmissionOnAllChildEffects(betIdleEffectInst);
				}

				if(this.betActiveEffect != null)
				{
					betActiveEffectInst = GameObject.Instantiate(betActiveEffect);
					betActiveEffectInst.transform.parent = betIncreaseButton.transform;
					betActiveEffectInst.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
					betActiveEffectInst.SetActive(true);
					EffectsUtils.DisableEmissionOnAllChildEffects(betActiveEffectInst);
				}
            }
		
			yield return null;
		}
	
		// Invoked whenever a big win/super mega etc completes.
		public override void onWinCelebrationComplete()
		{
			// Completion runs WinCelebrationCoroutine(true), which shows the container and unlocks
			// input.
			StartCoroutine (WinCelebrationCoroutine (true));
		}

		public override void onWinCelebrationStart()
		{
			// Start runs WinCelebrationCoroutine(false), which hides the container and locks
			// input.
			StartCoroutine (WinCelebrationCoroutine (false));
		}

		/// <summary>
		/// The whole show or hide animation (about 1.3 s) is awaited before the spin button,
		/// popsicle and view change. With true, the button re-enables, the popsicle unlocks, then
		/// the view unlocks. With false, the button disables, the view locks, then the popsicle
		/// locks.
		/// </summary>
		private IEnumerator WinCelebrationCoroutine(bool value)
		{
			if(ContainerActiveEffectInst != null)
			{
				ContainerActiveEffectInst.SetActive(value);
			}

			IEnumerator coroutine;
			if(value)
			{
				coroutine = showProgressiveContainer();
			}
			else
			{
				coroutine = hideProgressiveContainer();
			}
		
			yield return StartCoroutine (coroutine);

			if(spinButton != null)
			{
				spinButton.SetButtonEnabled(value);
			}

			if (value)
			{
				if (popsicle != null)
					popsicle.Unlock();
                
				EventManager.OnUnlockView();                
			}
			else
			{
				EventManager.OnLockView(true);
				if (popsicle != null)
					popsicle.Lock();
			}
		}
		
		// Update is called once per frame
		protected override void Update()
		{
			// Debug keys only work in debug builds inside the editor. R runs the completion path,
			// T the start path, and Y a remote winner animation with an empty ID and zero amount.
			if (Debug.isDebugBuild && UnityEngine.Application.isEditor)
			{
				if(UnityEngine.Input.GetKeyUp(KeyCode.R))
				{
					StartCoroutine (WinCelebrationCoroutine (true));					
				}
				
				if(UnityEngine.Input.GetKeyUp(KeyCode.T))
				{
					StartCoroutine (WinCelebrationCoroutine (false));
				}
			
				if(UnityEngine.Input.GetKeyUp(KeyCode.Y))
				{
					playRemoteWinnerAnimation(string.Empty, 0L);
				}
			}
			
			base.Update();	

			// Pops the popsicle once, on the first frame it is active in the hierarchy;
			// hasPoppedPopsicle keeps it from popping again.
			if (!hasPoppedPopsicle && popsicle != null && popsicle.gameObject.activeInHierarchy) {
				popsicle.OnPopPopsicle();
				hasPoppedPopsicle = true;
			}
		}
	
		public override void changeState(ProgressiveGameState state,  bool shouldShowWarningDialog = true)
		{
            // Below ProgressiveUnlockLevel the warning dialog is suppressed, whatever the caller
            // asked for.
            if (PlayerProgressManager.GetInstance().currentLevel < ProgressiveUnlockLevel)
            {
                shouldShowWarningDialog = false;
            }

			base.changeState (state, shouldShowWarningDialog);

			// If a queued state remains after the base call, the method returns before touching
			// any button effects.
			if (queuedGameState != ProgressiveGameState.eNone)
				return;

			switch (state)
			{
			// Qualifying gives the bet button its active glow (only while the bet can still rise)
			// and shows the spin effect.
			case ProgressiveGameState.eStateQualifying:
				betIncreaseButtonEffectsOff();
				spinButtonEffectsOn();
				break;

			// Non-qualifying gives the idle bet glow and hides the spin effect. Players below the
			// unlock level get every effect silenced instead.
			case ProgressiveGameState.eStateNonqualifying:
                if (PlayerProgressManager.GetInstance().currentLevel >= ProgressiveUnlockLevel)
                {
                    betIncreaseButtonEffectsOn();
                    spinButtonEffectsOff();
                }
                else
                {
                    // Locked: No bet change or spin effects
                    DisableProgressivePopsicleEffects();
                }
				break;
			}
		}
	
		public override void playRemoteWinnerAnimation(string facebookId, long Amount)
		{
            StartCoroutine (PlayRemoteWinnersCoroutine(facebookId, Amount));
		}

		private IEnumerator PlayRemoteWinnersCoroutine(string facebookId, long Amount)
		{
			yield return StartCoroutine(coPlayRemoteWinnerAnimation(facebookId, Amount));
		}

		public override void showContainer()
		{
            StartCoroutine(showProgressiveContainer());
		}

		public override void hideContainer()
		{
            StartCoroutine(hideProgressiveContainer());
		}

	    public IEnumerator showProgressiveContainer()
		{
            // Waits 0.1 s, raises Intro and clears Outro, then clears Intro after a fixed 1.2 s.
            // The caller therefore waits 1.3 s whatever the clip length is.
            yield return new WaitForSeconds(0.1f);
            this.ProgressiveStateAnimator.SetBool("Outro",false);
            this.ProgressiveStateAnimator.SetBool("Intro", true);
            // Hard Coding this for now, until we figure out a better way to do this. We can't do this play. onanimationfinish.
            yield return new WaitForSeconds(1.2f);
            this.ProgressiveStateAnimator.SetBool("Intro",      false);
		}

		public IEnumerator hideProgressiveContainer()
		{
            // Notifies subscribers to turn their effect off (level 0, reels 0, white, show false)
            // before the outro starts.
            OnProgressiveEffectActivated(0, 0, Color.white, false);
            yield return new WaitForSeconds(0.1f);
            this.ProgressiveStateAnimator.SetBool("Intro",      false);
            this.ProgressiveStateAnimator.SetBool("Outro", true);
            // Hard Coding this for now, until we figure out a better way to do this. We can't do this play. onanimationfinish.
            yield return new WaitForSeconds(1.2f);
            this.ProgressiveStateAnimator.SetBool("Outro", false);
		}

        protected void spinButtonEffectsOn()
		{
			if(spinButton != null)
			{
                // Applies the level's spin color when level data exists, then shows the clone.
                // SpinButtonEffectInst must already exist from setGameAssets.
                if(SlotsMetaControllers.GetInstance().SlotsProgressiveController.progressiveLevelData != null)
                {
                    spinButton.SetDefaultColor(SlotsMetaControllers.GetInstance().SlotsProgressiveController.currentProgressiveLevelData.SpinButtonColor);
                }
                SpinButtonEffectInst.SetActive(true);
			}
		}

		protected void spinButtonEffectsOff()
		{
			if(spinButton != null)
			{
                // Restores the default spin color; it is the same value the help dialog calls
                // NORMAL_BUTTON_COLOR.
                spinButton.SetDefaultColor (new Color (0.49411765f, 1f, 0f));
                SpinButtonEffectInst.SetActive(false);
			}
		}

        /// <summary>
        /// Used for players below the unlock level: both bet glows stop emitting and the spin
        /// effect goes off.
        /// </summary>
        protected void DisableProgressivePopsicleEffects()
        {
            EffectsUtils.DisableEmissionOnAllChildEffects(betIdleEffectInst);
            EffectsUtils.DisableEmissionOnAllChildEffects(betActiveEffectInst);
            spinButtonEffectsOff();
        }
	
		/// <summary>
		/// Non-qualifying look: the idle glow emits only when canIncreaseBetLevel is true, and the
		/// active glow is silenced.
		/// </summary>
		protected void betIncreaseButtonEffectsOn()
		{
			if(betIncreaseButton != null)
			{
				if(canIncreaseBetLevel)
				{
					EffectsUtils.EnableEmissionOnAllChildEffects(betIdleEffectInst);
				} else 
				{
					EffectsUtils.DisableEmissionOnAllChildEffects(betIdleEffectInst);
				}

				EffectsUtils.DisableEmissionOnAllChildEffects(betActiveEffectInst);
			}
		}

		/// <summary>
		/// Qualifying look, the mirror of betIncreaseButtonEffectsOn: the active glow follows
		/// canIncreaseBetLevel and the idle glow is silenced.
		/// </summary>
		protected void betIncreaseButtonEffectsOff()
		{
			if(betIncreaseButton != null)
			{
				if(canIncreaseBetLevel)
				{
					EffectsUtils.EnableEmissionOnAllChildEffects(betActiveEffectInst);
				} else 
				{
					EffectsUtils.DisableEmissionOnAllChildEffects(betActiveEffectInst);
				}

				EffectsUtils.DisableEmissionOnAllChildEffects(betIdleEffectInst);
			}
		}
	}
}
