/*
 * Shared reel construction and stopping for slot views. It builds one SlotReel per column from
 * loaded reel-strip data, pads each reel's symbol column with the padding sent before and after
 * the result, and places temporary effect prefabs on reels. LoadReelStripJsonConfig must fill
 * ReelStrips before BuildSlotReels or AssignReelStrips read it. FindSymbolGroupIndices must map
 * the subclass's symbol name lists to indices before padding is rewritten. Offset_ReelResultIndex,
 * shared by the RepackReelSymbols overloads, becomes 1 whenever padding is missing and is handed
 * to every reel built afterward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DorveRo.MyVegas.Mobile.Slots.Meta.Progressive;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using SlotsState = DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State;
using DorveRo.MyVegas.Mobile.Network.Models;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;

namespace EvvaRel.Framework
{
	public abstract class SlotsSubViewBase : SlotsSubView
	{
	    /// <summary>
	    /// Delay between stopping consecutive reels. With five reels and the default 0.4 s,
	    /// StopSpin takes 2.0 s, including the pause after the last reel.
	    /// </summary>
	    public virtual float STOP_SPIN_PAUSE_TIME { get { return 0.4f; } }

		/// <summary>
		/// Indexed [reel][row] and holding local positions captured by MarkSymbolPositions.
		/// ShowReelHighEffect reads row 1.
		/// </summary>
		public Vector3[][] SymbolPositions { get; protected set; }

		protected GameObject symbolPrefab;

		protected IReelStripContainer ReelStrips;
		/// <summary>
		/// Strip index each newly built reel starts reading from. It stays 0 unless a repack finds
		/// no padding, and nothing shown sets it back afterward.
		/// </summary>
		protected int	Offset_ReelResultIndex;

		/// <summary>
		/// The symbol name lists are empty here. Subclasses fill them so that
		/// FindSymbolGroupIndices can record the matching indices in the lists beside them.
		/// </summary>
		protected string[] SingularSymbols = new string[] { };
		protected List<int> SingularSymbolIndices = new List<int>();

		protected string[] MajorSymbols__Set0 = new string[] {};
		protected List<int> MajorSymbol__Set0_Indices= new List<int>();

		protected string[] MajorSymbols__Set1 = new string[] { };
		protected List<int> MajorSymbol__Set1_Indices = new List<int>();

		/// <summary>
		/// Keyed by prefab path, so repeated effects skip the bundle load.
		/// </summary>
		protected Dictionary<string, GameObject> CachedPrefab = new Dictionary<string, GameObject>();

		/// <summary>
		/// Looks up strips by the names Reel0, Reel1 and so on, so the container must hold one
		/// strip per built reel. Each strip also receives the current singular indices.
		/// </summary>
		public void AssignReelStrips(ReelStripType rtype){ //used for game modes with alterantive reel strips (but the same total reels)

			ReelStrips.LoadReelStripType (rtype);
			for (int i=0; i < slotReels.Length; i++) {
				ReelStrip strip = ReelStrips.GetStripByName ("Reel" + i.ToString ());
				slotReels [i].SetReelStrip (strip);
				strip.SetSingles (SingularSymbolIndices);
			}

		}

		/// <summary>
		/// Returns a new jagged array of the same shape. Any entry found in comps becomes a
		/// randomly chosen singular index, and the other entries are copied. Example: paddings
		/// {{3,7}}, comps {7} and singles {2,9} give {{3,2}} or {{3,9}}.
		/// </summary>
		protected int[][] ReplacePaddingWithSingles(int[][] paddings, IEnumerable<int> comps)
		{
			int[][] singlesPadding = new int[paddings.Length][];
			for (int i=0; i < paddings.Length; i++){
				singlesPadding[i] = new int[paddings[i].Length];
				for (int j=0; j < paddings[i].Length; j++){
                    
					if (comps.Contains (paddings [i] [j])) {
						// Integer Random.Range excludes its upper bound, so every singular index
						// can be picked. With no singular indices, Range returns 0 and the indexer
						// throws.
						singlesPadding [i] [j] = SingularSymbolIndices[ UnityEngine.Random.Range(0,SingularSymbolIndices.Count())] ;
					}else
						singlesPadding [i] [j] = paddings [i] [j];
				}
			}
			return singlesPadding;
		}

        protected void MarkSymbolPositions()
        {
            // Needs slotReels already built. It records each visible row's current local position
            // once, as a snapshot.
            this.SymbolPositions = new Vector3[this.GetNumberReels()][];
            for (int reelCnt = 0; reelCnt < this.GetNumberReels(); reelCnt++)
            {
                this.SymbolPositions[reelCnt] = new Vector3[this.getVisibleSymbolsPerReel()];
                for (int symbolCnt = 0; symbolCnt < this.getVisibleSymbolsPerReel(); symbolCnt++)
                {
                    this.SymbolPositions[reelCnt][symbolCnt] = this.slotReels[reelCnt].getSymbolByLocation(symbolCnt).transform.localPosition;
                }
            }
        }

		protected virtual void FindSymbolGroupIndices (SlotsState slotsState)
        {
            // The guard only checks the singular list, so a scan that finds no singular symbol
            // runs again on the next call.
            if (SingularSymbolIndices.Count == 0) // generate only one time. if no result, generate at later time
            {
                for (int index = 0; index < slotsState.SymbolsAtIndexPosition.Count; index++)
                {
                   
                    //find scatter Symbol
                    foreach (string s1 in SingularSymbols)
                    {
                        // The recorded index is the symbol's position in SymbolsAtIndexPosition.
                        // Names match case-insensitively, and break stops after the first hit
                        // within a set.
                        if (s1.Equals(slotsState.SymbolsAtIndexPosition[index], StringComparison.OrdinalIgnoreCase))
                        {
                            SingularSymbolIndices.Add(index);
                            break;
                        }
                    }

                    foreach (string s1 in MajorSymbols__Set0)
                    {
						if (s1.Equals (slotsState.SymbolsAtIndexPosition [index], StringComparison.OrdinalIgnoreCase)) {
							MajorSymbol__Set0_Indices.Add (index);
							break;
						}
                    }

                    foreach (string s1 in MajorSymbols__Set1)
                    {
						if (s1.Equals (slotsState.SymbolsAtIndexPosition [index], StringComparison.OrdinalIgnoreCase)) {
							MajorSymbol__Set1_Indices.Add (index);
							break;
						}
                    }
	            }
            }
        }

        protected virtual IEnumerator LoadReelStripJsonConfig()
        {
            JsonConfigManager jMan = JsonConfigManager.GetInstance();
            // The config is named by the lowercase game name. Waiting here ensures the reeldata
            // definition is loaded before it is read.
            yield return jMan.StartCoroutine(jMan.CoLoadJsonConfig(GameName().ToLower()));

            ReelStrips = new ReelStripContainer(jMan.GetDefinition("reeldata"), symbolsAtIndexPosition);
        }



        protected override IEnumerator BuildSlotReels(int numberOfReels, float xOffset, float yOffset, SlotsState slotsState, string slotSymbolPrefab = "prefabs/Slots/Reels/SlotSymbol", int[][] recoveredReelsBySymbolIndex = null)
		{

			// Cleared first, so a load that never invokes the callback leaves null rather than an
			// earlier prefab.
			symbolPrefab = null;
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame(GameID), slotSymbolPrefab, delegate(GameObject go)
			{
				symbolPrefab = go;
			}, false, false,false,true);


            // Must run before repacking, because repacking rewrites padding using the major index
            // lists.
            FindSymbolGroupIndices(slotsState);

            // RECOVERY = every value in recovery is null if there is no recovery necessary            
            int[][] reelSymbols;


            // A recovered grid replaces the state's own result but still takes the state's
            // padding.
            if (recoveredReelsBySymbolIndex != null)
            {                
                reelSymbols = RepackReelSymbols(ref recoveredReelsBySymbolIndex, ref slotsState);
            }else{
				reelSymbols = RepackReelSymbols(ref slotsState);
            }        

            for (int reelIndex = 0; reelIndex < numberOfReels; reelIndex++)
            {
				GameObject reelObject = new GameObject("SlotReel-" + reelIndex);
				reelObject.transform.parent = viewAnchors.middleCenter.transform;
				// Reels sit reelSpacing apart, starting from xOffset. With xOffset -400 and
				// spacing 200, reel 2 lands at x 0.
				reelObject.transform.localPosition = new Vector3(xOffset + (reelIndex * reelSpacing),yOffset,0f);

				SlotReel reel = reelObject.AddComponent<SlotReel>();
				// The offset was set by the repack above, before any reel is created.
				reel.SetReelStripReadIndexStart (Offset_ReelResultIndex);


                // slotReels must already be allocated with at least numberOfReels slots.
                slotReels[reelIndex] = reel;

                // Each reel gets its own copy of the symbol name list.
                List<string> symbols = new List<string>(symbolsAtIndexPosition);

                ReelStrip reel_strip = ReelStrips.GetStripByName("Reel" + reelIndex.ToString());
				reel_strip.SetSingles (SingularSymbolIndices);

				reel.CreateReel(this, symbolPrefab, symbols, this.getVisibleSymbolsPerReel(), reelIndex,  this.SymbolHeight(),this.AvailableSymbolsPerReel[reelIndex], reelSymbols[reelIndex],reel_strip);
                    
				ResetProgressiveSymbolLayer(reel.gameObject);

				// add this reel to the list of objects to cleanup when the game is over
				viewObjects.Add(reelObject);
    

            }
        }


		/// <summary>
		/// Padding before the result has its Set1 majors replaced and padding after has its Set0
		/// majors replaced, then each reel becomes before + result + after. Example: before [4],
		/// result [1,2,3] and after [5] give [4,1,2,3,5]. If either padding is null, the unpadded
		/// result array itself is returned and the offset becomes 1. spinResult must be a
		/// SpinResult or the cast throws.
		/// </summary>
		public int [][] RepackReelSymbols(ref ISpinResult spinResult)
		{
			SpinResult result = (SpinResult)spinResult;
			int [][] paddedReels = new int[slotReels.Length][];
			if (result.SpinResultPaddingAfter != null && result.SpinResultPaddingBefore != null) {
				int [][] paddedBefore = ReplacePaddingWithSingles (result.SpinResultPaddingBefore, MajorSymbol__Set1_Indices);
				int [][] paddedAfter = ReplacePaddingWithSingles (result.SpinResultPaddingAfter, MajorSymbol__Set0_Indices);

				for (int i=0; i<slotReels.Length; i++) {
					paddedReels [i] = paddedBefore [i].Concat (result.ReelsBySymbolIndex [i]).Concat (paddedAfter [i]).ToArray ();
				}            
			}
			else {            
				paddedReels = result.ReelsBySymbolIndex;

				Offset_ReelResultIndex = 1;


			}
			return paddedReels;
		}

		/// <summary>
		/// Same packing from loose arrays, with the same null rule and the same offset change.
		/// </summary>
		public int [][] RepackReelSymbols(int[][] reelsBySymbolIndex , int[][] SpinResultPaddingBefore , int[][] SpinResultPaddingAfter)
		{
			int [][] paddedReels = new int[slotReels.Length][];
			if (SpinResultPaddingAfter != null && SpinResultPaddingBefore != null) {
				int [][] paddedBefore = ReplacePaddingWithSingles (SpinResultPaddingBefore, MajorSymbol__Set1_Indices);
				int [][] paddedAfter = ReplacePaddingWithSingles (SpinResultPaddingAfter, MajorSymbol__Set0_Indices);

				for (int i=0; i<slotReels.Length; i++) {
					paddedReels [i] = paddedBefore [i].Concat (reelsBySymbolIndex[i]).Concat (paddedAfter [i]).ToArray ();
				}            
			}
			else {            
				paddedReels = reelsBySymbolIndex;

				Offset_ReelResultIndex = 1;


			}
			return paddedReels;
		}



		/// <summary>
		/// Same packing, using the state's own result grid.
		/// </summary>
		public int [][] RepackReelSymbols(ref SlotsState state)
		{
			int [][] paddedReels = new int[slotReels.Length][];
			if (state.SpinResultPaddingAfter != null && state.SpinResultPaddingBefore != null) {
				int [][] paddedBefore = ReplacePaddingWithSingles (state.SpinResultPaddingBefore, MajorSymbol__Set1_Indices);
				int [][] paddedAfter = ReplacePaddingWithSingles (state.SpinResultPaddingAfter, MajorSymbol__Set0_Indices);

				for (int i=0; i<slotReels.Length; i++) {
					paddedReels [i] = paddedBefore [i].Concat (state.ReelsBySymbolIndex [i]).Concat (paddedAfter [i]).ToArray ();
				}            
			}
			else {            
				paddedReels = state.ReelsBySymbolIndex;

				Offset_ReelResultIndex = 1;


			}
			return paddedReels;
		}

		/// <summary>
		/// Packs a supplied grid, such as recovered reels, around the state's padding.
		/// </summary>
		public int [][] RepackReelSymbols(ref int [][] reelsBySymbolIndex, ref SlotsState state)
		{
			int [][] paddedReels = new int[slotReels.Length][];
			if (state.SpinResultPaddingAfter != null && state.SpinResultPaddingBefore != null) {
				int [][] paddedBefore = ReplacePaddingWithSingles (state.SpinResultPaddingBefore, MajorSymbol__Set1_Indices);
				int [][] paddedAfter = ReplacePaddingWithSingles (state.SpinResultPaddingAfter, MajorSymbol__Set0_Indices);

				for (int i=0; i<slotReels.Length; i++) {
					paddedReels [i] = paddedBefore [i].Concat (reelsBySymbolIndex[i]).Concat (paddedAfter [i]).ToArray ();
				}            
			}
			else {            
				paddedReels = reelsBySymbolIndex;

				Offset_ReelResultIndex = 1;

			}
			return paddedReels;
		}



        // STOP SPIN - Once the server has responded with the result, the reels will decelerate one by one
        public override IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult resultData = null)
        {
		
			RepackReelSymbols(ref resultData);

		for (int spinReelIdx = 0; spinReelIdx < slotReels.Length; spinReelIdx++)
			{
				SlotReel reel = slotReels[spinReelIdx];

				// Each reel's stop runs on its own and is not awaited. The pause staggers the
				// stops so the reels land one by one.
				StartCoroutine(reel.StopSpin(reelsBySymbolIndex[spinReelIdx]));
				SendStopAlert(spinReelIdx, reelsBySymbolIndex);
				yield return new WaitForSeconds(STOP_SPIN_PAUSE_TIME);
			}
        }


		public int GetMiddleRow(SlotReel reel)
		{
			// A symbol at yPosition -1 marks an extra row. With 3 visible rows, this returns 1
			// when such a row exists and 2 otherwise.
			bool isExtraSlot = reel.symbolControllers.Any(x => x.yPosition == -1);
			int middleRowToUse = this.getVisibleSymbolsPerReel() / 2;
			return isExtraSlot ? middleRowToUse : middleRowToUse + 1;
		}

        public IEnumerator ShowReelHighEffect(int idx, string prefabName, float lifetime, float timeOffset = 0.4f)
        {
            GameObject BonusEffectObject = null;

            // Loads only when the path is uncached or the cached entry is null or destroyed.
            if (!CachedPrefab.ContainsKey(prefabName) || CachedPrefab[prefabName] == null)
            {
                yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame(GameID), prefabName, delegate (GameObject prefab) {
                    CachedPrefab[prefabName] = prefab;
                }, false, false, false, true);
            }
            
            yield return new WaitForSeconds(timeOffset);            
            
            BonusEffectObject = GameObject.Instantiate(CachedPrefab[prefabName]);
            BonusEffectObject.transform.parent = slotReels[idx].transform;
            BonusEffectObject.transform.localScale = Vector3.one;
            // Uses row 1 of that reel, with z reduced by 1 relative to the symbol's position.
            BonusEffectObject.transform.localPosition = SymbolPositions[idx][1] + new Vector3(0,0,-1);

            // A positive lifetime destroys the effect on a timer. Otherwise the effect lives until
            // the reel's next spin begins.
            if (lifetime > 0)
			{
				ObjectDestroyTimer timer = BonusEffectObject.AddComponent<ObjectDestroyTimer>();
				timer.LifeTime = lifetime;
			}
			else
			{
				StartCoroutine(CancelEffectOnSpin(slotReels[idx], BonusEffectObject));
			}
            BonusEffectObject.SetActive(true);
        }

		public IEnumerator ShowEffect(UnityEngine.Transform parentTransform, string prefabName, float lifetime, float timeOffset = 0.4f)
        {
            GameObject BonusEffectObject = null;

            if (!CachedPrefab.ContainsKey(prefabName) || CachedPrefab[prefabName] == null)
            {
                yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame(GameID), prefabName, delegate (GameObject prefab) {
                    CachedPrefab[prefabName] = prefab;
                }, false, false, false, true);
            }

            yield return new WaitForSeconds(timeOffset);

            BonusEffectObject = GameObject.Instantiate(CachedPrefab[prefabName]);
            BonusEffectObject.transform.parent = parentTransform;
            BonusEffectObject.transform.localScale = Vector3.one;
            BonusEffectObject.transform.localPosition = Vector3.zero;

            // With a lifetime of zero or less, nothing here removes the effect.
            if (lifetime > 0)
            {
                ObjectDestroyTimer timer = BonusEffectObject.AddComponent<ObjectDestroyTimer>();
                timer.LifeTime = lifetime;
            }         

            BonusEffectObject.SetActive(true);
        }

        /// <summary>
        /// Cancels the effect on spin.
        /// </summary>
        protected IEnumerator CancelEffectOnSpin(SlotReel sr, GameObject BonusEffectObject)
        {
			// Polls each frame until the current spin ends, so the effect can then follow the
			// landed middle-row symbol.
			while(sr != null && sr.isSpinning)
			{
				yield return new WaitForEndOfFrame();
			}
			BonusEffectObject.transform.parent = sr.getSymbolByLocation(this.GetMiddleRow(sr)).transform;


			// Then waits for the next spin to start before destroying the effect.
			while(sr != null && !sr.isSpinning)
			{
				yield return new WaitForEndOfFrame();
			}
			
            GameObject.Destroy(BonusEffectObject);
		}
	}
}
