/*
 * Sets up a five-reel slot view on top of SlotsSubView. It lists the symbols each reel can show,
 * builds the frame prefab, reels, payline material and sidebar accumulators, and plays the game's
 * sounds from reel-stop, win and free-spin callbacks. PrepareView must run first. It restores
 * state from the metadata, creates the base and free-spin controllers, builds the frame (mpf)
 * before BuildGameView parents the reels to it, and only then activates the controllers.
 * PlayOpeningAnimation needs mpf, scales it in, and pays out any unfinished bonus through a
 * collect dialog. During a spin, two flags carry bonus-symbol sightings from reel to reel so later
 * reels can pick an anticipation sound.
 */
using System.Collections.Generic;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using Material = UnityEngine.Material;
using UnityEngine;
using Camera = UnityEngine.Camera;
using System.Collections;
using EvvaRel.Framework;
using DorveRo.Network.Models.Games.Tiberius;
using System;
using EvvaRel.Audio;

namespace EvvaRel.Games.Mirage
{
	public class MirageSlotsSubView : SlotsSubView
	{
        /// <summary>
        /// Pause in seconds between scaling the frame in and running the base opening animation.
        /// </summary>
        private const float OPENING_ANIMATION_DELAY = 0.25f;
        private const float MIRAGE_REEL_SPACING = 340;
        private const float MIRAGE_REELS_Y_OFFSET = 635;
        /// <summary>
        /// Returned by NumReels and must match the five per-reel arrays built in
        /// SetupAvailableSymbolsPerReel. OnIndexedReelStopped also treats index 4 as the last reel.
        /// </summary>
        private const int NUMBER_OF_REELS = 5;
        private const int SYMBOLS_PER_REEL = 13;
        private const float SYMBOL_HEIGHT = 355;

        /// <summary>
        /// Frame instance created in BuildMPF. PrepareView passes its transform as the parent for
        /// the reels, and PlayOpeningAnimation scales it, so both need BuildMPF to have finished
        /// first.
        /// </summary>
        private GameObject mpf;
        private GameObject waterBG;
        /// <summary>
        /// Set when reel index 1 stops showing a Bonus symbol, and cleared when reel 0 stops, so it
        /// only holds for the current spin.
        /// </summary>
        private bool bonus1SymbolDisplayed;
        /// <summary>
        /// Set only when reel index 2 shows Bonus after bonus1SymbolDisplayed is already set. With
        /// both flags set, later reels play the pick or wheel whistle instead of the Bonus sounds.
        /// </summary>
        private bool bonus2SymbolDisplayed;

        public MirageSlotsSubView()
        {
         }

        /// <summary>
        /// Extends the base dependency list with the shared main bundle and this game's bundle, so
        /// both are included with whatever the base class already requires.
        /// </summary>
        public override List<string> GetBundleDependencies()
        {
            var ret = base.GetBundleDependencies();
            ret.AddRange(new List<string>() { _names.main, ConfigManager.Config.GetBundleForGame(_names.Mirage) });
            return ret;
        }

        protected override void SetupAvailableSymbolsPerReel()
        {

            // One array per reel, left to right. Bonus appears only on reels 1 and 2 (zero-based),
            // and the three named bonus symbols only on reel 3. This matches the order
            // OnIndexedReelStopped expects: two Bonus flags first, then a named bonus on a later
            // reel.
            AvailableSymbolsPerReel = new string[][]
           {
            new string[] {"Minor1", "Minor2", "Minor3", "Minor4", "Major1", "Major2", "Major3", "Major4", "Wild"},
            new string[] {"Minor1", "Minor2", "Minor3", "Minor4", "Major1", "Major2", "Major3", "Major4", "Wild", "Bonus"},
            new string[] {"Minor1", "Minor2", "Minor3", "Minor4", "Major1", "Major2", "Major3", "Major4", "Wild", "Bonus"},
            new string[] {"Minor1", "Minor2", "Minor3", "Minor4", "Major1", "Major2", "Major3", "Major4", "Wild", "WheelBonus", "PickBonus", "FreeSpinBonus"},
            new string[] {"Minor1", "Minor2", "Minor3", "Minor4", "Major1", "Major2", "Major3", "Major4", "Wild"}
           };
        }

