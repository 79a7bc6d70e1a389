/*
 * Draws one payline as a chain of line-segment sprites, one between each pair of adjacent reels.
 * BuildPayLine stores the line id and visible symbol count, then starts the CreatePaylines
 * coroutine. That coroutine reads the line's row indices from game metadata, inverts them, loads
 * the line prefab from the asset bundle, and instantiates and positions the segments. ShowPayLine
 * and HidePayLine toggle the segments, and ClearPayLine destroys them. symbolWidth and
 * symbolHeight must be set before building, because segment positions are derived from them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EvvaRel.Games.Garvetra.LotusLand
{
    public class LotusLandPayLine : MonoBehaviour, EvvaRel.Framework.IPayLine
    {
        public int payLineId { get; set; }
        public float symbolHeight { get; set; }
        public float symbolWidth { get; set; }
        public int totalVisibleSymbols { get; set; }
        public int[][] reelsBySymbolIndex { get; set; }        
        
        private GameObject linePrefab;
        private List<GameObject> segments = new List<GameObject>();

        /// <summary>
        /// Child effect names indexed by the absolute row change between adjacent reels: entry 0
        /// for no change, 1 for one row, 2 for two rows.
        /// </summary>
        private string[] fxs = new string[] { "ShortFlatLineEffect", "ShortDiagonalLineEffect", "LongDiagonalLineEffect" };

        public EvvaRel.Framework.SlotsSubView slotsSubView;
        private void Awake()
        {
            // Cached here because every segment is parented to this sub-view's middle-center
            // anchor.
            slotsSubView = gameObject.GetComponent<EvvaRel.Framework.SlotsSubView>();
        }

        public IEnumerator Init()
        {
            yield return null;
        }


        public void ShowPayLine()
        {
            foreach(GameObject go in segments)
            {
                go.gameObject.SetActive(true);
            }
        }

        public void HidePayLine()
        {
            foreach (GameObject go in segments)
            {
                go.gameObject.SetActive(false);
            }
        }


        public void ClearPayLine(bool clearAnimations = false)
        {
            foreach (GameObject go in segments)
            {
                Destroy(go);
            }
            segments.Clear();
            // Removes only this component, after the segments list has been emptied; the
            // GameObject it sits on stays.
            Destroy(this);
        }

        public void BuildPayLine(float reelsCenterOffsetToScreenCenter, int lineId, int totalVisibleSymbols, float xOffset, Material mat = null, float xOverflow = 1000, 
            float zPos = -30f, bool animateSymbol = false)
        {
            this.payLineId = lineId;
            this.totalVisibleSymbols = totalVisibleSymbols;
            
            StartCoroutine(CreatePaylines(reelsCenterOffsetToScreenCenter));
           
        }

        IEnumerator CreatePaylines(float reelsCenterOffsetToScreenCenter)
        {
            List<int> payLineSymbolIndicies = GameManager.GetInstance().GetMetaData().GetSlotPaylines()[payLineId];
            // Inverts row order within the visible window: with totalVisibleSymbols 3, metadata
            // rows 0, 1 and 2 become 2, 1 and 0.
            payLineSymbolIndicies = payLineSymbolIndicies.Select(x => (totalVisibleSymbols-1) - x).ToList();
            // The yield waits for the bundle load, so linePrefab is set by the callback before the
            // loop instantiates it.
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Lotusland"),
                "prefabs/slots/mpf/LL_Line",(prefab) =>
                {
                    linePrefab = prefab;
                } );
            // A line across N reels gets N-1 segments, for example 4 segments for 5 reels.
            for (int i = 0; i < payLineSymbolIndicies.Count - 1; i++)
            {
                float y =  payLineSymbolIndicies[i];
                float y1 = payLineSymbolIndicies[i + 1];
                
                int dif = (int)(y1 - y);
                // Half the row change puts the segment midway between the two rows: y=1 to y1=2
                // gives dif 1 and heightOffset 0.5.
                float heightOffset = 0.5f * dif;
                GameObject segment = Instantiate(linePrefab);
                segment.transform.parent = slotsSubView.viewAnchors.middleCenter.transform;
                segments.Add(segment);
                tk2dSprite tk = segment.GetComponent<tk2dSprite>();
                // The sprite name ends in the step size, for example "CM_Line01" for a one-row
                // step in either direction.
                tk.SetSprite( "CM_Line0" + Mathf.Abs(dif));

                var t = tk.transform.Find(fxs[Mathf.Abs(dif)]);
                GameObject fx = t.gameObject;
                fx.SetActive(true);

                // Upward steps mirror the sprite horizontally and turn the effect 180 degrees
                // about y; flat and downward steps keep the prefab orientation.
                if (dif > 0)
                {
                    tk.FlipX = true;
                    Vector3 a = fx.transform.rotation.eulerAngles;
                    a.y = 180;
                    fx.transform.rotation = Quaternion.Euler(a);
                }                                                       
                // x places the segment on the boundary between reel i and i+1 about the center:
                // with 5 reels 100 wide, i=0 gives 100 - 250 = -150. z is fixed at -100 whatever
                // zPos was passed to BuildPayLine.
                segment.transform.localPosition = new Vector3((i + 1) * symbolWidth - (payLineSymbolIndicies.Count * symbolWidth) / 2,
                                y * symbolHeight + reelsCenterOffsetToScreenCenter - symbolHeight  + (symbolHeight * heightOffset),
                                -100f);
            }
        }
   
        public IEnumerator TracePayline(int paylineMask, Color color, bool showParticles = false, string gameName = "",
                                System.Action<GameObject, bool, float, float> createBoxParticle = null, long paylineWin = 0, string suit = null)
        {     
            yield return null;
        }
    }
}
