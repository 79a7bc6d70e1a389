/*
 * Drives a quest progress accumulator on a slot HUD: it picks a reel spot for the quest symbol
 * each spin, flies that symbol into a meter, advances milestone counts and runs a countdown
 * banner. Init builds and anchors the accumulator prefab, waits for the quest UI config and hands
 * off to InitWithQuest, which restores the saved accumulation and starts with the bar hidden. Each
 * spin, AddSymbolToReels records a location in the adapter's SymbolLocations; Accumulate then
 * plays ShowSymbolEffect, and each doober's completion callback starts RunAccumulatorAnimation,
 * which adds one symbol and, on reaching AccumulationTotal, resets for the next milestone or
 * finishes the quest. currentAccumulation, AccumulationTotal and milestoneProgress are shared by
 * these coroutines and mirrored to the adapter's CurrentQuestAccumulation. Update refreshes the
 * timer banner text and visibility every frame once a quest and timer text exist.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using DorveRo.Segmentation;
using DorveRo.Analytics;
using DorveRo.Utilities;

namespace GameEngine2.Strategies
{
	/// <summary>
	/// Quest-specific accumulator built on BaseAccumulatorStrategy. Child objects are found by
	/// fixed paths, so the accumulator prefab's hierarchy must match
	/// SetAccumulatorObjectReferences.
	/// </summary>
	public class QuestAccumulatorStrategy : BaseAccumulatorStrategy
	{
		#region specific references to loaded gameobjects

		protected GameObject progressIndicatorIconObject;
		protected GameObject progressIndicatorObject;
		protected GameObject timerBannerObject;
		protected GameObject symbolFlyEffectPrefab;
		protected GameObject burstEffectPrefab;
		protected GameObject meterEffectPrefab;

		/// <summary>
		/// Local position the progress bar slides to when shown. Init sets it to the closed
		/// position plus OpenProgressPositionOffset.
		/// </summary>
		protected Vector3 openProgressPosition;
		/// <summary>
		/// Default shift from the closed position to the open one. With the default, a bar resting
		/// at x = 0 opens at x = 380.
		/// </summary>
		protected Vector3 openProgressPositionOffset = new Vector3(380f,0f,0f);
		/// <summary>
		/// Local position the bar starts at and returns to in HideBar. Init captures it from the
		/// bar's position before anything moves the bar.
		/// </summary>
		protected Vector3 closedProgressPosition;

		public Vector3 OpenProgressPositionOffset { get { return openProgressPositionOffset; } set { openProgressPositionOffset = value; } }

		protected ProgressBarController progressBarController;
		protected CustomUIObjectController accumulationSymbolController;

		/// <summary>
		/// Count of whole flash-frequency intervals left on the quest timer, as of the last check.
		/// UpdateTimerBannerVisiblity flashes the banner whenever the fresh count drops below it.
		/// </summary>
		protected int lastTimerIntervalsRemaining;

		protected tk2dTextMesh timerText;

		/// <summary>
		/// Played on every milestone change unless the caller turns the sound off; unlike the reset
		/// and animation sounds, an empty name is not filtered out here.
		/// </summary>
		protected string milestoneSoundName = "SFX_quest_milestone_change";
		/// <summary>
		/// Default symbol-collected sound, used when the current milestone config has no
		/// SymbolCollectedSound.
		/// </summary>
		protected string introSparkleSoundName = "SFX_ui_intro_sparkle";
		/// <summary>
		/// An empty string turns this sound off in ResetAccumulator.
		/// </summary>
		protected string accumulationResetSoundName = "SFX_reels_anticipation";
		/// <summary>
		/// An empty string turns this sound off in AnimateAccumulator.
		/// </summary>
		protected string accumulationAnimationSoundName = "SFX_ui_clickping_03";
		#endregion

		#region generic data that could be passed from anywhere to tweak behavior of any quest

		/// <summary>
		/// Zero-based index of the milestone now being filled. It starts from
		/// QuestProgress.CompletedMilestones, and the on-screen goal number is this value plus one.
		/// </summary>
		protected int milestoneProgress = 0;
		/// <summary>
		/// When true, the timer banner shows QUEST COMPLETE whatever the time left.
		/// </summary>
		protected bool questCompleted = false;
		protected bool animationRunning = false;

		//yes, I really wanted to have editable access to these from editor, so they are creation strategies that can be built in core. 
		//Encapsulating them in this quest strategy controller for clarity in variables names, etc. 
		protected ReelSetStrategy reelSetStrategy;
		public ReelSetStrategy ReelSetStrategy { get { return reelSetStrategy; } set { reelSetStrategy = value; } }

		protected AQuestAdapterStrategy questAdapter;
		public AQuestAdapterStrategy QuestAdapter { get { return questAdapter; } set { questAdapter = value; } }

		protected AQuestDooberStrategy questDoober;
		public AQuestDooberStrategy QuestDoober { get { return questDoober; } set { questDoober = value; } }

		protected Quest currentQuest;

		public string MilestoneSoundName 
		{
			get { return milestoneSoundName; } set { milestoneSoundName = value; } 
		}

		public string IntroSparkleSoundName 
		{
			get { return introSparkleSoundName; } set { introSparkleSoundName = value; }
		}
		
		public string AccumulationResetSoundName 
		{
			get { return accumulationResetSoundName; } set { accumulationResetSoundName = value; }
		}
		
		public string AccumulationAnimationSoundName 
		{
			get { return accumulationAnimationSoundName; } set { accumulationAnimationSoundName = value; }
		}

		#endregion

		/// <summary>
		/// Stores where this spin's quest symbol should appear. The adapter's SymbolLocations is
		/// cleared first, so it never holds more than one entry, and it stays empty when no quest
		/// is active, a non-repeatable quest is done, or nothing was collected.
		/// </summary>
		public void AddSymbolToReels()
		{
			if(!QuestAdapter.CurrentQuestActive())  //don't put a symbol on the reels if we don't have a quest
			{
				return;
			}

			QuestAdapter.SymbolLocations.Clear();


			Quest quest = QuestAdapter.CurrentQuest();
			
			bool repeatable = quest != null ? quest.isRepeatable : false;
			bool nonRepeatableAndCompleted = quest != null ? quest.SymbolAccumulator.HasCompletedQuest() : false;
			
			if (!repeatable && nonRepeatableAndCompleted)
			{
				return;
			}

			int symbolsCollectedThisSpin = QuestAdapter.CurrentQuest().SymbolAccumulator.SymbolsCollectedThisSpin;

			if(symbolsCollectedThisSpin <= 0)
			{
				return;
			}


			// The integer Random.Range excludes its maximum, so this picks a reel index from 0 to
			// Count - 2.
			int reelIndex = UnityEngine.Random.Range(0, ReelSetStrategy.SlotReelStrategies.Count-1);
			int maxSymbolCountforReel = ReelSetStrategy.SlotReelStrategies[reelIndex].SlotSymbolStrategies.Count-3; //subtract 3, because we don't want it going on at the bottom of the reel.
			// Picks a row from 0 to Count - 4. With 6 symbols on the reel the maximum is 3, so
			// rows 0, 1 or 2 can be chosen.
			int symbolPositionIndex = UnityEngine.Random.Range(0, maxSymbolCountforReel);
			// One definition carries the whole spin's count; ProcessQueuedSymbolEffect later flies
			// that many symbols out of this single spot.
			QuestAdapter.SymbolLocations.Add(new SubSymbolDefinition(reelIndex,symbolPositionIndex,symbolsCollectedThisSpin));
		}

		/// <summary>
		/// Empties the stored reel locations so a spin's symbol is not replayed. A null list is
		/// skipped.
		/// </summary>
		public void ClearLocations()
		{
			if(QuestAdapter.SymbolLocations != null)
			{
				QuestAdapter.SymbolLocations.Clear();
			}
		}

		#region BaseAccumulatorStrategy methods
		/// <summary>
		/// Runs in a fixed order: build the prefab, run the base init, wait for the UI config, load
		/// the effect prefabs, record the bar positions, then place the symbol and apply quest
		/// values. It exits early when the HUD has no QUESTS item, when there is no active quest,
		/// or when a non-repeatable quest is already complete.
		/// </summary>
		public override IEnumerator Init()
		{
			//only init accumulator if the mpf is on (it always is on, because auto spins is up there, but loaded this way to be safe.)
			GenericView currentHUDView = ViewManager.GetInstance().GetMainController().GetSubview() as GenericView;
			if (!currentHUDView.visibleHUDItems.Contains("QUESTS"))
			{
				yield break;
			}

			//don't show symbols if the quest doesn't exist.
			currentQuest = QuestAdapter.CurrentQuest();
			bool questExistsAndActive = currentQuest != null && QuestAdapter.CurrentQuestActive();
			bool singleSymbolQuestAndComplete = questExistsAndActive && !currentQuest.isRepeatable && currentQuest.IsQuestComplete();
			if (!questExistsAndActive || singleSymbolQuestAndComplete)
			{
				System.Diagnostics.Trace.TraceWarning("[QuestAccumulatorStrategy] Init: No Quest Avaliable.");
				yield break;
			}

			//create a new instance of the accumulator
			yield return StartCoroutine(BuildAndAnchorQuestAccumulator());

			//get inherited stuff.
			yield return StartCoroutine( base.Init () );


			// Zeroes the counters before the config wait; InitWithQuest later restores them from
			// the adapter and the quest progress.
			AccumulationTotal = 0;
			currentAccumulation = 0;

			// Time spent waiting for the UI config. It counts unscaled time, so a changed time
			// scale does not stretch the 5 second limit.
			float seconds = 0f;

			while(currentQuest.UIConfig == null){
				//the ui config isn't loaded yet. Hold on.
				seconds += Time.unscaledDeltaTime;
				// After about 5 seconds without a config, Init stops here. The effect prefabs, bar
				// positions and quest values are then never set up.
				if(seconds > 5f)
				{
					//it's taking too long to load the ui config. Most commonly happens in app if you log out before the quest has loaded in via the startup menu.
					yield break;
				}

				yield return null;
			}

			//symbol effects have been moved to questMilestoneConfig, but if for some reason there is no prefab there, we load the defaults from the main bundle.
			symbolFlyEffectPrefab = currentQuest.UIConfig.MilestoneConfig[currentQuest.QuestProgress.CurrentMilestone()].SymbolFlyEffect;
			burstEffectPrefab = currentQuest.UIConfig.MilestoneConfig[currentQuest.QuestProgress.CurrentMilestone()].BurstEffect;
			// Falls back to the default fly effect in the main bundle when the milestone config
			// has none.
			if (symbolFlyEffectPrefab == null)
			{
				yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
					"main", "InsertSymbol/symbolEffect", 
					delegate(GameObject prefab)
					{
						symbolFlyEffectPrefab = prefab;
					}, false, false, false, true);
			}
			// Falls back to the default burst effect in the main bundle in the same way.
			if (burstEffectPrefab == null)
			{
				yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
					"main", "InsertSymbol/symbolburstEffect", 
					delegate(GameObject prefab)
					{
						burstEffectPrefab = prefab;
					}, false, false, false, true);
			}
			
			// Both positions come from the bar's current spot, so this must run before any tween
			// moves the bar. The open position is that spot plus the offset.
			openProgressPosition = progressBarController.transform.localPosition + OpenProgressPositionOffset;
			closedProgressPosition = progressBarController.transform.localPosition;

			progressBarController.transform.localPosition = closedProgressPosition;

			// Placed after the config wait, because the symbol location depends on the quest's
			// SymbolAccumulator.
			AddSymbolToReels();

			InitWithQuest();
		}

		/// <summary>
		/// Shows the goal text, waits a frame, plays the reset sound if one is named, then tweens
		/// the indicator and the meter back to zero over 0.75 seconds. Both tweens run together,
		/// but only the meter tween is awaited.
		/// </summary>
		protected override IEnumerator ResetAccumulator()
		{
			// setup animation (set meter back to zero, wait)
			int goalNumber = milestoneProgress+1;
			SetDescriptionText("Goal " + goalNumber.ToString() + ": " + currentAccumulation + " of " + AccumulationTotal);

			yield return null;
			
			
			if (AccumulationResetSoundName != string.Empty)
			{
				var eventData = new SoundEventData();
				eventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
				eventData.SoundName = AccumulationResetSoundName;
				
				GE2GameManager.GetInstance().Events.DispatchEvent(GameEvents.CoreEvents.SOUND_EVENT, eventData);
			}
			StartCoroutine(TweenIndicatorPosition(0f, 0.75f));
			yield return StartCoroutine(progressBarController.TweenMeterProgress(0f, 0.75f));
		}

		/// <summary>
		/// Opens the bar unless it is already open, moving or locked. In those cases it only waits
		/// for any transition to finish and then returns, leaving the current state as it is.
		/// </summary>
		protected override IEnumerator ShowBar()
		{
			//this if statement checks to see if we can open.
			yield return null;
			if(barIsOpen || barInTransition || barLocked)
			{
				//there's some other state we don't want to ruin by opening the bar. 
				while(barInTransition)
				{
					yield return null; //wait for any transitions to resolve and then exit without doing anything else
				}
				yield break;
			}

			// The slide and the alpha fade start together and both use TransitionTime. Base
			// ShowBar then runs for the shared state.
			if(progressBarController != null && progressBarController.gameObject != null)
			{
				//yes, we can animate open!
				ToggleBarEffects(true);

				//slide the meter back open
				progressBarController.gameObject.transform.localPositionTo(
					TransitionTime, openProgressPosition, false);
				//make it visible
				progressBarController.TweenProgressBarAlpha(1f, TransitionTime);

				//and show the progress indicator
				progressIndicatorObject.SetActive(true);

				yield return StartCoroutine (base.ShowBar ());
			}
		}

		/// <summary>
		/// Slides the bar back to the closed position and fades it out in 60% of TransitionTime, so
		/// it is invisible before the slide ends. barIsOpen is cleared only when the bar controller
		/// exists.
		/// </summary>
		protected override void HideBar()
		{
			if( progressBarController != null && progressBarController.gameObject != null )
			{
				progressBarController.gameObject.transform.localPositionTo(TransitionTime, closedProgressPosition, false);
				progressBarController.TweenProgressBarAlpha(0f, TransitionTime * 0.6f);

				progressIndicatorObject.SetActive(false);

				ToggleBarEffects(false);

				base.HideBar();

				barIsOpen = false;
			}
		}

		#endregion

		#region visual component assignments
		/// <summary>
		/// Looks up every child the accumulator uses by its path under the built prefab. A renamed
		/// or missing child makes the Find or GetComponent call return null.
		/// </summary>
		protected override void SetAccumulatorObjectReferences()
		{
			//progress bar 'meter'
			progressBarController =  accumulatorObject.transform.FindChild(
				"AccumulatorArm/ProgressBar").GetComponent<ProgressBarController>();
			progressIndicatorIconObject = accumulatorObject.transform.FindChild(
				"AccumulatorArm/ProgressBar/ProgressIndicator/Symbol-CustomUISprite/Symbol").gameObject;
			progressIndicatorObject = accumulatorObject.transform.FindChild(
				"AccumulatorArm/ProgressBar/ProgressIndicator").gameObject;

			accumulationSymbolController = accumulatorObject.transform.FindChild("AccumRoundel/Symbol-CustomUISprite/Symbol").GetComponent<CustomUIObjectController>();
			
			timerBannerObject 	= accumulatorObject.transform.FindChild("Timer").gameObject;
			timerText 			= accumulatorObject.transform.Find("Timer/Body/Text/TimerText").GetComponent<tk2dTextMesh>();

			// Adds three particle systems (bubbles, glow, pulse) to the effects list for
			// ToggleBarEffects to switch.
			effects.Add(accumulatorObject.transform.Find(
				"AccumulatorArm/ProgressBar/Bubbles").GetComponent<ParticleSystem>());
			effects.Add(accumulatorObject.transform.Find(
				"AccumulatorArm/ProgressBar/ProgressIndicator/Glow").GetComponent<ParticleSystem>());
			effects.Add(accumulatorObject.transform.Find(
				"AccumulatorArm/ProgressBar/ProgressIndicator/Pulse").GetComponent<ParticleSystem>());
			
			roundelObject = accumulatorObject.transform.Find("AccumRoundel").gameObject;
			
			barObject			= accumulatorObject.transform.Find("AccumulatorArm").gameObject;
			barFillObject		= accumulatorObject.transform.Find("AccumulatorArm/Background/ArmFill").gameObject;
			barShadowObject 	= accumulatorObject.transform.Find("AccumulatorArm/Background/Shadow").gameObject;
			
			barCountFillObject 	= accumulatorObject.transform.Find("AccumulatorArm/Background").gameObject;

			meterObject = accumulatorObject.transform.Find("AccumulatorArm/MilestoneMeter").gameObject;
			meterFillObject = accumulatorObject.transform.Find("AccumulatorArm/MilestoneMeter/MeterFill").gameObject;
			meterWedgeObject = meterFillObject.GetComponent<WheelWedge>();
			
			descriptionTextObject = accumulatorObject.transform.Find("AccumulatorArm/MilestoneIndicatorText").gameObject;
		}
		#endregion

		/// <summary>
		/// Ignored while the accumulator is locked. Otherwise it closes an open bar that is not
		/// mid-transition and opens the quest progress dialog.
		/// </summary>
		protected override void HandleAccumulatorPressed(BaseButton button)
		{
			if( accumulatorLocked )
			{
				return;
			}
			
			if( barIsOpen && !barInTransition)
			{
				HideBar();
			}

			QuestAdapter.ShowProgressDialog(string.Empty);
		}

		#region methods unique to this controller
		/// <summary>
		/// Builds the accumulator from BundleName and AccumulatorAssetPath and anchors it on the
		/// overlay layer. Enum.Parse throws when AnchorLocation is not a NinePointAnchor.Location
		/// name.
		/// </summary>
		protected IEnumerator BuildAndAnchorQuestAccumulator()
		{
			yield return GameObjectUtilities.BuildAndAnchorGameObject(
				BundleName,
				AccumulatorAssetPath,
				delegate(GameObject prefab)
				{
					if(prefab != null)
					{
						accumulatorObject = prefab;
						// Removes the BaseQuestAccumulator component from the built instance, so
						// this strategy alone drives it. The object is queued in objectsToClear.
						GameObject.Destroy(accumulatorObject.gameObject.GetComponent<BaseQuestAccumulator>());
						objectsToClear.Add(accumulatorObject);
					}
				},
				(NinePointAnchor.Location) Enum.Parse(typeof(NinePointAnchor.Location), AttachToAnchorStrategy.AnchorLocation),
				new Vector3(AttachToAnchorStrategy.Offset.x, AttachToAnchorStrategy.Offset.y, -150f), //slide it back a little so that it's under the walk.
				GameObjectUtilities.LAYER.OVERLAY);
		}

		/// <summary>
		/// Changes the roundel and progress-indicator symbols to a milestone's art. Passing -1
		/// means the quest's current milestone.
		/// </summary>
		protected IEnumerator SetupAccumulatorForNewMilestone(bool showTransition = true, int milestone = -1, bool playTransitionSound = true)
		{
			if(milestone == -1){
				milestone = currentQuest.QuestProgress.CurrentMilestone();
			}
			UpdateForNextMilestone(milestone);

			if (playTransitionSound)
			{
				//play new quest sound.
				var eventData = new SoundEventData();
				eventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
				eventData.SoundName = MilestoneSoundName;

				GE2GameManager.GetInstance().Events.DispatchEvent(GameEvents.CoreEvents.SOUND_EVENT, eventData);
			}

			yield return null;

			// Hides the roundel symbol while the transition plays, so the old art never shows
			// under the effect.
			accumulationSymbolController.gameObject.SetActive(false);
			GameObject transitionPrefab = QuestAdapter.GetMilestoneTransitionPrefab();
			// Three copies of the transition prefab go up-left, up-right and below the symbol at a
			// 15-unit offset, 0.05 seconds apart, and are destroyed after 1 second. The whole
			// transition lasts about 1.1 seconds.
			if(transitionPrefab != null && showTransition)
			{
				//spawn 3 effects.
				//upper left
				GameObject transitionEffectUpperLeft = GameObject.Instantiate<GameObject>(transitionPrefab);
				transitionEffectUpperLeft.transform.position = new Vector3(accumulationSymbolController.transform.position.x+15, 
				                                                  accumulationSymbolController.transform.position.y+15, 
				                                                  accumulationSymbolController.transform.position.z);
				yield return new WaitForSeconds(.05f);
				
				//upper right
				GameObject transitionEffectUpperRight = GameObject.Instantiate<GameObject>(transitionPrefab);
				transitionEffectUpperRight.transform.position = new Vector3(accumulationSymbolController.transform.position.x-15, 
				                                                  accumulationSymbolController.transform.position.y+15, 
				                                                  accumulationSymbolController.transform.position.z);
				yield return new WaitForSeconds(.05f);
				
				//bottom
				GameObject transitionEffectBottom = GameObject.Instantiate<GameObject>(transitionPrefab);
				transitionEffectBottom.transform.position = new Vector3(accumulationSymbolController.transform.position.x, 
				                                                  accumulationSymbolController.transform.position.y-15, 
				                                                  accumulationSymbolController.transform.position.z);
				
				yield return new WaitForSeconds(1f);
				GameObject.Destroy(transitionEffectUpperLeft);
				GameObject.Destroy(transitionEffectUpperRight);
				GameObject.Destroy(transitionEffectBottom);
			}
			accumulationSymbolController.gameObject.SetActive(true);
			


			// The symbols change only after any transition has finished, so the new art appears as
			// the effect clears.
			CustomUIObjectController progressCntrl = progressIndicatorIconObject.GetComponent<CustomUIObjectController>();
			progressCntrl.SetupController(currentQuest.UIConfig.MilestoneConfig[milestone].MPFSymbol, "main", string.Empty);
			accumulationSymbolController.SetupController(currentQuest.UIConfig.MilestoneConfig[milestone].AccumulatorSymbol, "main", string.Empty);
		}
		
		/// <summary>
		/// Moves the meter on to the next milestone. It runs after milestoneProgress has been
		/// incremented, so milestoneProgress indexes the new milestone's config.
		/// </summary>
		protected IEnumerator ResetForNewMilestone()
		{
			QuestAdapter.ResetForNewMilestone = true;
			
			// Waits for queued global events, such as the completion dialog, to clear before the
			// meter is reset.
			yield return GlobalEventManager.GetInstance().WaitForQueueToEmpty();

			SingleSymbolQuestProgress symbolProgress = currentQuest.QuestProgress as SingleSymbolQuestProgress;

			// Loads the new milestone's target, and zeroes the count locally and in the adapter so
			// the extra symbols do not roll over.
			AccumulationTotal = symbolProgress.CurrentMilestoneSymbolTotal();
			currentAccumulation = 0;
			QuestAdapter.CurrentQuestAccumulation = currentAccumulation;

			//reset egg icon
			StartCoroutine( SetupAccumulatorForNewMilestone(currentQuest.UIConfig.MilestoneConfig[milestoneProgress].ShowMilestoneTransition) );

			if(currentQuest.UIConfig.MilestoneConfig[milestoneProgress].ShowMilestoneTransition)
			{
				yield return new WaitForSeconds(1f);
			}

			// The meter fill and the indicator reset run next to each other; only ResetAccumulator
			// is awaited.
			StartCoroutine( SetMeterFillToAmount(0f) );

			yield return StartCoroutine( ResetAccumulator() );
			yield return new WaitForSeconds(1f);
			HideBar();

			animationRunning = false;
		}

		/// <summary>
		/// Chooses the fly and burst effect prefabs for a milestone. A missing config, or a
		/// milestone outside the config array, leaves the current prefabs as they are, and so does
		/// a null effect in the config.
		/// </summary>
		protected void UpdateForNextMilestone(int milestone, string key = "")
		{
			if(milestone == -1)
			{
				milestone = currentQuest.QuestProgress.CurrentMilestone();
			}

			if(currentQuest != null && currentQuest.UIConfig != null && milestone < currentQuest.UIConfig.MilestoneConfig.Length)
			{
				QuestMilestoneConfig questConfig = currentQuest.UIConfig.MilestoneConfig[milestone];

				if(questConfig != null)
				{
					
					GameObject symbolEffect = questConfig.SymbolFlyEffect;
					GameObject burstEffect = questConfig.BurstEffect;
					symbolFlyEffectPrefab = symbolEffect != null ? symbolEffect : symbolFlyEffectPrefab; 
					burstEffectPrefab = burstEffect != null ? burstEffect : burstEffectPrefab;
				}
			}

		}

		//gets the values from the currentQuest
		protected void InitWithQuest()
		{
			// Loaded in the background with a callback, so meterEffectPrefab can still be null
			// when the first milestone completes; RunAccumulatorAnimation checks for that.
			AssetBundleManager.GetAssetFromBundle<GameObject>(
				BundleName, 
					AccumulatorEffectPath, 
					delegate(GameObject prefab)
					{
						meterEffectPrefab = prefab;
					},true,false,false,true);
					
			//if we don't set the accumulation current total properly, we could roll over into a different milestone than we originally started at. 
			currentAccumulation = QuestAdapter.CurrentQuestAccumulation;
			SingleSymbolQuestProgress symbolProgress = currentQuest.QuestProgress as SingleSymbolQuestProgress;
			AccumulationTotal = symbolProgress.CurrentMilestoneSymbolTotal();
			
			
			// Colours the frame, meter, roundel and fills before the symbols and meter values are
			// applied.
			SetupAccumulatorWithQuestConfig(currentQuest.UIConfig);

			milestoneProgress = currentQuest.QuestProgress.CompletedMilestones;
			
			questCompleted = currentQuest.IsQuestComplete(); 
									
			// No transition or sound on init, because the milestone is not changing.
			StartCoroutine( SetupAccumulatorForNewMilestone(showTransition:false, playTransitionSound:false) );
			
			// setup animation (set values immediately, not over time)
			SetMeterFillAmount(currentQuest.QuestProgress.CurrentMilestoneProgress());
			SetProgressMeterAndIndicator();
			
			// Integer division gives whole intervals left. With 3700 seconds left and a frequency
			// of 600, this stores 6.
			lastTimerIntervalsRemaining = (int) QuestAdapter.CurrentQuestTimeLeft().TotalSeconds / currentQuest.UIConfig.AccumulatorConfig.AccumulatorQuestTimerFlashFrequency;

			// Starts with the text, bar, indicator, timer banner and effects all hidden; ShowBar
			// brings them in when a symbol is collected.
			SetTextAlpha(descriptionTextObject.GetComponent<tk2dTextMesh>(), 0f);
			progressBarController.SetProgressBarAlpha(0f);
			progressIndicatorObject.SetActive(false);
			SetTimerBannerAlpha(0f);
			
			ToggleBarEffects(false);
		}

		/// <summary>
		/// Colours the meter, arm frame, roundel and roundel crescent with the frame colour, the
		/// arm fill with the fill colour, and the roundel background with the circle colour. Each
		/// comes from the config's AccumulatorConfig.
		/// </summary>
		protected void SetupAccumulatorWithQuestConfig(QuestUIConfig config)
		{
			//meter
			CustomUIObjectController cuio;
			cuio = meterObject.GetComponent<CustomUIObjectController>();
			cuio.SetupController(config.AccumulatorConfig.AccumulatorFrameColor, "main", string.Empty);

			//frame
			cuio = barObject.GetComponent<CustomUIObjectController>();
			cuio.SetupController(config.AccumulatorConfig.AccumulatorFrameColor, "main", string.Empty);

			//roundel
			cuio = roundelObject.GetComponent<CustomUIObjectController>();
			cuio.SetupController(config.AccumulatorConfig.AccumulatorFrameColor, "main", string.Empty);
			cuio = accumulatorObject.transform.Find("AccumRoundel/RoundelCrescent").GetComponent<CustomUIObjectController>();
			cuio.SetupController(config.AccumulatorConfig.AccumulatorFrameColor, "main", string.Empty);

			//frame fill color
			cuio = barFillObject.GetComponent<CustomUIObjectController>();
			cuio.SetupController(config.AccumulatorConfig.AccumulatorArmFillColor, "main", string.Empty);

			cuio = accumulatorObject.transform.Find("AccumRoundel/Background").GetComponent<CustomUIObjectController>();
			cuio.SetupController(config.AccumulatorConfig.AccumulatorCircleBGColor, "main", string.Empty);

		}

		/// <summary>
		/// Sets the timer banner's opacity at once. The text uses the material's _Alpha property
		/// when the shader has one and the text mesh alpha otherwise; the background and pointer
		/// sprites keep their RGB and take only the new alpha.
		/// </summary>
		protected void SetTimerBannerAlpha(float alpha)
		{
			GameObject timerTextGameObject = timerText.gameObject;
			bool timerTextGameObjectAndRendererExist = timerTextGameObject != null && timerTextGameObject.GetComponent<Renderer>() != null;
			Renderer timerTextGameObjectRenderer = timerTextGameObjectAndRendererExist ? timerTextGameObject.GetComponent<Renderer>() : null;
			bool timerTextGORendererAndMaterialExist = timerTextGameObjectAndRendererExist && timerTextGameObjectRenderer.material != null;
			Material timerTextGORMaterial = timerTextGORendererAndMaterialExist ? timerTextGameObjectRenderer.material : null;
			if (timerTextGORMaterial != null && timerTextGORMaterial.HasProperty("_Alpha"))
			{
				timerTextGORMaterial.SetFloat("_Alpha", alpha);
			}
			else
			{
				timerText.SetTextAlpha(alpha);
			}
			
			tk2dBaseSprite sprite = accumulatorObject.transform.Find("Timer/Body/Background").GetComponent<tk2dBaseSprite>();
			sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alpha);
			
			sprite = accumulatorObject.transform.Find("Timer/Body/Pointer").GetComponent<tk2dSprite>();
			sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alpha);
		}

		/// <summary>
		/// Counts as visible only when the background alpha is exactly 1, so a banner in the middle
		/// of a fade reads as hidden.
		/// </summary>
		protected bool IsTimerBannerVisible()
		{
			//check if banner is visible at all
			tk2dBaseSprite background = accumulatorObject.transform.Find("Timer/Body/Background").GetComponent<tk2dBaseSprite>();
			bool visible = ( background.color.a == 1.0f );
			return visible;
		}

		/// <summary>
		/// Run every frame from Update. It does nothing until the quest and its UI config exist.
		/// </summary>
		protected void UpdateTimerBannerVisiblity()
		{
			//the quest's time left counts down in intervals of the configured flash frequency. 
			//Every time we pass a new interval we flash the banner once.
			//When the time left goes below the configured threshold, show the banner and leave it on. 
			TimeSpan q = QuestAdapter.CurrentQuestTimeLeft();
	 		
			bool forceThisUpdate = false;

			if(currentQuest != null && currentQuest.UIConfig != null)
			{
				// With a frequency of 600, 3601 seconds gives 6 and 3599 gives 5. The drop from 6
				// to 5 sets forceThisUpdate, so one flash plays on each crossing.
				int currentInterval = (int) QuestAdapter.CurrentQuestTimeLeft().TotalSeconds/currentQuest.UIConfig.AccumulatorConfig.AccumulatorQuestTimerFlashFrequency;
				if (currentInterval < lastTimerIntervalsRemaining)
				{
					forceThisUpdate = true;
				}
				lastTimerIntervalsRemaining = currentInterval;

				//check if the QUEST is active at all (otherwise we just want to fade the timer away)
				if (QuestAdapter.CurrentQuestActive())
				{
					//when the quest timer banner passes an interval, make it flash to let the user know time is passing.

					if ( q.TotalSeconds <= currentQuest.UIConfig.AccumulatorConfig.AccumulatorQuestTimerShowThreshold )
					{
						SetTimerBannerAlpha(1.0f);
					}
					else
					if (forceThisUpdate)
					{
						SetTimerBannerAlpha(1.0f);
						StartCoroutine(TweenTimerBannerAlpha(0.0f, currentQuest.UIConfig.AccumulatorConfig.AccumulatorQuestTimerFlashLength));

					}
				}
				else
				{
					//quest is NOT ACTIVE (outside of window or repeating quest after X hours), but we just beat the last milestone, so leave the banner around for a while.
					TimeSpan TimeSinceEnd = (DateTime.UtcNow + QuestAdapter.QuestServerTime()) - currentQuest.EndDate;

					//after the configured time, fade away the quest completion timer.
					if (TimeSinceEnd.TotalSeconds > currentQuest.UIConfig.AccumulatorConfig.AccumulatorQuestTimerShowAfterOver && IsTimerBannerVisible())
					{
						StartCoroutine(TweenTimerBannerAlpha(0.0f, currentQuest.UIConfig.AccumulatorConfig.AccumulatorQuestTimerFlashLength));
					}
					
					//check for age of the quest, since if it's a repeating quest where the time limit has expired, we want to just fade out the timer after a while to prevent visual clutter. 
					if (TimeSinceEnd.TotalSeconds > currentQuest.UIConfig.AccumulatorConfig.AccumulatorQuestTimerRemove - 15 && IsTimerBannerVisible())
					{
						StartCoroutine(TweenTimerBannerAlpha(0.0f, currentQuest.UIConfig.AccumulatorConfig.AccumulatorQuestTimerFlashLength));
					}
				}
			}
		}


		//just puts the time left string in the timer banner
		protected void UpdateTimerBannerText()
		{
			//if we've completed the quest, display quest complete.
			if(questCompleted)
			{
				timerText.SetText("QUEST\nCOMPLETE");
			}
			else
			if (QuestAdapter.CurrentQuestActive())
			{
				timerText.SetText("ENDS IN:\n" + QuestAdapter.CurrentQuestTimeLeftString());
			}
			else
			{
				timerText.SetText("QUEST\nEXPIRED");
			}
		}

		//sets the progress bar and indicator. 
		protected void SetProgressMeterAndIndicator()
		{
			float newPercentage = (currentAccumulation / (float)AccumulationTotal);
			progressBarController.SetProgressMeter(newPercentage);
			progressIndicatorObject.transform.localPosition = new Vector3(newPercentage * progressBarController.MeterPixelWidth, 0f, -1f);

			// With milestoneProgress 1, 3 collected and a total of 10, this reads "Goal 2: 3 of
			// 10".
			SetDescriptionText("Goal "+ (milestoneProgress+1).ToString() + ": " + currentAccumulation + " of " + AccumulationTotal);
		}

		/// <summary>
		/// Adds two suppression-queue actions, both with the value 500: one shows the completion
		/// dialog, the other plays the completion effects. It then adds a 0.5 second delay to the
		/// queue.
		/// </summary>
		protected void PrepareCompletionDialog(int completedMilestoneIndex)
		{
			// trigger dialog if it is a quest milestone
			GlobalEventManager.GetInstance().AddToSuppresionQueue(delegate
			                                                      {
				currentQuest.ShowCompletionDialog(completedMilestoneIndex);
	            // Any nonzero AutoSpinsRemaining counts as auto spins running, and the dialog is
	            // then dismissed automatically.
	            bool autoSpinsRunning = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<int>("AutoSpinsRemaining", 0) != 0;
				if (autoSpinsRunning == true)
				{
					StartCoroutine(QuestAdapter.AutoDismissDialog(currentQuest));
				}

			}, 500);

			// start quest completed effects
			GlobalEventManager.GetInstance().AddToSuppresionQueue(delegate
			                                                      {
				// With 3 milestones, index 0 or 1 takes the milestone path and index 2 takes the
				// quest-complete path.
				if(currentQuest.QuestMilestones.Count - 1 > completedMilestoneIndex)
				{
					QuestAdapter.PlayQuestMilestoneCompleteEffect(completedMilestoneIndex);
					StartCoroutine(ResetForNewMilestone());
					// Zeroed after ResetForNewMilestone has started, so the adapter does not carry
					// the finished milestone's count forward.
					QuestAdapter.CurrentQuestAccumulation = 0;
				}
				else
				{
					QuestAdapter.PlayQuestCompleteEffect(completedMilestoneIndex);
					if(currentQuest.isRepeatable)
					{
						//reset to intro state.
						ResetAccumulatorToQuestStart();
						// A repeatable quest resets its display, the quest and its progress, so it
						// begins again at milestone 0.
						currentQuest.ResetQuest();
						currentQuest.QuestProgress.ResetProgress();
					}
				}

				GlobalEventManager.GetInstance().CheckSupressQueue();
				                                              
			}, 500);
			
			// hold event queue for bit
			GlobalEventManager.GetInstance().AddDelayToQueue(0.5f, 500);
		}

		/// <summary>
		/// Puts the display back to milestone 0 with nothing collected and everything hidden. The
		/// first quest milestone must be a SingleSymbolQuestMilestone, or the cast throws
		/// InvalidCastException.
		/// </summary>
		protected void ResetAccumulatorToQuestStart()
		{
			if(currentQuest == null)
				return;
			
			//reset symbols collected so the count doesn't rollover into the next milestone. 
			currentAccumulation = 0;
			QuestAdapter.CurrentQuestAccumulation = currentAccumulation;
			
			AccumulationTotal = ((SingleSymbolQuestMilestone)currentQuest.QuestMilestones[0]).GoalTarget;
			
			milestoneProgress = 0;
			questCompleted = false;
			
			//Quest values:
			StartCoroutine(SetMeterFillToAmount(0f));
			StartCoroutine(SetupAccumulatorForNewMilestone(showTransition: false, milestone:0, playTransitionSound: false));
			SetProgressMeterAndIndicator();
			
			//Accumulator "State":
			lastTimerIntervalsRemaining = (int) QuestAdapter.CurrentQuestTimeLeft().TotalSeconds/currentQuest.UIConfig.AccumulatorConfig.AccumulatorQuestTimerFlashFrequency;

			AlphaToValue(descriptionTextObject.GetComponent<tk2dTextMesh>(), 0f, 0f, 0f);
			progressBarController.SetProgressBarAlpha(0f);
			
			progressIndicatorObject.SetActive(false);
			SetTimerBannerAlpha(0f);
			
			ToggleBarEffects(false);
		}

		/// <summary>
		/// Holds for 80% of the time and then fades over the last 20%. With a time of 2 seconds, it
		/// holds for 1.6 seconds and fades for 0.4.
		/// </summary>
		protected IEnumerator TweenTimerBannerAlpha(float alpha, float time)
		{
			yield return new WaitForSeconds(time * 0.8f);

			// Uses the shader-based tween when the material has an _Alpha property, as
			// SetTimerBannerAlpha does.
			if(timerText.gameObject.GetComponent<Renderer>().material.HasProperty("_Alpha"))
			{
				StartCoroutine(timerText.ShaderBasedAlphaTweenTo(alpha, time * 0.2f));
			}
			else
			{
				StartCoroutine(timerText.AlphaTweenTo(alpha, time * 0.2f));
			}
			
			tk2dBaseSprite sprite = accumulatorObject.transform.Find("Timer/Body/Background").GetComponent<tk2dBaseSprite>();
			StartCoroutine(sprite.AlphaTweenTo(alpha, time * 0.2f));
			
			sprite = accumulatorObject.transform.Find("Timer/Body/Pointer").GetComponent<tk2dSprite>();
			StartCoroutine(sprite.AlphaTweenTo(alpha, time * 0.2f));
		}
		#endregion
		#region animation methods
		/// <summary>
		/// Waits one frame, then moves the indicator linearly to the given fraction of
		/// MeterPixelWidth and returns when the tween ends.
		/// </summary>
		protected IEnumerator TweenIndicatorPosition(float percentPos, float duration)
		{
			yield return null;
			var tx = progressIndicatorObject.transform.localPositionTo(duration, new Vector3(percentPos * progressBarController.MeterPixelWidth, 0f, -1f), false);
			tx.easeType = GoEaseType.Linear;
			tx.play();
			yield return tx.waitForCompletion();
		}

		/// <summary>
		/// Sets the goal text, or "Goal Complete!" once the total is reached, flashes the meter,
		/// and after 0.2 seconds moves the meter and indicator to the new ratio over 0.35 seconds.
		/// The collect sound follows, then a 0.15 second pause.
		/// </summary>
		protected IEnumerator AnimateAccumulator()
		{
			// setup animation (set meter back to zero, wait)
			int goalNumber = milestoneProgress+1;
			if(currentAccumulation < AccumulationTotal)
			{
				SetDescriptionText("Goal " + goalNumber.ToString() + ": " + currentAccumulation + " of " + AccumulationTotal);
			}
			else
			{
				SetDescriptionText("Goal Complete!");
			}
			
			StartCoroutine(
				progressBarController.coFlashMeter(3, 0.5f)
			);
			
			yield return new WaitForSeconds(.2f);
			// start progress pie meter animation
			float newPercentage = currentAccumulation / (float)AccumulationTotal;
			StartCoroutine(TweenIndicatorPosition(newPercentage, 0.35f));
			yield return StartCoroutine(progressBarController.TweenMeterProgress(newPercentage, 0.35f));
			
			if (AccumulationAnimationSoundName != string.Empty)
			{
				var eventData = new SoundEventData();
				eventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
				eventData.SoundName = AccumulationAnimationSoundName;
				GE2GameManager.GetInstance().Events.DispatchEvent(GameEvents.CoreEvents.SOUND_EVENT, eventData);
			}
			
			yield return new WaitForSeconds(.15f);
		}
		
		//to be run from Accumulate. 
			//get symbol locations and approx number of symbols that need moving from them
		protected IEnumerator ShowSymbolEffect()
		{
			if( QuestAdapter != null && QuestAdapter.SymbolLocations != null && accumulatorObject != null )
			{
				if(QuestAdapter.SymbolLocations.Count > 0)
				{
					foreach (SubSymbolDefinition s in QuestAdapter.SymbolLocations)
					{
						if( s != null && QuestAdapter.SymbolLocations != null)
						{
							yield return StartCoroutine(ProcessQueuedSymbolEffect(s, accumulatorObject.transform.position));
						}
						else
						{
							System.Diagnostics.Trace.TraceWarning("SUBSYMBOL EXISTS ? "+(s != null)+" SYMBOL LOCATIONS EXIST ? "+(QuestAdapter.SymbolLocations != null));
						}
					}

					yield return new WaitForSeconds (0.5f);
				}
			}
			else
			{
				PSLog.LogWarning("QUESTADAPTER EXISTS ? "+(QuestAdapter != null)+" SYMBOL LOCATIONS EXIST ? "+(QuestAdapter.SymbolLocations != null)+" ACCUMULATOROBJECT EXISTS "+(accumulatorObject != null), false, false);
			}



			if (QuestAdapter.PrepareCompletionDialog)
			{
				yield return new WaitForSeconds(1.5f);
			}


			ClearLocations();
		}

		/// <summary>
		/// For one reel spot: grows the spot to 1.5 over 0.12 seconds, starts the fly effects,
		/// holds 0.2 + 0.06 × count seconds (0.38 for 3 symbols), then shrinks back and fades the
		/// text and symbol. Nothing happens when the definition has no Origin.
		/// </summary>
		protected IEnumerator ProcessQueuedSymbolEffect(SubSymbolDefinition symbolDef, Vector3 effectDestination)
		{
			if(symbolDef.Origin != null)
			{
				Transform OriginTransform = symbolDef.Origin.transform;
				int numAtOrigin = symbolDef.TotalSymbols;
				
				//increase the symbol size a little at the start.
				Vector3 currentScale = new Vector3(OriginTransform.localScale.x, OriginTransform.localScale.y, OriginTransform.localScale.z);
				
				GoTween tween = OriginTransform.scaleTo(.12f, new Vector3(1.5f,1.5f,currentScale.z*1.5f), false);
				tween.easeType = GoEaseType.BackInOut;
				tween.play();
				yield return StartCoroutine(tween.waitForCompletion());
				
				
				// The pre-placed child objects must exist under the origin, or the Find calls
				// return null.
				GameObject symbol = symbolDef.Origin.transform.Find("prePlacedGameObject/symbol").gameObject;
				GameObject text = symbolDef.Origin.transform.Find("prePlacedGameObject/text").gameObject;
				
				//trigger effects for the each symbol.
				
				StartCoroutine( ShowQueuedSymbolEffect(symbol.transform, effectDestination, numAtOrigin));
				yield return new WaitForSeconds(0.2f + 0.06f*numAtOrigin);
				
				tween = OriginTransform.scaleTo(.12f, new Vector3(1f,1f,currentScale.z*1f), false);
				tween.easeType = GoEaseType.BackOut;
				tween.play();
				StartCoroutine( QuestAdapter.FadeSymbol(text, 0.35f, 0f) );
				// The text fades in 0.35 seconds and the symbol in 0.45; only the longer symbol
				// fade is awaited.
				yield return StartCoroutine( QuestAdapter.FadeSymbol(symbol, 0.45f, 0f) );
				
			}
			
			
		}

		/// <summary>
		/// Plays one collect sound, then starts one fly effect per symbol, 0.05 seconds apart. When
		/// symbolFlyEffectPrefab is null no effect is started, so no RunAccumulatorAnimation
		/// follows from this spot.
		/// </summary>
		protected IEnumerator ShowQueuedSymbolEffect(Transform origin, Vector3 destination, int numAtOrigin)
		{     
			string soundName = IntroSparkleSoundName;
			if(currentQuest.UIConfig.MilestoneConfig[milestoneProgress].SymbolCollectedSound != null)
			{
				soundName = currentQuest.UIConfig.MilestoneConfig[milestoneProgress].SymbolCollectedSound.name;
			}
			if (soundName != string.Empty)
			{
				var eventData = new SoundEventData();
				eventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
				eventData.SoundName = soundName;
				GE2GameManager.GetInstance().Events.DispatchEvent(GameEvents.CoreEvents.SOUND_EVENT, eventData);
			}
			
			
			
			
			int i;
			for(i = 0; i < numAtOrigin; ++i)
			{

				if(symbolFlyEffectPrefab != null)
				{
					StartCoroutine(
						CreateEffect(destination, 
						             origin.position, new Vector3(0f,0f,0f), //offset with the symbol in the middle since it's confusing otherwise and flies towards bottom middle instead
						         symbolFlyEffectPrefab, burstEffectPrefab)
						);
					yield return new WaitForSeconds(.05f);
				}
				
			}
			
		}

		/// <summary>
		/// Bounces the accumulator and flies one doober to the roundel. The doober's completion
		/// callback starts RunAccumulatorAnimation, so every symbol that lands adds one to the
		/// meter.
		/// </summary>
		protected IEnumerator CreateEffect(Vector3 destination, Vector3 origin, Vector3 offset, GameObject dooberPrefab,
		                                         GameObject roundelBurstPrefab = null)
		{
			//bounce the accumulator a bit
			StartCoroutine(BounceAccumulator(.4f));
			
			yield return StartCoroutine(
				QuestDoober.ExecuteDoober(origin + offset, destination, dooberPrefab, roundelBurstPrefab, () => 
				                          {
				// start animation after the symbols have completed beaming in
					StartCoroutine(RunAccumulatorAnimation());
				})
				);
		}

		/// <summary>
		/// Shrinks the accumulator to 0.94 for half the time and scales it back to one for the
		/// other half.
		/// </summary>
		protected IEnumerator BounceAccumulator(float totalTime)
		{
			var tx = accumulatorObject.transform.scaleTo(totalTime/2f, new Vector3(.94f,.94f,.94f), false);
			tx.easeType = GoEaseType.BackInOut;
			tx.play();
			yield return StartCoroutine(tx.waitForCompletion());
			tx = accumulatorObject.transform.scaleTo(totalTime/2f, Vector3.one, false);
			tx.easeType = GoEaseType.BackOut;
			tx.play();
			yield return StartCoroutine(tx.waitForCompletion());
			
		}


		//runs the accumulator meter animation on symbol collect + QuestMilestone collect effects.
		protected IEnumerator RunAccumulatorAnimation()
		{

			// This local quest hides the field, so the rest of the method reads the adapter's
			// current quest.
			Quest currentQuest = QuestAdapter.CurrentQuest();
			QuestSymbolAccumulator symbolAccumulator = currentQuest.SymbolAccumulator;
			
			if( symbolAccumulator.SymbolsCollectedThisSpin < 1 )
			{
				System.Diagnostics.Trace.TraceWarning("NO SYMBOLS SHOULD BE COLLECTED");
				//we are not supposed to run the animation here
				yield break;
			}

			yield return StartCoroutine(ShowBar());
			
			int symbolQuantity = 1;
			int maxAccumulateAllowed = QuestAdapter.AccumulationDifference();
			if(symbolQuantity > maxAccumulateAllowed)
			{
				symbolQuantity = maxAccumulateAllowed;
			}
			animationRunning = true;
			if( currentAccumulation < symbolAccumulator.SymbolsToNextMilestone )
			{
				currentAccumulation += 1;
				QuestAdapter.CurrentQuestAccumulation = currentAccumulation;
			}
			QuestItemCollectAnalyticsFireEvent();
			// True when the shown count has caught up with the symbols collected, that is, for the
			// last symbol of the batch; only then is the bar hidden.
			bool shouldHideBar = currentAccumulation == symbolAccumulator.CurrentSymbolsCollected;
			//do steps that we can do all at once
			
			if( currentAccumulation == AccumulationTotal )
			{//fill meter and trigger effect
				StartCoroutine( SetMeterFillToAmount((float)currentAccumulation / AccumulationTotal) );
				
				if(maxAccumulateAllowed > 0)
				{
					maxAccumulateAllowed = QuestAdapter.AccumulationDifference();
				}
				
				yield return StartCoroutine(AnimateAccumulator());

				if(null != meterEffectPrefab)
				{
					GameObject meterEffect = GameObjectUtilities.InstantiateGameObjectFromPrefab(
						meterEffectPrefab, meterObject,
						new Vector3(),
						GameObjectUtilities.LAYER.DEFAULT
						);
					// Moves the effect 10 units toward the camera so it draws in front of the
					// meter.
					meterEffect.transform.Translate(new Vector3(0f, 0f, -10.0f));
				}
				
				// Must run before milestoneProgress is incremented, because the analytics read the
				// finished milestone's prize by that index.
				QuestMilestoneCompleteAnalyticsFireEvent();
				yield return new WaitForSeconds(1f);
				QuestAdapter.ShowCompletionDialog(milestoneProgress);
				
				milestoneProgress++;

				// When milestones remain, the meter moves on to the next one; otherwise the quest
				// is complete, and a repeatable quest resets to its start.
				if(milestoneProgress < currentQuest.QuestProgress.MilestoneProgress.Count)
				{
					yield return StartCoroutine(ResetForNewMilestone());
				}
				else
				{
					//done!
					questCompleted = true;
					if(QuestAdapter.CurrentQuest().isRepeatable)
					{

						ResetAccumulatorToQuestStart();
					}

					yield return GlobalEventManager.GetInstance().WaitForQueueToEmpty();

					yield return new WaitForSeconds(1f); //wait after the event queue has resolved.
					

					HideBar();
					animationRunning = false;
				}
			}
			else
			{
				// animate from last value to new value
				yield return StartCoroutine(AnimateAccumulator());
				// After the animation, the fill is set to the new ratio. With 4 of 10 that is 0.4.
				yield return StartCoroutine(SetMeterFillToAmount((float)currentAccumulation / AccumulationTotal));

				//hide the accumulator bar, if needed

				if (shouldHideBar)
				{
					yield return new WaitForSeconds(.5f);
					HideBar();
					animationRunning = false;
				}
			
			}
		}
		#endregion

			
		#region analytics
		/// <summary>
		/// Sends one analytics event and one Leanplum event for each collected symbol, both
		/// carrying the quest id and the count so far.
		/// </summary>
		private void QuestItemCollectAnalyticsFireEvent()
		{
			var analyticsEvent = new AnalyticsEventData();
			analyticsEvent.Handler = AnalyticsEventData.AnalyticsEventHandler.LogEventWithParameters;
			analyticsEvent.TrackingEvent = ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Quest_Action_Common);
			analyticsEvent.ST1Parameter = "Games";
			analyticsEvent.ST2Parameter = "Events";
			analyticsEvent.ST3Parameter = currentQuest.NumericId.ToString();
			analyticsEvent.NParameter = "item_collect";
			analyticsEvent.VParameter = currentAccumulation.ToString();
			GE2GameManager.GetInstance().Events.DispatchEvent(GameEvents.CoreEvents.ANALYTICS_LOG_EVENT, analyticsEvent);	

			// Fire LP event
			Singleton<LeanplumManager>.Instance.Track(LeanplumEventId.QuestItemCollected, new Dictionary<string, object> { 
				{ "questId", currentQuest.NumericId }, 
				{ "accumulation", currentAccumulation } });
		}

		/// <summary>
		/// Sends two analytics events from one reused object, milestone reached and milestone
		/// prize, then a Leanplum event. It indexes QuestMilestones by milestoneProgress, so it
		/// must run before that value moves on.
		/// </summary>
		private void QuestMilestoneCompleteAnalyticsFireEvent()
		{
			// Fire normal analytics first event
			var analyticsEvent = new AnalyticsEventData();
			analyticsEvent.Handler = AnalyticsEventData.AnalyticsEventHandler.LogEventWithParameters;
			analyticsEvent.TrackingEvent = ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Quest_Unique_Common);
			analyticsEvent.NParameter = "milestone_achieved";
			analyticsEvent.VParameter = milestoneProgress.ToString();
			GE2GameManager.GetInstance().Events.DispatchEvent(GameEvents.CoreEvents.ANALYTICS_LOG_EVENT, analyticsEvent);	

			// Fire milestone award event
			analyticsEvent.TrackingEvent = ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Quest_Unique_Common);
			analyticsEvent.NParameter = "milestone_award";
			analyticsEvent.VParameter = currentQuest.QuestMilestones[milestoneProgress].PrizeAmount.ToString();
			GE2GameManager.GetInstance().Events.DispatchEvent(GameEvents.CoreEvents.ANALYTICS_LOG_EVENT, analyticsEvent);	

			// Fire LP event
			Singleton<LeanplumManager>.Instance.Track(LeanplumEventId.QuestMilestoneCompleted, new Dictionary<string, object> { 
				{ "questId", currentQuest.NumericId }, 
				{ "progress", milestoneProgress }, 
				{ "award", currentQuest.QuestMilestones[milestoneProgress].PrizeAmount } });
		}

		#endregion
		/// <summary>
		/// Runs only when the adapter flags a pending completion dialog, and clears the flag so the
		/// dialog is queued once. Pop-up events are suppressed if they are not suppressed already.
		/// </summary>
		public virtual IEnumerator ShowQuestDialog()
		{
			if(!QuestAdapter.CurrentQuestActive())
			{
				yield break;
			}
			currentQuest = QuestAdapter.CurrentQuest();
			if(QuestAdapter.PrepareCompletionDialog)
			{
				// For a complete quest the current milestone is the one just finished; otherwise
				// the current one has already moved on, so one less is passed.
				PrepareCompletionDialog(currentQuest.IsQuestComplete() ? currentQuest.QuestProgress.CurrentMilestone() : currentQuest.QuestProgress.CurrentMilestone() - 1);
				if( !GlobalEventManager.GetInstance().PopUpEventsSupressed() )
				{
					EventManager.OnSuppressPopup(true);
				}
				QuestAdapter.PrepareCompletionDialog = false;
			}
			yield return null;
		}

		/// <summary>
		/// Refreshes currentQuest from the adapter and plays the stored symbol effects; the meter
		/// updates follow from the doober callbacks.
		/// </summary>
		public override IEnumerator Accumulate()
		{	
			if(!QuestAdapter.CurrentQuestActive())
			{
				yield break;
			}


			currentQuest = QuestAdapter.CurrentQuest();


			yield return StartCoroutine(ShowSymbolEffect());

		}

	
		
		/// <summary>
		/// Closes the bar only while a quest is active.
		/// </summary>
		public override IEnumerator CloseTray()
		{
			if(!QuestAdapter.CurrentQuestActive())
			{
				yield break;
			}
			

			HideBar();
			
			yield return null;
		}

		/// <summary>
		/// Runs every frame once a quest and timer text exist, updating the banner text before its
		/// visibility.
		/// </summary>
		public void Update()
		{
			if(currentQuest != null && timerText != null)
			{
				UpdateTimerBannerText();
				UpdateTimerBannerVisiblity();
			}

		}
		

	}
}
