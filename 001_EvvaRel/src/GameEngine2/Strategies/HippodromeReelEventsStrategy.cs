namespace GameEngine2.Strategies {
    using System.Collections;
    using System.Collections.Generic;
    using GameEngine2;
    using static GameEngine2.GameEvents;
    using GameEngine2.ModelStrategies;
    using UnityEngine;

    /// <summary>
    /// Reel Events strategy.
    /// When a reel stops, checks for symbols that trigger an animation and plays it.
    /// There is no need to modify this class for use, the Config can set the various values when needed.
    /// </summary>
    internal class GooseReelEventsStrategy : AViewStrategy {
        protected List<string> symbolNames = new List<string>();
        public GooseReelEventsStrategy() {
        }

        public virtual List<string> SymbolNames {
            get {
                return symbolNames;
            }
            set {
                symbolNames = value;
            }
        }

        /// <summary>
        /// The animation control strategy to use to play the animation
        /// </summary>
        public AAnimationControllerStrategy AnimationControllerStrategy {
            get;
            set;
        }

        /// <summary>
        /// The animation name to play.
        /// </summary>
        public string AnimationName {
            get;
            set;
        }

        /// <summary>
        /// Perform initialization for this Strategy
        /// </summary>
        public void Init() {
            // Unregistering first keeps a repeated Init from registering the handler twice and
            // playing the animation twice per stop.
            GE2GameManager.GetInstance().Events.UnRegisterAll(this);
            GE2GameManager.GetInstance().Events.RegisterEvent(CoreEvents.REEL_STOPPED, Handle_REEL_STOPPED);
        }

        /// <summary>
        /// Unregister for events
        /// </summary>
        public void OnDestroy() {
            // During application quit the game manager is skipped, since reaching it then could
            // touch objects already being torn down.
            if (!GE2GameManager.isApplicationQuitting) {
                GE2GameManager.GetInstance().Events.UnRegisterAll(this);
            }
        }

        /// <summary>
        /// General handling for the Reel Stopped event.
        /// </summary>
        /// <param name="eventData">Event data typically contains the ASlotReelStrategy.</param>
        protected void Handle_REEL_STOPPED(object eventData) {
            // Events whose data is not a reel are ignored.
            ASlotReelStrategy reel = eventData as ASlotReelStrategy;
            if (reel == null) {
                return;
            }
            //check for symbols that trigger special animations
            CheckReelForSymbols(reel);
        }

        /// <summary>
        /// If a symbol in the current reel outcome is one of the configured symbols, start the animation.
        /// </summary>
        /// <param name="slotReel">Reel data.</param>
        public virtual void CheckReelForSymbols(ASlotReelStrategy slotReel) {
            // Only the outcome rows are scanned: they start after the BeforeOutcomeSymbolsCount
            // leading symbols and span ReelBySymbolIndex.Length entries. With 1 leading symbol and
            // 3 outcome rows, indices 1 to 3 are checked.
            for (int i = slotReel.BeforeOutcomeSymbolsCount; i < slotReel.BeforeOutcomeSymbolsCount + slotReel.ReelBySymbolIndex.Length; i++) {
                // Indices past the end of the symbol list are skipped, so a short list does not
                // throw.
                if (i < slotReel.SlotSymbolStrategies.Count){
                    ASlotSymbolStrategy slotSymbol = slotReel.SlotSymbolStrategies[i];
                    if (SymbolNames.Contains(slotSymbol.CurrentSymbolName))
                    {
                        if (AnimationControllerStrategy != null)
                        {
                            base.StartCoroutine(AnimationControllerStrategy.Play(new string[] { AnimationName }));
                        }
                        // The loop stops at the first match, so the animation plays at most once
                        // per reel stop even when several configured symbols land.
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Symbol effects for configuring, animating, layering and showing win text on symbols.
    /// </summary>
    public class GooseSymbolEffectStrategy : AGooseSymbolEffectStrategy {
        public GooseSymbolEffectStrategy() {
        }


        public AReelSetStrategy ReelSet {
            get;
            set;
        }

        /// <summary>
        /// Perform startup tasks for this Strategy, disables winning sprite if enabled for all symbols at the beginning.
        /// Intended to be flexible enough to allow inheriting classes some discretion in how initialization is performed.
        /// </summary>
        protected virtual void DoStart() {

            if (ReelSet != null) {
                foreach (ASlotReelStrategy reel in ReelSet.SlotReelStrategies) {
                    foreach (ASlotSymbolStrategy slot in reel.SlotSymbolStrategies) {
                        foreach (GameObject symbolObject in slot.SymbolDictionary.Values) {
                            for (int i = 0; i < symbolObject.transform.childCount; i++) {
                                GameObject child = symbolObject.transform.GetChild(i).gameObject;
                                // Only direct children named exactly "WinText" are affected;
                                // deeper descendants are not searched.
                                if (child != null && child.name == "WinText") {
                                    child.SetActive(false);
                                }
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Start up behavior begins here.
        /// </summary>
        private void Start() {
            DoStart();
        }
        /// <summary>
        /// Gets the configuration parameters from the json file.
        /// </summary>
        /// <param name="stringParams"></param>
        /// <param name="symbolName"></param>
        protected virtual void GetConfigurationParameters(string[] stringParams, out string symbolName) {
            // Each parameter reader returns empty strings or false for missing entries, so a short
            // or null parameter array never throws here.
            symbolName = string.Empty;
            if (stringParams != null && stringParams.Length > 0) {
                symbolName = stringParams[0];
            }
        }

        /// <summary>
        /// Gets the configuration parameters from the json file. 
        /// Plays the animation of the provided symbol name
        /// </summary>
        /// <param name="stringParams"></param>
        /// <param name="symbolName"></param>
        /// <param name="animationName"></param>
        protected virtual void GetPlayAnimationParameters(string[] stringParams, out string symbolName, out string animationName) {
            symbolName = string.Empty;
            animationName = string.Empty;
            if (stringParams != null && stringParams.Length > 0) {
                symbolName = stringParams[0];
            }
            if (stringParams != null && stringParams.Length > 1) {
                animationName = stringParams[1];
            }
        }

        /// <summary>
        /// Gets the configuration parameters from the json file. 
        /// Moves the provided symbol name to the desired layer
        /// </summary>
        /// <param name="stringParams"></param>
        /// <param name="symbolName"></param>
        /// <param name="layerName"></param>
        protected virtual void GetLayerParameters(string[] stringParams, out string symbolName, out string layerName) {
            symbolName = string.Empty;
            layerName = string.Empty;
            if (stringParams != null) {
                if (stringParams.Length > 0) {
                    symbolName = stringParams[0];
                }
                if (stringParams.Length > 1) {
                    layerName = stringParams[1];
                }
            }
        }

        /// <summary>
        /// Gets the configuration parameters from the json file. 
        /// If false, will not display the WinText for the symbol.
        /// </summary>
        /// <param name="stringParams"></param>
        /// <param name="symbolName"></param>
        /// <param name="symbolActive"></param>
        protected virtual void GetWinTextParameters(string[] stringParams, out string symbolName, out bool symbolActive) {
            symbolName = string.Empty;
            symbolActive = false;
            if (stringParams != null) {
                if (stringParams.Length > 0) {
                    symbolName = stringParams[0];
                }
                if (stringParams.Length > 1) {
                    // Only the text "true", in any case, turns win text on; any other value,
                    // including a missing one, hides it.
                    symbolActive = stringParams[1].ToLower() == "true" ? true : false;
                }
            }
        }


        /// <summary>
        /// Sets the WinText of all symbols to the egg value
        /// </summary>
        /// <return>Co-Routine enumerator</return>
        protected virtual IEnumerator ConfigureSymbols(string symbolName) {
            if (ReelSet != null) {
                // With no egg value model the loops still run but no text is changed.
                EggValueModelStrategy eggValue = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<EggValueModelStrategy>(string.Empty, string.Empty, true);
                foreach (ASlotReelStrategy reel in ReelSet.SlotReelStrategies) {
                    foreach (ASlotSymbolStrategy symbol in reel.SlotSymbolStrategies) {
                        foreach (GameObject symbolObject in symbol.SymbolDictionary.Values) {
                            for (int i = 0; i < symbolObject.transform.childCount; i++) {
                                GameObject child = symbolObject.transform.GetChild(i).gameObject;
                                // Every symbol image receives the same formatted egg value; the
                                // symbolName argument does not filter which symbols are changed.
                                if (child != null && child.name == "WinText" && eggValue != null && child.GetComponent<tk2dTextMesh>()) {
                                    // The value is formatted in the SHORT_TWO_ZEROS style with 2
                                    // as the last argument, the same for every symbol.
                                    string eggValueString = NumberFormatter.FormatNumber(eggValue.SymbolAward.Value, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2);
                                    tk2dTextMeshUtils.SetText(child.GetComponent<tk2dTextMesh>(), eggValueString);
                                }
                            }
                        }
                    }
                }
            }
            yield return null;
        }

        /// <summary>
        /// Plays an animation of the provided symbol name.
        /// </summary>
        /// <param name="symbolName">Name of symbol to play animation on</param>
        /// <param name="animationName">Animation to play</param>
        /// <returns>Co-Routine enumerator</returns>
        protected virtual IEnumerator PlayAnimation(string symbolName, string animationName) {
            if (ReelSet != null) {
                foreach (ASlotReelStrategy reel in ReelSet.SlotReelStrategies) {
                    foreach (ASlotSymbolStrategy symbol in reel.SlotSymbolStrategies) {
                        // Only symbols with a row index of 0 or more whose current image is active
                        // are animated, so hidden and off-screen buffer symbols are left alone.
                        if (symbol.RowIndex > -1 && symbolName == symbol.CurrentSymbolName && symbol.SymbolDictionary[symbol.CurrentSymbolName].activeSelf) {
                            Animator symbolAnimator = symbol.SymbolDictionary[symbol.CurrentSymbolName].GetComponent<Animator>();
                            if (symbolAnimator != null) {
                                symbolAnimator.Play(animationName);
                            }
                        }
                    }
                }
            }
            yield return null;
        }

        /// <summary>
        /// Changes the layer of all symbols of the provided symbol name
        /// </summary>
        /// <param name="symbolName">Name of symbol to be updated</param>
        /// <param name="layerId">Layer id to set the symbol</param>
        /// <returns>Co-Routine Enumerator</returns>
        protected virtual IEnumerator SetSymbolLayer(string symbolName, int layerId) {
            if (ReelSet != null) {
                foreach (ASlotReelStrategy reel in ReelSet.SlotReelStrategies) {
                    foreach (ASlotSymbolStrategy symbol in reel.SlotSymbolStrategies) {
                        // The symbol and its direct children move layer together so the text stays
                        // drawn with its symbol.
                        if (symbol.RowIndex > -1 && symbolName == symbol.CurrentSymbolName && symbol.SymbolDictionary[symbol.CurrentSymbolName].activeSelf) {
                            symbol.SymbolDictionary[symbol.CurrentSymbolName].layer = layerId;
                            for (int i = 0; i < symbol.SymbolDictionary[symbol.CurrentSymbolName].transform.childCount; i++) {
                                GameObject child = symbol.SymbolDictionary[symbol.CurrentSymbolName].transform.GetChild(i).gameObject;
                                if (child != null) {
                                    child.layer = layerId;
                                }
                            }
                        }
                    }
                }
            }
            yield return null;
        }

        /// <summary>
        /// Enables or disables all text displayed on visible symbols of the provided symbol type.
        /// </summary>
        /// <param name="symbolName">Symbol name to display or hide all win text.</param>
        /// <param name="symbolActive">Symbol set symbols win text to be active.</param>
        /// <returns>Co-Routine Enumerator</returns>
        protected virtual IEnumerator ShowActiveWinText(string symbolName, bool symbolActive) {
            if (ReelSet != null) {
                foreach (ASlotReelStrategy reel in ReelSet.SlotReelStrategies) {
                    foreach (ASlotSymbolStrategy symbol in reel.SlotSymbolStrategies) {
                        if (symbol.RowIndex > -1 && symbolName == symbol.CurrentSymbolName && symbol.SymbolDictionary[symbol.CurrentSymbolName].activeSelf) {
                            for (int i = 0; i < symbol.SymbolDictionary[symbol.CurrentSymbolName].transform.childCount; i++) {
                                GameObject child = symbol.SymbolDictionary[symbol.CurrentSymbolName].transform.GetChild(i).gameObject;
                                if (child != null && child.name == "WinText") {
                                    child.SetActive(symbolActive);
                                }
                            }
                        }
                    }
                }
            }
            yield return null;
        }

        /// <summary>
        /// Enables or disables all text displayed on all symbols.
        /// </summary>
        /// <param name="symbolName">Symbol name to display or hide all win text.</param>
        /// <param name="symbolActive">Symbol set symbols win text to be active.</param>
        /// <returns>Co-Routine Enumerator</returns>
        protected virtual IEnumerator ShowAllWinText(string symbolName, bool symbolActive) {
            if (ReelSet != null) {
                foreach (ASlotReelStrategy reel in ReelSet.SlotReelStrategies) {
                    foreach (ASlotSymbolStrategy symbol in reel.SlotSymbolStrategies) {
                        foreach (GameObject symbolObject in symbol.SymbolDictionary.Values) {
                            // Unlike ShowActiveWinText, this walks every image of every symbol,
                            // visible or not, and symbolName is not used to filter.
                            for (int i = 0; i < symbolObject.transform.childCount; i++) {
                                GameObject child = symbolObject.transform.GetChild(i).gameObject;
                                if (child != null && child.name == "WinText") {
                                    child.SetActive(symbolActive);
                                }
                            }
                        }
                    }
                }
            }
            yield return null;
        }

        /// <summary>
        /// Perform the operation of configuring the eggs.
        /// </summary>
        /// <param name="stringParams">Action param array.</param>
        public override IEnumerator ConfigureSymbols(string[] stringParams) {
            string symbolName = string.Empty;
            GetConfigurationParameters(stringParams, out symbolName);

            yield return base.StartCoroutine(ConfigureSymbols(symbolName));
        }

        /// <summary>
        /// Perform the operation of playing the animation.
        /// </summary>
        /// <param name="stringParams">Action param array.</param>
        public override IEnumerator PlayAnimation(string[] stringParams) {
            string symbolName = string.Empty;
            string animationName = string.Empty;
            GetPlayAnimationParameters(stringParams, out symbolName, out animationName);
            yield return base.StartCoroutine(PlayAnimation(symbolName, animationName));
        }

        /// <summary>
        /// Perform the operation of changing the layer of the provided symbol.
        /// </summary>
        /// <param name="stringParams">Action param array.</param>
        public override IEnumerator SetSymbolLayer(string[] stringParams) {
            string symbolName = string.Empty;
            string layerName = string.Empty;
            GetLayerParameters(stringParams, out symbolName, out layerName);
            // LayerMask.NameToLayer returns -1 for an unknown or empty layer name, and that value
            // is passed on unchanged.
            yield return base.StartCoroutine(SetSymbolLayer(symbolName, LayerMask.NameToLayer(layerName)));
        }

        /// <summary>
        /// Perform the operation of showing/hiding win text on visible symbols
        /// </summary>
        /// <param name="stringParams">Action param array.</param>
        public override IEnumerator ShowActiveWinText(string[] stringParams) {
            string symbolName = string.Empty;
            bool symbolActive = false;
            GetWinTextParameters(stringParams, out symbolName, out symbolActive);
            yield return base.StartCoroutine(ShowActiveWinText(symbolName, symbolActive));
        }

        /// <summary>
        /// Perform the operation of showing/hiding win text on all symbols
        /// </summary>
        /// <param name="stringParams">Action param array.</param>
        public override IEnumerator ShowAllWinText(string[] stringParams) {
            string symbolName = string.Empty;
            bool symbolActive = false;
            GetWinTextParameters(stringParams, out symbolName, out symbolActive);
            yield return base.StartCoroutine(ShowAllWinText(symbolName, symbolActive));
        }
    }
}
