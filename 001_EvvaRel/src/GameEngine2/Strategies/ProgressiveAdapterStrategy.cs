/*
 * Connects a slot game to a shared progressive jackpot controller and turns the progressive off by
 * setting that controller to null. Init sets the controller up for this game's progressive name,
 * base bet and symbol size, then drops it if the progressive is not active. LoadAssets loads the
 * jackpot data, registers the event handlers, builds the progressive spin-button state set and
 * creates or repositions the shared container. WaitAssetsLoad then hands the game's buttons to
 * that container. During play, event handlers set two flags (collect pressed, celebration
 * complete) that the spin-end and celebration coroutines poll each frame. Most members check the
 * controller for null first and do nothing when it is absent.
 */
using UnityEngine;
using System.Collections;
using System;
using static GameEngine2.GameEvents;
using System.Collections.Generic;
using GameEngine2;

namespace GameEngine2.Strategies
{
    public class ProgressiveAdapterStrategy : AProgressiveAdapterStrategy
    {
        /// <summary>
        /// Each property below only reads and writes its backing field;
        /// ProgressiveSymbolLayerIndex, SymbolHeight and SymbolWidthMult are added here rather than
        /// overridden.
        /// </summary>
        public override ReelSpinConfiguration ReelSpinConfigurationData { get { return reelSpinConfigurationData; } set { reelSpinConfigurationData = value; } }
        public override int ReelSpinProgressiveSymbolOdds { get { return reelSpinProgressiveSymbolOdds; } set { reelSpinProgressiveSymbolOdds = value; } }
        public override string ProgressiveSymbolLayerName { get { return progressiveSymbolLayerName; } set { progressiveSymbolLayerName = value; } }
        public int ProgressiveSymbolLayerIndex { get { return progressiveSymbolLayerIndex; } set { progressiveSymbolLayerIndex = value; } }
        public override float ProgressiveSymbolZDepth { get { return progressiveSymbolZDepth; } set { progressiveSymbolZDepth = value; } }
        public int SymbolHeight { get { return symbolHeight; } set { symbolHeight = value; } }
        public float SymbolWidthMult { get { return symbolWidthMult; } set { symbolWidthMult = value; } }
        public override ASpinButtonStrategy SpinButtonStrategy { get { return spinButtonStrategy; } set { spinButtonStrategy = value; } }
        public override List<ASpinButtonState> ProgressiveSpinButtonStates { get { return progressiveSpinButtonStates; } set { progressiveSpinButtonStates = value; } }
        public override Dictionary<string, ASpinButtonState> ProgressiveSpinButtonStatesDictionary { get { return progressiveSpinButtonStatesDictionary;} set { progressiveSpinButtonStatesDictionary = value;} }
        public override Dictionary<string, ASpinButtonState> NonProgressiveSpinButtonStatesDictionary { get { return nonProgressiveSpinButtonStatesDictionary;} set { nonProgressiveSpinButtonStatesDictionary = value;} }
        public override GameObject BetUpButtonObject { get { return betUpButtonObject; } set { betUpButtonObject = value; } }
        public override GameObject WinCelebrationRoot { get { return winCelebrationRoot; } set { winCelebrationRoot = value; } }
        public override string SFXCollectButton { get { return sfxCollectButton; } set { sfxCollectButton = value; } }
        public override string SFXRollup { get { return sfxRollup; } set { sfxRollup = value; } }
        public override string SFXHideWinCelebration { get { return sfxHideWinCelebration; } set { sfxHideWinCelebration = value; } }

