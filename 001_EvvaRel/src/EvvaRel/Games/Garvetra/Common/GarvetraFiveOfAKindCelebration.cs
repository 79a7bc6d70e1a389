/*
 * Plays a celebration when the latest spin has a winning payline whose positions all show the same
 * valid symbol or the wild. The winning payline entries are scanned to collect the symbol objects
 * on qualifying lines. If any are found, Play shows an anchored effect prefab with a randomly
 * chosen looping sound, then highlights the collected symbols with a second sound and turns the
 * highlights off. CleanUp, run through IManagedFx, turns the highlights off, destroys the spawned
 * effect and stops the last sound started.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using EvvaRel.Framework;
using UnityEngine;
using EvvaRel.Audio;

namespace EvvaRel.Games.Garvetra.Common
{
	public class GarvetraFiveOfAKindCelebration : IManagedFx
	{
		protected ISpinResult m_mostRecentResult;
		/// <summary>
		/// Spawned effect objects, destroyed in CleanUp.
		/// </summary>
		protected List<GameObject> m_ObjectsToClear = new List<GameObject>();
		/// <summary>
		/// Names of symbols that may start a qualifying line. Any other symbol on reel 0 skips the
		/// line.
		/// </summary>
		protected IList<string> m_validSymbols;
		/// <summary>
		/// Maps a symbol index from ReelsBySymbolIndex to its symbol name.
		/// </summary>
		protected IList<string> m_symbolsAtIndexPosition;
		protected EvvaRel.Framework.SlotReel[] m_slotReels;
		protected GameObject m_fxPrefab;
		/// <summary>
		/// Symbol objects on qualifying lines. CheckSymbolsFiveOfKind fills it, and it is cleared
		/// at the end of Play.
		/// </summary>
		protected List<GameObject> symbolsInFiveOfAKind = new List<GameObject> ();
		protected string m_wildSymbol;
		/// <summary>
		/// Name of the looping sound currently playing, kept so CleanUp can stop it.
		/// </summary>
		protected string m_soundToStop;

		public GarvetraFiveOfAKindCelebration (ISpinResult mostRecentResult, 
			GameObject fxPrefab, IList<string> validSymbols, 
			IList<string> symbolsAtIndexPosition, EvvaRel.Framework.SlotReel[] slotReels, string wildSymbol = "") {

			this.m_mostRecentResult = mostRecentResult;
			this.m_fxPrefab = fxPrefab;
			this.m_validSymbols = validSymbols;
			this.m_symbolsAtIndexPosition = symbolsAtIndexPosition;
			this.m_slotReels = slotReels;
			this.m_wildSymbol = wildSymbol;
		}

		public string Group {
			get;
			set;
		}

		#region IManagedFx

		public FxCoroutainer	Coroutainer
		{
			get;
			set;
		}

		public IEnumerator CleanUp()
		{
			yield return null;

			// Turn off all the highlight effects.
			foreach(GameObject sym in symbolsInFiveOfAKind)
				sym.transform.Find("SymbolHighlightEffectCM").gameObject.SetActive(false);

			foreach(var obj in m_ObjectsToClear)
				Object.Destroy(obj);
			
			SoundManager.GetInstance().StopLoopingSoundEffect(m_soundToStop);
		}

		protected virtual void CheckSymbolsFiveOfKind() {

			int paylineIdx = 0;

			symbolsInFiveOfAKind.Clear();
			List<GameObject> tempList = new List<GameObject>();

			// PLW is read in groups of three entries per winning line, with the payline id at
			// offset 0, and the loop steps by 3. For example, a PLW of length 6 gives two lines,
			// with ids at positions 0 and 3.
			while (paylineIdx < m_mostRecentResult.PLW.Length) {

				const int PAYLINE_ID_IDX = 0;

				int paylineId = (int)m_mostRecentResult.PLW [paylineIdx + PAYLINE_ID_IDX];

				// A payline holds one row index per reel, and ReelsBySymbolIndex[reel][row] gives
				// the symbol index at that spot.
				var payline = GameManager.GetInstance().GetMetaData().GetSlotPaylines()[paylineId];

				// Grab the symbol ID from reel 0, only need the first item in payline
				int xSymbolId = m_mostRecentResult.ReelsBySymbolIndex[0][payline[0]];

				if (m_validSymbols.Contains (m_symbolsAtIndexPosition[xSymbolId])) {

					// Go down payline
					for (int i = 0; i < payline.Count; i++) {

						// Grab symbol ID
						int symbolId_2 = m_mostRecentResult.ReelsBySymbolIndex [i] [payline [i]];

						// A position matches if it has the reel-0 symbol index or is the wild. At
						// the first mismatch the collected objects are dropped and the line is
						// abandoned. For example, A, A, wild, A, A qualifies, but A, A, B, A, A
						// does not.
						if (symbolId_2 != xSymbolId && m_symbolsAtIndexPosition[symbolId_2] != m_wildSymbol) {
							// If this symbol is not the first symbol and not a wild, move to the next payline
							tempList.Clear ();
							break;
						}

						tempList.Add (m_slotReels [i].getSymbolByLocation (payline [i]));
					}

					symbolsInFiveOfAKind.AddRange (tempList);
				}
					
				paylineIdx += 3;
			}
		}

		public IEnumerator Play(fxCompleteCallback completeCallback)
		{
			// If no 5-of-a-kind symbols in active paylines, run self and skip out early
			CheckSymbolsFiveOfKind();

			// With nothing collected, no effect or sound plays and the callback runs at once.
			if (symbolsInFiveOfAKind.Count > 0) {
				GameObject FiveOfAKindFX = ViewManager.GetInstance ().GetCurrentViewController ().InstantiateAndAnchorPrefab (m_fxPrefab, NinePointAnchor.Location.MiddleCenter);
				m_ObjectsToClear.Add(FiveOfAKindFX);
				
				// Random.Range with int bounds excludes the upper bound, so one of three sounds,
				// with suffixes 1 to 3, is picked.
				m_soundToStop = "garvetra_FiveKindAnimation" + Random.Range(1, 4);
				SoundManager.GetInstance ().PlaySoundEffect (ConfigManager.Config.GetBundleForGame ("CommonGarvetra"), "audio/" + m_soundToStop, 0.5f, 0.0f, loopBgm:true);
				yield return new WaitForSeconds (4.7f);
				// Each looping sound is stopped explicitly after its wait, because it would
				// otherwise keep looping.
				SoundManager.GetInstance().StopLoopingSoundEffect(m_soundToStop);

				// Turn on all the highlight effects.
				foreach(GameObject sym in symbolsInFiveOfAKind)
					sym.transform.Find("SymbolHighlightEffectCM").gameObject.SetActive(true);
				
				m_soundToStop = "garvetra_FiveKind";
				SoundManager.GetInstance ().PlaySoundEffect (ConfigManager.Config.GetBundleForGame ("CommonGarvetra"), SoundList.garvetra_FiveKind, 0.5f, 0.0f, loopBgm:true);
				yield return new WaitForSeconds (2.34f);
				SoundManager.GetInstance().StopLoopingSoundEffect(m_soundToStop);

				// Turn off all the highlight effects.
				foreach(GameObject sym in symbolsInFiveOfAKind)
					sym.transform.Find("SymbolHighlightEffectCM").gameObject.SetActive(false);
			}

			// Cleared so a later CleanUp or Play starts from an empty list.
			symbolsInFiveOfAKind.Clear ();

			completeCallback (this);
		}

		#endregion
	}
}
