/*
 * Builds and runs the Beanstalk five-reel, three-row slot view on top of SlotsSubViewBase.
 * PrepareView sets up the view in a fixed order: restore state, load reel strips, create spin
 * controllers, build the background frame (MPF), then the reels, the spin button and the loyalty
 * bar. During play, StopSpin reads the respin and free-spin bonus results to attach a Jack object
 * to chosen reels and play burst effects as each reel stops. The Jack objects are cached per reel
 * in JackObject and shared by StopSpin and BuildSlotReels. Sound and reflection helpers run
 * alongside the spin lifecycle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Framework;
using EvvaRel.Games.Beanstalk;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using System;
using EvvaRel.Audio;

namespace EvvaRel.Games.Beanstalk
{
    public class BeanstalkSlotsSubView : EvvaRel.Framework.SlotsSubViewBase
    {

        /// <summary>
        /// Pause in seconds between scaling the MPF into place and starting the base opening
        /// animation.
        /// </summary>
        private const float OPENING_ANIMATION_DELAY = 0.25f;

        private const int NUMBER_OF_REELS = 5;
        private const int NUMBER_SYMBOLS_PER_REEL = 3;
        private const int SYMBOLS_PER_REEL = 13;
        private const float SYMBOL_HEIGHT = 340;
        private const float PLoffsetScreenCenter = 0;
        private const float PLxOffset = 0f;
        
        /// <summary>
        /// All 17 symbol names any reel may show. Every reel uses this same array instance, so
        /// changing it changes every reel.
        /// </summary>
        private string[] GameSymbols = new string[] {
            "WATERCAN", "MUSHROOMS", "HARP", "BACKPACK",
            "GIANT", "CHICKEN", "LOGO", "AXE",
            "FS_BONUS_0", "FS_BONUS_1", "FS_BONUS_2",
            "WILD","WILDJACK_0","WILDJACK_1","WILDJACK_2","WILDJACK_3","WILDJACK_4"
        };

        private string[] GameWildJackSymbols = new string[] { "WILDJACK_0", "WILDJACK_1", "WILDJACK_2", "WILDJACK_3", "WILDJACK_4" };
        /// <summary>
        /// Positions in the state's symbol list that hold a WILDJACK symbol. It is filled once, and
        /// respin recovery uses it as the whole symbol list for a Jack reel.
        /// </summary>
        private List<int> WildJackSymbol_Indices = new List<int>();
        private List<int> FSBonusSymbol_Indices = new List<int>();
        /// <summary>
        /// One Jack object per reel, created lazily by GetJackObjectAtIndex and reused on later
        /// spins.
        /// </summary>
        private GameObject[] JackObject = new GameObject[NUMBER_OF_REELS];

        public GameObject mpf;
        public GameObject ambientMPF;
        public GameObject ambientFS;
        /// <summary>
        /// Set when BuildMPF finds free spins still remaining at load time.
        /// </summary>
        public bool freeSpinBGCreated = false;
        public int freeSpinsCount = 0;

        private static Dictionary<string,int> epp = null;

        private const float PLxOverflow = -10f;

        public readonly string burstPrefabName = "FX/StackedBonusBurstEffectJBS";
        public readonly string wildFramePrefabName = "FX/StackedWildBurstEffectJBS";
        public readonly string respinBtnBurst = "FX/ReSpinBurst";

        /// <summary>
        /// Adds the shared "main" bundle and the Beanstalk game bundle to the base dependencies, so
        /// both load before the view is built.
        /// </summary>
        public override List<string> GetBundleDependencies()
        {
			List<string> bundleDependencies = base.GetBundleDependencies();
			bundleDependencies.AddRange( new List<string>() { "main", ConfigManager.Config.GetBundleForGame( "Beanstalk" ) } );
			return bundleDependencies;
        }
        public GameObject JackPrefab { get; private set; }
        public GameObject BurstPrefab { get; private set; }

		protected override void SetupAvailableSymbolsPerReel()
        {
            // All five reels take the same symbol set. SingularSymbols holds only the plain
            // symbols and WILD, leaving out the bonus and WILDJACK symbols.
            AvailableSymbolsPerReel = new string[][] { 
                GameSymbols,
                GameSymbols,
                GameSymbols,
                GameSymbols,
                GameSymbols
            };
            SingularSymbols = new string[] { "WATERCAN", "MUSHROOMS","HARP","BACKPACK",
            "GIANT","CHICKEN","LOGO","AXE","WILD"};
            MajorSymbols__Set0 = new string[] { "FS_BONUS_0", "WILDJACK_0"};
            MajorSymbols__Set1 = new string[] { "FS_BONUS_2", "WILDJACK_4" };
        }

        public override string GameName()
        {
            return "Beanstalk";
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
		/// Fills WildJackSymbol_Indices after the base lookup. The Count check means only the first
		/// call fills the list, so the second call from BuildSlotReels adds no duplicates. For
		/// example, if the state lists symbols in GameSymbols order, the list becomes
		/// {12,13,14,15,16}.
		/// </summary>
		protected override void FindSymbolGroupIndices( DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState ) {

            base.FindSymbolGroupIndices(slotsState);
			if( WildJackSymbol_Indices.Count == 0 ) {

				for( int Index = 0; Index < slotsState.SymbolsAtIndexPosition.Count; Index++ ) {

					foreach( string wildJackSymbol in this.GameWildJackSymbols ) {

						// Names are compared without regard to case. The break stops checking once
						// one WILDJACK name matches this position.
						if( wildJackSymbol.Equals( slotsState.SymbolsAtIndexPosition[ Index ], StringComparison.OrdinalIgnoreCase ) ) {

							this.WildJackSymbol_Indices.Add( Index );
                            break;
						}
					}
				}

                for (int Index = 0; Index < slotsState.SymbolsAtIndexPosition.Count; Index++)
                {

                    foreach (string wildJackSymbol in this.GameWildJackSymbols)
                    {

                        if (wildJackSymbol.Equals(slotsState.SymbolsAtIndexPosition[Index], StringComparison.OrdinalIgnoreCase))
                        {

                            this.FSBonusSymbol_Indices.Add(Index);
                            break;
                        }
                    }
                }
            }
		}

        /// <summary>
        /// Creates the three spin controllers in order: base, free spins, respins. It then picks
        /// the active one from the saved state. Free spins take precedence, so a state with both
        /// free spins and a respin active resumes in free spins.
        /// </summary>
        public override void InitializeSpinControllers(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
        {
		  	SpinControllers = new List<ISpinController>();
            BeanstalkSlotsSpinController _itdSlotsSpinController = AddSpinController< BeanstalkSlotsSpinController >(slotsState);
            BeanstalkFreeSpinController _itdFreeSpinController   = AddSpinController< BeanstalkFreeSpinController >(slotsState);
            BeanstalkReSpinController   _itdReSpinController     = AddSpinController< BeanstalkReSpinController   >(slotsState);

            CurrentSpinController = _itdSlotsSpinController;
            if ( slotsState.HasFreeSpinActive( ) )
            	CurrentSpinController = _itdFreeSpinController;
            else if( slotsState.HasRespinActive( ) ) {

                slotsState.PrintRespinState();
				CurrentSpinController = _itdReSpinController;
			}

			// The completion handler is added as a component on this GameObject and needs a
			// reference back to this view.
			SpinCompleteHandler = gameObject.AddComponent<BeanstalkSpinCompleteHandler>();
			( SpinCompleteHandler as BeanstalkSpinCompleteHandler ).Initialize( this );
		}

        /// <summary>
        /// Starts the spin sound and its loop together. OnSpinComplete stops both.
        /// </summary>
        public override void OnSpinStart()
        {
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.beanstalk_Reelspin,0.5f,0,false,true);
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.beanstalk_Reelspin_loop, 0.5f, 0, false, true);
        }


        /// <summary>
        /// Turns the blurred reflection symbols back on 0.4 seconds after it starts.
        /// </summary>
        private IEnumerator delayReflectionSymbolStart()
        {
              yield return new WaitForSeconds(0.4f);
              startReflectionSymbols();
        }

        protected override void preloadSoundFiles()
        {

            // Caches beanstalk_ReelIndex1 to beanstalk_ReelIndex8, which matches the eight
            // variants OnIndexedReelStopped can pick from.
            for (int i = 1; i < 9; i++)
            {
                SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame(GameID), "Audio/beanstalk_ReelIndex" + i, null);
            }

            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame(GameID), "Audio/beanstalk_bonusSymbol_FEE", null);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame(GameID), "Audio/beanstalk_bonusSymbol_FI", null);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame(GameID), "Audio/beanstalk_bonusSymbol_FO", null);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame(GameID), "Audio/beanstalk_bonusSymbol_FUM", null);

        }


        public override void OnIndexedReelStopped(int index, List<string> symbols)
        {
            // The int overload of Random.Range excludes its upper bound, so the offset is 0 to 7.
            // It is added to beanstalk_ReelIndex1 to pick a reel-stop sound at random.
            int soundIndex = UnityEngine.Random.Range(0,8);

            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.beanstalk_ReelIndex1 + soundIndex);
        }

        public override void OnSpinComplete()
        {
            SoundManager.GetInstance().StopSoundEffect(SoundList.beanstalk_Reelspin_loop);
            SoundManager.GetInstance().StopSoundEffect(SoundList.beanstalk_Reelspin);
        }

       

        protected override List<string> GetAdditionalGenericMessages()
        {
            return new List<string>() { "Fill a reel with BONUS to win Free Spins", "Jack starts Beanstalk Respins!" };
        }
        public override void handleFreeSpinInstantSound()
        {
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.beanstalk_BonusLoop,0.5f,0,false, true);
        }
        /// <summary>
        /// PLW is read in steps of three, and the first value of each triple is a payline index.
        /// For example, PLW {4,a,b,12,c,d} draws paylines 4 and 12. Each line is started as its own
        /// coroutine without waiting, so all lines draw together while the method waits only on the
        /// win flyoff.
        /// </summary>
        public override IEnumerator ShowAllPaylineWin(ISpinResult spinResult)
        {

            for (long i = 0; i < spinResult.PLW.Length; i += 3)
            {
                int paylineIndex = (int) spinResult.PLW[i];
                StartCoroutine(DrawPayline(paylineIndex, 0, null, spinResult));
            }
            yield return StartCoroutine(ShowWinFlyoff(spinResult.TotalPayout));
        }
        /// <summary>
        /// Plays the bonus symbol sound and the bonus burst effect over reel idx. StopSpin calls it
        /// for each reel marked in the free-spin indicator mask.
        /// </summary>
        public void ShowBonusBurstEffect(int idx)
        {
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.beanstalk_bonusSymbol, 0.6f, 0f, false, true);
            StartCoroutine(ShowReelHighEffect(idx, burstPrefabName, 1.2f, 0.4f));

        }
        /// <summary>
        /// Plays the wild sound and the wild frame effect over reel idx. It differs from the bonus
        /// burst only in the prefab and a zero first timing argument.
        /// </summary>
        public void ShowWildJackBurstFrameEffect(int idx)
        {
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.beanstalk_wildSymbol, 0.6f, 0f, false, true);
            StartCoroutine(ShowReelHighEffect(idx, wildFramePrefabName, 0f, 0.4f));
        }
        /// <summary>
        /// Stops the reels one at a time, 0.3 seconds apart, so five reels stop at 0, 0.3, 0.6, 0.9
        /// and 1.2 seconds. Before any reel stops, it collects the Jack positions from a triggered
        /// respin result and the indicator reels from a triggered free-spin result.
        /// </summary>
        public override IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
        {
            int[][] reelSymbols = RepackReelSymbols(ref spinResult);
            // One entry per reel, where -1 means no Jack on that reel. Otherwise the entry holds
            // the row where the Jack sits.
            int[] JackRowIndices = {-1,-1,-1,-1,-1 };
            bool respinTriggered = false;
            bool freespinTriggered = false;
            // An empty mask, so that if free spins did not trigger, IsSet is never true.
            BitMask<int> bitmask = new BitMask<int>(0);
            foreach (var component in spinResult.BonusComponents)
            {
                if (component is RespinsSpinResult)
                {
                    if (((SlotsBonusComponent)component).HasTriggered())
                    {
                        respinTriggered = true;
                        var rs = (RespinsSpinResult)component;
                        // The leftmost Jack and any others each write their row into the slot for
                        // their reel. If two share a reel, the later one wins.
                        JackRowIndices[rs.RespinsTriggerInstant.LeftMost.ReelIndex]=rs.RespinsTriggerInstant.LeftMost.RowIndex;
                        if (rs.RespinsTriggerInstant.Others != null && rs.RespinsTriggerInstant.Others.Length > 0)
                        {
                            foreach(var jp in rs.RespinsTriggerInstant.Others)
                            {
                                JackRowIndices[jp.ReelIndex] = jp.RowIndex;
                            }
                        }
                    }
                }
                else if(component is  InstantFreeSpinsSpinResult)
                {
                    if (((SlotsBonusComponent)component).HasTriggered())
                    {
                        freespinTriggered = true;
                        var fs = (InstantFreeSpinsSpinResult)component;
                        bitmask = new BitMask<int>(fs.FreeSpinsTriggerInstant.IndicatorReels);
                    }
                }

            }
            for (int i = 0; i < slotReels.Length; i++)
            {
                BeanstalkSlotReel sr = (BeanstalkSlotReel)slotReels[i];
                if (respinTriggered && JackRowIndices[i] != -1)
                {
                    // The Jack is attached before the reel's stop coroutine starts, so it lands
                    // with the reel.
                    sr.AttachObject(GetJackObjectAtIndex(i), JackRowIndices[i]);
                }
                StartCoroutine(sr.StopSpin(reelSymbols[i]));
                // If free spins triggered, a reel in the mask shows only the bonus burst, even if
                // it also has a Jack. The wild frame is used only when free spins did not mark
                // that reel.
                if (freespinTriggered && bitmask.IsSet(i))
                {
                    ShowBonusBurstEffect(i);
                }
                else if(respinTriggered && JackRowIndices[i] != -1)
                {
                    ShowWildJackBurstFrameEffect(i);
                }
                SendStopAlert(i, reelsBySymbolIndex);
                yield return new WaitForSeconds(0.3f);
            }
        }
        /// <summary>
        /// Every payline is built across the three visible rows, with the fixed overflow and
        /// vertical offsets used in this game.
        /// </summary>
        public override void generatePayline(IPayLine target, int payline)
        {
            target.BuildPayLine(0, payline, getVisibleSymbolsPerReel(), 0, paylineMaterial, PLxOverflow, -30, false);
        }

        /// <summary>
        /// Picks a sound for the win level before running the base celebration. SMALL adds a random
        /// offset of 0 to 5 to beanstalk_bonusIntro_FI, and MEDIUM adds 0 or 1 to
        /// beanstalk_awardMedium. HUGE and EPIC share the large award sound. Any other level plays
        /// nothing here, but the base celebration still runs.
        /// </summary>
        protected override IEnumerator AllPaylineLevelCelebration(string level, long totalWinnings)
        {
            switch (level)
            {
                case "SMALL":
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.beanstalk_bonusIntro_FI + UnityEngine.Random.Range(0, 6));
                    break;
                case "MEDIUM":
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.beanstalk_awardMedium + UnityEngine.Random.Range(0, 2));
                    break;
                case "HUGE":
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.beanstalk_awardLarge);
                    break;

                case "EPIC":
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.beanstalk_awardLarge);
                    break;

            }
             yield return StartCoroutine(Base_SlotsSubView_AllPaylineLevelCelebration(level, totalWinnings));
        }

        public override IEnumerator PrepareView()
        {
            // Sets 40 paylines before any payline or reel setup reads the count.
            NUMBER_OF_PAYLINES = 40;

            MetaData metaData = (MetaData)GameManager.GetInstance().GetMetaData();
            SetInitialState( metaData.SlotsState );
            // Reel strips must be loaded before the spin controllers and reels, which read them.
            yield return StartCoroutine( LoadReelStripJsonConfig() );
			InitializeSpinControllers( metaData.SlotsState );
			yield return StartCoroutine( Base_SlotsSubView_PrepareView() );
            // The MPF must exist before BuildGameView, because the game view is parented under
            // mpf.transform.
            yield return StartCoroutine(BuildMPF());

			yield return StartCoroutine( BuildGameView( mpf.transform, reelsXOffset, reelsYOffset, reelSpacing ) );
			yield return StartCoroutine( CreateSpinButton( "main", "Prefabs/Widgets/SpinButton" ) );
			// Symbol positions are marked only after the reels and spin button exist.
			// Initialization is flagged complete only once the controllers are active.
			MarkSymbolPositions();
			ActivateSpinControllers();
			InitializationHasCompleted();

        }

        /// <summary>
        /// Builds each reel, restoring an interrupted respin if the state has one. In that case,
        /// the Jack reel, every reel in Others and every EmptyLocked reel gets
        /// WildJackSymbol_Indices as its symbols. Only the leftmost Jack and the Others get a Jack
        /// object at their row.
        /// </summary>
        protected override IEnumerator BuildSlotReels(int numberOfReels, float xOffset, float yOffset, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState, string slotSymbolPrefab = "prefabs/Slots/Reels/SlotSymbol", int[][] recoveredReelsBySymbolIndex = null)
        {
            int[][] reelSymbols = recoveredReelsBySymbolIndex;
            int[] JackRowIndices = {-1,-1,-1,-1,-1 };
            FindSymbolGroupIndices(slotsState);
            if (slotsState.HasRespinActive())
            {
                int jackreel = slotsState.RespinModeState[0].LeftMost.ReelIndex;
                int jackrow = slotsState.RespinModeState[0].LeftMost.RowIndex;
                int[] emptylocked = slotsState.RespinModeState[0].EmptyLocked;
                if (reelSymbols == null)
                {
                    // Without recovered reels, reels come from the saved ReelsBySymbolIndex,
                    // except the Jack reel. If recovered reels are given, the same array is
                    // changed in place.
                    reelSymbols = new int[slotReels.Length][];
                    for (int idx = 0; idx < slotReels.Length; idx++)
                    {
                        if (idx == jackreel)
                        {
                            reelSymbols[idx] = WildJackSymbol_Indices.ToArray();
                        }
                        else
                        {
                            reelSymbols[idx] = slotsState.ReelsBySymbolIndex[idx];
                        }
                    }
                }
                else
                {
                    reelSymbols[jackreel] = WildJackSymbol_Indices.ToArray();
                }
                // EmptyLocked reels get the WILDJACK strip but no entry in JackRowIndices, so no
                // Jack object is attached to them.
                foreach (int idx in emptylocked)
                {
                    reelSymbols[idx] = WildJackSymbol_Indices.ToArray();
                }
                JackRowIndices[jackreel] = jackrow;
                foreach (var other in slotsState.RespinModeState[0].Others)
                {
                    JackRowIndices[other.ReelIndex] = other.RowIndex;
                    reelSymbols[other.ReelIndex] = WildJackSymbol_Indices.ToArray();
                }
                // The rebuilt reels are treated as recovered, so the repack below takes the
                // recovered-reels path.
                recoveredReelsBySymbolIndex = reelSymbols;
            }

            // The Jack prefab must be loaded before any reel loop calls GetJackObjectAtIndex,
            // which instantiates from it.
            yield return AssetBundleManager.GetAssetFromBundle( ConfigManager.Config.GetBundleForGame( "Beanstalk" ), "Animations/Jack_Animation", ( GameObject prefab ) => {
                JackPrefab = prefab;
            }, false, false, false, true );
                symbolPrefab = null;
				yield return AssetBundleManager.GetAssetFromBundle( ConfigManager.Config.GetBundleForGame( "Beanstalk" ), slotSymbolPrefab, ( GameObject go ) => {
					symbolPrefab = go;
				}, false, false, false, true );

				// This second call adds nothing to the WILDJACK list, because the list is already
				// filled.
				FindSymbolGroupIndices( slotsState );
                if( recoveredReelsBySymbolIndex != null )
                    reelSymbols = RepackReelSymbols( ref recoveredReelsBySymbolIndex, ref slotsState );
                else
                    reelSymbols = RepackReelSymbols( ref slotsState );

				for( int reelIndex = 0; reelIndex < numberOfReels; reelIndex++ ) {

					GameObject swGo = new GameObject( "SlotReel-" + reelIndex );
					swGo.transform.parent = viewAnchors.middleCenter.transform;
					// Reels are laid out left to right, reelSpacing apart, starting at xOffset.
					swGo.transform.localPosition = new Vector3( ( xOffset + ( reelIndex * reelSpacing ) ), yOffset, 0 );

					BeanstalkSlotReel sr	= swGo.AddComponent<BeanstalkSlotReel>();
					sr.SetReelStripReadIndexStart( Offset_ReelResultIndex );
					slotReels[ reelIndex ]	= sr;

					/* Copying Symbol list */
					List<string> symbols = new List<string>( symbolsAtIndexPosition );

					ReelStrip reel_strip	= ReelStrips.GetStripByName( "Reel" + reelIndex.ToString() );
					reel_strip.SetSingles( SingularSymbolIndices );

                     // The attachment is registered before the reel is created and applied
                     // afterwards, once its symbols exist.
                     if (JackRowIndices[reelIndex] != -1)
                    {
                        sr.AttachObject(GetJackObjectAtIndex(reelIndex), JackRowIndices[reelIndex]);
                    }
                    sr.CreateReel( this, symbolPrefab, symbols, getVisibleSymbolsPerReel( ), reelIndex, SymbolHeight( ), AvailableSymbolsPerReel[ reelIndex ], reelSymbols[ reelIndex ], reel_strip );
                     if (JackRowIndices[reelIndex] != -1)
                    {
                        sr.ApplyAttachment();
                    }
                    viewObjects.Add( swGo );
				}
			

			yield break;
		}
        
        /// <summary>
        /// Creates the Jack object for reel idx on first use and returns the cached one after that.
        /// JackPrefab must already be loaded, and idx must be 0 to 4.
        /// </summary>
        public GameObject GetJackObjectAtIndex(int idx)
        {
            if(JackObject[idx]==null)
            {
                JackObject[idx] = UnityEngine.Object.Instantiate(JackPrefab);
                JackObject[idx].name="Jack-"+idx;
            }
            return JackObject[idx];
        }
        /// <summary>
        /// Plays the intro theme, scales the MPF into place, waits OPENING_ANIMATION_DELAY, then
        /// runs the base opening animation.
        /// </summary>
        public override IEnumerator PlayOpeningAnimation() {
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.beanstalk_introTheme,0.5f,0,false,true);
            yield return StartCoroutine( AnimateMPFToProperScale( mpf ) );
            yield return new WaitForSeconds( OPENING_ANIMATION_DELAY );
            yield return StartCoroutine( Base_SlotsSubView_PlayOpeningAnimation( ) );
        }

        public override void ShowPaytable()
        {
			// Loads the Beanstalk paytable from the game bundle. Once the dialog is shown, it sets
			// the dialog's sprites and game name.
			DialogManager.GetInstance().ShowDialogInAssetBundle(ConfigManager.Config.GetBundleForGame("Beanstalk"),
                                                                "prefabs/Paytable/PaytableDialogBeanstalk",
                                                                delegate (Dialog d) {
																	PaytableDialog paytableDialog = d.GetComponent<PaytableDialog>();
																	paytableDialog.SetSpriteCollection( GameID , this );
																	paytableDialog.gameName = "Beanstalk";
																});
        }

        /// <summary>
        /// This override is empty, so this game creates no highlight effect for payline symbols.
        /// </summary>
        protected override void CreateHighlightEffectForPayline(GameObject symbolObj, bool isWildCard = false, float width = 320, float height = 340)
        {
        }
    
        /// <summary>
        /// Loads the same MPF background prefab whether or not free spins remain. When free spins
        /// remain, it also hides all five blurred reflection symbols and resets freeSpinsCount.
        /// Both paths add the MPF to viewObjects.
        /// </summary>
        protected IEnumerator BuildMPF()
        {
            State slotsState = (State) this.metaData.GetState("SlotsState");
            if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length>0 && slotsState.FreeSpinState[0].NumRemainingFreeSpins>0)
            {
                freeSpinBGCreated = true;
                yield return AssetBundleManager.GetAssetFromBundle( ConfigManager.Config.GetBundleForGame( "Beanstalk" ), "prefabs/Slots/MPF/BeanstalkMPFBG", ( GameObject prefab ) => {
                    mpf = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(-5, 5, -50));
                    SetInitialMPFScale(mpf);
                    viewObjects.Add(mpf);
                }, false, false, false, true);
                stopReflectionSymbol(1);
                stopReflectionSymbol(2);
                stopReflectionSymbol(3);
                stopReflectionSymbol(4);
                stopReflectionSymbol(5);
                freeSpinsCount = 0;
            }
            else
            {

                yield return AssetBundleManager.GetAssetFromBundle( ConfigManager.Config.GetBundleForGame( "Beanstalk" ), "prefabs/Slots/MPF/BeanstalkMPFBG", ( GameObject prefab ) => {
                    mpf = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(-5, 5, -50));
                    SetInitialMPFScale(mpf);
                    viewObjects.Add(mpf);
                }
                                                                   , false, false, false, true);
                
            }
            // The prefab is expected to contain both ambient children. The regular ambient starts
            // shown and the free-spin ambient starts hidden.
            ambientMPF = mpf.transform.Find("BeanstalkAmbientMPF").gameObject;
            ambientFS = mpf.transform.Find("BeanstalkAmbientFS").gameObject;
            ambientMPF.SetActive(true);
            ambientFS.SetActive(false);



        }

        /// <summary>
        /// Builds the base game view, then the loyalty accumulator, on layer 16. It then loads the
        /// payline material that generatePayline passes to each payline.
        /// </summary>
        protected override IEnumerator BuildGameView(Transform subViewRenderPlaneParent, float xOffset, float yOffset, float reelSpacing)
        {
            yield return StartCoroutine( Base_SlotsSubView_BuildGameView( subViewRenderPlaneParent, xOffset, yOffset, reelSpacing ) );
            yield return StartCoroutine( AccumulatorFactory.CreateLoyaltyAccumulator( sidebarController, ( accumulator ) => {
                this.loyaltyAccumulator = accumulator.GetComponent<LoyaltyBarAccumulator>( );
                loyaltyAccumulator.Setup( PlayerProgressManager.GetInstance( ).loyaltyAccumulatorBalance, PlayerProgressManager.GetInstance( ).loyaltyIsAvailable );
                Util.SetLayerRecursively( accumulator, 16 );
            }, true ) );

            yield return AssetBundleManager.GetAssetFromBundle( ConfigManager.Config.GetBundleForGame( "Beanstalk" ), "Materials/BeanstalkPayLineMaterial", ( Material plMaterial ) => {
				paylineMaterial = plMaterial;
			}, false, false, false, true ); 
        }


        /// <summary>
        /// Hides blurred reflection symbol 1 to 5 under the MPF. A missing child is skipped.
        /// </summary>
        public void stopReflectionSymbol(int symbol)
        {
            Transform trans1 = mpf.transform.FindChild("BlurredSymbols/BlurredSymbols"+symbol);
           
            if (trans1 != null)
            {
                trans1.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Shows all five blurred reflection symbols again, the reverse of stopReflectionSymbol.
        /// Missing children are skipped.
        /// </summary>
        public void startReflectionSymbols()
        {
            Action<int> action = (x) => {
                Transform trans1 = mpf.transform.FindChild("BlurredSymbols/BlurredSymbols" + x);

                if (trans1 != null)
                {
                    trans1.gameObject.SetActive(true);
                }
            };
            action(1);
            action(2);
            action(3);
            action(4);
            action(5);
        }


    }

}