        protected ReelSpinConfiguration reelSpinConfigurationData;
        /// <summary>
        /// Used as the exclusive upper bound of UnityEngine.Random.Range in
        /// ShouldShowSymbolAtIndex, so the default 25 draws from 1..24 and gives a 1 in 24 chance.
        /// </summary>
        protected int reelSpinProgressiveSymbolOdds = 25;
        /// <summary>
        /// Null means the progressive is off for this game; Init assigns it and Init, LoadAssets
        /// and container creation clear it when a check fails.
        /// </summary>
        protected DorveRo.MyVegas.Mobile.Slots.Meta.Progressive.SlotsProgressiveController progressiveController = null;
        /// <summary>
        /// Must name a member of CommonConfig.LayerIndexEnum, because coCreateSymbol passes it to
        /// Enum.Parse, which throws on an unknown name; an empty string skips that step.
        /// </summary>
        protected string progressiveSymbolLayerName = "Default";
        /// <summary>
        /// Zero means no layer override; any other value is applied after the named layer and so
        /// wins over it.
        /// </summary>
        protected int progressiveSymbolLayerIndex = 0;
        /// <summary>
        /// Written as the z of the progressive symbol's localPosition, with x and y set to zero.
        /// </summary>
        protected float progressiveSymbolZDepth = -10.0f;
        protected ASpinButtonStrategy spinButtonStrategy;
        protected List<ASpinButtonState> progressiveSpinButtonStates;
        /// <summary>
        /// LoadAssets fills this set, and UpdateSpinButtonStatesDictionary swaps it or the
        /// non-progressive set into the spin button strategy depending on qualification.
        /// </summary>
        protected Dictionary<string, ASpinButtonState> progressiveSpinButtonStatesDictionary = new Dictionary<string, ASpinButtonState>();
        protected Dictionary<string, ASpinButtonState> nonProgressiveSpinButtonStatesDictionary = new Dictionary<string, ASpinButtonState>();
        /// <summary>
        /// Set by Handle_PROGRESSIVE_COLLECT_PRESSED and polled by ProcessSpinEnd; ProcessSpinEnd
        /// clears it at the start of each spin end so a press from an earlier spin cannot release
        /// the wait.
        /// </summary>
        protected bool progressiveCollectButtonPressed = false;
        /// <summary>
        /// Set by Handle_PROGRESSIVE_WIN_CELEBRATION_HIDDEN and polled by
        /// WaitForProgressiveComplete and ShowProgressiveWinCelebration, which both wait on it.
        /// </summary>
        protected bool progressiveWinCelebrationComplete = false;
        /// <summary>
        /// Compared by reference, so the button state is re-applied only when the active dictionary
        /// actually switches, not on every wager change.
        /// </summary>
        protected Dictionary<string, ASpinButtonState> lastSpinButtonStatesDictionary;
    
        /// <summary>
        /// Set at the end of WaitAssetsLoad so later calls return at once.
        /// </summary>
        protected bool progressiveInitialized = false;
        protected GameObject betUpButtonObject;
        public GameObject winCelebrationRoot;
        /// <summary>
        /// Fallback height used by Init when ReelSpinConfigurationData reports a
        /// SymbolPositionDelta of zero.
        /// </summary>
        protected int symbolHeight = 300;
        protected float symbolWidthMult = 1.0f;
        /// <summary>
        /// An empty sound name makes PlaySoundEffect and StopSoundEffect do nothing.
        /// </summary>
        protected string sfxCollectButton = string.Empty;
        protected string sfxRollup = string.Empty;
        protected string sfxHideWinCelebration = string.Empty;

        public ProgressiveAdapterStrategy()
            : base()
        {

        }

        /// <summary>
        /// Setup must run before the active check, because GetProgressiveActiveOnGame asks the
        /// controller that SetupControllerForGame has just configured.
        /// </summary>
        public override IEnumerator Init()
        {
            GE2GameManager.GetInstance().GameModel.ComponentModel.addModel("ProgressiveModelStrategy", string.Empty, string.Empty);

            progressiveController = SlotsMetaControllers.GetInstance().SlotsProgressiveController;
            string basePathKey = GetProgressiveName();
            int baseBet = GE2GameManager.GetInstance().GameModel.GameConfiguration.GameData.BaseBet;
            // The height stays 0 when there is no reel configuration; with a delta of 0 it falls
            // back to SymbolHeight, for example 300.
            int currentsymbolHeight = 0;
            if (ReelSpinConfigurationData != null)
            {
                currentsymbolHeight = (int)ReelSpinConfigurationData.SymbolPositionDelta;
                if (currentsymbolHeight == 0)
                    currentsymbolHeight = SymbolHeight;
            }
            progressiveController.SetupControllerForGame(basePathKey, baseBet, currentsymbolHeight, SymbolWidthMult);

            // If the game has no active progressive, nulling the controller turns every later
            // null-checked step into a no-op.
            if (!GetProgressiveActiveOnGame())
            {
                progressiveController = null;
            }

            if (progressiveController != null)
            {
                // The bet counts as max when the current wager-per-line index equals the highest
                // valid index reached, for example index 4 of highest 4.
                bool isBetMax = WagerController.GetHighestAchievedValidIndex() == WagerController.getCurretnWagerPerLineIndex();
                progressiveController.setCurrentBetLevel(WagerController.getCurretnWagerPerLineIndex(), isBetMax);
            }

            yield return null;
        }

