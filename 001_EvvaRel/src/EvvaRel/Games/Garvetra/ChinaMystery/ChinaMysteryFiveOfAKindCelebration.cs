/*
 * Plays a celebration when the last spin has a winning payline whose positions all show the same
 * qualifying symbol. Play scans the win data for such paylines and collects the matching symbol
 * objects. It then shows a centred effect prefab with a random sound, and after that lights a
 * highlight child on each collected symbol before switching it off and calling the completion
 * callback. CleanUp undoes what Play left behind: the highlights, the instantiated effects and the
 * sound named in m_soundToStop, which both coroutines share.
 */
using System.Collections.Generic;
using UnityEngine;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using System.Collections;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.Garvetra.ChinaMystery
{
	
	public class ChinaMysteryFiveOfAKindCelebration : IManagedFx
	{
		protected ISpinResult m_mostRecentResult;
		protected IList<string> m_validSymbols;
		/// <summary>
		/// Maps a symbol index from ReelsBySymbolIndex to the symbol name that is compared against
		/// m_validSymbols and "WOMAN".
		/// </summary>
		protected IList<string> m_symbolsAtIndexPosition;
		
		protected EvvaRel.Framework.SlotReel[] m_slotReels;
		
		/// <summary>
		/// Effect instances created by Play; only CleanUp destroys them, Play itself does not.
		/// </summary>
		protected List<GameObject> m_ObjectsToClear = new List<GameObject>();
		protected GameObject m_fxPrefab;

		protected List<GameObject> symbolsInFiveOfAKind = new List<GameObject>();

		/// <summary>
		/// Holds the name of the sound Play last started, so CleanUp can stop it if the celebration
		/// is cut short.
		/// </summary>
		protected string m_soundToStop;

		public ChinaMysteryFiveOfAKindCelebration(ISpinResult mostRecentResult, GameObject fxPrefab, IList<string> validSymbols, IList<string> symbolsAtIndexPosition, EvvaRel.Framework.SlotReel[] slotReels)
		{
			m_mostRecentResult = mostRecentResult;
			m_fxPrefab = fxPrefab;
			m_validSymbols = validSymbols;
			m_symbolsAtIndexPosition = symbolsAtIndexPosition;
			m_slotReels = slotReels;
		}

		public ChinaMysteryFiveOfAKindCelebration() 
		{
			
		}

		public string Group { get; set; }

		public FxCoroutainer Coroutainer { get; set; }

		public IEnumerator CleanUp()
		{
			yield return null;

			foreach (GameObject sym in symbolsInFiveOfAKind)
			{
				sym.transform.Find("SymbolHighlightEffectCM").gameObject.SetActive(false);
			}

			foreach(GameObject obj in m_ObjectsToClear)
			{
				GameObject.Destroy(obj);
			}

			SoundManager.GetInstance().StopLoopingSoundEffect(m_soundToStop);
		}

		public IEnumerator Play(fxCompleteCallback completeCallback)
		{
			int plwIndex = 0;
			symbolsInFiveOfAKind.Clear();
			List<GameObject> tempSyms = new List<GameObject>();
			// PLW is read in steps of three: the entries at 0, 3, 6 and so on are taken as payline
			// indexes. For example, a length-6 array yields paylines from entries 0 and 3.
			while (plwIndex < m_mostRecentResult.PLW.Length)
			{
				int paylineIndex = (int)m_mostRecentResult.PLW[plwIndex];
				
				List<int> payLineYValues = GameManager.GetInstance().GetMetaData().GetSlotPaylines()[paylineIndex];
				// The payline's symbol on the first reel decides the candidate; every later reel
				// must show the same symbol or WOMAN.
				int symbol = m_mostRecentResult.ReelsBySymbolIndex[0][payLineYValues[0]];
				
				if (m_validSymbols.Contains(m_symbolsAtIndexPosition[symbol]))
				{
					for (int i = 0; i < payLineYValues.Count; ++i)
					{
						int currentSymbol = m_mostRecentResult.ReelsBySymbolIndex[i][payLineYValues[i]];

						// A mismatch discards the positions gathered for this payline so far, so a
						// partial match adds nothing.
						if (currentSymbol != symbol && m_symbolsAtIndexPosition[currentSymbol] != "WOMAN")
						{
							tempSyms.Clear();
							break;
						}
						// Stores the on-screen symbol object at this reel and row so it can be
						// highlighted later.
						tempSyms.Add(m_slotReels[i].getSymbolByLocation(payLineYValues[i]));

					}

					symbolsInFiveOfAKind.AddRange(tempSyms);
				}
				
				plwIndex += 3;
			}
			
			if (symbolsInFiveOfAKind.Count > 0) //Only play animation if we have 5OAK
			{
				GameObject FiveOfAKindFX = ViewManager.GetInstance().GetCurrentViewController().InstantiateAndAnchorPrefab(m_fxPrefab, NinePointAnchor.Location.MiddleCenter);
				m_ObjectsToClear.Add(FiveOfAKindFX);

				// Unity's integer Random.Range excludes the upper bound, so this picks variant 1,
				// 2 or 3.
				m_soundToStop = "chinamystery_FiveKindAnimation" + Random.Range(1, 4);
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"), "audio/" + m_soundToStop, 0.5f);

				yield return new WaitForSeconds(4.7f);

				SoundManager.GetInstance().StopLoopingSoundEffect(m_soundToStop);

				foreach (GameObject sym in symbolsInFiveOfAKind)
				{
					sym.transform.Find("SymbolHighlightEffectCM").gameObject.SetActive(true);
				}

				// Reassigned so that a CleanUp during the next wait stops the highlight sound
				// rather than the intro sound.
				m_soundToStop = "chinamystery_FiveKind";
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"), SoundList.chinamystery_FiveKind, 0.5f);

				yield return new WaitForSeconds(2.34f);

				SoundManager.GetInstance().StopLoopingSoundEffect(m_soundToStop);

				foreach (GameObject sym in symbolsInFiveOfAKind)
				{
					sym.transform.Find("SymbolHighlightEffectCM").gameObject.SetActive(false);
				}
			}

			// Cleared so a later CleanUp does not touch these symbols again; the callback runs
			// even when nothing matched.
			symbolsInFiveOfAKind.Clear();
			completeCallback(this);
		}
	}
}
