/*
 * Runs a five-reel golf-themed slot view: it builds the machine frame (mpf) and reels, chooses one
 * of three spin controllers from the saved slots state, plays reel, win and bonus sounds, and
 * staggers reel stops with golf-bonus anticipation. It also drives an expanded-wild sequence on
 * reel index 2, where a model and platform tween in, the reel is hidden behind an animated plane,
 * and everything is reversed after the win display. A nine-hole scorecard dialog is built from the
 * state's CourseHoleData and CourseHoleHistory, opened from a sidebar roundel or after a skipped
 * golf bonus. When the saved "CaddyShaq_InstantWin" preference is 1, PlayBonusGame asks the server
 * to skip the golf bonus, updates hole history, animates the scorecard, pays the chips and hands
 * control to the free-spin controller. PrepareView must build the frame before the game view,
 * because reels, effects and lookups are parented under or found in mpf.
 */
namespace EvvaRel.Games.CaddyShaq
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;

    using EvvaRel.Framework;

    using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
    using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;

    using UnityEngine;
    using EvvaRel.Audio;

    using NetworkState = DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State;

    /// <summary>
    /// Game-specific overrides of SlotsSubView; members named Base_SlotsSubView_... are run as
    /// nested coroutines wherever this class keeps the inherited step and adds its own work before
    /// or after it.
    /// </summary>
    public class CaddyShaqSlotsSubView : SlotsSubView
    {
        /// <summary>
        /// Assigned in BuildMPF from the frame's "Background" child.
        /// </summary>
        public GameObject backGround;
        /// <summary>
        /// Root of the instantiated frame prefab; the reels, light, effect holders, expanded-wild
        /// objects and instant-win message are all found under it, so it must exist before
        /// BuildGameView and any animation method runs.
        /// </summary>
        public GameObject mpf;

        public bool freeSpinBGCreated;
        /// <summary>
        /// Read and cleared by SpinResultHelper; while true, the next spin result skips the
        /// inherited result helper once.
        /// </summary>
        public bool wasInFreeSpinMode;

        /// <summary>
        /// Pause in seconds between the frame scale-in animation and the inherited opening
        /// animation.
        /// </summary>
        private const float OPENING_ANIMATION_DELAY = .25f;

        private const int NUMBER_OF_REELS = 5;
        private const int SYMBOLS_PER_REEL = 13;

        /// <summary>
        /// Height of one symbol in reel units, used to place effects: 2 heights (660) for the
        /// anticipation effect and 2.5 heights (825) for the stacked-wild effect.
        /// </summary>
        private const float SYMBOL_HEIGHT = 330f;

        /// <summary>
        /// Counts stopped reels that showed at least one STACKSHAQ symbol in the current spin;
        /// reset when reel 0 stops and capped at 2.
        /// </summary>
        private int freeSpinSymbolsDisplayed;
        public int freeSpinsCount;

        public int levelChangeAfterFreeSpin = -1;
        /// <summary>
        /// Target local Y for the model and platform when they slide in; their X and Z stay at the
        /// positions captured in BuildMPF.
        /// </summary>
        private float shaqInPosY = -980f;
        private float platInPosY = -980f;
        /// <summary>
        /// Starting and resting local positions, read from the prefab in BuildMPF before any tween
        /// moves the objects, and used as the tween-back targets in ExitShaqSequence.
        /// </summary>
        private Vector3 shaqOutPos;
        private Vector3 platOutPos;

        /// <summary>
        /// Expanded-wild objects cached in BuildMPF; the idle and active stacks are always toggled
        /// opposite to each other.
        /// </summary>
        private GameObject stackshaqPlane;
        private GameObject stackshaqPlatform;
        private GameObject ShaqStackIdle;
        private GameObject ShaqStackActive;

        private GameObject roundel;
        /// <summary>
        /// Guards the scorecard dialog: OpenScoreCard does nothing while it is true, CloseScoreCard
        /// does nothing while it is false, and DoScoreCardCoreography waits for it to turn false.
        /// </summary>
        private bool scoreCardOpen = false;
        /// <summary>
        /// Found in each shown scorecard dialog; CloseScoreCard is subscribed to its press event.
        /// </summary>
        private ScalingButton okButton;
        private GameObject scoreCard;
        /// <summary>
        /// Scene object found under mpf as "InstantWinMsg", scaled in and hidden again by
        /// InstantWinLogoCelebration.
        /// </summary>
        private GameObject instantWinPrefab;

        /// <summary>
        /// Ambient light in effect before PrepareView overwrote it; DestroyView writes it back.
        /// </summary>
        protected Color ambienLightDefault;
        /// <summary>
        /// Sum of the swing counts shown on the scorecard; reset by SetScorecardData and extended
        /// by DoScoreCardCoreography for the hole revealed last.
        /// </summary>
        private int scoreTotal = 0;

        /// <summary>
        /// Set when the expanded-wild sequence starts; ShowAllPaylineWin then runs
        /// ExitShaqSequence, and CoEndShaqStaqAnimSeq only acts while it is true and clears it.
        /// </summary>
        public bool needEndShaqStaq = false;

        /// <summary>
        /// Symbol names shared by the reel strips, the bonus-symbol classifier and the bonus
        /// highlight check.
        /// </summary>
        private const string FREESPIN_BONUS_SYMBOL = "STACKSHAQ";
        private const string GOLF_BONUS_SYMBOL = "GOLFBONUS";

        /// <summary>
        /// Auto-spin flag captured when a skipped golf bonus response arrives; when true the
        /// scorecard closes itself instead of waiting for the OK button.
        /// </summary>
        private bool Skipdialog = false;

        public override List<string> GetBundleDependencies()
        {
            // Adds the shared "main" bundle and this game's bundle to whatever the base view
            // already needs.
            var list = base.GetBundleDependencies();
            list.AddRange(new List<string>() { "main", ConfigManager.Config.GetBundleForGame("CaddyShaq") });
            return list;
        }

        protected override void SetupAvailableSymbolsPerReel()
        {
            // Each of the five reels offers the same eleven symbols, including both bonus symbols.
            AvailableSymbolsPerReel = new string[][]
            {
                new string[] { "TEN", "JACK", "QUEEN", "KING", "ACE", "SHAQ1", "SHAQ2", "SHAQ3", "WILD", FREESPIN_BONUS_SYMBOL, GOLF_BONUS_SYMBOL },
                new string[] { "TEN", "JACK", "QUEEN", "KING", "ACE", "SHAQ1", "SHAQ2", "SHAQ3", "WILD", FREESPIN_BONUS_SYMBOL, GOLF_BONUS_SYMBOL },
                new string[] { "TEN", "JACK", "QUEEN", "KING", "ACE", "SHAQ1", "SHAQ2", "SHAQ3", "WILD", FREESPIN_BONUS_SYMBOL, GOLF_BONUS_SYMBOL },
                new string[] { "TEN", "JACK", "QUEEN", "KING", "ACE", "SHAQ1", "SHAQ2", "SHAQ3", "WILD", FREESPIN_BONUS_SYMBOL, GOLF_BONUS_SYMBOL },
                new string[] { "TEN", "JACK", "QUEEN", "KING", "ACE", "SHAQ1", "SHAQ2", "SHAQ3", "WILD", FREESPIN_BONUS_SYMBOL, GOLF_BONUS_SYMBOL }
            };
        }

        public override string GameName()
        {
            return "CaddyShaq";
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
            // The looping reel-spin effect started here is stopped in OnIndexedReelStopped when
            // reel index 4, the last of five, lands.
            if (CurrentSpinController.IsFreeSpinMode())
            {
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.SFX_caddyshaq_Reelspin, 0.5f, 0.0f, true, true);
            }
            else
            {
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.SFX_caddyshaq_Reelspin, 0.5f, 0.0f, true, true);
            }
        }

        protected override void preloadSoundFiles()
        {
        }

        /// <summary>
        /// Called once per reel as it stops, with that reel's symbols; handles the per-spin reset,
        /// stop sounds and the stacked-wild effect during free spins.
        /// </summary>
        public override void OnIndexedReelStopped(int index, List<string> symbols)
        {
            // Reel 0 always stops first, so it resets the per-spin STACKSHAQ counter.
            if (index == 0)
            {//setting this value on reel 1  ( i didnt want to add a function for reel stopped being called since its generic to other games. )
                this.freeSpinSymbolsDisplayed = 0;
            }
            if (index == 4)
            {
                SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.SFX_caddyshaq_Reelspin);
            }

            //Track Freespins.  we set the value back to 0 on reel stop of the first reel of the session
            if (symbols.Contains(FREESPIN_BONUS_SYMBOL))
            {
                // Each reel adds at most one however many STACKSHAQ symbols it shows, and the
                // count stops at 2; for example, STACKSHAQ on reels 0, 2 and 3 leaves the counter
                // at 2.
                if (this.freeSpinSymbolsDisplayed == 0)
                {
                    this.freeSpinSymbolsDisplayed++;
                }
                else if (this.freeSpinSymbolsDisplayed == 1)
                {
                    this.freeSpinSymbolsDisplayed++;
                }
                else if (this.freeSpinSymbolsDisplayed >= 2)
                {
                }
            }

            // Random.Range with int arguments excludes the upper bound, so rand is 0 to 7 and
            // picks the sound that many entries after caddyshaq_reel1_impact.
            var rand = UnityEngine.Random.Range(0, 8);
            // Reel stop sounds are individuals and not a loop
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_reel1_impact + rand, 0.5f);

            if (CurrentSpinController.IsFreeSpinMode())
            {

                // isWild ends true only if every symbol on the stopped reel is WILD, since the
                // loop breaks at the first other symbol; an empty list leaves it true.
                bool isWild = true;
                for (int i = 0; i < symbols.Count; i++)
                {
                    isWild = symbols[i] == "WILD";
                    if (!isWild)
                    {
                        break;
                    }
                }

                if (isWild)
                {
                    // The effect loads asynchronously, so it appears when the bundle callback
                    // runs, which may be after later reels have stopped.
                    AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("CaddyShaq"), "FX/StackedWilds", (prefab) =>
                    {
                        GameObject obj = GameObject.Instantiate(prefab);
                        // Parenting to the reel makes the effect follow it; the local position
                        // then sets it 2.5 symbol heights (825 units) above the reel origin.
                        obj.transform.parent = slotReels[index].transform;
                        obj.transform.localPosition = new Vector3(0, SymbolHeight() * 2.5f, 0f);
                    });
                }
            }
        }

        public override void OnSpinComplete()
        {
        }

        protected override List<string> GetAdditionalGenericMessages()
        {
            return new List<string>() { "3 Bonus Symbols gets Golf Bonus", "Stack Shaq triggers SPIN-TILL-YOU-WIN!" };
        }

        public override void handleFreeSpinInstantSound()
        {
        }

        public override void handleFreeSpinAccumulatedSound()
        {
        }

        /// <summary>
        /// Stops reels one at a time, left to right, waiting VariableReelStopTime after each;
        /// before each stop it classifies the reel's visible symbols from spinResult to drive
        /// golf-bonus sounds and, on the last reel, the anticipation effect.
        /// </summary>
        public override IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
        {
            // bonusSymbols counts earlier reels that showed GOLFBONUS; bonusSymbolsInReel flags
            // the current reel and is at most 1, so two golf symbols on one reel still count once.
            int bonusSymbols = 0;
            int bonusSymbolsInReel = 0;
            for (int i = 0; i < slotReels.Length; i++)
            {
                var slotReel = this.slotReels[i];
                for (int j = 0; j < getVisibleSymbolsPerReel(); j++)
                {
                    switch (isBonusSymbolInReel(spinResult.ReelsBySymbolIndex[i][j]))
                    {
                        // STACKSHAQ is recognised but does not affect the golf-bonus count or
                        // sounds.
                        case 0: //stacked Shaq
                            break;
                        case 1: //Golf bonus Symbol
                            bonusSymbolsInReel = 1;
                            break;
                        default: //-1  = not valid.
                            break;
                    }

                }

                // Anticipation runs only on reel 4 with exactly two golf-bonus reels before it;
                // for example, golf on reels 0 and 2 gives a hit effect if reel 4 also shows one,
                // and a fail effect otherwise.
                if (bonusSymbols == 2 && i == 4)
                {
                    var pos = slotReel.transform.position + Vector3.up * (SymbolHeight() * 2);
                    if (bonusSymbolsInReel > 0 && bonusSymbols > 1)
                    {
                        slotReel.anticipationState = SlotReel.AnticipationState.ANTICIPATION_HIT;
                        SlotsEffectsManager.GetInstance().CreateAnticipationEffect(true, GameName(), pos);
                    }
                    else
                    {
                        slotReel.anticipationState = SlotReel.AnticipationState.ANTICIPATION_FAIL;
                        SlotsEffectsManager.GetInstance().CreateAnticipationEffect(false, GameName(), pos);
                    }
                    // Holds back the last reel's stop for two seconds so the anticipation effect
                    // can play first.
                    yield return new WaitForSeconds(2.0f);
                }

                // The three bonus-symbol sounds follow the reel positions: the first on reel 0,
                // the second on reel 2 after exactly one earlier golf reel, the third on reel 4
                // after exactly two; golf on reels 1 or 3 counts but plays no sound.
                if (bonusSymbolsInReel > 0)
                {
                    if (i == 0)
                    {
                        SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.SFX_caddyshaq_bonusSymbol01, 0.5f, 0.0f, false, true);
                    }
                    else if (i == 2 && bonusSymbols == 1)
                    {
                        SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.SFX_caddyshaq_bonusSymbol02, 0.5f, 0.0f, false, true);
                    }
                    else if (i == 4 && bonusSymbols == 2)
                    {
                        SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_bonusSymbol3_index, 0.5f, 0.0f, false, true);
                    }
                }

                // Folded into the running total only after the sounds and anticipation checks, so
                // those checks compare against earlier reels alone.
                bonusSymbols += bonusSymbolsInReel;
                bonusSymbolsInReel = 0;

                // A reel hidden by the expanded-wild animation gets no stop animation, but its
                // stop alert below is still sent so the per-reel callbacks stay in order.
                if (slotReel.gameObject.activeSelf)
                {
                    StartCoroutine(slotReel.StopSpin(reelsBySymbolIndex[i]));
                }

                SendStopAlert(i, reelsBySymbolIndex);

                yield return new WaitForSeconds(CurrentSpinController.VariableReelStopTime);
            }
        }

        public override void generatePayline(IPayLine target, int payline)
        {
            // Passes this game's fixed payline layout values to BuildPayLine together with the
            // visible symbol count and shared payline material.
            target.BuildPayLine(-53f, payline, getVisibleSymbolsPerReel(), gameViewXOffset, paylineMaterial, -5f, -30f, false);
        }

        /// <summary>
        /// Plays level-specific sounds first and then runs the inherited celebration; levels not
        /// listed go straight to the inherited step.
        /// </summary>
        protected override IEnumerator AllPaylineLevelCelebration(string level, long totalWinnings)
        {
            int rando = 0;
            switch (level)
            {
                case "SMALL":
                    // Random.Range(0, 6) adds an offset of 0 to 5 to pick one of the coil sounds.
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_coils_SFX_01 + UnityEngine.Random.Range(0, 6), 0.5f);
                    break;
                case "MEDIUM":
                    // Win multiple of the total wager per spin, computed in decimal and truncated;
                    // for example, a 2,000 win against a 500 total wager gives 4, which falls in
                    // the 3 to 5 range that adds a voice line.
                    var winMul = (long)(totalWinnings / (decimal)(popsicle.GetWagerPerLine() * NUMBER_OF_PAYLINES));
                    if (winMul >= 3 && winMul <= 5)
                    {
                        // System.Random.Next(0, 3) returns 0, 1 or 2, one per voice line.
                        rando = new System.Random().Next(0, 3);
                        if (rando == 0)
                        {
                            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_VO_37, 0.5f);
                        }
                        else if (rando == 1)
                        {
                            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_VO_11, 0.5f);
                        }
                        else
                        {
                            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_VO_03b, 0.5f);
                        }
                    }
                    // The champion intro sound plays for every MEDIUM win, whatever the multiple.
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_champ_SFX_intro + UnityEngine.Random.Range(0, 2), 0.5f);
                    break;
                case "HUGE":
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.SFX_caddyshaq_awardLarge, 0.5f);
                    // HUGE and EPIC pick from the same three voice lines after the large-award
                    // effect.
                    rando = new System.Random().Next(0, 3);
                    if (rando == 0)
                    {
                        SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_VO_03, 0.5f);
                    }
                    else if (rando == 1)
                    {
                        SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_VO_39, 0.5f);
                    }
                    else
                    {
                        SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_VO_25, 0.5f);
                    }
                    break;
                case "EPIC":
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.SFX_caddyshaq_awardLarge, 0.5f);
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.SFX_caddyshaq_awardLarge, 0.5f);
                    rando = new System.Random().Next(0, 3);
                    if (rando == 0)
                    {
                        SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_VO_03, 0.5f);
                    }
                    else if (rando == 1)
                    {
                        SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_VO_39, 0.5f);
                    }
                    else
                    {
                        SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_VO_25, 0.5f);
                    }
                    break;
            }
            // Yields to the inherited celebration so callers wait for it to finish.
            yield return StartCoroutine(Base_SlotsSubView_AllPaylineLevelCelebration(level, totalWinnings));
        }

        public override IEnumerator PrepareView()
        {
            // Save started games with settings that have ambient interactions. (a pink hue)
            this.ambienLightDefault = RenderSettings.ambientLight;
            //overwrite ambients with settings desired by design.
            RenderSettings.ambientLight = new Color(.5f, .5f, .5f);

            MetaData metaData = (MetaData)GameManager.GetInstance().GetMetaData();
            // The saved slots state must be applied before spin controllers are created, since
            // they are built from the same state.
            SetInitialState(metaData.SlotsState);

            // Any ShaqSpinState entry marks recovery, even one with no remaining spins, whereas
            // InitializeSpinControllers needs NumRemainingShaqSpins above zero to choose the shaq
            // controller.
            if (metaData.SlotsState.ShaqSpinState != null && metaData.SlotsState.ShaqSpinState.Length > 0)
            {
                this.recoveringFreeSpinMode = true;
            }

            this.InitializeSpinControllers(metaData.SlotsState);

            yield return StartCoroutine(Base_SlotsSubView_PrepareView());
            // The frame must exist before BuildGameView, which parents the game view under
            // mpf.transform.
            yield return StartCoroutine(this.BuildMPF());
            yield return StartCoroutine(BuildGameView(this.mpf.transform, reelsXOffset, reelsYOffset, reelSpacing));
            // Spin button should appear on the MPF
            yield return StartCoroutine(CreateSpinButton("main", "Prefabs/Widgets/SpinButton"));


            // Controllers are activated and initialization is reported only after the view, frame
            // and spin button are all built.
            ActivateSpinControllers();
            InitializationHasCompleted();
        }

        public override void DestroyView()
        {
            // Restores the light saved in PrepareView before the base teardown runs.
            RenderSettings.ambientLight = this.ambienLightDefault; // restoring this changed value.
            base.DestroyView();
        }

        /// <summary>
        /// Creates all three controllers and the complete handler, then chooses the current
        /// controller: normal by default, shaq when its first entry has spins left, free spins when
        /// free spins remain and shaq mode is not active; for example, 3 shaq spins and 5 free
        /// spins left gives the shaq controller, with free spins marked to resume after it.
        /// </summary>
        public override void InitializeSpinControllers(NetworkState slotsState)
        {
            State state = slotsState as State;
            // Replaces any earlier controller list, so each call starts from an empty set.
            this.SpinControllers = new List<ISpinController>();
            var normalSpinController = AddSpinController<CaddyShaqSlotsSpinController>(slotsState);
            var freeSpinController = AddSpinController<CaddyShaqFreeSpinController>(slotsState);
            var shaqSpinController = AddSpinController<CaddyShaqShaqSpinController>(slotsState);
            // The complete handler is added as a component on this view's game object.
            var completeHandler = this.gameObject.AddComponent<CaddyShaqSpinCompleteHandler>();

            this.CurrentSpinController = normalSpinController;

            bool isShaqMode = false;
            if (state.ShaqSpinState != null && state.ShaqSpinState.Length > 0 && state.ShaqSpinState[0].NumRemainingShaqSpins > 0)
            {
                isShaqMode = true;
                this.CurrentSpinController = shaqSpinController;
            }

            if (state.FreeSpinState != null && state.FreeSpinState.Length > 0 && state.FreeSpinState[0].NumRemainingFreeSpins > 0)
            {
                if (isShaqMode)
                {
                    // recovered in shaq spin mode
                    completeHandler.PreviousSpinState = EvvaRel.Framework.SpinCompleteHandler.SpinState.FREESPIN;
                    freeSpinController.recovering = true;
                }
                else
                {
                    this.CurrentSpinController = freeSpinController;
                }
            }

            this.GetType();
            // Initialized only after the current controller is chosen, then stored as the view's
            // handler.
            completeHandler.Initialize(this);
            this.SpinCompleteHandler = completeHandler;
        }

        public override IEnumerator PlayOpeningAnimation()
        {
            // Switches to the intro theme, scales the frame in, pauses OPENING_ANIMATION_DELAY
            // seconds, then runs the inherited opening animation.
            SoundManager.GetInstance().SwitchMusic(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.SFX_caddyshaq_introTheme, 0.5f, 0.0f, 0f, false);

            yield return StartCoroutine(AnimateMPFToProperScale(mpf));

            yield return new WaitForSeconds(OPENING_ANIMATION_DELAY);

            yield return StartCoroutine(Base_SlotsSubView_PlayOpeningAnimation());
        }

        public override IEnumerator ShowAllPaylineWin(ISpinResult spinResult)
        {
            // Winnings are shown first; the expanded-wild exit tween starts only after that
            // display finishes.
            yield return StartCoroutine(Base_SlotsSubView_ShowAllPaylineWin(spinResult));

            if (needEndShaqStaq)
            {
                yield return StartCoroutine(ExitShaqSequence());
            }
        }

        public override void ShowPaytable()
        {
            // Loads this game's paytable prefab and, once the dialog exists, points it at the
            // game's sprite collection and name.
            DialogManager.GetInstance().ShowDialogInAssetBundle(ConfigManager.Config.GetBundleForGame("CaddyShaq"), "prefabs/Paytable/PaytableDialogCaddyShaq",
                delegate (Dialog d) {
                    PaytableDialog paytable = d.GetComponent<PaytableDialog>();
                    paytable.SetSpriteCollection("CaddyShaq", this);
                    paytable.gameName = "CaddyShaq";
                });
        }

        protected override void CreateHighlightEffectForPayline(GameObject symbolObj, bool isWildCard = false, float width = 320f, float height = 340f)
        {
            // Don't call the base, don't need a highlight here for this game.
        }

        public override IEnumerator coHandleBonusHighlights(ISpinResult spinResult)
        {
            // Waits one frame before reading the spin result and placing effects.
            yield return null;
            bool golfBonusTriggered = this.isGolfBonusTriggered(spinResult);
            // Must run before subviewToMainOffset is read below.
            CalculateOffset();
            for (int i = 0; i < slotReels.Length; i++)
            {
                for (int j = 0; j < getVisibleSymbolsPerReel(); j++)
                {
                    // With the golf bonus, every GOLFBONUS symbol qualifies; otherwise only
                    // STACKSHAQ on reel index 2 matches, but effects below are created only inside
                    // the golf branch.
                    if (this.isBonusTriggered(golfBonusTriggered, spinResult.ReelsBySymbolIndex[i][j], i))
                    {
                        GameObject symbolObj = SlotReels[i].getSymbolByLocation(j);

                        if (golfBonusTriggered)
                        {
                            // Shifts the effect from subview space into main-view space, then 5
                            // units left and 50 down.
                            var offset = subviewToMainOffset + Vector3.left * 5 + Vector3.down * 50;

                            ParticleSystem parSystem = null;
                            // The callback stores the effect's "Boxes" particle system; waiting
                            // for this coroutine means parSystem is set before the material
                            // callback uses it.
                            yield return StartCoroutine(SlotsEffectsManager.GetInstance().coCreateWildParticleEffect(symbolObj.transform.position + offset, (wildParticleEffectGO) =>
                            {
                                parSystem = wildParticleEffectGO.transform.Find("Boxes").GetComponent<ParticleSystem>();
                            }));
                            yield return AssetBundleManager.GetAssetFromBundle<Material>("main", "Materials/Effects/Rectangle_Gradient", (material) =>
                            {
                                parSystem.GetComponent<Renderer>().material = material;
                            });

                            // Highlights the symbol in white at its reel and row position, then
                            // bounces it.
                            yield return StartCoroutine(SlotsEffectsManager.GetInstance().coHighLightSymbol(symbolObj,
                                                                                                            i/*reelNum*/,
                                                                                                            j/*symbolNum*/,
                                                                                                            Color.white,
                                                                                                            GameID,
                                                                                                            String.Empty));

                            SlotsEffectsManager.GetInstance().BounceTargetObject(symbolObj, Vector3.zero, 1.5f, 0, 5f);
                        }
                    }
                }
            }
            // When the golf bonus did not trigger, the free-spin trigger sound plays once after
            // all symbols are checked.
            if (!isGolfBonusTriggered(spinResult))
            {
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.SFX_caddyshaq_freespinTriggered, 0.5f, 0.0f, false, true);
            }
        }


        /// <summary>
        /// True when any bonus component is a GolfBonusTriggeredComponent that reports
        /// HasTriggered; an empty component list gives false.
        /// </summary>
        private bool isGolfBonusTriggered(ISpinResult spinResult)
        {
            foreach (var component in spinResult.BonusComponents)
            {
                if (component is GolfBonusTriggeredComponent && ((GolfBonusTriggeredComponent)component).HasTriggered())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Maps a symbol index through symbolsAtIndexPosition: 1 for GOLFBONUS, 0 for STACKSHAQ and
        /// -1 for anything else, as used by StopSpin's switch.
        /// </summary>
        private int isBonusSymbolInReel(int index)
        {
            switch (symbolsAtIndexPosition[index])
            {
                case GOLF_BONUS_SYMBOL:
                    return 1;
                case FREESPIN_BONUS_SYMBOL:
                    return 0;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Decides which symbols get bonus highlights: golf symbols on any reel when the golf bonus
        /// fired, otherwise STACKSHAQ only on reel index 2.
        /// </summary>
        private bool isBonusTriggered(bool isGolfBonus, int index, int reelIndex)
        {
            var symbol = symbolsAtIndexPosition[index];
            if (isGolfBonus)
            {
                return symbol == GOLF_BONUS_SYMBOL;
            }
            else
            {
                if (reelIndex == 2)
                {
                    return symbol == FREESPIN_BONUS_SYMBOL;
                }
            }
            return false;
        }

        protected override IEnumerator BuildSlotReels(int numberOfReels, float xOffset, float yOffset, NetworkState slotsState, string slotSymbolPrefab = "prefabs/Slots/Reels/SlotSymbol", int[][] recoveredReelsBySymbolIndex = null)
        {
            State state = (State)slotsState;
            // While shaq spins remain, reels are always built with the default symbol prefab path,
            // whatever path the caller passed; otherwise the caller's path is used.
            if (state.ShaqSpinState != null && state.ShaqSpinState.Length > 0 && state.ShaqSpinState[0].NumRemainingShaqSpins > 0)
            {
                yield return StartCoroutine(Base_SlotsSubView_BuildSlotReels(numberOfReels, xOffset, yOffset, slotsState, "prefabs/Slots/Reels/SlotSymbol", recoveredReelsBySymbolIndex));
            }
            else
            {
                yield return StartCoroutine(Base_SlotsSubView_BuildSlotReels(numberOfReels, xOffset, yOffset, slotsState, slotSymbolPrefab, recoveredReelsBySymbolIndex));
            }
        }

        /// <summary>
        /// Loads the frame prefab from this game's bundle, anchors it lower-centre with a fixed
        /// offset, registers it in viewObjects and caches the child objects later animated; every
        /// Find here expects that child to exist in the prefab.
        /// </summary>
        protected IEnumerator BuildMPF()
        {
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("CaddyShaq"), "prefabs/Slots/MPF/CaddyShaqMPFBG", (prefab) =>
            {
                this.mpf = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.LowerCenter, new Vector3(-9.2f, 72.2f, -50f));
                SetInitialMPFScale(this.mpf);
                this.viewObjects.Add(this.mpf);
                this.backGround = this.mpf.transform.Find("Background").gameObject;
                // Setting up the Stackshaq wild REEL
                var shaq = this.mpf.transform.Find("SHAQ@shaqstaq").gameObject;
                    var animator = shaq.GetComponent<UnityEngine.Animator>();
                    // Captured before any tween so ExitShaqSequence can return the model to this
                    // spot.
                    this.shaqOutPos = shaq.transform.localPosition;
                this.stackshaqPlane = mpf.transform.Find("caddyshaq_wild_plane").gameObject;
                this.stackshaqPlatform = mpf.transform.Find("caddyshaq_wild_platform").gameObject;
                // Plane and platform stay hidden until the expanded-wild sequence starts.
                this.stackshaqPlane.SetActive(false);
                this.stackshaqPlatform.SetActive(false);
                this.platOutPos = this.stackshaqPlatform.transform.localPosition;
                    animator.Play("caddyshaq_shaq_generic_wild");
                // Setting up the stack of shaq over the reel.  (caddyshaq_wild_shaq)
                ShaqStackIdle = this.mpf.transform.Find("ShaqStackIdle").gameObject;
                // Idle stack is shown and the active one hidden, matching the state
                // ExpandedWildAnimOff restores.
                ShaqStackIdle.SetActive(true);
                ShaqStackActive = this.mpf.transform.Find("ShaqStackActive").gameObject;
                ShaqStackActive.SetActive(false);

                this.instantWinPrefab = this.mpf.transform.Find("InstantWinMsg").gameObject;
            });
        }

        /// <summary>
        /// Waits five seconds, then re-enables the spin button; the level argument is not read.
        /// </summary>
        public IEnumerator LevelTransition(int level)
        {
            yield return new WaitForSeconds(5.0f);
            this.spinButton.SetButtonEnabled(true);
        }

        protected override IEnumerator BuildGameView(Transform subViewRenderPlaneParent, float xOffset, float yOffset, float reelSpacing)
        {
            // Runs the inherited build first, then adds this game's side items and payline
            // material.
            yield return StartCoroutine(Base_SlotsSubView_BuildGameView(subViewRenderPlaneParent, xOffset, yOffset, reelSpacing));
            State slotsState = (State)this.metaData.GetState("SlotsState");

            // While shaq spins remain, popsicle is hidden.
            if (slotsState.ShaqSpinState != null && slotsState.ShaqSpinState.Length > 0 && slotsState.ShaqSpinState[0].NumRemainingShaqSpins > 0)
            {
                this.popsicle.gameObject.SetActive(false);
            }

            var roundelCor = AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("CaddyShaq"), "Prefabs/Slots/MPF/ScoreCardRoundel");
            // Waits for the roundel prefab load to finish before using its Value.
            yield return roundelCor.coroutine;

            // Adding the side roundels.  Since it didn't exist at the time of BuildSharedGameView, it needs to be made and added manually.
            this.roundel = this.sidebarController.AddSideItem(roundelCor.Value, "ScoreCardRoundel");
            // The button sends the message "OpenScoreCard" to this view's game object, which
            // reaches the public OpenScoreCard method, so the method name and this string must
            // match.
            this.roundel.GetComponent<ScalingButton>().messageName = "OpenScoreCard";
            this.roundel.GetComponent<ScalingButton>().targetObject = this.gameObject;

            // Creates the loyalty accumulator in the sidebar and seeds it with the player's
            // current balance and availability.
            yield return StartCoroutine(AccumulatorFactory.CreateLoyaltyAccumulator(sidebarController, (accumulator) =>
            {
                this.loyaltyAccumulator = accumulator.GetComponent<LoyaltyBarAccumulator>();
                this.loyaltyAccumulator.Setup(PlayerProgressManager.GetInstance().loyaltyAccumulatorBalance, PlayerProgressManager.GetInstance().loyaltyIsAvailable);
            }));

            // The payline material is set only when the load callback runs; generatePayline uses
            // it.
            yield return AssetBundleManager.GetAssetFromBundle<Material>(ConfigManager.Config.GetBundleForGame("CaddyShaq"), "Materials/CaddyShaqPayLineMaterial", (plMaterial) => {
                paylineMaterial = plMaterial;
            });
        }

        public void OpenScoreCard()
        {
            // A second tap while the card is open is ignored; the flag is cleared only by
            // CloseScoreCard.
            if (scoreCardOpen)
            {
                return;
            }
            scoreCardOpen = true;
            
            StartCoroutine(ShowScoreCardDialog(false));
        }

        /// <summary>
        /// Dismisses every open dialog, then opens the scorecard dialog and waits until its load
        /// callback has run, even if that callback got no dialog.
        /// </summary>
        private IEnumerator ShowScoreCardDialog(bool skippedBonus)
        {
            bool assetLoaded = false;

            DialogManager.GetInstance().DismissAllDialogs();

            DialogManager.GetInstance().ShowDialogInAssetBundle(ConfigManager.Config.GetBundleForGame("CaddyShaq"), "Prefabs/Bonus/OutroBonusDialog", (Dialog d) =>
            {
                if (d != null)
                {
                    this.okButton = d.transform.Find("Body/ScoreCard/okButton").gameObject.GetComponent<ScalingButton>();
                    // Subscribed each time the dialog is shown; InstantWinCoreography removes this
                    // handler while the bonus plays and DoScoreCardCoreography adds it back.
                    this.okButton.ButtonPressedEvent += CloseScoreCard;
                    var checkbox = d.transform.Find("Body/ScoreCard/InstantWinObj/checkBox").GetComponent<GameObjectCheckbox>();
                    // The checkbox starts checked only when the saved preference is exactly 1; a
                    // missing key leaves it unchecked.
                    if (PlayerPrefs.HasKey("CaddyShaq_InstantWin") && PlayerPrefs.GetInt("CaddyShaq_InstantWin") == 1)
                    {
                        checkbox.IsChecked = true;
                    }
                    // Checkbox changes are written straight to the preference that PlayBonusGame
                    // reads.
                    checkbox.OnCheckboxModifiedEvent += OnCheckBox;

                    SetScorecardData(d, skippedBonus);
                }

                assetLoaded = true;
            });

            while (!assetLoaded)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Stores 1 for checked and 0 for unchecked under the key PlayBonusGame checks.
        /// </summary>
        private void OnCheckBox(CheckboxBase cb)
        {
            if (cb.IsChecked)
            {
                PlayerPrefs.SetInt("CaddyShaq_InstantWin", 1);
            }
            else
            {
                PlayerPrefs.SetInt("CaddyShaq_InstantWin", 0);
            }
        }

        /// <summary>
        /// Fills the nine hole rows, the totals row and the message box from the slots state;
        /// CourseHoleData must hold at least nine entries, and in skipped mode CourseHoleHistory
        /// must not be empty.
        /// </summary>
        public void SetScorecardData(Dialog d, bool skippedBonus)
        {
            this.scoreCard = d.transform.Find("Body/ScoreCard/ScoreCard").gameObject;
            State state = (State)this.metaData.GetState("SlotsState");
            tk2dTextMesh tm;
            GameObject holeData;
            GameObject par;
            GameObject score;
            int parTotal = 0;

            // Reset here so the total only counts the swings this dialog shows.
            scoreTotal = 0;

            // Populate the 9 holes with their proper values.
            for (int i = 0; i < 9; i++)
            {
                // Hole rows are named from "Hole1" to "Hole9", so i + 1 gives the row for history
                // index i.
                holeData = this.scoreCard.transform.Find("Hole" + (i + 1)).gameObject;
                par = holeData.transform.Find("Par").gameObject;
                score = holeData.transform.Find("Score").gameObject;

                tm = par.GetComponent<tk2dTextMesh>();
                tm.text = state.CourseHoleData[i].Par.ToString();

                tm = score.GetComponent<tk2dTextMesh>();
                parTotal += state.CourseHoleData[i].Par;

                // If we're in a skipped Bonus, we want to hide the current hole
                if (i >= state.CourseHoleHistory.Length - (skippedBonus ? 1 : 0))
                {
                    tm.text = string.Empty;
                }
                else
                {
                    scoreTotal += state.CourseHoleHistory[i].Swings;
                    tm.text = state.CourseHoleHistory[i].Swings.ToString();
                }
            }

            // Populate the TOTAL data
            holeData = this.scoreCard.transform.Find("Total").gameObject;
            par = holeData.transform.Find("Par").gameObject;
            score = holeData.transform.Find("Score").gameObject;

            tm = par.GetComponent<tk2dTextMesh>();
            tm.text = parTotal.ToString();
            tm = score.GetComponent<tk2dTextMesh>();

            // If we're in a skipped bonus, hide the TOTAL until everything has been revealed.
            tm.text = state.CourseHoleHistory.Length == 9 ? scoreTotal.ToString() : string.Empty;

            var messageHole = d.transform.Find("Body/ScoreCard/OutroMessageBox/holeNumberTitle").gameObject;
            var chips = d.transform.Find("Body/ScoreCard/OutroMessageBox/ResultTexts/numChips").gameObject;
            var spins = d.transform.Find("Body/ScoreCard/OutroMessageBox/ResultTexts/numSpins").gameObject;

            // First Graduating number is based on what hole we're on.
            tm = messageHole.GetComponent<tk2dTextMesh>();
            // Shows the number of holes played, or "1" before any hole; for example, three history
            // entries show "3".
            tm.text = state.CourseHoleHistory.Length == 0 ? "1" : state.CourseHoleHistory.Length.ToString();

            // If we're in a skipped bonus, then pull the current Hole data and populate accordingly.
            if (skippedBonus)
            {
                d.transform.Find("Body/ScoreCard/OutroMessageBox/ResultTexts").gameObject.SetActive(true);
                d.transform.Find("Body/ScoreCard/OutroMessageBox/MPFText").gameObject.SetActive(false);

                tm = chips.GetComponent<tk2dTextMesh>();
                tm.text = state.CourseHoleHistory[state.CourseHoleHistory.Length - 1].Chips.ToString();

                tm = spins.GetComponent<tk2dTextMesh>();
                tm.text = state.CourseHoleHistory[state.CourseHoleHistory.Length - 1].FreeSpins.ToString();
            }
            else
            {
                d.transform.Find("Body/ScoreCard/OutroMessageBox/ResultTexts").gameObject.SetActive(false);
                d.transform.Find("Body/ScoreCard/OutroMessageBox/MPFText").gameObject.SetActive(true);
            }
        }


        /// <summary>
        /// Ignored unless a card is open; otherwise dismisses the dialog and clears the flag that
        /// DoScoreCardCoreography waits on.
        /// </summary>
        public void CloseScoreCard(BaseButton b)
        {
            if (scoreCardOpen == false)
            {
                return;
            }
            DialogManager.GetInstance().DismissDialog();
            scoreCardOpen = false;
        }

        protected override IEnumerator SpinResultHelper(ISpinResult spinResult)
        {
            // The flag is cleared as it is read, so only one spin result skips the inherited
            // helper.
            if (wasInFreeSpinMode)
            {
                this.wasInFreeSpinMode = false;
                // no need to make the delay between spins when in freespin mode.
                yield return null;
            }
            else
            {
                yield return StartCoroutine(Base_SlotsSubView_SpinResultHelper(spinResult));
            }
        }

        public void TurnFreeSpinEffects(bool active)
        {
            // Shows or hides the free-spin effects holder under the frame.
            mpf.transform.Find("CaddyShaqFreespinEffects").gameObject.SetActive(active);

            if (active)
            {
                // ChangeRoundelsLayer(16) and ChangeRoundelsLayer(0) are the two layers this class
                // moves the side items between.
                ChangeRoundelsLayer(16);

                // turn off the lamps in free spin.
                GameObject regularEffectsHolder = mpf.transform.Find("CaddyShaqRegularEffects").gameObject;
                ParticleSystem[] regularEffects = regularEffectsHolder.transform.GetComponentsInChildren<ParticleSystem>();
                for (int x = 0; x < regularEffects.Length; x++)
                {
                    // The emission module is a struct, but setting enabled on it changes the
                    // particle system itself; only the active branch touches the regular effects'
                    // emission.
                    var e = regularEffects[x].emission;
                    e.enabled = false;
                }
            }
            else
            {
                ChangeRoundelsLayer(0);
            }
        }

        /// <summary>
        /// Moves each side item that exists to the given layer; each is checked for null because
        /// any of them may be absent.
        /// </summary>
        private void ChangeRoundelsLayer(int layer) // This was done because the FreeSpinEffects changed the render layer.
        {
            if (roundel != null)
            {
                ChangeLayerRecursively(roundel, layer);
            }

            if (loyaltyAccumulator != null)
            {
                ChangeLayerRecursively(loyaltyAccumulator.gameObject, layer);
            }

            if (stripButton != null)
            {
                ChangeLayerRecursively(stripButton.gameObject, layer);
            }

            if (SlotsMetaControllers.GetInstance().SlotsQuestController.QuestAccumulator != null)
            {
                ChangeLayerRecursively(SlotsMetaControllers.GetInstance().SlotsQuestController.QuestAccumulator.gameObject, layer);
            }
        }

        private void ChangeLayerRecursively(GameObject parent, int layer)
        {
            // Passing true includes inactive children, and the list also holds the parent's own
            // Transform, so the parent changes layer too.
            Transform[] elements = parent.GetComponentsInChildren<Transform>(true);
            foreach (Transform child in elements)
            {
                child.gameObject.layer = layer;
            }
        }


        /// <summary>
        /// Only waits two seconds.
        /// </summary>
        public IEnumerator CreateBurstingFreeSpinMessage()
        {
            yield return new WaitForSeconds(2f);
        }

        //Starts the Expanded wild cycle.
        public void StartShaqStaqAnimSeq()
        {
            // Sets the flag that lets ShowAllPaylineWin and CoEndShaqStaqAnimSeq undo the sequence
            // later, and marks reel index 2 as expanded wild before the animation starts.
            this.needEndShaqStaq = true;
            this.slotReels[2].isExpandedWild = true;
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_VO_21, 0.5f);
            //Initialize the portion of the reel in shaq stack mode
            StartCoroutine(CoStartShaqStaqAnimSeq());
        }

        public void EndShaqStaqAnimSeq()
        {
            // Runs as a coroutine on this view; it does nothing unless the sequence was started.
            StartCoroutine(this.CoEndShaqStaqAnimSeq());
        }

        private IEnumerator CoStartShaqStaqAnimSeq()
        {
            // Waits one frame, starts the sounds and the plane animation, then places the model
            // and platform at their resting positions and after one second tweens them 0.8 seconds
            // with a BackOut ease to Y -980.
            yield return null;
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_expanding_wildSFX_01, 0.5f);
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_wildSequence_01_beatbox, 0.5f);
            StartCoroutine(ExpandedWildAnimOn());

            var shaq = this.mpf.transform.Find("SHAQ@shaqstaq").gameObject;

            shaq.SetActive(true);
            stackshaqPlatform.SetActive(true);

            // Vector3 is a struct, so editing these copies leaves the stored resting positions
            // unchanged.
            var shaqInPos = this.shaqOutPos;
            shaqInPos.y = this.shaqInPosY;

            var platInPos = this.platOutPos;
            platInPos.y = this.platInPosY;

            shaq.transform.localPosition = this.shaqOutPos;
            // The model is turned 180 degrees about Y and tilted 8 about X before it slides in.
            shaq.transform.localRotation = Quaternion.Euler(new Vector3(8, 180, 0));
            stackshaqPlatform.transform.localPosition = this.platOutPos;
            yield return new WaitForSeconds(1f);

            GoTween gt = shaq.transform.localPositionTo(.8f, shaqInPos);
            gt.easeType = GoEaseType.BackOut;

            gt = stackshaqPlatform.transform.localPositionTo(.8f, platInPos);
            gt.easeType = GoEaseType.BackOut;
        }

        public override void HandleExpandedWildHighlight(GameObject symbolObj)
        {
            base.HandleExpandedWildHighlight(symbolObj);
        }

        /// <summary>
        /// Flashes the frame light ten times between intensity 2 and 1, 0.05 seconds each, about
        /// one second in all, ending at 1.
        /// </summary>
        private IEnumerator CoPulseLight()
        {
            GameObject light = this.mpf.transform.Find("Light").gameObject;
            Light lc = light.GetComponent<Light>();
            for (int i = 0; i < 10; ++i)
            {
                lc.intensity = 2.0f;
                yield return new WaitForSeconds(.05f);
                lc.intensity = 1.0f;
                yield return new WaitForSeconds(.05f);
            }
        }

        public IEnumerator CoEndShaqStaqAnimSeq()
        {
            // Returns at once unless a sequence is active; clearing the flag first makes a
            // repeated call do nothing.
            if (!needEndShaqStaq)
            {
                yield break;
            }
            this.needEndShaqStaq = false;
            yield return null;
            var shaq = this.mpf.transform.Find("SHAQ@shaqstaq").gameObject;
            shaq.SetActive(false);
            // The model is hidden and reel index 2 is shown again and no longer flagged as
            // expanded wild; the plane fades out in ExpandedWildAnimOff.
            StartCoroutine(ExpandedWildAnimOff());
            this.slotReels[2].gameObject.SetActive(true);
            this.slotReels[2].isExpandedWild = false;
        }

        public IEnumerator ExitShaqSequence()
        {
            // Waits 2.5 seconds after the win display, stops the sequence sounds, plays the exit
            // sound and tweens the model and platform back to their resting positions; it does not
            // clear needEndShaqStaq.
            yield return new WaitForSeconds(2.5f);
            // Stopping the exit sound before replaying it keeps two copies from overlapping.
            SoundManager.GetInstance().StopSoundEffect(SoundList.caddyshaq_expanding_wildSFX_02);
            SoundManager.GetInstance().StopSoundEffect(SoundList.caddyshaq_wildSequence_01_beatbox);
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_expanding_wildSFX_02, 0.5f);

            var shaq = this.mpf.transform.Find("SHAQ@shaqstaq").gameObject;

            GoTween gt = shaq.transform.localPositionTo(.8f, shaqOutPos);
            gt.easeType = GoEaseType.BackOut;

            gt = stackshaqPlatform.transform.localPositionTo(.8f, platOutPos);
            gt.easeType = GoEaseType.BackOut;
        }

        /// <summary>
        /// Scales from zero to 1.3 times the target over 0.4 seconds, then settles to the target
        /// over 0.3 seconds; with a target of 1 that is 0 to 1.3 to 1, taking 0.7 seconds, with Z
        /// kept at 1.
        /// </summary>
        private IEnumerator ScaleBounceIn(GameObject go, float targetScale)
        {
            go.transform.localScale = new Vector3(0, 0, 1);

            GoTween gt = go.transform.scaleTo(.4f, new Vector3(targetScale * 1.3f, targetScale * 1.3f, 1.0f));
            gt.easeType = GoEaseType.ExpoIn;

            yield return new WaitForSeconds(.4f);

            gt = go.transform.scaleTo(.3f, new Vector3(targetScale, targetScale, 1.0f));
            gt.easeType = GoEaseType.ElasticOut;

            yield return new WaitForSeconds(.3f);
        }

        public List<GameObject> GetViewObjects()
        {
            return this.viewObjects;
        }

        /// <summary>
        /// Swaps the idle stack for the active one and plays the plane's "On" animation; after 1.5
        /// seconds reel index 2 is hidden, so StopSpin skips its stop animation while the plane
        /// covers it.
        /// </summary>
        private IEnumerator ExpandedWildAnimOn()
        {
            ShaqStackIdle.SetActive(false);
            ShaqStackActive.SetActive(true);

            stackshaqPlane.SetActive(true);
            stackshaqPlane.GetComponent<Animator>().Play("On");

            yield return new WaitForSeconds(1.5f);
            this.slotReels[2].gameObject.SetActive(false);
        }

        private IEnumerator ExpandedWildAnimOff()
        {
            // Reel index 2 is shown again before the plane plays "Off", and the plane is hidden
            // two seconds later.
            ShaqStackIdle.SetActive(true);
            ShaqStackActive.SetActive(false);

            this.slotReels[2].gameObject.SetActive(true);
            stackshaqPlane.GetComponent<Animator>().Play("Off");
            yield return new WaitForSeconds(2.0f);
            stackshaqPlane.SetActive(false);
        }

        public override IEnumerator PlayClosingAnimation()
        {
            // Clears all running effects before the inherited closing animation.
            yield return StartCoroutine(EffectsManager.GetInstance().coClearAllEffects());
            yield return base.PlayClosingAnimation();
        }

        protected override void OnLockView(bool shouldLockBackButton)
        {
            // The roundel from BuildGameView must exist here; its button follows the view lock so
            // the scorecard cannot be opened while the view is locked.
            roundel.GetComponent<ScalingButton>().SetButtonEnabled(false);
            base.OnLockView(shouldLockBackButton);
        }

        protected override void OnUnlockView()
        {
            roundel.GetComponent<ScalingButton>().SetButtonEnabled(true);
            base.OnUnlockView();
        }

        /// <summary>
        /// When the instant-win preference is 1, asks the server to skip the golf bonus instead of
        /// playing it; otherwise the inherited bonus game runs. A failed request is only logged.
        /// </summary>
        public override void PlayBonusGame(SlotsBonusComponent bonusGame)
        {
            if (PlayerPrefs.HasKey("CaddyShaq_InstantWin") && PlayerPrefs.GetInt("CaddyShaq_InstantWin") == 1)
            {
                DotNetMobileServer.GetInstance().CaddyShaq_GolfBonus_Skip(
                    delegate (SkippedGolfBonusResponse response)
                    {
                        // Common response events are triggered before any local state changes.
                        TriggerCommonDtoEvents.TriggerAllEvents(response.Common);

                        // We need to update the HoleHistory and totals, as well as the numRemainingBonus.
                        State state = (State)this.metaData.GetState("SlotsState");
                        // Hole history comes from the full-course result when present, otherwise
                        // from the play-to-completion result.
                        if (response.PlayForFullCourse == null)
                        {
                            state.UpdateHoleHistory(response.FollowingPlayToCourseCompletion.HoleToSwingCountChipsFS);
                        }
                        else
                        {
                            state.UpdateHoleHistory(response.PlayForFullCourse.PlayForFullCourse.HoleToSwingCountChipsFS);
                        }
                        // Recorded so DoScoreCardCoreography knows whether to close the card by
                        // itself.
                        this.Skipdialog = this.CurrentSpinController.IsAutoSpinMode();
                        // The handler moves to free-spin state before the choreography starts, and
                        // the current controller is then expected to be the free-spin controller.
                        SpinCompleteHandler.TransitionToState(EvvaRel.Framework.SpinCompleteHandler.SpinState.FREESPIN);
                        var freeSpinController = CurrentSpinController as CaddyShaqFreeSpinController;
                        if (freeSpinController != null)
                        {
                            StartCoroutine(InstantWinCoreography(response));
                        }
                        else
                        {
                            Trace.TraceError("Spin Controller should be CaddyShaqFreeSpinController");
                        }
                    },
                    delegate ()
                    {
                        Trace.TraceError("Skipping Golf bonus failed");
                    });
            }
            else
            {
                base.PlayBonusGame(bonusGame);
            }
        }

        /// <summary>
        /// Plays the logo, opens the scorecard in skipped mode with the OK button disabled, reveals
        /// the new hole score, then starts the free spins from the skip response.
        /// </summary>
        private IEnumerator InstantWinCoreography(SkippedGolfBonusResponse response)
        {
            yield return StartCoroutine(this.InstantWinLogoCelebration());

            //Open the scorecard for the bonus
            this.scoreCardOpen = true;
            yield return StartCoroutine(this.ShowScoreCardDialog(true));
            // Setting up the OK button so it's not selectable during the bonus round
            this.okButton.SetButtonEnabled(false);
            // Removes the handler ShowScoreCardDialog added so the greyed button cannot close the
            // card; DoScoreCardCoreography adds it back, keeping one subscription.
            this.okButton.ButtonPressedEvent -= CloseScoreCard;
            (this.okButton.transform.Find("Base/frame").GetComponent<tk2dSprite>()).color = new Color(.33f, .33f, .33f);

            yield return StartCoroutine(this.DoScoreCardCoreography(response));

            // Started without waiting, so this coroutine ends while the free spins begin.
            StartCoroutine((CurrentSpinController as CaddyShaqFreeSpinController).TriggerFreeSpinsFromSkip(response));

            yield break;
        }

        /// <summary>
        /// Scales the message from zero to full size in 0.65 seconds, pulses it between 0.75 and 1
        /// twice at 0.35 seconds a step, then hides it, about 2.05 seconds in all.
        /// </summary>
        private IEnumerator InstantWinLogoCelebration()
        {
            float initialScaleTime = .65f;
            float scaleDownDuration = .35f;

            this.instantWinPrefab.transform.localScale = Vector3.zero;

            this.instantWinPrefab.SetActive(true);

            this.instantWinPrefab.transform.scaleTo(initialScaleTime, 1.0f);
            yield return new WaitForSeconds(initialScaleTime);

            this.instantWinPrefab.transform.scaleTo(scaleDownDuration, .75f);
            yield return new WaitForSeconds(scaleDownDuration);
            this.instantWinPrefab.transform.scaleTo(scaleDownDuration, 1f);
            yield return new WaitForSeconds(scaleDownDuration);
            this.instantWinPrefab.transform.scaleTo(scaleDownDuration, .75f);
            yield return new WaitForSeconds(scaleDownDuration);
            this.instantWinPrefab.transform.scaleTo(scaleDownDuration, 1f);
            yield return new WaitForSeconds(scaleDownDuration);

            this.instantWinPrefab.SetActive(false);
        }

        /// <summary>
        /// Reveals the score of the hole left blank by SetScorecardData in skipped mode, and after
        /// the ninth hole also reveals the total, the course bonus and the ribbon; then waits for
        /// the card to close, claims the chips and plays the win celebration.
        /// </summary>
        public IEnumerator DoScoreCardCoreography(SkippedGolfBonusResponse response)
        {
            State state = (State)this.metaData.GetState("SlotsState");

            // Set up the variables for the next incoming hole/score
            GameObject holeData = this.scoreCard.transform.Find("Hole" + state.CourseHoleHistory.Length).gameObject;
            GameObject score = holeData.transform.Find("Score").gameObject;
            GameObject scoreEffect = holeData.transform.Find("CounterBurstEffect").gameObject;
            scoreEffect.SetActive(true);

            tk2dTextMesh tm = score.GetComponent<tk2dTextMesh>();

            yield return new WaitForSeconds(1.5f);

            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_scorecard_glimmer, 1f);

            // Adds to the total SetScorecardData left, which excluded this hole; for example,
            // holes 1 to 8 summing to 30 and hole 9 with 4 swings gives 34.
            scoreTotal += state.CourseHoleHistory[state.CourseHoleHistory.Length - 1].Swings;
            tm.text = state.CourseHoleHistory[state.CourseHoleHistory.Length - 1].Swings.ToString();


            yield return new WaitForSeconds(1f);

            // If this is the final hole, activate the Total effect, and play the End bonus transition
            if (state.CourseHoleHistory.Length == 9)
            {
                scoreEffect.SetActive(false);
                yield return null;
                // The burst effect moves from the hole row to the totals row before the total is
                // revealed.
                holeData = this.scoreCard.transform.Find("Total").gameObject;
                score = holeData.transform.Find("Score").gameObject;
                scoreEffect = holeData.transform.Find("CounterBurstEffect").gameObject;
                scoreEffect.SetActive(true);

                yield return new WaitForSeconds(1.5f);

                tm = score.GetComponent<tk2dTextMesh>();

                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_scorecard_glimmer, 1f);
                tm.text = scoreTotal.ToString();

                yield return new WaitForSeconds(.5f);

                GameObject bonus = holeData.transform.Find("CourseBonus").gameObject;
                bonus.transform.localScale = Vector3.zero;
                // The course bonus is shown with a plus sign and scaled in from zero over 0.3
                // seconds.
                bonus.transform.GetComponent<tk2dTextMesh>().text = "+" + NumberFormatter.FormatNumber(response.ChipsBonus);
                bonus.SetActive(true);
                bonus.transform.scaleTo(.3f, 1.0f);

                yield return new WaitForSeconds(.7f);
                // Move the Total effect to the Ribbon and populate with correct value.
                GameObject ribbon = this.scoreCard.transform.parent.Find("Ribbon").gameObject;
                ribbon.transform.localScale = Vector3.zero;
                // The ribbon first shows the latest hole's chips, and after the bonus text flies
                // into it, chips plus the course bonus.
                ribbon.transform.Find("numChips").GetComponent<tk2dTextMesh>().text = NumberFormatter.FormatNumber(state.CourseHoleHistory[state.CourseHoleHistory.Length - 1].Chips);

                // Get ready for the explode and animate the TOTAL to the ribbon while scaling it down
                GameObject ribbonEffect = ribbon.transform.Find("RibbonBurstEffect").gameObject;
                ribbon.SetActive(true);

                //Move the InstantWinMessage down a bit
                GameObject instantWinmsg = this.scoreCard.transform.parent.Find("InstantWinObj").gameObject;
                // Moves the instant-win checkbox area down to Y -952 so the ribbon does not cover
                // it.
                instantWinmsg.transform.localPosition = new Vector3(instantWinmsg.transform.localPosition.x, -952, instantWinmsg.transform.localPosition.z);

                ribbon.transform.scaleTo(.5f, 1.0f);
                yield return new WaitForSeconds(.5f);
                bonus.transform.positionTo(.4f, ribbon.transform.Find("numChips").transform.position);
                yield return new WaitForSeconds(.4f);
                ribbonEffect.SetActive(true);
                bonus.SetActive(false);
                ribbon.transform.Find("numChips").GetComponent<tk2dTextMesh>().text = NumberFormatter.FormatNumber(state.CourseHoleHistory[state.CourseHoleHistory.Length - 1].Chips + response.ChipsBonus);
            }

            //Enabling the OK button
            this.okButton.SetButtonEnabled(true);
            (this.okButton.transform.Find("Base/frame").GetComponent<tk2dSprite>()).color = new Color(1, 1, 1);
            // The OK button is enabled and subscribed again so the card can be closed.
            this.okButton.ButtonPressedEvent += CloseScoreCard;

            // If autospin mode the script automatically closes the score card and moves on.  If not Autospin, manual Spin button pressed.

            if (Skipdialog)
            {
                yield return new WaitForSeconds(1f);
                CloseScoreCard(this.okButton);
            }
            else
            {
                // Waits for CloseScoreCard, via the OK button, to clear the flag.
                while (this.scoreCardOpen)
                {
                    yield return null;
                }
            }

            // The chip claim adds response.ChipsBonus to the latest hole's chips whether or not
            // the final-hole branch ran.
            long totalWinnings = state.CourseHoleHistory[state.CourseHoleHistory.Length - 1].Chips + response.ChipsBonus;
            // The claim id is passed to the celebration.
            long claimId = ViewManager.GetInstance().GetMainView().AddChipClaim(totalWinnings);

            yield return StartCoroutine(SlotsEffectsManager.GetInstance().coCreateSlotsWinCelebrationTransitionTemp(totalWinnings, 0f, string.Empty, false, claimId));

            // Cushion to let the claim transition animation finish 
            yield return new WaitForSeconds(7f);
        }
    }
}