        /// <summary>
        /// Registers the same eight handlers as the success path of LoadAssets, without loading
        /// data, building button states or creating the container.
        /// </summary>
        public void ShortInit()
        {
            GE2GameManager.GetInstance().Events.RegisterEvent(GameEngine2.GameEvents.CoreEvents.CHANGE_WAGER_COMPLETE,
                this.Handle_CHANGE_WAGER_COMPLETE);

            GE2GameManager.GetInstance().Events.RegisterEvent(
                GameEngine2.GameEvents.CoreEvents.HIDDEN_UI_CONTROLS, 
                this.Handle_HIDDEN_UI_CONTROLS);

            GE2GameManager.GetInstance().Events.RegisterEvent(
                GameEngine2.GameEvents.CoreEvents.LEAVE_GAME,
                this.Handle_LEAVE_GAME);

            GE2GameManager.GetInstance().Events.RegisterEvent(GameEngine2.GameEvents.CoreEvents.PROGRESSIVE_COLLECT_PRESSED,
                this.Handle_PROGRESSIVE_COLLECT_PRESSED);
            GE2GameManager.GetInstance().Events.RegisterEvent(GameEngine2.GameEvents.CoreEvents.PROGRESSIVE_WIN_CELEBRATION_HIDDEN,
                this.Handle_PROGRESSIVE_WIN_CELEBRATION_HIDDEN);

            GE2GameManager.GetInstance().Events.RegisterEvent(GameEngine2.GameEvents.CoreEvents.PROGRESSIVE_WIN_ROLLUP_BEGIN,
                this.Handle_PROGRESSIVE_WIN_ROLLUP_BEGIN);
            GE2GameManager.GetInstance().Events.RegisterEvent(GameEngine2.GameEvents.CoreEvents.PROGRESSIVE_WIN_ROLLUP_END,
                this.Handle_PROGRESSIVE_WIN_ROLLUP_END);
            GE2GameManager.GetInstance().Events.RegisterEvent(GameEngine2.GameEvents.CoreEvents.PROGRESSIVE_HIDE_WIN_CELEBRATION,
                this.Handle_PROGRESSIVE_HIDE_WIN_CELEBRATION);
        }

        public void OnDestroy()
        {
            // Handlers are unregistered only while the application is not quitting.
            if (!GE2GameManager.isApplicationQuitting)
                GE2GameManager.GetInstance().Events.UnRegisterAll(this);

            // Cleanup runs only if the progressive stayed enabled; clearing
            // ProgressiveContainerCreated makes the next LoadAssets create a new container instead
            // of reusing one.
            if (progressiveController != null)
            {
                progressiveController.Cleanup();

                GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<bool>("ProgressiveContainerCreated", false);
            }
        }

        /// <summary>
        /// Returns the first game list entry whose GameName compares equal to the current game and
        /// whose ProgressiveName is non-null, or else the game's EndpointKey. The result is the key
        /// used for controller setup, data lookup and the bundle path.
        /// </summary>
        protected string GetProgressiveName()
        {
            string game = GE2GameManager.GetInstance().GameName;

            GameListController gameListController = DorveRo.CacheDataManager.Singleton<CachedDataManager, CachedDataManager>.Instance.GetController<GameListController>() as GameListController;
            if (gameListController != null)
            {
                foreach (GameListEntry val in gameListController.GameList.List)
                {
                    if (val.GameName.CompareTo(game) == 0 && val.ProgressiveName != null)
                    {
                        return val.ProgressiveName;
                    }
                }
            }

            return GE2GameManager.GetInstance().GameModel.GameConfiguration.GameData.EndpointKey;
        }

