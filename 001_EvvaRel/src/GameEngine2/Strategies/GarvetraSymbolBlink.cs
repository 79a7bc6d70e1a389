/*
 * Blinks a slot symbol's current object by fading its alpha out and back in a set number of times
 * when it is highlighted. ShowHighlight runs each fade as its own coroutine through
 * BlinkCoroutineStart, which records it per symbol so that BlinkCoroutineCleanup can stop them all
 * and restore full opacity. Cleanup runs before a blink starts, after it ends and on
 * HideHighlight, so a symbol is not left half faded between highlights.
 */
namespace GameEngine2.Strategies
{
	#region using
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	#endregion

	internal class GarvetraSymbolBlink : ASlotSymbolSubStrategy
	{
		#region Var
		protected bool blinkChildren = false;
		protected float blinkFadeOutDuration = 0.35f;
		protected float blinkFadeOutHoldDuration = 0.1f;
		protected float blinkFadeInDuration = 0.35f;
		protected float blinkFadeInHoldDuration = 0.20f;
		protected int blinkCount = 2;
		protected List<string> symbolNames = new List<string>();

		/// <summary>
		/// Fade coroutines started for each symbol strategy, kept so they can be stopped together.
		/// Cleanup empties a symbol's list but keeps its key.
		/// </summary>
		Dictionary<MonoBehaviour, List<IEnumerator>> enumeratorDictionary = new Dictionary<MonoBehaviour, List<IEnumerator>>();
		#endregion

		public GarvetraSymbolBlink()
			: base()
		{
		}

		public override void Init(ASlotSymbolStrategy slotSymbol)
		{
		}

		#region Coroutine
		/// <summary>
		/// Lerps alpha from startingAlpha toward endingAlpha over duration, waits holdDuration,
		/// then sets endingAlpha exactly, because the last lerp step stops short of it. With the
		/// defaults, a fade-out takes about 0.35 s plus a 0.1 s hold.
		/// </summary>
		private IEnumerator Fade(GameObject obj, float startingAlpha, float endingAlpha, float duration, float holdDuration)
		{
			float timer = 0.0f;
			while (timer < duration)
			{
				float alpha = Mathf.Lerp(startingAlpha, endingAlpha, timer / duration);
				GameObjectUtilities.SetAlpha(obj, alpha, BlinkChildren);
				timer += TimeManager.GetInstance().DeltaTime;
				yield return null;
			}

			timer = 0.0f;
			while (timer < holdDuration)
			{
				timer += Time.deltaTime;
				yield return null;
			}

			GameObjectUtilities.SetAlpha(obj, endingAlpha, BlinkChildren);
		}
		#endregion Coroutine

		#region Utility
		/// <summary>
		/// Returns the current symbol to full opacity. If the current name has no entry in the
		/// dictionary, nothing changes.
		/// </summary>
		protected void ResetSymbolAlpha(ASlotSymbolStrategy slotSymbol)
		{
			GameObject symbol = null;
			if (slotSymbol.SymbolDictionary.ContainsKey(slotSymbol.CurrentSymbolName))
			{
				symbol = slotSymbol.SymbolDictionary[slotSymbol.CurrentSymbolName];
			}

			if (symbol != null)
			{
				GameObjectUtilities.SetAlpha(symbol, 1.0f, BlinkChildren);
			}
		}

		/// <summary>
		/// Records the enumerator before starting it, so cleanup can later stop the same reference.
		/// </summary>
		protected Coroutine BlinkCoroutineStart(ASlotSymbolStrategy slotSymbol, IEnumerator enumerator)
		{
			if (!enumeratorDictionary.ContainsKey(slotSymbol))
			{
				enumeratorDictionary[slotSymbol] = new List<IEnumerator>();
			}

			enumeratorDictionary[slotSymbol].Add(enumerator);

			return StartCoroutine(enumerator);
		}

		protected void BlinkCoroutineCleanup(ASlotSymbolStrategy slotSymbol)
		{
			List<IEnumerator> enumerators = null;
			enumeratorDictionary.TryGetValue(slotSymbol, out enumerators);
			if (enumerators != null)
			{
				foreach (IEnumerator enumerator in enumerators)
				{
					StopCoroutine(enumerator);
				}

				enumerators.Clear();
			}

			ResetSymbolAlpha(slotSymbol);
		}
		#endregion Utility

		#region Getters/Setters
		public float BlinkFadeOutDuration
		{
			get { return blinkFadeOutDuration; }
			set { blinkFadeOutDuration = value; }
		}

		public float BlinkFadeOutHoldDuration
		{
			get { return blinkFadeOutHoldDuration; }
			set { blinkFadeOutHoldDuration = value; }
		}

		public float BlinkFadeInDuration
		{
			get { return blinkFadeInDuration; }
			set { blinkFadeInDuration = value; }
		}

		public float BlinkFadeInHoldDuration
		{
			get { return blinkFadeInHoldDuration; }
			set { blinkFadeInHoldDuration = value; }
		}

		public int BlinkCount
		{
			get { return blinkCount; }
			set { blinkCount = value; }
		}

		public override List<string> SymbolNames
		{
			get { return symbolNames; }
			set { symbolNames = value; }
		}

		public bool BlinkChildren
		{
			get { return blinkChildren; }
			set { blinkChildren = value; }
		}
		#endregion Getters/Setters

		#region Highlight Strategy
		/// <summary>
		/// Each loop step yields the started Coroutine, so the fades run one after another: out,
		/// then in, repeated BlinkCount times. With the defaults, one blink lasts about 1.0 s (0.35
		/// + 0.1 + 0.35 + 0.2), so two blinks take about 2 s.
		/// </summary>
		public override IEnumerator ShowHighlight(ASlotSymbolStrategy slotSymbol)
		{
			// Stops any blink already running on this symbol and restores alpha 1 before a new one
			// starts.
			BlinkCoroutineCleanup(slotSymbol);

			GameObject symbol = slotSymbol.SymbolDictionary[slotSymbol.CurrentSymbolName];
			// A first entry equal to AllSymbolsName makes every symbol blink.
			if (SymbolNames.Contains(slotSymbol.CurrentSymbolName) || SymbolNames[0] == AllSymbolsName)
			{
				if (symbol.activeInHierarchy)
				{
					GameObject symbolObject = null;

					if (slotSymbol.SymbolDictionary.ContainsKey(slotSymbol.CurrentSymbolName))
					{
						symbolObject = slotSymbol.SymbolDictionary[slotSymbol.CurrentSymbolName];
					}

					if (symbolObject != null)
					{
						for (int i = 0; i < BlinkCount; i++)
						{
							var enumerator = Fade(symbolObject, 1f, 0f, BlinkFadeOutDuration, BlinkFadeOutHoldDuration);
							yield return BlinkCoroutineStart(slotSymbol, enumerator);

							enumerator = Fade(symbolObject, 0f, 1f, BlinkFadeInDuration, BlinkFadeInHoldDuration);
							yield return BlinkCoroutineStart(slotSymbol, enumerator);
						}
					}
				}
			}

			// Leaves the symbol fully opaque once blinking ends.
			BlinkCoroutineCleanup(slotSymbol);
		}

		public override IEnumerator HideHighlight(ASlotSymbolStrategy slotSymbol)
		{
			BlinkCoroutineCleanup(slotSymbol);
			yield break;
		}
		#endregion Highlight Strategy
	}
}
