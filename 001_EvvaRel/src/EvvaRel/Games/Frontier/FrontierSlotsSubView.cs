/*
 * Configures a five-reel slot game named Frontier on top of the shared slots view: reel symbol
 * tables, asset bundles, sounds, paytable, payline art and the opening sequence. PrepareView sets
 * the initial state and spin controllers, runs the base preparation, builds the background, reel
 * view, accumulators and spin button, caches sounds, and only then activates the controllers.
 * During spins, OnIndexedReelStopped plays a stop sound for each reel and tracks Bonus symbols on
 * the second and third reels in two flags shared across calls, so reels must report in index order
 * starting from 0. Several overrides add a sound and then defer to the matching base coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using EvvaRel.Framework;

using UnityEngine;
using Ninject;
using DorveRo.MyVegas.Mobile.Network.Models.Games;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using EvvaRel.Audio;
using Object = UnityEngine.Object;


namespace EvvaRel.Games.Frontier
{
	public class FrontierSlotsSubView : SlotsSubView
	{
		const int NUMBER_OF_REELS = 5;
		const int SYMBOLS_PER_REEL = 13;
		const float SYMBOL_HEIGHT = 330f;
		/// <summary>
		/// Used twice in PlayOpeningAnimation, before and after the background scale animation, for
		/// 1 s of fixed delay in total.
		/// </summary>
		const float OPENING_ANIMATION_DELAY = 0.5f;

		/// <summary>
		/// Set when reel index 1 stops showing Bonus. Reset when reel index 0 stops at the start of
		/// each spin.
		/// </summary>
		private bool bonus1SymbolDisplayed = false;
		/// <summary>
		/// Set only when reel index 2 shows Bonus after bonus1SymbolDisplayed is already true. Once
		/// both flags are set, later reels play the pick or hi-lo sound.
		/// </summary>
		private bool bonus2SymbolDisplayed = false;

		/// <summary>
		/// Background root created in BuildMPF. The ambient prefab is parented to it and it is
		/// scaled in by PlayOpeningAnimation.
		/// </summary>
		private GameObject BG;

		public FrontierSlotsSubView ()
		{

		}

		public override List<string> GetBundleDependencies()
		{
			List<string> bundles = base.GetBundleDependencies();

			//We need to add main here in case we come directly to the slots from a bundle that doesn't include main
			bundles.AddRange (new List<string>(){"main",ConfigManager.Config.GetBundleForGame("Frontier")});

			return bundles;
		}

		/// <summary>
		/// Setups the available symbols per reel.
		/// These must be in order from top to bottom, and unique values.
		/// Not all slots games will require a table here.
		/// </summary>
		protected override void SetupAvailableSymbolsPerReel()
		{
			// One array per reel, five in all to match NUMBER_OF_REELS. Reels 0 and 4 share the
			// nine base symbols, reels 1 and 2 add Bonus (ten each), and reel 3 adds the HiLo,
			// Pick and FreeSpin bonus symbols (twelve).
			AvailableSymbolsPerReel = new string[][] {
				new string[]{  
					"Minor1",
					"Minor2",
					"Minor3",
					"Minor4",
					"Major1",
					"Major2",
					"Major3",
					"Major4",
					"Wild",
				},
				new string[]{  
					"Minor1",
					"Minor2",
					"Minor3",
					"Minor4",
					"Major1",
					"Major2",
					"Major3",
					"Major4",
					"Wild",
					"Bonus"
				},
				new string[]{  
					"Minor1",
					"Minor2",
					"Minor3",
					"Minor4",
					"Major1",
					"Major2",
					"Major3",
					"Major4",
					"Wild",
					"Bonus"
				},
				new string[]{  
					"Minor1",
					"Minor2",
					"Minor3",
					"Minor4",
					"Major1",
					"Major2",
					"Major3",
					"Major4",
					"Wild",
					"HiLoBonus",
					"PickBonus",
					"FreeSpinBonus"
				},
				new string[]{  
					"Minor1",
					"Minor2",
					"Minor3",
					"Minor4",
					"Major1",
					"Major2",
					"Major3",
					"Major4",
					"Wild",
				}
			};
		}

		#region SlotSubView Overrides
		public override string GameName ()
		{
			return "Frontier";
		}

		/// <summary>
		/// Gets the number of reels the game should have.
		/// </summary>
		/// <returns>The number of reels.</returns>
		protected override int NumReels()
		{
			// With the five symbol arrays, this count must stay equal to the number of arrays in
			// AvailableSymbolsPerReel.
			return NUMBER_OF_REELS;
		}
		
		/// <summary>
		/// This value is passed into the reel game view and is
		/// the height in units of game engine symbols
		/// </summary>
		/// <returns>The height.</returns>
		public override float SymbolHeight()
		{
			return SYMBOL_HEIGHT;
		}

		public override void OnSpinStart()
		{
			// Started as a looping effect. OnIndexedReelStopped stops it when the last reel stops.
			SoundManager.GetInstance().PlaySoundEffect(
				ConfigManager.Config.GetBundleForGame("Frontier"), SoundList.SFX_frontier_reelspin, 0.5f, 0f, true);
		}

		protected override void preloadSoundFiles()
		{
			// Caches the five consecutive reel-stop entries starting at SFX_frontier_index00.
			// These are the same range that Random.Range(0,5) picks from when a reel stops.
			for(int i = 0; i < NUMBER_OF_REELS; i++)
			{
				SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Frontier"), SoundList.SFX_frontier_index00 + i);
			}
			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Frontier"), SoundList.SFX_frontier_symbol_pick);
			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Frontier"), SoundList.SFX_frontier_symbol_hilo);
			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Frontier"), SoundList.SFX_frontier_symbol_anybonus_reel2);
			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Frontier"), SoundList.SFX_frontier_symbol_anybonus_reel3);
			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Frontier"), SoundList.SFX_frontier_hilo_meter_tickup);
			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Frontier"), SoundList.SFX_frontier_freeSpin_fifth_accum);
			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Frontier"), SoundList.SFX_frontier_symbol_bonus);
		}

		public override void OnIndexedReelStopped(int index, List<string> symbols)
		{
			// Reel 0 stops first, so it clears the bonus flags left from the previous spin.
			if(index == 0)
			{
				bonus1SymbolDisplayed = false;
				bonus2SymbolDisplayed = false;
			}

			//Reel stop sounds
			int rand = UnityEngine.Random.Range(0,5);
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Frontier"), SoundList.SFX_frontier_index00 + rand);

			// When FreeSpinBonus is present, no bonus sound plays, and the Bonus flags are left
			// unchanged for this reel.
			if(symbols.Contains("FreeSpinBonus")){}
			else if(bonus1SymbolDisplayed && bonus2SymbolDisplayed)
			{
				// Example: reels 1 and 2 both show Bonus, then reel 3 shows PickBonus, so the pick
				// sound plays. If it shows HiLoBonus instead, the hi-lo sound plays.
				if(symbols.Contains("PickBonus")) 
				{
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Frontier"), SoundList.SFX_frontier_symbol_pick);
				}else if(symbols.Contains("HiLoBonus"))
				{
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Frontier"), SoundList.SFX_frontier_symbol_hilo);
				}
			}
			else if (symbols.Contains("Bonus"))
			{
				if (index == 1)
				{
					bonus1SymbolDisplayed = true;
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Frontier"), SoundList.SFX_frontier_symbol_anybonus_reel2);
				}
				else if (index == 2 && bonus1SymbolDisplayed)
				{
					bonus2SymbolDisplayed = true;
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Frontier"), SoundList.SFX_frontier_symbol_anybonus_reel3);
				}
			}

			// Index 4 is the last reel, so the looping spin sound started in OnSpinStart ends
			// here.
			if(index == NUMBER_OF_REELS-1)
			{
				SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.SFX_frontier_reelspin);
			}	
		}

		public override void handleFreeSpinInstantSound()
		{
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Frontier"), SoundList.SFX_frontier_hilo_meter_tickup);
		}

		public override void handleFreeSpinAccumulatedSound()
		{
			State state = (State)metaData.GetState("SlotsState");
			// Reads the last spin's accumulated free-spin component from the stored SlotsState.
			AccumulatedFreeSpinsSpinResult result = state.LastSpinResult.getComponent<AccumulatedFreeSpinsSpinResult>();

			//If we are going to get free spins, play a special BIG YET only once (otherwise it will loop).
			if(result.FreeSpinsTriggerFromAccumulated != null)
			{
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Frontier"), SoundList.SFX_frontier_freeSpin_fifth_accum);
			}
			else
			{
				// Any accumulation that does not trigger free spins plays the ordinary
				// bonus-symbol sound instead.
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Frontier"), SoundList.SFX_frontier_symbol_bonus);
			}
		}

		public override void OnSpinComplete()
		{
		}

		protected override List<string> GetAdditionalGenericMessages()
		{
			// Contributes one extra message, taken from the Frontier free-spin controller.
			return new List<string>
			{
				GetSpinController<FrontierFreeSpinController>().GetFreeSpinMessage()
			};
		}

		/// <summary>
		/// Show the paytable.
		/// </summary>
		public override void ShowPaytable() 
		{
			DialogManager.GetInstance().ShowDialogInAssetBundle(
				ConfigManager.Config.GetBundleForGame("Frontier"), 
				"Prefabs/PaytableDialogFrontier", 
				(Dialog d) => 
				{
					// Once the dialog prefab from the Frontier bundle is ready, its paytable is
					// pointed at the Frontier sprite set and this view.
					PaytableDialog paytable = d.GetComponent<PaytableDialog>();
					paytable.SetSpriteCollection("Frontier", this);
				});
		}

		public override IEnumerator PrepareView()
		{
			MetaData metaData = (MetaData)GameManager.GetInstance().GetMetaData();
			
			// State and spin controllers are set up before the base preparation runs, so that step
			// already has the current controller available.
			SetInitialState(metaData.SlotsState);
			InitializeSpinControllers(metaData.SlotsState);
			
			yield return StartCoroutine(Base_SlotsSubView_PrepareView());
			
			//Parallel loading after Base_SlotsSubView_PrepareView 
			yield return StartCoroutine(BuildMPF());			
			yield return StartCoroutine(BuildGameView(viewAnchors.middleCenter.transform, 
				reelsXOffset, reelsYOffset, reelSpacing));
			
			yield return StartCoroutine(CreateSpinButton("main", "Prefabs/Widgets/SpinButton"));
			
			// It is imperative that finishing initialization comes last after we are done with everything we want to do.
			for(SoundList soundItt = SoundList.SFX_frontier_index00; soundItt <= SoundList.SFX_frontier_Index202; ++soundItt)
			{
				SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Frontier"), soundItt);
			}
			
			ActivateSpinControllers();
			InitializationHasCompleted();
		}

		public override void InitializeSpinControllers(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
		{
			SpinControllers = new List<ISpinController>();
			
			SlotsSpinController defaultController = AddSpinController<SlotsSpinController>(slotsState);
			FrontierFreeSpinController freeSpinController = AddSpinController<FrontierFreeSpinController>(slotsState);
			
			// The default controller is current unless the saved state holds pending free spins.
			// In that case the game resumes in free-spin mode.
			CurrentSpinController = defaultController;
			if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0)
			{
				CurrentSpinController = freeSpinController;
			}
			
			// Adds a spin-complete handler component to this GameObject and links it back to this
			// view.
			DefaultSpinCompleteHandler spinComplete = gameObject.AddComponent<DefaultSpinCompleteHandler>();
			spinComplete.Initialize(this);
			SpinCompleteHandler = spinComplete;
		}
		
		public override IEnumerator PlayOpeningAnimation()
		{
			MetaData metaData = (MetaData)GameManager.GetInstance().GetMetaData();
			// For crash situations where the metadata is still holding a game over (e.g. mid-auto spin crash)
			if (metaData.InGameOver)
			{
				DotNetMobileServer.GetInstance().Frontier_Hilo_Acknowledge_Gameover(
					metaData.HiloGameOverState.totalWon, 
					() => metaData.clearGameOverState());
			}
			
			SoundManager.GetInstance().SwitchMusic(ConfigManager.Config.GetBundleForGame("Frontier"), SoundList.SFX_frontier_music_intro, 0.5f, 0.0f, 0.0f, false);
			
			yield return new WaitForSeconds(OPENING_ANIMATION_DELAY);
			
			// BG must already exist from BuildMPF. This animates it away from the scale set by
			// SetInitialMPFScale.
			yield return StartCoroutine(AnimateMPFToProperScale(BG));
			
			yield return new WaitForSeconds(OPENING_ANIMATION_DELAY);
			yield return StartCoroutine(Base_SlotsSubView_PlayOpeningAnimation());	
		}
		#endregion

		#region Frontier Loading
		protected IEnumerator BuildMPF()
		{
			//load MPF BG
			yield return AssetBundleManager.GetAssetFromBundle(
				ConfigManager.Config.GetBundleForGame("Frontier"), 
				"prefabs/Slots/MPF/FrontierFortuneMPFBG", 
				(GameObject prefab) =>
				{
					BG = viewAnchors.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, Vector3.zero);
				},false,false,false,true);		
			
			yield return AssetBundleManager.GetAssetFromBundle(
				ConfigManager.Config.GetBundleForGame("Frontier"), 
				"prefabs/Slots/MPF/AmbientFF", 
				(GameObject prefab) =>
				{
					prefab = Instantiate(prefab);
					prefab.transform.parent = BG.transform;
					prefab.transform.localPosition = Vector3.zero;
					
					// Moves these two ambient children onto the ReelsBG layer, leaving their
					// siblings on their existing layer.
					prefab.transform.FindChild("Dust2").gameObject.layer = LayerMask.NameToLayer("ReelsBG");
					prefab.transform.FindChild("TumbleWeed2").gameObject.layer = LayerMask.NameToLayer("ReelsBG");
					
			},false,false,false,true);

			// Runs after both loads so the starting scale applies to BG with the ambient effects
			// attached. PlayOpeningAnimation later animates it to its final scale.
			SetInitialMPFScale(BG);
		}

		protected override IEnumerator BuildGameView(Transform subViewRenderPlaneParent, float xOffset, float yOffset, float reelSpacing)
		{	
			// The base reel view is built first. The payline material and accumulators are then
			// added on top of it.
			yield return StartCoroutine(Base_SlotsSubView_BuildGameView(subViewRenderPlaneParent, xOffset, yOffset, reelSpacing));
			
			//Load the payline material into the base class
			yield return AssetBundleManager.GetAssetFromBundle(
				ConfigManager.Config.GetBundleForGame("Frontier"), 
				"Materials/FrontierPayLineMaterial", 
				(Material plMaterial) => 
				{
					// Stored for generatePayline, which therefore depends on this load having
					// finished.
					paylineMaterial = plMaterial;
				},false,false,false,true);
			
			// Looks up the registered controller by the AccumulatedFreeSpinController type. The
			// callback casts it to read the accumulated symbol count.
			ISpinController freeSpinController = GetSpinController<AccumulatedFreeSpinController>();
			yield return StartCoroutine(SlotsAccumulatorFactory.CreateFreeSpinAccumulator(
				"Frontier"
				, sidebarController
				, delegate(GameObject accumulator) 
				{
					TextIconAccumulator tiAccumulator = accumulator.GetComponent<TextIconAccumulator>();
					
					// Colour channels are given as byte values divided by 255 to fit Unity's 0 to
					// 1 range, for example 196/255 ≈ 0.77.
					tiAccumulator.SetColor(new Color(22f/255f,119f/255f,196f/255f),new Color(98f/255f,203f/255f,1f));
					tiAccumulator.SetOffset(new Vector3 (-10f, 22f, 0f));
					tiAccumulator.SetAccumulation(((AccumulatedFreeSpinController)freeSpinController).freeSpinSymbolsAccumulated);
				}
			));
			
			//Load loyalty accumulator into sidebar
			yield return StartCoroutine(AccumulatorFactory.CreateLoyaltyAccumulator(sidebarController, delegate (GameObject accumulator) {
				loyaltyAccumulator = accumulator.GetComponent<LoyaltyBarAccumulator>();
				loyaltyAccumulator.Setup(
					PlayerProgressManager.GetInstance().loyaltyAccumulatorBalance,
					PlayerProgressManager.GetInstance().loyaltyIsAvailable
					);
				}, 
				true)
			);
		}
		#endregion 

		public override void generatePayline(IPayLine target, int payline)
		{
			// Builds the line with fixed offsets, the visible symbols per reel, the reel X offset
			// and the material loaded in BuildGameView.
			target.BuildPayLine(-53f, payline, getVisibleSymbolsPerReel(), gameViewXOffset, paylineMaterial, 0f, -30f);
		}

		protected override IEnumerator AllPaylineLevelCelebration(string level, long totalWinnings)
		{
			// Only MEDIUM and HUGE add their own sound. SMALL, EPIC and any other level go
			// straight to the base celebration, which runs in every case.
			switch (level)
			{
				case "SMALL":
					break;
				case "MEDIUM":
				{
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Frontier"), SoundList.SFX_frontier_award_med);

					break;
				}
				case "HUGE":
				{	
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Frontier"), SoundList.SFX_frontier_award_large);

					break;

				}
				case "EPIC":
					break;
			}
			yield return StartCoroutine(Base_SlotsSubView_AllPaylineLevelCelebration(level,totalWinnings));
		}


		public override IEnumerator ShowAllPaylineWin(ISpinResult spinResult)
		{
			// Picks one of five consecutive entries starting at SFX_frontier_Index205, since rand
			// is 0 to 4.
			int rand = UnityEngine.Random.Range(0,5);
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Frontier"), SoundList.SFX_frontier_Index205 + rand, 1f);
			yield return StartCoroutine(Base_SlotsSubView_ShowAllPaylineWin(spinResult));
		}


		protected override IEnumerator SpinResultHelper(ISpinResult spinResult)
		{
			
			// The base helper is started but not waited on. This coroutine returns after about 0.1
			// s while the base helper may still be running.
			base.StartCoroutine(Base_SlotsSubView_SpinResultHelper(spinResult));
			
			yield return new WaitForSeconds (0.1f);

			yield return null;
		}

		private float currentAlpha = 1f;
		public override IEnumerator coKillPaylineCycle()
		{
			yield return StartCoroutine(Base_SlotsSubView_coKillPaylineCycle());
			currentAlpha = 1f;
			// This local lookup by the SlotsBG tag is separate from the BG field built in
			// BuildMPF. Its alpha is reset to fully opaque after the payline cycle ends.
			GameObject BG = GameObject.FindGameObjectWithTag("SlotsBG");
			ScreenUtils.DimObjectNonRecursively(BG, currentAlpha);
		}
	}
}
