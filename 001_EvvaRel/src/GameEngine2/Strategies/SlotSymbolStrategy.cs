/*
 * Drives one slot position on the reels. Init takes the child object for each known symbol name,
 * hides it, and records it in SymbolDictionary. DisplaySymbol later hides the previous symbol,
 * activates the new one and runs overlay hooks around the switch. Sub-strategies from the
 * configuration are initialised once and then called for overlays, name remapping, highlights and
 * clean-up. Sub-strategies whose GameObject name appears in IgnoredSubStrategyNames are skipped
 * for overlay showing, name remapping and highlight showing, but still take part in hiding and
 * clean-up. Fade animates the alpha of whichever symbol is current.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;

using static GameEngine2.GameEvents;

namespace GameEngine2.Strategies
{
    public class SlotSymbolStrategy : ASlotSymbolStrategy
    {
        /// <summary>
        /// -1 means no symbol is shown. The name overload of DisplaySymbol can also set -1 when the
        /// name is not in SymbolNames.
        /// </summary>
        protected int currentSymbolIndex = -1;
        protected AViewStrategy parentStrategy;
        protected SlotSymbolConfiguration configurationData;
        protected List<ASlotSymbolSubStrategy> subStrategies = new List<ASlotSymbolSubStrategy>();
        protected GameObject slotSymbolObject;
        protected GameObject overlayObject;
        protected string currentSymbolName = string.Empty;
        protected Dictionary<string, GameObject> symbolDictionary = new Dictionary<string, GameObject>();
		protected bool useSymbolParentLayer = false;
        protected int reelIndex = -1;
        protected int rowIndex = -1;
        /// <summary>
        /// Index-ordered names that GetSymbolName maps from a reel index. Init replaces this list
        /// with the spin metadata's list when one exists.
        /// </summary>
        protected IList<string> symbolNames = new List<string>();
        /// <summary>
        /// Names that are not part of the index list but whose child objects are still registered
        /// for display by name.
        /// </summary>
        protected List<string> additionalSymbolNames = new List<string>();

        #region Init/Not really Init
        public override void Init(AViewStrategy parent = null)
        {
            // The metadata's list is assigned directly, so later changes to it show through
            // SymbolNames.
            GameEngine2.ModelStrategies.SpinMetaDataModelStrategy spinMetaData = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<GameEngine2.ModelStrategies.SpinMetaDataModelStrategy>();
            if (spinMetaData != null && spinMetaData.SymbolsAtIndexPosition != null)
                SymbolNames = spinMetaData.SymbolsAtIndexPosition;

            parentStrategy = parent;

            // Configured names are appended, so calling Init twice would add them twice.
            if (ConfigurationData != null && ConfigurationData.AdditionalSymbolNames != null && AdditionalSymbolNames != null)
            {
                AdditionalSymbolNames.AddRange(ConfigurationData.AdditionalSymbolNames);
            }

            // When a template is configured, its children are moved onto SlotSymbolObject, so they
            // can be found by name in the loops below.
            GameObject symbolTemplateObject = ConfigurationData.SlotSymbolTemplate;
            if (symbolTemplateObject != null)
            {
                GameObject symbolTemplate = GameObject.Instantiate(symbolTemplateObject);
                symbolTemplate.transform.parent = SlotSymbolObject.transform;
                symbolTemplate.transform.localPosition = Vector3.zero;
                symbolTemplate.transform.localRotation = Quaternion.identity;
                // Children are collected first and moved afterwards, because reparenting while
                // enumerating the template's transform would change the set being walked.
                List<Transform> childTransforms = new List<Transform>();
                foreach (Transform child in symbolTemplate.transform)
                {
		            if ( UseSymbolParentLayer )
			            child.gameObject.layer = SlotSymbolObject.layer;
                    childTransforms.Add(child);
                }
                childTransforms.ForEach(t => t.transform.parent = SlotSymbolObject.transform);
                childTransforms.ForEach(t => t.transform.localRotation = Quaternion.identity);
                // The template is already empty here, so destroying it leaves the moved children
                // in place.
                GameObject.Destroy(symbolTemplate);
            }

            int i = 0;
            string symbolName = string.Empty;
            for (i = 0; i < SymbolNames.Count; ++i)
            {
                symbolName = SymbolNames[i];
                UnityEngine.Transform childTransform;
                // Find matches direct children by name. A missing child is skipped, and the error
                // is logged only when the name is absent from the stage's TransformSymbolName
                // list.
                if (SlotSymbolObject.transform.Find(symbolName) == null)
                {
                    if ( !GE2GameManager.GetInstance().getCurrentStage().MetaData.TransformSymbolName.Contains(symbolName) )
                        this.LogError("SlotSymbolStrategy.Init: Symbol " + symbolName + " Not Found!");
                    continue;
                }
                childTransform = SlotSymbolObject.transform.Find(symbolName);
                // Every registered symbol starts hidden, so DisplaySymbol can rely on only the
                // current one being active.
                childTransform.gameObject.SetActive(false);
                SymbolDictionary.Add(symbolName, childTransform.gameObject);
            }


            if (AdditionalSymbolNames != null)
            {
                for (i = 0; i < AdditionalSymbolNames.Count; ++i)
                {
                    symbolName = AdditionalSymbolNames[i];

                    if (SlotSymbolObject.transform.Find(symbolName) == null)
                    {
                        this.LogError("SlotSymbolStrategy.Init: Symbol " + symbolName + " Not Found!");
                        continue;
                    }
                    UnityEngine.Transform childTransform = SlotSymbolObject.transform.Find(symbolName);
                    childTransform.gameObject.SetActive(false);
                    // A name that already came from SymbolNames is still deactivated but not
                    // registered again, and the duplicate is logged.
                    if (!SymbolDictionary.ContainsKey(symbolName))
                    {
                        SymbolDictionary.Add(symbolName, childTransform.gameObject);
                    }
                    else
                    {
                        this.LogError("SlotSymbolStrategy.Init: Symbol " + symbolName + " Already in Dictionary, remove from list!");
                        continue;
                       
                    }
                }
            }

            if (ConfigurationData != null && ConfigurationData.CommonSubStrategies != null)
            {
                // Common sub-strategies are appended after any already in the list, so they run
                // later in every loop, including name remapping.
                SubStrategies.AddRange(ConfigurationData.CommonSubStrategies);
            }

            // Runs after SymbolDictionary is filled, so sub-strategies that keep this reference
            // can look up symbol objects straight away.
            foreach (ASlotSymbolSubStrategy subStrategy in SubStrategies)
            {
                subStrategy.Init(this);
            }

            // Includes inactive children, which matters because every symbol object was just
            // deactivated.
            GE2AnimateEvent[] animateEvents = SlotSymbolObject.GetComponentsInChildren<GE2AnimateEvent>(true);
            foreach (GE2AnimateEvent animateEvent in animateEvents)
            {
                animateEvent.Init();
                animateEvent.SetSpinData(this);
            }
        }
        #endregion

        /// <summary>
        /// Unknown names are logged instead of throwing, so displaying a name that had no child
        /// object only produces an error message.
        /// </summary>
        protected void SetSymbolVisibility(string name, bool visible)
        {
            if (SymbolDictionary.ContainsKey(name))
            {
                SymbolDictionary[name].SetActive(visible);
            }
            else
            {
                this.LogError("SlotSymbolStrategy.SetSymbolVisibility: Symbol [" + name + "] Not found in SymbolDictionary!");
            }
        }

        /// <summary>
        /// Compares the sub-strategy's GameObject name with each configured name, stopping at the
        /// first exact match.
        /// </summary>
        protected bool IsIgnoredSubStrategy(ASlotSymbolSubStrategy subStrategy)
        {
            bool isIgnored = false;
            foreach (string ignoredName in ConfigurationData.IgnoredSubStrategyNames)
            {
                string subStrategyName = subStrategy.gameObject.name;
                if (subStrategyName == ignoredName)
                {
                    isIgnored = true;
                    break;
                }
            }
            return isIgnored;
        }


        #region Properties
        public override SlotSymbolConfiguration ConfigurationData
        {
            get { return configurationData; }
            set { configurationData = value; }
        }

        public override List<ASlotSymbolSubStrategy> SubStrategies
        {
            get { return subStrategies; }
            set { subStrategies = value; }
        }

        public override GameObject SlotSymbolObject
        {
            get { return slotSymbolObject; }
            set { slotSymbolObject = value; }
        }

        public override GameObject OverlayObject
        {
            get { return overlayObject; }
            set { overlayObject = value; }
        }

        public override string CurrentSymbolName
        {
            get { return currentSymbolName; }
            set { currentSymbolName = value; }
        }

        public override UnityEngine.Vector3 LocalPosition
        {
            get { return SlotSymbolObject.transform.localPosition; }
            set { SlotSymbolObject.transform.localPosition = value; }
        }  

        public override Dictionary<string, GameObject> SymbolDictionary
        {
            get { return symbolDictionary; }
            set { symbolDictionary = value; }
        }

        public override int ReelIndex
        {
            get { return reelIndex; }
            set { reelIndex = value; }
        }

        public override int RowIndex
        {
            get { return rowIndex; }
            set { rowIndex = value; }
        }

        public override AViewStrategy GetParentStrategy
        {
            get { return parentStrategy; }
        }

        public override IList<string> SymbolNames
        {
            get { return symbolNames; }
            set { symbolNames = value; }
        }

        public override List<string> AdditionalSymbolNames
        {
            get { return additionalSymbolNames; }
            set { additionalSymbolNames = value; }
        }

	    public bool UseSymbolParentLayer {
		    get { return useSymbolParentLayer; }
		    set { useSymbolParentLayer = value; }
	    }

        #endregion

    
        #region DisplaySymbol
        /// <summary>
        /// Overlays are hidden on every sub-strategy, including ignored ones, before the current
        /// name and index are reset.
        /// </summary>
        public override void Clear()
        {
            if (CurrentSymbolName != string.Empty)
            {
                SetSymbolVisibility(CurrentSymbolName, false);
            }

            foreach (ASlotSymbolSubStrategy subStrategy in SubStrategies)
            {
                subStrategy.HideSymbolOverlay(this);
            }

            CurrentSymbolName = string.Empty;
            currentSymbolIndex = -1;
        }

        /// <summary>
        /// START_DISPLAY_SYMBOL and END_DISPLAY_SYMBOL carry [reel, row] and are sent only when
        /// both indices are given. The stored ReelIndex and RowIndex are replaced on every call,
        /// even with -1.
        /// </summary>
        public override void DisplaySymbol(int symbolIndex, int reelIndex = -1, int rowIndex = -1, bool showOverlays = true)
        {
            ReelIndex = reelIndex;
            RowIndex = rowIndex;

            if (reelIndex != -1 && rowIndex != -1)
            {
                GE2GameManager.GetInstance().Events.DispatchEvent(ArtEvent.START_DISPLAY_SYMBOL, new List<int> { reelIndex, rowIndex });
            }

            if (CurrentSymbolName != string.Empty)
            {
                // Hides the old symbol before overlays are hidden and before the new name is
                // resolved, so at most one symbol object is active after the call.
                SetSymbolVisibility(CurrentSymbolName, false);
            }

            foreach (ASlotSymbolSubStrategy subStrategy in SubStrategies)
            {
                subStrategy.HideSymbolOverlay(this);
            }

            // The name goes through the sub-strategies' remapping, so the object shown can differ
            // from SymbolNames[symbolIndex].
            string symbolName = GetSymbolName(symbolIndex);
            // An out-of-range index gives an empty name. Nothing is then shown, and the previous
            // name and index stay stored even though that object is now hidden.
            if (symbolName != string.Empty)
            {
                currentSymbolIndex = symbolIndex;
                CurrentSymbolName = symbolName;
                SetSymbolVisibility(CurrentSymbolName, true);
            }

            // With showOverlays false, overlays stay hidden after the switch, since they were
            // hidden above regardless of this flag.
            if (showOverlays)
            {
                foreach (ASlotSymbolSubStrategy subStrategy in SubStrategies)
                {
                    if (IsIgnoredSubStrategy(subStrategy))
                        continue;

                    subStrategy.ShowSymbolOverlay(this);
                }
            }

            if (reelIndex != -1 && rowIndex != -1)
            {
                GE2GameManager.GetInstance().Events.DispatchEvent(ArtEvent.END_DISPLAY_SYMBOL, new List<int> { reelIndex, rowIndex });
            }
        }

        /// <summary>
        /// Displays by name without remapping, so this can show entries from AdditionalSymbolNames
        /// that have no index.
        /// </summary>
        public override void DisplaySymbol(string symbolName, int reelIndex = -1, int rowIndex = -1, bool showOverlays = true)
        {
            ReelIndex = reelIndex;
            RowIndex = rowIndex;

            if (reelIndex != -1 && rowIndex != -1)
            {
                GE2GameManager.GetInstance().Events.DispatchEvent(ArtEvent.START_DISPLAY_SYMBOL, new List<int> { reelIndex, rowIndex });
            }

            if (!string.IsNullOrEmpty(CurrentSymbolName))
            {
                SetSymbolVisibility(CurrentSymbolName, false);
            }

            foreach (ASlotSymbolSubStrategy subStrategy in SubStrategies)
            {
                subStrategy.HideSymbolOverlay(this);
            }

            
            if (symbolName != string.Empty)
            {
                // IndexOf gives -1 for names found only in AdditionalSymbolNames.
                currentSymbolIndex = SymbolNames.IndexOf(symbolName);
                CurrentSymbolName = symbolName;
                SetSymbolVisibility(CurrentSymbolName, true);
            }

            if (showOverlays)
            {

                foreach (ASlotSymbolSubStrategy subStrategy in SubStrategies)
                {
                    if (IsIgnoredSubStrategy(subStrategy))
                        continue;

                    subStrategy.ShowSymbolOverlay(this);
                }
            }

           
        }

     



        /// <summary>
        /// Example: SymbolNames ["A","B","C"] with index 1 gives "B", which each non-ignored
        /// sub-strategy may then rename in list order. Index 3 or -1 gives an empty string, and no
        /// remapping runs.
        /// </summary>
        public override string GetSymbolName(int symbolIndex)
        {
            string symbolName = string.Empty;
            if (SymbolNames.Count > symbolIndex && symbolIndex > -1)
            {
                symbolName = SymbolNames[symbolIndex];
                foreach (ASlotSymbolSubStrategy subStrategy in SubStrategies)
                {
                    if (IsIgnoredSubStrategy(subStrategy))
                        continue;

                    symbolName = subStrategy.RemapSymbolName(symbolName);
                }
            }
            return symbolName;
        }
        #endregion

        #region ShowHighlight/HideHighlight/CleanUp
        public override void ShowHighlight()
        {
            // Each sub-strategy's coroutine is started on this object and runs alongside the
            // others. The method returns without waiting for any of them.
            foreach (ASlotSymbolSubStrategy subStrategy in SubStrategies)
            {
                if (IsIgnoredSubStrategy(subStrategy))
                    continue;

                StartCoroutine(subStrategy.ShowHighlight(this));
            }
        }

        public override void HideHighlight()
        {
            // Runs on every sub-strategy, ignored ones included, so a highlight can be hidden even
            // if its show step was skipped.
            foreach (ASlotSymbolSubStrategy subStrategy in SubStrategies)
            {
                StartCoroutine(subStrategy.HideHighlight(this));
            }
        }

        public override void CleanUp()
        {
            // Like HideHighlight, clean-up runs on all sub-strategies and does not wait for their
            // coroutines to finish.
            foreach (ASlotSymbolSubStrategy subStrategy in SubStrategies)
            {
                StartCoroutine(subStrategy.CleanUp(this));
            }
        }
        #endregion


        //Invokable
        public override IEnumerator Fade(string[] parameters)
        {
            // Parameters are optional and read in order: duration in seconds, starting alpha,
            // ending alpha, with defaults 0, 0 and 1. They are parsed with the invariant culture,
            // so "0.5" always means one half, and text that is not a number throws.
            float duration = 0f;
            if (parameters.Length > 0)
            {
                duration = float.Parse(parameters[0], CultureInfo.InvariantCulture);
            }
            float startingAlpha = 0f;
            if (parameters.Length > 1)
            {
                startingAlpha = float.Parse(parameters[1], CultureInfo.InvariantCulture);
            }
            float endingAlpha = 1f;
            if (parameters.Length > 2)
            {
                endingAlpha = float.Parse(parameters[2], CultureInfo.InvariantCulture);
            }

            // When the current name has no object, only a warning is logged and the coroutine ends
            // without fading.
            GameObject symbolObject = null;
            if (SymbolDictionary.ContainsKey(CurrentSymbolName))
            {
                symbolObject = SymbolDictionary[CurrentSymbolName];
            }
            else
            {
                Trace.TraceWarning("SlotSymbolStrategy: Fade - SymbolDictionary does not contain key " + CurrentSymbolName);
            }
               

            if (symbolObject != null)
            {
                // The alpha is set to the start value before the fade begins, so the first frame
                // does not show the old alpha.
                GameObjectUtilities.SetAlpha(symbolObject, startingAlpha);

                StartCoroutine(GameObjectUtilities.Fade(symbolObject, duration, startingAlpha, endingAlpha));

                // The fade runs as its own coroutine, and this wait only lines up with its
                // duration.
                yield return new WaitForSeconds(duration);

                // Example: ["0.5","1","0"] fades out over half a second. The alpha is then reset
                // to 1 and the object hidden, so the next time it is activated it shows fully
                // opaque.
                if (endingAlpha == 0.0f)
                {
                    GameObjectUtilities.SetAlpha(symbolObject, 1f);
                    symbolObject.SetActive(false);
                }
            }
        }



 
    }
}
