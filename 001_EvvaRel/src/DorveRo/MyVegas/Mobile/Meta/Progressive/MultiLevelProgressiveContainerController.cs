/*
 * Runs the multi-level progressive jackpot container. It fills counter views from the data model
 * and drives an Animator through intro, outro and per-level states. It also plays level-change
 * audio, shows flyouts, raises OnProgressiveEffectActivated and shows a win celebration. Show and
 * hide requests go through queueShowHide, which records the wanted state in nextState, and
 * playAnimationState, which runs one show or hide coroutine at a time through currentCoroutine and
 * starts again if the wanted state changed meanwhile. firstEntry stays true until the first intro
 * ends; until then, evaluateProgressiveState skips level animation, audio and flyouts, and hiding
 * does nothing. Starting and finishing a win celebration lock the view and hide the container,
 * then unlock it and show it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DorveRo.Analytics;
using UnityEngine;
using EvvaRel.Audio;

namespace DorveRo.MyVegas.Mobile.Meta.Progressive
{
	internal class MultiLevelProgressiveContainerController : BaseProgressiveContainerController
	{
		/// <summary>
		/// The show or hide coroutine now running, or null when idle; queueShowHide and
		/// playAnimationState use it to keep animations from overlapping.
		/// </summary>
		private Coroutine currentCoroutine;

		/// <summary>
		/// Both states start as eNone, so the first show or hide request always counts as a change.
		/// </summary>
		private MultiLevelProgressiveContainerController.eContainerState nextState = MultiLevelProgressiveContainerController.eContainerState.eNone;

		private MultiLevelProgressiveContainerController.eContainerState currentState = MultiLevelProgressiveContainerController.eContainerState.eNone;

		[SerializeField]
		protected Animator ProgressiveStateAnimator;

		[SerializeField]
		protected List<ProgressiveCounterView> counterViews;

		protected bool dismissingDialog;

		/// <summary>
		/// -1 until the first level evaluation after the intro, which suppresses the level-change
		/// sound on that first pass.
		/// </summary>
		private int previousLevel = -1;

		private bool firstEntry = true;

		[SerializeField]
		protected List<string> ProgressiveLevelNames = new List<string>();

		[SerializeField]
		protected List<ProgressiveFlyout> flyoutConfiguration = new List<ProgressiveFlyout>();

		[SerializeField]
		protected List<Color> ProgressiveLevelColors = new List<Color>();

		[SerializeField]
		protected List<string> ProgressiveAudioNames = new List<string>();

		/// <summary>
		/// The empty default delegate lets the event be raised with no subscribers without a null
		/// check.
		/// </summary>
		public static event Action<int, int, Color, bool> OnProgressiveEffectActivated = delegate(int level, int reels, Color color, bool show)
		{
		};

		protected override void showHelpDialog(BaseButton baseBtn)
		{
			// The help dialog opens only while the progressive is not spinning, and the analytics
			// click is logged only in that case.
			if (!MetaControllers.GetInstance().ProgressiveController.progressiveIsSpinning())
			{
				DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/Meta/ProgressivePlatform/MultiLevelProgressiveHelpDialog", delegate(Dialog d)
				{
					SlotsMultiLevelProgressiveHelpDialog slotsMultiLevelProgressiveHelpDialog = (SlotsMultiLevelProgressiveHelpDialog)d;
					slotsMultiLevelProgressiveHelpDialog.SetupDialog(MetaControllers.GetInstance().ProgressiveController.GetProgressiveDataModelElementForCurrentGame());
				}, DialogManager.DialogTagEnum.None, null, false);
				Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.ETC_PROGRESSIVE_HELP_DIALOG), new Dictionary<string, string>
				{
					{
						"st2",
						"ProgressiveJackpot_Help"
					},
					{
						"st3",
						GameManager.GetInstance().GameID
					},
					{
						"n",
						"click"
					}
				}, null);
			}
		}

		public override IEnumerator initilize(ProgressiveDataElement dataModel, bool evaluateProgressive = false)
		{
			if (dataModel != null)
			{
				this.gameId = dataModel.GameId;
			}
			int currentJackpotCounter = 0;
			if (dataModel != null && dataModel.GetMultiJackpotDataWrappers() != null)
			{
				// Jackpot wrappers are paired with counter views in order; wrappers beyond the
				// number of views are skipped.
				foreach (JackpotDataWrapper SingleJackpot in dataModel.GetMultiJackpotDataWrappers())
				{
					if (this.counterViews.Count > currentJackpotCounter)
					{
						this.counterViews[currentJackpotCounter].Initialize(SingleJackpot);
					}
					currentJackpotCounter++;
				}
			}
			if (this.helpDialogButton)
			{
				this.helpDialogButton.ButtonPressedEvent += new BaseButton.ButtonHandlerDelegate(this.showHelpDialog);
			}
			GameEngine2.SidebarCollectionOverrideComponent sidebarOverride = base.gameObject.GetComponent<GameEngine2.SidebarCollectionOverrideComponent>();
			if (sidebarOverride != null)
			{
				// Lets the sidebar override drive showContainer and hideContainer through the
				// show/hide queue.
				sidebarOverride.initilize(new GameEngine2.SidebarCollectionOverrideComponent.showDelegate(this.showContainer), new GameEngine2.SidebarCollectionOverrideComponent.hideDelegate(this.hideContainer));
			}
			this.CheckDisplayProgressiveLock();
			yield return null;
			yield break;
		}

		public override void evaluateProgressiveState(bool showFlyout = true)
		{
			if (this.ProgressiveLevelNames != null && this.ProgressiveLevelNames.Count > 0)
			{
				// Worked case with three level names: qualifying level 2 plays name [2], uses
				// audio [1], and raises the effect with 2 + 2 = 4 reels and color [1]. Level 0 or
				// below plays name [0], with no audio and the effect turned off.
				int qualifyingLevel = MetaControllers.GetInstance().ProgressiveController.progressiveQualifyingLevel(this.gameId);
				if (!this.firstEntry)
				{
					// A level at or past the end of ProgressiveLevelNames leaves the animator
					// unchanged.
					if (qualifyingLevel <= 0)
					{
						this.setProgressiveAnimatorLevel(this.ProgressiveLevelNames[0]);
					}
					else if (this.ProgressiveLevelNames.Count > qualifyingLevel)
					{
						this.setProgressiveAnimatorLevel(this.ProgressiveLevelNames[qualifyingLevel]);
					}
					// Sound plays only when the level rose above 0 and differs from the last
					// evaluation, and never on the first evaluation after the intro.
					if (this.previousLevel != -1 && qualifyingLevel > 0 && qualifyingLevel != this.previousLevel && this.ProgressiveAudioNames.Count > qualifyingLevel - 1)
					{
						SoundManager.GetInstance().PlaySoundEffect("main", "Audio/" + this.ProgressiveAudioNames[qualifyingLevel - 1], 1f, 0f, false, true, null, null);
					}
					this.previousLevel = qualifyingLevel;
				}
				// Flyouts and the effect event are driven only while the container is in the shown
				// state.
				if (this.currentState == MultiLevelProgressiveContainerController.eContainerState.eShow)
				{
					if (!this.firstEntry)
					{
						// Bet max counts as enabled when the bet level can no longer rise.
						bool isBetMaxEnabled = !MetaControllers.GetInstance().ProgressiveController.progressiveCanIncreaseBetLevel();
						if (showFlyout)
						{
							foreach (ProgressiveFlyout progressiveFlyout in this.flyoutConfiguration)
							{
								progressiveFlyout.EvaluateShow(qualifyingLevel, this.ProgressiveUnlockLevel, isBetMaxEnabled);
							}
						}
					}
					if (qualifyingLevel > 0)
					{
						if (this.ProgressiveLevelColors.Count > qualifyingLevel - 1)
						{
							MultiLevelProgressiveContainerController.OnProgressiveEffectActivated(qualifyingLevel, qualifyingLevel + 2, this.ProgressiveLevelColors[qualifyingLevel - 1], true);
						}
					}
					else
					{
						MultiLevelProgressiveContainerController.OnProgressiveEffectActivated(qualifyingLevel, 0, Color.white, false);
					}
				}
			}
		}

		/// <summary>
		/// Each name serves both as an Animator bool parameter and as a state name: every other
		/// level's bool is cleared and the matching state is played directly.
		/// </summary>
		public void setProgressiveAnimatorLevel(string id)
		{
			foreach (string levelName in this.ProgressiveLevelNames)
			{
				if (levelName != id)
				{
					this.ProgressiveStateAnimator.SetBool(levelName, false);
				}
				else
				{
					this.ProgressiveStateAnimator.Play(levelName);
				}
			}
		}

		public void clearProgressiveAnimatorLevel()
		{
			foreach (string levelName in this.ProgressiveLevelNames)
			{
				this.ProgressiveStateAnimator.SetBool(levelName, false);
			}
		}

		public IEnumerator showMultiProgressiveContainer()
		{
			// The intro waits a fixed 1.2 seconds before clearing the Intro flag and evaluating
			// the level.
			yield return new WaitForSeconds(0.1f);
			this.ProgressiveStateAnimator.SetBool("Outro", false);
			this.ProgressiveStateAnimator.SetBool("Intro", true);
			yield return new WaitForSeconds(1.2f);
			this.ProgressiveStateAnimator.SetBool("Intro", false);
			if (this.firstEntry)
			{
				// firstEntry is cleared before evaluating, so the first evaluation already runs
				// the level, audio and flyout steps; later shows evaluate without flyouts.
				this.firstEntry = false;
				this.evaluateProgressiveState(true);
			}
			else
			{
				this.evaluateProgressiveState(false);
			}
			yield break;
		}

		public IEnumerator hideMultiProgressiveContainer()
		{
			// Before the first intro has finished, hiding does nothing.
			if (!this.firstEntry)
			{
				// Turns the reel effect off before the outro starts.
				MultiLevelProgressiveContainerController.OnProgressiveEffectActivated(0, 0, Color.white, false);
				yield return new WaitForSeconds(this.HidingWait);
				this.ProgressiveStateAnimator.SetBool("Intro", false);
				this.ProgressiveStateAnimator.SetBool("Outro", true);
				yield return new WaitForSeconds(1.2f);
				this.clearProgressiveAnimatorLevel();
				this.ProgressiveStateAnimator.SetBool("Outro", false);
			}
			yield break;
		}

		public void queueShowHide(MultiLevelProgressiveContainerController.eContainerState animationState)
		{
			if (this.nextState != animationState)
			{
				this.nextState = animationState;
				if (this.currentCoroutine == null)
				{
					base.StartCoroutine(this.playAnimationState());
				}
			}
		}

		public IEnumerator playAnimationState()
		{
			// Waits in 0.2 second steps while an earlier show or hide is still running.
			while (this.currentCoroutine != null)
			{
				yield return new WaitForSeconds(0.2f);
			}
			if (this.currentState != this.nextState)
			{
				// currentState is updated before the animation starts, so a repeated request for
				// the state that is already playing starts nothing.
				this.currentState = this.nextState;
				switch (this.nextState)
				{
				case MultiLevelProgressiveContainerController.eContainerState.eShow:
					this.currentCoroutine = base.StartCoroutine(this.showMultiProgressiveContainer());
					break;
				case MultiLevelProgressiveContainerController.eContainerState.eHide:
					this.currentCoroutine = base.StartCoroutine(this.hideMultiProgressiveContainer());
					break;
				}
			}
			if (this.currentCoroutine != null)
			{
				yield return this.currentCoroutine;
				this.currentCoroutine = null;
			}
			// Picks up a request made during the animation; for example, a hide queued while the
			// intro runs is stored only in nextState and is started here.
			if (this.nextState != this.currentState)
			{
				base.StartCoroutine(this.playAnimationState());
			}
			yield return null;
			yield break;
		}

		public override IEnumerator fadeAllWarningDialogs()
		{
			// While the fade is pending, this flag makes dismissAllWarningDialogs return without
			// hiding anything.
			this.dismissingDialog = true;
			yield return new WaitForSeconds(this.HidingWait);
			foreach (ProgressiveFlyout progressiveFlyout in this.flyoutConfiguration)
			{
				progressiveFlyout.Hide(false);
			}
			this.dismissingDialog = false;
			yield break;
		}

		public override void dismissAllWarningDialogs()
		{
			if (this.dismissingDialog)
			{
				return;
			}
			foreach (ProgressiveFlyout progressiveFlyout in this.flyoutConfiguration)
			{
				progressiveFlyout.Hide(true);
			}
		}

		public override void showContainer()
		{
			this.queueShowHide(MultiLevelProgressiveContainerController.eContainerState.eShow);
		}

		public override void hideContainer()
		{
			this.queueShowHide(MultiLevelProgressiveContainerController.eContainerState.eHide);
		}

		public IEnumerator createAndShowWinCelebration(long Amount, int Level)
		{
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/Dialogs/Meta/ProgressivePlatform/MultiProgressiveWinContainer", delegate(GameObject prefab)
			{
				// The instance is kept in WinCelebrationInst, so later wins reuse it through
				// showWinCelebration instead of loading the prefab again.
				this.WinCelebrationInst = UnityEngine.Object.Instantiate<GameObject>(prefab).GetComponent<MultiProgressiveWinCelebration>();
				if (this.WinCelebrationInst != null)
				{
					// Placed beside the container under the same parent, at that parent's local
					// origin.
					this.WinCelebrationInst.transform.parent = base.transform.parent;
					this.WinCelebrationInst.transform.localPosition = new Vector3(0f, 0f, 0f);
					this.WinCelebrationInst.gameObject.SetActive(true);
					this.WinCelebrationInst.initilize();
					if (this.WinCelebrationInst is MultiProgressiveWinCelebration)
					{
						(this.WinCelebrationInst as MultiProgressiveWinCelebration).showWinCelebrationWithLevel(Amount, Level);
					}
				}
				else
				{
					System.Diagnostics.Trace.TraceError("MultiLevelProgressiveContainerController.cs : Issue Creating Win Celebration (could not find component MultiProgressiveWinCelebration)");
				}
			}, false, false, false, true);
			yield break;
		}

		public override void showWinCelebration(long Amount, int Level)
		{
			if (this.WinCelebrationInst != null)
			{
				// On the reuse path the container is hidden before the celebration shows.
				this.hideContainer();
				if (this.WinCelebrationInst is MultiProgressiveWinCelebration)
				{
					(this.WinCelebrationInst as MultiProgressiveWinCelebration).showWinCelebrationWithLevel(Amount, Level);
				}
			}
			else
			{
				base.StartCoroutine(this.createAndShowWinCelebration(Amount, Level));
			}
		}

		public override void onWinCelebrationComplete()
		{
			// Unlocks the view and brings the container back, reversing onWinCelebrationStart.
			EventManager.OnUnlockView();
			this.showContainer();
		}

		public override void onWinCelebrationStart()
		{
			EventManager.OnLockView(true);
			this.hideContainer();
		}

		public override void setIsBetMaxEnabled(bool isEnabled)
		{
		}

		public override void hideWinCelebration()
		{
		}

		public override void playRemoteWinnerAnimation(string facebookId, long Amount)
		{
		}

		/// <summary>
		/// eNone is only the starting value; playAnimationState acts only on eShow and eHide.
		/// </summary>
		public enum eContainerState
		{
			eShow,
			eHide,
			eNone
		}
	}
}
