/*
 * Runs the five-reel, three-row Velnonex slot view. It declares the symbol set and builds the
 * background scene and reels in PrepareView. From the saved slots state it picks whether the
 * regular, free spin or spin-til-win controller starts active. Reel-stop callbacks play spin
 * sounds and count free spin symbols within each spin. The fountain and the stacked wild on the
 * middle reel are exposed as public coroutines: CoStartFountainAnimSeq raises a flag, and
 * ShowAllPaylineWin later clears it by starting HideFountain. SetNightTime swaps the background
 * animator state and the payline material that generatePayline uses.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using EvvaRel.Audio;

namespace EvvaRel.Games.Velnonex
{
    public class VelnonexSlotsSubView : SlotsSubViewBase
    {
        private const float OPENING_ANIMATION_DELAY = 0.25f;
        private const int NUMBER_OF_REELS = 5;
        private const int NUMBER_SYMBOLS_PER_REEL = 3;
        private const float SYMBOL_HEIGHT = 320f;
        private const float SYMBOL_WIDTH = 350f;

        /// <summary>
        /// Eleven symbol names shared by every reel. FREEBONUS and WILDSYM below must match entries
        /// here, because symbols are matched by these exact strings.
        /// </summary>
        private string[] GameSymbols = new[]
		{
            "WOMAN",
            "MANRING",
            "MANROSE",
            "SHOES",
            "BAG",
            "WATCH",
            "LOGO",
            "RING",
            "PERFUME",
            "FREESPIN",
			"WILD",
        };
        
        protected override SoundList SFX_Reels_Down_Sound
        {
            get
            { 
                return SoundList.Velnonex_Reels_Dropdown;
            }            
        }

        protected override string SFX_Reels_Down_Bundle
        {
            get
            { 
                return "Velnonex";
            }            
        }

        private const string FREEBONUS = "FREESPIN";
        private const string WILDSYM = "WILD";
        /// <summary>
        /// Layout values handed straight to BuildPayLine in generatePayline, together with the
        /// visible row count and the current payline material.
        /// </summary>
        private const float PLoffsetScreenCenter = 0f;
        private const float PLxOffset = 0f;
        private const float PLxOverflow = -10f;
        private const float PLzOffset = -30f;


        protected override void SetupAvailableSymbolsPerReel()
        {
            // All five slots hold the same array reference, so a change to GameSymbols at runtime
            // would show on every reel at once.
            AvailableSymbolsPerReel = new [] { GameSymbols, GameSymbols, GameSymbols, GameSymbols, GameSymbols };
            SingularSymbols = GameSymbols;
        }

        public override List<string> GetBundleDependencies()
        {
            // Keeps the base dependencies and appends the shared "main" bundle and the game's own
            // bundle. The spin button prefab and the MPF and material assets are loaded from these
            // bundles later in PrepareView.
            List<string> bundles = base.GetBundleDependencies();
            bundles.AddRange(new List<string>() {
                    "main",
                    ConfigManager.Config.GetBundleForGame("Velnonex")
                });
            return bundles;
        }

        public override string GameName()
        {
            return "Velnonex";
        }

        /// <summary>
        /// Root of the instantiated background prefab. BuildMPF sets it, and PrepareView needs it
        /// before BuildGameView, which parents the reels under its transform.
        /// </summary>
        GameObject mpf;
        Animator bgAnimator;

        /// <summary>
        /// Local Y the fountain tweens to when it shows. X and Z come from fountOutPos, the
        /// position captured from the prefab.
        /// </summary>
        readonly float fountInPosY = -600f;
        readonly float SECS_MOVING_FOUNTAIN_IN = 1.50f;
        readonly float SECS_MOVING_FOUNTAIN_OUT = 1f;
        public readonly float SECS_OF_FOUNTAIN_SHOW = 2f;

        /// <summary>
        /// Number of reels in the current spin whose stopped symbols included FREESPIN.
        /// OnIndexedReelStopped resets it when reel 0 reports.
        /// </summary>
        int freeSpinSymbolsDisplayed;

        public int freeSpinsCount;

        /// <summary>
        /// Stacked wild object found inside the MPF. ActivateStackWild moves it between the MPF
        /// root and the top symbol of the stacking reel.
        /// </summary>
        GameObject stackedWild;

        /// <summary>
        /// Both materials are loaded in BuildGameView. SetNightTime picks between them for
        /// paylineMaterial.
        /// </summary>
        Material DayPaylineMaterial;
        Material NightPaylineMaterial;

        private readonly Vector3 HighLightOffset = new Vector3(0f, 0f, -3f);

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
        /// Rebuilds the controller list from scratch and adds all three controllers on every call,
        /// so the active one can later be switched without creating more.
        /// </summary>
        public override void InitializeSpinControllers(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
        {
            SpinControllers = new List<ISpinController>();

            VelnonexSlotsSpinController velnonexSlotsSpinController = this.AddSpinController<VelnonexSlotsSpinController>(slotsState);
            VelnonexFreeSpinController velnonexFreeSpinController = this.AddSpinController<VelnonexFreeSpinController>(slotsState);
            VelnonexSTWSpinController velnonexSTWSpinController = this.AddSpinController<VelnonexSTWSpinController>(slotsState);

            VelnonexSpinCompleteHandler velnonexSpinCompleteHandler = gameObject.AddComponent<VelnonexSpinCompleteHandler>();

            // Only the free spin and spin-til-win controllers get the shorter stop time. The
            // regular controller keeps its default.
            velnonexFreeSpinController.VariableReelStopTime = 0.3f;
            velnonexSTWSpinController.VariableReelStopTime = 0.3f;

            // If the STW feature is active in this game state, make the STW spin controller the active one.
            // Otherwise just use the regular spin controller.
            bool isStwActive = slotsState.HasSpinTilWinActive();
            if (isStwActive)
            {
                CurrentSpinController = velnonexSTWSpinController;
            }
            else
            {
                CurrentSpinController = velnonexSlotsSpinController;
            }
            
            // When both spin-til-win and free spins are active, spin-til-win stays current. The
            // handler is told the previous state was FREESPIN and the free spin controller is
            // marked as recovering, so free spins can resume afterwards. With free spins alone,
            // the free spin controller becomes current.
            if (slotsState.HasFreeSpinActive())
            {
                if (isStwActive)
                {
                    velnonexSpinCompleteHandler.PreviousSpinState = SpinCompleteHandler.SpinState.FREESPIN;
                    velnonexFreeSpinController.recovering = true;
                }
                else {
                    CurrentSpinController = velnonexFreeSpinController;
                }
            }

            velnonexSpinCompleteHandler.Initialize(this);

            SpinCompleteHandler = velnonexSpinCompleteHandler;
        }
        public override void OnSpinStart()
        {
            // Starts the reel spin sound. It is stopped when the last reel (index 4) stops, and
            // again in OnSpinComplete.
            SoundManager.GetInstance().PlaySoundEffect( ConfigManager.Config.GetBundleForGame(GameID),SoundList.Velnonex_Reelspin,0.5f ,0f, false);
        }

        protected override void preloadSoundFiles()
        {
            // i runs 1..5 and 1..7, caching Velnonex_awardSm01..05 and Velnonex_ReelIndex1..7 by
            // asset path.
            for (int i = 1; i < 6; ++i) {
                SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame(GameID) ,"Audio/Velnonex_awardSm0" + i);
            }
            for (int i = 1; i < 8; ++i) {
                SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame(GameID) ,"Audio/Velnonex_ReelIndex" + i);
            }
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame(GameID) ,SoundList.Velnonex_FS_Symbol1);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame(GameID) ,SoundList.Velnonex_FS_Symbol2);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame(GameID) ,SoundList.Velnonex_FS_Symbol3);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame(GameID) ,SoundList.Velnonex_awardLarge);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame(GameID) ,SoundList.Velnonex_awardMed01);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame(GameID) ,SoundList.Velnonex_awardMed02);
        }
        public override void OnIndexedReelStopped(int index, List<string> symbols )
        {
            // The per-spin count restarts when reel 0 reports, so it relies on reel 0 reporting
            // first in each spin.
            if (index == 0)
            {
                freeSpinSymbolsDisplayed = 0;
            }

            if (index == NUMBER_OF_REELS - 1)
            {
                SoundManager.GetInstance().StopSoundEffect(SoundList.Velnonex_Reelspin);
            }
            // Range(0,8) returns 0..7, so this can pick one of eight reel-stop sounds starting at
            // Velnonex_ReelIndex1, while preloadSoundFiles caches only ReelIndex1..7.
            var rand = UnityEngine.Random.Range(0,8);
            SoundManager.GetInstance().PlaySoundEffect( ConfigManager.Config.GetBundleForGame(GameID) ,(SoundList.Velnonex_ReelIndex1 + rand),0.5f ,0f, false);
            // Counts reels, not symbols: a reel showing FREESPIN more than once still adds one.
            if (symbols.Contains(FREEBONUS))
            {
                ++freeSpinSymbolsDisplayed;

                switch (freeSpinSymbolsDisplayed)
                {
                    // The first free spin reel sounds only if it is reel 0, 1 or 2, and the second
                    // only if it is reel 0 to 3. For example, with FREESPIN on reels 0 and 3, reel
                    // 0 plays FS_Symbol1 and reel 3 plays FS_Symbol2. If the first one lands on
                    // reel 3, that reel plays nothing.
                    case 1:
                        if (index < 3)
                        {
                            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.Velnonex_FS_Symbol1, 0.5f, 0f, false);
                        }
                        break;
                    case 2:
                        if (index < 4)
                        {
                            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.Velnonex_FS_Symbol2, 0.5f, 0f, false);
                        }
                        break;
                    // The third to fifth free spin reels always play FS_Symbol3, whatever their
                    // index.
                    case 3:
                    case 4:
                    case 5:
                        SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.Velnonex_FS_Symbol3, 0.5f, 0f, false);
                        break;
                }
            }
        }

        public override void OnSpinComplete()
        {
            SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.Velnonex_Reelspin);
        }

        #region PopUp
        protected override List<string> GetAdditionalGenericMessages()
        {
            // Produces "50 PAYLINES!", which matches the NUMBER_OF_PAYLINES value set in
            // PrepareView.
            return new List<string> { 
                string.Format("{0} PAYLINES!", 50),
                "STACKED WILDS!",
                "3 or more Free Spin Symbols gets Bonus"
            };
        }
        #endregion

        public override void handleFreeSpinInstantSound()
        {
            SoundManager.GetInstance().SwitchMusic( ConfigManager.Config.GetBundleForGame(GameID),SoundList.Velnonex_Freespin_MusicLoop ,0.5f ,0f, 0f, true);
        }

        public override void handleFreeSpinAccumulatedSound()
        {

        }
        public override bool IsCardBonus(int index)
        {
            // The index is a symbol index from the spin result. It is looked up in
            // symbolsAtIndexPosition, and the symbol counts as a bonus when that entry contains
            // FREESPIN.
            return symbolsAtIndexPosition[index].Contains(FREEBONUS);
        }

        public int StackingReelNumber
        {
            // Zero-based index 2 is the middle of the five reels. It is the reel that the stacked
            // wild and the fountain act on.
            get { return 2; }
        }

        public bool IsNight { get; private set; }

        public bool JustReturnedFromSTWSpin { get; set; }

        /// <summary>
        /// Shows or removes the stacked wild on the middle reel. It first waits for that reel to
        /// stop, polling every 0.5 seconds. With stackOn it reparents the wild under the MPF at its
        /// original local position, waits 1.5 seconds, then hides the real reel and moves the wild
        /// image to layer 0. Otherwise it shows the reel again, attaches the wild to the top symbol
        /// (location 0) and moves the image to layer 15. Both paths clear JustReturnedFromSTWSpin.
        /// </summary>
        public IEnumerator ActivateStackWild(bool stackOn)
        {

            // Stack can only be activated after the current spin has finished.
            while (slotReels[StackingReelNumber].isSpinning)
            {
                yield return new WaitForSeconds(0.5f);
            }

            // Read before the null check of stackedWild. It is only used in the stackOn == false
            // branch.
            var strl = slotReels[StackingReelNumber].getSymbolByLocation(0).GetComponent<SlotSymbolController>();
            if (stackedWild == null)
            {
                PSLog.LogError("Make sure stackWild exist in the MPF!!");
                yield break;
            }
            var stackWildImage = stackedWild.transform.FindChild("WildImageDefault");
            if (stackOn)
            {
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.Velnonex_Expanding_Wild, 0.5f, 0f, false);
                stackedWild.transform.parent = this.mpf.transform;
                stackedWild.transform.localPosition = stackingWildOrigPos;
                stackedWild.SetActive(true);

                yield return new WaitForSeconds(SECS_MOVING_FOUNTAIN_IN);

                slotReels[StackingReelNumber].gameObject.SetActive(false);
                if (stackWildImage != null)
                {
                    Util.SetLayerRecursively(stackWildImage.gameObject, 0);
                }
            }
            else
            {
                slotReels[StackingReelNumber].gameObject.SetActive(true);
                strl.AttachObject(stackedWild);
                if (stackWildImage != null)
                {
                    Util.SetLayerRecursively(stackWildImage.gameObject, 15);
                }
            }
            JustReturnedFromSTWSpin = false;
            yield return null;
        }

        /// <summary>
        /// Local position of the stacked wild as it was in the prefab, captured in BuildMPF so each
        /// activation starts from the same spot.
        /// </summary>
        Vector3 stackingWildOrigPos;

        /// <summary>
        /// Fire-and-forget wrapper. The caller does not wait for the fountain to arrive.
        /// </summary>
        public void StartFountainAnimSeq()
        {
            StartCoroutine(CoStartFountainAnimSeq());
        }

        /// <summary>
        /// Raises needEndFountainAnim and marks the middle reel as an expanded wild. It then places
        /// the fountain at its prefab position, rotated 180 degrees about Y, waits 0.25 seconds and
        /// starts a 1.5 second BounceIn tween down to y = -600. The coroutine returns without
        /// waiting for the tween to finish.
        /// </summary>
        public IEnumerator CoStartFountainAnimSeq()
        {
            SoundManager.GetInstance().PlaySoundEffect( ConfigManager.Config.GetBundleForGame(GameID),SoundList.Velnonex_fountainLoop,0.5f,0.5f, true);
            needEndFountainAnim = true;
            slotReels[StackingReelNumber].isExpandedWild = true;
            
            fountainObject.SetActive(true);
            
            var fountainObjectInPos = fountOutPos;
            fountainObjectInPos.y = fountInPosY;

            // The MPF music loop is skipped when coming out of free spins, and HideFountain checks
            // the same condition before stopping it.
            if (SpinCompleteHandler.PreviousSpinState != SpinCompleteHandler.SpinState.FREESPIN)
            {
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.Velnonex_MPF_MusicLoop, 0.5f, 1f, false);
            }
            fountainObject.transform.localPosition = fountOutPos;
            fountainObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
            yield return new WaitForSeconds(OPENING_ANIMATION_DELAY);
            GoTween gt = fountainObject.transform.localPositionTo(SECS_MOVING_FOUNTAIN_IN, fountainObjectInPos);
            gt.easeType = GoEaseType.BounceIn;
            
        }

        /// <summary>
        /// Waits 2.5 seconds, stops the fountain loop and plays the drop sound. After another 0.5
        /// seconds it tweens the fountain back to its prefab position over 1 second. It also clears
        /// the middle reel's expanded-wild flag and shows that reel again.
        /// </summary>
        public IEnumerator HideFountain()
        {
            yield return new WaitForSeconds(2.5f);

            SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.Velnonex_fountainLoop);
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.Velnonex_fountainDown, 0.5f, 0f, false);
            yield return new WaitForSeconds(0.5f);

            if (SpinCompleteHandler.PreviousSpinState != SpinCompleteHandler.SpinState.FREESPIN)
            {
                SoundManager.GetInstance().StopSoundEffect(SoundList.Velnonex_MPF_MusicLoop);
            }

            var gt = fountainObject.transform.localPositionTo(SECS_MOVING_FOUNTAIN_OUT, fountOutPos);
            gt.easeType = GoEaseType.BounceIn;      
            slotReels[StackingReelNumber].isExpandedWild = false;      
            slotReels[StackingReelNumber].gameObject.SetActive(true);

        }

        bool needEndFountainAnim;
        Vector3 fountOutPos;
        GameObject fountainObject;
        /// <summary>
        /// After the base win display finishes, it starts HideFountain once for any fountain
        /// sequence that was started. HideFountain is not awaited, so this coroutine can return
        /// while the fountain is still leaving.
        /// </summary>
        public override IEnumerator ShowAllPaylineWin(ISpinResult spinResult)
        {
            yield return StartCoroutine(Base_SlotsSubView_ShowAllPaylineWin(spinResult));

            if (needEndFountainAnim)
            {
                slotReels[StackingReelNumber].isExpandedWild = false;
                StartCoroutine(HideFountain());
                // Cleared here so a later win display does not hide the fountain a second time.
                needEndFountainAnim = false;
            }
        }

        /// <summary>
        /// Builds the line with whatever paylineMaterial holds at that moment, so lines built after
        /// SetNightTime use the day or night material it selected.
        /// </summary>
        public override void generatePayline(IPayLine target, int payline)
        {
            target.BuildPayLine(PLoffsetScreenCenter, payline, getVisibleSymbolsPerReel(),
                PLxOffset, paylineMaterial, PLxOverflow, PLzOffset);
        }

        protected override IEnumerator AllPaylineLevelCelebration(string level, long totalWinnings)
        {
            switch (level)
            {
                case "SMALL":
                    // Adds a random offset of 0..4 to Velnonex_awardSm01, choosing among the five
                    // small award sounds cached in preloadSoundFiles.
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.Velnonex_awardSm01 + UnityEngine.Random.Range(0, 5), 0.5f, 0f, false);
                    break;
                case "MEDIUM":
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.Velnonex_awardMed01 + UnityEngine.Random.Range(0, 1), 0.5f, 0f, false);                    
                    break;
                // HUGE and EPIC share the large award sound. Levels not listed play nothing extra
                // before the base celebration.
                case "HUGE":
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.Velnonex_awardLarge, 0.5f, 0f, false);
                    break;
                case "EPIC":
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.Velnonex_awardLarge, 0.5f, 0f, false);
                    break;
            }

            yield return StartCoroutine(Base_SlotsSubView_AllPaylineLevelCelebration(level, totalWinnings));
        }

        /// <summary>
        /// The order matters. State and reel strips come before InitializeSpinControllers, which
        /// reads the slots state. BuildMPF must finish before BuildGameView because mpf.transform
        /// is the reels' parent. Controllers are activated only after the spin button exists.
        /// </summary>
        public override IEnumerator PrepareView()
        {
            NUMBER_OF_PAYLINES = 50;

            // Update for device screen size
            reelsXOffset = -650f;
            reelsYOffset = 640f;
            // Half the negated X offset: 650 / 2 = 325 between reels.
            reelSpacing = -reelsXOffset / 2f;

            MetaData metaData = (MetaData)GameManager.GetInstance().GetMetaData();
            SetInitialState(metaData.SlotsState);

            yield return StartCoroutine(LoadReelStripJsonConfig());

            InitializeSpinControllers(metaData.SlotsState);

            // Load the essentials
            yield return StartCoroutine(Base_SlotsSubView_PrepareView());

            yield return StartCoroutine(BuildMPF());
            yield return StartCoroutine(BuildGameView(mpf.transform, reelsXOffset, reelsYOffset, reelSpacing));
            yield return StartCoroutine(CreateSpinButton("main", "Prefabs/Widgets/SpinButton"));

            // Start the game and fade in
            ActivateSpinControllers();
            InitializationHasCompleted();
        }

        public void PlayMPFThemeMusic( float delay = 0f )
        {
            SoundManager.GetInstance().SwitchMusic( ConfigManager.Config.GetBundleForGame(GameID),SoundList.Velnonex_introTheme ,0.5f, delay, 0f, false);
        }

        public void PlayMPFReturnMusic( float delay = 0f )
        {
            SoundManager.GetInstance().SwitchMusic( ConfigManager.Config.GetBundleForGame(GameID),SoundList.Velnonex_introTheme_Short ,0.5f, delay, 0f, false);
        }

        /// <summary>
        /// Theme music plays only when there is no saved state or last spin result, free spins are
        /// not active and the handler's previous state is not FREESPIN. In every case the MPF is
        /// then scaled in, followed by a 0.25 second pause and the base opening animation.
        /// </summary>
        public override IEnumerator PlayOpeningAnimation()
        {
            State slotsState = (State)this.metaData.GetState("SlotsState");
            if (slotsState == null || slotsState.LastSpinResult == null)
            { 
              if ((slotsState == null || !slotsState.HasFreeSpinActive())
                      && this.SpinCompleteHandler.PreviousSpinState != SpinCompleteHandler.SpinState.FREESPIN)
              {
                  PlayMPFThemeMusic(0.0f);
              }
            
            }

            yield return StartCoroutine(AnimateMPFToProperScale(this.mpf));
            yield return new WaitForSeconds(OPENING_ANIMATION_DELAY);

            yield return StartCoroutine( Base_SlotsSubView_PlayOpeningAnimation() );
        }

        public override void ShowPaytable()
        {
            DialogManager.GetInstance().ShowDialogInAssetBundle(ConfigManager.Config.GetBundleForGame("Velnonex"),
        	    "prefabs/Paytable/PaytableDialogVelnonex", d =>
            {
                PaytableDialog info = d.GetComponent<PaytableDialog>();
                // we can customize this dialog now.
                info.SetSpriteCollection("Velnonex", this);
                info.gameName = "Velnonex";
            });
        }

        /// <summary>
        /// Only wild symbols get an effect: a particle effect offset 3 units toward the camera,
        /// with its "Boxes" renderer given the gradient material. Non-wild symbols get nothing
        /// here.
        /// </summary>
        protected override void CreateHighlightEffectForPayline(GameObject symbolObj, bool isWildCard = false, float width = 320f, float height = 340f)
        {
            Vector3 offset = HighLightOffset;
            if (isWildCard)
            {
                GameObject wild = SlotsEffectsManager.GetInstance().CreateWildParticleEffect(symbolObj.transform.position + offset);
                ParticleSystem parSystem = wild.transform.Find("Boxes").GetComponent<ParticleSystem>();
                parSystem.GetComponent<Renderer>().material = Resources.Load("Materials/Rectangle_Gradient") as Material;
            }
        }

        /// <summary>
        /// Waits one frame, then scans every reel and visible row of the spin result for FREESPIN
        /// symbols. Each one is highlighted in turn: a particle effect, then a highlight that is
        /// awaited, a bounce and a layer reset. Several bonus symbols are therefore shown one after
        /// another, not together.
        /// </summary>
        public override IEnumerator coHandleBonusHighlights(ISpinResult spinResult)
        {
            yield return null;
            CalculateOffset();
            Vector3 offset = HighLightOffset;
            for (int i = 0; i < slotReels.Length; i++)
            {
                for (int j = 0; j < getVisibleSymbolsPerReel(); ++j)
                {
                    if (IsCardBonus(spinResult.ReelsBySymbolIndex[i][j]))
                    {
                        GameObject symbolObj = this.SlotReels[i].getSymbolByLocation(j);
                        if (symbolObj != null)
                        {
                            GameObject wild = SlotsEffectsManager.GetInstance().CreateWildParticleEffect(symbolObj.transform.position + offset);
                            ParticleSystem parSystem = wild.transform.Find("Boxes").GetComponent<ParticleSystem>();
                            parSystem.GetComponent<Renderer>().material = Resources.Load("Materials/Rectangle_Gradient") as Material;
                            yield return StartCoroutine(SlotsEffectsManager.GetInstance().coHighLightSymbol(symbolObj, i, j, Color.white, GameID));
                            SlotsEffectsManager.GetInstance().BounceTargetObject(symbolObj, Vector3.zero, 1.5f, 9, 5.0f);
                            ResetProgressiveSymbolLayer(symbolObj);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Drives the background animator's "Switch" bool and swaps the payline material. IsNight
        /// records the choice for other code to read.
        /// </summary>
        public void SetNightTime(bool isNight)
        {
            bgAnimator.SetBool("Switch",isNight);
            paylineMaterial = isNight ? NightPaylineMaterial : DayPaylineMaterial;
            IsNight = isNight;            
        }

        public void FinishWaterShow()
        {             
            var fade = 0.025f;
            // Looked up by path inside the MPF, so the NIGHT/WaterShowBEL child must exist when
            // this is called. CrossFade's 0.025 is a normalized transition time, not seconds.
            Animator anim = mpf.transform.Find("NIGHT/WaterShowBEL").GetComponent<Animator>();
            anim.CrossFade("Finish",fade);
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID),SoundList.Velnonex_fountainBurst, 0.5f, 2f, false);
        }

        /// <summary>
        /// Loads and instantiates the background prefab anchored at the screen center, then caches
        /// the animator, stacked wild and fountain. It also records their prefab local positions,
        /// which later animations return to.
        /// </summary>
        protected IEnumerator BuildMPF()
        {
          yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Velnonex"),"prefabs/Slots/MPF/VelnonexMPFBG",(GameObject prefab) => {
              // Every object below is found by child name inside the prefab, so renaming
              // StackedWild or Velnonex_Fountain in it breaks the stacked wild and fountain.
              mpf = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(-5f, 5f, 50f));

              SetInitialMPFScale(mpf);

              // Kept in viewObjects along with the other view objects. GetViewObjects returns this
              // same list.
              viewObjects.Add(mpf);
              bgAnimator = mpf.GetComponent<Animator>();
              stackedWild = mpf.transform.FindChild("StackedWild").gameObject;
              stackingWildOrigPos = stackedWild.transform.localPosition;
              fountainObject = mpf.transform.Find("Velnonex_Fountain").gameObject;          
              fountOutPos = fountainObject.transform.localPosition;
          });
        }

        /// <summary>
        /// Runs the base build first, then adds the game-specific parts. It hides the popsicle when
        /// the first free spin state has spins left and creates the loyalty accumulator on layer
        /// 16. It then loads the day and night payline materials, starting with day, and pushes the
        /// progressive container to z = -150. Restored free spins switch the view to night.
        /// </summary>
        protected override IEnumerator BuildGameView(Transform subViewRenderPlaneParent, float xOffset, float yOffset, float reelSpacing)
        {
            yield return StartCoroutine(Base_SlotsSubView_BuildGameView(subViewRenderPlaneParent, xOffset, yOffset, reelSpacing));

            State slotsState = (State)this.metaData.GetState("SlotsState");
            // Checks FreeSpinState directly, while the night switch below uses HasFreeSpinActive.
            // The two conditions are not necessarily the same.
            if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0 && slotsState.FreeSpinState[0].NumRemainingFreeSpins > 0)
            {               
                popsicle.gameObject.SetActive(false); 
            }  
            // To add Loyalty Values from PlayerProgressManager to accumulator widget.
            yield return StartCoroutine(AccumulatorFactory.CreateLoyaltyAccumulator(this.sidebarController, accumulator =>
            {
                this.loyaltyAccumulator = accumulator.GetComponent<LoyaltyBarAccumulator>();
                this.loyaltyAccumulator.Setup(PlayerProgressManager.GetInstance().loyaltyAccumulatorBalance, PlayerProgressManager.GetInstance().loyaltyIsAvailable);
                Util.SetLayerRecursively(accumulator, 16);                
            }));            
            yield return AssetBundleManager.GetAssetFromBundle<Material>(ConfigManager.Config.GetBundleForGame("Velnonex"),"Materials/VelnonexPayLineMaterial_1", (Material plMaterial) => {
                DayPaylineMaterial = plMaterial;
            });

            yield return AssetBundleManager.GetAssetFromBundle<Material>(ConfigManager.Config.GetBundleForGame("Velnonex"),"Materials/VelnonexPayLineMaterial_2", (Material plMaterial) => {
                NightPaylineMaterial = plMaterial;
            });
            // Both loads above are awaited, so DayPaylineMaterial is assigned by this point if the
            // asset loaded.
            paylineMaterial = DayPaylineMaterial;  
            
            GameObject pgContainer = GameObject.Find("progressiveContainer");
            if (pgContainer != null)
            {
                pgContainer.transform.localPosition = new Vector3(0f, 0f, -150f);
            }

            if (slotsState.HasFreeSpinActive())
            {
                freeSpinsCount = 0;
                SetNightTime(true);
            }

            JustReturnedFromSTWSpin = false;
        }

        /// <summary>
        /// Pops a 2D object in: it starts from zero X/Y scale, grows to 1.3 times the target over
        /// 0.4 seconds with CubicIn, then settles to the target over 0.3 seconds with BackOut. Z
        /// scale stays 1.
        /// </summary>
        private IEnumerator ScaleBounceIn(GameObject go, float targetScale)
        {
            go.transform.localScale = new Vector3(0f, 0f, 1f);
            go.transform.scaleTo(0.4f, new Vector3(targetScale * 1.3f, targetScale * 1.3f, 1f)).easeType = GoEaseType.CubicIn;
            yield return new WaitForSeconds(0.4f);
            go.transform.scaleTo(0.3f, new Vector3(targetScale, targetScale, 1f)).easeType = GoEaseType.BackOut;
        }

        public override void DestroyView()
        {
            base.DestroyView();
        }

        /// <summary>
        /// Returns the live list rather than a copy, so callers that change it change the view's
        /// own list.
        /// </summary>
        public List<GameObject> GetViewObjects()
        {
            return this.viewObjects;
        }
    }
}
