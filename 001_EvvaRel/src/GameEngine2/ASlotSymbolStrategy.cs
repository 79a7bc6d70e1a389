using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameEngine2
{
namespace Strategies
{
    /// <summary>
    /// View of a single slot position on a reel that can show any of its possible symbols.
    /// </summary>
    public abstract class ASlotSymbolStrategy : AViewStrategy
    {
		public abstract void Init(AViewStrategy parent = null);
		
		/// <summary>
		/// Holds settings shared across symbols, such as template and common sub-strategies.
		/// </summary>
		public virtual SlotSymbolConfiguration ConfigurationData { get; set; }

        public virtual List<ASlotSymbolSubStrategy> SubStrategies { get; set; }

        public virtual GameObject SlotSymbolObject { get; set; }
        
        public virtual GameObject OverlayObject { get; set; }

        public virtual string State { get; set; }
		
		public virtual string State2 { get; set; }

		public virtual string CurrentSymbolName { get; set; }

		public virtual Vector3 LocalPosition { get; set; }

		public virtual Dictionary<string, GameObject> SymbolDictionary { get; set; }

		public virtual int ReelIndex { get; set; }
		
		public virtual int RowIndex { get; set; }

        /// <summary>
        /// Always null here; subclasses may override it to supply a parent.
        /// </summary>
        public virtual AViewStrategy GetParentStrategy
        {
            get {
                // Start out with a null parent
                AViewStrategy rc = null;

                return rc;
            }
        }
		
		/// <summary>
        /// Collection of all potential symbol names for this symbol. They are the keys to SymbolDictionary.
        /// </summary>
        /// <value>
        /// <c>IList<string></c> where each item is the key name of a game object in SymbolDictionary
        /// </value>
        public virtual IList<string> SymbolNames { get; set; }
		
		public virtual List<string> AdditionalSymbolNames { get; set; }

        public virtual void CleanUp() { }

		public abstract void Clear();

	    /// <summary>
        /// Sets the symbol with the specified symbol index.
        /// </summary>
        /// <param name="symbolIndex">Symbol index.</param>
        /// <param name="reelIndex">Reel index.</param>
        /// <param name="rowIndex">Row index.</param>
        /// <param name="showOverlays"> </param>
        public abstract void DisplaySymbol(int symbolIndex, int reelIndex = -1, int rowIndex = -1, bool showOverlays = true);
        /// <summary>
        /// Same as the index overload but picks the symbol by name; -1 for reel or row means not
        /// given.
        /// </summary>
        public abstract void DisplaySymbol(string symbolName, int reelIndex = -1, int rowIndex = -1, bool showOverlays = true);
		
        /// <summary>
        /// Maps an index in a reel outcome to a symbol name.
        /// </summary>
        public abstract string GetSymbolName(int symbolIndex);

        public abstract void ShowHighlight();

        public abstract void HideHighlight();
		
		public abstract IEnumerator Fade(string[] parameters);
    }
}
}