        /// <summary>
        /// Picks the progressive state set when the progressive is qualified, and the plain set
        /// otherwise.
        /// </summary>
        protected void UpdateSpinButtonStatesDictionary()
        {
            this.SpinButtonStrategy.SpinButtonStatesDictionary = ProgressiveIsQualified()
                ? this.ProgressiveSpinButtonStatesDictionary
                : this.NonProgressiveSpinButtonStatesDictionary;

            // On a switch, re-applying the current state's name makes the spin button look that
            // name up again in the newly chosen set.
            if (this.lastSpinButtonStatesDictionary != this.SpinButtonStrategy.SpinButtonStatesDictionary)
            {
                this.lastSpinButtonStatesDictionary = this.SpinButtonStrategy.SpinButtonStatesDictionary;

                string[] buttonState = new string[1];
                buttonState[0] = this.SpinButtonStrategy.CurrentSpinButtonState.StateName;
                this.SpinButtonStrategy.SetSpinButtonState(buttonState);
            }
        }

        /// <summary>
        /// Null or empty names are ignored; otherwise a SOUND_EVENT is dispatched for the sound
        /// system to play the effect.
        /// </summary>
        protected virtual void PlaySoundEffect(string soundName)
        {
            if (soundName != null && soundName.Length > 0)
            {
                SoundEventData eventData = new SoundEventData();
                eventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
                eventData.SoundName = soundName;

                GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, eventData);
            }
        }

