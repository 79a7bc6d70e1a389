/*
 * Drives the view of a five-reel, four-row slot game: it declares the symbol sets, loads the
 * background scene, reels, paylines and sidebar meters, and plays the intro. PrepareView runs
 * first. It reads the game metadata into ValraVexMetaData and builds everything in order, and
 * OnViewWillAppear and PlayOpeningAnimation then read that field. During a spin, OnSpinStart
 * starts the spin sounds. StopSpin then stops the reels one by one with anticipation effects, and
 * OnIndexedReelStopped plays stop sounds and records "SurfBonus" hits in flags that OnSpinComplete
 * and Accumulate later consume and clear. The metadata's MidGame, ValraVexEndGame and
 * WheelBonusState entries decide which surfer model, bonus-symbol sprite level, spin controller
 * and recovery dialog apply when the game opens.
 */
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using EvvaRel.Audio;
namespace EvvaRel.Games.ValraVex {
    /// <summary>
    /// Keeps per-spin flags set by reel-stop callbacks and references to scene objects that
    /// BuildMPF finds inside the background prefab, so most methods below need PrepareView to have
    /// finished.
    /// </summary>
    public class ValraVexSlotsSubView : SlotsSubViewBase {
        /// <summary>
        /// Returned by NumReels and used as the outer bound in getBonusSymbol and
        /// coHandleBonusHighlights, so it must match the five per-reel arrays in
        /// SetupAvailableSymbolsPerReel.
        /// </summary>
        private const int NUMBER_OF_REELS = 5;
        private const int SYMBOLS_PER_REEL = 13;
        private const float SYMBOL_HEIGHT = 330f;
        /// <summary>
        /// Seconds waited before and after the background scale animation in PlayOpeningAnimation,
        /// so the two pauses add up to 0.5 s.
        /// </summary>
        private const float OPENING_ANIMATION_DELAY = 0.25f;
        /// <summary>
        /// Assigned in the BuildGameView callback; ChangeLevel, Accumulate and LevelTransition
        /// dereference it, so they can run only after BuildGameView has created the meter.
        /// </summary>
        protected ValraVexAccumulator ValraVexAccumulator;
        /// <summary>
        /// Set when a stopped reel shows "SurfBonus" and cleared by Accumulate after it starts one
        /// meter animation, so repeated Accumulate calls do nothing until another bonus symbol
        /// lands.
        /// </summary>
        private bool accumulateDigBonus;
        /// <summary>
        /// When true, AllPaylineLevelCelebration replaces the incoming level and amount with "EPIC"
        /// and 1000.
        /// </summary>
        private bool ONLYWINFLAG;
        /// <summary>
        /// Instance of the background prefab created in BuildMPF; FadeReels looks up its overlay
        /// child, and the opening animation scales it.
        /// </summary>
        private GameObject BG;
        /// <summary>
        /// Set by BuildMPF to the background's "Models" child, whose "Surfers" child holds the Cat,
        /// Dax and Finn models and whose "Wave" child is animated with them.
        /// </summary>
        public GameObject Surfer;
        /// <summary>
        /// Both positions are captured in BuildMPF; MoveSurferToPosition with GoBack puts the group
        /// back at SurferOriginalPos before animating.
        /// </summary>
        public Vector3 SurferOriginalPos;
        public Vector3 SurferHidePos;
        private GameObject surferModel;
        private GameObject wave;
        public GameObject wildWaveFX;
        /// <summary>
        /// Z depth handed to BuildPayLine; reelsZPos is applied to every reel by RepositionReels,
        /// and the two values differ by 15 units so lines and reels sit on separate depths.
        /// </summary>
        private float paylineZPos = 1485f;
        private float reelsZPos = 1470f;
        /// <summary>
        /// Vertical offset above a reel's position where StopSpin spawns the anticipation effect;
        /// serialized so a scene can override the 600 default.
        /// </summary>
        [SerializeField]
        protected float ACP_OFFSET_Y = 600f;
        /// <summary>
        /// Cast from GameManager's metadata in PrepareView and read by nearly every setup method
        /// afterwards.
        /// </summary>
        public MetaData ValraVexMetaData;
        /// <summary>
        /// Starts at the metadata's BonusSymbolCount and grows by one for each stopped reel that
        /// shows a "SurfBonus" symbol.
        /// </summary>
        public int DigBonusSymbols;
        /// <summary>
        /// Set in OnViewWillAppear when the end-game state carries a summary; it keeps the spin
        /// button disabled and makes PlayOpeningAnimation show the game-over dialog instead of
        /// unlocking the view.
        /// </summary>
        private bool m_willDisplayDialogue;
        /// <summary>
        /// When true, OnViewWillAppear leaves the spin button disabled.
        /// </summary>
        private bool m_isInBonusGame;
        /// <summary>
        /// Set in BuildGameView when the player has just come out of the wheel bonus;
        /// PlayOpeningAnimation then plays the level transition for the current surfer.
        /// </summary>
        private bool DoLevelAnimation;
        /// <summary>
        /// Set by EndFreeSpins so its reset to level 0 happens only once; while true,
        /// MoveSurferToPosition stops choosing a random surfer in the end-game state.
        /// </summary>
        public bool resetToLevelOne;
        /// <summary>
        /// Raised by OnIndexedReelStopped for any reel showing "SurfBonus" and read then cleared by
        /// OnSpinComplete, so it covers exactly one spin.
        /// </summary>
        private bool BonusSymbolHit;
        /// <summary>
        /// Extends the base dependency list with the shared "main" bundle and this game's
        /// configured bundle, which the asset loads and sounds below read from.
        /// </summary>
        public override List<string> GetBundleDependencies() {
            List<string> dependencies;
            dependencies = base.GetBundleDependencies();
            dependencies.AddRange(new List<string>{
                "main",
                ConfigManager.Config.GetBundleForGame("Valravex")
            });
            return dependencies;
        }
        public override float STOP_SPIN_PAUSE_TIME {
            get {
                return 0.4f;
            }
        }
        /// <summary>
        /// Symbol name compared by isFreeSpinSymbolInReel with exact equality and by IsCardBonus
        /// with a substring test.
        /// </summary>
        protected string FREE_SPIN_BONUS_SYMBOL {
            get {
                return "FreeSpinBonus";
            }
        }
        /// <summary>
        /// Four visible rows per reel; this bounds the row loops in StopSpin, getBonusSymbol and
        /// coHandleBonusHighlights and is passed to BuildPayLine.
        /// </summary>
        public override int getVisibleSymbolsPerReel() {
            return 4;
        }
        /// <summary>
        /// Builds one array of 16 symbol names per reel, five in all; reel 0 lists the "__0" majors
        /// before the "__1" majors, while reels 1 to 4 list "__1" first. The three index lists
        /// start empty here.
        /// </summary>
        protected override void SetupAvailableSymbolsPerReel() {
            AvailableSymbolsPerReel = new string[][]{
                new string[]{
                    "Major1__0",
                    "Major2__0",
                    "Major3__0",
                    "Major4__0",
                    "Major1__1",
                    "Major2__1",
                    "Major3__1",
                    "Major4__1",
                    "Minor1",
                    "Minor2",
                    "Minor3",
                    "Minor4",
                    "Minor5",
                    "Minor6",
                    "Wild",
                    "FreeSpinBonus"
                },
                new string[]{
                    "Major1__1",
                    "Major2__1",
                    "Major3__1",
                    "Major4__1",
                    "Major1__0",
                    "Major2__0",
                    "Major3__0",
                    "Major4__0",
                    "Minor1",
                    "Minor2",
                    "Minor3",
                    "Minor4",
                    "Minor5",
                    "Minor6",
                    "Wild",
                    "FreeSpinBonus"
                },
                new string[]{
                    "Major1__1",
                    "Major2__1",
                    "Major3__1",
                    "Major4__1",
                    "Major1__0",
                    "Major2__0",
                    "Major3__0",
                    "Major4__0",
                    "Minor1",
                    "Minor2",
                    "Minor3",
                    "Minor4",
                    "Minor5",
                    "Minor6",
                    "Wild",
                    "FreeSpinBonus"
                },
                new string[]{
                    "Major1__1",
                    "Major2__1",
                    "Major3__1",
                    "Major4__1",
                    "Major1__0",
                    "Major2__0",
                    "Major3__0",
                    "Major4__0",
                    "Minor1",
                    "Minor2",
                    "Minor3",
                    "Minor4",
                    "Minor5",
                    "Minor6",
                    "Wild",
                    "FreeSpinBonus"
                },
                new string[]{
                    "Major1__1",
                    "Major2__1",
                    "Major3__1",
                    "Major4__1",
                    "Major1__0",
                    "Major2__0",
                    "Major3__0",
                    "Major4__0",
                    "Minor1",
                    "Minor2",
                    "Minor3",
                    "Minor4",
                    "Minor5",
                    "Minor6",
                    "Wild",
                    "FreeSpinBonus"
                }
            };
            // Six "Minor" names form the singular set; the two major sets below each hold four
            // names, split by their "__0" and "__1" suffix.
            SingularSymbols = new string[]{
                "Minor1",
                "Minor2",
                "Minor3",
                "Minor4",
                "Minor5",
                "Minor6"
            };
            SingularSymbolIndices = new List<int>();
            MajorSymbols__Set0 = new string[]{
                "Major1__0",
                "Major2__0",
                "Major3__0",
                "Major4__0"
            };
            MajorSymbol__Set0_Indices = new List<int>();
            MajorSymbols__Set1 = new string[]{
                "Major1__1",
                "Major2__1",
                "Major3__1",
                "Major4__1"
            };
            MajorSymbol__Set1_Indices = new List<int>();

        }
        /// <summary>
        /// Also passed as the effect key to CreateAnticipationEffect in StopSpin.
        /// </summary>
        public override string GameName() {
            return "Valravex";
        }
        protected override int NumReels() {
            return NUMBER_OF_REELS;
        }
        public override float SymbolHeight() {
            return 250f;
        }
        /// <summary>
        /// Starts a one-shot spin sequence and a looping spin sound; the loop is stopped in
        /// OnIndexedReelStopped when reel index 4 stops, and the sequence at the end of StopSpin.
        /// </summary>
        public override void OnSpinStart() {
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_ReelspinSeq, 1f);
            SoundManager.GetInstance().PlaySoundEffect(
                ConfigManager.Config.GetBundleForGame("Valravex"), 
                SoundList.ValraVex_ReelspinLoop, 
                1f, 
                0, 
                true
            );
        }
        /// <summary>
        /// Caches three stop-sound variants for each of the five reels (15 clips) plus three
        /// bonus-symbol clips, so the stop and bonus sounds are loaded before the reels first land.
        /// </summary>
        protected override void preloadSoundFiles() {
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_ReelIndex11);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_ReelIndex12);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_ReelIndex13);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_ReelIndex21);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_ReelIndex22);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_ReelIndex23);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_ReelIndex31);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_ReelIndex32);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_ReelIndex33);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_ReelIndex41);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_ReelIndex42);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_ReelIndex43);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_ReelIndex51);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_ReelIndex52);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_ReelIndex53);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_bonusSymbol1);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_bonusSymbol2);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_bonusSymbol3);
        }
        public override void OnIndexedReelStopped(int index, List<string> symbols) {
            // Range with int arguments excludes the upper bound, so stopSoundVariant is 0, 1 or 2 and selects
            // one of the three stop sounds cached for each reel, such as ReelIndex11 to
            // ReelIndex13.
            int stopSoundVariant = UnityEngine.Random.Range(0, 3);
            // Adding stopSoundVariant to a reel's first SoundList entry relies on its three
            // variants being consecutive; for example index 2 with variant 1 plays the entry one
            // past ValraVex_ReelIndex31.
            if (index == 0) {
                SoundManager.GetInstance().PlaySoundEffect(
                    ConfigManager.Config.GetBundleForGame("Valravex"),
                    SoundList.ValraVex_ReelIndex11 + stopSoundVariant,
                    1f,
                    0f,
                    false,
                    true
                );
            } else if (index == 1) {
                SoundManager.GetInstance().PlaySoundEffect(
                    ConfigManager.Config.GetBundleForGame("Valravex"),
                    SoundList.ValraVex_ReelIndex21 + stopSoundVariant,
                    1f,
                    0f,
                    false,
                    true
                );
            } else if (index == 2) {
                SoundManager.GetInstance().PlaySoundEffect(
                    ConfigManager.Config.GetBundleForGame("Valravex"),
                    SoundList.ValraVex_ReelIndex31 + stopSoundVariant,
                    1,
                    0,
                    false,
                    true
                );
            } else if (index == 3) {
                SoundManager.GetInstance().PlaySoundEffect(
                    ConfigManager.Config.GetBundleForGame("Valravex"),
                    SoundList.ValraVex_ReelIndex41 + stopSoundVariant,
                    1,
                    0,
                    false,
                    true
                );
            } else {
                // Catches index 4 and any other index outside 0 to 3, which all use the reel-five
                // variants.
                SoundManager.GetInstance().PlaySoundEffect(
                    ConfigManager.Config.GetBundleForGame("Valravex"),
                    SoundList.ValraVex_ReelIndex51 + stopSoundVariant,
                    1,
                    0,
                    false,
                    true
                );
            }
            // Contains tests the reel as a whole, so a reel showing two "SurfBonus" symbols still
            // adds only 1 to DigBonusSymbols and plays the bonus sound once.
            if (symbols.Contains("SurfBonus")) {
                BonusSymbolHit = true;
                DigBonusSymbols++;
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_bonusSymbol3);
                accumulateDigBonus = true;
            }
            // Index 4 is the last of the five reels, so the spin loop started in OnSpinStart ends
            // when it stops.
            if (index == 4) {
                SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.ValraVex_ReelspinLoop);
            }
        }
        /// <summary>
        /// Stops the reels left to right, waiting VariableReelStopTime between them. freeSymbols
        /// counts reels that showed a free-spin symbol, and it is tested before the current reel is
        /// added, so anticipation starts only on a reel after two earlier ones hit. Example: hits
        /// on reels 0 and 1 make freeSymbols 2, so reel 2 gets the anticipation effect and a 2 s
        /// pause, marked as a hit if reel 2 also shows the symbol. No anticipation runs in
        /// free-spin mode.
        /// </summary>
        public override IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult) {
            int[][] reelSymbols = RepackReelSymbols(ref spinResult);
            int freeSymbols = 0;
            int freeSymbolsInReel = 0;
            int i = 0;
            while (i < slotReels.Length) {
                SlotReel sr = slotReels[i];
                freeSymbolsInReel = 0;
                // freeSymbolsInReel is set to 1, not incremented, so a reel with several free-spin
                // symbols still counts once.
                for (int j = 0; j < getVisibleSymbolsPerReel(); j++) {
                    if (isFreeSpinSymbolInReel(spinResult.ReelsBySymbolIndex[i][j])) {
                        freeSymbolsInReel = 1;
                    }
                }
                if (freeSymbols > 1 && !CurrentSpinController.IsFreeSpinMode()) {
                    Vector3 pos = sr.transform.position + Vector3.up * ACP_OFFSET_Y;
                    if (freeSymbolsInReel > 0) {
                        sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_HIT;
                        SlotsEffectsManager.GetInstance().CreateAnticipationEffect(true, GameName(), pos);
                    } else {
                        sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_FAIL;
                        SlotsEffectsManager.GetInstance().CreateAnticipationEffect(false, GameName(), pos);
                    }
                    // Holds this reel back for 2 s so the anticipation effect plays before the
                    // reel is told to stop.
                    yield return new WaitForSeconds(2f);
                }
                // The clip number follows the running count capped at 3: the first hit plays
                // "audio/ValraVex_bonusSymbol1", the second "…2", and the third and later hits
                // "…3".
                if (freeSymbolsInReel > 0) {
                    freeSymbols += freeSymbolsInReel;
                    SoundManager.GetInstance().PlaySoundEffect(
                        ConfigManager.Config.GetBundleForGame("Valravex"),
                        "audio/ValraVex_bonusSymbol" + (freeSymbols > 3 ? "3" : freeSymbols.ToString())
                    );
                }
                // The reel's own stop coroutine is started but not awaited; the next reel starts
                // after VariableReelStopTime, and WaitForReelSpinCompletion below waits for all of
                // them.
                StartCoroutine(sr.StopSpin(reelSymbols[i]));
                SendStopAlert(i, reelsBySymbolIndex);
                yield return new WaitForSeconds(CurrentSpinController.VariableReelStopTime);
                i++;
            }
            yield return StartCoroutine(WaitForReelSpinCompletion());
            // Ends the one-shot sequence sound started in OnSpinStart after every reel has
            // finished.
            SoundManager.GetInstance().StopSoundEffect(SoundList.ValraVex_ReelspinSeq);

        }
        /// <summary>
        /// Takes a symbol index from the spin result, not a reel index, and looks the name up in
        /// symbolsAtIndexPosition.
        /// </summary>
        protected bool isFreeSpinSymbolInReel(int index) {
            return this.symbolsAtIndexPosition[index] == this.FREE_SPIN_BONUS_SYMBOL;
        }
        public override void handleFreeSpinAccumulatedSound() {
        }
        /// <summary>
        /// Plays the award sound at most once per spin when any reel showed "SurfBonus", then
        /// clears the flag so the next spin starts clean.
        /// </summary>
        public override void OnSpinComplete() {
            if (BonusSymbolHit) {
                SoundManager.GetInstance().PlaySoundEffect(
                    ConfigManager.Config.GetBundleForGame("Valravex"),
                    SoundList.ValraVex_levelAward_Doober_V2
                );
            }
            BonusSymbolHit = false;
        }
        /// <summary>
        /// Advances the sidebar meter by amount only when a bonus symbol landed since the last
        /// call; clearing the flag prevents a second animation for the same hit.
        /// </summary>
        public void Accumulate(int amount) {
            if (accumulateDigBonus) {
                StartCoroutine(ValraVexAccumulator.Accumulate2(amount));
                accumulateDigBonus = false;
            }
        }
        /// <summary>
        /// Returns a single message taken from the free-spin controller registered in
        /// InitializeSpinControllers, so it needs that controller to exist.
        /// </summary>
        protected override List<string> GetAdditionalGenericMessages() {
            List<string> additionalGenericMessages = new List<string>();
            ValraVexFreeSpinController freeSpinController = GetSpinController<ValraVexFreeSpinController>();
            additionalGenericMessages.Add(freeSpinController.GetFreeSpinMessage());
            return additionalGenericMessages;
        }
        public override void ShowPaytable() {
            DialogManager.GetInstance().ShowDialogInAssetBundle(ConfigManager.Config.GetBundleForGame("Valravex"), "Prefabs/Paytable/PaytableDialogValraVex", delegate (Dialog d) {
            }, DialogManager.DialogTagEnum.None, null, false);
        }
        /// <summary>
        /// Order matters: reel strip config loads before the spin controllers are built, BuildMPF
        /// creates BG and Surfer before BuildGameView and the model toggling use them, and
        /// InitializationHasCompleted is called last. Each surfer model that may show is switched
        /// on for one fixed-update step and then off, and the whole Surfer group ends hidden.
        /// </summary>
        public override IEnumerator PrepareView() {
            NUMBER_OF_PAYLINES = 40;
            ValraVexMetaData = (MetaData)GameManager.GetInstance().GetMetaData();
            DigBonusSymbols = ValraVexMetaData.BonusSymbolCount;
            SetInitialState(ValraVexMetaData.SlotsState);
            yield return StartCoroutine(LoadReelStripJsonConfig());
            InitializeSpinControllers((State)ValraVexMetaData.SlotsState);
            yield return StartCoroutine(Base_SlotsSubView_PrepareView());
            yield return StartCoroutine(BuildMPF());
            yield return StartCoroutine(BuildGameView(viewAnchors.middleCenter.transform, reelsXOffset, reelsYOffset, 0f));
            RepositionReels();
            yield return StartCoroutine(CreateSpinButton("main", "Prefabs/Widgets/SpinButton"));
            Surfer.SetActive(true);
            // In the end-game state all three models are toggled; otherwise only the one for
            // CurrentOrTargetSurferNumber, defaulting to 1 when there is no MidGame entry. Only
            // the numbers 1, 2 and 3 select a model: 1 is Dax, 2 Finn and 3 Cat.
            if (ValraVexMetaData.ValraVexEndGame.Length > 0) {
                Surfer.transform.Find("Surfers/Cat").gameObject.SetActive(true);
                Surfer.transform.Find("Surfers/Dax").gameObject.SetActive(true);
                Surfer.transform.Find("Surfers/Finn").gameObject.SetActive(true);
                yield return new WaitForFixedUpdate();
                Surfer.transform.Find("Surfers/Cat").gameObject.SetActive(false);
                Surfer.transform.Find("Surfers/Dax").gameObject.SetActive(false);
                Surfer.transform.Find("Surfers/Finn").gameObject.SetActive(false);
            } else {
                GameObject curModel = null;
                int curSurfer = 1;
                if (ValraVexMetaData.MidGame.Length > 0) {
                    curSurfer = ValraVexMetaData.MidGame.First().CurrentOrTargetSurferNumber;
                }
                switch (curSurfer) {
                    case 1:
                        curModel = Surfer.transform.Find("Surfers/Dax").gameObject;
                        break;
                    case 2:
                        curModel = Surfer.transform.Find("Surfers/Finn").gameObject;
                        break;
                    case 3:
                        curModel = Surfer.transform.Find("Surfers/Cat").gameObject;
                        break;
                }
                curModel.SetActive(true);
                yield return new WaitForFixedUpdate();
                curModel.SetActive(false);
            }
            Surfer.SetActive(false);
            ActivateSpinControllers();
            InitializationHasCompleted();
        }
        /// <summary>
        /// Keeps each reel's x and y and sets z to reelsZPos (1470), under the paylines at 1485.
        /// </summary>
        private void RepositionReels() {
            for (int i = 0; i < slotReels.Length; i++) {
                slotReels[i].transform.localPosition = new Vector3(
                    slotReels[i].transform.localPosition.x,
                    slotReels[i].transform.localPosition.y,
                    reelsZPos
                );
            }
        }
        /// <summary>
        /// Replaces the controller list with a base controller and a free-spin controller; the
        /// free-spin one becomes current only when FreeSpinState is non-null and has at least one
        /// entry, as when a session resumes mid free spins. A new completion handler component is
        /// added to this game object on each call.
        /// </summary>
        public override void InitializeSpinControllers(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState) {
            SpinControllers = new List<ISpinController>();
            SlotsSpinController baseSc = AddSpinController<ValraVexSlotsSpinController>(slotsState);
            ValraVexFreeSpinController fsSc = AddSpinController<ValraVexFreeSpinController>(slotsState);
            CurrentSpinController = baseSc;
            if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0) {
                CurrentSpinController = fsSc;
            }
            ValraVexSpinCompleteHandler handler = base.gameObject.AddComponent<ValraVexSpinCompleteHandler>();
            handler.Initialize(this);
            SpinCompleteHandler = handler;
        }
        /// <summary>
        /// The spin button stays disabled if free spins are being recovered, a game-over summary is
        /// pending, or a bonus game is running; any one of these is enough. The back button is
        /// overridden to return to the "Games" menu.
        /// </summary>
        public override void OnViewWillAppear() {
            base.OnViewWillAppear();
            if (ValraVexMetaData.ValraVexEndGame.Length > 0
                && ValraVexMetaData.ValraVexEndGame.Length > 0
                && ValraVexMetaData.ValraVexEndGame.First().ShowingSummary.Length > 0) {
                // Marking the base controller with willGoIntoFS here is paired with
                // PlayOpeningAnimation starting the game-over dialog when this flag is set.
                m_willDisplayDialogue = true;
                ValraVexSlotsSpinController msc = GetSpinController<ValraVexSlotsSpinController>();
                msc.willGoIntoFS = true;
            }
            popsicle.Lock();
            spinButton.SetButtonEnabled(!recoveringFreeSpinMode && !m_willDisplayDialogue && !m_isInBonusGame);
            ViewManager.GetInstance().GetMainView().SetBackButtonOverride(delegate (object obj) {
                EventManager.OnTransitionToMenu("Games", true);
            }, null, Language.Get("MAIN_VIEW_BACK_BUTTON_BACK_LABEL"));
        }
        /// <summary>
        /// Locks the view and greys the spin button for the whole intro: a 0.25 s pause, the
        /// background scale animation, another 0.25 s, a reset sound and the base intro. It then
        /// handles an interrupted wheel bonus, a pending level change, and finally unlocks
        /// according to the flags set in OnViewWillAppear.
        /// </summary>
        public override IEnumerator PlayOpeningAnimation() {
            EventManager.OnLockView(true);
            popsicle.Lock();
            spinButton.SetButtonEnabledWithColor(false, SpinButtonBase.COLOR_INACTIVE);
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_introTheme, 0.5f);
            yield return new WaitForSeconds(OPENING_ANIMATION_DELAY);
            yield return StartCoroutine(AnimateMPFToProperScale(BG));
            yield return new WaitForSeconds(OPENING_ANIMATION_DELAY);
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_Transition_ReelsReset, 0.5f);
            yield return StartCoroutine(Base_SlotsSubView_PlayOpeningAnimation());
            MetaData state = metaData as MetaData;
            DorveRo.Network.Models.Games.ValraVex.WheelGameInPlayDTO spinData = state.WheelBonusState.SpinData;
            // A wheel spin whose money has not been claimed gets a dialog with no close button, so
            // Collect is the only way out.
            if (spinData != null && !spinData.MoneyHasBeenClaimed) {
                // Copied into a local so the dialog callbacks capture the amount from this moment.
                long remainingBonus = spinData.FullMonetaryValue;
                DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/dialogs/GenericError", delegate (Dialog x) {
                    x.SetOkText(false, "Collect");
                    x.SetTitle(false, "BONUS WIN");
                    x.SetMessage(false, $"It appears your bonus was unexpectedly interrupted.\nYou WON {remainingBonus}", null);
                    x.closeButton.SetActive(false);
                    // On Collect, the chip win celebration starts without being awaited and the
                    // server is sent the wheel-spin request; its response's common events are
                    // triggered, and the failure callback does nothing.
                    x.SetOkCallback(delegate {
                        StartCoroutine(SlotsEffectsManager.GetInstance().coAllPaylineWinMedium(remainingBonus, false, ViewManager.GetInstance().GetMainView().AddChipClaim(remainingBonus), true, default(Vector3)));
                        DotNetMobileServer.GetInstance().ValraVex_BonusWheelSpin(false, 0, true, true, delegate (DorveRo.Network.Models.Games.ValraVex.WheelGameAdvanceResponseDTO sr) {
                            TriggerCommonDtoEvents.TriggerAllEvents(sr.Common);
                        }, delegate {
                        });
                    });
                }, DialogManager.DialogTagEnum.None, null, false);
            } 
            // Surfer numbers are one-based and levels zero-based: surfer 2 gives level 1, which
            // loads "MPFTransition_1" and sets the "symbol_level02" sprite. The transition runs in
            // the background while ChangeLevel applies at once.
            if (DoLevelAnimation) {
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_levelUp_message_appear, 0.5f);
                StartCoroutine(LevelTransition(ValraVexMetaData.MidGame.First().CurrentOrTargetSurferNumber - 1));
                ChangeLevel(ValraVexMetaData.MidGame.First().CurrentOrTargetSurferNumber - 1);
            }
             ValraVexFreeSpinController fsc = GetSpinController<ValraVexFreeSpinController>();
            // With a pending game-over summary the view stays locked and the free-spin
            // controller's dialog takes over.
            if (m_willDisplayDialogue) {
                StartCoroutine(fsc.DisplayGameOverDialog(0));
            } else {
                // When free spins are being recovered, only the popsicle is unlocked; the view
                // lock and grey spin button set earlier remain.
                if (!recoveringFreeSpinMode) {
                    popsicle.Unlock();
                    EventManager.OnUnlockView();
                    spinButton.SetButtonEnabledWithColor(true, SpinButtonBase.COLOR_NORMAL);
                } else {
                    popsicle.Unlock();
                }
            }
        }
        /// <summary>
        /// Loads the background prefab and anchors it at the lower center with an offset of (25,
        /// -100, 5), then caches the Surfer, surfer model, wave and wild-wave children that the
        /// animations use. SurferHidePos is built from the same three coordinates as
        /// SurferOriginalPos.
        /// </summary>
        protected IEnumerator BuildMPF() {
            Coroutine<GameObject> mpfCor = AssetBundleManager.GetAssetFromBundle<GameObject>(
                ConfigManager.Config.GetBundleForGame("Valravex"), 
                "prefabs/Slots/MPF/ValraVex_MPFBG"
            );
            yield return mpfCor.coroutine;
            BG = viewAnchors.InstantiateAndAnchorPrefab(mpfCor.Value, NinePointAnchor.Location.LowerCenter, new Vector3(25f, -100f, 5f));
            Surfer = BG.transform.Find("Models").gameObject;
            surferModel = Surfer.transform.FindChild("Surfers").gameObject;
            wave = Surfer.transform.FindChild("Wave").gameObject;
            SurferOriginalPos = Surfer.transform.position;
            SurferHidePos = new Vector3(SurferOriginalPos.x, SurferOriginalPos.y, SurferOriginalPos.z);
            Surfer.transform.position = SurferHidePos;
            wildWaveFX = BG.transform.Find("WildSymbolStackEffectMB").gameObject;
            // Sets the background's starting scale; PlayOpeningAnimation later animates it to its
            // proper scale.
            SetInitialMPFScale(BG);
        }
        /// <summary>
        /// The base build runs first so the reels exist, and the bonus meter is created before the
        /// level is chosen, because ChangeLevel updates both the reel symbols and that meter.
        /// </summary>
        protected override IEnumerator BuildGameView(Transform subViewRenderPlaneParent, float xOffset, float yOffset, float reelSpacing) {
            yield return StartCoroutine(Base_SlotsSubView_BuildGameView(subViewRenderPlaneParent, xOffset, yOffset, reelSpacing));
            yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Valravex"), "Materials/ValraVexPayLineMaterial", delegate (Material plMaterial) {
                paylineMaterial = plMaterial;
            }, false);
            yield return StartCoroutine(CreateValraVexAccumulator(sidebarController, delegate (GameObject accumulator) {
                ValraVexAccumulator = accumulator.GetComponent<ValraVexAccumulator>();
                ValraVexAccumulator.SetOffset(new Vector3(-9f, 22f, 0f));
                ValraVexAccumulator.SetAccumulation(ValraVexMetaData.BonusSymbolCount);
            }));
            yield return StartCoroutine(AccumulatorFactory.CreateLoyaltyAccumulator(sidebarController, delegate (GameObject accumulator) {
                loyaltyAccumulator = accumulator.GetComponent<LoyaltyBarAccumulator>();
                loyaltyAccumulator.Setup(PlayerProgressManager.GetInstance().loyaltyAccumulatorBalance, PlayerProgressManager.GetInstance().loyaltyIsAvailable);
            }, true));
            // With a MidGame entry the level is the surfer number minus one, and the level
            // animation is flagged only if the player just left the wheel bonus; the end-game
            // state uses level 2, and a fresh game uses level 0.
            if(ValraVexMetaData.MidGame.Length > 0) {
                if(ValraVexMetaData.MidGame.First().SpinningToSurfBonus.Length > 0) {
                    if(ValraVexMetaData.MidGame.First().SpinningToSurfBonus.First().JustCameOutOfWheelBonus) {
                        DoLevelAnimation = true;
                    }
                    ChangeLevel(ValraVexMetaData.MidGame.First().CurrentOrTargetSurferNumber - 1);
                }else {
                    ChangeLevel(ValraVexMetaData.MidGame.First().CurrentOrTargetSurferNumber - 1);
                }
            } else if (ValraVexMetaData.ValraVexEndGame.Length > 0) {
                ChangeLevel(2);
            } else {
                ChangeLevel(0);
            }
            // Layer 16 is set recursively so every child of both sidebar meters moves with its
            // parent.
            CameraUtils.SetLayerRecursively(loyaltyAccumulator.gameObject, 16);
            CameraUtils.SetLayerRecursively(ValraVexAccumulator.gameObject, 16);
        }
        /// <summary>
        /// Left empty, so payline wins add no per-symbol highlight in this game.
        /// </summary>
        protected override void CreateHighlightEffectForPayline(GameObject symbolObj, bool isWildCard = false, float width = 320f, float height = 340f) {
        }
        /// <summary>
        /// Places the doober at the parent's origin and starts its flight only when its
        /// DooberFlyScript is an MBDooberFlyScript. It ends at once, so a caller that yields on it
        /// does not wait for the flight.
        /// </summary>
        public IEnumerator CreateDoober(GameObject doober, GameObject roundelBurst, Transform parent, Vector3 target) {
            doober.transform.parent = parent;
            doober.transform.localPosition = Vector3.zero;
            MBDooberFlyScript freeSpinDooberFlyScript = doober.GetComponent<DooberFlyScript>() as MBDooberFlyScript;
            if (freeSpinDooberFlyScript != null) {
                StartDoober(freeSpinDooberFlyScript, doober, roundelBurst, target);
            }
            yield break;
        }
        /// <summary>
        /// The flight starts from the doober's current world position, heads toward target with
        /// Vector3.left as the given direction, and receives the roundel burst and popsicle.
        /// </summary>
        private void StartDoober(DooberFlyScript flyScript, GameObject doober, GameObject roundelBurst, Vector3 target) {
            flyScript.InitParams(doober.transform.position, target, Vector3.left, roundelBurst, popsicle);
        }
        /// <summary>
        /// Points the ScalingButton targets of both dialog buttons at this game object, then yields
        /// once with a zero-second wait before finishing.
        /// </summary>
        public IEnumerator ShowGameOverDialog() {
            DialogManager.GetInstance().ShowDialogInAssetBundle(ConfigManager.Config.GetBundleForGame("Valravex"), "Prefabs/Slots/MPF/GameOver", delegate (Dialog d) {
                d.cancelButton.GetComponent<ScalingButton>().targetObject = base.gameObject;
                d.okButton.GetComponent<ScalingButton>().targetObject = base.gameObject;
            }, DialogManager.DialogTagEnum.None, null, false);
            yield return new WaitForSeconds(0f);
        }
        public void GameOver() {
            StartCoroutine(GameOverCelebration());
        }
        /// <summary>
        /// Plays a "RADICAL" celebration for a zero amount, holds 8 s, clears the effects, then
        /// tells the server the game ended. The response's triggered free spins are wrapped in a
        /// package, applied to the slots state and started on the current controller; the failure
        /// callback does nothing.
        /// </summary>
        public IEnumerator GameOverCelebration() {
            int totalWinnings = 0;
            yield return StartCoroutine(SlotsEffectsManager.GetInstance()
              .coCreateSlotsWinCelebrationTransitionTemp(totalWinnings, 0f, "RADICAL", false, ViewManager.GetInstance()
              .GetMainView().AddChipClaim(totalWinnings)));
            yield return new WaitForSeconds(8f);
            yield return StartCoroutine(SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.coClearEffects());
            DotNetMobileServer.GetInstance().ValraVex_GameOverResponse(delegate (DorveRo.Network.Models.Games.ValraVex.AckEndGameResponseDTO response) {
                DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.FreeSpinPackage2 freeSpinData = new DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.FreeSpinPackage2(response.FreeSpinsTriggered);
                ValraVexMetaData.SlotsState.ApplyFreeSpinPackageToState(freeSpinData);
                CurrentSpinController.BeginFreeSpins(freeSpinData.NumFreeSpins);
            }, delegate {
            });
        }
        /// <summary>
        /// Uses a substring test, so any symbol name containing "FreeSpinBonus" counts, unlike the
        /// exact match in isFreeSpinSymbolInReel.
        /// </summary>
        public override bool IsCardBonus(int index) {
            if (this.symbolsAtIndexPosition[index].Contains(this.FREE_SPIN_BONUS_SYMBOL)) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Hides the static overlay renderer at once, then after 5.5 s turns on the "MapTransition"
        /// child of every symbol on every reel.
        /// </summary>
        private IEnumerator FadeReels() {
            GameObject screenFuzz = BG.transform.Find("AmbientCP/ScreenOverlay/Static01").gameObject;
            screenFuzz.GetComponent<MeshRenderer>().enabled = false;
            yield return new WaitForSeconds(5.5f);
            foreach (SlotReel reel in slotReels) {
                foreach (SlotSymbolController ctrl in reel.symbolControllers) {
                    ctrl.transform.FindChild("MapTransition").gameObject.SetActive(true);
                }
            }
        }
        /// <summary>
        /// Loads the meter prefab, the sparkle burst from "main" and four more prefabs one after
        /// another, adds the meter to the sidebar, and sets up its icons with a total of 5 before
        /// passing it to the callback.
        /// </summary>
        public IEnumerator CreateValraVexAccumulator(GameSidebarController sidebar, Action<GameObject> accumCallback) {
            GameObject accumulatorPrefab = null;
            GameObject accRoundelImagePrefab = null;
            GameObject meterEffectPrefab = null;
            GameObject accIconFilledPrefab = null;
            GameObject accIconEmptyPrefab = null;
            GameObject accIconSparkleBurstPrefab = null;
            yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Valravex"), "Prefabs/Slots/Accumulators/ValraVexAccumulator", delegate (GameObject prefab) {
                accumulatorPrefab = prefab;
            }, false);
            yield return AssetBundleManager.GetAssetFromBundle("main", "prefabs/accumulator/IconSparkleBurst", delegate (GameObject prefab) {
                accIconSparkleBurstPrefab = prefab;
            }, false);
            List<string> paths = new List<string> {
                "prefabs/Slots/Accumulators/AccumulatorCharacters",
                "prefabs/Slots/Accumulators/MeterEffect",
                "prefabs/Slots/Accumulators/CountFilled",
                "prefabs/Slots/Accumulators/CountEmpty"
            };
            // The callback reads the prefabs by position, so the order of the paths list fixes
            // which prefab becomes the roundel, meter effect, filled icon and empty icon.
            yield return AssetBundleManager.GetAssetsFromBundle(ConfigManager.Config.GetBundleForGame("Valravex"), paths, delegate (List<GameObject> prefabs) {
                accRoundelImagePrefab = prefabs[0];
                meterEffectPrefab = prefabs[1];
                accIconFilledPrefab = prefabs[2];
                accIconEmptyPrefab = prefabs[3];
            }, false, false, false);
            GameObject sideItem = sidebar.AddSideItem(accumulatorPrefab, string.Empty, null);
            ValraVexAccumulator accumulatorIcon = sideItem.GetComponent<ValraVexAccumulator>();
            // Without the roundel prefab the meter skips Initialize but still gets its icons and
            // total.
            if (accRoundelImagePrefab != null) {
                accumulatorIcon.Initialize(accRoundelImagePrefab, meterEffectPrefab);
            }
            sideItem.GetComponent<ValraVexAccumulator>().SetCountIcon(accIconFilledPrefab, accIconEmptyPrefab, accIconSparkleBurstPrefab);
            sideItem.GetComponent<ValraVexAccumulator>().SetAccumulationTotal(5);
            accumCallback(sideItem);
        }
        /// <summary>
        /// Picks a celebration sound for the level, then runs the base celebration with the same,
        /// possibly overridden, level and amount. SMALL adds Random.Range(0, 6) to rollup_small1,
        /// picking one of six consecutive clips; MEDIUM picks one of two; HUGE and EPIC share
        /// awardLarge, and any other level plays no sound.
        /// </summary>
        protected override IEnumerator AllPaylineLevelCelebration(string level, long totalWinnings) {
            if (ONLYWINFLAG) {
                level = "EPIC";
                totalWinnings = 1000L;
            }
            switch (level) {
                case "SMALL":
                    SoundManager.GetInstance().PlaySoundEffect(
                        ConfigManager.Config.GetBundleForGame("Valravex"),
                        SoundList.ValraVex_rollup_small1 + UnityEngine.Random.Range(0, 6)
                    );
                    break;
                case "MEDIUM":
                    SoundManager.GetInstance().PlaySoundEffect(
                        ConfigManager.Config.GetBundleForGame("Valravex"),
                        SoundList.ValraVex_rollup_medium1 + UnityEngine.Random.Range(0, 2)
                    );
                    break;
                case "HUGE":
                    SoundManager.GetInstance().PlaySoundEffect(
                        ConfigManager.Config.GetBundleForGame("Valravex"),
                        SoundList.ValraVex_awardLarge
                    );
                    break;
                case "EPIC":
                    SoundManager.GetInstance().PlaySoundEffect(
                        ConfigManager.Config.GetBundleForGame("Valravex"),
                        SoundList.ValraVex_awardLarge
                    );
                    break;
            }
            yield return StartCoroutine(Base_SlotsSubView_AllPaylineLevelCelebration(level, totalWinnings));
        }
        /// <summary>
        /// Builds the line across the four visible rows with this game's material at paylineZPos;
        /// the other numbers are the fixed layout values this game uses.
        /// </summary>
        public override void generatePayline(IPayLine target, int payline) {
            target.BuildPayLine(-6f, payline, getVisibleSymbolsPerReel(), gameViewXOffset, paylineMaterial, 58f, paylineZPos, false);
        }
        /// <summary>
        /// Collects the on-screen "SurfBonus" symbol objects reel by reel. The shared
        /// subview-to-dialog offset is computed only while it is still zero, from reel 2's row-1
        /// symbol to the dialog anchor. Any exception is caught and the symbols found so far are
        /// returned, which may be an empty list.
        /// </summary>
        public List<GameObject> getBonusSymbol(ISpinResult result) {
            List<GameObject> symbols = new List<GameObject>();
            try {
                if (SlotsSubView.subviewToMainOffset == Vector3.zero) {
                    GameObject symbol = SlotReels[2].getSymbolByLocation(1);
                    GameObject anchor = ViewManager.GetInstance().GetDialogAnchor();
                    if (anchor != null) {
                        SlotsSubView.subviewToMainOffset = anchor.transform.position - symbol.transform.position;
                    }
                }
                for (int i = 0; i < NUMBER_OF_REELS; i++) {
                    for (int j = 0; j < getVisibleSymbolsPerReel(); j++) {
                        string currentSymbol = symbolsAtIndexPosition[result.ReelsBySymbolIndex[i][j]];
                        if (currentSymbol == "SurfBonus") {
                            symbols.Add(SlotReels[i].getSymbolByLocation(j));
                        }
                    }
                }
            } catch {
            }
            return symbols;
        }
        /// <summary>
        /// Waits a frame and refreshes the offset, then for each free-spin bonus symbol, reel by
        /// reel and top row first, awaits a red highlight and starts a bounce without waiting, so
        /// highlights play one after another.
        /// </summary>
        public override IEnumerator coHandleBonusHighlights(ISpinResult spinResult) {
            yield return null;
            CalculateOffset();
            for (int i = 0; i < NUMBER_OF_REELS; i++) {
                for (int j = 0; j < getVisibleSymbolsPerReel(); j++) {
                    if (IsCardBonus(spinResult.ReelsBySymbolIndex[i][j])) {
                        GameObject symbolObj = SlotReels[i].getSymbolByLocation(j);
                        yield return StartCoroutine(SlotsEffectsManager.GetInstance().coHighLightSymbol(symbolObj, i, j, Color.red, GameID, string.Empty));
                        SlotsEffectsManager.GetInstance().BounceTargetObject(symbolObj, Vector3.zero, 1.5f, 9, 5f);
                    }
                }
            }
        }
        /// <summary>
        /// With GoBack, the group is shown at its original position with only one surfer visible:
        /// the MidGame surfer number, a random 1 to 3 in the end-game state before resetToLevelOne
        /// is set, or else 1. Random.Range(1, 4) excludes 4, and 1 is Dax, 2 Finn and any other
        /// value Cat.
        /// </summary>
        public IEnumerator MoveSurferToPosition(Vector3 newPosition, float newWaveScale, float newWavePositionY, float newSurferPositionY, float time, bool GoBack = false) {
            if (GoBack) {
                Surfer.gameObject.SetActive(true);
                Surfer.transform.Find("Surfers/Cat").gameObject.SetActive(false);
                Surfer.transform.Find("Surfers/Dax").gameObject.SetActive(false);
                Surfer.transform.Find("Surfers/Finn").gameObject.SetActive(false);
                Surfer.transform.position = SurferOriginalPos;
                int currentSurfer = 1;
                if (ValraVexMetaData.MidGame.Length > 0) {
                    currentSurfer = ValraVexMetaData.MidGame.First().CurrentOrTargetSurferNumber;
                } else if (ValraVexMetaData.ValraVexEndGame.Length > 0 && !resetToLevelOne) {
                    currentSurfer = UnityEngine.Random.Range(1, 4);
                }
                if (currentSurfer == 1) {
                    Surfer.transform.Find("Surfers/Dax").gameObject.SetActive(true);
                } else if (currentSurfer == 2) {
                    Surfer.transform.Find("Surfers/Finn").gameObject.SetActive(true);
                } else {
                    Surfer.transform.Find("Surfers/Cat").gameObject.SetActive(true);
                }
            }
            float elapsedTime = 0f;
            var startingPosition = Surfer.transform.position;
            var startingWaveScale = wave.transform.localScale;
            var startingWavePosition = wave.transform.localPosition;
            var startingSurferPosition = surferModel.transform.localPosition;
            // The eased factor is sin(t·π/2), which moves fast at first: halfway through the time
            // t is 0.5 and the eased value about 0.71. Only the wave's scale and y and the surfer
            // model's y change besides the group position; if time is zero or less the loop is
            // skipped.
            while (elapsedTime < time) {
                var t = elapsedTime / time;
                t = Mathf.Sin(t * Mathf.PI * 0.5f);
                Surfer.transform.position = Vector3.Lerp(startingPosition, newPosition, t);
                wave.transform.localScale = Vector3.Lerp(startingWaveScale, new Vector3(newWaveScale, newWaveScale, newWaveScale), t);
                wave.transform.localPosition = Vector3.Lerp(startingWavePosition, new Vector3(startingWavePosition.x, newWavePositionY, startingWavePosition.z), t);
                surferModel.transform.localPosition = Vector3.Lerp(startingSurferPosition, new Vector3(startingSurferPosition.x, newSurferPositionY, startingSurferPosition.z), t);
                elapsedTime += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            // Sets the exact targets after the loop, since the last frame's factor stays below 1.
            Surfer.transform.position = newPosition;
            wave.transform.localScale = Vector3.one * newWaveScale;
            wave.transform.localPosition = new Vector3(startingWavePosition.x, newWavePositionY, startingWavePosition.z);
            surferModel.transform.localPosition = new Vector3(startingSurferPosition.x, newSurferPositionY, startingSurferPosition.z);
        }
        /// <summary>
        /// Level is zero-based (0 to 2); the bonus-symbol sprites on the reels change first, then
        /// the sidebar meter is updated to the same level.
        /// </summary>
        public void ChangeLevel(int level) {
            ChangeBonusSymbols(level);
            ValraVexAccumulator.UpdateTo(level);
        }
        /// <summary>
        /// Each symbol controller must have a "SurfBonus" child with a tk2dSprite; level 0 shows
        /// "symbol_level01", level 1 "symbol_level02", level 2 "symbol_level03", and any other
        /// level leaves sprites unchanged.
        /// </summary>
        private void ChangeBonusSymbols(int Level) {
            foreach (SlotReel reel in SlotReels) {
                foreach (SlotSymbolController symbol in reel.symbolControllers) {
                    if (Level == 0) {
                        symbol.transform.Find("SurfBonus").GetComponent<tk2dSprite>().SetSprite("symbol_level01");
                    } else if (Level == 1) {
                        symbol.transform.Find("SurfBonus").GetComponent<tk2dSprite>().SetSprite("symbol_level02");
                    } else if (Level == 2) {
                        symbol.transform.Find("SurfBonus").GetComponent<tk2dSprite>().SetSprite("symbol_level03");
                    }
                }
            }
        }
        /// <summary>
        /// The level number is used in the asset paths: level 0 loads "MPFTransition_0" and
        /// "RoundelEffect_0". The transition is anchored at the lower center with
        /// STRIP_BUTTON_HIDING_X as its y offset, and the roundel effect is parented to the meter
        /// at local (0, 0, -7).
        /// </summary>
        public IEnumerator LevelTransition(int level) {
            Coroutine<GameObject> mpfTransitionCor = AssetBundleManager.GetAssetFromBundle<GameObject>(
                ConfigManager.Config.GetBundleForGame("Valravex"), 
                $"Prefabs/Slots/MPF/MPFTransition_{level}"
            );
            yield return mpfTransitionCor.coroutine;
            viewAnchors.InstantiateAndAnchorPrefab(mpfTransitionCor.Value, NinePointAnchor.Location.LowerCenter, new Vector3(0f, STRIP_BUTTON_HIDING_X, 0f));
            Coroutine<GameObject> roundelFXCor = AssetBundleManager.GetAssetFromBundle<GameObject>(
                ConfigManager.Config.GetBundleForGame("Valravex"), 
                $"Prefabs/Slots/MPF/RoundelEffect_{level}"
            );
            yield return roundelFXCor.coroutine;
            GameObject fx = UnityEngine.Object.Instantiate<GameObject>(roundelFXCor.Value);
            fx.transform.parent = this.ValraVexAccumulator.transform;
            fx.transform.localPosition = Vector3.back * 7f;
        }
        /// <summary>
        /// Only in the end-game state, and only once thanks to resetToLevelOne, this plays the
        /// level-0 transition and returns the symbols and meter to level 0.
        /// </summary>
        public void EndFreeSpins() {
            if (ValraVexMetaData.ValraVexEndGame.Length > 0 && !resetToLevelOne) {
                resetToLevelOne = true;
                StartCoroutine(LevelTransition(0));
                ChangeLevel(0);
            }
        }
    }
}
