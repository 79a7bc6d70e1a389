/*
 * Holds per-symbol configuration as plain properties: the template object, sub strategies shared
 * across symbols, extra symbol names, and names of sub strategies to ignore.
 * SetIgnoredSubStrategies and ClearIgnoredSubStrategies each swap in a new list rather than
 * changing the current one. Any reference kept to the old list therefore keeps the old names.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameEngine2.Strategies
{
     public class SlotSymbolConfiguration : AViewStrategy {
		public SlotSymbolConfiguration()
		{
		}
		
		protected GameObject slotSymbolTemplate;
        private List<ASlotSymbolSubStrategy> commonSubStrategies;
		protected List<string> additionalSymbolNames;
        private List<string> ignoredSubStrategyNames = new List<string>();

        public GameObject SlotSymbolTemplate
		{
			get { return this.slotSymbolTemplate;}
			set { this.slotSymbolTemplate = value;}
		}

        public List<ASlotSymbolSubStrategy> CommonSubStrategies
        {
            get { return commonSubStrategies; }
            set { commonSubStrategies = value; }
        }
		
		public List<string> AdditionalSymbolNames
		{
			get { return additionalSymbolNames; }
			set { additionalSymbolNames = value; }
		}
		
        public List<string> IgnoredSubStrategyNames
        {
            get { return ignoredSubStrategyNames; }
            set { ignoredSubStrategyNames = value; }
        }

        /// <summary>
        /// The list is replaced before copying, so a null array throws in the foreach and leaves
        /// the list empty.
        /// </summary>
        public void SetIgnoredSubStrategies(string[] parameters)
        {
            IgnoredSubStrategyNames = new List<string>();
            foreach (string subStrategyName in parameters)
            {
                IgnoredSubStrategyNames.Add(subStrategyName);
            }
        }

        public void ClearIgnoredSubStrategies()
        {
            IgnoredSubStrategyNames = new List<string>();
        }
    }
}