        /// <summary>
        /// Mirrors PlaySoundEffect but dispatches a stop request, used to end the rollup loop.
        /// </summary>
        protected virtual void StopSoundEffect(string soundName)
        {
            if (soundName != null && soundName.Length > 0)
            {
                SoundEventData eventData = new SoundEventData();
                eventData.Handler = SoundEventData.SoundEventHandler.StopSoundEffect;
                eventData.SoundName = soundName;

                GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, eventData);
            }
        }

        protected void Handle_PROGRESSIVE_COLLECT_PRESSED(object eventData)
        {
            // Records the press only while the progressive is enabled; ProcessSpinEnd polls this
            // flag.
            if (progressiveController != null)
                this.progressiveCollectButtonPressed = true;
        }

        protected void Handle_PROGRESSIVE_WIN_CELEBRATION_HIDDEN(object eventData)
        {
            if (progressiveController != null)
            {
                // When the celebration closes without a collect press, the collect sound is played
                // here instead.
                if (!this.progressiveCollectButtonPressed)
                    PlaySoundEffect(this.SFXCollectButton);

                // Releases the waits in WaitForProgressiveComplete and
                // ShowProgressiveWinCelebration.
                this.progressiveWinCelebrationComplete = true;
            }
        }

        protected void Handle_PROGRESSIVE_WIN_ROLLUP_BEGIN(object data)
        {
            PlaySoundEffect(this.SFXRollup);
        }

        protected void Handle_PROGRESSIVE_WIN_ROLLUP_END(object data)
        {
            StopSoundEffect(this.SFXRollup);
        }

        protected void Handle_PROGRESSIVE_HIDE_WIN_CELEBRATION(object data)
        {
            PlaySoundEffect(this.SFXHideWinCelebration);
        }

        /// <summary>
        /// An int payload updates the controller's bet level; any other payload skips that step but
        /// still refreshes the spin button state set.
        /// </summary>
        protected void Handle_CHANGE_WAGER_COMPLETE(object eventData)
        {
            if (this.progressiveController != null && progressiveController != null)
            {
                int wagerIndex = -1;

                // eventData is Bet index for Regular
                if (eventData.GetType() == typeof(int))
                {
                    wagerIndex = (int)eventData;

                    // If we're entering a free spin, FreeSpin cost is always based on the MAX wager
                    if (GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<int>("FreeSpinsTotal", 0) == 0)
                    {
                        bool isBetMax = WagerController.GetHighestAchievedValidIndex() == wagerIndex;
                        progressiveController.setCurrentBetLevel(wagerIndex, isBetMax);
                    }
                }

                this.UpdateSpinButtonStatesDictionary();
            }

        }

        protected void Handle_HIDDEN_UI_CONTROLS(object eventData)
        {
            if (this.progressiveController != null)
                progressiveController.hideProgressiveContainerElements();
        }

        protected void Handle_LEAVE_GAME(object eventData)
        {
            // Hiding is started as a coroutine on this object, so the object must still be active
            // for it to run.
            if (this.progressiveController != null)
                StartCoroutine(this.HideContainer());
        }

        /// <summary>
        /// Runs only while Init has left the controller set. It can disable the progressive at
        /// three points: when no jackpot level loads, when no data element exists, or when the
        /// container cannot be created.
        /// </summary>
        public override IEnumerator LoadAssets()
        {
            if (progressiveController == null)
                yield break;

            bool shouldContinue = true;
            string basePathKey = GetProgressiveName();
            // The view must be prepared before the data element for this progressive name is read
            // on the next line.
            yield return StartCoroutine(progressiveController.PrepareProgressiveForView(null));

            DorveRo.MyVegas.Mobile.Meta.Progressive.ProgressiveDataElement progressiveDataElement
                = progressiveController.GetProgressiveDataElement(basePathKey);
            bool isSingle = progressiveDataElement.TypeOfProgressive == DorveRo.MyVegas.Mobile.Meta.Progressive.ProgressiveType.SingleJackpot; ;
            ProgressiveGameData data = null;
            // For a single-jackpot progressive, game data comes from a bundle whose path uses the
            // lowercased key; a key of Foo gives _menus/_progressive/foo.
            if (data == null && isSingle)
            {
                Coroutine<ProgressiveSingleJackpotGameData> gameCor =
                AssetBundleManager.GetAssetFromBundle<ProgressiveSingleJackpotGameData>(
                        "_menus/_progressive/" + basePathKey.ToLower(),
                        "progressivegamedata", true, true, false, true);
                yield return gameCor.coroutine;

                data = gameCor.Value;
            }

            // Data without a jackpot level is loaded through the meta progressive controller, and
            // if the level is still missing the progressive is disabled.
            if (data != null && data.getJackpotLevel() == null)
            {
                if (isSingle)
                {
                    yield return StartCoroutine(MetaControllers.GetInstance().ProgressiveController
                        .LoadProgressiveData(((ProgressiveSingleJackpotGameData)data), basePathKey));
                }

                if (((data.getJackpotLevel()) == null))
                {
                    progressiveController = null;
                    shouldContinue = false;
                }
            }

            // Any progressive lookup also needs the meta controller to return a data element for
            // an empty key; without one the progressive is disabled.
            DorveRo.MyVegas.Mobile.Meta.Progressive.ProgressiveDataElement dataElement
                = MetaControllers.GetInstance().ProgressiveController.GetProgressiveDataElement(string.Empty);
            if (dataElement == null)
            {
                progressiveController = null;
                shouldContinue = false;
            }

            if (shouldContinue)
            {

                GE2GameManager.GetInstance().Events.RegisterEvent(GameEngine2.GameEvents.CoreEvents.CHANGE_WAGER_COMPLETE,
                    this.Handle_CHANGE_WAGER_COMPLETE);

                GE2GameManager.GetInstance().Events.RegisterEvent(GameEngine2.GameEvents.CoreEvents.HIDDEN_UI_CONTROLS,
                    this.Handle_HIDDEN_UI_CONTROLS);

                GE2GameManager.GetInstance().Events.RegisterEvent(GameEngine2.GameEvents.CoreEvents.LEAVE_GAME,
                    this.Handle_LEAVE_GAME);

                GE2GameManager.GetInstance().Events.RegisterEvent(GameEngine2.GameEvents.CoreEvents.PROGRESSIVE_COLLECT_PRESSED,
                    this.Handle_PROGRESSIVE_COLLECT_PRESSED);
                GE2GameManager.GetInstance().Events.RegisterEvent(GameEngine2.GameEvents.CoreEvents.PROGRESSIVE_WIN_CELEBRATION_HIDDEN,
                    this.Handle_PROGRESSIVE_WIN_CELEBRATION_HIDDEN);

                GE2GameManager.GetInstance().Events.RegisterEvent(GameEngine2.GameEvents.CoreEvents.PROGRESSIVE_WIN_ROLLUP_BEGIN,
                    this.Handle_PROGRESSIVE_WIN_ROLLUP_BEGIN);
                GE2GameManager.GetInstance().Events.RegisterEvent(GameEngine2.GameEvents.CoreEvents.PROGRESSIVE_WIN_ROLLUP_END,
                    this.Handle_PROGRESSIVE_WIN_ROLLUP_END);
                GE2GameManager.GetInstance().Events.RegisterEvent(GameEngine2.GameEvents.CoreEvents.PROGRESSIVE_HIDE_WIN_CELEBRATION,
                    this.Handle_PROGRESSIVE_HIDE_WIN_CELEBRATION);

                // Each progressive state with an empty, non-null effect path takes the current
                // level's effect path and color, is indexed by name and is initialised against the
                // spin strategy. Dictionary.Add throws if two states share a name.
                foreach (ASpinButtonState state in this.ProgressiveSpinButtonStates)
                {
                    if (state.PersistentEffectPathName != null && state.PersistentEffectPathName == string.Empty)
                    {
                        state.PersistentEffectPathName = progressiveController.currentProgressiveLevelData.SpinButtonEffectPath;
                    }

                    state.ButtonColor = progressiveController.currentProgressiveLevelData.SpinButtonColor;

                    string stateName = state.StateName;
                    this.ProgressiveSpinButtonStatesDictionary.Add(stateName, state);

                    state.Init(this.SpinButtonStrategy);
                }

                // Base states whose names have no progressive override fill in the rest of the
                // progressive set.
                foreach (ASpinButtonState state in this.SpinButtonStrategy.SpinButtonStates)
                {
                    string stateName = state.StateName;
                    if (!this.ProgressiveSpinButtonStatesDictionary.ContainsKey(stateName))
                    {
                        this.ProgressiveSpinButtonStatesDictionary.Add(stateName, state);
                    }
                }

                // Taken before any swap, so this is the strategy's own original set.
                this.NonProgressiveSpinButtonStatesDictionary = this.SpinButtonStrategy.SpinButtonStatesDictionary;

                // The writable model keeps the container across game loads: the first load creates
                // it and records its position, and later loads restore that position.
                bool progressiveContainerCreated = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<bool>("ProgressiveContainerCreated", false);
                Vector3 initialProgressiveContainerPosition;
                if (!progressiveContainerCreated)
                {
                    yield return StartCoroutine(progressiveController.CreateProgressiveContainer(GameObjectUtilities.ViewAnchor, basePathKey, true));

                    if (progressiveController.getProgressiveContainer() != null)
                    {
                        initialProgressiveContainerPosition = progressiveController.getProgressiveContainer().transform.localPosition;
                        GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<bool>("ProgressiveContainerCreated", true);
                        GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<Vector3>("InitialProgressiveContainerPosition", initialProgressiveContainerPosition);
                    }
                    else
                    {
                        // Disables the progressive when container creation yields nothing, though
                        // the handlers registered above stay registered.
                        progressiveController = null;
                    }
                }
                else
                {
                    initialProgressiveContainerPosition
                        = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<Vector3>("InitialProgressiveContainerPosition", default(Vector3));

                    DorveRo.MyVegas.Mobile.Meta.Progressive.ProgressiveContainerController ourContainerController =
                        (DorveRo.MyVegas.Mobile.Meta.Progressive.ProgressiveContainerController)
                        progressiveController.getProgressiveContainer();

                    if (ourContainerController != null)
                    {
                        ourContainerController.transform.localPosition = initialProgressiveContainerPosition;
                    }
                }
            }
        }

        /// <summary>
        /// Polls every frame until the container exists, then gives its slots controller the spin
        /// button and the bet-up button when that component is present.
        /// </summary>
        public override IEnumerator WaitAssetsLoad()
        {
            if (progressiveController == null || progressiveInitialized)
                yield break;

            while (progressiveController.getProgressiveContainer() == null)
                yield return null;

            GameObject progressiveContainerGameObject = progressiveController.getProgressiveContainerGameObject();
            if (progressiveContainerGameObject.GetComponent<DorveRo.MyVegas.Mobile.Slots.Meta.Progressive.SlotsProgressiveContainerController>() != null)
            {
                SpinButton spinButton = null;
                if (this.SpinButtonStrategy != null && this.SpinButtonStrategy.SpinButtonObject != null)
                {
                    spinButton = this.SpinButtonStrategy.SpinButtonObject.GetComponent<SpinButton>();
                }

                yield return StartCoroutine(progressiveContainerGameObject.GetComponent<DorveRo.MyVegas.Mobile.Slots.Meta.Progressive.SlotsProgressiveContainerController>()
                    .setGameAssets(null, spinButton, this.BetUpButtonObject));
            }

            // A special wager change is dispatched once the container has its assets.
            GE2GameManager.GetInstance().Events.DispatchEvent(GameEngine2.GameEvents.CoreEvents.CHANGE_WAGER, WagerController.eWagerType.eSPECIAL);

            progressiveInitialized = true;

            yield return null;
        }

        public override IEnumerator ShowUIControls()
        {
            // Because && short-circuits, consumeFirstEntry runs whenever a controller exists, even
            // when IsProgressivePlayable then returns false.
            if (progressiveController != null && progressiveController.consumeFirstEntry() && progressiveController.IsProgressivePlayable())
            {
                GE2GameManager.GetInstance().Events.DispatchEvent(GameEngine2.GameEvents.CoreEvents.CHANGE_WAGER, WagerController.eWagerType.eSPECIAL);
                GE2GameManager.GetInstance().Events.DispatchEvent(GameEngine2.GameEvents.CoreEvents.SHOW_UI_CONTROLS, null);

                yield return null;
            }
        }

        public override IEnumerator ShowContainer()
        {
            if (progressiveController != null)
                progressiveController.showProgressiveContainer();

            yield return null;
        }

        public override IEnumerator HideContainer()
        {

            if (progressiveController != null)
                progressiveController.hideProgressiveContainer();

            yield return null;
        }

        /// <summary>
        /// The controller builds the symbol and returns it through its callback; then the named
        /// layer, the numeric layer and the z depth are applied before the result goes to the
        /// caller.
        /// </summary>
        public override IEnumerator coCreateSymbol(GameObject slotSymbolObject, Action<GameObject> callback = null)
        {
            GameObject progressiveSymbolObject = null;
            if (progressiveController != null)
                yield return StartCoroutine(progressiveController.coCreateSymbol(slotSymbolObject, (GameObject symbol) =>
                {
                    progressiveSymbolObject = symbol;
                }));

            // The numeric layer, if non-zero, is applied second and so overrides the named one.
            if (ProgressiveSymbolLayerName != string.Empty)
            {
                CommonConfig.LayerIndexEnum layerIndexEnum = (CommonConfig.LayerIndexEnum)System.Enum.Parse(typeof(CommonConfig.LayerIndexEnum), ProgressiveSymbolLayerName);

                CameraUtils.SetLayerRecursively(progressiveSymbolObject, (int)layerIndexEnum);
            }
            if (ProgressiveSymbolLayerIndex != 0)
                GameObjectUtils.SetLayerRecursively(progressiveSymbolObject, ProgressiveSymbolLayerIndex);
            
            Vector3 offset = new Vector3(0, 0, ProgressiveSymbolZDepth);
            progressiveSymbolObject.transform.localPosition = offset;

            if (callback != null)
                callback(progressiveSymbolObject);
        }

        public override bool GetProgressiveActiveOnGame()
        {
            bool progressiveActiveOnGame = false;

            if (progressiveController != null)
                progressiveActiveOnGame = progressiveController.getProgressiveActiveOnGame();

            return progressiveActiveOnGame;
        }

        public override bool ProgressiveIsQualified()
        {
            bool progressiveIsQualified = false;

            if (this.progressiveController != null)
                progressiveIsQualified = progressiveController.progressiveIsQualified();

            return progressiveIsQualified;
        }

        /// <summary>
        /// A reel or row index of -1 asks for a random pick on a reel where the progressive is
        /// active; any other pair asks the controller whether that exact cell shows a progressive
        /// symbol.
        /// </summary>
        public override bool ShouldShowSymbolAtIndex(int reelIndex, int rowIndex)
        {
            bool show = false;

            if (this.progressiveController == null || !ProgressiveIsQualified())
                return false;

            if ((reelIndex == -1) || (rowIndex == -1))
            {
                if (progressiveController.getIsProgressiveActiveOnReel(reelIndex))
                {
                    // Range(1, 25) returns 1..24, so with the default odds only 1 in 24 calls show
                    // a symbol.
                    int randNum = UnityEngine.Random.Range(1, this.reelSpinProgressiveSymbolOdds);
                    show = (randNum == 1);
                }
            }
            else
            {
                show = progressiveController.shouldShowSymbolAtIndex(reelIndex, rowIndex);
            }
            

            return show;
        }

        public override void ShowSymbolEffect(GameObject progressiveSymbolObject, int reelIndex)
        {
            if (progressiveController != null)
                progressiveController.ShowSymbolEffect(progressiveSymbolObject, reelIndex);
        }

        public override IEnumerator SetSpinStarted()
        {
            if (this.progressiveController != null)
                this.progressiveController.setSpinStarted();

            yield return null;
        }

        /// <summary>
        /// Both flags are reset before processSpinEnd, so the waits below and in
        /// WaitForProgressiveComplete see only this spin's events.
        /// </summary>
        public override IEnumerator ProcessSpinEnd()
        {
            if (this.progressiveController == null)
                yield break;

            this.progressiveCollectButtonPressed = false;
            this.progressiveWinCelebrationComplete = false;

            progressiveController.processSpinEnd();

            // If we won a progressive stop auto play and require a collect button press before we continue
            if (ProgressiveWonOnSpin())
            {
                // A progressive win ends auto play by zeroing the remaining auto spins.
                GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<int>("AutoSpinsRemaining", 0);

                // Wait for the player to press the collect button; this is handled in the state machine
                while (!this.progressiveCollectButtonPressed)
                    yield return null;
            }

            yield return null;
        }

        /// <summary>
        /// After a win, this waits until the celebration-hidden event sets the completion flag.
        /// </summary>
        public override IEnumerator WaitForProgressiveComplete()
        {
            if (this.progressiveController == null)
                yield break;

            if (ProgressiveWonOnSpin())
            {
                while (!this.progressiveWinCelebrationComplete)
                    yield return null;
            }

            yield return null;
        }

        /// <summary>
        /// Clears the completion flag, loads the celebration prefab from the main bundle and shows
        /// it with the win amount and level from the writable model (both default to 0). It then
        /// waits until the hidden event completes the celebration.
        /// </summary>
        public override IEnumerator ShowProgressiveWinCelebration()
        {
            this.progressiveWinCelebrationComplete = false;

            // The path comes from the shared slots progressive controller's current level, not
            // from the field, and there is no null check here.
            string prefabPath = SlotsMetaControllers.GetInstance().SlotsProgressiveController.currentProgressiveLevelData.WinCelebrationPath;

            DorveRo.MyVegas.Mobile.Meta.Progressive.ProgressiveWinCelebration WinCelebrationInst;
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
                "main", prefabPath, (prefab) =>
                {
                    // Marks the next win to be claimed before the celebration is created.
                    progressiveController.claimNextWin = true;
                    WinCelebrationInst = Instantiate(prefab).GetComponent<DorveRo.MyVegas.Mobile.Meta.Progressive.ProgressiveWinCelebration>();
                    // The celebration is parented under WinCelebrationRoot when set, and otherwise
                    // under this object's parent, then placed at that parent's origin.
                    if (this.WinCelebrationRoot != null)
                        WinCelebrationInst.transform.parent = this.WinCelebrationRoot.transform;
                    else
                        WinCelebrationInst.transform.parent = transform.parent;

                    WinCelebrationInst.transform.localPosition = new Vector3(0, 0, 0);
                    WinCelebrationInst.gameObject.SetActive(true);

                    WinCelebrationInst.initilize();

                    long progressiveWinAmount = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<long>("ProgressiveWinAmount", 0);
                    int levelId = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<int>("ProgressiveWinLevel", 0);;

                    WinCelebrationInst.showWinCelebration(progressiveWinAmount, levelId);

                }, false, false, false, true);


            // Wait for the player to close the win celebration; this is handled in the state machine
            while (!this.progressiveWinCelebrationComplete)
                yield return null;
        }

        /// <summary>
        /// Reports false when the progressive is disabled; otherwise the controller decides from
        /// the last processed spin.
        /// </summary>
        public override bool ProgressiveWonOnSpin()
        {
            // Did we win any progressive jackpots?
            if (this.progressiveController != null)
            {
                return this.progressiveController.progressiveWonOnSpin();
            }
            return false;
        }

        public override void ShowAllSymbolEffects()
        {
            if (this.progressiveController != null)
                this.progressiveController.ShowAllSymbolEffects();
        }

        /// <summary>
        /// Zeroes the remaining auto spins whether or not a progressive is active.
        /// </summary>
        public override IEnumerator ResetAutoSpins()
        {
            GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<int>("AutoSpinsRemaining", 0);
            yield return null;
        }

    }
}
