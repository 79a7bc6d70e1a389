/*
 * Shows or hides a multiplier label on the current symbol. Activate finds the direct child named
 * multiplierParentName under the current symbol's object, turns it on and writes the multiplier
 * followed by "X" into its tk2dTextMesh. Deactivate turns that child off. Init must run first,
 * because both methods read SlotSymbol. An empty parent name only logs an error. The highlight
 * coroutines just yield one frame.
 */
using System.Diagnostics;
using UnityEngine;

namespace GameEngine2.Strategies
{
    public class SymbolMultiplierSubStrategy : ASlotSymbolSubStrategy
    {
        public SymbolMultiplierSubStrategy()
        {
        }

        /// <summary>
        /// Stores the slot symbol that Activate and Deactivate act on.
        /// </summary>
        public override void Init(ASlotSymbolStrategy slotSymbolStrategy)
        {
            SlotSymbol = slotSymbolStrategy;
        }

        public ASlotSymbolStrategy SlotSymbol
        {
            get;
            set;
        }

        public void Activate(string multiplierParentName, int multiplier)
        {
            if (multiplierParentName != string.Empty)
            {
                // Enumerating a Transform visits only its direct children, so the label must sit
                // directly under the symbol object.
                foreach (Transform childTransform in SlotSymbol.SymbolDictionary[SlotSymbol.CurrentSymbolName].transform)
                {
                    // CompareTo returning 0 means the names compare as equal.
                    if (childTransform.name.CompareTo(multiplierParentName) == 0)
                    {
                        childTransform.gameObject.SetActive(true);
                        // The matched child must carry a tk2dTextMesh for the text to be set.
                        tk2dTextMesh mesh = childTransform.GetComponent<tk2dTextMesh>();
                        // A multiplier of 5 shows as "5X".
                        mesh.text = multiplier.ToString() + "X";
                        // Only the first child with that name is changed.
                        break;
                    }
                }
            }
            else
            {
                Trace.TraceError("Multiplier Parent Name Is Not Defined.");
            }
        }

        public void Deactivate(string multiplierParentName)
        {
            if (multiplierParentName != string.Empty)
            {
                foreach (Transform childTransform in SlotSymbol.SymbolDictionary[SlotSymbol.CurrentSymbolName].transform)
                {
                    if (childTransform.name.CompareTo(multiplierParentName) == 0)
                    {
                        childTransform.gameObject.SetActive(false);
                        break;
                    }
                }
            }
            else
            {
                Trace.TraceError("Multiplier Parent Name Is Not Defined.");
            }
        }

        public override System.Collections.IEnumerator ShowHighlight(ASlotSymbolStrategy slotSymbol)
        {
            yield return null;
        }

        public override System.Collections.IEnumerator HideHighlight(ASlotSymbolStrategy slotSymbol)
        {
            yield return null;
        }
    }
}
