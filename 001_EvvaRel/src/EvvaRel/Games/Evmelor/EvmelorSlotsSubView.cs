/*
 * Runs one five-reel slot game on top of the base SlotsSubView, supplying its reel geometry,
 * symbol pools, sounds, backgrounds and effects. PrepareView sets the payline count, seeds state
 * and spin controllers from game metadata, then builds the base view, the MPF background, the
 * reels and the spin button in that order; BuildGameView needs mpf from BuildMPF as its parent.
 * One test, saved FreeSpinState[0].NumRemainingFreeSpins above zero, picks the starting spin
 * controller, the night or day background and whether popsicle is hidden. Reel-stop callbacks
 * drive landing sounds, the blurred reflection children under mpf and stacked-wild effects, while
 * StopSpin staggers reel stops and adds anticipation once earlier reels have shown bonus symbols.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using System.Linq;
using EvvaRel.Audio;

namespace EvvaRel.Games.Evmelor
{
	public class EvmelorSlotsSubView : SlotsSubView
	{
		private const float OPENING_ANIMATION_DELAY = 0.25f;
		private const int NUMBER_OF_REELS = 5;
		private const int SYMBOLS_PER_REEL = 13;
		protected const float SYMBOL_HEIGHT = 250.0f;
		/// <summary>
		/// Orange text prefab loaded from Resources by CreateFreeSpinsMsgs; only the instance below
		/// is shown on screen.
		/// </summary>
		private GameObject extraWildsPrefabText;
		/// <summary>
		/// Free-spin message created by CreateFreeSpinsMsgs at y -400, the same y that
		/// hideFreeSpinText slides it back to.
		/// </summary>
		public GameObject extraWildsTextInstance;
		/// <summary>
		/// Root of the background; ambient effects and the BlurredSymbols reflection children live
		/// under it, so it must exist before those helpers run.
		/// </summary>
		public GameObject mpf;
		public bool freeSpinBGCreated;
		public bool wasInFreeSpinMode = false;
		/// <summary>
		/// Counts reels that have landed a bonus symbol in the current spin; it is reset when reel
		/// 0 stops and picks which bonus landing sound plays.
		/// </summary>
		private int freeSpinSymbolsDisplayed = 0;
		/// <summary>
		/// Cleared to zero whenever the free-spin background is built.
		/// </summary>
		public int freeSpinsCount = 0;
		private static Dictionary<string, int> eas;

		public override List<string> GetBundleDependencies()
		{
			// Adds the shared "main" bundle and this game's bundle to whatever the base class
			// needs.
			List<string> bundleDependencies = base.GetBundleDependencies();
			bundleDependencies.AddRange(new List<string>() {
				"main", ConfigManager.Config.GetBundleForGame("Evmelor")
			});

			return bundleDependencies;
		}

		protected override void SetupAvailableSymbolsPerReel()
		{
			// Five identical pools of twelve symbols, one per reel, matching NUMBER_OF_REELS.
			AvailableSymbolsPerReel = new string[][]{
				new string[] {"Minor1", "Minor2", "Minor3", "Minor4", "Minor5", "Minor6", "Major1", "Major2", "Major3", "Major4", "Wild", "Bonus"},
				new string[] {"Minor1", "Minor2", "Minor3", "Minor4", "Minor5", "Minor6", "Major1", "Major2", "Major3", "Major4", "Wild", "Bonus"},
				new string[] {"Minor1", "Minor2", "Minor3", "Minor4", "Minor5", "Minor6", "Major1", "Major2", "Major3", "Major4", "Wild", "Bonus"},
				new string[] {"Minor1", "Minor2", "Minor3", "Minor4", "Minor5", "Minor6", "Major1", "Major2", "Major3", "Major4", "Wild", "Bonus"},
				new string[] {"Minor1", "Minor2", "Minor3", "Minor4", "Minor5", "Minor6", "Major1", "Major2", "Major3", "Major4", "Wild", "Bonus"}
			};
		}

		public override string GameName()
		{
			return "Evmelor";
		}

		protected override int NumReels()
		{
			return NUMBER_OF_REELS;
		}

		public override float SymbolHeight()
		{
			return SYMBOL_HEIGHT;
		}

		public override int getVisibleSymbolsPerReel()
		{
			// Four visible rows per reel; StopSpin, coHandleBonusHighlights and generatePayline
			// all loop over this count.
			return 4;
		}

		public override void InitializeSpinControllers(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
		{
			// Both controllers are always added; the base controller is the default and the
			// free-spin one is chosen only when the saved state has free spins left, so a null or
			// empty FreeSpinState keeps the base controller.
			SpinControllers = new List<ISpinController>();
			var evmelorReelController = AddSpinController<EvmelorSlotsSpinController>(slotsState);
			var freeSpinReelController = AddSpinController<EvmelorFreeSpinController>(slotsState);
			CurrentSpinController = evmelorReelController;
			if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0 && slotsState.FreeSpinState[0].NumRemainingFreeSpins > 0)
			{
				CurrentSpinController = freeSpinReelController;
			}

			// A new handler component is added on each call, and it is given this view before
			// being stored.
			EvmelorSpinCompleteHandler spinCompleteHandler = gameObject.AddComponent<EvmelorSpinCompleteHandler>();
			spinCompleteHandler.Initialize(this);
			SpinCompleteHandler = spinCompleteHandler;
		}

		public override void OnSpinStart()
		{
			// Each mode starts its own looping reel sound (looping flag true); OnSpinComplete
			// stops the loop matching the mode at that time.
			if (CurrentSpinController.IsFreeSpinMode())
			{
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Evmelor"), SoundList.evmelor_audio_reelspin_1b_spin_loop_freespins, .5f, 0f, true);
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Evmelor"), SoundList.evmelor_audio_reelspin_1a_ratchet_release_freespins, .5f);

				// Reflections are hidden reel by reel as reels stop during free spins, so they are
				// switched back on shortly after the spin starts.
				StartCoroutine(delayReflectionSymbolStart());
			}
			else
			{
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Evmelor"), SoundList.evmelor_audio_reelspin_1b_spin_loop, .5f, 0f, true);
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Evmelor"), SoundList.evmelor_audio_reelspin_1a_ratchet_release, .5f);
			}
		}
		private IEnumerator delayReflectionSymbolStart(){
			// The 0.4 second delay runs before all five reflection children are re-enabled.
			yield return new WaitForSeconds(0.4f);
			startReflectionSymbols();
		}

		protected override void preloadSoundFiles()
		{
			// Caches clips 1 through 5 of each reel-landing family; OnIndexedReelStopped picks
			// only from the first four.
			for (int i = 1; i < 6; i++)
				SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Evmelor"), string.Format("Audio/evmelor_audio_index_{0}", i), null);
			for (int i = 1; i < 6; i++)
				SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Evmelor"), string.Format("Audio/evmelor_audio_ReelIndex_alt_{0}", i), null);
			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Evmelor"), SoundList.evmelor_audio_freespin_symbol_01, null);
			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Evmelor"), SoundList.evmelor_audio_freespin_symbol_02, null);
			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Evmelor"), SoundList.evmelor_audio_freespin_symbol_03, null);
			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Evmelor"), SoundList.evmelor_audio_freespin_symbol_04, null);
			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Evmelor"), SoundList.evmelor_audio_freespin_symbol_05, null);
		}

		public override void OnIndexedReelStopped(int index, List<string> symbols)
		{
			// Reel 0 stopping marks the start of a new spin, so the bonus landing count starts
			// again.
			if (index == 0) 
			{
				freeSpinSymbolsDisplayed = 0;
			}
			// First bonus reel plays a random one of symbol_01 to symbol_03 (Range(0, 3) gives 0,
			// 1 or 2), the second plays symbol_04, and the third and later play symbol_05; the
			// offset arithmetic needs those SoundList members to stay consecutive.
			if (symbols.Contains("Bonus"))
			{
				if (freeSpinSymbolsDisplayed == 0)
				{
					int randomSoundIndex = UnityEngine.Random.Range(0, 3);
					freeSpinSymbolsDisplayed++;
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Evmelor"), (SoundList)((int)SoundList.evmelor_audio_freespin_symbol_01 + randomSoundIndex));
				} 
				else if (freeSpinSymbolsDisplayed == 1)
				{
					freeSpinSymbolsDisplayed++;
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Evmelor"), SoundList.evmelor_audio_freespin_symbol_04);
				}
				else if (freeSpinSymbolsDisplayed >= 2)
				{
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Evmelor"), SoundList.evmelor_audio_freespin_symbol_05);
				}
			}
			// Integer Random.Range excludes its upper bound, so randomIndex is 0 to 3 and selects
			// index_1 to index_4 or alt_1 to alt_4.
			int randomIndex = Random.Range(0, 4);
			if (!CurrentSpinController.IsFreeSpinMode())
			{
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Evmelor"), (SoundList)((int)SoundList.evmelor_audio_index_1 + randomIndex));
			}
			else
			{
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Evmelor"), (SoundList)((int)SoundList.evmelor_audio_ReelIndex_alt_1 + randomIndex), 1f);
			}

			if (CurrentSpinController.IsFreeSpinMode())
			{
				// Reflection children are numbered from 1, so reel 0 hides BlurredSymbols1.
				stopReflectionSymbol(index+1);

				// The loop leaves the flag true only when every entry in symbols is "Wild"; it
				// stops at the first other symbol, and an empty list keeps it true.
				bool allTopRowSymbolsAreWilds = true;
				for(int i = 0; i < symbols.Count; i++)
				{
					allTopRowSymbolsAreWilds = symbols[i] == "Wild";
					if(!allTopRowSymbolsAreWilds)
					{
						break;
					}
				}
				if(allTopRowSymbolsAreWilds)
				{
					// The effect is parented to the stopped reel captured by index, then raised
					// 2.5 symbol heights (2.5 × 250 = 625 units).
					AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Evmelor"), "FX/StackedWilds", (GameObject prefab) =>
					{
						GameObject stackedEffect	= UnityEngine.Object.Instantiate(prefab);
						stackedEffect.transform.parent		= slotReels [index].transform;
						stackedEffect.transform.localPosition = new Vector3(0, SymbolHeight () * 2.5f, 0);
					});
				}
			}
		}

		public override void OnSpinComplete()
		{
			if (CurrentSpinController.IsFreeSpinMode())
			{
				// The free-spin and base loops are separate sounds, so the one stopped must match
				// the one started in OnSpinStart.
				SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.evmelor_audio_reelspin_1b_spin_loop_freespins);	
			}
			else
			{
				SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.evmelor_audio_reelspin_1b_spin_loop);	
			}
		}

		protected override List<string> GetAdditionalGenericMessages()
		{
			return new List<string>() {
				"40 PAYLINES!",
				"STACKED WILDS!",
				"3 or more Free Spin Symbols gets Bonus"
			};
		}


		public override void handleFreeSpinInstantSound ()
		{
		}
		public override void handleFreeSpinAccumulatedSound ()
		{
		}

		public override IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
		{
			//Stop reels one-by-one; once more than one bonus symbol has landed, play anticipation animation before each following reel
			int bonusSymbols = 0; //Keeps track of overall bonus symbols displayed
			// Bonus detection reads spinResult.ReelsBySymbolIndex, while reels are stopped with
			// the reelsBySymbolIndex argument.
			int bonusInReel = 0; //Simple flag to know if a bonus symbol is in this reel (used to play anticipation animation correctly)

			for (int reelIndex = 0; reelIndex < slotReels.Length; reelIndex++)
			{
				SlotReel sr = slotReels[reelIndex];

				for(int symbolIndex = 0; symbolIndex < getVisibleSymbolsPerReel(); symbolIndex++)
				{
					if(IsCardBonus(spinResult.ReelsBySymbolIndex[reelIndex][symbolIndex]))
					{
						bonusInReel = 1;
						break;
					}
				}

				// bonusSymbols counts reels with a bonus, not symbols, and is updated only after
				// this test. With bonus symbols on reels 0 and 1, reels 2, 3 and 4 each get a
				// two-second anticipation, hit or fail depending on their own bonus.
				if(bonusSymbols > 1)
				{
					// The anticipation effect is placed 2.5 symbol heights (625 units) above the
					// reel's world position.
					Vector3 pos = sr.transform.position + (Vector3.up * (SymbolHeight() * 2.5f));

					if(bonusInReel > 0)
					{
						sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_HIT;
						SlotsEffectsManager.GetInstance().CreateAnticipationEffect(true, GameName(), pos);
					}
					else
					{
						sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_FAIL;
						SlotsEffectsManager.GetInstance().CreateAnticipationEffect(false, GameName(), pos);
					}
					yield return new WaitForSeconds(2);
				}

				bonusSymbols += bonusInReel;
				bonusInReel = 0; //Reset bonusInReel flag

				// The reel's own stop runs as a separate coroutine that is not awaited, so the
				// next reel starts stopping after the 0.3 second gap.
				StartCoroutine(sr.StopSpin(reelsBySymbolIndex[reelIndex]));
				SendStopAlert(reelIndex,reelsBySymbolIndex);

				yield return new WaitForSeconds(0.3f);
			}
		}
		public IEnumerator hideFreeSpinText()
		{
			yield return new WaitForSeconds (2);
			// Waits two seconds, then slides the message back down to y -400 in 0.3 seconds;
			// extraWildsTextInstance must already exist, so this only works after
			// CreateFreeSpinsMsgs.
			extraWildsTextInstance.transform.localPositionTo(0.3f, new Vector3(extraWildsTextInstance.transform.localPosition.x, -400, extraWildsTextInstance.transform.localPosition.z), false);
		}
	

		public override void generatePayline(IPayLine target, int payline)
		{			
			// Builds each payline across the four visible rows, using the material that
			// BuildGameView loads from the game bundle.
			target.BuildPayLine(-53, payline, getVisibleSymbolsPerReel(), gameViewXOffset, paylineMaterial);
		}

		protected override IEnumerator AllPaylineLevelCelebration(string level, long totalWinnings)
		{
			// SMALL picks small_1 or small_2, MEDIUM picks one of three medium clips, and HUGE and
			// EPIC share the large clip; any other level plays nothing, but the base celebration
			// always runs afterward.
			switch (level)
			{
				case "SMALL":
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Evmelor"), (SoundList)((int)SoundList.evmelor_audio_mpf_award_small_1 + Random.Range(0, 2)));
					break;
				case "MEDIUM":
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Evmelor"), (SoundList)((int)SoundList.evmelor_audio_mpf_award_medium_1 + Random.Range(0, 3)));
					break;
				case "HUGE":
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Evmelor"), SoundList.evmelor_audio_mpf_award_large);
					break;
				case "EPIC":
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Evmelor"), SoundList.evmelor_audio_mpf_award_large);
					break;
			}

			yield return StartCoroutine(Base_SlotsSubView_AllPaylineLevelCelebration(level, totalWinnings));
		}

		public override IEnumerator PrepareView()
		{
			// Set before the base PrepareView runs, so the base setup sees 40 paylines.
			NUMBER_OF_PAYLINES = 40;
			MetaData metaData = (MetaData)GameManager.GetInstance().GetMetaData();
			// State and controllers are set up before base preparation; InitializeSpinControllers
			// reads FreeSpinState to choose the starting controller.
			SetInitialState(metaData.SlotsState);
			InitializeSpinControllers(metaData.SlotsState);

			yield return StartCoroutine(Base_SlotsSubView_PrepareView());
			
			// BuildMPF must finish first because BuildGameView is parented to mpf.transform.
			yield return StartCoroutine(BuildMPF());

			yield return StartCoroutine(BuildGameView(mpf.transform, reelsXOffset, reelsYOffset, reelSpacing));

			yield return StartCoroutine(CreateSpinButton("main", "Prefabs/Widgets/SpinButton"));

			// Controllers are activated only after the view, background, reels and spin button
			// exist.
			ActivateSpinControllers();
			InitializationHasCompleted();
		}

		public override IEnumerator PlayOpeningAnimation()
		{
			// If there's no last result, play the opening music
			State metaData = (State)this.metaData.GetState ("SlotsState");
			// Opening music plays only when there is no saved state or no last spin result.
			if (metaData == null || metaData.LastSpinResult == null) {
				SoundManager.GetInstance().SwitchMusic(ConfigManager.Config.GetBundleForGame("Evmelor"), SoundList.evmelor_audio_theme, .5f, 0, 0, false);
			}

			// Scales the background to size, pauses OPENING_ANIMATION_DELAY, then runs the base
			// opening.
			yield return StartCoroutine(AnimateMPFToProperScale(mpf));
			yield return new WaitForSeconds(OPENING_ANIMATION_DELAY);
			yield return StartCoroutine(Base_SlotsSubView_PlayOpeningAnimation());
		}

		public override void ShowPaytable()
		{
			// The paytable prefab comes from the game bundle and is configured in the callback
			// once the dialog exists.
			DialogManager.GetInstance().ShowDialogInAssetBundle(ConfigManager.Config.GetBundleForGame("Evmelor"),"prefabs/Paytable/PaytableDialogEvmelor", delegate(Dialog d) {
				PaytableDialog paytableDialog = d.GetComponent<PaytableDialog>();
				paytableDialog.SetSpriteCollection("Evmelor", this);
				paytableDialog.gameName = "Evmelor";
			});
		}

		protected override void CreateHighlightEffectForPayline(GameObject symbolObj, bool isWildCard = false, float width = 320, float height = 340)
		{
			// Highlights use the subview-to-main offset, shifted 10 units left and 75 up, the same
			// shift coHandleBonusHighlights uses.
			Vector3 offset = subviewToMainOffset + Vector3.left * 10f + Vector3.up * 75;
			if(isWildCard)
			{
				// A wild highlight with no symbol object does nothing; the non-wild branch is
				// likewise skipped on null.
				if(symbolObj == null)
				{
					return;
				}
				GameObject wild = SlotsEffectsManager.GetInstance().CreateWildParticleEffect(symbolObj.transform.position + offset);
				// The "Boxes" child particle renderer gets the gradient material from Resources,
				// which needs that child and resource to exist.
				ParticleSystem parSystem = wild.transform.Find("Boxes").GetComponent<ParticleSystem>();
				parSystem.GetComponent<Renderer>().material = Resources.Load("Materials/Rectangle_Gradient") as Material;
			}
			else if(symbolObj != null)
			{
				BoxParticles boxParticles = SlotsEffectsManager.GetInstance().CreateBoxParticleEffect(symbolObj.transform.position + offset, 320, 340);
				// After creation the box is resized to one symbol height (250) by 350 wide.
				boxParticles.boxHeight = SymbolHeight();
				boxParticles.boxWidth = 350;			
			}
		}

		public override IEnumerator coHandleBonusHighlights(ISpinResult spinResult)
		{
			// Waits one frame before calculating the offset and scanning the reels.
			yield return null;
			CalculateOffset();
			for (int i = 0; i < slotReels.Length; i++)
			{
				for(int j = 0; j < getVisibleSymbolsPerReel(); j++)
				{
					// Bonus symbols are visited reel by reel, then row by row, and each highlight
					// is awaited before its bounce, so highlights play one after another.
					if(IsCardBonus(spinResult.ReelsBySymbolIndex[i][j]))
					{
						GameObject symbolObj = SlotReels[i].getSymbolByLocation(j);
						Vector3 offset = subviewToMainOffset + Vector3.left * 10f + Vector3.up * 75;
						if(symbolObj != null)
						{
							GameObject wild = SlotsEffectsManager.GetInstance().CreateWildParticleEffect(symbolObj.transform.position + offset);
							ParticleSystem parSystem = wild.transform.Find("Boxes").GetComponent<ParticleSystem>();
							parSystem.GetComponent<Renderer>().material = Resources.Load("Materials/Rectangle_Gradient") as Material;
							yield return StartCoroutine(SlotsEffectsManager.GetInstance().coHighLightSymbol(symbolObj, i, j, Color.white, GameID));
							SlotsEffectsManager.GetInstance().BounceTargetObject(symbolObj, Vector3.zero, 1.5f, 9, 5.0f);
						}
					}
				}
			}
		}
			
		protected override IEnumerator BuildSlotReels(int numberOfReels, float xOffset, float yOffset, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState, string slotSymbolPrefab = "prefabs/Slots/Reels/SlotSymbol", int[][] recoveredReelsBySymbolIndex = null)
		{
			// In free-spin state the default symbol prefab path is always used, whatever the
			// caller passed.
			if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0 && slotsState.FreeSpinState[0].NumRemainingFreeSpins > 0)
			{
				yield return StartCoroutine(Base_SlotsSubView_BuildSlotReels(numberOfReels, xOffset, yOffset, slotsState, "prefabs/Slots/Reels/SlotSymbol", recoveredReelsBySymbolIndex));
			} else {
				yield return StartCoroutine(Base_SlotsSubView_BuildSlotReels(numberOfReels, xOffset, yOffset, slotsState, slotSymbolPrefab, recoveredReelsBySymbolIndex));
			}
		}

		protected IEnumerator BuildMPF()
		{
			State metaData = (State)this.metaData.GetState("SlotsState");
			if (metaData.FreeSpinState != null && metaData.FreeSpinState.Length > 0 && metaData.FreeSpinState[0].NumRemainingFreeSpins > 0)
			{
				// Set before the free-spin background loads; nothing here clears it.
				freeSpinBGCreated = true;
				yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Evmelor"), "prefabs/Slots/FreeSpinMPF/EvmelorFSBG", (GameObject prefab) =>
				{
					// Both branches anchor the background middle-center at (-5, 5, -50) and add it
					// to viewObjects.
					mpf = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(-5f, 5f, -50f));

					SetInitialMPFScale(mpf);
					viewObjects.Add(mpf);
				});

				// Hides all five reflection children; these lookups need mpf, which the load
				// callback above assigns.
				stopReflectionSymbol(1);
				stopReflectionSymbol(2);
				stopReflectionSymbol(3);
				stopReflectionSymbol(4);
				stopReflectionSymbol(5);

				freeSpinsCount = 0;
				// The message is created off-screen at y -400.
				CreateFreeSpinsMsgs();
				// The night effect goes with the free-spin background and the day effect with the
				// normal one.
				yield return StartCoroutine(createNightTimeAmbientEffect());

			}
			else
			{
				yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Evmelor"), "prefabs/Slots/MPF/EvmelorMPFBG", (GameObject prefab) =>
				{
					mpf = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(-5f, 5f, -50f));

					SetInitialMPFScale(mpf);
					viewObjects.Add(mpf);
				});
				yield return StartCoroutine(createDaytimeAmbientEffect());
			}
		}

		protected override IEnumerator BuildGameView(Transform subViewRenderPlaneParent, float xOffset, float yOffset, float reelSpacing)
		{
			yield return StartCoroutine(Base_SlotsSubView_BuildGameView(subViewRenderPlaneParent, xOffset, yOffset, reelSpacing));
			State metaData = (State)this.metaData.GetState("SlotsState");
			if (metaData.FreeSpinState != null && metaData.FreeSpinState.Length > 0 && metaData.FreeSpinState[0].NumRemainingFreeSpins > 0)
			{
				// popsicle is hidden while free spins remain.
				popsicle.gameObject.SetActive(false);
			}

			// Setup loyalty accumulator
			yield return StartCoroutine(AccumulatorFactory.CreateLoyaltyAccumulator(sidebarController,
				(GameObject accumulator) => {
					loyaltyAccumulator = accumulator.GetComponent<LoyaltyBarAccumulator>();

					loyaltyAccumulator.Setup(
						PlayerProgressManager.GetInstance().loyaltyAccumulatorBalance,
						PlayerProgressManager.GetInstance().loyaltyIsAvailable
					);
				}
				, true)
			);

			//Setup PayLinesMaterial and save it in a variable
			yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Evmelor"), "Materials/EvmelorPayLineMaterial", (Material plMaterial) =>
			{
				// Stored for later use by generatePayline.
				paylineMaterial = plMaterial;
			});

		}
		public IEnumerator createNightTimeAmbientEffect()
		{
			yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Evmelor"), "FX/EvmeLorNighttimeAmbient", (GameObject prefab) =>
			   {
				   // The night effect is parented to mpf at z -1 and moved to the "SubView" layer;
				   // the day effect below sits at the origin and keeps its prefab layer.
				   prefab = UnityEngine.Object.Instantiate(prefab);
				   prefab.transform.parent = mpf.transform;
				   prefab.transform.localPosition = new Vector3(0, 0, -1);
				   prefab.transform.localScale = Vector3.one;
				   prefab.layer = LayerMask.NameToLayer("SubView");
			   });	
		}
		public IEnumerator createDaytimeAmbientEffect()
		{
			yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Evmelor"), "FX/EvmeLorDaytimeAmbient", (GameObject prefab) =>
			   {
				   prefab = UnityEngine.Object.Instantiate(prefab);
				   prefab.transform.parent = mpf.transform;
				   prefab.transform.localPosition = Vector3.zero;
				   prefab.transform.localScale = Vector3.one;
			   });	
		}

		private IEnumerator ScaleBounceIn(GameObject go, float targetScale)
		{
			// Starts at zero, overshoots to 1.3 times the target in 0.4 seconds with CubicIn, then
			// settles over 0.3 seconds with BackOut; with targetScale 1 it goes 0, then 1.3, then
			// 1. The z scale stays 1.
			go.transform.localScale = new Vector3(0, 0, 1);
			go.transform.scaleTo(0.4f, new Vector3(targetScale * 1.3f, targetScale * 1.3f, 1), false).easeType = GoEaseType.CubicIn;
			yield return new WaitForSeconds(0.4f);
			go.transform.scaleTo(0.3f, new Vector3(targetScale, targetScale, 1), false).easeType = GoEaseType.BackOut;
		}

		public void CreateFreeSpinsMsgs() 
		{
			extraWildsPrefabText = Resources.Load("Prefabs/System/CoopText-Orange") as GameObject;
			// Attached under the view's lower-center anchor, scaled to 0.75, and placed at y -400,
			// where hideFreeSpinText later returns it.
			extraWildsTextInstance = extraWildsPrefabText.AddAndPosition (viewAnchors.lowerCenter.gameObject);
			extraWildsTextInstance.transform.localScale = new Vector3 (0.75f, 0.75f, 0.75f);
			extraWildsTextInstance.transform.localPosition = new Vector3(0, -400, -225f);
			var textMesh = extraWildsTextInstance.GetComponent<tk2dTextMesh>();
			textMesh.maxChars = 20;
			textMesh.scale = new Vector3(.5f, .5f, 1f);
			textMesh.SetText("20 WILDS ADDED\nAFTER EVERY SPIN!");
		}
		public void stopReflectionSymbol(int symbol){
			// Looks up BlurredSymbols/BlurredSymbols{n} under mpf and silently skips a missing
			// child.
			var reflSymbol = mpf.transform.FindChild("BlurredSymbols/BlurredSymbols"+symbol);
			if(reflSymbol != null){
				reflSymbol.gameObject.SetActive(false);

			}
		}
		public void startReflectionSymbols(){
			// Mirrors stopReflectionSymbol, re-enabling children 1 to 5 and skipping any that are
			// missing.
			System.Action<int> startReflSymb = (int x) => {
				var reflSymbol = mpf.transform.FindChild("BlurredSymbols/BlurredSymbols"+x);
				if(reflSymbol != null){
					reflSymbol.gameObject.SetActive(true);
				}
			};
			startReflSymb(1);
			startReflSymb(2);
			startReflSymb(3);
			startReflSymb(4);
			startReflSymb(5);

		}
		public List<GameObject> GetViewObjects(){
			// Returns the view's own list, not a copy, so changes made by callers affect
			// viewObjects.
			return this.viewObjects;
		}
	}
}