        public override string GameName()
        {
            return _names.Mirage;
        }

        protected override int NumReels()
        {
            return NUMBER_OF_REELS;
        }

        public override float SymbolHeight()
        {
            return SYMBOL_HEIGHT;
        }

        public override void OnSpinStart()
        {
            // Starts the reel-spin sound as a looping effect. OnIndexedReelStopped stops it when
            // reel index 4 lands.
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(_names.Mirage), SoundList.SFX_mirage_reelspin, .5f, 0, true);
         }

        public override void PlayBonusGame(SlotsBonusComponent bonusGame)
        {
            // The base class starts the bonus game first, and the bonus message sound is played
            // afterwards.
            base.PlayBonusGame(bonusGame);
 
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(_names.Mirage), SoundList.SFX_mirage_bonus_message, .5f, 1f, false);
        }

        protected override void preloadSoundFiles()
        {
            // Caches eight consecutive sound ids starting at SFX_mirage_symbol_minors_reel1.
            // OnIndexedReelStopped picks from the same eight with Random.Range(0, 8), so this
            // count and that range must stay equal.
            for (int i = 0; i < 8; i++)
            {
                SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame(_names.Mirage), SoundList.SFX_mirage_symbol_minors_reel1 + i);
            }
            // Caches the other sounds used by reel stops, the free-spin handlers and
            // PlayBonusGame, so they are loaded before first use.
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame(_names.Mirage), SoundList.SFX_mirage_symbol_freespinbonus_whistle);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame(_names.Mirage), SoundList.SFX_mirage_symbol_pickbonus_whistle_V2);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame(_names.Mirage), SoundList.SFX_mirage_symbol_anybonus_reel2);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame(_names.Mirage), SoundList.SFX_mirage_symbol_anybonus_reel3);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame(_names.Mirage), SoundList.SFX_mirage_freespin_accum_instant);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame(_names.Mirage), SoundList.SFX_mirage_freespin_accum_single);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame(_names.Mirage), SoundList.SFX_mirage_bonus_message);
        }
        public override void OnIndexedReelStopped(int index, List<string> symbols)
        {
            // A stop at reel 0 begins the results of a new spin, so flags left over from the
            // previous spin are cleared here before any bonus check.
            if (index == 0)
            {
                //reset values
                bonus1SymbolDisplayed = false;
                bonus2SymbolDisplayed = false;
            }

            // Integer Range excludes its upper bound, so this yields 0 to 7. For example, 3 plays
            // the fourth id after SFX_mirage_symbol_minors_reel1, one of the eight cached in
            // preloadSoundFiles.
            int randomSymbol = UnityEngine.Random.Range(0, 8);
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(_names.Mirage), SoundList.SFX_mirage_symbol_minors_reel1 + randomSymbol, .5f, 0, false);
            
            // Branch order matters. FreeSpinBonus takes precedence on any reel. The pick and wheel
            // whistles play only after reels 1 and 2 both showed Bonus. Otherwise a Bonus symbol
            // advances the flag chain. Example: Bonus on reels 1 and 2, then PickBonus on reel 3,
            // plays the reel2 sound, then the reel3 sound, then the pick whistle.
            if(symbols.Contains("FreeSpinBonus"))
            {
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(_names.Mirage), SoundList.SFX_mirage_symbol_freespinbonus_whistle, .5f, 0, false);
            }
            else if(bonus1SymbolDisplayed && bonus2SymbolDisplayed)
            {
                // With both flags set, PickBonus is checked before WheelBonus, so a reel showing
                // both plays only the pick whistle.
                if (symbols.Contains("PickBonus"))
                {
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(_names.Mirage), SoundList.SFX_mirage_symbol_pickbonus_whistle_V2, .5f, 0, false);
                }
                else if (symbols.Contains("WheelBonus"))
                {
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(_names.Mirage), SoundList.SFX_mirage_symbol_wheelbonus_whistle, .5f, 0, false);
                }
            }
            else if(symbols.Contains("Bonus"))
            {
                // Only reel index 1 can start the chain; a Bonus on any other reel without the
                // earlier flag plays no bonus sound.
                if(index == 1)
                {
                    bonus1SymbolDisplayed = true;
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(_names.Mirage), SoundList.SFX_mirage_symbol_anybonus_reel2, .5f, 0, false);
                }
                else if (index == 2 && bonus1SymbolDisplayed)
                {
                    // Reel index 2 counts only when reel 1 already set the first flag. A Bonus on
                    // reel 2 alone gets just the random stop sound.
                    bonus2SymbolDisplayed = true;
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(_names.Mirage), SoundList.SFX_mirage_symbol_anybonus_reel3, .5f, 0, false);
                }
            }

            // Index 4 is the last of the five reels, so the looping spin sound started in
            // OnSpinStart ends here, after that reel's own sounds were triggered.
            if (index == 4)
            {
                SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.SFX_mirage_reelspin);
            }
        }

        public override void handleFreeSpinInstantSound()
        {
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(_names.Mirage), SoundList.SFX_mirage_freespin_accum_instant, .5f, 0, false);
        }

        public override void handleFreeSpinAccumulatedSound()
        {
            // Reads the slots state from metaData to learn whether the last spin's accumulated
            // free-spin symbols triggered a free-spin round.
            var state = (DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State)metaData.GetState("SlotsState");
            var spinResult = state.LastSpinResult.getComponent<AccumulatedFreeSpinsSpinResult>();
            // A non-null trigger means free spins were awarded from the accumulator, so a generic
            // sound from the main bundle plays. Otherwise the game's single-accumulate sound
            // plays.
            if (spinResult.FreeSpinsTriggerFromAccumulated != null)
            {
                SoundManager.GetInstance().PlaySoundEffect(_names.main, SoundList.SFX_generic_freespin_5th_accum, .5f, 0, false);
            }
            else
            {
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(_names.Mirage), SoundList.SFX_mirage_freespin_accum_single, .5f, 0, false);
            }
        }
                
        public override IEnumerator ShowAllPaylineWin(ISpinResult spinResult)
        {
            // Range(0, 6) yields 0 to 5, choosing one of six consecutive voice ids starting at
            // SFX_mirage_vo_great.
            int randomSymbol = UnityEngine.Random.Range(0, 6);
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(_names.Mirage), SoundList.SFX_mirage_vo_great + randomSymbol, .5f, 0, false);

            // The voice line starts first, then this coroutine waits until the base payline
            // display completes.
            yield return StartCoroutine(Base_SlotsSubView_ShowAllPaylineWin(spinResult));
         }

        protected override IEnumerator AllPaylineLevelCelebration(string level, long totalWinnings)
        {
            // Only MEDIUM and HUGE add a game sound. Any other level string goes straight to the
            // base celebration.
            switch (level)
            {
                case "MEDIUM":
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(_names.Mirage), SoundList.SFX_mirage_award_med, .5f, 0, false);
                    break;
                case "HUGE":
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(_names.Mirage), SoundList.SFX_mirage_award_large, .5f, 0, false);
                    break;
            }

            yield return StartCoroutine(Base_SlotsSubView_AllPaylineLevelCelebration(level, totalWinnings));
        }

        public override void OnSpinComplete()
        {
            
        }

        protected override List<string> GetAdditionalGenericMessages()
        {
            // Requires InitializeSpinControllers to have added a MirageFreeSpinController, whose
            // message is listed ahead of the fixed bet prompt.
            return new List<string>()
            {
                GetSpinController<MirageFreeSpinController>().GetFreeSpinMessage(),
                "Bet MAX to Win More!"
            };
        }

        public override void OnViewDidDisappear()
        {
            base.OnViewDidDisappear();
        }

        private Camera getSubviewCamera()
        {
            // Checks the enabled cameras by GameObject name and returns the first match, or null
            // if none matches.
            var cameras = Camera.allCameras;
            foreach (Camera camera in cameras)
            {
                if (camera.gameObject.name == _names.SubViewCamera)
                {
                    return camera;
                }
            }
            return null;
        }

        public override IEnumerator PrepareView()
        {
            // Casts the global metadata to this game's MetaData type; the cast throws if the game
            // manager holds a different type.
            var metaData = (MetaData)GameManager.GetInstance().GetMetaData();
            SetInitialState(metaData.SlotsState);

            // Controllers are created before the base PrepareView and BuildGameView, since
            // BuildGameView looks up a spin controller to seed the free-spin accumulator.
            InitializeSpinControllers(metaData.SlotsState);

            yield return StartCoroutine(Base_SlotsSubView_PrepareView());
            // The frame must exist before BuildGameView, which receives mpf.transform as the
            // reels' parent. Each step is awaited, so this order holds.
            yield return StartCoroutine(BuildMPF());
            yield return StartCoroutine(BuildGameView(mpf.transform, reelsXOffset, reelsYOffset, reelSpacing));
            yield return StartCoroutine(CreateSpinButton(_names.main, "Prefabs/Widgets/SpinButton"));
            // Controllers are activated only once the reels and spin button are built;
            // initialization is reported complete after that.
            ActivateSpinControllers();
            InitializationHasCompleted();
            
        }

        public override void InitializeSpinControllers(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
        {
            // Rebuilds the controller list from scratch. The base controller is current unless the
            // saved state still has free-spin entries. For example, a session that ended in the
            // middle of free spins resumes with the free-spin controller.
            SpinControllers = new List<ISpinController>();
            var currentSpinController = AddSpinController<SlotsSpinController>(slotsState);
            var freeSpinController = AddSpinController<MirageFreeSpinController>(slotsState);
            CurrentSpinController = currentSpinController;

            if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0)
            {
                CurrentSpinController = freeSpinController;
            }

            // The default completion handler is added as a component on this object and given this
            // view before it is stored.
            var spinCompleteHandler = gameObject.AddComponent<DefaultSpinCompleteHandler>();
            spinCompleteHandler.Initialize(this);
            SpinCompleteHandler = spinCompleteHandler;
        }

        public override void ShowPaytable()
        {
            // Loads the paytable prefab from this game's bundle and sets the dialog's game name in
            // the callback once the dialog exists.
            DialogManager.GetInstance().ShowDialogInAssetBundle(ConfigManager.Config.GetBundleForGame(_names.Mirage), "prefabs/Paytable/PaytableDialogMirage", delegate(Dialog d)
            {
                PaytableDialog component = d.GetComponent<PaytableDialog>();
                component.gameName = _names.Mirage;
            });
        }

        public override IEnumerator PlayOpeningAnimation()
        {
            SoundManager.GetInstance().SwitchMusic(ConfigManager.Config.GetBundleForGame(_names.Mirage), SoundList.SFX_mirage_music_intro, .5f, 0, 0f, false);
            // Uses mpf, so PrepareView must have completed before the opening animation runs.
            yield return StartCoroutine(AnimateMPFToProperScale(mpf));
            yield return new WaitForSeconds(OPENING_ANIMATION_DELAY);
            yield return StartCoroutine(Base_SlotsSubView_PlayOpeningAnimation());

            // Uses the inherited metaData field here, not the local copy PrepareView fetched.
            MetaData metaData = (MetaData)this.metaData;

            // Handles a bonus left unfinished earlier. RedeemRemainingBonus is called once before
            // the dialog opens, and the callbacks capture the returned amount.
            if (metaData.HasRemainingBonus())
            {
                var remainingBonus = metaData.RedeemRemainingBonus();

                DialogManager.GetInstance().ShowDialogInAssetBundle(_names.main, "prefabs/dialogs/GenericError", d =>
                {
                    d.SetOkText(false, "Collect");
                    d.SetTitle(false, "BONUS WIN");
                    d.SetMessage(false, string.Format("It appears your bonus was unexpectedly interrupted.\nYou WON {0}", remainingBonus), null);
                    // With the close button hidden, Collect is the only button offered, so closing
                    // the dialog goes through the OK callback.
                    d.closeButton.SetActive(false);
                    d.SetOkCallback(z =>
                    {
                        // yes...this is looking at MIDDLE payline win specifically, blame backend
                        StartCoroutine(SlotsEffectsManager.GetInstance().coAllPaylineWinMedium(
                                           remainingBonus,
                                           false,
                                           ViewManager.GetInstance().GetMainView().AddChipClaim(remainingBonus)));

                        // Sends the collected amount through the pick-bonus call with an empty
                        // pick list. On success the response's common data is dispatched as
                        // events; the failure callback does nothing.
                        DotNetMobileServer.GetInstance().Mirage_PickBonus_Pick(new int[]{}, true, remainingBonus, (BonusGameResultDTO sr) =>
                        {
                            TriggerCommonDtoEvents.TriggerAllEvents(sr.Common);
                        }, () =>
                        {
                        });
                    });
                }, DialogManager.DialogTagEnum.None);
            }
        }
        protected IEnumerator BuildMPF()
        {
            // Loads the frame prefab, anchors it at middle center shifted 20 units left, sets its
            // starting scale for the opening animation, and adds it to viewObjects.
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame(_names.Mirage), "prefabs/MPF/MPF", delegate(GameObject prefab)
            {
                mpf = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(-20f, 0f, 0f));
                SetInitialMPFScale(mpf);
                viewObjects.Add(mpf);
            }, false, false, false);
        }

        protected override IEnumerator BuildGameView(Transform subViewRenderPlaneParent, float xOffset, float yOffset, float reelSpacing)
        {
            // The base reels are built first. The game then sets its own payline material and adds
            // the free-spin and loyalty accumulators to the sidebar.
            yield return StartCoroutine(Base_SlotsSubView_BuildGameView(subViewRenderPlaneParent, xOffset, yOffset, reelSpacing));

            yield return AssetBundleManager.GetAssetFromBundle<Material>(ConfigManager.Config.GetBundleForGame(_names.Mirage), "Materials/MiragePayLineMaterial", delegate(Material plMaterial)
            {
                paylineMaterial = plMaterial;
            }, false, false, false);

            // Fetched before the accumulator is created, so its callback can show the count
            // already collected.
            var afsc = GetSpinController<AccumulatedFreeSpinController>();

            yield return StartCoroutine(SlotsAccumulatorFactory.CreateFreeSpinAccumulator(_names.Mirage, sidebarController, delegate (GameObject accumulator)
            {
                var textIconAccumulator = accumulator.GetComponent<TextIconAccumulator>();
                // Colors use 0 to 1 RGB channels. The first is written as 255, 142 and 16 over
                // 255.
                textIconAccumulator.SetColor(new Color((255.0f / 255.0f), (142.0f / 255.0f), (16.0f / 255.0f)), new Color(1.0f, 0.827451f, 0.0f));
                textIconAccumulator.SetOffset(new Vector3(-10f, 22f, 0f));
                textIconAccumulator.SetAccumulation(afsc.freeSpinSymbolsAccumulated);
            }
            ));

            yield return StartCoroutine(AccumulatorFactory.CreateLoyaltyAccumulator(sidebarController, delegate (GameObject accumulator)
            {
                loyaltyAccumulator = accumulator.GetComponent<LoyaltyBarAccumulator>();
                // The starting balance and availability come from the player progress manager.
                loyaltyAccumulator.Setup(PlayerProgressManager.GetInstance().loyaltyAccumulatorBalance, PlayerProgressManager.GetInstance().loyaltyIsAvailable);
            }, true));
        }

        private void SetupBG(GameObject obj)
        {
            // Anchors the given background prefab at middle center, moves it to a fixed local
            // position, and puts it and all its children on layer 17.
            waterBG = InstantiateAndAnchorPrefab(obj, NinePointAnchor.Location.MiddleCenter);
            waterBG.transform.localPosition = new Vector3(-598, -1, 65);
            CameraUtils.SetLayerRecursively(waterBG, 17);
        }
    }
}
