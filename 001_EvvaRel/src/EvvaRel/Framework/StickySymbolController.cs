/*
 * Shows one named symbol among child objects and detaches the holder as the reels spin. Initialize
 * maps each listed name to the child of that name and then selects the given symbol. SetSymbol
 * hides the previous child and shows the new one, so only the current symbol is active.
 * DepartOnSpin waits for the parent to reach y zero or below, then reparents to the grandparent
 * and hides.
 */
namespace EvvaRel.Framework
{
	using System.Collections.Generic;
	using System.Diagnostics;
	using UnityEngine;

  	public class StickySymbolController : MonoBehaviour
  	{
        [SerializeField]
        private Dictionary<string, GameObject> symbolSprites;
        protected string currentSymbol;
        
        public virtual void Initialize(List<string> indexedSymbols, string symbol = null)
        {
            symbolSprites = new Dictionary<string, GameObject>();
            // Stops at the first missing child, so names after it are not registered.
            foreach (string s in indexedSymbols)
            {
                Transform symbolTransform = gameObject.transform.Find(s);
                if (null == symbolTransform)
                {
                    PSLog.LogError(this, "Symbol " + s + " Not Found!");
                    break;
                }
                symbolSprites.Add(symbolTransform.gameObject.name, symbolTransform.gameObject);
            }
            SetSymbol(symbol);
        }

        public virtual void SetSymbol(string symbol)
        {
            if (symbol == null)
            {
                Trace.TraceError("Null string passed as symbol.");
                return;
            }
            if (currentSymbol != null && currentSymbol != symbol)
            {
                // The dictionary indexer throws for a name that Initialize did not register.
                symbolSprites[currentSymbol].SetActive(false);
            }
            currentSymbol = symbol;
            symbolSprites[symbol].SetActive(true);
        }

        public void DepartOnSpin()
        {
            Trace.TraceInformation("{0}:parent = {1} y = {2}", name, transform.parent.name, transform.parent.localPosition.y);
            StartCoroutine(coDepartOnSpin());
        }

        System.Collections.IEnumerator coDepartOnSpin()
        {
            // Checked once per physics step until the parent's local y is zero or below.
            while(transform.parent.localPosition.y > 0.0f)
            {
                yield return new WaitForFixedUpdate();
            }

            // Moves to the grandparent before hiding, so the object no longer follows the spinning
            // parent.
            transform.SetParent(transform.parent.parent);
            gameObject.SetActive(false);

            yield return null;
        }
  	}
}
