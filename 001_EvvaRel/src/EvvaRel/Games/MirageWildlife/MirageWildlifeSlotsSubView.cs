/*
 * Drives one five-reel, four-row slot game: it loads the game's bundle assets, builds the
 * background, paylines and reels, and switches between a day mode for normal spins and a night
 * mode for free spins. PrepareView runs setup in a fixed order: reel strips and spin controllers
 * come first, then BuildMPF creates the background that BuildGameView and BuildSlotReels hang the
 * reels and payline materials on. During play, reel-stop callbacks count reels showing BONUS to
 * pick sounds. A saved choice state reopens the free-spin dialog where a wild animal is picked.
 * That choice flows through UpdateWildAnimal into per-animal bit masks that every reel applies,
 * while the volcano animators of bonus symbols are kept in a shared list and switched between
 * Active and Idle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using System.Linq;
using System;
using EvvaRel.Games.MirageWildlife;
using EvvaRel.Audio;
using SlotsModels = DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;

namespace EvvaRel.Games.MirageWildlife
{
	/// <summary>
	/// Game-specific slot view on top of SlotsSubViewBase; most members override base hooks to
	/// supply this game's layout numbers, sounds and reel construction.
	/// </summary>
	public class MirageWildlifeSlotsSubView : SlotsSubViewBase
	{
		/// <summary>
		/// Seconds HandleFreespinChoice waits between switching to the free-spin music and showing
		/// the wild-choice dialog.
		/// </summary>
		public const float FREESPIN_DIALOG_DELAY_INTERVAL = 1f;

		private const float OPENING_ANIMATION_DELAY = 0.25f;
		private const int NUMBER_OF_REELS = 5;
		/// <summary>
		/// Visible rows per reel, returned by getVisibleSymbolsPerReel and used by payline building
		/// and MarkBonusSymbols.
		/// </summary>
		private const int NUMBER_SYMBOLS_PER_REEL = 4;
		private const int SYMBOLS_PER_REEL = 13;
		private const float SYMBOL_HEIGHT = 250f;
		/// <summary>
		/// Name that marks a free-spin symbol; IsCardBonus matches it as a substring, while
		/// OnIndexedReelStopped looks for it as a whole list entry.
		/// </summary>
		private const string FREEBONUS = "BONUS";

		/// <summary>
		/// 21 day symbols followed by their 21 "fs"-prefixed night variants; every reel gets this
		/// same array in SetupAvailableSymbolsPerReel.
		/// </summary>
		private string[] GameSymbols =
		{
			"WILD_0",
			"WILD_1",
			"WILD_2",
			"WILD_3",
			"LOGO",
			"DOLPHIN_0",
			"DOLPHIN_1",
			"DOLPHIN_2",
			"DOLPHIN_3",
			"TIGER_0",
			"TIGER_1",
			"TIGER_2",
			"MACAW_0",
			"MACAW_1",
			"ACE",
			"KING",
			"QUEEN",
			"JACK",
			"TEN",
			"NINE",
			FREEBONUS,
			"fsWILD_0",
			"fsWILD_1",
			"fsWILD_2",
			"fsWILD_3",
			"fsLOGO",
			"fsDOLPHIN_0",
			"fsDOLPHIN_1",
			"fsDOLPHIN_2",
			"fsDOLPHIN_3",
			"fsTIGER_0",
			"fsTIGER_1",
			"fsTIGER_2",
			"fsMACAW_0",
			"fsMACAW_1",
			"fsACE",
			"fsKING",
			"fsQUEEN",
			"fsJACK",
			"fsTEN",
			"fsNINE",
			"fsBONUS"
		};

		public readonly string burstPrefabName = "FX/StackedBonusBurstEffectJBS";
		public readonly string wildFramePrefabName = "FX/StackedWildBurstEffectJBS";
		/// <summary>
		/// Prefixes used to build WildAnimalMasks; a symbol belongs to an animal when its name
		/// starts with one of these, ignoring case, so DOLPHIN covers DOLPHIN_0 to DOLPHIN_3.
		/// </summary>
		public readonly string[] WildAnimals = new string[] { "DOLPHIN", "TIGER", "MACAW" };

		/// <summary>
		/// Vertical offset handed to each BuildPayLine call; serialized so it can be set in the
		/// inspector.
		/// </summary>
		[SerializeField]
		private float PLoffsetScreenCenter = -110f;
		private readonly float PLxOverflow = -10;

		/// <summary>
		/// Background root created by BuildMPF; PrepareView passes its transform to BuildGameView,
		/// so it must exist before that step runs.
		/// </summary>
		private GameObject mpf;
		/// <summary>
		/// Taken from the background object in BuildMPF; SetNightTime drives its IsNight parameter.
		/// </summary>
		private Animator bgAnimator;
		/// <summary>
		/// Loaded in BuildGameView; SetNightTime picks one of the two as the active payline
		/// material.
		/// </summary>
		private Material DayPaylineMaterial;
		private Material NightPaylineMaterial;
		public int freeSpinsCount;
		/// <summary>
		/// Number of reels in the current spin whose stopped symbols include BONUS; reset when reel
		/// 0 stops.
		/// </summary>
		private int freeSpinSymbolsDisplayed;
		/// <summary>
		/// The free-spin controller created in InitializeSpinControllers, kept so DisplayFSDialog
		/// can hand it to the dialog.
		/// </summary>
		private MirageWildlifeFreeSpinController freeSpinController;
		private readonly float PLxOffset;
		// Masks for 'wild' symbols
		private Dictionary<string, BitMask<int> > WildAnimalMasks = new Dictionary<string, BitMask<int>> ();
		/// <summary>
		/// Filled by ActivateAnimators; only ClearVolcanos empties it, so FireVolcanos and
		/// DisableVolcanos act on everything gathered since the last clear.
		/// </summary>
		protected List<Animator> volcanoAnimators = new List<Animator>();

		/// <summary>
		/// Adds the shared main bundle and this game's bundle to the base list.
		/// </summary>
		public override List<string> GetBundleDependencies()
		{
			List<string> dependencies = base.GetBundleDependencies();
			dependencies.AddRange(new List<string>() { "main", ConfigManager.Config.GetBundleForGame("MirageWildlife") });
			return dependencies;
		}

		/// <summary>
		/// Set only through SetNightTime; BuildSlotReels reads it to put new reels into free-spin
		/// mode and to decide whether to apply a wild mask.
		/// </summary>
		public bool IsNight { get; private set; }

		/// <summary>
		/// All five reels share one symbol table; Set0 holds each wild family's _0 symbol and Set1
		/// its highest-numbered one, e.g. TIGER_0 and TIGER_2.
		/// </summary>
		protected override void SetupAvailableSymbolsPerReel()
		{
			AvailableSymbolsPerReel = new string[][]
			{
				GameSymbols,
				GameSymbols,
				GameSymbols,
				GameSymbols,
				GameSymbols
			};

			SingularSymbols = new string[] {"LOGO", "ACE", "KING", "QUEEN", "JACK", "TEN", "NINE", FREEBONUS };

			MajorSymbols__Set0 = new [] { "WILD_0", "DOLPHIN_0", "TIGER_0", "MACAW_0" };
			MajorSymbols__Set1 = new [] { "WILD_3", "DOLPHIN_3", "TIGER_2", "MACAW_1" };
		}

		public override string GameName()
		{
			return "MirageWildlife";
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
			return NUMBER_SYMBOLS_PER_REEL;
		}

		/// <summary>
		/// Registers both spin controllers. It starts with the normal one unless the state carries
		/// a non-empty FreeSpinState, in which case the free-spin controller is current.
		/// </summary>
		public override void InitializeSpinControllers(SlotsModels.State sState)
		{
			var metaData = sState;
			SpinControllers = new List<ISpinController>();
			
			

			var normalSpinController = AddSpinController<MirageWildlifeSlotsSpinController>(metaData);
			var freeSpinController = AddSpinController<MirageWildlifeFreeSpinController>(metaData);
			freeSpinController.VariableReelStopTime = .3f;

			CurrentSpinController = normalSpinController;

			if (metaData.FreeSpinState != null && metaData.FreeSpinState.Length > 0)
			{
				CurrentSpinController = freeSpinController;
			}

			// The completion handler is created here and given this view; the FREESPIN transition
			// in DisplayFSDialog depends on it.
			var spinCompleteHandler = gameObject.AddComponent<MirageWildlifeSpinCompleteHandler>();
			spinCompleteHandler.Initialize(this);
			SpinCompleteHandler = spinCompleteHandler;

			this.freeSpinController = freeSpinController;
		}

		/// <summary>
		/// Coroutine: waits waitTime seconds, then loads the dialog prefab. Once the dialog is
		/// placed, it locks the view, popsicle and spin button and moves the completion handler
		/// into FREESPIN. An exception inside the callback is logged rather than rethrown.
		/// </summary>
		protected IEnumerator DisplayFSDialog(float waitTime=0f)
		{
			yield return new WaitForSeconds(waitTime);
			string ErrorMessage = "Error in loading FS Dialog!";
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>
				(
					ConfigManager.Config.GetBundleForGame("MirageWildlife"),
					"Prefabs/Slots/MirageWildlifeFSDialog",
					prefab => 
					{
						try
						{
							GameObject fsDialog = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(-5f, 5f, -500f));
							fsDialog.GetComponent<MirageWildlifeFSDialog>().FreeSpinController = this.freeSpinController;
							popsicle.SetMessage("Choose your WILD in FREE SPINS BONUS");
							EventManager.OnLockView(true);
							popsicle.Lock();
							spinButton.SetButtonEnabled(false);
							SpinCompleteHandler.TransitionToState(SpinCompleteHandler.SpinState.FREESPIN);
						}
						catch (Exception ex)
						{
							PSLog.LogError(this, ErrorMessage);
						}
					}
				);
		}

		/// <summary>
		/// The music switches to the free-spin loop at once; the dialog follows after
		/// FREESPIN_DIALOG_DELAY_INTERVAL seconds.
		/// </summary>
		public void HandleFreespinChoice()
		{
			handleFreeSpinInstantSound();
			StartCoroutine(DisplayFSDialog(FREESPIN_DIALOG_DELAY_INTERVAL));
		}

		/// <summary>
		/// Each spin start plays Idle on the collected volcanoes and starts the reel-spin sound,
		/// which is stopped again when reel index 4 stops and in OnSpinComplete.
		/// </summary>
		public override void OnSpinStart()
		{
			DisableVolcanos();
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("MirageWildlife"),
				SoundList.MirageWildLife_Reelspin, 0.5f, 0f, false);
		}

		/// <summary>
		/// Caches six numbered award sounds, suffixes 01 to 06 from the loop, plus the named
		/// free-spin, pick and award clips.
		/// </summary>
		protected override void preloadSoundFiles()
		{
			for (int i = 1; i <= 6; ++i)
			{
				SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("MirageWildlife"),
					"Audio/MirageWildLife_awardSm0" + i);
			}
			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("MirageWildlife"),
				SoundList.MirageWildLife_freespin_symbol_1);
			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("MirageWildlife"),
				SoundList.MirageWildLife_freespin_symbol_2);
			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("MirageWildlife"),
				SoundList.MirageWildLife_freespin_symbol_3);
			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("MirageWildlife"),
				SoundList.MirageWildLife_pick_1);
			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("MirageWildlife"),
				SoundList.MirageWildLife_pick_2);
			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("MirageWildlife"),
				SoundList.MirageWildLife_pick_3);
			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("MirageWildlife"),
				SoundList.MirageWildLife_awardLarge);
			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("MirageWildlife"),
				SoundList.MirageWildLife_awardMed01);
			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("MirageWildlife"),
				SoundList.MirageWildLife_awardMed02);
		}

		/// <summary>
		/// Counts BONUS positions over the first three reels and decides at reel index 2: two or
		/// more returns true. Example: one BONUS on reel 0 and one on reel 2 gives 2, so true; a
		/// lone BONUS gives false. Reels after index 2 are never read.
		/// </summary>
		public override bool CheckPotentialFreeSpin(int[][] symbolIndex)
		{
			var bonusIcons = 0;
			for (var i = 0; i < symbolIndex.Length; i++)
			{
				for (var j = 0; j < symbolIndex[i].Length; j++)
				{
					if (IsCardBonus(symbolIndex[i][j]))
					{
						bonusIcons++;
					}
				}

				if (i == 2 && bonusIcons < 2)
				{
					return false;
				}
				
				if (i == 2 && bonusIcons > 1)
				{
					return true;
				}
			}
			// Reached only when fewer than three reels are passed in.
			Debug.LogError("FS check coding error, bonusIcons = " + bonusIcons);
			return false;
		}

		/// <summary>
		/// Reel 0's stop resets the counter. The counter then counts reels holding BONUS, not
		/// individual BONUS symbols. The first such reel plays its sound only on reels 0 to 2 and
		/// while bonusMayOccur holds, and the second only on reels 0 to 3 under the same flag. The
		/// third to fifth always play the third sound.
		/// </summary>
		public override void OnIndexedReelStopped(int index, List<string> symbols)
		{
			if (index == 0)
			{
				freeSpinSymbolsDisplayed = 0;
			}
			// Index 4 is the last of the five reels, so the spin loop sound ends here.
			if (index == 4)
			{
				SoundManager.GetInstance().StopSoundEffect(SoundList.MirageWildLife_Reelspin);
			}
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("MirageWildlife"),
				SoundList.MirageWildLife_ReelIndex, 0.5f);
			// Handle FREESPIN SOUNDS
			if (symbols.Contains(FREEBONUS))
			{
				freeSpinSymbolsDisplayed += 1;
				switch( freeSpinSymbolsDisplayed )
				{
					case 1:
					{
						if (index < 3 && bonusMayOccur)
						{
							SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("MirageWildlife"),
								SoundList.MirageWildLife_freespin_symbol_1, 0.5f);
						}
						break;
					}
					case 2:
					{
						if (index < 4 && bonusMayOccur)
						{
							SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("MirageWildlife"),
								SoundList.MirageWildLife_freespin_symbol_2, 0.5f);
						}
						break;
					}
					case 3:
					case 4:
					case 5:
					{
						SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("MirageWildlife"),
							SoundList.MirageWildLife_freespin_symbol_3, 0.5f);
						break;
					}
				}
			}
		}
		
		public override void OnSpinComplete()
		{
			SoundManager.GetInstance().StopSoundEffect(SoundList.MirageWildLife_Reelspin);
		}

		protected override List<string> GetAdditionalGenericMessages()
		{
			return new List<string>()
			{
				"3 BONUS wins FREE SPINS!"
			};
		}

		public override void handleFreeSpinInstantSound()
		{
			SoundManager.GetInstance().SwitchMusic(ConfigManager.Config.GetBundleForGame("MirageWildlife"), SoundList.MirageWildLife_freespin_loop, 0.5f, 0f,0f, true);
		}

		/// <summary>
		/// Payline geometry uses the serialized offset, the four visible rows and whichever day or
		/// night material SetNightTime last selected.
		/// </summary>
		public override void generatePayline(IPayLine target, int payline)
		{
			target.BuildPayLine(PLoffsetScreenCenter, payline, getVisibleSymbolsPerReel(), PLxOffset, paylineMaterial, PLxOverflow, -30f);
		}

		/// <summary>
		/// Plays a sound for the level, then hands over to the base celebration. Random.Range with
		/// int bounds excludes the upper bound, so SMALL adds 0 to 5 and MEDIUM adds 0 or 1. HUGE
		/// and EPIC share the large clip, and any other level plays no sound.
		/// </summary>
		protected override IEnumerator AllPaylineLevelCelebration(string level, long totalWinnings)
		{
			switch (level)
			{
				case "SMALL" :
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("MirageWildlife"), 
						SoundList.MirageWildLife_awardSmall01 + UnityEngine.Random.Range(0, 6), 0.5f);
					break;
				case "MEDIUM" :
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("MirageWildlife"), 
						SoundList.MirageWildLife_awardMedium01 + UnityEngine.Random.Range(0, 2), 0.5f);
					break;
				case "HUGE" :
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("MirageWildlife"), 
						SoundList.MirageWildLife_awardLarge, 0.5f);
					break;
				case "EPIC" :
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("MirageWildlife"), 
						SoundList.MirageWildLife_awardLarge, 0.5f);
					break;
			}
			yield return StartCoroutine(Base_SlotsSubView_AllPaylineLevelCelebration(level, totalWinnings));
		}

		// this gets our state and sets up MirageWildlife specific layout.
		// all other logic is then passed to the base classes in this order:
		// 1. Base_SlotsSubView_PrepareView();
		// 2. BuildGameView();
		// 3. ActivateSpinControllers();
		// 4. InitializationHasCompleted();
		public override IEnumerator PrepareView()
		{
			MetaData metaData = GameManager.GetInstance().GetMetaData() as MetaData;
			// The payline count and reel layout are set before any later step reads them.
			NUMBER_OF_PAYLINES = 60;
			SetInitialState(metaData.SlotsState);
			// A non-empty FacingChoiceState sets recovery mode; PlayOpeningAnimation checks the
			// same field to reopen the wild-choice dialog.
			if (metaData.SlotsState.FacingChoiceState != null && metaData.SlotsState.FacingChoiceState.Length > 0)
			{
				recoveringFreeSpinMode = true;
			}
			// With spacing 347 and a start of -694, the five columns sit at x = -694, -347, 0, 347
			// and 694, centred on zero.
			reelSpacing = 347;
			reelsXOffset = -694f;
			reelsYOffset = -665f;
			

			// Load the Reel Strip from the Config
			yield return StartCoroutine(LoadReelStripJsonConfig());

			// Spin controllers are created after the strips load and before the base preparation
			// and ActivateSpinControllers.
			InitializeSpinControllers(metaData.SlotsState);

			yield return StartCoroutine(Base_SlotsSubView_PrepareView());
			
			// BuildMPF runs first because BuildGameView receives mpf.transform and SetNightTime
			// uses the animator that BuildMPF stores.
			yield return StartCoroutine(BuildMPF());
			yield return StartCoroutine(BuildGameView(mpf.transform, reelsXOffset, reelsYOffset, reelSpacing));
			yield return StartCoroutine(CreateSpinButton("main", "Prefabs/Widgets/SpinButton"));

			
			MarkSymbolPositions();
			ActivateSpinControllers();
			InitializationHasCompleted();
		}
		
		// One mask per wild animal, marking the symbol indices that belong to it
		private BitMask<int> BuildMaskForAnimal(IList<string> indexedSymArray, string wild)
		{
			BitMask<int> result = new BitMask<int>(0);

			// Bit i is set when entry i starts with the animal name, ignoring case, so mask
			// positions line up with the index list passed in.
			for (int i = 0; i < indexedSymArray.Count; ++i)
			{
				if (indexedSymArray [i].StartsWith (wild, StringComparison.OrdinalIgnoreCase)) 
				{
					result.SetBit (i);
				}
			}
			return result;
				
		}

		/// <summary>
		/// Builds the mask the reels apply for the chosen wild: it combines the masks of every
		/// animal whose name differs from the choice, ignoring case, and returns the negation. With
		/// TIGER chosen, the DOLPHIN and MACAW masks are the ones combined and negated.
		/// </summary>
		public BitMask<int> BuildMaskForWildSymbol(string wild)
		{
			BitMask<int> dest = new BitMask<int> (0);

			foreach (string animal in WildAnimalMasks.Keys)
			{
				if ( string.Compare(wild, animal, StringComparison.OrdinalIgnoreCase) != 0)
				{
					dest.Combine(WildAnimalMasks [animal].GetBits());
				} 
			}
			return dest.Negate();
		}

		/// <summary>
		/// Pushes one shared mask into every reel; each reel is cast to MirageWildlifeSlotReel, the
		/// type BuildSlotReels creates.
		/// </summary>
		public void SetReelMasks(string wild)
		{
			BitMask<int> mask = BuildMaskForWildSymbol (wild);
			foreach (SlotReel reel in slotReels) {
				(reel as MirageWildlifeSlotReel).SetWildSymbolMask (mask);
			}
		}

		/// <summary>
		/// Substring test on the symbol name at that index, so any name containing BONUS counts.
		/// </summary>
		public override bool IsCardBonus( int index )
		{
			return symbolsAtIndexPosition[index].Contains(FREEBONUS);
		}		
		
		/// <summary>
		/// Loads the symbol prefab, then repacks reel symbols from the recovered grid when one is
		/// given and from the state otherwise. It then builds WildAnimalMasks and creates one reel
		/// object per column.
		/// </summary>
		protected override IEnumerator BuildSlotReels(int numberOfReels, 
												float xOffset, 
												float yOffset, 
												SlotsModels.State slotsState, 
												string slotSymbolPrefab = "prefabs/Slots/Reels/fsSlotSymbol", 
												int[][] recoveredReelsBySymbolIndex = null)
		{
			
			int[][] reelSymbols=recoveredReelsBySymbolIndex;
			FindSymbolGroupIndices(slotsState);
			symbolPrefab = null;
			
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("MirageWildlife"), slotSymbolPrefab, go=>{
				symbolPrefab = go;
				});
				
			FindSymbolGroupIndices(slotsState);

			if (recoveredReelsBySymbolIndex != null) {
				reelSymbols=RepackReelSymbols(ref recoveredReelsBySymbolIndex,ref slotsState);
			} else {
				reelSymbols=RepackReelSymbols(ref slotsState);
			}
			
			// Masks are rebuilt here, after the symbol index list is set up and before any wild
			// mask is derived from them.
			foreach (string animal in WildAnimals)
			{
				BitMask<int> mask = BuildMaskForAnimal (symbolsAtIndexPosition, animal);
				WildAnimalMasks [animal] = mask;
			}

			// Null leaves reels unmasked; a mask is built only in night mode with an animal
			// already chosen.
			BitMask<int> wildMask = null;

			if ( !string.IsNullOrEmpty(FSWildAnimal) && IsNight )
			{
				wildMask = BuildMaskForWildSymbol (FSWildAnimal);
			}

			for (int reelIndex = 0; reelIndex < numberOfReels; reelIndex++)
			{ 	
				GameObject swGo = new GameObject("SlotReel-" + reelIndex);
				
				swGo.transform.parent = viewAnchors.middleCenter.transform;
				// Columns step by reelSpacing from xOffset, all at the same height.
				swGo.transform.localPosition = new Vector3(xOffset + reelIndex * reelSpacing, yOffset, 0f);

				// NOTE - these scripts specialize by only adding the mask effect for wilds on the reel.
				var sr = swGo.AddComponent<MirageWildlifeSlotReel>();

				// Set the readIndex for getting the ReelStopSymbols
				sr.SetReelStripReadIndexStart(Offset_ReelResultIndex);

				sr.SetFreeSpinMode(IsNight);
				slotReels[reelIndex] = sr;
				// Symbol names given to the reel are the index list followed by an fs-prefixed
				// copy of each, so with n names the night variant of entry i sits at i + n.
				List<string> symbols = new List<string>(symbolsAtIndexPosition);
				foreach (string sym in symbolsAtIndexPosition)
				{
						symbols.Add("fs" + sym);
				}

				// Grab the Reel Strip we loaded earlier in LoadReelStripJsonConfig()
				ReelStrip reel_strip = ReelStrips.GetStripByName("Reel" + reelIndex.ToString());
				// Strips are looked up by name, Reel0 to Reel4, and each is given the indices of
				// the singular symbols.
				reel_strip.SetSingles(SingularSymbolIndices);
				sr.SetWildSymbolMask(wildMask);
				sr.CreateReel(this, symbolPrefab, symbols, getVisibleSymbolsPerReel(), reelIndex, SymbolHeight(), AvailableSymbolsPerReel[reelIndex], reelSymbols[reelIndex],reel_strip);
				ResetProgressiveSymbolLayer(sr.gameObject);
				
				viewObjects.Add(swGo);
			}
		}

		/// <summary>
		/// Plays the intro theme, scales the background in, waits 0.25 s and runs the base opening.
		/// It then restores bonus effects: a pending choice lights the BONUS volcanoes and reopens
		/// the dialog, while an active free-spin state lights them only when more than two reels
		/// show BONUS.
		/// </summary>
		public override IEnumerator PlayOpeningAnimation()
		{
			SoundManager.GetInstance().SwitchMusic(ConfigManager.Config.GetBundleForGame("MirageWildlife"), SoundList.MirageWildLife_introTheme, 0.5f);
			yield return StartCoroutine(AnimateMPFToProperScale(mpf));

			yield return new WaitForSeconds(OPENING_ANIMATION_DELAY);
			yield return StartCoroutine(Base_SlotsSubView_PlayOpeningAnimation());
			
			// Retrive MetaData...
			MetaData metaData = GameManager.GetInstance().GetMetaData() as MetaData;

			var bonusSyms = MarkBonusSymbols(metaData.SlotsState.ReelsBySymbolIndex);
			if (metaData.SlotsState.FacingChoiceState != null && metaData.SlotsState.FacingChoiceState.Length > 0)
			{
				ActivateAnimators(bonusSyms, FREEBONUS);
				HandleFreespinChoice();
			}
			else if (metaData.SlotsState.FreeSpinState != null && metaData.SlotsState.FreeSpinState.Length > 0 && bonusSyms.Count > 2)
			{
				ActivateAnimators(bonusSyms, FREEBONUS);
			}
		}

		/// <summary>
		/// Returns (reel, row) for the first BONUS in each reel's visible rows, so at most one
		/// entry per reel; BONUS at rows 1 and 3 of reel 2 yields only (2, 1).
		/// </summary>
		public List<Vector2> MarkBonusSymbols(int[][] symbolIndex)
		{
			var bonusSymbolCoords = new List<Vector2>();
			for (var i = 0; i < slotReels.Length; i++)
			{
				for (var j = 0; j < getVisibleSymbolsPerReel(); j++)
				{
					if (IsCardBonus(symbolIndex[i][j]))
					{
						bonusSymbolCoords.Add(new Vector2(i, j));
						break;
					}
				}
			}
			return bonusSymbolCoords;
		}

		public override void ShowPaytable()
		{
			// Opens the game's paytable dialog and, once it exists, gives it this game's sprites
			// and name.
			DialogManager.GetInstance().ShowDialogInAssetBundle(ConfigManager.Config.GetBundleForGame("MirageWildlife")
				,"prefabs/Paytable/PaytableDialogMirageWildlife"
				,delegate(Dialog d)
				{
					var paytableDialog = d.GetComponent<PaytableDialog>();
					paytableDialog.SetSpriteCollection(GameID, this);
					paytableDialog.gameName = "MirageWildlife";
				});
		}

		// No effects for paylines on MirageWildlife when line hits (at least for this version)
		protected override void CreateHighlightEffectForPayline(GameObject symbolObj, bool isWildCard = false, float width = 320f, float height = 340f)
		{

		}
		
		/// <summary>
		/// Switches the background animator and payline material together and records the mode; it
		/// needs BuildMPF's animator and the materials loaded in BuildGameView.
		/// </summary>
		public void SetNightTime( bool isNight )
		{
			bgAnimator.SetBool("IsNight", isNight);
			paylineMaterial = isNight ? NightPaylineMaterial : DayPaylineMaterial;
			IsNight = isNight;
		}
		
		/// <summary>
		/// Plays Idle on every collected animator without clearing the list.
		/// </summary>
		protected void DisableVolcanos()
		{
			FireVolcanos( false );
		}

		// mirage wildlife adds volcanoes into the bonus FS symbols.
		public void ClearVolcanos()
		{
			volcanoAnimators.Clear();
		}

		protected void FireVolcanos( bool enable )
		{
			foreach( Animator s in volcanoAnimators )
			{
				s.Play(enable ? "Active" : "Idle");
			}
		}

		/// <summary>
		/// Activates the animator.
		/// </summary>
		/// <param name="symbolsCoords"> Vector2(currentReelIndex, symbolIndex)</param>
		public void ActivateAnimators(List<Vector2> symbolsCoords, string bonusName)
		{
			// Looks for a child named bonusName under each symbol; symbols without one are
			// skipped, and each animator found is appended to the shared list.
			foreach (var symbolCoord in symbolsCoords)
			{
				var symbol = slotReels[(int) symbolCoord.x].getSymbolByLocation((int) symbolCoord.y);
				var symbolObjTransform = symbol.transform;

				var animator = symbolObjTransform.FindChild(bonusName);
				if (animator != null)
				{
					volcanoAnimators.Add(animator.GetComponent<Animator>());
				}
			}
			
			// Plays Active on the whole list, including animators gathered by earlier calls.
			FireVolcanos(true);
		}

		/// <summary>
		/// Loads and anchors the background, adds it to viewObjects and keeps its Animator for
		/// SetNightTime.
		/// </summary>
		protected IEnumerator BuildMPF()
		{
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
				ConfigManager.Config.GetBundleForGame("MirageWildlife"),
				"prefabs/Slots/MPF/MirageWildlifeMPFBG", prefab =>
				{
					mpf = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, Vector3.zero);
					SetInitialMPFScale(mpf);
					viewObjects.Add(mpf);
					bgAnimator = mpf.GetComponent<Animator>();
				});
		}

		public string FSWildAnimal { get; private set; }

		/// <summary>
		/// Records the chosen animal, which BuildSlotReels also reads when reels are built in night
		/// mode, and applies its mask to every reel now.
		/// </summary>
		public void UpdateWildAnimal(string animal)
		{
			FSWildAnimal = animal;
			SetReelMasks(FSWildAnimal);
		}

		/// <summary>
		/// Loads the day and night payline materials before the base build, then adds the loyalty
		/// accumulator. Finally it picks day or night mode from whether the state has an active
		/// free-spin session, zeroing freeSpinsCount when it does.
		/// </summary>
		protected override IEnumerator BuildGameView(Transform subViewRenderPlaneParent, float xOffset, float yOffset, float reelSpacing)
		{
			SlotsModels.State slotsState = (SlotsModels.State)metaData.GetState("SlotsState");

			yield return AssetBundleManager.GetAssetFromBundle<Material>(
				ConfigManager.Config.GetBundleForGame("MirageWildlife"),
				"Materials/MirageWildLifePayLineMaterial_1",
				plMaterial =>
			{
				DayPaylineMaterial = plMaterial;
			});

			yield return AssetBundleManager.GetAssetFromBundle<Material>(
				ConfigManager.Config.GetBundleForGame("MirageWildlife"),
				"Materials/MirageWildLifePayLineMaterial_2",
				plMaterial =>
				{
					NightPaylineMaterial = plMaterial;
				});

			yield return StartCoroutine(Base_SlotsSubView_BuildGameView(subViewRenderPlaneParent, xOffset, yOffset, reelSpacing));

			yield return StartCoroutine(AccumulatorFactory.CreateLoyaltyAccumulator(sidebarController, accumulator =>
			{
				loyaltyAccumulator = accumulator.GetComponent<LoyaltyBarAccumulator>();
				loyaltyAccumulator.Setup(PlayerProgressManager.GetInstance().loyaltyAccumulatorBalance, PlayerProgressManager.GetInstance().loyaltyIsAvailable);

				Util.SetLayerRecursively(accumulator, 16);
			}));

			if (slotsState.HasFreeSpinActive())
			{
				freeSpinsCount = 0;
				SetNightTime(true);
			}
			else
			{
				SetNightTime(false);
			}
		}

		public override void DestroyView()
		{
			base.DestroyView();
		}
	}
}
