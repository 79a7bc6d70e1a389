/*
 * Configures the Excalibur slot machine on top of the shared slots view. It declares five reels
 * and their symbol sets, and it loads the background, reels, spin button, dividers, accumulators
 * and payline material in a fixed coroutine order. It also drives game-specific sounds:
 * OnIndexedReelStopped keeps two flags across a spin's reel stops to build a rising bonus sound
 * sequence. Spin controllers are created before the base view is prepared, and after the opening
 * animation any unfinished bonus in the metadata is paid out through a collect dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.Excalibur
{
	public class ExcaliburSlotsSubView : SlotsSubView
	{
		/// <summary>
		/// Pause between scaling the background into place and starting the base opening animation.
		/// </summary>
		private const float OPENING_ANIMATION_DELAY = 0.25f;

		private const int NUMBER_OF_REELS = 5;
		private const int SYMBOLS_PER_REEL = 13;
		private const float SYMBOL_HEIGHT = 330f;
		
		/// <summary>
		/// Background object, assigned only in the BuildMPF callback; PrepareView parents the reels
		/// to it and PlayOpeningAnimation scales it, so BuildMPF has to finish first.
		/// </summary>
		private GameObject mpf;

		/// need to track if we've displayed either bonus big win in the current reel
		private bool bonus1SymbolDisplayed = false;
		/// <summary>
		/// Set only when reel index 2 shows Bonus after reel index 1 already did; both flags reset
		/// when reel index 0 reports.
		/// </summary>
		private bool bonus2SymbolDisplayed = false;
		
		/// <summary>
		/// Appends "main" and the Excalibur bundle to the base list; duplicates already present are
		/// not filtered out.
		/// </summary>
		public override List<string> GetBundleDependencies()
		{
			List<string> dependencies = base.GetBundleDependencies();
			List<string> additionalDependencies = new List<string>{
				"main",
				ConfigManager.Config.GetBundleForGame("Excalibur"),
			};
			dependencies.AddRange(additionalDependencies); 
			return dependencies;
		} // End GetBundleDependencies()
		
		protected override void SetupAvailableSymbolsPerReel ()
		{
			// Bonus appears only on reels 2 and 3 (indices 1 and 2), and WheelBonus, PickBonus and
			// FreeSpinBonus only on reel 4 (index 3). These match the indices that
			// OnIndexedReelStopped checks.
			AvailableSymbolsPerReel = new[]
			{
				// Reel 1
				new[]
				{
					"Minor1","Minor2","Minor3","Minor4",
					"Major1", "Major2", "Major3", "Major4",
					"Wild"
				},
				// Reel 2
				new[]
				{
					"Minor1","Minor2","Minor3","Minor4",
					"Major1", "Major2", "Major3", "Major4",
					"Wild", "Bonus"
				},
				// Reel 3
				new[]
				{
					"Minor1","Minor2","Minor3","Minor4",
					"Major1", "Major2", "Major3", "Major4",
					"Wild", "Bonus"
				},
				// Reel 4
				new[]
				{
					"Minor1","Minor2","Minor3","Minor4",
					"Major1", "Major2", "Major3", "Major4",
					"Wild", "WheelBonus", 
					"PickBonus", "FreeSpinBonus"
				},
				// Reel 5
				new[]
				{
					"Minor1","Minor2","Minor3","Minor4",
					"Major1", "Major2", "Major3", "Major4",
					"Wild"
				}
			};
		}

		public override string GameName()
		{
			return "Excalibur";
		}

		protected override int NumReels ()
		{
			return NUMBER_OF_REELS;
		}

		public override float SymbolHeight()
		{
			return SYMBOL_HEIGHT;
		} // End SymbolHeight()

		/// <summary>
		/// Stops any reel-spin loop still running, plays the button press, then starts the loop
		/// again at 0.75 volume with a 0.2 delay; OnIndexedReelStopped ends that loop at the last
		/// reel.
		/// </summary>
		public override void OnSpinStart()
		{
			//Play the following sounds in sequential order
			SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.SFX_xcal_aud_reelspin);

			// The 'Start' button push, when player hit the 'spin' button
			SoundManager.GetInstance().PlaySoundEffect(
					ConfigManager.Config.GetBundleForGame("Excalibur"),
					SoundList.Excalibur_Sfx_Reel_Start_button_push,
				1.0f, 0.0f, false,
				true, null);

			// The spinning sound is a looping one
			SoundManager.GetInstance().PlaySoundEffect(
				bundle: ConfigManager.Config.GetBundleForGame("Excalibur"),
				soundName: SoundList.SFX_xcal_aud_reelspin,
				volume: 0.75f, delay: 0.2f, stopPrevious: true,
				looping: true, audioSource: null);
		} // End OnSpinStart()

		protected override void preloadSoundFiles()
		{
			// Adds i to SFX_xcal_aud_reelstop_1, which relies on the four reel-stop sounds being
			// consecutive in SoundList; this matches the Random.Range(0,4) choice in
			// OnIndexedReelStopped.
			for(int i = 0; i < 4; i++)
			{
				SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Excalibur"),
																(SoundList.SFX_xcal_aud_reelstop_1 + i));
			}
			
			// Bonus sequential sounds 01~03
			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Excalibur"),
														SoundList.SFX_xcal_New_Generic_Bonus_Fastest_Short_3 );
			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Excalibur"),
														SoundList.SFX_xcal_New_Generic_Bonus_Fastest_Short_1 );
			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Excalibur"),
														SoundList.SFX_xcal_New_Generic_Bonus_Fastest_Short_2 );

			// Free Spins sequential sounds 01~03
			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Excalibur"),
														SoundList.SFX_xcal_freespin_accum_instant);
			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Excalibur"),
														SoundList.SFX_xcal_freespin_accum_single_V2);
			// Cached from the "main" bundle because handleFreeSpinAccumulatedSound plays it from
			// there.
			SoundManager.GetInstance().CacheSoundEffect("main",
														SoundList.SFX_generic_freespin_5th_accum);

		} // End preloadSoundFiles()

		/// <summary>
		/// Trace: Bonus on reel index 1 plays Short_1 and sets the first flag, and Bonus on index 2
		/// then plays Short_2 and sets the second. With both set, a later PickBonus or WheelBonus
		/// plays Short_3. FreeSpinBonus plays Short_3 whatever the flags are. The branches are
		/// else-if, so once both flags are set another plain Bonus plays no special sound.
		/// </summary>
		public override void OnIndexedReelStopped(int index, List<string> symbols)
		{
			// clear indicators for possible winning animations for a bonus
			if (index == 0) {
				// The reset happens when index 0 reports, so the flags carry over to the reels
				// reported after it.
				bonus1SymbolDisplayed = false;
				bonus2SymbolDisplayed = false;
			}

			//randomly select one of the 4 reel stop sounds to play
			int randReel = Random.Range(0,4);

			// Unity's integer Random.Range excludes the maximum, so randReel is 0 to 3 and picks
			// one of the four cached stop sounds.
			SoundManager.GetInstance().PlaySoundEffect(
				ConfigManager.Config.GetBundleForGame("Excalibur"),
				(SoundList.SFX_xcal_aud_reelstop_1 + randReel),
				0.5f, 0.0f, false,
				true, null);

			// Special sounds
			if(symbols.Contains("FreeSpinBonus"))
			{
				SoundManager.GetInstance().PlaySoundEffect(
				ConfigManager.Config.GetBundleForGame("Excalibur"),
				SoundList.SFX_xcal_New_Generic_Bonus_Fastest_Short_3,
				0.5f, 0.0f, false,
				true, null);
			}
			else if (bonus1SymbolDisplayed && bonus2SymbolDisplayed) {
				// bonuses before this have been revealed
				if(symbols.Contains("PickBonus"))
				{
					SoundManager.GetInstance().PlaySoundEffect(
					ConfigManager.Config.GetBundleForGame("Excalibur"),
					SoundList.SFX_xcal_New_Generic_Bonus_Fastest_Short_3,
					0.5f, 0.0f, false,
					true, null);
				}
				else if (symbols.Contains("WheelBonus"))
				{
					SoundManager.GetInstance().PlaySoundEffect(
					ConfigManager.Config.GetBundleForGame("Excalibur"),
					SoundList.SFX_xcal_New_Generic_Bonus_Fastest_Short_3,
					0.5f, 0.0f, false,
					true, null);
				}
			} else if (symbols.Contains("Bonus")) {
				if (index == 1)
				{
					bonus1SymbolDisplayed = true;
					SoundManager.GetInstance().PlaySoundEffect(
					ConfigManager.Config.GetBundleForGame("Excalibur"),
					SoundList.SFX_xcal_New_Generic_Bonus_Fastest_Short_1,
					0.5f, 0.0f, false,
					true, null);
				}
				else if (index == 2 && bonus1SymbolDisplayed)
				{
					bonus2SymbolDisplayed = true;
					SoundManager.GetInstance().PlaySoundEffect(
					ConfigManager.Config.GetBundleForGame("Excalibur"),
					SoundList.SFX_xcal_New_Generic_Bonus_Fastest_Short_2,
					0.5f, 0.0f, false,
					true, null);
				}

			}

			// Stop the spinning sound when the last reel stopped to spin
			// It will be replayed then the player 'spin()' again next time
			if (index == 4)
			{
				// Index 4 is the last of the NUMBER_OF_REELS reels, so the loop started in
				// OnSpinStart ends here.
				SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.SFX_xcal_aud_reelspin);
			
			}

		} // End OnIndexedReelStopped()
		
		public override void OnSpinComplete()
		{

		} // End OnSpinComplete()
		
		protected override List<string> GetAdditionalGenericMessages()
		{
			// Returns a single message taken from the free spin controller that
			// InitializeSpinControllers registered.
			ExcaliburFreeSpinController spinCont = GetSpinController<ExcaliburFreeSpinController>();
			return new List<string>
			{				
				spinCont.GetFreeSpinMessage()
			};
		}

		public override void handleFreeSpinInstantSound()
		{
			SoundManager.GetInstance().PlaySoundEffect(
					ConfigManager.Config.GetBundleForGame("Excalibur"),
					SoundList.SFX_xcal_freespin_accum_instant,
					0.5f, 0.0f, false,
					true, null);
		}

		public override void handleFreeSpinAccumulatedSound()
		{			
			// A non-null FreeSpinsTriggerFromAccumulated on the last spin result picks the generic
			// milestone sound from "main"; otherwise the game's single accumulate sound plays.
			var slotsState = (State)metaData.GetState("SlotsState");
			var partFSseed = slotsState.LastSpinResult.getComponent<AccumulatedFreeSpinsSpinResult>();

			// accessed [5th accum, second FS award] hard-coded milestone sound mix-in 
			if( partFSseed.FreeSpinsTriggerFromAccumulated != null )
			{ 
				SoundManager.GetInstance().PlaySoundEffect(
								"main",
								SoundList.SFX_generic_freespin_5th_accum,
								0.5f, 0.0f, false,
								true, null);
			}
			else
			{
				SoundManager.GetInstance().PlaySoundEffect(
										ConfigManager.Config.GetBundleForGame("Excalibur"),
										SoundList.SFX_xcal_freespin_accum_single_V2,
										0.5f, 0.0f, false,
										true, null);
			}
		}
		
		/// <summary>
		/// Order matters. Controllers exist before base preparation. BuildMPF must complete before
		/// BuildGameView, which parents the reels to mpf.transform. Controllers are activated only
		/// after every piece is built, and completion is signalled last.
		/// </summary>
		public override IEnumerator PrepareView()
		{
			var metaData = (MetaData)GameManager.GetInstance().GetMetaData();
			SetInitialState(metaData.SlotsState);
			InitializeSpinControllers(metaData.SlotsState);
			
			yield return StartCoroutine(Base_SlotsSubView_PrepareView());
			
			yield return StartCoroutine(BuildMPF());

			yield return StartCoroutine(BuildGameView(mpf.transform, reelsXOffset, reelsYOffset, reelSpacing));

			yield return StartCoroutine(CreateSpinButton("main", "Prefabs/Widgets/SpinButton"));
			
			yield return StartCoroutine(CreateReelDividers(reelSpacing, ConfigManager.Config.GetBundleForGame("Excalibur"), "Prefabs/Slots/Reels/Divider"));
			
			ActivateSpinControllers();
			
			InitializationHasCompleted();
		}

		public override void InitializeSpinControllers(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
		{
			// Replaces the controller list on each call. The main controller stays current unless
			// FreeSpinState is non-null and non-empty; a saved state with one free spin entry
			// resumes in free spins.
			SpinControllers = new List<ISpinController>();
			SlotsSpinController mainSpinController = AddSpinController<SlotsSpinController>(slotsState);
			ExcaliburFreeSpinController freeSpinController = AddSpinController<ExcaliburFreeSpinController>(slotsState);
			
			CurrentSpinController = mainSpinController;
			if(slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0)
			{
				CurrentSpinController = freeSpinController;
			}
			
			DefaultSpinCompleteHandler spinCompleteHandler = gameObject.AddComponent<DefaultSpinCompleteHandler>();
			spinCompleteHandler.Initialize(this);
			SpinCompleteHandler = spinCompleteHandler;
		}
		
		public override void ShowPaytable()
		{
			// gameName is set in the callback, after the dialog has been created from the bundle.
			DialogManager.GetInstance().ShowDialogInAssetBundle(ConfigManager.Config.GetBundleForGame("Excalibur"),
			                                                    "prefabs/Paytable/PaytableDialog",
			                                                    delegate(Dialog d)
			{
				var dialog = d.GetComponent<PaytableDialog>();
				dialog.gameName = "Excalibur";
			});
		}
		
		public override IEnumerator PlayOpeningAnimation()
		{
			var state = (MetaData)metaData;
			
			SoundManager.GetInstance().SwitchMusic(ConfigManager.Config.GetBundleForGame("Excalibur"), SoundList.SFX_xcal_Mus_Intro, 0.3f);
			yield return StartCoroutine(AnimateMPFToProperScale(mpf));
			yield return new WaitForSeconds(OPENING_ANIMATION_DELAY);
			yield return StartCoroutine(Base_SlotsSubView_PlayOpeningAnimation());

			if (state.HasRemainingBonus())
			{
				// RedeemRemainingBonus runs before the dialog is shown, and its amount is captured
				// for the message and the collect callback.
				var amount = state.RedeemRemainingBonus();
				DialogManager.GetInstance().ShowDialogInAssetBundle("main",
				                                                    "prefabs/dialogs/GenericError",
				                                                    delegate(Dialog d)
				{
					d.SetOkText(false, "Collect");
					d.SetTitle(false, "BONUS WIN");
					d.SetMessage(false,
					             string.Format("It appears your bonus was unexpectedly interrupted.\nYou WON {0}", amount), null);
					// With the close button hidden, Collect is the only way out of the dialog
					// shown here, and that path runs the win celebration and the server clear.
					d.closeButton.SetActive(false);
					d.SetOkCallback(delegate(Dialog td)
					{
						// The medium win effect runs together with the chip claim that
						// AddChipClaim adds for the same amount.
						StartCoroutine(SlotsEffectsManager.GetInstance().coAllPaylineWinMedium(amount, false, 
						               ViewManager.GetInstance().GetMainView().AddChipClaim(amount)));
						// Success fires the common events in the response; the failure callback
						// does nothing.
						DotNetMobileServer.GetInstance().Excalibur_WheelBonus_Clear(amount, sr =>
						{
							TriggerCommonDtoEvents.TriggerAllEvents(sr.Common);
						}, () => { });
					});
				});
			}
			yield break;
		}

		public override IEnumerator ShowAllPaylineWin(ISpinResult spinResult)
		{
			// Picks one of four jingles that follow SFX_xcal_Jingle_LEVEL_1 consecutively in
			// SoundList, since the integer Random.Range gives 0 to 3.
			var rand = Random.Range (0, 4);
			SoundManager.GetInstance ().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Excalibur"),
			                                            (SoundList.SFX_xcal_Jingle_LEVEL_1 + rand),
													    0.5f, 0.0f, false,
													    true, null);

			yield return StartCoroutine (Base_SlotsSubView_ShowAllPaylineWin (spinResult));
		}

		protected override IEnumerator AllPaylineLevelCelebration(string level, long totalWinnings) 
		{
			// Only MEDIUM and HUGE add a sound; any other level goes straight to the base
			// celebration.
			switch (level)
			{
				case "MEDIUM":
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Excalibur"),
					                                           SoundList.SFX_xcal_award_med,
													    0.5f, 0.0f, false,
													    true, null);
				break;
				
				case "HUGE":
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Excalibur"),
					                                           SoundList.SFX_xcal_award_large,
													    0.5f, 0.0f, false,
													    true, null);
				break;
			}
			
			yield return StartCoroutine(Base_SlotsSubView_AllPaylineLevelCelebration(level, totalWinnings));
		}

		protected IEnumerator BuildMPF()
		{
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(bundleName: ConfigManager.Config.GetBundleForGame("Excalibur"),
															   assetPath: "prefabs/Slots/MPF/ExcaliburSlotsBG",
															   callback: prefab =>
			{
					// Anchored at the middle centre with a (-5, 5, -50) offset and given its
					// starting scale, which AnimateMPFToProperScale later animates; adding it to
					// viewObjects keeps it with the view's other objects.
					mpf = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(-5, 5, -50));
					SetInitialMPFScale(mpf);
					viewObjects.Add(mpf);
			});
		}
		
		protected override IEnumerator BuildGameView(Transform subViewRenderPlaneParent, float xOffset, float yOffset, float reelSpacing)
		{
			// The base reels are built first, then the free spin and loyalty accumulators are
			// added to sidebarController, and the payline material is loaded last.
			yield return StartCoroutine(Base_SlotsSubView_BuildGameView(subViewRenderPlaneParent, xOffset, yOffset, reelSpacing));

			var afsc = GetSpinController<AccumulatedFreeSpinController>();
			yield return StartCoroutine(SlotsAccumulatorFactory.CreateFreeSpinAccumulator("Excalibur", sidebarController
			                      , delegate(GameObject accumulator)
                 {
							var accumulatorTextIcon = accumulator.GetComponent<TextIconAccumulator>();
							accumulatorTextIcon.SetColor(new Color(0xEA / 255f, 0xB6 / 255f, 0xD7 / 255f));
							accumulatorTextIcon.SetOffset(new Vector3(-27, 35, -8));
                            // Seeds the counter with freeSpinSymbolsAccumulated from the
                            // accumulated free spin controller, so progress saved in the state
                            // shows at once.
                            accumulatorTextIcon.SetAccumulation(afsc.freeSpinSymbolsAccumulated);
                            
                 }
                 )
			);

			yield return StartCoroutine(AccumulatorFactory.CreateLoyaltyAccumulator(sidebarController
								  , delegate(GameObject accumulator)
						{
							loyaltyAccumulator = accumulator.GetComponent<LoyaltyBarAccumulator>();
							// The loyalty bar starts from the balance and availability held by
							// PlayerProgressManager.
							loyaltyAccumulator.Setup( PlayerProgressManager.GetInstance().loyaltyAccumulatorBalance, PlayerProgressManager.GetInstance().loyaltyIsAvailable);
						}
				));

			// The loaded material is assigned to paylineMaterial inside the callback, so it is set
			// only after this yield returns.
			yield return AssetBundleManager.GetAssetFromBundle<Material>(bundleName: ConfigManager.Config.GetBundleForGame("Excalibur"),
															   assetPath: "Materials/ExcaliburPayLineMaterial",
															   callback: plMaterial => paylineMaterial = plMaterial
																);
		}
	}
}
